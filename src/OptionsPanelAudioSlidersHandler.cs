/*
 * Binds the options panel's music and effects sliders to the stored volumes and an AudioMixer, and
 * drives the mute toggles and their indicator images. Start loads the stored volumes into the
 * sliders and the mixer. Each slider callback stores the new value in GameData and converts it to
 * decibels for the mixer's MsxVolume or SfxVolume parameter. SaveMsxAndSfxSliders persists the
 * player data, and each mute toggle flips one flag while passing the other through unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class OptionsPanelAudioSlidersHandler : MonoBehaviour
{
    public Slider MsxSlider;
    public Slider SfxSlider;

    public AudioMixer AudioMixer;

    public Image MsxMuteImage;
    public Image SfxMuteImage;

    private float LastSfxSliderSoundPlayedTime = 0f;

    private bool StartSettingUpdated = false;

    public void SaveMsxAndSfxSliders()
    {
        GameData.Instance.savePlayerData();
    }

    public void MsxSliderValueChanged(float value)
    {
        GameData.Instance.SetMsxVolume(value);
        AudioMixer.SetFloat("MsxVolume", AudioManager.Instance.FloatToDb(value, 30));
    }

    public void SfxSliderValueChanged(float value)
    {
        GameData.Instance.SetSfxVolume(value);
        AudioMixer.SetFloat("SfxVolume", AudioManager.Instance.FloatToDb(value, 20));

        // Uses real time since startup, so it is unaffected by Time.timeScale; a sample effect
        // plays at most once every 0.2 s while dragging.
        float currentTime = Time.realtimeSinceStartup;
        // The first call is always silent, so a change raised by setting SfxSlider.value in Start
        // plays no sound.
        if (StartSettingUpdated && currentTime - LastSfxSliderSoundPlayedTime >= 0.2f)
        {
            AudioManager.Instance.playSound(SoundIds.SOUND_PLAYER_WEAPON);
            LastSfxSliderSoundPlayedTime = currentTime;
        }

        StartSettingUpdated = true;
    }

    void Start()
    {
        float storedMsxVolume = GameData.Instance.GetMsxVolume();
        // Assigning slider values can raise the change callbacks; the explicit SetFloat calls
        // below apply the volumes to the mixer even when no callback fires.
        MsxSlider.value = storedMsxVolume;

        float storedSfxVolume = GameData.Instance.GetSfxVolume();
        SfxSlider.value = storedSfxVolume;

        AudioMixer.SetFloat("MsxVolume", AudioManager.Instance.FloatToDb(storedMsxVolume, 30));
        AudioMixer.SetFloat("SfxVolume", AudioManager.Instance.FloatToDb(storedSfxVolume, 20));

        UpdateMuteImages();
    }

    public void UpdateMuteImages()
    {
        MsxMuteImage.gameObject.SetActive(!GameData.Instance.isMusicEnabled());
        SfxMuteImage.gameObject.SetActive(!GameData.Instance.isSoundEnabled());
    }

    public void ToggleMsxMute()
    {
        GameData.Instance.setSoundOptions(GameData.Instance.isSoundEnabled(), !GameData.Instance.isMusicEnabled());        
        UpdateMuteImages();
    }

    public void ToggleSfxMute()
    {
        GameData.Instance.setSoundOptions(!GameData.Instance.isSoundEnabled(), GameData.Instance.isMusicEnabled());
        UpdateMuteImages();
    }
}
