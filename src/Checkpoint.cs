/*
 * Raises its three events when the player enters its trigger, but only for a checkpoint whose id
 * is higher than the GameManager's current one, passing the id, respawn position and music track
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Checkpoint : MonoBehaviour
{
    public int _id;
    public List<AudioSource> _toEnable;
    public List<AudioSource> _toDisable;
    public Transform _respawn;
    public float _musicActivationDuration = 1;
    public CheckpointEvent OnReached;

    public MusicActivationEvent MusicOnReached;
    public UnityEvent SpecificOnReached;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "Player")
        {
            // A lower or equal id is ignored, so walking back through earlier checkpoints fires
            // nothing.
            if(GameManager._instance._checkpointID < _id)
            {
                OnReached.Invoke(_id, _respawn.position);
                MusicOnReached.Invoke(_toEnable, _toDisable, _musicActivationDuration);
                SpecificOnReached.Invoke();
            }
        }
    }
}
