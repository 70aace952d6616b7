/*
 * Carries a WagonPhysics along the points of a LineEditor path, timed so the ride ends when
 * _baseSource finishes its clip. Move tweens the wagon one segment at a time, giving each segment
 * its share of the remaining travel time. It calls itself from OnComplete until the last point,
 * where it marks the wagon as ended and raises the music, end and checkpoint events. Update keeps
 * the travel time synced with the clip before the ride starts, and closes or opens the wagon
 * around _limit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class WagonTranslate : MonoBehaviour
{
    public WagonPhysics _wagon;
    public LineEditor _lineEditor;

    public int _pathID;

    public float _travelTime;
    public float _limit;

    public bool _activated;

    public List<AudioSource> _toEnable;
    public List<AudioSource> _toDisable;

    public MusicActivationEvent MusicOnEnd;

    public CheckpointEvent CheckpointOnEnd;

    public UnityEvent OnEnd;

    public float _musicActivationDuration;

    public int _checkpointID;

    public Transform _respawnPos;

    public AudioSource _baseSource;

    private float _lastTime;

    private void Update()
    {
        if (!_activated && !_wagon._end)
        {
            _travelTime = _baseSource.clip.length - _baseSource.time;
        }

        if (_travelTime < _limit && !_wagon._end)
        {
            _wagon.Close();
            
        }
        // Opens the wagon when the remaining time grows between frames, as happens when the clip
        // restarts or jumps back.
        if(_travelTime > _lastTime)
        {
            _wagon.Open();
        }
        _lastTime = _travelTime;
    }

    public void Move()
    {
        if (!_activated)
        {
            _travelTime = _baseSource.clip.length - _baseSource.time;
        }

        if (_pathID + 1 < _lineEditor._points.Count)
        {
            if (!_activated)
            {
                _activated = true;
            }

            // Segment time is proportional to segment length: a 5-unit segment on a 20-unit path
            // with 12 s left takes 3 s. _travelTime stops refreshing once _activated is set, so
            // later segments split the time read at the start of the ride.
            float stepTime = _lineEditor.DistanceBetweenPoint(_pathID + 1) / _lineEditor.Lenght() * _travelTime;
            _wagon.transform.DOMove(_lineEditor._points[_pathID + 1].position, stepTime).Play().SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear).OnComplete(() => { _pathID++; Move(); });
            
        }
        else
        {
            
            if (_activated)
            {
                
                _wagon._end = true;
                _wagon.Open();
                _wagon._triggerCollider.enabled = false;

                _activated = false;

                MusicOnEnd.Invoke(_toEnable,_toDisable, _musicActivationDuration);
                OnEnd.Invoke();
                CheckpointOnEnd.Invoke(_checkpointID,_respawnPos.position);
                _wagon.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                
            }
        }
    }
}
