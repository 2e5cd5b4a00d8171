// Stand-in for the Unity engine (UnityEngine): Input answers what the host fed it for the frame, else nothing is pressed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53,
        A = 97, B = 98, C = 99, D = 100, E = 101, I = 105, R = 114, S = 115, T = 116,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, End = 279,
        F1 = 282, F12 = 293, Mouse0 = 323
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<string> queued = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> held = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static bool mouseUpNext, mouseUp;

        /// <summary>The host holds a key (a KeyCode name), a button or an axis name for the next frame.</summary>
        public static void Press(string name)
        {
            if (Enum.TryParse(name, true, out KeyCode k)) name = k.ToString();
            queued.Add(name);
            if (name == "Mouse0") mouseUpNext = true;
        }

        internal static void Clear() { queued.Clear(); held.Clear(); mouseUp = mouseUpNext = false; }
        internal static void BeginFrame()
        {
            held.Clear();
            foreach (string s in queued) held.Add(s);
            queued.Clear();
            mouseUp = !held.Contains("Mouse0") && mouseUpNext;
            if (mouseUp) mouseUpNext = false;
        }
        internal static void EndFrame() { }

        static bool Held(string name) { return held.Contains(name); }
        public static bool GetKey(KeyCode key) { return Held(key.ToString()); }
        /// <summary>
        /// Here this is the same test as GetKey, so it is true in any frame the key is held;
        /// Unity's GetKeyDown is true only in the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return Held(key.ToString()); }
        public static bool GetKey(string name) { return Held(name) || (name == "up" && Held("UpArrow")) || (name == "down" && Held("DownArrow")) || (name == "left" && Held("LeftArrow")) || (name == "right" && Held("RightArrow")); }
        public static bool GetButton(string name) { return Held(name); }
        public static bool GetButtonDown(string name) { return Held(name); }
        /// <summary>
        /// This gives only 0 or 1, with no smoothing and no negative side, and an unknown axis name
        /// gives 0 where Unity throws.
        /// </summary>
        public static float GetAxis(string name) { return Held(name) ? 1f : 0f; }
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Held("Mouse0"); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        public static Vector3 mousePosition { get; set; } = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        public static int touchCount { get { return Held("Mouse0") ? 1 : 0; } }
        public static Touch[] touches { get { return Held("Mouse0") ? new[] { new Touch { phase = TouchPhase.Began } } : new Touch[0]; } }
    }
}
