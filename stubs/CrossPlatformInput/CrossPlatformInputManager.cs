// Stand-in for UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager: virtual axes and buttons read from a static state that only a caller's Set... calls change (no device input).
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly Dictionary<string, int> pressedFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, int> releasedFrame = new Dictionary<string, int>();

        public static float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);

        public static bool GetButton(string name) => held.Contains(name);

        // Like a virtual button, a press or release made during frame N is seen in frame N + 1.
        public static bool GetButtonDown(string name) => pressedFrame.TryGetValue(name, out int f) && f == Time.frameCount - 1;
        public static bool GetButtonUp(string name) => releasedFrame.TryGetValue(name, out int f) && f == Time.frameCount - 1;

        public static void SetAxis(string name, float value) => axes[name] = value;

        public static void SetButtonDown(string name)
        {
            if (held.Add(name)) pressedFrame[name] = Time.frameCount;
        }

        public static void SetButtonUp(string name)
        {
            if (held.Remove(name)) releasedFrame[name] = Time.frameCount;
        }
    }
}
