/*
 * Plays one configured sound when this object is enabled and another when it is disabled. Both
 * handlers do nothing if no AudioManager instance exists, and skip playback when the configured id
 * is SOUND_NONE.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class EnableDisableSoundPlayer : MonoBehaviour
{
    public ScriptableObjectEnableDisableSoundConfig EnableDisableSoundConfig;

    
    void OnEnable()
    {
        if (AudioManager.Instance == null) return;

        if (EnableDisableSoundConfig.EnableSoundId != SoundIds.SOUND_NONE)
        {
            AudioManager.Instance.playSound(EnableDisableSoundConfig.EnableSoundId);
        }
    }

    void OnDisable()
    {
        if (AudioManager.Instance == null) return;

        if (EnableDisableSoundConfig.DisableSoundId != SoundIds.SOUND_NONE)
        {
            AudioManager.Instance.playSound(EnableDisableSoundConfig.DisableSoundId);
        }
    }
}
