/*
 * Moves an object back and forth between two transforms in response to the audio threshold in
 * RythmObject. On each upward crossing it either jumps or tweens one fraction of the A–B distance.
 * OnUpdate swaps the target and start points once the object is within _swapDistance of the
 * target. OnUpdate also drives the line renderer's emission colour from whether the signal is
 * currently above the threshold.
 */
using UnityEngine;
using DG.Tweening;

public class RythmMovement : RythmObject
{
    public Transform _pointA;

    public Transform _pointB;

    public Transform _target;

    public float _swapDistance;


    public float _time = 0.3f;
    public bool _teleporting;
    
    private Transform _startPos;

    /// <summary>
    /// Number of upward crossings needed to cover the whole A–B distance; each move covers that
    /// distance divided by _steps.
    /// </summary>
    public float _steps;

    public bool _musicAffectColor;
    public Color _color;
    public float _colorLerpSpeed;
    public float _emissionMultiplier;

    /// <summary>
    /// Set while a tween runs, so further crossings are ignored until OnComplete clears it.
    /// </summary>
    private bool _isMoving;

    private LineRenderer _lineRenderer;
    private Material _material;

    private Rigidbody2D _rb;


    // Start is called before the first frame update
    public override void OnStart()
    {
        _target = _pointB;
        _startPos = _pointA;
        _lineRenderer = GetComponent<LineRenderer>();
        _rb = GetComponent<Rigidbody2D>();
    }

    public override void OnAboveSampleValueReached()
    {
        // _activated here tracks whether the signal is above the threshold;
        // OnBellowSampleValueReached clears it, and it selects the lit colour in OnUpdate.
        _activated = true;
        if (_teleporting)
        {
            // Teleport step: with A and B 10 units apart and _steps at 4, each crossing shifts the
            // object 2.5 units along the A→B direction, added to its current position.
            transform.position += (_target.position - _startPos.position).normalized * (Vector3.Distance(_target.position, _startPos.position) / _steps);
        }
        else
        {
            if (!_isMoving)
            {
                _isMoving = true;
                // With _steps at 1 or below, the object tweens straight to the target position
                // instead of moving a fractional offset.
                if (_steps > 1)
                {
                    transform.DOMove(transform.position + (_target.position - _startPos.position).normalized * (Vector3.Distance(_target.position, _startPos.position) / _steps),
                    _time).SetUpdate(UpdateType.Fixed).Play().OnComplete(() => { _isMoving = false; });
                }
                else
                {
                    transform.DOMove(_target.position,
                    _time).Play().OnComplete(() => { _isMoving = false; });
                }
            }
        }
    }

    public override void OnBellowSampleValueReached()
    {
        _activated = false;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // The direction only reverses when the object comes within _swapDistance of the target, so
        // _swapDistance must cover any gap left after the stepped moves.
        if(Vector3.Distance(_target.position,transform.position) <= _swapDistance)
        {
            if (_target == _pointA)
            {
                _target = _pointB;
                _startPos = _pointA;
            }
            else
            {
                _target = _pointA;
                _startPos = _pointB;
            }
        }

        Color wantedColor;
        if (_activated)
        {
            wantedColor = _color * _emissionMultiplier;
        }
        else
        {
            wantedColor = _color * new Color(0, 0, 0) * _emissionMultiplier;

        }
        if (_musicAffectColor)
        {
            
            Color lerpedColor = Color.Lerp(_lineRenderer.material.GetColor("_EmissionColor"), wantedColor, Time.deltaTime * _colorLerpSpeed);
            _lineRenderer.material.SetColor("_EmissionColor", lerpedColor);
        }
        else
        {
            // With _musicAffectColor off, the colour is set at full emission every frame and
            // _activated has no visual effect.
            _lineRenderer.material.SetColor("_EmissionColor", _color * _emissionMultiplier);
        }
    }

}
