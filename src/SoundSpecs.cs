using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class SoundSpecs : IListItem<SoundIds> {
    /// <summary>
    /// Variations of the sound; callers pick one at random or take the first.
    /// </summary>
    public AudioClip[] sounds;
    public AudioMixerGroup audioMixerGroup;
    /// <summary>
    /// Base pitch. A random factor between PitchShiftRangeFrom and PitchShiftRangeTo multiplies it;
    /// both at 1 means no shift.
    /// </summary>
    public float Pitch = 1f;
    public float PitchShiftRangeFrom = 1f;
    public float PitchShiftRangeTo = 1f;

    /// <summary>
    /// One source per clip, made on first use and reused, so a caller that later turns off a loop
    /// gets the same source that plays it.
    /// </summary>
    [System.NonSerialized] public List<AudioSource> sources = new List<AudioSource>();

    /// <summary>
    /// The source object is named after the clip (AudioManager.stopSound matches by name) and
    /// survives scene loads like the config holding it.
    /// </summary>
    public AudioSource getSource(AudioClip clip) {
        for (int i = 0; i < sources.Count; i++) {
            if (sources[i].clip == clip) {
                return sources[i];
            }
        }

        GameObject sourceObject = new GameObject(clip != null ? clip.name : id.ToString());
        Object.DontDestroyOnLoad(sourceObject);
        AudioSource source = sourceObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.outputAudioMixerGroup = audioMixerGroup;
        sources.Add(source);
        return source;
    }
}
