// Stand-in for the InControl input plug-in: the active device (a plain game pad that the host presses, without rumble) and the touch manager.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        public static InputDevice ActiveDevice { get; } = new InputDevice();
    }

    public class InputDevice
    {
        readonly HashSet<InputControlType> _held = new HashSet<InputControlType>(), _last = new HashSet<InputControlType>();

        public void SetControl(InputControlType control, bool down) { if (down) _held.Add(control); else _held.Remove(control); }
        internal bool IsPressed(InputControlType control) => _held.Contains(control);
        internal bool WasPressed(InputControlType control) => _held.Contains(control) && !_last.Contains(control);
        internal void EndFrame() { _last.Clear(); _last.UnionWith(_held); }
        internal void Clear() { _held.Clear(); _last.Clear(); }

        public void Vibrate(float intensity) { }
        public void StopVibration() { }
    }

    public class TouchManager : MonoBehaviour
    {
        public bool controlsEnabled = true;
    }
}
