/*
 * Guides the player through equipping a skill: open the gear section, pick the skill, press the
 * equip button, then saves completion. Start builds four chained TutorialStep objects, and each
 * step's end-button callback executes the next one. When IsInsideGearsPanel is set, the first two
 * steps are not wired and the chain starts at the equip step. The gear list's horizontal scrolling
 * is switched off while the skill is picked and restored in the final step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMinefieldEquip : MonoBehaviour
{
    public bool IsInsideGearsPanel;

    public GameObject GearSectionButton;

    public SkillsPanelHandler GearPanelHandler;
    public GameObject GearEquipButton;
    public Skill EquippedSkill;

    private ScrollRect gearScrollRect;
    private bool gearScrollRectHorizontalState;
  
    public void Start()
    {
        TutorialStep step1_ClickGear = new TutorialStep();
        TutorialStep step2_SelectEquip = new TutorialStep();
        TutorialStep step3_Temp = new TutorialStep();
        TutorialStep step4_Temp = new TutorialStep();

        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        TutorialManager.Instance.FadeBackgroundIn();
        // An empty action is registered for the Android back button while the tutorial runs.
        AndroidBackButtonManager.Instance.SetAndroidBackButton(() => { });

       // The default start is the equip step; it is replaced by step 1 below when the gear panel
       // isn't already open.
       TutorialStep currentStep = step3_Temp;
        if (!IsInsideGearsPanel)
        {
            currentStep = step1_ClickGear;
            step1_ClickGear.AddOnExecuteAction(() =>
            {
                SWRVE.SendEvent("minefieldtutorial.Started");
                step1_ClickGear.SetEndButton(GearSectionButton.GetComponent<Button>(), () => { step2_SelectEquip.Execute(); });
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
                // The hand move is deferred to the end of the frame, while the highlight is
                // applied at once.
                StartCoroutine(delayedHandMovement(GearSectionButton));
                TutorialManager.Instance.HighlightUIElement(GearSectionButton);
            });

            step2_SelectEquip.AddOnExecuteAction(() =>
            {
                SWRVE.SendEvent("minefieldtutorial.GearMenuOpen");
                GameObject EquipButton = GearPanelHandler.GetSkillButton(EquippedSkill);
                gearScrollRect = GearPanelHandler.GetComponentInChildren<ScrollRect>();
                // The previous horizontal setting is kept so step 4 can restore it after locking.
                gearScrollRectHorizontalState = gearScrollRect.horizontal;
                gearScrollRect.horizontal = false;
                // Clicking the skill's button moves on to the equip step.
                step2_SelectEquip.SetEndButton(EquipButton.GetComponentInChildren<Button>(), () => { step3_Temp.Execute(); });
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
                StartCoroutine(delayedHandMovement(EquipButton));
                TutorialManager.Instance.HighlightUIElement(EquipButton);
                TutorialManager.Instance.FadeBackgroundOutIn();
            });
        }
        step3_Temp.AddOnExecuteAction(() =>
        {
            SWRVE.SendEvent("minefieldtutorial.ClickEquip");
            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            step3_Temp.SetEndButton(GearEquipButton.GetComponent<Button>(), () => { step4_Temp.Execute(); });
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            // The hand moves straight away here, unlike in steps 1 and 2.
            TutorialManager.Instance.SetTutorialHand(GearEquipButton);
            TutorialManager.Instance.HighlightUIElement(GearEquipButton);
        });

        step4_Temp.AddOnExecuteAction(() =>
        {
            SWRVE.SendEvent("minefieldtutorial.Finished");
            TutorialManager.Instance.BackgroundFade.gameObject.SetActive(false);
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            TutorialManager.Instance.FadeBackgroundOut();
            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);
                // When steps 1 and 2 were skipped, the ScrollRect is looked up here. Its current
                // state is then kept, because it was never locked.
                if (!gearScrollRect)
                {
                    gearScrollRect = GearPanelHandler.GetComponentInChildren<ScrollRect>();
                    gearScrollRectHorizontalState = gearScrollRect.horizontal;
                }
                gearScrollRect.horizontal = gearScrollRectHorizontalState;
            GameData.Instance.tutorialMinefieldEquipCompleted=true;
            // Saves with the equip-tutorial flag set, so completion persists.
            GameData.Instance.savePlayerData(true);
        });
        currentStep.Execute();
    }

    /// <summary>
    /// Waits for the end of the frame, then moves the hand to the target with no offset.
    /// </summary>
    private IEnumerator delayedHandMovement(GameObject target)
    {
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        TutorialManager.Instance.SetTutorialHand(target);
    }
}
