/*
 * Watches _baseSource and, the first time its playback time jumps back (a loop or rewind) after
 * StartTimedDrop has been called, raises MusicOnTime with the sources to enable and disable and
 * the fade duration. After that, the enabled sources not flagged as looping stop looping.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TimedDrop : MonoBehaviour
{
    public bool _start;

    public bool _activated;
    public List<AudioSource> _toEnable;
    public List<AudioSource> _toDisable;

    public List<bool> _isEnableLooping;

    public MusicActivationEvent MusicOnTime;
    public float _musicActivationDuration;

    public AudioSource _baseSource;
    private float _lastTime;

    private void Awake()
    {
        // With no flags given, every source in _toEnable defaults to non-looping; otherwise the
        // list needs at least one flag per source.
        if(_isEnableLooping.Count == 0 && _toEnable.Count > 0)
        {
            for (int i = 0; i < _toEnable.Count; i++)
            {
                _isEnableLooping.Add(false);
            }
        }
    }

    private void Update()
    {
        // A time lower than last frame's means the base clip wrapped or was rewound.
        if (_baseSource.time < _lastTime)
        {
            MusicActivation();
        }

        _lastTime = _baseSource.time;
    }

    private void MusicActivation()
    {
        // Runs once, and only after StartTimedDrop has set _start.
        if (_activated || !_start) return;
        MusicOnTime.Invoke(_toEnable, _toDisable, _musicActivationDuration);
        _activated = true;

        for (int i = 0; i < _toEnable.Count; i++)
        {
            if (!_isEnableLooping[i]) _toEnable[i].loop = false;
        }
    }

    public void StartTimedDrop()
    {
        _start = true;
    }
}
