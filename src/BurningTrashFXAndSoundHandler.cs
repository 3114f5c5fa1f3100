/*
 * Plays a looping fire sound while the player is within 10 units and stops it beyond that. The
 * clip, volume and pitch are picked once at Start, so every restart sounds the same. If either
 * rain object is active at Start, particle emission is turned off and all sound logic is skipped
 * for the object's life.
 */
using UnityEngine;

public class BurningTrashFXAndSoundHandler : MonoBehaviour
{
    public ParticleSystem FireParticleSystem;
    public AudioSourceAndClips FireAudioSourceAndClips;

    private bool _enabled;

    private int _randomClipIndex;
    private float _randomVolume;
    private float _randomPitch;
    private bool _raining;

    private void Start()
    {
        _randomVolume = Random.Range(FireAudioSourceAndClips.MinVolumeRange, FireAudioSourceAndClips.MaxVolumeRange);
        _randomPitch = Random.Range(FireAudioSourceAndClips.MinPitchRange, FireAudioSourceAndClips.MaxPitchRange);

        _randomClipIndex = Random.Range(0, FireAudioSourceAndClips.AudioClipsRef.Length);

        // The bool cast is Unity's object check, so a missing LevelController counts as no rain.
        _raining = (bool) LevelController.Instance && (LevelController.Instance.heavyRainGameObject.activeInHierarchy || LevelController.Instance.rainGameObject.activeInHierarchy);

        if (_raining)
        {
            //Disable the particle system so we don't see particles floating through water
            ParticleSystem.EmissionModule emission = FireParticleSystem.emission;
            emission.enabled = false;
        }
    }

    private void Play()
    {
        if (_raining) return;
        
        // The source is enabled only while the player is near; Stop disables it again.
        FireAudioSourceAndClips.AudioSourceRef.enabled = true;
        FireAudioSourceAndClips.AudioSourceRef.clip = FireAudioSourceAndClips.AudioClipsRef[_randomClipIndex];
        FireAudioSourceAndClips.AudioSourceRef.volume = _randomVolume;
        FireAudioSourceAndClips.AudioSourceRef.pitch = _randomPitch;
        FireAudioSourceAndClips.AudioSourceRef.loop = true;
        FireAudioSourceAndClips.AudioSourceRef.Play();

        _enabled = true;
    }

    private void Stop()
    {
        if (_raining) return;
        
        FireAudioSourceAndClips.AudioSourceRef.Stop();
        FireAudioSourceAndClips.AudioSourceRef.enabled = false;

        _enabled = false;
    }

    void Update()
    {
        if (_raining) return;
        
        if (LevelController.Instance && LevelController.Instance.player)
        {
            // Squared distances avoid a square root: 10 * 10 = 100, so a player 8 units away (64)
            // starts the sound and one 11 units away (121) stops it.
            if ((this.transform.position - LevelController.Instance.player.transform.position).sqrMagnitude <= 10f * 10f)
            {
                if (!_enabled) Play();
            }
            else
            {
                if (_enabled) Stop();
            }
        }
    }
}
