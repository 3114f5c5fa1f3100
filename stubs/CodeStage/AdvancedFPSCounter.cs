// Stand-in for CodeStage.AdvancedFPSCounter: AFPSCounter counts real frames (1 / unscaled frame time) and keeps its settings; it draws nothing.
using System.Collections.Generic;
using CodeStage.AdvancedFPSCounter.CountersData;
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public enum OperationMode { Background, Normal }

    public class AFPSCounter : MonoBehaviour
    {
        const int MaxSamples = 1000;

        public static AFPSCounter Instance { get; private set; }

        public FPSCounterData fpsCounter = new FPSCounterData();
        public DeviceInfoCounterData deviceInfoCounter = new DeviceInfoCounterData();
        public OperationMode OperationMode { get; set; } = OperationMode.Normal;
        public bool AutoScale { get; set; }

        private readonly List<float> samples = new List<float>();

        public static AFPSCounter AddToScene(bool keepAlive = true)
        {
            if (Instance != null) return Instance;
            var go = new GameObject("Advanced FPS Counter");
            var counter = go.AddComponent<AFPSCounter>();
            if (keepAlive) DontDestroyOnLoad(go);
            return counter;
        }

        // Median of the frame rates seen so far (the last MaxSamples frames); 0 before any frame.
        public float CountFPSMedian()
        {
            if (samples.Count == 0) return 0f;
            var sorted = new List<float>(samples);
            sorted.Sort();
            int mid = sorted.Count / 2;
            return sorted.Count % 2 == 1 ? sorted[mid] : (sorted[mid - 1] + sorted[mid]) * 0.5f;
        }

        private void Awake()
        {
            if (Instance == null) Instance = this;
        }

        private void Update()
        {
            if (Time.unscaledDeltaTime <= 0f) return;
            samples.Add(1f / Time.unscaledDeltaTime);
            if (samples.Count > MaxSamples) samples.RemoveAt(0);
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }
    }
}

namespace CodeStage.AdvancedFPSCounter.CountersData
{
    [System.Serializable]
    public class FPSCounterData
    {
        /// <summary>
        /// These flags are only stored in this stub, whereas in the library Render decides whether
        /// the FPS counter is shown on screen.
        /// </summary>
        public bool Render;
        public bool RenderAutoAdd;
        public bool RenderNewLine;
    }

    [System.Serializable]
    public class DeviceInfoCounterData
    {
        public bool Enabled;
    }
}
