/*
 * Drives a settings or pause panel. It toggles music and sound through GameData and selects a
 * target frame rate from a fixed list. As a pause panel it freezes time while open and resumes
 * through a 3-2-1 countdown that runs on unscaled time.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : MonoBehaviour
{
    [SerializeField] public Image musicMark;
    [SerializeField] public Sprite bgm;
    [SerializeField] public Sprite bgmMute;
    [Space] [SerializeField] public Image soundMark;
    [SerializeField] public Sprite sfx;
    [SerializeField] public Sprite sfxMute;
    /// <summary>
    /// Buttons, marks and the frames list are parallel: the same index refers to the same frame
    /// rate.
    /// </summary>
    [Space] [SerializeField] public List<UnityEngine.UI.Button> frameBtns = new();
    [SerializeField] public List<UnityEngine.UI.Image> frameMarks = new();
    [SerializeField] public Sprite onSelected;
    [SerializeField] public Sprite onUnselected;
    /// <summary>
    /// The selectable frame rates, one for each button and mark at the same index.
    /// </summary>
    List<int> frames = new List<int> {60, 90, 120, 144};

    public bool isPausePanel = true;
    public RectTransform bg;
    public GameObject pausePanel;
    public Image countNum;
    public Sprite num1;
    public Sprite num2;
    public Sprite num3;
    public AudioSource aus;

    void OnEnable()
    {
        // pausePanel is optional; when present, it is reshown on enable and the countdown image is
        // hidden.
        if (pausePanel != null)
        {
            pausePanel.SetActive(true);
            countNum.gameObject.SetActive(false);
        }
        
        UpdateMuteImages();
        // A time scale of 0 freezes scaled-time updates and tweens until the panel restores it to
        // 1.
        if (isPausePanel)
            Time.timeScale = 0;

        // Shows the mark for the saved frame rate; if the saved rate is none of the four, every
        // mark is hidden.
        for (int i = 0; i < frames.Count; i++)
        {
            if (SaveManager.FrameRate == frames[i])
            {
                this.frameMarks[i].gameObject.SetActive(true);
            }
            else
            {
                this.frameMarks[i].gameObject.SetActive(false);
            }
        }
    }

    public void OnSwitchBgmBtn()
    {
        // Flips music and keeps the sound setting, then sets the background music volume to 1 or
        // 0.
        GameData.Instance.setSoundOptions(GameData.Instance.isSoundEnabled(), !GameData.Instance.isMusicEnabled());
        this.UpdateMuteImages();
        Bgm.inst.SetVolume(GameData.Instance.isMusicEnabled() ? 1f : 0f);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }

    public void OnSwitchSfxBtn()
    {
        GameData.Instance.setSoundOptions(!GameData.Instance.isSoundEnabled(), GameData.Instance.isMusicEnabled());
        this.UpdateMuteImages();
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }

    public void OnBackBtn()
    {
        // In pause mode, time stays frozen until the countdown ends; otherwise time resumes and
        // the panel closes at once.
        if (isPausePanel)
        {
            pausePanel.SetActive(false);
            CountDown();
        }
        else
        {
            Time.timeScale = 1;
            gameObject.SetActive(false);
        }

        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }

    /// <summary>
    /// Three chained 1s tweens, each with SetUpdate(true) so that they advance while timeScale is
    /// 0. Each step plays a tick and shows the next digit, and after about 3s time resumes and the
    /// panel closes.
    /// </summary>
    private void CountDown()
    {
        AudioManager.Instance.playSound(aus, 1, 1, 1, null,true);
        countNum.sprite = num3;
        countNum.gameObject.SetActive(true);
        DOVirtual.Float(0, 1, 1, val =>
        {
        }).SetUpdate(true).OnComplete(() =>
        {
            AudioManager.Instance.playSound(aus, 1, 1, 1, null,true);
            countNum.sprite = num2;
            DOVirtual.Float(0, 1, 1, val =>
            {
            }).SetUpdate(true).OnComplete(() =>
            {
                AudioManager.Instance.playSound(aus, 1, 1, 1, null,true);
                countNum.sprite = num1;
                DOVirtual.Float(0, 1, 1, val =>
                {
                }).SetUpdate(true).OnComplete(() =>
                {
                    countNum.gameObject.SetActive(false);
                    gameObject.SetActive(false);
                    Time.timeScale = 1;
                });
            });
        });
    }

    public void UpdateMuteImages()
    {
        musicMark.sprite = GameData.Instance.isMusicEnabled() ? bgm : bgmMute;
        soundMark.sprite = GameData.Instance.isSoundEnabled() ? sfx : sfxMute;
    }

    public void OnExitBtn()
    {
        // Restores normal time before showing the result panel so its scaled-time animations can
        // play.
        Time.timeScale = 1;
        ObvaTixTutorialManager.inst.result.gameObject.SetActive(true);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }

    public void OnSetFrameBtn(UnityEngine.UI.Button btn)
    {
        // The clicked button's index selects both the mark and the rate; for example, index 2
        // gives 120.
        int selectedFrameRate = this.frameBtns.IndexOf(btn);

        int count = 0;
        // count follows the element index, because List.ForEach provides none.
        this.frameMarks.ForEach(b =>
        {
            if (count == selectedFrameRate)
            {
                this.frameMarks[count].gameObject.SetActive(true);
            }
            else
            {
                this.frameMarks[count].gameObject.SetActive(false);
            }

            count++;
        });

        int value = this.frames[selectedFrameRate];
        // Applies the rate, saves it in SaveManager and passes it to the Android wrapper.
        Application.targetFrameRate = value;
        SaveManager.FrameRate = value;
        AndroidWrapper.KeyMapUtilsWrapper.Instance.setFrameValue(value);
    }
}
