// Stand-in for UnityEngine.Input (engine not rebuilt): key, axis and touch state set by the start program.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> down = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> up = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, int> holdFrames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, int> axisFrames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        static readonly List<Touch> touchList = new List<Touch>();
        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int index) => touchList[index];

        static string Name(KeyCode k) => k.ToString();
        public static bool GetKeyDown(KeyCode key) => down.Contains(Name(key));
        public static bool GetKeyUp(KeyCode key) => up.Contains(Name(key));
        /// <summary>
        /// An axis name that was never set gives 0 here, where Unity throws an ArgumentException
        /// for an axis not set up in its Input Manager. The value is also returned at once, without
        /// the gravity or sensitivity smoothing that Unity applies to key-driven axes.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;

        /// <summary>The start program presses a key (or button) and holds it for the given frames.</summary>
        public static void PressKey(string name, int frames = 1)
        {
            if (!held.Contains(name)) down.Add(name);
            held.Add(name);
            holdFrames[name] = Math.Max(1, frames);
        }
        /// <summary>The start program sets an axis for the given frames (0 frames: until set again).</summary>
        public static void SetAxis(string name, float value, int frames = 0)
        {
            axes[name] = value;
            if (frames > 0) axisFrames[name] = frames; else axisFrames.Remove(name);
        }

        internal static void ResetAll() { held.Clear(); down.Clear(); up.Clear(); holdFrames.Clear(); axes.Clear(); axisFrames.Clear(); touchList.Clear(); }
        internal static void BeginFrame() { }
        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            foreach (var k in holdFrames.Keys.ToArray())
                if (--holdFrames[k] <= 0) { holdFrames.Remove(k); held.Remove(k); up.Add(k); }
            foreach (var k in axisFrames.Keys.ToArray())
                if (--axisFrames[k] <= 0) { axisFrames.Remove(k); axes[k] = 0f; }
        }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7
    }
}
