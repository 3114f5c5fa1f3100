/*
 * Switches between the main menu panels from a bottom tab bar, swapping each tab's button and icon
 * sprites between active and disabled sets. The arrays are parallel and indexed by tab, so index 1
 * selects the second button, icon, icon sprites and panel alike. Start records tab 0 as the open
 * one, and each button handler goes through OpenPanel, which updates only the old and new tabs.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomNaviBar : MonoBehaviour
{
    public Button[] btns;
    public Image[] icons;
    public Sprite activeBtn;
    public Sprite disableBtn;
    public Sprite[] activeIcons;
    public Sprite[] disableIcons;
    public GameObject[] panels;

    /// <summary>
    /// Remembers the shown panel so OpenPanel can hide it without scanning every panel.
    /// </summary>
    private GameObject currentPanel;
    private int currentIndex;

    private void Start()
    {
        currentIndex = 0;
        currentPanel = panels[0];
    }

    private void OpenPanel(int index)
    {
        // Tapping the tab that is already open changes nothing, though the handler still plays the
        // click sound.
        if (currentPanel != panels[index])
        {
            btns[currentIndex].image.sprite = disableBtn;
            icons[currentIndex].sprite = disableIcons[currentIndex];
            currentPanel.SetActive(false);
            btns[index].image.sprite = activeBtn;
            icons[index].sprite = activeIcons[index];
            panels[index].SetActive(true);
            currentIndex = index;
            currentPanel = panels[index];
        }
    }

    // 各个面板的响应方法
    public void OnPlayBtn()
    {
        OpenPanel(0);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }

    public void OnWeaponBtn()
    {
        OpenPanel(1);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }

    public void OnSkillBtn()
    {
        OpenPanel(2);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }

    public void OnShopBtn()
    {
        OpenPanel(3);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }
}
