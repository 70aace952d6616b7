/*
 * Makes an icon pulse on each above-threshold sample while _activated: it scales to _wantedScale
 * and back, optionally tilts, and emits from its particle systems. The first instance picks a
 * random angle each beat, and icons tilt to that shared angle.
 */
using UnityEngine;
using DG.Tweening;

public class RythmIcon : RythmObject
{
    public static RythmIcon _instance;

    public bool _rotate = true;

    public Vector3 _wantedScale;
    Vector3 _startScale;

    public float _rotationAmount;

    public ParticleSystem[] _particleSystems;
    public int[] _particleCount;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void Start()
    {
        _startScale = transform.localScale;
    }

    public override void OnAboveSampleValueReached()
    {
        if (_instance == this)
        {
            // Random.Range with int arguments returns -45 to 44 degrees.
            _rotationAmount = UnityEngine.Random.Range(-45, 45);
        }

        if (_activated)
        {
            DanceAnimation();
        }
    }


    void DanceAnimation()
    {
        if (_rotate)
        {
            transform.DORotate(new Vector3(0, 0, _instance._rotationAmount), 0.1f).Play();
        }
        transform.DOScale(_wantedScale, 0.1f).Play().OnComplete(() =>
        {
            transform.DOScale(_startScale, 0.2f).Play();
            if (_rotate)
            {
                transform.DORotate(new Vector3(0, 0, 0), 0.2f).Play();
            }
        });

        if (_particleSystems.Length > 0)
        {
            EmitFX();
        }
    }



    void EmitFX()
    {
        for (int i = 0; i < _particleSystems.Length; i++)
        {
            // _particleCount is read at the same index, so the counts line up with
            // _particleSystems.
            _particleSystems[i].Emit(_particleCount[i]);
        }
    }
}
