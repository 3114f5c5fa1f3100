// Stand-in for UnityEngine Animation, AnimationState, AnimationClip, AnimationEvent: states and clips are kept by name, clips with their events; Play marks the named clip playing for its length; nothing moves.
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

        public void SampleAnimation(GameObject go, float time) { }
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
        }

        private readonly List<AnimationState> _states = new List<AnimationState>();
        private readonly PlayState _play = new PlayState();

        public AnimationClip clip { get; set; }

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
