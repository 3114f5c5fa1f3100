/*
 * Runs a two-step tutorial each time the object is enabled. Step one fades the background,
 * highlights the listed objects, points the hand and shows the first hint; a tap on the background
 * fade runs step two. Step two clears the highlights, freezes the rank list's scrolling and points
 * at the claim button of the handler returned by RanksProgressionScrollHandler. If no handler is
 * returned, it hides the tutorial at once. Claiming hides every overlay, re-enables scrolling and
 * toggles the list's RectMask2D at the end of that frame. The Android back button is disabled when
 * the tutorial starts.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialRankAchieved : MonoBehaviour
{
    public GameObject[] FirstStepHighlightGameObjects;
    public RanksProgressionScrollHandler RanksProgressionScrollHandler;

    private void OnEnable()
    {
        // Both steps are declared before any action is attached, because step one's end-button
        // callback has to reach step two.
        var step1_DescribeRequirements = new TutorialStep();
        var step2_ClaimReward = new TutorialStep();

        // The fade object is activated before it fades in and before step one uses its Button as
        // the end trigger.
        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        TutorialManager.Instance.FadeBackgroundIn();

        step1_DescribeRequirements.AddOnExecuteAction(() =>
        {
            TutorialManager.Instance.FadeBackgroundOutIn();

            // The listener runs step two and is then removed, so a later tap on the fade does not
            // replay step two.
            step1_DescribeRequirements.SetEndButton(
                TutorialManager.Instance.BackgroundFade.GetComponent<Button>(),
                () => { step2_ClaimReward.Execute(); });

            TutorialManager.Instance.TutorialHint.gameObject.SetActive(true);
            TutorialManager.Instance
                .TutorialHandHandler.gameObject.SetActive(true);

            TutorialManager.Instance.TutorialHandHandler
                .TweenUIPosition(TutorialManager.Instance.BackgroundFade.gameObject, new Vector2(0.3f, 0f));


            // Each listed object is passed to HighlightUIElement; step two's
            // RemoveAllUIElementsFromHightlight undoes this.
            foreach (var hiddenObject in FirstStepHighlightGameObjects)
            {
                TutorialManager.Instance.HighlightUIElement(hiddenObject, true);
            }

            TutorialManager.Instance.SetHintText(Localizer.Instance.getLocalizedText("TUTORIAL_RANKS_STEP_1"));
            TutorialManager.Instance.SetTutorialHintRelativePosition(
                TutorialManager.Instance.BackgroundFade.GetComponent<RectTransform>(),
                new Vector2(0f, 0f));
        });

        step2_ClaimReward.AddOnExecuteAction(() =>
        {
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();

            TutorialManager.Instance.FadeBackgroundOutIn();
            var levelProgressHandler = RanksProgressionScrollHandler.GetTutorialRankProgressHandler();

            // Scrolling is frozen so the list cannot move away from the highlighted entry;
            // hideTutorial turns it back on.
            var scrollRect = RanksProgressionScrollHandler.GetComponent<ScrollRect>();
            scrollRect.enabled = false;

            // Hides all tutorial overlays and re-enables scrolling.
            void hideTutorial()
            {
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();

                TutorialManager.Instance.FadeBackgroundOut();
                TutorialManager.Instance.BackgroundFade.gameObject.SetActive(false);
                TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);
                TutorialManager.Instance
                    .TutorialHandHandler.gameObject.SetActive(false);

                scrollRect.enabled = true;
            }

            // With no rank to claim the tutorial stops here and hides its overlays.
            if (!levelProgressHandler)
            {
                hideTutorial();
                return;
            }

            // Adds to the claim button's existing listeners a one-time callback that hides the
            // tutorial and starts reactiveRectMask.
            step2_ClaimReward.SetEndButton(levelProgressHandler.ClaimRewardButton,
                () =>
                {
                    hideTutorial();
                    StartCoroutine(reactiveRectMask());
                });

            TutorialManager.Instance.HighlightUIElement(TutorialManager.Instance.TutorialHint.gameObject, true);
            TutorialManager.Instance.SetHintText(Localizer.Instance.getLocalizedText("TUTORIAL_RANKS_STEP_2"));
            TutorialManager.Instance.TweenTutorialHintRelativePosition(
                TutorialManager.Instance.BackgroundFade.GetComponent<RectTransform>(),
                new Vector2(0.2f, 1.5f));

            TutorialManager.Instance.HighlightUIElement(levelProgressHandler.gameObject, true);
            TutorialManager.Instance.TutorialHandHandler.TweenUIPosition(levelProgressHandler.ClaimRewardButton.gameObject,
                new Vector2(0.33f, 0.12f));
        });

        // Only step one runs now; step two waits for the tap on the fade.
        step1_DescribeRequirements.Execute();

        GameData.Instance.disableAndroidBackButton();
    }

    /// <summary>
    /// Waits until the end of the frame, then toggles the RectMask2D off and on so it applies its
    /// clipping again after that frame's changes.
    /// </summary>
    private IEnumerator reactiveRectMask()
    {
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        var rectMask = RanksProgressionScrollHandler.GetComponent<RectMask2D>();
        rectMask.enabled = false;
        rectMask.enabled = true;
    }
}
