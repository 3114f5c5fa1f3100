// Stand-in for UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager: virtual axes and buttons with no device input: every axis reads 0 and no button is pressed.
namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name) => 0f;

        public static bool GetButtonDown(string name) => false;
    }
}
