using DG.Tweening;
using UnityEngine;

public class RythmRotate : RythmObject
{
    public float _rotation = 180;
    public float _time = 1;

    public ParticleSystem _rythmFx;

    public override void OnAboveSampleValueReached()
    {
        if(transform.eulerAngles.z % _rotation <= 0.001)
        {
            _rythmFx.startLifetime = _time;
            _rythmFx.Emit(1);
            transform.DORotate(transform.eulerAngles + new Vector3(0, 0, _rotation), _time, RotateMode.Fast).SetUpdate(UpdateType.Fixed).Play();
        }
    }

}
