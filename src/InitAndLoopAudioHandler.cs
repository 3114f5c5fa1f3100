/*
 * Plays a one-shot start sound and then a looping sound, each picked at random from its own clip
 * pool. This happens on enable, or, with AutoEnable off, when ManualEnable is called. The loop can
 * fade in from zero to its random volume and fade out after a delay; both fades run as coroutines
 * on LevelController.Instance. OnDisable stops the loop only if one of the enable paths ran.
 */
using UnityEngine;

public class InitAndLoopAudioHandler : MonoBehaviour
{
    public AudioSourceAndClips InitAudioSourceAndClips;
    public AudioSourceAndClips LoopAudioSourceAndClips;
    public bool AutoEnable = true;

    [HeaderAttribute("Loop Fade In/Out")]
    public bool LoopFadeIn;
    public bool LoopFadeOut;

    public float LoopFadeInTime = 1;
    public float LoopFadeOutTime = 1;
    public float LoopFadeOutDelay;
    
    /// <summary>
    /// These are static, so every instance shares them and avoids repeating the clip any other
    /// instance just played; -1 lets the first pick be any clip.
    /// </summary>
    public static int LastInitSoundClipIndex = -1;
    public static int LastLoopSoundClipIndex = -1;
    
    private int initSoundIndexToPlay;
    private int LoopSoundIndexToPlay;
    private float LoopFadeInVolume;

    private Coroutine fadeInCoroutine;
    private Coroutine fadeOutCoroutine;

    private bool enabled;
    
    private void OnDisable()
    {
        if (enabled)
        {
            LoopAudioSourceAndClips.AudioSourceRef.Stop();
            
            if (fadeInCoroutine != null)
            {
                StopCoroutine(fadeInCoroutine);
            }
            if (fadeOutCoroutine != null)
            {
                StopCoroutine(fadeOutCoroutine);
            }
        }
    }

    public void ManualEnable()
    {
        if (!AutoEnable)
        {
            enabled = true;
            PlayInitSound();
            PlayLoopSound();
        }
    }
    
    private void OnEnable()
    {
        if (AutoEnable)
        {
            enabled = true;
            PlayInitSound();
            PlayLoopSound();
        }
    }

    public void PlayInitSound()
    {
        if (InitAudioSourceAndClips.AudioClipsRef.Length > 0)
        {
            AudioSourceAndClips.PlaySound(InitAudioSourceAndClips, ref initSoundIndexToPlay, ref LastInitSoundClipIndex);
        }
    }
    
    public void PlayLoopSound()
    {
        if (LoopAudioSourceAndClips.AudioClipsRef.Length > 0)
        {
            AudioSourceAndClips.PlaySoundLoop(LoopAudioSourceAndClips, ref LoopSoundIndexToPlay, ref LastLoopSoundClipIndex);

            if (LoopFadeIn)
            {
                // The random volume set by PlaySoundLoop is kept as the fade-in target before the
                // source is muted.
                LoopFadeInVolume = LoopAudioSourceAndClips.AudioSourceRef.volume;
                LoopAudioSourceAndClips.AudioSourceRef.volume = 0;
                fadeInCoroutine = LevelController.Instance.StartCoroutine(VolumeFadeIn());
            }
            if (LoopFadeOut)
            {
                LevelController.Instance.StartCoroutine(VolumeFadeOut(LoopFadeOutDelay));
            }
        }
    }

    private System.Collections.IEnumerator VolumeFadeIn()
    {
        float t = 0f;
        
        while(t < LoopFadeInTime)
        {
            // Volume rises in proportion to t over LoopFadeInTime; for example, with a time of 1
            // and a target of 0.8, it is 0.4 half a second in.
            LoopAudioSourceAndClips.AudioSourceRef.volume = Mathf.Lerp(0, LoopFadeInVolume, t / LoopFadeInTime);
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    private System.Collections.IEnumerator VolumeFadeOut(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);
        
        float t = 0f;
        // The fade starts from whatever volume the source has after the delay, which may still be
        // partway through the fade-in.
        float startVolume = LoopAudioSourceAndClips.AudioSourceRef.volume;
        
        while (t < LoopFadeOutTime)
        {
            LoopAudioSourceAndClips.AudioSourceRef.volume = Mathf.Lerp(startVolume, 0, t / LoopFadeOutTime);
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
}
