// Stand-in for the device's key-mapping bridge (Java): no device behind it, so it offers no guides, keeps what is set and calls no listener back.
using UnityEngine;

namespace AndroidWrapper
{
    public class KeyMapUtilsWrapper
    {
        static KeyMapUtilsWrapper instance;

        public static KeyMapUtilsWrapper Instance => instance ??= new KeyMapUtilsWrapper();

        public bool initialized { get; private set; }
        public int frameValue { get; private set; }
        public string buttonInfo { get; private set; }
        public object guideListener { get; private set; }

        public void init() => initialized = true;

        public string getDeviceId() => SystemInfo.deviceUniqueIdentifier;

        // The device offers no key-mapping guides: an empty list, not null (null means "not known yet").
        public sbyte[] getGuideTypes() => new sbyte[0];

        public void setFrameValue(int value) => frameValue = value;

        public void unityLifeCycle(int state, int tutorial) { }

        public void unityControlSuccess(string button) { }

        public void unityButtonInfo(string info) => buttonInfo = info;

        // The game passes its tutorial manager (an OnListener); with no guide running it is never called.
        public void setKeyMapGuideListener(object listener) => guideListener = listener;

        public void startGuide(byte guideType) { }
    }
}
