// Stand-in for the InControl input plug-in: bindings of an action to a key or a game pad control.
using System;
using UnityEngine;

namespace InControl
{
    public abstract class BindingSource
    {
        public abstract string Name { get; }
        internal abstract bool Read(bool down);
        /// <summary>
        /// Bindings in this stub save and load as text, K: or D: followed by the enum name, while
        /// InControl writes binary data.
        /// </summary>
        internal abstract string Save();

        internal static BindingSource Parse(string s) => s.StartsWith("K:")
            ? new KeyBindingSource(Enum.Parse<Key>(s.Substring(2)))
            : new DeviceBindingSource(Enum.Parse<InputControlType>(s.Substring(2)));

        public static bool operator ==(BindingSource a, BindingSource b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(BindingSource a, BindingSource b) => !(a == b);
        public override bool Equals(object o) => o is BindingSource b && b.Save() == Save();
        public override int GetHashCode() => Save().GetHashCode();
    }

    public class KeyBindingSource : BindingSource
    {
        readonly Key key;
        readonly KeyCode code;

        public KeyBindingSource(Key key)
        {
            this.key = key;
            string n = key.ToString();
            if (n.Length == 4 && n.StartsWith("Key")) n = "Alpha" + n[3];
            code = Enum.Parse<KeyCode>(n);
        }

        public override string Name => key.ToString();
        internal override bool Read(bool down) => down ? Input.GetKeyDown(code) : Input.GetKey(code);
        internal override string Save() => "K:" + key;
    }

    public class DeviceBindingSource : BindingSource
    {
        readonly InputControlType control;

        public DeviceBindingSource(InputControlType control) { this.control = control; }

        public override string Name => control.ToString();
        internal override bool Read(bool down) => down ? InputManager.ActiveDevice.controls.Down(control) : InputManager.ActiveDevice.controls.Held(control);
        internal override string Save() => "D:" + control;
    }
}
