/*
 * Rope the player grabs by entering its trigger. It tells CharacterController it is on this rope
 * and attaches the player's Rigidbody2D to the HingeJoint2D. Drop detaches the joint and starts a
 * half-second cooldown, during which _activated blocks grabbing again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Swing : MonoBehaviour
{
    public bool _activated;
    public HingeJoint2D _grip;
    // Start is called before the first frame update
    void Start()
    {
        _grip.connectedAnchor = transform.position;
    }

   

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player" && !_grip.enabled && !_activated)
        {
            CharacterController.instance._onRope = true;
            CharacterController.instance._Rope = this;
            CharacterController.instance.PickRope();
            _grip.enabled = true;

            // The anchor is set in the connected body's local space, two units below the player's
            // origin, so the player hangs from that point. Rotation is unfrozen so the body can
            // swing.
            _grip.connectedAnchor = new Vector2(0, -2);
            Rigidbody2D rb = other.GetComponent<Rigidbody2D>();
            _grip.connectedBody = rb;
            rb.freezeRotation = false;
        }
    }

    public void Drop()
    {
        if (_grip.enabled)
        {
            CharacterController.instance._Rope = null;
            _grip.connectedBody = null;
            _grip.connectedAnchor = transform.position;
            _grip.enabled = false;
            StartCoroutine(SetCooldown());
        }
    }

    IEnumerator SetCooldown()
    {
        _activated = true;
        yield return new WaitForSeconds(0.5f);
        _activated = false;
    }
}
