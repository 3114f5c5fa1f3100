/*
 * Maps string animation events to sounds: each matching, non-muted entry plays or stops its own
 * AudioSource if one is assigned, and otherwise plays its sound ID through AudioManager.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class AnimationEventToSoundMappingElement
{
    public bool Mute;
    public string AnimationEventName;
    public SoundIds SoundIdToPlay = SoundIds.SOUND_NONE;
    [Tooltip("If AudioSource is Used, SoundIdToPlay is skipped")]
    public AudioSource AudioSourceToPlay;
    [Tooltip("use to stop the sound that is looped for example")]
    public bool StopInsteadOfPlaying;
}

public class AnimationEventToSoundMapper : MonoBehaviour
{
    public AnimationEventToSoundMappingElement[] SoundEvents;
    private GameObject Player;

    public bool ReportUnmappedEvents;
    public void SoundAnimationEvent(string param)
    {
        // The player reference is looked up from LevelController only once, on the first event.
        if (Player == null)
        {
            Player = LevelController.Instance.player;
        }
        for (var i = 0; i < SoundEvents.Length; i++)
        {
            // Null entries, entries with empty names and muted entries are ignored; every other
            // entry with the same name fires.
            if (SoundEvents[i] != null
                && SoundEvents[i].AnimationEventName.Length > 0
                && param.Equals(SoundEvents[i].AnimationEventName)
                && !SoundEvents[i].Mute)
            {
                if (SoundEvents[i].AudioSourceToPlay != null)
                {
                    // StopInsteadOfPlaying applies only to this AudioSource path; the sound ID
                    // path below always plays.
                    if (SoundEvents[i].StopInsteadOfPlaying) SoundEvents[i].AudioSourceToPlay.Stop();
                    else SoundEvents[i].AudioSourceToPlay.Play();
                }
                else if (SoundEvents[i].SoundIdToPlay != SoundIds.SOUND_NONE)
                {
                    // SOUND_NONE is the "no sound" value, so entries with neither a source nor an
                    // ID do nothing.
                    AudioManager.Instance.playSound(SoundEvents[i].SoundIdToPlay);
                }
            }
        }
    }
}
