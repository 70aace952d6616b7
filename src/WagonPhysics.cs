/*
 * Adds wagon behaviour to the PlatformPhysics hooks. On entry it puts the player into the wagon
 * state and matches their scale. Unless the ride has ended, entry also does what Close does and
 * optionally starts a WagonTranslate ride. On exit it restores the player and disables the line
 * collider. Close moves the fifth child onto the first and enables the line collider, while Open
 * moves it onto the fourth. At the end of a ride, Open tilts the wagon and then pushes the player
 * out along its up axis.
 */
using UnityEngine;
using DG.Tweening;

public class WagonPhysics : PlatformPhysics
{
    public Transform[] _childs;
    public Collider2D _lineCollider;
    public Collider2D _triggerCollider;
    public WagonTranslate _wagonTranslate;
    public float _expulsionForce;
    public bool _end;
    public float _endRotation;
    public float _rotationTime;


    public override void OnStart()
    {
        // Children are cached in hierarchy order, and later code uses indexes 0, 3 and 4, so the
        // wagon needs at least five children in that order.
        _childs = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            _childs[i] = transform.GetChild(i);
        }
        _lineCollider.enabled = false;
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    public override void OnExit()
    {
        CharacterController.instance.transform.localScale = new Vector3(1, 1, 1);
        CharacterController.instance._inWagon = false;
        _childs[4].position = _childs[3].position;
        _lineCollider.enabled = false;
    }
    public override void OnEnter()
    {
        
        gameObject.layer = LayerMask.NameToLayer("IgnoreWallSlide");
        CharacterController.instance.transform.localScale = transform.localScale;
        CharacterController.instance._inWagon = true;
        if (!_end)
        {
            _childs[4].position = _childs[0].position;
            _lineCollider.enabled = true;
            if (_wagonTranslate)
            {
                
                if (!_wagonTranslate._activated)
                    _wagonTranslate.Move();
            }
        }

        

    }

    private void Expulse()
    {
       
        _lineCollider.enabled = false;
        if (_playerDetected)
        {
            // The impulse follows the wagon's up direction after the end rotation, so _endRotation
            // sets the launch angle.
            CharacterController.instance.Bump(transform.up * _expulsionForce);
        }
    }


    public void Open()
    {
        _childs[4].position = _childs[3].position;

        if (_end)
        {
            transform.DORotate(new Vector3(0, 0, _endRotation), _rotationTime,RotateMode.Fast).Play().OnComplete(()=> { Expulse(); });
        }
    }

    public void Close()
    {
        _childs[4].position = _childs[0].position;
        _lineCollider.enabled = true;
    }
}
