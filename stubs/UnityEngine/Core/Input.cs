// Stand-in for UnityEngine.Input (Unity engine): keys, axes, mouse and touches that the host presses between frames.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Prev = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Vector3 s_Mouse, s_PrevMouse, s_MouseDelta;
        static Vector2 s_Scroll, s_PendingScroll;
        static string s_InputString = "";

        public static Vector3 mousePosition { get { return s_Mouse; } }
        public static Vector2 mouseScrollDelta { get { return s_Scroll; } }
        /// <summary>
        /// Always true in this stub, whereas Unity reports whether a mouse device is actually
        /// present.
        /// </summary>
        public static bool mousePresent { get { return true; } }
        public static bool anyKey { get { return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0; } }
        public static string inputString { get { return s_InputString; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static string[] GetJoystickNames() { return new string[0]; }

        // ---- host side ----

        public static void PressKey(KeyCode key) { s_Held.Add(key); }
        public static void ReleaseKey(KeyCode key) { s_Held.Remove(key); }
        public static void SetAxis(string axis, float value) { s_Axes[axis] = value; }
        public static void SetMouseButton(int button, bool down) { if (down) PressKey(KeyCode.Mouse0 + button); else ReleaseKey(KeyCode.Mouse0 + button); }
        public static void SetMousePosition(Vector3 position) { s_Mouse = position; }
        public static void SetMouseScrollDelta(Vector2 delta) { s_PendingScroll = delta; }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            StringBuilder sb = new StringBuilder();
            foreach (KeyCode k in s_Held)
            {
                if (s_Prev.Contains(k)) continue;
                s_Down.Add(k);
                // Only lowercase letters, digits, space, backspace and return go into inputString
                // here, with Shift and every other key ignored, whereas Unity fills it with the
                // characters actually typed, capitals included.
                if (k >= KeyCode.A && k <= KeyCode.Z) sb.Append((char)('a' + (k - KeyCode.A)));
                else if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) sb.Append((char)('0' + (k - KeyCode.Alpha0)));
                else if (k == KeyCode.Space) sb.Append(' ');
                else if (k == KeyCode.Backspace) sb.Append('\b');
                else if (k == KeyCode.Return) sb.Append('\n');
            }
            foreach (KeyCode k in s_Prev)
                if (!s_Held.Contains(k)) s_Up.Add(k);
            s_Prev.Clear();
            s_Prev.UnionWith(s_Held);
            s_InputString = sb.ToString();
            s_MouseDelta = s_Mouse - s_PrevMouse;
            s_PrevMouse = s_Mouse;
            s_Scroll = s_PendingScroll;
            s_PendingScroll = Vector2.zero;
        }

        internal static void Reset()
        {
            s_Held.Clear(); s_Prev.Clear(); s_Down.Clear(); s_Up.Clear(); s_Axes.Clear();
            s_Mouse = s_PrevMouse = s_MouseDelta = Vector3.zero;
            s_Scroll = s_PendingScroll = Vector2.zero;
            s_InputString = "";
        }

        // ---- keys ----

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        static KeyCode KeyFromName(string name)
        {
            string n = name.ToLowerInvariant();
            if (n.Length == 1)
            {
                char c = n[0];
                if (c >= 'a' && c <= 'z') return KeyCode.A + (c - 'a');
                if (c >= '0' && c <= '9') return KeyCode.Alpha0 + (c - '0');
            }
            switch (n)
            {
                case "space": return KeyCode.Space;
                case "return": case "enter": return KeyCode.Return;
                case "escape": return KeyCode.Escape;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
                case "delete": return KeyCode.Delete;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
                case "mouse 0": return KeyCode.Mouse0;
                case "mouse 1": return KeyCode.Mouse1;
                case "mouse 2": return KeyCode.Mouse2;
            }
            if (n.Length >= 2 && n[0] == 'f' && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 15) return KeyCode.F1 + (f - 1);
            KeyCode k;
            if (Enum.TryParse(name, true, out k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- buttons and axes (the default input manager) ----

        static KeyCode[] ButtonKeys(string button)
        {
            switch (button)
            {
                case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
                case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
                case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
                case "Jump": return new[] { KeyCode.Space };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 };
                case "Cancel": return new[] { KeyCode.Escape, KeyCode.JoystickButton1 };
            }
            return new KeyCode[0];
        }

        /// <summary>
        /// A button name outside ButtonKeys gives false here unless the host set a nonzero axis of
        /// that name, whereas Unity throws ArgumentException for a button its Input Manager does
        /// not define.
        /// </summary>
        public static bool GetButton(string button)
        {
            foreach (KeyCode k in ButtonKeys(button)) if (GetKey(k)) return true;
            return GetAxisRaw(button) != 0f && !IsKnownAxisButton(button);
        }

        public static bool GetButtonDown(string button)
        {
            foreach (KeyCode k in ButtonKeys(button)) if (GetKeyDown(k)) return true;
            return false;
        }

        public static bool GetButtonUp(string button)
        {
            foreach (KeyCode k in ButtonKeys(button)) if (GetKeyUp(k)) return true;
            return false;
        }

        static bool IsKnownAxisButton(string button) { return ButtonKeys(button).Length > 0; }

        /// <summary>
        /// This stub returns the raw value with no smoothing, whereas Unity's GetAxis eases
        /// keyboard axes toward their target using the axis sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static float GetAxisRaw(string axisName)
        {
            float set;
            if (s_Axes.TryGetValue(axisName, out set) && set != 0f) return set;
            switch (axisName)
            {
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse X": return s_MouseDelta.x * 0.1f;
                case "Mouse Y": return s_MouseDelta.y * 0.1f;
                case "Mouse ScrollWheel": return s_Scroll.y * 0.1f;
            }
            // An axis name that is not listed gives 0 here, whereas Unity throws ArgumentException
            // for an axis its Input Manager does not define.
            return 0f;
        }
    }
}
