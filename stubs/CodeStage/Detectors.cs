// Stand-in for CodeStage.AntiCheat.Detectors: detectors that watch for cheats and never detect one here.
using UnityEngine;
using UnityEngine.Events;

namespace CodeStage.AntiCheat.Detectors
{
    public abstract class CheatDetector : MonoBehaviour
    {
        public UnityEvent detectionEvent = new UnityEvent();

        public void StartDetection(UnityAction callback)
        {
            if (callback != null) detectionEvent.AddListener(callback);
        }
    }

    public class SpeedHackDetector : CheatDetector { }

    public class TimeCheatingDetector : CheatDetector { }

    public class ObscuredCheatingDetector : CheatDetector { }
}
