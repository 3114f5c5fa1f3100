/*
 * Shows the player's special-event ticket count in a popup whose header depends on whether it was
 * opened as an out-of-tickets prompt. While enabled it listens for ticket changes, which redraw
 * the count with a punch animation, and closes itself on a tournament request or on an accepted
 * not-enough-currency popup. Callers set IsOutOfTicketsPopup before activating it, because
 * OnEnable reads the flag once to pick the header, and Close clears it again.
 */
using System.Numerics;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SpecialLiveEventMiniTicketShopPopupHandler : MonoBehaviour
{
    private int _freeTicketSecondsGap = 24 * 3600;
    private int[] _freeTicketPerAdAmount = {1};
    [Header("References")] 
    public Text PopupHeaderTextRef;
    public Text TicketsCountTextRef;

    
    private int                           _secondsToNextFreeTickedVideo;
    private bool                          _adAvailable;
    private bool                          _adClicked;
    
    /// <summary>
    /// Read only in OnEnable; Close resets it to false, so each opening that should say "more
    /// tickets" must set it again first.
    /// </summary>
    [HideInInspector]
    public bool IsOutOfTicketsPopup;

    private void OnEnable()
    {
        LiveEventsController.Instance.onTournamentRequestAction += Close;
        GameData.Instance.SpecialEventTicketsAmountChanged += OnSpecialEventTicketsAmountChanged;
        GameData.Instance.NotEnoughCurrencyPopupClosedWithAcceptAction += Close;

        // While open, the Android back button closes the popup; Close sets the back button to
        // null.
        AndroidBackButtonManager.Instance.SetAndroidBackButton(Close);
        
        UpdateSpecialEventTicketsAmount();

        PopupHeaderTextRef.text = Localizer.text(IsOutOfTicketsPopup ? "MORE_TICKETS_TO_PLAY" : "TICKETS");
    }

    private void OnDisable()
    {
        LiveEventsController.Instance.onTournamentRequestAction -= Close;
        GameData.Instance.SpecialEventTicketsAmountChanged -= OnSpecialEventTicketsAmountChanged;
        GameData.Instance.NotEnoughCurrencyPopupClosedWithAcceptAction -= Close;
    }
    
    public void Close()
    {
        IsOutOfTicketsPopup = false;
        
        // Close removes its handlers itself, and OnDisable removes them again on deactivation;
        // removing a delegate that is not subscribed leaves a C# event unchanged.
        LiveEventsController.Instance.onTournamentRequestAction -= Close;
        GameData.Instance.SpecialEventTicketsAmountChanged -= OnSpecialEventTicketsAmountChanged;
        GameData.Instance.NotEnoughCurrencyPopupClosedWithAcceptAction -= Close;

        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        
        gameObject.SetActive(false);
    }

    private void OnSpecialEventTicketsAmountChanged(int amount)
    {
        // The amount argument is not used; the label re-reads the count from GameData.
        UpdateSpecialEventTicketsAmount();

        // Punches the count's parent by 25% over 0.25 seconds with one vibration and elasticity 1.
        TicketsCountTextRef.transform.parent.DOPunchScale(UnityEngine.Vector3.one * 0.25f, 0.25f, 1, 1f);
    }
    
    private void UpdateSpecialEventTicketsAmount()
    {
        TicketsCountTextRef.text = string.Format(Localizer.Instance.getLocalizedText("TICKETSY"), GameData.Instance.getSpecialEventTickets());
    }
}
