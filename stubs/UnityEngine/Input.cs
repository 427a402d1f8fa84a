// Plain stand-in for the Unity engine API: Input, fed by the host (setKey, setMouseButton, setAxis, mousePosition), and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();

        /// <summary>
        /// Screen coordinates: origin bottom-left, y up. Settable by the host.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) { return sHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }

        public static bool GetMouseButton(int button) { return GetKey(mouseKey(button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(mouseKey(button)); }

        public static float GetAxis(string axisName) { return sAxes.TryGetValue(axisName, out float value) ? value : 0f; }

        private static KeyCode mouseKey(int button) { return KeyCode.Mouse0 + button; }

        // Host side, not Unity API.

        /// <summary>
        /// Pressing a key that was up also marks it down for this frame.
        /// </summary>
        public static void setKey(KeyCode key, bool held)
        {
            if (!held)
            {
                sHeld.Remove(key);
            }
            else if (sHeld.Add(key))
            {
                sDown.Add(key);
            }
        }

        public static void setMouseButton(int button, bool held) { setKey(mouseKey(button), held); }

        public static void setAxis(string name, float value) { sAxes[name] = value; }

        /// <summary>
        /// Clears what happened this frame (keys gone down); held keys and axes stay.
        /// </summary>
        public static void endFrame() { sDown.Clear(); }

        public static void reset()
        {
            sHeld.Clear();
            sDown.Clear();
            sAxes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None,
        Backspace, Tab, Return, Escape, Space, Delete,
        Plus, Comma, Minus, Period, Equals,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPlus, KeypadMinus,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2
    }
}
