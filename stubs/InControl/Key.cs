// Stand-in for the InControl input plug-in: keyboard keys and game pad controls.
namespace InControl
{
    /// <summary>
    /// This stub holds only these keys, far fewer than InControl's Key enum.
    /// </summary>
    public enum Key
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        LeftArrow, RightArrow, UpArrow, DownArrow, Space, Return, Escape, Tab, Backspace, Delete,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt
    }

    public enum InputControlType
    {
        DPadLeft, DPadRight, LeftStickLeft, LeftStickRight, RightStickLeft, RightStickRight,
        Action1, Action2, Action4, LeftTrigger, RightTrigger, LeftBumper, RightBumper, Start
    }
}
