/*
 * Plays a random clip from the pool after StartDelay, either once on Awake or on every enable
 * depending on AwakeOnly. With Loop set, it repeats indefinitely with random gaps.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayRandomSoundOnEnable : MonoBehaviour
{
    public AudioSourceAndClips AudioSourceAndClipsToPlayOnEnable;
    public bool AwakeOnly;
    public bool Loop;
    public float StartDelay;
    public float LoopDelayMin;
    public float LoopDelayMax;
    
    private int _lastSoundId;
    private int _nextSoundId;

    private void Awake()
    {
        if (AwakeOnly)
        {
            PlaySound();
        }
    }

    private void OnEnable()
    {
        if (!AwakeOnly)
        {
            PlaySound();
        }
    }

    private void PlaySound()
    {
        StartCoroutine(PlaySoundRoutine());
    }

    private IEnumerator PlaySoundRoutine()
    {
        do
        {
            yield return new WaitForSeconds(StartDelay);

            if (AudioSourceAndClipsToPlayOnEnable.AudioSourceRef != null && AudioSourceAndClipsToPlayOnEnable.AudioClipsRef.Length > 0)
            {
                AudioSourceAndClips.PlaySound(AudioSourceAndClipsToPlayOnEnable, ref _nextSoundId, ref _lastSoundId);
            }

            if (Loop)
            {
                // This overwrites StartDelay, so later waits, including the first wait of a later
                // enable, use a random value between LoopDelayMin and LoopDelayMax.
                StartDelay = Random.Range(LoopDelayMin, LoopDelayMax);
            }
        } while (Loop);
    }
}
