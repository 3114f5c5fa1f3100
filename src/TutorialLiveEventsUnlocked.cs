/*
 * Runs the first live events tutorial as four chained TutorialStep objects built in OnEnable:
 * click the events sidebar button, tap the fade through two explanations, then click the first
 * event tile. Each step's execute action registers an end button whose callback executes the next
 * step, so they run in that order and only step 1 is started directly. From step 2 on,
 * refreshHighlight follows the panel's tile refreshes, and delayedHighlight reads
 * tilesToHighlightAmount and firstTileClickable to decide how many tiles to raise and whether the
 * first takes clicks. Clicking the first tile restores the overlay, scrolling and the shared
 * running flag, saves progress and sends events through SWRVE.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialLiveEventsUnlocked : MonoBehaviour
{
    public GameObject RankAchievedContinueButton;
    /// <summary>
    /// Odin Inspector shows an error in the editor when the assigned object has no Button, since
    /// step 1 calls GetComponent&lt;Button&gt;() on it.
    /// </summary>
    [ValidateInput("@EventsSidebarSectionButton == null || EventsSidebarSectionButton.GetComponent<Button>() != null", "OpenEventsMenuButton has no Button Component", InfoMessageType.Error)]
    public GameObject EventsSidebarSectionButton;
    public LiveEventsPanel LiveEventsPanel;
    /// <summary>
    /// Number of leading tiles whose enter buttons delayedHighlight highlights: 0 in steps 2 and 3,
    /// 1 in step 4.
    /// </summary>
    private int tilesToHighlightAmount;
    /// <summary>
    /// Set in step 4; makes the first tile's button interactable and hooks its click to finish the
    /// tutorial.
    /// </summary>
    private bool firstTileClickable;
    private Coroutine highlightCoroutine;
    private TutorialStep step4_ClickFirstEvent;

    public void OnEnable()
    {
        TutorialStep step1_ClickEventsSidebarButton = new TutorialStep();
        TutorialStep step2_EventsExplanation = new TutorialStep();
        TutorialStep step3_FirstEventExplanation = new TutorialStep();
        // Kept in a field, unlike the other steps, because delayedHighlight sets its end button
        // once the tiles exist.
        step4_ClickFirstEvent = new TutorialStep();
        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        TutorialManager.Instance.FadeBackgroundIn();
        MenuStateManager.Instance.contextTutorialRunning = true;
        GameObject backgroundFade = TutorialManager.Instance.BackgroundFade.gameObject;
        step1_ClickEventsSidebarButton.AddOnExecuteAction(() =>
        {
            step1_ClickEventsSidebarButton.SetEndButton(EventsSidebarSectionButton.GetComponent<Button>(), () => { step2_EventsExplanation.Execute(); });
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            TutorialManager.Instance.FadeBackgroundOutIn();
            TutorialManager.Instance.TutorialHint.gameObject.SetActive(true);
            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            // The hand tween is deferred to the end of the frame, while the highlight and hint are
            // applied at once.
            StartCoroutine(DelayedTweenUIPosition(EventsSidebarSectionButton, new Vector2(0.35f, 0)));
            TutorialManager.Instance.HighlightUIElement(EventsSidebarSectionButton, true);
            TutorialManager.Instance.SetHintText(Localizer.Instance.getLocalizedText("EVENTS_TUTORIAL_UNLOCKED"));
            TutorialManager.Instance.SetTutorialHintRelativePosition(EventsSidebarSectionButton.GetComponent<RectTransform>(), new Vector2(0.85f, 3.5f));
        });
        step2_EventsExplanation.AddOnExecuteAction(() =>
        {
            // The fade's own Button serves as the end button, so a tap anywhere on the dark
            // overlay advances to step 3.
            step2_EventsExplanation.SetEndButton(backgroundFade.GetComponent<Button>(), () => { step3_FirstEventExplanation.Execute(); });
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            TutorialManager.Instance.FadeBackgroundOutIn();
            TutorialManager.Instance.TutorialHandHandler.TweenUIPosition(backgroundFade, new Vector2(0.3f, -0.32f));
            TutorialManager.Instance.SetHintText(Localizer.Instance.getLocalizedText("EVENTS_TUTORIAL_REWARDS"));
            TutorialManager.Instance.TutorialHint.gameObject.SetActive(true);
            TutorialManager.Instance.SetTutorialHintRelativePosition(backgroundFade.GetComponent<RectTransform>(), new Vector2(0, -4.5f));
            // With an amount of 0 the refresh only clears highlights; no tile is raised yet.
            tilesToHighlightAmount = 0;
            refreshHighlight();
            // From here on, each panel refresh reruns the highlight with the current amount and
            // clickable flag.
            LiveEventsPanel.eventsTilesRefreshed += refreshHighlight;
        });
        step3_FirstEventExplanation.AddOnExecuteAction(() =>
        {
            GameObject userInput = backgroundFade;
            Button button = backgroundFade.GetComponent<Button>();
            step3_FirstEventExplanation.SetEndButton(backgroundFade.GetComponent<Button>(), () => { step4_ClickFirstEvent.Execute(); });
            tilesToHighlightAmount = 0;
            refreshHighlight();
            TutorialManager.Instance.SetHintText(Localizer.Instance.getLocalizedText("EVENTS_TUTORIAL_GAME_MODES"));
        });
        step4_ClickFirstEvent.AddOnExecuteAction(() =>
        {
            tilesToHighlightAmount = 1;
            // Setting the flag before refreshHighlight makes the next delayedHighlight pass lock
            // scrolling and hook the first tile.
            firstTileClickable = true;
            refreshHighlight();
            TutorialManager.Instance.SetHintText(Localizer.Instance.getLocalizedText("EVENTS_TUTORIAL_PLAY"));
        });

        step1_ClickEventsSidebarButton.Execute();
        GameData.Instance.disableAndroidBackButton();
        SWRVE.SendEvent("eventstutorial.Started");
    }

    private void refreshHighlight()
    {
        TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
        highlightCoroutine = StartCoroutine(delayedHighlight());
    }

    private IEnumerator delayedHighlight()
    {
        yield return CoroutineUtils.General.WaitForEndOfFrame;

        List<LiveEventTile> EventTiles = LiveEventsPanel.GetEventTilesList();
        if (EventTiles == null)
        {
            yield break;
        }

        // Mathf.Min keeps the loop inside the list: an amount of 1 with no tiles highlights
        // nothing.
        for (int i = 0; i < Mathf.Min(tilesToHighlightAmount, EventTiles.Count); i++)
        {
            // Only tile 0, and only once firstTileClickable is set, is highlighted as
            // interactable.
            TutorialManager.Instance.HighlightUIElement(EventTiles[i].enterButton.gameObject, i == 0 && firstTileClickable);
        }

        if (firstTileClickable && EventTiles.Count > 0)
        {
            LiveEventsPanel.scrollViewport.GetComponent<ScrollRect>().enabled = false;
            TutorialManager.Instance.TutorialHandHandler.TweenUIPosition(EventTiles[0].enterButton.gameObject, new Vector2(0.1f, -0.1f));
            // Each pass with the flag set calls SetEndButton again with the current first tile's
            // button.
            step4_ClickFirstEvent.SetEndButton(EventTiles[0].gameObject.GetComponentInChildren<Button>(), () =>
            {
                LiveEventsPanel.scrollViewport.GetComponent<ScrollRect>().enabled = true;
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
                TutorialManager.Instance.FadeBackgroundOut();
                TutorialManager.Instance.BackgroundFade.gameObject.SetActive(false);
                TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);
                GameData.Instance.tutorialLiveEventsPart1Completed = true;
                // Persists the part-1 completion flag set just above.
                GameData.Instance.savePlayerData(true);
                MenuStateManager.Instance.contextTutorialRunning = false;
                if (highlightCoroutine != null)
                {
                    StopCoroutine(highlightCoroutine);
                }
                LiveEventsPanel.eventsTilesRefreshed -= refreshHighlight;
                SWRVE.SendEvent("eventstutorial.Finished");
                // Hooks the tile's popup play button so that playing the event is also reported
                // through SWRVE.
                EventTiles[0].liveEventPopup.playButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SWRVE.SendEvent("eventstutorial.PlayedEvent");
                });
            });
        }
    }

    /// <summary>
    /// Moves the hand to the target after waiting for the end of the frame, so the tween starts
    /// from the target's position as laid out in this frame.
    /// </summary>
    private IEnumerator DelayedTweenUIPosition(GameObject target, Vector2 offset)
    {
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        
        TutorialManager.Instance.TutorialHandHandler.TweenUIPosition(target, offset);
    }
}
