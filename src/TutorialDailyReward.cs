/*
 * Guides the player's first daily-reward claim. The player opens the store, taps the free chest
 * tile, opens the chest and presses continue, and the tutorial is then marked complete. Start
 * builds six TutorialStep objects and links them through end-button callbacks and coroutines, so a
 * transition can wait on a click, a timer or a GameObject becoming active. If free chests are
 * already available when the store opens, steps 2 to 4 are skipped and the flow jumps to step 5.
 * Two private events carry analytics; Start subscribes them and OnDisable removes them. Step 5
 * registers push notifications, and step 6 saves completion and restores the scroll and highlight
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDailyReward : MonoBehaviour
{

    /// <summary>
    /// Targets that are highlighted in turn; ContinueButton's active state also gates when step 4
    /// begins.
    /// </summary>
    public GameObject StoreNavigationButton, FreeChestButton, TapToOpenButton, PlayNavigationButton, ContinueButton;
    public Button ClosePopupFadeButton;
    public PopupHandler PopupHandler;
    public ScrollToObjectHandler ScrollHandler;
    public RectTransform FirstTile, FreeChestsTile;
    public ShopCardsTileHandler ShopCardsTileHandler;

    /// <summary>
    /// Analytics hooks raised with a null check in steps 4 and 6.
    /// </summary>
    private event System.Action tutorialEventRewardChest, tutorialEventFinish;
    private TutorialStep step1_clickStore;

    // Use this for initialization
    virtual protected void Start()
    {

        step1_clickStore = new TutorialStep();
        var step2_tapFreeChestTile = new TutorialStep();
        var step3_tapOpenChest = new TutorialStep();
        var step4_waitForAnimation = new TutorialStep();
        var step5_pressContinue = new TutorialStep();
        var step6_popupDailyRewardsPushes = new TutorialStep();

        tutorialEventRewardChest += SendEventTutorialRewardChest;
        tutorialEventFinish += SendEventTutorialFinish;

        step1_clickStore.AddOnExecuteAction(() =>
        {

            step1_clickStore.SetEndButton(StoreNavigationButton.GetComponent<Button>(), () =>
            {
                /* Skip direct to daily reward popup if we have one */
                if (GameData.Instance.GetTotalFreeChests() > 0)
                {
                    // Hand and hint are hidden here because the skip lands on step 5, which does
                    // not hide them itself.
                    TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);
                    TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);
                    step5_pressContinue.Execute();
                }
                else
                {
                    step2_tapFreeChestTile.Execute();
                }
            });


            TutorialManager.Instance.TutorialHint.gameObject.SetActive(true);


            TutorialManager.Instance.SetPortraitSide(TutorialManager.ETutorialHintPortraitSide.HINT_PORTRAIT_SIDE_RIGHT);
            StartCoroutine(TutorialManager.FadeIn(TutorialManager.Instance.TutorialHint.gameObject, 0.5f));
            // The hint is placed at the end of the frame, offset (0.6, -1.8) relative to the store
            // button's RectTransform.
            StartCoroutine(delayedTextHint(StoreNavigationButton, new Vector2(0.6f, -1.8f)));

            TutorialManager.Instance.SetHintText(Localizer.text("CLAIM_YOUR_REWARD"));


            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            StartCoroutine(delayedHandMovement(StoreNavigationButton));
            TutorialManager.Instance.HighlightUIElement(StoreNavigationButton, true);

        });


        step2_tapFreeChestTile.AddOnExecuteAction(() =>
        {


            // On the chest tile click, the hand hides, the background fades out and highlights are
            // cleared before step 3 runs.
            step2_tapFreeChestTile.SetEndButton(FreeChestButton.GetComponent<Button>(), () => {
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);
                TutorialManager.Instance.FadeBackgroundOut();
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
                step3_tapOpenChest.Execute();
            });

            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            TutorialManager.Instance.HighlightUIElement(FreeChestButton, true);
            TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);

            // Tile scrolling is locked while a coroutine scrolls to the free chest tile at the end
            // of the frame; the hand moves only after 1 second.
            ScrollHandler.GetComponent<ScrollRect>().enabled = false;
            StartCoroutine(DelayedScrollToFreechest());
            StartCoroutine(delayedHandMovement(FreeChestButton, 1f));

        });

        step3_tapOpenChest.AddOnExecuteAction(() =>
        {


            step3_tapOpenChest.SetEndButton(TapToOpenButton.GetComponent<Button>(), () => {
                // After the open tap, step 4 waits until ContinueButton becomes active, checking
                // every frame. If it is already active, step 4 runs at once inside this callback.
                StartCoroutine(delayByObjectState(ContinueButton.gameObject, false, step4_waitForAnimation));
            });
            // ClosePopupFadeButton stops responding while the chest is being opened.
            ClosePopupFadeButton.enabled = false;
            TutorialManager.Instance.HighlightUIElement(TapToOpenButton, true);
        });

        step4_waitForAnimation.AddOnExecuteAction(() =>
        {
            // The reward chest analytics fire as the continue button becomes available, before its
            // end button is set.
            if (tutorialEventRewardChest != null)
                tutorialEventRewardChest();


            step4_waitForAnimation.SetEndButton(ContinueButton.GetComponent<Button>(), () =>
            {
                step5_pressContinue.Execute();
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);

            });
            // Fades the background back in, since step 2 faded it out.
            TutorialManager.Instance.FadeBackgroundIn();

            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            TutorialManager.Instance.HighlightUIElement(ContinueButton, true);
            StartCoroutine(delayedHandMovement(ContinueButton));
        });

        step5_pressContinue.AddOnExecuteAction(() =>
        {
            // Re-enables the tile scroll locked in step 2. On the free-chest skip path it was
            // never locked, so this changes nothing there.
            ScrollHandler.GetComponent<ScrollRect>().enabled = true;

            PushNotificationsManager.Instance.Register();
            GameData.Instance.allowedNotifications = true;
            // Step 6 runs 0.05 seconds after this step, not directly.
            StartCoroutine(delayedTutorialStep(step6_popupDailyRewardsPushes, 0.05f));
        });


        step6_popupDailyRewardsPushes.AddOnExecuteAction(() =>
        {
            PopupHandler.BackgroundImage.enabled = true;

            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            // Turns off every tutorial overlay: highlights, background fade and hand.
            TutorialManager.Instance.BackgroundFade.gameObject.SetActive(false);
            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);


            // Scrolls the tiles to FirstTile with argument 1 at the end of the frame.
            StartCoroutine(DelayedScrollToBeginning());

            // Completion is saved before the finish event is raised, so the analytics always
            // follow a saved state.
            GameData.Instance.completeTutorial();
            GameData.Instance.savePlayerData(true);

            if (tutorialEventFinish != null)
                tutorialEventFinish();

            //Enable Internet check to update the button for disconnection
            MenuStateManager.Instance.checkInternetConnection.enabled = true;

            // Last call of the tutorial, made after completion has been saved.
            ShopCardsTileHandler.FreshReroll();

        });

        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        TutorialManager.Instance.FadeBackgroundIn();
        step1_clickStore.Execute();

    }



    /// <summary>
    /// Removes the handlers added in Start, so a component that is started again does not add a
    /// second copy of each handler.
    /// </summary>
    private void OnDisable()
    {
        tutorialEventRewardChest -= SendEventTutorialRewardChest;
        tutorialEventFinish -= SendEventTutorialFinish;
    }

    /// <summary>
    /// Waits one frame end so the scroll runs after the current frame, then scrolls to
    /// FreeChestsTile with argument 0.
    /// </summary>
    private IEnumerator DelayedScrollToFreechest()
    {
        yield return new WaitForEndOfFrame();
        ScrollHandler.ScrollHorizontally(FreeChestsTile, 0f);
    }

    private IEnumerator DelayedScrollToBeginning()
    {
        yield return new WaitForEndOfFrame();
        ScrollHandler.ScrollHorizontally(FirstTile, 1f);
    }

    private IEnumerator delayedHandMovement(GameObject target, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        TutorialManager.Instance.SetTutorialHand(target);
    }

    private IEnumerator delayedHandMovement(GameObject target)
    {
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        TutorialManager.Instance.SetTutorialHand(target);
    }

    /// <summary>
    /// Yields every frame while obj.activeSelf equals delayState, then executes step. With false it
    /// waits for obj to become active; if obj never changes, step never runs.
    /// </summary>
    private IEnumerator delayByObjectState(GameObject obj, bool delayState, TutorialStep step)
    {
        while (obj.activeSelf == delayState)
        {
            yield return null;
        }

        step.Execute();
    }

    /// <summary>
    /// Executes step after delay seconds; used for the short gap between steps 5 and 6.
    /// </summary>
    private IEnumerator delayedTutorialStep(TutorialStep step, float delay)
    {
        yield return new WaitForSeconds(delay);
        step.Execute();
    }

    private void SendEventTutorialRewardChest()
    {
        SWRVE.SendEvent("tutorial.openRewardChest");
        SWRVE.SendUserAttributes();
    }

    private void SendEventTutorialFinish()
    {
        SWRVE.SendEvent("tutorial.finish");
        SWRVE.SendUserAttributes();
    }

    private IEnumerator delayedTextHint(GameObject target, Vector2 relativeOffset)
    {
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        TutorialManager.Instance.SetTutorialHintRelativePosition(target.GetComponent<RectTransform>(), relativeOffset);
    }

}
