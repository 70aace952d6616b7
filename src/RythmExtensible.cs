/*
 * Scales the object between its starting scale and _wantedScale over _time seconds, reversing
 * direction on each upward threshold crossing reported by RythmObject. The tweens run on the
 * fixed-update clock.
 */
using UnityEngine;
using DG.Tweening;

public class RythmExtensible : RythmObject
{
    public float _time;
    public Vector3 _wantedScale;
    private Vector3 _startScale;

    public override void OnStart()
    {
        base.OnStart();
        _startScale = transform.localScale;
    }

    public override void OnAboveSampleValueReached()
    {
        base.OnAboveSampleValueReached();
        if (!_activated)
        {
            transform.DOScale(_wantedScale, _time).SetUpdate(UpdateType.Fixed).Play();
            _activated = true;
        }
        else
        {
            transform.DOScale(_startScale, _time).SetUpdate(UpdateType.Fixed).Play();
            _activated = false;
        }
    }
}
