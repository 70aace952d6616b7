// Stand-in for the Unity engine (UnityEngine): application, input, screen, logging, JSON and the
// attributes that the scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's application, logging, JSON, input and screen classes in memory, with keys
    /// set through Input.SetKey and read against the state that EndFrame saves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public enum SystemLanguage { ChineseSimplified, English, French, Portuguese, Russian, Spanish, Unknown }

    public static class Application
    {
        static string _dataPath;
        public static string persistentDataPath
        {
            get
            {
                if (_dataPath == null) _dataPath = Path.Combine(Path.GetTempPath(), "rhythm-platformer");
                Directory.CreateDirectory(_dataPath);
                return _dataPath;
            }
            set { _dataPath = value; }
        }
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static bool isMobilePlatform { get { return false; } }
        public static int targetFrameRate = -1;
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        /// <summary>
        /// Draws nothing, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// IncludeFields adds public fields only, so private fields marked SerializeField are
        /// skipped and public properties are written, the reverse of Unity's JsonUtility.
        /// </summary>
        static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), _options); }
        public static T FromJson<T>(string json)
        {
            T result = JsonSerializer.Deserialize<T>(json, _options);
            Engine.FillDefaults(result, typeof(T), 0);
            return result;
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        Mouse0, Mouse1, Mouse2
    }

    // The buttons (keys, game pad controls) held now, and those held when the last frame ended.
    internal sealed class Buttons<T>
    {
        readonly HashSet<T> _held = new HashSet<T>(), _last = new HashSet<T>();

        public void Set(T button, bool down) { if (down) _held.Add(button); else _held.Remove(button); }
        public bool Held(T button) { return _held.Contains(button); }
        public bool Down(T button) { return _held.Contains(button) && !_last.Contains(button); }
        public void EndFrame() { _last.Clear(); _last.UnionWith(_held); }
        public void Clear() { _held.Clear(); _last.Clear(); }
    }

    public static class Input
    {
        static readonly Buttons<KeyCode> _keys = new Buttons<KeyCode>();
        public static Vector3 mousePosition;

        public static void SetKey(KeyCode key, bool down) { _keys.Set(key, down); }
        public static bool GetKey(KeyCode key) { return _keys.Held(key); }
        public static bool GetKeyDown(KeyCode key) { return _keys.Down(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        internal static void EndFrame() { _keys.EndFrame(); }
        internal static void Clear() { _keys.Clear(); mousePosition = default(Vector3); }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list of three modes, where Unity lists the modes the display reports.
        /// </summary>
        public static Resolution[] resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static Resolution currentResolution = resolutions[2];
        public static bool fullScreen = true;
        public static int width { get { return currentResolution.width; } }
        public static int height { get { return currentResolution.height; } }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution = new Resolution { width = width, height = height, refreshRate = currentResolution.refreshRate };
            fullScreen = fullscreen;
        }
    }
}
