/*
 * Holds an audio source, a pool of clips, and ranges for volume and pitch, and plays a random clip
 * from the pool at a random volume and pitch. Every play method first calls RandomizeNextSound.
 * That method writes the chosen index through the caller's ref variables and records it as the
 * last index, so the caller owns the repeat-avoidance state and may share it, for example through
 * a static field. PlaySound uses PlayOneShot, so its clips can overlap, while PlaySoundLoop
 * replaces the source's clip and loops it.
 */
using UnityEngine;

[System.Serializable]
public class AudioSourceAndClips
{
    public AudioSource AudioSourceRef;
    public AudioClip[] AudioClipsRef;

    /// <summary>
    /// With all four ranges at their default of 1, volume and pitch come out unchanged; otherwise
    /// the float Random.Range picks a value between min and max.
    /// </summary>
    public float MinVolumeRange = 1;
    public float MaxVolumeRange = 1;
    public float MinPitchRange = 1;
    public float MaxPitchRange = 1;

    /// <summary>
    /// Plays on the given source instead of AudioSourceRef, and sets that source's volume and
    /// pitch.
    /// </summary>
    public static void PlaySound(AudioSource audioSource, AudioSourceAndClips audioSourceAndClipsConfiguration,
        ref int soundToPlayIndexVariable, ref int lastIndexToPlayStaticVariable)
    {
        RandomizeNextSound(audioSourceAndClipsConfiguration, ref soundToPlayIndexVariable, ref lastIndexToPlayStaticVariable);
        audioSource.volume = Random.Range(audioSourceAndClipsConfiguration.MinVolumeRange, audioSourceAndClipsConfiguration.MaxVolumeRange);
        audioSource.pitch = Random.Range(audioSourceAndClipsConfiguration.MinPitchRange, audioSourceAndClipsConfiguration.MaxPitchRange);
        audioSource.PlayOneShot(audioSourceAndClipsConfiguration.AudioClipsRef[soundToPlayIndexVariable]);
    }

    public static void PlaySound(AudioSourceAndClips audioSourceAndClipsConfiguration, 
        ref int soundToPlayIndexVariable, ref int lastIndexToPlayStaticVariable)
    {
        RandomizeNextSound(audioSourceAndClipsConfiguration, ref soundToPlayIndexVariable, ref lastIndexToPlayStaticVariable);
        audioSourceAndClipsConfiguration.AudioSourceRef.volume = Random.Range(audioSourceAndClipsConfiguration.MinVolumeRange, audioSourceAndClipsConfiguration.MaxVolumeRange);
        audioSourceAndClipsConfiguration.AudioSourceRef.pitch = Random.Range(audioSourceAndClipsConfiguration.MinPitchRange, audioSourceAndClipsConfiguration.MaxPitchRange);
        audioSourceAndClipsConfiguration.AudioSourceRef.PlayOneShot(audioSourceAndClipsConfiguration.AudioClipsRef[soundToPlayIndexVariable]);
    }
    
    public static void PlaySoundLoop(AudioSourceAndClips audioSourceAndClipsConfiguration,
        ref int soundToPlayIndexVariable, ref int lastIndexToPlayStaticVariable)
    {
        RandomizeNextSound(audioSourceAndClipsConfiguration, ref soundToPlayIndexVariable, ref lastIndexToPlayStaticVariable);
        audioSourceAndClipsConfiguration.AudioSourceRef.volume = Random.Range(audioSourceAndClipsConfiguration.MinVolumeRange, audioSourceAndClipsConfiguration.MaxVolumeRange);
        audioSourceAndClipsConfiguration.AudioSourceRef.pitch = Random.Range(audioSourceAndClipsConfiguration.MinPitchRange, audioSourceAndClipsConfiguration.MaxPitchRange);
        
        audioSourceAndClipsConfiguration.AudioSourceRef.clip = audioSourceAndClipsConfiguration.AudioClipsRef[soundToPlayIndexVariable];
        audioSourceAndClipsConfiguration.AudioSourceRef.loop = true;
        audioSourceAndClipsConfiguration.AudioSourceRef.Play();
    }
    
    /// <summary>
    /// With two or more clips, this keeps drawing until the index differs from the last one, so no
    /// clip plays twice in a row. For example, with 3 clips and a last index of 1, draws of 1 are
    /// rejected until 0 or 2 comes up. With one clip it always picks 0.
    /// </summary>
    private static void RandomizeNextSound(AudioSourceAndClips audioSourceAndClipsConfiguration,
        ref int soundToPlayIndexVariable, ref int lastIndexToPlayStaticVariable)
    {
        if (audioSourceAndClipsConfiguration.AudioClipsRef.Length > 1)
        {
            do
            {
                soundToPlayIndexVariable = Random.Range(0, audioSourceAndClipsConfiguration.AudioClipsRef.Length);
            } while (soundToPlayIndexVariable == lastIndexToPlayStaticVariable);
        }
        else
        {
            soundToPlayIndexVariable = 0;
        }
        lastIndexToPlayStaticVariable = soundToPlayIndexVariable;
    }
}
