// Stand-in for UnityEngine.Input and IMGUI's Event: the host sets keys, axes, mouse and scroll before each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly List<KeyCode> down = new List<KeyCode>();
        private static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        /// <summary>
        /// touchCount is always 0 in this stub, unlike Unity, which reports the number of current
        /// touches on touch devices.
        /// </summary>
        public static int touchCount => 0;

        internal static IEnumerable<KeyCode> PressedThisFrame => down.ToArray();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        /// <summary>
        /// Unlike Unity, this stub returns 0 for an axis name that has no value. Unity throws an
        /// ArgumentException for an axis that is not set up. Horizontal and Vertical also jump
        /// straight to -1, 0 or 1 here, without the gravity and sensitivity smoothing that Unity's
        /// Input Manager applies.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse ScrollWheel") return mouseScrollDelta.y * 0.1f;
            if (axes.TryGetValue(axisName, out var v)) return v;
            if (axisName == "Horizontal") return (held.Contains(KeyCode.RightArrow) || held.Contains(KeyCode.D) ? 1f : 0f) - (held.Contains(KeyCode.LeftArrow) || held.Contains(KeyCode.A) ? 1f : 0f);
            if (axisName == "Vertical") return (held.Contains(KeyCode.UpArrow) || held.Contains(KeyCode.W) ? 1f : 0f) - (held.Contains(KeyCode.DownArrow) || held.Contains(KeyCode.S) ? 1f : 0f);
            return 0f;
        }

        // ---- set by the host (stand-in only)
        public static void PressKey(KeyCode key) { Hold(key); releaseAfterFrame.Add(key); }
        public static void Hold(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void Release(KeyCode key) => held.Remove(key);
        public static void SetAxis(string name, float value) { if (value == 0f) axes.Remove(name); else axes[name] = value; }
        public static void MouseDown(int button) { if (!mouseHeld[button]) { mouseHeld[button] = true; mouseDown[button] = true; } }
        public static void MouseUp(int button) { if (mouseHeld[button]) { mouseHeld[button] = false; mouseUp[button] = true; } }
        public static void Scroll(float dy) => mouseScrollDelta = new Vector2(0f, dy);

        internal static void EndFrame()
        {
            down.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
            mouseScrollDelta = Vector2.zero;
            foreach (var k in releaseAfterFrame.ToArray()) { held.Remove(k); }
            releaseAfterFrame.Clear();
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); releaseAfterFrame.Clear(); axes.Clear();
            for (int i = 0; i < 3; i++) mouseHeld[i] = mouseDown[i] = mouseUp[i] = false;
            mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero;
        }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8 }

    public class Event
    {
        /// <summary>
        /// Event.current always starts as a Layout event and stays non-null until something
        /// replaces it. Unity sets it to null outside OnGUI calls.
        /// </summary>
        public static Event current { get; set; } = new Event { type = EventType.Layout };
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
