// Stand-in for UnityEngine Animator, AnimatorStateInfo, AnimatorClipInfo, AnimatorCullingMode, RuntimeAnimatorController: parameters, layer weights and the played state are kept; nothing moves, but a trigger plays the controller's clip of its name, whose events reach the object's scripts at their times.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0
    }

    public class RuntimeAnimatorController : Object
    {
        // The controller's clips; a clip is entered when the trigger of its name is set (the editor's transitions).
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorClipInfo
    {
        public float weight { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public bool IsName(string name) =>
            this.name != null && name != null && (this.name == name || name.EndsWith("." + this.name));
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private readonly Dictionary<string, int> _layers = new Dictionary<string, int> { { "Base Layer", 0 } };
        private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        private readonly Dictionary<int, string> _states = new Dictionary<int, string>();

        private AnimationClip _playing;
        private float _playTime;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorCullingMode cullingMode { get; set; }

        // FNV-1a: a fixed id per name.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? "") hash = (hash ^ c) * 16777619;
                return (int)hash;
            }
        }

        private T Get<T>(int id) => _parameters.TryGetValue(id, out var v) && v is T t ? t : default;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            _parameters[id] = true;
            AnimationClip clip = System.Array.Find(runtimeAnimatorController?.animationClips ?? new AnimationClip[0], c => StringToHash(c.name) == id);
            if (clip == null) return;
            _parameters[id] = false;
            _playing = clip;
            _playTime = 0f;
            _states[0] = clip.name;
        }

        // One frame of the playing clip: the events it passes are sent to the object's scripts; at its end the state is left.
        internal void Step(float deltaTime)
        {
            if (_playing == null) return;
            float from = _playTime;
            _playTime += deltaTime * speed;
            AnimationClip clip = _playing;
            foreach (AnimationEvent e in clip.events)
                if (e.time >= from && (e.time < _playTime || _playTime >= clip.length) && _playing == clip) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
            if (_playing == clip && _playTime >= clip.length)
            {
                _playing = null;
                _states.Remove(0);
            }
        }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _parameters[id] = false;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => _parameters[id] = value;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => _parameters[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);

        // Any layer name gets a fixed index on this animator; "Base Layer" is 0.
        public int GetLayerIndex(string layerName)
        {
            if (layerName == null) return -1;
            if (!_layers.TryGetValue(layerName, out int index))
            {
                index = _layers.Count;
                _layers[layerName] = index;
            }
            return index;
        }

        public void SetLayerWeight(int layerIndex, float weight) => _layerWeights[layerIndex] = weight;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            _states[layer < 0 ? 0 : layer] = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            _states.TryGetValue(layerIndex, out string name);
            return new AnimatorStateInfo { name = name };
        }

        public void Update(float deltaTime) { }
    }
}
