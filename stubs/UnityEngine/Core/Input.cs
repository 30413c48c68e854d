// Stand-in for UnityEngine.Input: keys pressed through Engine.PressKey for one frame; touches and mouse set by the host or a test.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, R = 114, LeftShift = 304
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0];
        static Vector3 s_MousePosition;

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Vector3 mousePosition { get { return s_MousePosition; } }

        // The touches every frame reports until the next call (none by default); the mouse follows
        // the first touch, as Unity simulates it with touches.
        internal static void SetTouches(params Touch[] touches)
        {
            s_Touches = touches ?? new Touch[0];
            if (s_Touches.Length > 0) s_MousePosition = s_Touches[0].position;
        }
        internal static void SetMousePosition(Vector3 position) { s_MousePosition = position; }

        internal static void Press(KeyCode key) { s_Pending.Add(key); }

        // Start of a frame: keys pressed since the last frame are down (and held) in this one;
        // keys down in the last frame are up in this one.
        internal static void BeginFrame()
        {
            s_Up.Clear();
            s_Up.UnionWith(s_Down);
            s_Up.ExceptWith(s_Pending);
            s_Down.Clear();
            s_Down.UnionWith(s_Pending);
            s_Pending.Clear();
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_Touches = new Touch[0];
            s_MousePosition = Vector3.zero;
        }
    }
}
