/*
 * Crossfades groups of AudioSources once this source has played for about one clip length, fading
 * _toEnable up to volume 1 and _toDisable down to 0. Invoke mode schedules OnClipEnded with
 * InvokeRepeating. Update mode counts the clip time down only while the source is audible.
 * _activated makes the switch happen once until Reset, which fades this source out over one second
 * and rearms it.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(AudioSource))]

public class AudioSpecific : MonoBehaviour
{
    public UpdateMode updateMode;

    public bool _activated;
    public bool _loop;

    public List<AudioSource> _toEnable;
    public List<AudioSource> _toDisable;

    public float _activationDelay;
    public float _musicActivationDuration = 1;

    public bool _authorized;
    public bool _restartOnDeath;

    /// <summary>
    /// Seconds left in the current clip pass in Update mode; in Invoke mode, the clip length used
    /// as the delay and repeat period.
    /// </summary>
    private float _time;
    private AudioSource _source;

    private void Start()
    {
        _source = GetComponent<AudioSource>();
        _time = _source.clip.length;
        if (_restartOnDeath)
        {
            GameManager._instance._audioSpecifics.Add(this);
        }
    }

    private void Update()
    {
        if(updateMode == UpdateMode.Invoke)
        {
            if (_source.volume <= 0) return;
            if (_activated || IsInvoking("OnClipEnded")) return;
            // First call after clip length plus _activationDelay, then every clip length; calls
            // after activation return early in OnClipEnded.
            InvokeRepeating("OnClipEnded", _time + _activationDelay, _time);
        }

        if(updateMode == UpdateMode.Update)
        {
            if (_source.volume > 0) _time -= Time.deltaTime;

            // Fires when the remaining time reaches the delay. Example: a 10 s clip with a 2 s
            // delay switches after 8 audible seconds.
            if(_time <= _activationDelay)
            {
                if (!_activated) OnClipEnded();
                _activated = true;
                _time = _source.clip.length;
            }
        }
    }

    private void OnClipEnded()
    {
        if (_activated || _source.volume <= 0) return;
        
        // A non-looping source is added to its own fade-out list, so it fades away with the
        // others.
        if(!_loop) _toDisable.Add(_source);

        foreach (AudioSource aS in _toEnable) 
        {
            if (!aS.isPlaying) aS.Play();
            DOTween.To(() => aS.volume, x => aS.volume = x, 1, _musicActivationDuration).Play();
        }
        
        foreach (AudioSource aS in _toDisable)
        {
            DOTween.To(() => aS.volume, x => aS.volume = x, 0, _musicActivationDuration).Play();
        }
        
        _activated = true;
        _time = _source.clip.length;
    }

    public void Reset()
    {
        // _activated is cleared at once, while the stop and timer restore wait for the one-second
        // fade to finish.
        DOTween.To(() => _source.volume, x => _source.volume = x, 0, 1).Play().OnComplete(() =>
        {
            _source.Stop();
            _time = _source.clip.length;
        });
        
        _activated = false;
    }

    public enum UpdateMode
    {
        Invoke, Update
    }
}
