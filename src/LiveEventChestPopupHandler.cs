/*
 * Live-event chest popup. It shows a header with the chest level plus one, and up to three key
 * slots labeled by tournament game modes. It also shows a chests-left figure recomputed at random
 * 0.5–3.5 s intervals. While enabled it listens to LiveEventsController: a request shows the
 * loading indicator, and an event start refreshes the content.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventChestPopupHandler : MonoBehaviour
{
    public GameObject[] KeyWrappers;
    public Text[] KeysTextRefs;
    public Text FakeNumberOfChestsLeftTextRef;
    public GameObject LoadingIndicator;
    public GameObject Content;
    public Text HeaderTextRef;

    private bool _isLoading;
    private float _nextChestNumberRefreshTime;

    private void OnEnable()
    {
        LiveEventsController.Instance.onEventRequestAction += ShowLoadIndicator;
        LiveEventsController.Instance.onEventStartedAction += Refresh;
        // The Android back button closes this popup. CloseButtonClick clears the binding again.
        AndroidBackButtonManager.Instance.SetAndroidBackButton(CloseButtonClick);
        Refresh();
    }

    private void OnDisable()
    {
        // Unsubscribing is skipped when the controller instance is gone.
        if (LiveEventsController.Instance != null)
        {
            LiveEventsController.Instance.onEventRequestAction -= ShowLoadIndicator;
            LiveEventsController.Instance.onEventStartedAction -= Refresh;
        }
    }

    private void ShowLoadIndicator()
    {
        _isLoading = true;
        LoadingIndicator.SetActive(true);
        Content.SetActive(false);
    }

    private void LateUpdate()
    {
        // The figure is not updated while the loading indicator is shown.
        if (!_isLoading && Time.time >= _nextChestNumberRefreshTime)
        {
            _nextChestNumberRefreshTime = Time.time + UnityEngine.Random.Range(0.5f, 3.5f);
            UpdateFakeNumberOfChests();
        }
    }

    private void Refresh()
    {
        UpdateKeysInformation();
        UpdateFakeNumberOfChests();
        LoadingIndicator.SetActive(false);
        Content.SetActive(true);
        _isLoading = false;
    }

    private void UpdateKeysInformation()
    {
        HeaderTextRef.text = $"{Localizer.text("LE_CHEST_POPUP_NAME")} - {Localizer.text("LEVEL_PREFIX")} {GameData.Instance.getLiveEventChestLevel() + 1}";

        var tournaments = LiveEventsController.Instance.GetTournaments(true);

        // All three slots are hidden first, which requires at least three entries in KeyWrappers.
        // Then only as many as there are tournaments, up to three, are shown.
        for (int i = 0; i < 3; i++)
        {
            KeyWrappers[i].SetActive(false);
        }

        for (int i = 0; i < Mathf.Min(tournaments.Count, 3); i++)
        {   
            KeyWrappers[i].SetActive(true);
            KeysTextRefs[i].text = Localizer.text(tournaments[i].gameMode.ToString());
        }
    }

    private void UpdateFakeNumberOfChests()
    {
        long remainingTime = LiveEventsController.Instance.GetRemainingTimeOfCurrentEvent();
        LiveEvent currentLiveEvent = LiveEventsController.Instance.GetCurrentEvent();

        if (currentLiveEvent != null)
        {
            long eventDuration = currentLiveEvent.endTimestamp - currentLiveEvent.startTimestamp;
            int eventMaxRewardChestCount = 10000;
            int eventMinRewardChestCount = 300;
            // Scales the remaining share of the event between 300 and 10000, then subtracts the
            // chest level. For example, 25% remaining at level 4 gives 0.25·9700 + 300 − 4 = 2721.
            // remainingTime and the timestamps must share a unit.
            int eventRewardChestsLeft = (int)((remainingTime * 1f / eventDuration) * (eventMaxRewardChestCount - eventMinRewardChestCount) + eventMinRewardChestCount - GameData.Instance.getLiveEventChestLevel());

            FakeNumberOfChestsLeftTextRef.text = $"<color=#FF0000>{eventRewardChestsLeft}</color> / {eventMaxRewardChestCount}";
        }
        else
        {
            // With no current event the figure is blanked.
            FakeNumberOfChestsLeftTextRef.text = "";
        }
    }

    public void CloseButtonClick()
    {
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        gameObject.SetActive(false);
    }
}
