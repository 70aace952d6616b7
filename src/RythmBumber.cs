/*
 * Works like a bumper that the rhythm toggles: each above-threshold sample flips it between active
 * and inactive, fading its sprite between the start color and a fully opaque version of it. While
 * active, any Rigidbody2D staying in its trigger is pushed along its up or down axis once per
 * cooldown, with a scale pop, a flash, a sound and particles.
 */
using UnityEngine;
using DG.Tweening;

public class RythmBumber : RythmObject
{
    public float _bumpForce;
    public float _cooldown;
    float _actualCooldown = 0.1f;


    SpriteRenderer _spriteRenderer;
    Color _startColor;
    public Color _bumpColor;

    public ParticleSystem _bumpFx;

    void Start()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _startColor = _spriteRenderer.color;
    }

    // Update is called once per frame
    public override void OnUpdate()
    {
        base.OnUpdate();


        _actualCooldown -= Time.deltaTime;

        if (_actualCooldown < 0)
        {
            _actualCooldown = 0;
        }
    }

    public override void OnAboveSampleValueReached()
    {
        if (!_activated)
        {
            Activation();
        }

        else
        {
            Desactivation();
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        Rigidbody2D rb = other.GetComponent<Rigidbody2D>();

        if (rb && _actualCooldown <= 0 && _activated)
        {
            rb.velocity = Vector2.zero;
            Vector2 dir = (other.transform.position - transform.position).normalized;
            // Rotating into the bumper's local frame makes dir.y tell which side the body is on,
            // which picks up or down.
            dir = Quaternion.AngleAxis(-transform.eulerAngles.z, Vector3.forward) * dir;
            if (dir.y > 0)
            {
                dir = transform.up;
            }
            else
            {
                dir = -transform.up;
            }

            CharacterController controller = other.GetComponent<CharacterController>();
            Vector2 force = dir * _bumpForce;

            //Si on a un CharacterController alors appeler la fonction bump
            if (controller)
            {
                controller.Bump(force);
            }
            else //Sinon appeler AddFoce
            {
                rb.AddForce(force, ForceMode2D.Impulse);
            }


            transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.2f).Play().OnComplete(() =>
            {
                transform.DOScale(new Vector3(1f, 1f, 1f), 0.05f).Play();
                if (_activated)
                    _spriteRenderer.DOColor(_startColor + new Color(0, 0, 0, 1), 0.05f).Play();

            });


            _spriteRenderer.DOColor(_bumpColor, 0.2f).Play();

            AudioManager.instance.InstantiateSound("SFX Bumper");

            _bumpFx.Emit(10);

            // Because this is a Stay callback, a body that remains in the trigger is pushed again
            // each time the cooldown runs out.
            _actualCooldown = _cooldown;
        }
    }

    void Activation()
    {
        // Adding 1 to alpha makes the active color fully opaque even if _startColor is
        // translucent.
        _spriteRenderer.DOColor(_startColor + new Color(0, 0, 0, 1), 0.2f).Play();
        _activated = true;
    }
    void Desactivation()
    {
        _spriteRenderer.DOColor(_startColor, 0.2f).Play();
        _activated = false;
    }
}
