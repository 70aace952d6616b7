/*
 * Triggers the character's jump when the left mouse button is pressed on the right half of the
 * screen, but only while the TouchManager's controls are enabled.
 */
using UnityEngine;
using InControl;

public class SpecificTouchControl : MonoBehaviour
{
    public TouchManager touchManager;

    private void Update()
    {
        // Screen.width / 2 is integer division, so on a 1921-pixel-wide screen the boundary is x =
        // 960.
        if (Input.mousePosition.x > Screen.width / 2 && Input.GetMouseButtonDown(0) && touchManager.controlsEnabled)
            CharacterController.instance.TriggerJump();
    }
}
