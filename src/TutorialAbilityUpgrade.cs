/*
 * Drives a five-step guided tour that leads the player from the skills section to upgrading a
 * skill and then to a mission's Play button. Start builds every TutorialStep, attaches an execute
 * action to each, and chains them so that clicking a step's end button executes the next step.
 * Each step clears old highlights, highlights the next target, moves the tutorial hand and
 * refreshes the background fade through the shared TutorialManager singleton. If the skill's level
 * is not 0, Start jumps straight to the planet selection step. Otherwise it grants a token if
 * needed, equips HEALTH_PACK and saves before the first step runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialAbilityUpgrade : MonoBehaviour
{

    /// <summary>
    /// Scene objects the steps highlight and wait on; each step reads the Button component from
    /// these GameObjects when it sets its end button.
    /// </summary>
    public GameObject SkillsSectionButton;
    public SkillsPanelHandler SkillsPanelHandler;
    public GameObject AbilityUpgradeButton;
    public GameObject PlaySectionButton;
    public ChapterMapUIHandler ChapterMap;
    public GameObject CloseMissionPopupButton;
    public ScrollRect GalaxyMapScroll;
    public GameObject PlayButton;
    /// <summary>
    /// Its Id drives the level and token checks at the end of Start, and its UpgradePrices give the
    /// coin top-up amount in step 1.
    /// </summary>
    public Skill UpgradedSkill;
    public GameObject TopBar;

    // Use this for initialization
    public void Start()
    {

        // All steps are created before any action is attached, so each action's lambda can capture
        // the following step and execute it from its end button.
        var step1_ClickSkills = new TutorialStep();
        var step2_UpgradeToken = new TutorialStep();
        var step3_ClickPlaySection = new TutorialStep();
        var step4_SelectPlanet = new TutorialStep();
        var step5_ClickPlay = new TutorialStep();

        // The fade is activated and faded in once here; the later steps only call
        // FadeBackgroundOutIn on it.
        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        TutorialManager.Instance.FadeBackgroundIn();

        step1_ClickSkills.AddOnExecuteAction(() =>
        {
            // Step 1 completes only when the skills section button is clicked, and that click
            // starts step 2.
            step1_ClickSkills.SetEndButton(SkillsSectionButton.GetComponent<Button>(), () => { step2_UpgradeToken.Execute(); });
            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            // The hand is placed at the end of the current frame through delayedHandMovement, not
            // immediately.
            StartCoroutine(delayedHandMovement(SkillsSectionButton));
            TutorialManager.Instance.HighlightUIElement(SkillsSectionButton, true);
            // make sure that the player has coins enough to upgrade the piece
            int price = ListConfig<RaritySpecs, RarityIds>.getSpecs(UpgradedSkill.UpgradePrices).getPriceAtLevel(0);
            // The level 0 upgrade price is compared with the coins held, and exactly that price is
            // added when short. For example, 40 coins held against a price of 100 becomes 140,
            // enough for the upgrade.
            if (GameData.Instance.getCoins() < price)
                GameData.Instance.addCoins(price, "Tutorial", true);

        });


        step2_UpgradeToken.AddOnExecuteAction(() =>
        {
            // Locks the skills list scroll so the highlighted upgrade button cannot be scrolled
            // away from the hand.
            SkillsPanelHandler.GetComponentInChildren<ScrollRect>().enabled = false;

            SWRVE.SendEvent("tutorial.characterMenuOpen");

            TutorialManager.Instance.FadeBackgroundOutIn();
            step2_UpgradeToken.SetEndButton(AbilityUpgradeButton.GetComponent<Button>(), () => { step3_ClickPlaySection.Execute(); });

            // change selection
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            // Unlike the other steps, the hand is placed directly here rather than through the
            // end-of-frame coroutine.
            TutorialManager.Instance.SetTutorialHand(AbilityUpgradeButton);

            TutorialManager.Instance.HighlightUIElement(AbilityUpgradeButton, true);

            TutorialManager.Instance.TutorialHint.gameObject.SetActive(true);

            // The hint is activated first so the fade-in has an active object to animate over 0.5
            // seconds.
            StartCoroutine(TutorialManager.FadeIn(TutorialManager.Instance.TutorialHint.gameObject, 0.5f));

            TutorialManager.Instance.SetHintText(Localizer.text("UPGRADE_CHARACTER"));

            TutorialManager.Instance.SetTutorialHintRelativePosition(AbilityUpgradeButton.GetComponent<RectTransform>(), new Vector2(-0.9f, 1.5f));

        });

        step3_ClickPlaySection.AddOnExecuteAction(() =>
        {

            // Reaching this step means the upgrade button was clicked, so the upgrade event is
            // sent here.
            SWRVE.SendEvent("tutorial.characterUpgrade");


            // Galaxy map scrolling is disabled so the Play section and planet buttons stay where
            // the hand points.
            GalaxyMapScroll.enabled = false;
            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            step3_ClickPlaySection.SetEndButton(PlaySectionButton.GetComponent<Button>(), () => { step4_SelectPlanet.Execute(); });
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            StartCoroutine(delayedHandMovement(PlaySectionButton));
            TutorialManager.Instance.HighlightUIElement(PlaySectionButton, true);

            TutorialManager.Instance.FadeBackgroundOutIn();

            // Hides the upgrade hint shown in step 2.
            TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);



        });


        step4_SelectPlanet.AddOnExecuteAction(() =>
        {
            GalaxyMapScroll.enabled = false;
            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            // The planet at index 2 is the target; the hand goes to its select button, while the
            // whole planet object is highlighted.
            var button = ChapterMap.GetPlanetHandler(2);
            var buttonGo = button.PlanetSelectButton.gameObject;
            step4_SelectPlanet.SetEndButton(buttonGo.GetComponent<Button>(), () => { step5_ClickPlay.Execute(); });
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            StartCoroutine(delayedHandMovement(buttonGo));
            TutorialManager.Instance.HighlightUIElement(button.gameObject, true);

            TutorialManager.Instance.FadeBackgroundOutIn();

            TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);

            // Hides the mission popup's close button so the player cannot close the popup opened
            // by the planet click.
            CloseMissionPopupButton.SetActive(false);

        });

        // The last step sets no end button, so the chain stops here; the hand reaches Play after a
        // 0.3 second delay.
        step5_ClickPlay.AddOnExecuteAction(() =>
        {

            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            StartCoroutine(delayedHandMovement(PlayButton, 0.3f));

            TutorialManager.Instance.HighlightUIElement(PlayButton, true);

            TutorialManager.Instance.FadeBackgroundOutIn();

        });


        string skillId = UpgradedSkill.Id;

        // are we already at level 1?
        if (GameData.Instance.getSkillLevel(skillId) != 0)
        {
            // The skill is already upgraded, so the coin and token setup and steps 1 to 3 are
            // skipped and the tour resumes at planet selection.
            step4_SelectPlanet.Execute();
            return;
        }


        // if not add a token to upgrade
        if (GameData.Instance.getTokenCount(skillId) < 1)
            GameData.Instance.addTokens(skillId, 1);


        // Player data changed above (the token and the equipped HEALTH_PACK in slot 2) is saved
        // before the first visible step runs.
        GameData.Instance.SendSkillStatusEvent();
        GameData.Instance.setActiveSkill(2, EquipmentIds.HEALTH_PACK);
        GameData.Instance.savePlayerData(true);

        step1_ClickSkills.Execute();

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
    /// Same as the other overload, but waits the given number of seconds instead of one frame.
    /// </summary>
    private IEnumerator delayedHandMovement(GameObject target, float delay)
    {
        yield return new WaitForSeconds(delay);
        TutorialManager.Instance.SetTutorialHand(target);
    }
}
