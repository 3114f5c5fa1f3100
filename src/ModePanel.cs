/*
 * Drives the lobby's mode selection. Enabling the panel resets tutorial state, reloads the
 * tournaments, grants a one-time coin bonus, clears the first block, re-enables the enter buttons
 * and turns on the link ad, which OnDisable turns off. Each enter handler disables every enter
 * button, writes the mode into ObvaTixGameConfigs, starts the matching live event and calls the
 * key-map wrapper.
 */
using System.Collections.Generic;
using AndroidWrapper;
using UnityEngine;
using UnityEngine.UI;

public class ModePanel : MonoBehaviour
{
    public TutorialPanel tutorial;
    public GameObject infoPanel;
    public Text infoTitle;
    public Text infoDesc;
    public Button[] enterBtns;
    public ModeBlock[] blocks;
    public string[] titles;
    [TextArea] public string[] descs;
    public GameObject exitTutorialTipPanel;
    /// <summary>
    /// Practice mode plays this inspector-assigned tournament rather than one from the fetched
    /// list.
    /// </summary>
    public Tournament training;

    private List<Tournament> tournaments = new List<Tournament>();

    void OnEnable()
    {
        // The interrupted flag must be read here, before the next line overwrites it.
        if (ObvaTixGameConfigs.tutorial == ObvaTixTutorialType.Interrupt)
        {
            exitTutorialTipPanel.SetActive(true);
        }

        ObvaTixGameConfigs.tutorial = ObvaTixTutorialType.Close;
        tournaments = LiveEventsController.Instance.GetTournaments(true);
        // A Played value of 1 grants 200 coins once and moves it to 2, so later visits skip the
        // bonus. The top bar refreshes only if it exists.
        if (SaveManager.Played == 1)
        {
            SaveManager.Played = 2;
            GameData.Instance.addCoins(200, "", true, null, true);
            if (TopNaviBar.inst != null)
            {
                TopNaviBar.inst.Refresh();
            }
        }

        blocks[0].OnUnselect();
        // Enter buttons stay disabled once a mode starts, so they become usable again only when
        // the lobby is enabled.
        foreach (var ins in enterBtns)
        {
            ins.interactable = true;
        }

        Debug.LogWarning("On Enter Lobby");
        AdsManager.inst.ToggleLinkAd(true);
    }

    void OnDisable()
    {
        AdsManager.inst.ToggleLinkAd(false);
    }

    public void OnEnterTutorialMode()
    {
        tutorial.gameObject.SetActive(true);
        blocks[0].OnUnselect();
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
        Debug.LogWarning("OnEnterTutorialMode");
    }

    public void OnEnterTimeMode()
    {
        // Disabling all enter buttons first stops a second tap from starting another live event.
        foreach (var ins in enterBtns)
        {
            ins.interactable = false;
        }

        ObvaTixGameConfigs.mode = GameMode.LimitedMode;
        ObvaTixGameConfigs.tutorial = ObvaTixTutorialType.Close;
        // Time and endless modes play the first fetched tournament and quick mode plays the third,
        // so quick mode needs at least three entries.
        Debug.LogWarning(tournaments[0].gameMode + " " + ObvaTixGameConfigs.mode);
        LiveEventsController.Instance.PlayLiveEvent(tournaments[0], true);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
        // Any exception from the wrapper call is swallowed, so entering the mode goes on.
        try
        {
            KeyMapUtilsWrapper.Instance.unityLifeCycle(1, 0);
        }
        catch (System.Exception)
        {
        }
    }

    public void OnEnterQuickMode()
    {
        foreach (var ins in enterBtns)
        {
            ins.interactable = false;
        }

        ObvaTixGameConfigs.mode = GameMode.QuickMode;
        ObvaTixGameConfigs.tutorial = ObvaTixTutorialType.Close;
        Debug.LogWarning(tournaments[2].gameMode + " " + ObvaTixGameConfigs.mode);
        LiveEventsController.Instance.PlayLiveEvent(tournaments[2], true);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
        try
        {
            KeyMapUtilsWrapper.Instance.unityLifeCycle(1, 0);
        }
        catch (System.Exception)
        {
        }
    }

    public void OnEnterEndlessMode()
    {
        foreach (var ins in enterBtns)
        {
            ins.interactable = false;
        }

        ObvaTixGameConfigs.mode = GameMode.EndlessMode;
        ObvaTixGameConfigs.tutorial = ObvaTixTutorialType.Close;
        Debug.LogWarning(tournaments[0].gameMode + " " + ObvaTixGameConfigs.mode);
        LiveEventsController.Instance.PlayLiveEvent(tournaments[0], true);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
        try
        {
            KeyMapUtilsWrapper.Instance.unityLifeCycle(1, 0);
        }
        catch (System.Exception)
        {
        }
    }

    public void OnEnterPracticeMode()
    {
        foreach (var ins in enterBtns)
        {
            ins.interactable = false;
        }

        ObvaTixGameConfigs.mode = GameMode.PracticeMode;
        ObvaTixGameConfigs.tutorial = ObvaTixTutorialType.Close;
        Debug.LogWarning(training.gameMode + " " + ObvaTixGameConfigs.mode);
        LiveEventsController.Instance.PlayLiveEvent(training, true);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
        try
        {
            KeyMapUtilsWrapper.Instance.unityLifeCycle(1, 0);
        }
        catch (System.Exception)
        {
        }
    }

    public void OnSelectMode(int i)
    {
        foreach (var b in blocks)
        {
            b.OnUnselect();
        }

        // All blocks are unselected before block i is selected. A tutorial block then opens the
        // tutorial, which unselects block 0, so it clears the selection when i is 0.
        blocks[i].OnSelect();
        if (blocks[i].isTutorialBlock)
        {
            OnEnterTutorialMode();
        }

        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }

    public void OnInfoBtn(int i)
    {
        // titles and descs are parallel arrays read with the same index.
        infoTitle.text = titles[i];
        infoDesc.text = descs[i];
        OpenInfoPanel();
    }

    private void OpenInfoPanel()
    {
        infoPanel.SetActive(true);
    }

    public void OnCloseInfoBtn()
    {
        infoPanel.SetActive(false);
    }

    public void OnCloseExitTutorialTipBtn()
    {
        exitTutorialTipPanel.SetActive(false);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }
}
