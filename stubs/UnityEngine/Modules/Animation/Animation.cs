// Stand-in for UnityEngine Animation, AnimationState, AnimationClip, AnimationEvent: states and clips are kept by name, clips with their events and curves; Play marks the named clip playing for its length (the default clip plays when enabled); nothing moves, but a playing clip's active-state curves switch the object's children on and off.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip()
        {
            name = "";
        }

        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

        private readonly List<(string path, System.Type type, string property, AnimationCurve curve)> _curves = new List<(string, System.Type, string, AnimationCurve)>();

        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve) => _curves.Add((relativePath, type, propertyName, curve));

        // Only the curves of a child object's active state ("m_IsActive") are applied.
        public void SampleAnimation(GameObject go, float time)
        {
            foreach (var (path, type, property, curve) in _curves)
                if (type == typeof(GameObject) && property == "m_IsActive")
                    go.transform.Find(path)?.gameObject.SetActive(curve.Evaluate(time) >= 0.5f);
        }
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public AnimatorClipInfo animatorClipInfo { get; set; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }
        public string name => clip.name;
        public float length => clip.length;
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public bool enabled { get; set; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        // Play state; readonly, so an Instantiate copy starts stopped.
        private sealed class PlayState
        {
            public AnimationState playing;
            public float start;
            public bool sampledToEnd;
        }

        private readonly List<AnimationState> _states = new List<AnimationState>();
        private readonly PlayState _play = new PlayState();

        public AnimationClip clip { get; set; }
        // The default clip plays when the object is enabled.
        private void OnEnable()
        {
            Play();
        }

        // One frame of the playing clip: it is sampled at the time played, up to its end.
        internal void Step()
        {
            var state = _play.playing;
            if (state == null || _play.sampledToEnd) return;
            float time = Mathf.Min(state.time + (Time.time - _play.start) * Mathf.Abs(state.speed), state.length);
            _play.sampledToEnd = time >= state.length;
            state.clip.SampleAnimation(gameObject, time);
        }

        // The state for a name; a missing clip gets a blank zero-length one (no animation assets here).
        public AnimationState this[string name]
        {
            get
            {
                var state = _states.Find(s => s.name == name);
                if (state == null)
                {
                    AnimationClip source = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
                    state = new AnimationState(source);
                    _states.Add(state);
                }
                return state;
            }
        }

        public AnimationClip GetClip(string name)
        {
            if (clip != null && clip.name == name) return clip;
            return _states.Find(s => s.name == name)?.clip;
        }

        // Playing while less than the clip's length has passed at the state's speed.
        public bool isPlaying
        {
            get
            {
                var state = _play.playing;
                if (state == null) return false;
                if (state.speed == 0f) return true;
                float elapsed = (Time.time - _play.start) * Mathf.Abs(state.speed);
                return elapsed < state.length - state.time;
            }
        }

        public bool Play()
        {
            if (clip == null) return false;
            return Play(clip.name);
        }

        public bool Play(string animation)
        {
            if (animation == null) return false;
            _play.playing = this[animation];
            _play.playing.enabled = true;
            _play.start = Time.time;
            _play.sampledToEnd = false;
            return true;
        }

        public void Stop()
        {
            foreach (var state in _states)
            {
                state.enabled = false;
                state.time = 0f;
            }
            _play.playing = null;
        }

        public IEnumerator GetEnumerator() => _states.ToArray().GetEnumerator();
    }
}
