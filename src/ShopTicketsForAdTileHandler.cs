/*
 * Drives a special-event button that gives tickets for watching an ad. Awake reads the cooldown
 * and the per-stage ticket amounts from remote config. OnEnable picks the amount for the current
 * stage and starts a once-per-second loop calling AdButtonRefresh. That method allows the ad only
 * when the Pause ad slot is ready and the cooldown since the last granted ad has passed.
 * AdButtonClicked plays the ad, and when it completes, it notes the time, adds tickets and saves.
 * _adClicked keeps the button inactive while an ad is playing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ShopTicketsForAdTileHandler : MonoBehaviour
{
    public Text TicketsCountTextRef;
    public GameObject AdImageRef;
    public GameObject AdInTimerWrapper;
    public LightweightMaskTimer LightweightMaskTimer;
    public DelayedButton DelayedButtonRef;

    public Image AdButtonBackgroundImageRef;
    public Sprite AdButtonActiveBackground;
    public Sprite AdButtonInactiveBackground;
    
    /// <summary>
    /// Seconds required between granted ads, one day unless remote config changes it.
    /// </summary>
    int _freeTicketSecondsGap = 86400;
    int[] _freeTicketPerAdAmount = { 1 };
    int _currentFreeTicketPerAdAmount = 1;
    int _secondsToNextFreeTickedVideo;
    bool _adAvailable = false;
    bool _adClicked = false;
    bool _potentialRVRecorded = false;

    private void Awake()
    {
        _freeTicketSecondsGap = SWRVE.GetPlatformSpecificResourceAttribute("SpecialEvent", "FreeTicketAdSecondsTimeGap", _freeTicketSecondsGap);
        string freeTicketPerAdAmount = SWRVE.GetPlatformSpecificResourceAttribute("SpecialEvent", "FreeTicketPerAd", "1,1,1,1,1");
        // Comma-separated counts, one per event stage in order.
        _freeTicketPerAdAmount = Utils.getArrayOfIntsFromString(freeTicketPerAdAmount);
    }

    private void Init()
    {
        int currentStage = GameData.Instance.GetSpecialEventCurrentStage() - 1;
        // Stages start at 1, so stage n reads element n-1, and stages past the array end use the
        // first element. With [1,2,3], stage 2 gives 2 and stage 5 gives 1.
        _currentFreeTicketPerAdAmount = (currentStage + 1) <= _freeTicketPerAdAmount.Length ? _freeTicketPerAdAmount[GameData.Instance.GetSpecialEventCurrentStage() - 1] : _freeTicketPerAdAmount[0];
        TicketsCountTextRef.text = "x" + _currentFreeTicketPerAdAmount;
    }

    private void OnEnable()
    {
        Init();
        
        // Unity stops this loop when the object is deactivated, and the next enable starts a new
        // one.
        StartCoroutine(UpdateRoutine());
    }

    private IEnumerator UpdateRoutine()
    {
        while (true)
        {
            AdButtonRefresh();
            yield return CoroutineUtils.General.WaitFor1000Ms;
        }
    }

    long SecondsTillNextFreeTicketAd()
    {
        long secondsFromLastGrantedTicketsAd = Utils.getSystemTimestamp() - GameData.Instance.getSpecialEventFreeTicketLastAdTime();

        if (secondsFromLastGrantedTicketsAd < _freeTicketSecondsGap)
        {
            // With a gap of 86400 and the last ad 86000 s ago, 400 s remain. Any elapsed time at
            // or beyond the gap returns 0.
            return _freeTicketSecondsGap - secondsFromLastGrantedTicketsAd;
        }

        return 0;
    }

    bool IsUserAllowedToWatchAdForTicket()
    {
        return SecondsTillNextFreeTicketAd() == 0;
    }

    void AdButtonRefresh()
    {
        if (AdsManager.inst.IsAdsReady(AdsPos.Pause) && IsUserAllowedToWatchAdForTicket())
        {
            _adAvailable = true;
            // Recorded once per availability until a completed watch resets the flag.
            if (!_potentialRVRecorded)
            {
                GameData.Instance.RecordPotencialRewardedVideo();
                _potentialRVRecorded = true;
            }
        }
        else
        {
            _adAvailable = false;
        }

        if (_adAvailable && !_adClicked)
        {
            AdButtonBackgroundImageRef.sprite = AdButtonActiveBackground;
            DelayedButtonRef.interactable = true;
        }
        else
        {
            AdButtonBackgroundImageRef.sprite = AdButtonInactiveBackground;
            DelayedButtonRef.interactable = false;
        }
        // Hidden first, then shown again only while the cooldown is still running.
        AdInTimerWrapper.SetActive(false);
        if (!IsUserAllowedToWatchAdForTicket())
        {
            AdInTimerWrapper.SetActive(true);
            LightweightMaskTimer.SetTime(Mathf.Clamp(SecondsTillNextFreeTicketAd(), 0, float.MaxValue));
        }
    }

    public void AdButtonClicked()
    {
       
        if (_adAvailable && !_adClicked)
        {
            // Set before the ad starts, so the refresh loop keeps the button inactive until a
            // callback clears it.
            _adClicked = true;
            AdsManager.inst.PlayAds(AdsPos.Pause, delegate ()
            {
                // Noting the time first restarts the cooldown that SecondsTillNextFreeTicketAd
                // measures.
                GameData.Instance.noteSpecialEventFreeTicketLastAdTime();
                GameData.Instance.addSpecialEventTickets(_currentFreeTicketPerAdAmount, "specialLiveEventOutOfTicketsPopup");
                GameData.Instance.RecordRewardedVideoWatch();
                _potentialRVRecorded = false;
                GameData.Instance.savePlayerData();
                _adClicked = false;
                // Refreshes at once instead of waiting for the next loop tick.
                AdButtonRefresh();
            },onNoAds:delegate ()
            {
                _adClicked = false;
                AdButtonRefresh();
            });
        }

    }
}
