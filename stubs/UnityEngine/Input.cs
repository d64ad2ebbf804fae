// Stand-in for Unity's input device and GUI events: the host sets key states and mouse axes between frames.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Dictionary<string, float> axes = new Dictionary<string, float>(), pendingAxes = new Dictionary<string, float>();
        internal static List<Event> events = new List<Event>();

        /// <summary>Host side: the key or button is held from the next frame on (or released).</summary>
        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown) pending.Add(key); else pending.Remove(key);
        }
        /// <summary>Host side: the axis value for the next frame only.</summary>
        public static void SetAxis(string axis, float value) { pendingAxes[axis] = value; }

        internal static void Reset()
        {
            held.Clear(); pending.Clear(); down.Clear(); up.Clear(); axes.Clear(); pendingAxes.Clear(); events.Clear();
        }

        internal static void BeginFrame()
        {
            down = new HashSet<KeyCode>(pending.Except(held));
            up = new HashSet<KeyCode>(held.Except(pending));
            held = new HashSet<KeyCode>(pending);
            axes = pendingAxes;
            pendingAxes = new Dictionary<string, float>();
            foreach (var key in down)
            {
                bool mouse = key >= KeyCode.Mouse0;
                events.Add(new Event { type = mouse ? EventType.MouseDown : EventType.KeyDown, isMouse = mouse, isKey = !mouse, keyCode = mouse ? KeyCode.None : key, button = mouse ? key - KeyCode.Mouse0 : 0 });
            }
            // Only mouse buttons get an up event; Unity also sends KeyUp to OnGUI.
            foreach (var key in up.Where(k => k >= KeyCode.Mouse0))
                events.Add(new Event { type = EventType.MouseUp, isMouse = true, button = key - KeyCode.Mouse0 });
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        /// <summary>
        /// An unset axis gives 0 here; Unity throws for an axis missing from its input settings.
        /// </summary>
        public static float GetAxisRaw(string axis) { return axes.TryGetValue(axis, out var v) ? v : 0f; }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4 }

    public class Event
    {
        public static Event current;
        public EventType type;
        public bool isKey, isMouse;
        public KeyCode keyCode;
        public int button;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }
}
