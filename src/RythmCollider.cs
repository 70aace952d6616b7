/*
 * Turns a 2D collider and its particle emitters on and off each time the audio level monitored by
 * RythmObject crosses upward. Every frame it also fades the line renderer's emission colour toward
 * a lit or dark target. OnStart caches the LineRenderer and Collider2D that the other members use,
 * and RythmObject's Start calls it before any update runs.
 */
using System.Collections.Generic;
using UnityEngine;
public class RythmCollider : RythmObject
{
    public Color _color;
    public float _colorLerpSpeed;
    public float _emissionMultiplier;
    public List<ParticleSystem> _particleSystems;
    private LineRenderer _lineRenderer;
    private Material _material;

    private Collider2D _collider;

    public override void OnStart()
    {
        _lineRenderer = GetComponent<LineRenderer>();
        _collider = GetComponent<Collider2D>();
    }

    public override void OnAboveSampleValueReached()
    {
        base.OnAboveSampleValue();
        // Each upward crossing flips the state, so the collider alternates between enabled and
        // disabled, starting from whatever _activated holds in the inspector.
        _activated = !_activated;

        _collider.enabled = _activated;

        if(_particleSystems.Count > 0)
        {
            foreach (ParticleSystem particle in _particleSystems)
            {
                SetParticleSystemEmission(particle,_activated);
            }
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        Color wantedColor;
        if (_activated)
        {
            wantedColor = _color * _emissionMultiplier;
        }
        else
        {
            // Multiplying by black zeroes every channel, including alpha, so the dark target is
            // (0,0,0,0) whatever _color is.
            wantedColor = _color * new Color(0,0,0) * _emissionMultiplier;
        }
        // The lerp factor is deltaTime times speed. At 60 fps with speed 6, the colour covers 10%
        // of the remaining gap each frame, and factors above 1 clamp so the colour snaps straight
        // to the target.
        Color lerpedColor = Color.Lerp(_lineRenderer.material.GetColor("_EmissionColor"), wantedColor, Time.deltaTime * _colorLerpSpeed);
        _lineRenderer.material.SetColor("_EmissionColor", lerpedColor);

    }

    private void SetParticleSystemEmission(ParticleSystem particleSystem, bool state)
    {
        // emission is a struct wrapper over the particle system, so setting enabled on this local
        // copy still changes the system itself.
        var emission = particleSystem.emission;
        emission.enabled = state;
    }
}
