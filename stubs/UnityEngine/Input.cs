// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Key and touch state is set by the host: SetKey (down/up last for one frame), SetTouches.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }

        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static Touch[] touches => (Touch[])touchList.Clone();

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            else if (!pressed && held.Remove(key)) up.Add(key);
        }
        public static void SetTouches(params Touch[] touches) { touchList = touches ?? new Touch[0]; }

        /// <summary>
        /// A name is matched to a KeyCode member with spaces removed and case ignored, so "left
        /// shift" gives LeftShift and "up" gives UpArrow. Unity's keypad names such as "[1]" throw
        /// here.
        /// </summary>
        static KeyCode Parse(string name)
        {
            var n = name.Replace(" ", "");
            if (n.EndsWith("arrow", StringComparison.OrdinalIgnoreCase)) n = n.Substring(0, n.Length - 5);
            if (n.Length == 1 && char.IsDigit(n[0])) n = "Alpha" + n;
            if (Enum.TryParse(n + "Arrow", true, out KeyCode arrow) && n.Length > 1) return arrow;
            if (Enum.TryParse(n, true, out KeyCode key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { held.Clear(); EndFrame(); touchList = new Touch[0]; }
    }
}
