// Stand-in for UnityEngine AudioSource, AudioClip, AudioRolloffMode, AudioSourceCurveType: keep what is set; no sound is made. A source plays from Play until Stop, or until a clip of known length has run out when not looping.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public enum AudioSourceCurveType
    {
        CustomRolloff = 0,
        SpatialBlend = 1,
        Spread = 3
    }

    public sealed class AudioClip : Object
    {
        public AudioClip()
        {
            name = "";
        }

        // Seconds; 0 for a blank clip.
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        private Dictionary<AudioSourceCurveType, AnimationCurve> _curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();

        // Play state; readonly, so an Instantiate copy starts silent.
        private sealed class PlayState
        {
            public bool playing;
            public float start;
            public float oneShotEnd = float.NegativeInfinity;
        }

        private readonly PlayState _state = new PlayState();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float spatialBlend { get; set; }
        public bool spatialize { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;

        private static float Now => Time.unscaledTime;

        private float PlayTime(AudioClip c) => c.length / Mathf.Max(Mathf.Abs(pitch), 1e-4f);

        public bool isPlaying
        {
            get
            {
                if (Now < _state.oneShotEnd) return true;
                if (!_state.playing) return false;
                if (!loop && clip != null && clip.length > 0f && Now - _state.start >= PlayTime(clip)) _state.playing = false;
                return _state.playing;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            _state.playing = true;
            _state.start = Now;
        }

        public void Stop()
        {
            _state.playing = false;
            _state.oneShotEnd = float.NegativeInfinity;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>
        /// volumeScale is ignored in this stub, while Unity scales the one-shot's loudness by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            _state.oneShotEnd = Mathf.Max(_state.oneShotEnd, Now + PlayTime(clip));
        }

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => _curves[type] = curve;
    }
}
