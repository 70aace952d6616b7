using DG.Tweening;
using UnityEngine;

public class RythmRotate : RythmObject
{
    public float _rotation = 180;
    public float _time = 1;

    public ParticleSystem _rythmFx;

    public override void OnAboveSampleValueReached()
    {
        // The angle read back can fall just short of a whole step, so a remainder near either end counts.
        float _rest = transform.eulerAngles.z % _rotation;
        if(_rest <= 0.001 || _rotation - _rest <= 0.001)
        {
            _rythmFx.startLifetime = _time;
            _rythmFx.Emit(1);
            transform.DORotate(transform.eulerAngles + new Vector3(0, 0, _rotation), _time, RotateMode.Fast).SetUpdate(UpdateType.Fixed).Play();
        }
    }

}
