/*
 * Shows a popup with a token chest's contents: a drop-rate percentage per rarity, token and coin
 * amounts, the chest name, an optional 3D chest preview and where the chest can be found. It also
 * shows either a gem buy button or a free-chest claim flow. Both public Show overloads lead into
 * ShowContent, which stores the options in fields that Close and the ad polling read later. For
 * free chests, a coroutine refreshes the timer and claim button every 500 ms until Close stops it.
 * Buying spends gems and hands the chest to ChestOpeningPanel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChestContentPopupHandler : MonoBehaviour
{
    /// <summary>
    /// Holds the last instance that ran Awake; a second popup in the scene would replace the first.
    /// </summary>
    private static ChestContentPopupHandler instance;
    public static ChestContentPopupHandler Instance => instance;

    [Header("References")]
    public ChestOpeningPanelHandler ChestOpeningPanel;
    public GameObject ContentWrapperRef;
    public Text XTokensTextRef;
    public GameObject BonusWrapper;
    public Text BonusAmountTextRef;
    public SkillCardDropRateHandler[] SkillCards;
    public SkillCardDropRateHandler[] GuaranteedCards;

    public GameObject OptionalSection;
    public Text GuaranteedTextRef;
    public Text ChestNameTextRef;

    public Text GemsCostText;
    public GameObject BuyButton;

    public GameObject ClaimButton;
    public GameObject ClaimButtonWatchAdIcon;
    public Text ClaimButtonTextRef;

    public GameObject WatchAdWrapper;
    public Image WatchAdIcon;

    public GameObject WatchAdHeader;
    public LightweightMaskTimer LightweightMaskTimer;

    public Text CanBeFoundInTextRef;
    public Color CanBeFoundInTextColor;
    public GameObject GoToButtonRef;

    public bool IsBuyButtonVisible = false;
    public bool IsAdFeatureVisible = false;
    public Texture OverrideRenderTexture;
    public Texture Chests3dRenderTexture;
    public Texture Chests3dAdditionalRenderTexture;

    public Action OnClose;
    
    public RawImage Chest3DImage;

    public Texture[] FreeChestRenderTargetTextures;

    public Chests3DHandler Chests3DHandlerRef;
    public Chests3DHandler ChestsAdditional3DHandlerRef;
    
    [Header("Sale Badge more cards references")]
    public GameObject MoreCardsBadgeRef;
    public Text MoreCardsBadgeValueRef;
    
    private TokenCurrencyChest _tokenCurrencyChest;
    private Coroutine _adFeatureUpdateCoroutine;
    private bool _watchAd;
        
    private int _freeChestSlot;
    private FreeChest _freechest;

    private bool _use3dChests;
    private bool _showLocationInfo;
    private bool _dontDisable3dChestOnClose;
    private bool _useAdditional3dChests;

    private string xTokensLockitId = "XX_TOKENS";

    void Awake()
    {
        instance = this;
        // The label's inspector text is used as the localization key, which is formatted with the
        // token amount on each show.
        xTokensLockitId = XTokensTextRef.text;
    }

    /// <summary>
    /// Free-chest path: the caller never asks for a buy button, 3D chests are always on and
    /// location info is off. ShowContent may still show a buy button for chests bought with gems.
    /// </summary>
    public void Show(TokenCurrencyChest currencyChest, int freeChestSlot, FreeChest freeChest)
    {
        ShowContent(currencyChest, false, true,freeChestSlot, freeChest, true, false);
    }

    public void Show(TokenCurrencyChest currencyChest, 
                     bool showBuyButton = false, 
                     bool use3DChests = false, 
                     bool showLocationInfo = false, 
                     bool dontDisable3dChestOnClose = false,
                     bool useAdditional3dChests = false)
    {
        // Passes slot -1 and no FreeChest, so the ad timer flow stays off.
        ShowContent(currencyChest, showBuyButton, false,-1, null, use3DChests, showLocationInfo, dontDisable3dChestOnClose, useAdditional3dChests);
    }
    
    private void ShowContent(TokenCurrencyChest currencyChest, 
                            bool showBuyButton, 
                            bool freeChestFeature,
                            int freeChestSlot, 
                            FreeChest freeChest, 
                            bool use3DChests,
                            bool showLocationInfo,
                            bool dontDisable3dChestOnClose = false,
                            bool useAdditional3dChests = false)
    {
        
        // For a null chest, or before the tutorial is completed, nothing happens, not even the
        // back-button hook.
        if (currencyChest == null || !GameData.Instance.isTutorialCompleted())
            return;
        
        _dontDisable3dChestOnClose = dontDisable3dChestOnClose;
        _useAdditional3dChests = useAdditional3dChests;
        
        this._tokenCurrencyChest = currencyChest;
        _use3dChests = use3DChests;
        _showLocationInfo = showLocationInfo;

        // Only one of the two 3D handlers is activated, chosen by useAdditional3dChests; Close
        // later deactivates that same one.
        if (_use3dChests)
        {
            if (_useAdditional3dChests)
            {
                ChestsAdditional3DHandlerRef.gameObject.SetActive(true);
            }
            else
            {
                Chests3DHandlerRef.gameObject.SetActive(true);
            }
        }

        //Total Frquency might not be 100 if for some reason the addition of the Common/Rare/Epic Frequencies > 100,So we calculate drop rates of cards based of the total
        float totalFreq = _tokenCurrencyChest.CommonTokenFrequency + _tokenCurrencyChest.RareTokenFrequency + _tokenCurrencyChest.EpicTokenFrequency;
        // Common and rare are rounded and epic takes the remainder, so the three labels add up to
        // 100. Example: frequencies 60, 30 and 15 give a total of 105; common rounds 57.1 to 57,
        // rare rounds 28.6 to 29, and epic is 100 - 57 - 29 = 14.
        int commonDropRateFreqInPercent = Mathf.RoundToInt(_tokenCurrencyChest.CommonTokenFrequency * 100.0f / totalFreq);
        int rareDropRateFreqInPercent = Mathf.RoundToInt(_tokenCurrencyChest.RareTokenFrequency * 100.0f / totalFreq);
        int epicDropRateFreqInPercent = 100 - commonDropRateFreqInPercent - rareDropRateFreqInPercent;
        
        XTokensTextRef.text = string.Format(Localizer.text(xTokensLockitId), _tokenCurrencyChest.TotalTokenAmount);

        int coinsAmount = _tokenCurrencyChest.CoinsAmount;

        // Hidden first so a coin bonus from a previous show does not stay visible.
        BonusWrapper.SetActive(false);

        if (coinsAmount > 0)
        {
            BonusAmountTextRef.text = _tokenCurrencyChest.CoinsAmount.ToString();
            BonusWrapper.SetActive(true);
        }

        // SkillCards is indexed as common, rare, epic and needs at least three entries.
        SkillCards[0].SetFrequencyText($"{commonDropRateFreqInPercent}%");
        SkillCards[1].SetFrequencyText($"{rareDropRateFreqInPercent}%");
        SkillCards[2].SetFrequencyText($"{epicDropRateFreqInPercent}%");

        OptionalSection.SetActive(false);
        ContentWrapperRef.SetActive(true);

        // When 3D chests are used, this texture choice is replaced below.
        if (OverrideRenderTexture)
        {
            Chest3DImage.texture = OverrideRenderTexture;
        }
        else
        {
            Chest3DImage.texture = _tokenCurrencyChest.RenderTexture;
        }

        if (_use3dChests)
        {
            string ChestName = _tokenCurrencyChest.name;

            // Event chests pick a model by live event chest level: up to 2 gives A, 3 to 5 gives
            // B, and 6 and above gives C. Names containing "Key" show the large chest, and other
            // names pass through unchanged.
            if (ChestName.Contains("EventChest"))
            {
                int chestLevel = GameData.Instance.getLiveEventChestLevel();

                if (chestLevel <= 2)
                {
                    ChestName = "EventChestA";
                }
                else if (chestLevel >= 3 && chestLevel <= 5)
                {
                    ChestName = "EventChestB";
                }
                else if (chestLevel >= 6)
                {
                    ChestName = "EventChestC";
                }
            }
            else if (ChestName.Contains("Key"))
            {
                ChestName = "LargeChest";
            }

            if (_useAdditional3dChests)
            {
                ChestsAdditional3DHandlerRef.Show(ChestName);
            }
            else
            {
                Chests3DHandlerRef.Show(ChestName);
            }
            Chest3DImage.texture =  _useAdditional3dChests ? Chests3dAdditionalRenderTexture : Chests3dRenderTexture;

        }

        IsAdFeatureVisible = freeChestFeature;
        IsBuyButtonVisible = showBuyButton;

        ChestNameTextRef.text = Localizer.text(_tokenCurrencyChest.ChestName);

        // A free chest bought with gems while rewarded video is disabled for gems shows its real
        // name and the buy button. Otherwise the free-chest title shows and the buy button stays
        // hidden.
        if (freeChestFeature)
        {
            ChestNameTextRef.text = Localizer.text(freeChest.ByGems && GameData.Instance.IsRewardedVideoDisabledForGems() ? _tokenCurrencyChest.ChestName : "FREE_CHEST");
            IsBuyButtonVisible = freeChest.ByGems && GameData.Instance.IsRewardedVideoDisabledForGems();
        }
        BuyButton.SetActive(IsBuyButtonVisible);
        ClaimButton.SetActive(false);
        WatchAdWrapper.SetActive(false);

        // Ad polling starts only for the free-chest flow without a buy button. Any running loop is
        // stopped first so that one coroutine updates the UI. The slot and chest stored here are
        // what AdFeatureUpdate reads.
        if (IsAdFeatureVisible && !IsBuyButtonVisible)
        {
            _freeChestSlot = freeChestSlot;
            _freechest = freeChest;
            if (_adFeatureUpdateCoroutine != null)
            {
                StopCoroutine(_adFeatureUpdateCoroutine);
            }
            _adFeatureUpdateCoroutine = StartCoroutine(AdFeatureCheck());
        }
        if (IsBuyButtonVisible)
        {
            GemsCostText.text = _tokenCurrencyChest.GemsCost.ToString();
        }

        CanBeFoundInTextRef.gameObject.SetActive(_showLocationInfo);
        GoToButtonRef.SetActive(isGotoButtonActive());

        if (_showLocationInfo && _tokenCurrencyChest.LocationLockitId.Length > 0)
        {
            // The color goes into the location text's format as an RGBA hex string, such as
            // FF0000FF for opaque red.
            CanBeFoundInTextRef.text = string.Format(Localizer.text(_tokenCurrencyChest.LocationLockitId), ColorUtility.ToHtmlStringRGBA(CanBeFoundInTextColor));
        }
        
        var promoBadgeEnabled = SWRVE.GetResourceAttribute<bool>("Features", "ShopPromoBadges", false);
        
        MoreCardsBadgeRef.SetActive(false);
        // The badge shows only when the remote promo flag is on and the chest has a positive
        // bonus; the value text is set whatever the flag says.
        MoreCardsBadgeRef.SetActive(promoBadgeEnabled && _tokenCurrencyChest.MoreCardsBadge > 0);
        
        if (_tokenCurrencyChest.MoreCardsBadge > 0)
        {
            MoreCardsBadgeValueRef.text = $"+{_tokenCurrencyChest.MoreCardsBadge}% cards";
        }

        // Android back now calls Close, which clears this hook again.
        AndroidBackButtonManager.Instance.SetAndroidBackButton(Close);
    }

    bool isGotoButtonActive()
    {
        bool eventsPanelAUnlocked = GameData.Instance.AreEventsUnlocked();
        // A live-events target counts only once events are unlocked. The button also needs
        // location info to be shown and a target other than NONE.
        bool isEventLockedAndLocationEventSpecific = _tokenCurrencyChest.GoToLocation == EGoToLocation.LIVE_EVENTS && !eventsPanelAUnlocked ;

        return _showLocationInfo && _tokenCurrencyChest.GoToLocation != EGoToLocation.NONE && !isEventLockedAndLocationEventSpecific;

    }

    private IEnumerator AdFeatureCheck()
    {
        // Runs while IsAdFeatureVisible is true, which only ShowContent sets; Close stops the
        // coroutine directly.
        while (IsAdFeatureVisible)
        {
            AdFeatureUpdate();

            yield return CoroutineUtils.General.WaitFor500Ms;
        }
    }

    private void AdFeatureUpdate()
    {
        long remainingAdTime = _freechest.GetFreeChestRemainingTime();
        bool watchAd = _freechest.WatchAd;
        // Remote override per slot, numbered from 1, so slot 0 reads "WatchAd1"; the chest's own
        // WatchAd value is the fallback.
        watchAd = SWRVE.GetResourceAttribute("FreeChests", "WatchAd" + (_freeChestSlot + 1), watchAd);
        if (!GameData.Instance.isTutorialCompleted() && _freeChestSlot == 0)
            watchAd = false;



        WatchAdWrapper.SetActive(true);
        WatchAdIcon.gameObject.SetActive(watchAd);

        // Once the timer has run out, the claim button appears. For ad-gated chests it shows the
        // ad icon and appears only while a free-chest ad is ready.
        if (remainingAdTime <= 0)
        {
            WatchAdHeader.SetActive(false);
            LightweightMaskTimer.HideAllTimerElements();
            ClaimButton.gameObject.SetActive(true);
            ClaimButtonTextRef.text = Localizer.text("SHOP_CLAIM");

            if (watchAd)
            {

                var adReady = AdsManager.inst.IsAdsReady(AdsPos.FreeChest);
                ClaimButtonWatchAdIcon.SetActive(true);
                ClaimButton.gameObject.SetActive(adReady);
              
            }
            else
            {
                ClaimButtonWatchAdIcon.SetActive(false);
            }
        }
        else
        {
            WatchAdHeader.SetActive(true);
            ClaimButton.gameObject.SetActive(false);
            LightweightMaskTimer.SetTime(Mathf.Clamp(remainingAdTime,0,float.MaxValue));
        }

        // For gem-bought chests with rewarded video disabled, the whole ad section is hidden,
        // overriding the state set above.
        if (_freechest != null && _freechest.ByGems && GameData.Instance.IsRewardedVideoDisabledForGems())
        {
            WatchAdWrapper.SetActive(false);
        }
    }

    public void BuyButtonClicked()
    {
        // Gems are spent and saved before the opening panel is shown, and the panel receives the
        // chest and the price paid. With too few gems the shortfall is reported; for example, cost
        // 100 with 60 held passes 40.
        if (GameData.Instance.getGems() >= _tokenCurrencyChest.GemsCost)
        {
            GameData.Instance.spendGems(_tokenCurrencyChest.GemsCost);
            GameData.Instance.savePlayerData();

            ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>(){_tokenCurrencyChest};
            ChestOpeningPanel.GemsPaidForChest = _tokenCurrencyChest.GemsCost;
            ChestOpeningPanel.gameObject.SetActive(true);
            this.ContentWrapperRef.SetActive(false);
        }
        else
        {
            GameData.Instance.notEnoughGemsForPurchase(_tokenCurrencyChest.GemsCost - GameData.Instance.getGems());
        }

    }

    public void ClaimButtonClicked()
    {
        // Closing first stops the ad polling and releases the back button before the free chest
        // handles the click.
        Close();
        _freechest.OnClick();
    }

    public void Close()
    {
        if (_adFeatureUpdateCoroutine != null) StopCoroutine(_adFeatureUpdateCoroutine);

        // The 3D chest stays active when the caller asked for that in Show.
        if (_use3dChests && !_dontDisable3dChestOnClose)
        {
            if (_useAdditional3dChests)
            {
                ChestsAdditional3DHandlerRef.gameObject.SetActive(false);
            }
            else
            {
                Chests3DHandlerRef.gameObject.SetActive(false);
            }
        }
        
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        this.ContentWrapperRef.SetActive(false);
    }

    void Start()
    {
        // Starts hidden until a Show call activates the content.
        ContentWrapperRef.SetActive(false);
    }

    public void GotoClicked()
    {
        // Only closes the popup, and only for chests that have a target location.
        if (_tokenCurrencyChest.GoToLocation != EGoToLocation.NONE)
        {
            Close();
        }
    }
}
