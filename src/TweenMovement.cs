/*
 * Moves the object linearly to _target, with _inMotion guarding it so that repeated starts do
 * nothing. Reset only acts when the GameManager's checkpoint ID equals _resetID. It then kills the
 * tween, returns the object to the position recorded in Start and optionally starts the movement
 * again.
 */
using DG.Tweening;
using UnityEngine;

public class TweenMovement : MonoBehaviour
{
    public Transform _target;
    public float _time;
    public Tweener _toTarget;

    public int _resetID;
  

    private Vector3 _startPos;

    private bool _inMotion;
    public bool _restartOnReset = true;
    // Start is called before the first frame update
    void Start()
    {
        _startPos = transform.position;
    }

    public void StartMovement()
    {
        if (_inMotion)
            return;

        _inMotion = true;
        _toTarget = transform.DOMove(_target.position, _time).SetEase(Ease.Linear);
        _toTarget.Play();
    }

    public void Reset()
    {
        if (GameManager._instance._checkpointID == _resetID)
        {
            _inMotion = false;
            // Kill comes first so the running tween stops overwriting the position that is about
            // to be restored.
            _toTarget.Kill();
            transform.position = _startPos;

            if (_restartOnReset)
            {
                StartMovement();
            }
        }
    }



}
