/*
 * On each enable, resets every tutorial button to hidden and clickable, then reveals one per entry
 * in the shared tutorials list. A click records Tutorial mode with the chosen type, starts one of
 * two live events and notifies the wrapper.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one button per tutorial listed in ObvaTixGameConfigs.tutorials and hands the chosen one to
/// the live-event controller.
/// </summary>
public class TutorialPanel : MonoBehaviour
{
    public Button[] tutorialBtns;
    public Tournament tutorial01, tutorial02;
    public ModePanel modePanel;
    private void OnEnable()
    {
        foreach (Button btn in tutorialBtns)
        {
            btn.interactable = true;
            btn.gameObject.SetActive(false);
        }
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // In the Windows editor a fixed set of values is appended to the shared list on every
            // enable.
            byte[] tutotutorials = { 1, 3, 4, 5 };
            if (tutotutorials != null)
            {
                for (int i = 0; i < tutotutorials.Length; i++)
                {
                    ObvaTixGameConfigs.tutorials.Add((ObvaTixTutorialType)(int)tutotutorials[i]);
                }
            }
        }
        ObvaTixGameConfigs.tutorials.ForEach((type) =>
        {
            // Button slots are one less than the tutorial value, e.g. value 3 reveals
            // tutorialBtns[2], so each listed value must lie between 1 and the button count.
            tutorialBtns[(int)type - 1].gameObject.SetActive(true);
        });
    }
    public void OnEnterBtn(int index)
    {
        foreach (Button btn in tutorialBtns)
        {
            // Locks every button so further taps cannot fire; OnEnable unlocks them again.
            btn.interactable = false;
        }
        ObvaTixGameConfigs.mode = GameMode.Tutorial;
        // Unlike OnEnable, the index argument is cast to the tutorial type with no offset.
        ObvaTixGameConfigs.tutorial = (ObvaTixTutorialType)index;
        Debug.LogWarning("OnEnterBtn " + ObvaTixGameConfigs.tutorial);
        if (ObvaTixGameConfigs.tutorial == ObvaTixTutorialType.LiftableBtn || ObvaTixGameConfigs.tutorial == ObvaTixTutorialType.MagneticBtn || ObvaTixGameConfigs.tutorial == ObvaTixTutorialType.ScreenPression)
        {
            LiveEventsController.Instance.PlayLiveEvent(tutorial01, true);
        }
        else
        {
            LiveEventsController.Instance.PlayLiveEvent(tutorial02, true);
        }
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
        // Any exception from the wrapper is swallowed; the live event and sound have already
        // started.
        try
        {
            AndroidWrapper.KeyMapUtilsWrapper.Instance.unityLifeCycle(1, (int)ObvaTixGameConfigs.tutorial);
        }
        catch (Exception)
        {

        }
    }
    public void OnBackBtn()
    {
        gameObject.SetActive(false);
        modePanel.gameObject.SetActive(true);
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
    }
}
