// Stand-in for UnityEngine.Input: nothing is pressed or touched unless a test or the host sets it (SetTouches, mousePosition); no key or button is ever down.
namespace UnityEngine
{
    public static class Input
    {
        static Touch[] currentTouches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get; set; } = true;
        public static Gyroscope gyro { get; } = new Gyroscope();

        public static int touchCount => currentTouches.Length;
        public static Touch[] touches => (Touch[])currentTouches.Clone();
        public static Touch GetTouch(int index) => currentTouches[index];

        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;

        // ---- set by tests and the host ----
        public static void SetTouches(params Touch[] touches) => currentTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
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
        /// <summary>
        /// This stays zero even after enabled is set, whereas Unity reports the device's rotation
        /// when a gyroscope is present.
        /// </summary>
        public Vector3 rotationRate => Vector3.zero;
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B = 98, C = 99, D = 100, E = 101, G = 103, H = 104, I = 105,
        K = 107, L = 108, M = 109, N = 110, O = 111, P = 112,
        S = 115, T = 116, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        RightArrow = 275,
        LeftArrow = 276,
        F2 = 283, F3 = 284, F5 = 286, F6 = 287,
        F7 = 288,
        LeftShift = 304
    }
}
