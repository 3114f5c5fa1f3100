/*
 * Drives a six-step guided tour. It opens the gear section, selects one gear item, upgrades it,
 * opens the Play section, picks a planet and ends on the Play button. Start builds the
 * TutorialSteps and chains them, so clicking each step's end button executes the next, and the
 * last end button only sends an analytics event. Each step clears highlights, highlights the next
 * target, places the tutorial hand and refreshes the background fade through the TutorialManager
 * singleton. If UpgradedSkill's level is not 0, Start jumps to planet selection. Otherwise it
 * grants a token if none is held and saves before starting at the gear button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialGearUpgrade : MonoBehaviour
{

    /// <summary>
    /// Scene objects each step highlights; end buttons are read from their Button components.
    /// </summary>
    public GameObject GearSectionButton;
    /// <summary>
    /// Supplies the UpgradedSkill button for step 2 through GetSkillButton; its child ScrollRect is
    /// locked during that step.
    /// </summary>
    public SkillsPanelHandler GearPanelHandler;
    public GameObject GearUpgradeButton;
    public GameObject PlaySectionButton;
    public ChapterMapUIHandler ChapterMap;
    public GameObject CloseMissionPopupButton;
    public ScrollRect GalaxyMapScroll;
    public GameObject PlayButton;
    /// <summary>
    /// Its Id drives the level and token checks in Start, and its UpgradePrices set the coin top-up
    /// in step 1.
    /// </summary>
    public Skill UpgradedSkill;
    public GameObject TopBar;

    // Use this for initialization
    public void Start()
    {

        // All steps exist before any action is attached, so each lambda can capture and execute
        // the next step.
        var step1_ClickGear = new TutorialStep();
        var step2_SelectUpgrade = new TutorialStep();
        var step3_UpgradeToken = new TutorialStep();
        var step4_ClickPlaySection = new TutorialStep();
        var step5_SelectPlanet = new TutorialStep();
        var step6_ClickPlay = new TutorialStep();

        // The fade is activated and faded in once; the later steps only call FadeBackgroundOutIn.
        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        TutorialManager.Instance.FadeBackgroundIn();

        step1_ClickGear.AddOnExecuteAction(() =>
        {
            // Step 1 finishes on a click of the gear section button, which runs step 2.
            step1_ClickGear.SetEndButton(GearSectionButton.GetComponent<Button>(), () => { step2_SelectUpgrade.Execute(); });
            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            StartCoroutine(delayedHandMovement(GearSectionButton));
            TutorialManager.Instance.HighlightUIElement(GearSectionButton, true);
            // make sure that the player has coins enough to upgrade the piece
            int price = ListConfig<RaritySpecs, RarityIds>.getSpecs(UpgradedSkill.UpgradePrices).getPriceAtLevel(0);
            // If coins are below the level 0 upgrade price, exactly that price is added. For
            // example, 30 coins against a price of 80 becomes 110.
            if (GameData.Instance.getCoins() < price)
                GameData.Instance.addCoins(price, "Tutorial", true);

        });


        step2_SelectUpgrade.AddOnExecuteAction(() =>
        {
            SWRVE.SendEvent("tutorial.gearMenuOpen");

            // Looks up the panel's button for UpgradedSkill. The end button is the first Button
            // found on it or its children.
            var upgradedButton = GearPanelHandler.GetSkillButton(UpgradedSkill);
            // Locks the gear list scroll so the selected item stays under the hand.
            GearPanelHandler.GetComponentInChildren<ScrollRect>().enabled = false;
            step2_SelectUpgrade.SetEndButton(upgradedButton.GetComponentInChildren<Button>(), () => { step3_UpgradeToken.Execute(); });
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            StartCoroutine(delayedHandMovement(upgradedButton));
            TutorialManager.Instance.HighlightUIElement(upgradedButton, true);

            // Refreshes the background fade after the highlight moves to the gear item.
            TutorialManager.Instance.FadeBackgroundOutIn();

        });


        step3_UpgradeToken.AddOnExecuteAction(() =>
        {


            // Clicking the upgrade button completes the upgrade step and opens the Play section
            // step.
            step3_UpgradeToken.SetEndButton(GearUpgradeButton.GetComponent<Button>(), () => { step4_ClickPlaySection.Execute(); });


            // change selection
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            // The hand is placed immediately here rather than through the end-of-frame coroutine.
            TutorialManager.Instance.SetTutorialHand(GearUpgradeButton);

            TutorialManager.Instance.HighlightUIElement(GearUpgradeButton, true);

            TutorialManager.Instance.TutorialHint.gameObject.SetActive(true);

            // The hint is activated before the 0.5 second fade-in so the fade has an active
            // object.
            StartCoroutine(TutorialManager.FadeIn(TutorialManager.Instance.TutorialHint.gameObject, 0.5f));

            TutorialManager.Instance.SetHintText(Localizer.text("UPGRADE_HEALTHPACK"));

            // Hint position is given relative to the upgrade button's RectTransform with offset
            // (-0.9, 1.5).
            TutorialManager.Instance.SetTutorialHintRelativePosition(GearUpgradeButton.GetComponent<RectTransform>(), new Vector2(-0.9f, 1.5f));

        });

        step4_ClickPlaySection.AddOnExecuteAction(() =>
        {

            // Reaching this step means the upgrade button was clicked, so the upgrade event is
            // sent here.
            SWRVE.SendEvent("tutorial.gearUpgrade");


            // Map scrolling is disabled so the Play section and planet buttons stay where the hand
            // points.
            GalaxyMapScroll.enabled = false;
            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            step4_ClickPlaySection.SetEndButton(PlaySectionButton.GetComponent<Button>(), () => { step5_SelectPlanet.Execute(); });


            // Hides the upgrade hint from step 3.
            TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            StartCoroutine(delayedHandMovement(PlaySectionButton));
            TutorialManager.Instance.HighlightUIElement(PlaySectionButton, true);

            TutorialManager.Instance.FadeBackgroundOutIn();



        });


        step5_SelectPlanet.AddOnExecuteAction(() =>
        {
            GalaxyMapScroll.enabled = false;
            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            // The planet at index 3 is the target; the hand points at its select button, while the
            // whole planet object is highlighted.
            var button = ChapterMap.GetPlanetHandler(3);
            var buttonGo = button.PlanetSelectButton.gameObject;
            step5_SelectPlanet.SetEndButton(buttonGo.GetComponent<Button>(), () => { step6_ClickPlay.Execute(); });
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            StartCoroutine(delayedHandMovement(buttonGo));
            TutorialManager.Instance.HighlightUIElement(button.gameObject, true);

            TutorialManager.Instance.FadeBackgroundOutIn();

            TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);

            // Hides the mission popup's close button so the popup opened by the planet click
            // cannot be dismissed.
            CloseMissionPopupButton.SetActive(false);

        });

        step6_ClickPlay.AddOnExecuteAction(() =>
        {
            SWRVE.SendEvent("tutorial.gearPlay");

            // Clicking Play only sends the mission start event, and no step follows.
            step6_ClickPlay.SetEndButton(PlayButton.GetComponent<Button>(), () => { SWRVE.SendEvent("tutorial.thirdMissionStart"); });

            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            // The hand reaches Play after 0.3 seconds instead of at the end of the frame.
            StartCoroutine(delayedHandMovement(PlayButton, 0.3f));

            TutorialManager.Instance.HighlightUIElement(PlayButton, true);

            TutorialManager.Instance.FadeBackgroundOutIn();



        });


        string skillId = UpgradedSkill.Id;

        // are we already at level 1?
        if (GameData.Instance.getSkillLevel(skillId) != 0)
        {
            // Already upgraded, so the coin and token setup and the first four steps are skipped
            // and the tour resumes at planet selection.
            step5_SelectPlanet.Execute();
            return;
        }


        // if not add a token to upgrade
        if (GameData.Instance.getTokenCount(skillId) < 1)
            GameData.Instance.addTokens(skillId, 1);


        // Reports skill status and saves the token grant before the first visible step.
        GameData.Instance.SendSkillStatusEvent();
        GameData.Instance.savePlayerData(true);

        // Starts the tour at the gear section button.
        step1_ClickGear.Execute();

    }

    private IEnumerator delayedTextHint(GameObject target, Vector2 relativeOffset)
    {
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        TutorialManager.Instance.SetTutorialHintRelativePosition(target.GetComponent<RectTransform>(), relativeOffset);
    }

    /// <summary>
    /// Waits until the end of the frame, then moves the tutorial hand onto target.
    /// </summary>
    private IEnumerator delayedHandMovement(GameObject target)
    {
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        TutorialManager.Instance.SetTutorialHand(target);
    }

    /// <summary>
    /// Same as the other overload, but waits delay seconds instead.
    /// </summary>
    private IEnumerator delayedHandMovement(GameObject target, float delay)
    {
        yield return new WaitForSeconds(delay);
        TutorialManager.Instance.SetTutorialHand(target);
    }
}
