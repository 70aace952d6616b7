/*
 * Parents a Player-tagged object to the platform while it touches it, by collision, by trigger, or
 * both, as set by _useCollider and _useTrigger, and unparents it on exit. _playerDetected makes
 * the Stay callbacks act only on the first contact. The virtual OnStart, OnEnter and OnExit hooks
 * let subclasses react.
 */
using UnityEngine;

public class PlatformPhysics : MonoBehaviour
{
    public bool _playerDetected;
    public bool _useTrigger = true;
    public bool _useCollider = true;
    // Start is called before the first frame update
    void Start()
    {
        OnStart();
    }

    public virtual void OnStart()
    {

    }

    //BY COLLIIDER
    private void OnCollisionStay2D(Collision2D other)
    {
        if (other.gameObject.tag == "Player" && _useCollider)
        {
            if (!_playerDetected)
            {
                other.transform.parent = transform;
                _playerDetected = true;

                OnEnter();

            }

        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.tag == "Player" && _useCollider)
        {
            // Setting the parent to null puts the player back at the scene root, whatever its
            // parent was before.
            other.transform.parent = null;
            _playerDetected = false;

            OnExit();
        }
    }

    //By trigger (just for player)
    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player" && _useTrigger)
        {
            if (!_playerDetected)
            {
                other.transform.parent = transform;
                _playerDetected = true;

                OnEnter();

            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player" && _useTrigger)
        {
            other.transform.parent = null;
            _playerDetected = false;

            OnExit();
        }
    }

    public virtual void OnExit()
    {

    }

    public virtual void OnEnter()
    {

    }
}
