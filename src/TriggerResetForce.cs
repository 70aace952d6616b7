/*
 * When a Player-tagged collider enters the trigger, it resets the CharacterController instance's
 * force with _inputLock.
 */
using UnityEngine;

public class TriggerResetForce : MonoBehaviour
{
    public float _inputLock;
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            CharacterController.instance.ResetForce(_inputLock);
        }
    }
}
