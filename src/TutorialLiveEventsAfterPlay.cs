/*
 * Guides the player to an event tile's enter button in the live events panel, and marks the live
 * events tutorial finished when that tile is clicked. Start and each tile refresh run
 * refreshHighlight, which clears highlights and starts delayedHighlight. That coroutine picks a
 * tile, sets up the overlay through startTutorial only if no context tutorial is running, and
 * hooks the tile's button to endTutorial. endTutorial restores the overlay, scrolling and the
 * shared running flag, unsubscribes from refreshes and deactivates this object.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialLiveEventsAfterPlay : MonoBehaviour
{
    public LiveEventsPanel LiveEventsPanel;
    private TutorialStep step1_ClickEvent;

    private Coroutine highlightCoroutine;

    public void Start()
    {
        refreshHighlight();
        // Subscribing reapplies the highlight to the current tiles after each panel refresh;
        // endTutorial removes this handler again.
        LiveEventsPanel.eventsTilesRefreshed += refreshHighlight;
    }

    private void refreshHighlight()
    {
        TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
        // The handle is kept so endTutorial can stop a highlight pass that is still waiting.
        highlightCoroutine = StartCoroutine(delayedHighlight());
    }
    private void startTutorial()
    {
        step1_ClickEvent = new TutorialStep();
        MenuStateManager.Instance.contextTutorialRunning = true;
        var userInput = TutorialManager.Instance.BackgroundFade.gameObject;
        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        TutorialManager.Instance.FadeBackgroundIn();
        TutorialManager.Instance.SetHintText(Localizer.Instance.getLocalizedText("EVENTS_TUTORIAL_AFTER_PLAY"));
        TutorialManager.Instance.TutorialHint.gameObject.SetActive(true);
        // Places the hint 4.5 hint heights below the fade's centre, because
        // SetTutorialHintRelativePosition scales the offset by the hint's own size.
        TutorialManager.Instance.SetTutorialHintRelativePosition(userInput.GetComponent<RectTransform>(), new Vector2(0, -4.5f));
    }

    private void endTutorial()
    {
        TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
        TutorialManager.Instance.FadeBackgroundOut();
        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(false);
        TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);
        TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);
        MenuStateManager.Instance.contextTutorialRunning = false;
        if (highlightCoroutine != null)
        {
            StopCoroutine(highlightCoroutine);
        }
      

        LiveEventsPanel.scrollViewport.GetComponent<ScrollRect>().enabled = true;
        LiveEventsPanel.eventsTilesRefreshed -= refreshHighlight;
        gameObject.SetActive(false);
    }

    private IEnumerator delayedHighlight()
    {
        // Waiting for the end of the frame lets the Destroy calls from
        // RemoveAllUIElementsFromHightlight complete before new Canvas and GraphicRaycaster
        // components are added.
        yield return CoroutineUtils.General.WaitForEndOfFrame;

        int highlightingIndex = -1;
        List<LiveEventTile> EventTiles = LiveEventsPanel.GetEventTilesList();
        if (EventTiles != null && EventTiles.Count > 0)
        {
            for (int i = 0; i < EventTiles.Count; i++)
            {
                // Picks the first tile whose tournament progress is zero or more.
                if (GameData.Instance.getTournamentProgress(EventTiles[i].GetTournament().tournamentId) >= 0)
                {
                    highlightingIndex = i;
                    break;
                }
            }
        }
        else
        {
            // With no tiles the tutorial is left as it is and waits for the next refresh.
            yield break;
        }

        // Only the first three tiles count: no match, or a match at index 3 or later (the fourth
        // tile onward), ends the tutorial without showing it.
        if (highlightingIndex < 0 || highlightingIndex >= 3)
        {
            endTutorial();
            yield break;
        }

        // A later refresh finds the flag already set and skips the overlay setup, only
        // re-highlighting.
        if (!MenuStateManager.Instance.contextTutorialRunning)
        {
            startTutorial();
        }

        TutorialManager.Instance.HighlightUIElement(EventTiles[highlightingIndex].enterButton.gameObject, true);
        // Scrolling is locked so the highlighted button stays under the hand; endTutorial
        // re-enables it.
        LiveEventsPanel.scrollViewport.GetComponent<ScrollRect>().enabled = false;
        TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
        TutorialManager.Instance.TutorialHandHandler.TweenUIPosition(EventTiles[highlightingIndex].enterButton.gameObject, new Vector2(0.1f, -0.1f));
        step1_ClickEvent.SetEndButton(EventTiles[highlightingIndex].gameObject.GetComponentInChildren<Button>(), () =>
        {
            GameData.Instance.tutorialLiveEventsCompleted = true;
            GameData.Instance.tutorialLiveEventsPart2Completed = true;
            endTutorial();
        });
    }
}
