// Stand-in for UnityEngine.Input: nothing is pressed or touched unless a test or the host sets it (SetKey, SetMouseButton, SetButton, SetAxis, SetTouches, mousePosition); a press reads as "Down" during the first frame that asks after it is set.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        sealed class State
        {
            public bool held;
            public int downFrame = Never;
            public int upFrame = Never;
        }

        const int Never = int.MinValue;
        const int Pending = int.MinValue + 1;

        static readonly Dictionary<object, State> states = new Dictionary<object, State>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] currentTouches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get; set; } = true;
        public static Gyroscope gyro { get; } = new Gyroscope();

        public static int touchCount => currentTouches.Length;
        public static Touch[] touches => (Touch[])currentTouches.Clone();
        public static Touch GetTouch(int index) => currentTouches[index];

        public static bool GetKey(KeyCode key) => Held(key);
        public static bool GetKeyDown(KeyCode key) => Down(key);
        public static bool GetKeyUp(KeyCode key) => Up(key);
        public static bool GetMouseButton(int button) => Held(MouseKey(button));
        public static bool GetMouseButtonDown(int button) => Down(MouseKey(button));
        public static bool GetMouseButtonUp(int button) => Up(MouseKey(button));
        public static bool GetButton(string buttonName) => Held(buttonName);
        public static bool GetButtonDown(string buttonName) => Down(buttonName);
        public static bool GetButtonUp(string buttonName) => Up(buttonName);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;

        // ---- set by tests and the host ----
        public static void SetTouches(params Touch[] touches) => currentTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        public static void SetKey(KeyCode key, bool pressed) => Set(key, pressed);
        public static void SetMouseButton(int button, bool pressed) => Set(MouseKey(button), pressed);
        public static void SetButton(string buttonName, bool pressed) => Set(buttonName, pressed);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void ResetInputAxes()
        {
            states.Clear();
            axes.Clear();
            currentTouches = new Touch[0];
        }

        static KeyCode MouseKey(int button) => KeyCode.Mouse0 + button;

        static void Set(object id, bool pressed)
        {
            if (!states.TryGetValue(id, out State s)) states[id] = s = new State();
            if (s.held == pressed) return;
            s.held = pressed;
            if (pressed) s.downFrame = Pending; else s.upFrame = Pending;
        }

        static bool Held(object id) => states.TryGetValue(id, out State s) && s.held;

        static bool Down(object id)
        {
            if (!states.TryGetValue(id, out State s)) return false;
            if (s.downFrame == Pending) s.downFrame = Time.frameCount;
            return s.downFrame == Time.frameCount;
        }

        static bool Up(object id)
        {
            if (!states.TryGetValue(id, out State s)) return false;
            if (s.upFrame == Pending) s.upFrame = Time.frameCount;
            return s.upFrame == Time.frameCount;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public class Gyroscope
    {
        internal Gyroscope() { }

        public bool enabled { get; set; }
        public float updateInterval { get; set; }
        public Vector3 rotationRate => Vector3.zero;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105,
        J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114,
        S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287,
        F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }
}
