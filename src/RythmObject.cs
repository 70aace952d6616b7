/*
 * Base class that compares an audio level from an AudioPeer against _wantedValue each frame and
 * calls virtual hooks for subclasses to override. The level is either the overall amplitude or one
 * frequency band, raw or buffered. A rising crossing fires OnAboveSampleValueReached once, gated
 * by a cooldown of _interval seconds. A fall below a hysteresis band fires
 * OnBellowSampleValueReached, while the per-frame hooks fire on every frame the level sits above
 * or below. Start and Update forward to OnStart and OnUpdate, so any override of OnUpdate must
 * call base to keep detection running.
 */
using DG.Tweening;
using UnityEngine;

public class RythmObject : MonoBehaviour
{
    public bool _activated;
    public float _wantedValue;
    public int _band;
    public bool _useBuffer;

    /// <summary>
    /// True between a rising crossing and the next falling one, so each crossing fires its Reached
    /// hook only once.
    /// </summary>
    public bool _reached;
    /// <summary>
    /// The fraction below _wantedValue that the level must drop to count as falling. With
    /// _wantedValue 0.5 and _range 0.1 it must reach 0.45; between 0.45 and 0.5, no hook fires.
    /// </summary>
    public float _range = 0.1f;

    public bool _useAmplitude;

    public AudioPeer _audiopeer;

    public float _interval;

    private float _currentInterval;


    private void Start()
    {
        OnStart();
    }

    public virtual void OnStart()
    {

    }

    public virtual void OnUpdate()
    {
        // The cooldown counts down toward 0 and is clamped so it never goes negative or above
        // _interval.
        _currentInterval = Mathf.Clamp(_currentInterval - Time.deltaTime, 0,_interval);
        if (_audiopeer)
        {
            if (_useAmplitude)
            {
                if (_audiopeer._Amplitude >= _wantedValue)
                {
                    if(!_reached && _currentInterval <= 0)
                    {
                        _reached = true;
                        OnAboveSampleValueReached();
                        // The cooldown restarts only after a rising crossing. A rise within
                        // _interval of the last one leaves _reached false, so the hook fires on a
                        // later frame once the cooldown ends, provided the level is still high.
                        _currentInterval = _interval;
                    }

                    
                    OnAboveSampleValue();
                }
                else if (_audiopeer._Amplitude <= _wantedValue - _wantedValue * _range)
                {
                    if (_reached)
                    {
                        _reached = false;
                        OnBellowSampleValueReached();
                    }
                    OnBellowSampleValue();
                }

                // Amplitude mode returns here, so band arrays are never read.
                return;
            }

            float[] buffer;
            if (_useBuffer)
            {
                buffer = _audiopeer.audioBandBuffer;
            }
            else
            {
                buffer = _audiopeer.audioBand;
            }

            // _band must be a valid index into the chosen array, or this line throws.
            if (buffer[_band] >= _wantedValue)
            {
                if (!_reached && _currentInterval <= 0)
                {
                    _reached = true;
                    OnAboveSampleValueReached();
                    _currentInterval = _interval;
                }

                
                OnAboveSampleValue();
            }
            else if (buffer[_band] <= _wantedValue - _wantedValue * _range)
            {
                if (_reached)
                {
                    _reached = false;
                    OnBellowSampleValueReached();
                }
                OnBellowSampleValue();
            }
        }
    }

    public virtual void OnAboveSampleValueReached()
    {
       
    }

    public virtual void OnAboveSampleValue()
    {
        
    }

    public virtual void OnBellowSampleValueReached()
    {
       
    }

    public virtual void OnBellowSampleValue()
    {
       
    }

    private void Update()
    {
        OnUpdate();
    }

   
}
