/*
 * Enables or disables an audio source to match the game's sound setting when enabled. With
 * ConstantCheck set, it checks again after each timed wait until the component is disabled.
 */
using System.Collections;
using UnityEngine;

public class TurnOffAudioSourceIfSfxAreOff : MonoBehaviour
{
    public AudioSource AudioSourceReference;
    
    [Tooltip("Will check for sfx state change every second")]
    public bool ConstantCheck;
    
    private Coroutine SoundCheckCoroutine;

    public void OnEnable()
    {
        SettingVolume();
        
        if (ConstantCheck)
        {
            SoundCheckCoroutine = StartCoroutine(ConstantSoundStateCheck());
        }
    }

    public void OnDisable()
    {
        // The handle is set only when ConstantCheck was on at enable.
        if (SoundCheckCoroutine != null)
        {
            StopCoroutine(SoundCheckCoroutine);
        }
    }

    public void SettingVolume()
    {
        if (AudioSourceReference != null)
        {
            AudioSourceReference.enabled = GameData.Instance.isSoundEnabled();
        }
    }
    
    private IEnumerator ConstantSoundStateCheck()
    {
        // Clearing ConstantCheck at runtime ends the loop after its next wait.
        while (ConstantCheck)
        {
            yield return CoroutineUtils.Realtime.WaitFor1000Ms;
            SettingVolume();    
        }
    }
}
