// Stand-in for the InControl input plug-in: the active device (a plain game pad that the host presses, without rumble) and the touch manager.
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        public static InputDevice ActiveDevice { get; } = new InputDevice();
    }

    public class InputDevice
    {
        internal readonly Buttons<InputControlType> controls = new Buttons<InputControlType>();

        public void SetControl(InputControlType control, bool down) => controls.Set(control, down);

        public void Vibrate(float intensity) { }
        public void StopVibration() { }
    }

    public class TouchManager : MonoBehaviour
    {
        public bool controlsEnabled = true;
    }
}
