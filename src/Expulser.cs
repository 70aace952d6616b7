/*
 * Launches any Rigidbody2D entering its trigger along the expulser's up axis at _expulsionForce,
 * with the Expulse animation, a sound and a spawned effect. It also hands _expulsionTime to a
 * CharacterController when there is one. A cooldown counted down in Update gates every launch.
 */
using UnityEngine;

public class Expulser : MonoBehaviour
{

    public float _expulsionForce;
    public float _expulsionTime = 2;
    public GameObject _expulsionFX;
    public float _cooldown = 0.2f;
    float _actualCooldown;

    Animator _anim;

    void Start()
    {
        _anim = GetComponent<Animator>();
    }

    void Update()
    {
        _actualCooldown -= Time.deltaTime;

        if (_actualCooldown < 0)
        {
            _actualCooldown = 0;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_actualCooldown <= 0)
        {
            Rigidbody2D rb = other.GetComponent<Rigidbody2D>();

            if (rb)
            {
                _actualCooldown = _cooldown;
                rb.velocity = Vector2.zero;
                rb.velocity = transform.up * _expulsionForce;
                _anim.SetTriggerOneFrame(this, "Expulse");
                AudioManager.instance.InstantiateSound("SFX Expulser");

                Instantiate(_expulsionFX, transform.position, transform.rotation);
            }


            // This runs even when no Rigidbody2D was found, but only while the cooldown is zero.
            CharacterController controller = other.GetComponent<CharacterController>();
            if (controller)
            {
                controller._expulsionTime = _expulsionTime;
            }
        }
    }

}
