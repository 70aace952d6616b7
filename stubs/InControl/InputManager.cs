// Stand-in for the InControl input plug-in: the active device (no game pad here) and the touch manager.
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        public static InputDevice ActiveDevice { get; } = new InputDevice();
    }

    public class InputDevice
    {
        public float Vibration { get; private set; }

        public void Vibrate(float intensity) => Vibration = intensity;
        public void StopVibration() => Vibration = 0;
    }

    public class TouchManager : MonoBehaviour
    {
        public bool controlsEnabled = true;
    }
}
