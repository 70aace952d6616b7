/*
 * Fires a group of UnityEvents when an object tagged "Player" enters this 2D trigger, or when
 * Activate is called directly. The events carry _intRelated, nothing, and the two AudioSource
 * lists with a fade duration. The small event subclasses exist so that generic UnityEvents can be
 * serialized and edited in the Inspector. Save and load calls are passed on to the GameHandler
 * singleton.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable] public class UnityIntEvent : UnityEngine.Events.UnityEvent<int> { }
[System.Serializable] public class UnityIntVector3Event : UnityEngine.Events.UnityEvent<int, Vector3> { }
[System.Serializable] public class CheckpointEvent : UnityEngine.Events.UnityEvent<int, Vector3> { }
[System.Serializable] public class MusicActivationEvent : UnityEngine.Events.UnityEvent< List<AudioSource>, List<AudioSource>, float > { }

public class EventOnTrigger : MonoBehaviour
{
    public bool _activableOnce;
    public bool _activated;

    public int _intRelated;
    public List<AudioSource> _toEnable, _toDisable;
    public UnityIntEvent OnTriggerInt;
    public UnityEngine.Events.UnityEvent OnTrigger;
    public MusicActivationEvent MusicOnTrigger;

    public Transform _music;
    public float _musicActivationDuration = 1;

    public void OnTriggerEnter2D(Collider2D other)
    {
        // Only trigger entry checks _activated; direct calls to Activate still fire after the
        // latch is set.
        if (other.tag == "Player" && !_activated)
            Activate();
    }

    public void Activate()
    {
        OnTriggerInt.Invoke(_intRelated);
        OnTrigger.Invoke();
        MusicOnTrigger.Invoke(_toEnable, _toDisable, _musicActivationDuration);
        if (_activableOnce)
            _activated = true;
    }

    public void TriggerSave()
    {
        GameHandler._instance.Save();
    }

    public void TriggerLoad()
    {
        GameHandler._instance.Load();
    }

    [ContextMenu("FindMusics")]
    void FindMusics()
    {
        // Each child of _music is appended to both lists, so running this again adds the same
        // sources a second time.
        foreach (Transform child in _music)
        {
            _toEnable.Add(child.GetComponent<AudioSource>());
            _toDisable.Add(child.GetComponent<AudioSource>());
        }
    }
}
