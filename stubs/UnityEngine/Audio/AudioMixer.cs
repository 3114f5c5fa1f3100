// Stand-in for UnityEngine.Audio AudioMixer and AudioMixerGroup: exposed parameters keep the values set; no mixing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            if (name == null) return false;
            _parameters[name] = value;
            return true;
        }

        // False (and 0) for a parameter never set.
        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            return name != null && _parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}
