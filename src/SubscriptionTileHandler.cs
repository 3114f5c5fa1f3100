using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
#if PLATFORM_IOS
using UnityEngine.SocialPlatforms.GameCenter;
#endif
using DG.Tweening;


public class SubscriptionTileHandler : ShopTileOffer
{
    [Tooltip("For use in the popup situation")]
    public SubscriptionPopupHandler SubscriptionPopupHandlerRef;

    public NotificationCounter NotificationCounter;
    public RectTransform ScrollContent;
    public List<RectTransform> ElementsToMove;

    [Header("Subscription parameters")]
    private bool canBeClaimed;
    [SerializeField]
    private DelayedButton claimButton;
    [SerializeField]
    private Text AvailableInText;
    [SerializeField]
    private Text claimText;
    [SerializeField]
    private LightweightMaskTimer LightweightMaskTimer;
    [SerializeField]
    private bool debugSubscribe;
    [SerializeField]
    private Text subscriptionInformation;
    private float addedSubscriptionInformationHeight = 0f;

    [Header("Additional Rendered To Texture Background")]
    [SerializeField]
    protected RenderedToTextureObjectHandler RenderedToTextureBackgroundObjectHandler;
    [SerializeField]
    protected string Rendered3DBackgroundPrefabName;
    private bool backgroundAlreadyGenerated = false;

    [Header("Other Settings")]
    [SerializeField]
    protected string TermsOfServiceUrl;
    [SerializeField]
    protected Image[] DailyBonusElementImages;
    [SerializeField]
    protected Text[] DailyBonusElementValues;
    [SerializeField]
    protected bool IsPopup;
    [SerializeField]
    protected ShopItem OneTimeBonusForPopupShopItem;
    [SerializeField]
    protected Image OneTimeBonusForPopupIconRef;
    [SerializeField]
    protected Text OneTimeBonusForPopupValueTextRef;
    [SerializeField]
    protected Text OneTimeBonusTimeLeftTextRef;
    [SerializeField]
    protected GameObject CloseButtonRef;
    [SerializeField]
    protected GameObject CharacterNameBadgeWrapperRef;
    [SerializeField]
    protected GameObject BuyNowAndGetWrapperRef;
    [SerializeField]
    protected Text XMoreTextRef;

    [SerializeField]
    protected Material UiShineMaterial;

    [SerializeField]
    protected Image ClaimButtonTopImageRef;

    private bool isActiveFromSWRVE = false;
    private int BuyNowTimeInSeconds = 2 * 24 * 60 * 60; //2 Days in seconds

    private bool isSubscribed;
    private DisableableButton claim;
    private DisableableButton purchase;
    public DelayedButton PurchaseButton;

    [SerializeField]
    protected List<GameObject> androidBlockObjs;

    private CanvasGroup buyNowAndGetWrapperCanvasGroup;

    [SerializeField]
    private Text titleText;

    void Awake()
    {
        this.buyNowAndGetWrapperCanvasGroup = BuyNowAndGetWrapperRef.GetComponent<CanvasGroup>();
    }

    protected override void Start()
    {
        base.Start();
        this.activePurchaser.OnPurchaseFailed.AddListener(OfferPurchaseFailed);

        this.androidBlockObjs.ForEach(obj => obj.SetActive(false));

        this.titleText.text = Localizer.Instance.getLocalizedText("SKILL_CHARACTER_BLACK_MALE");
    }

    IEnumerator EnableCoroutine()
    {
        InitButtons();
        HideButtons();

        buyNowAndGetWrapperCanvasGroup.alpha = 0;
        BuyNowAndGetWrapperRef.SetActive(GameData.Instance.Player.subscriptionData.isOpened);
        CharacterNameBadgeWrapperRef.SetActive(!BuyNowAndGetWrapperRef.activeSelf);

        while (ShopManager.Instance == null || !ShopManager.Instance.IsInitialized())
            yield return new WaitForSeconds(0.2f);

        ShopManager.Instance.UpdateSubscriptionInformation();
        DisableAdsIfSubscriptionCancelledInTrialPeriod();
        StartCoroutine(updateApperanceCoroutine());
        ShowButtons();

        if (IsPopup)
        {
            ChangeDisplayedOffer();
        }
        else
        {
            StartCoroutine(UpdateOfferCost());
        }

        if (CloseButtonRef != null)
        {
            CloseButtonRef.SetActive(IsPopup);
        }

        if (!IsPopup)
        {
            CharacterNameBadgeWrapperRef.SetActive(true);
        }
        else
        {
            ShopManager.Instance.UpdateSubscriptionInformation();
            var subscriptionInfo = ShopManager.Instance.GetSubscriptionInfo();
            var isExpired = subscriptionInfo != null && subscriptionInfo.isSubscribed() == Result.True && subscriptionInfo.isExpired() == Result.False;
            var remainingTime = GetBuyNowAndGetRemainingTime();
            BuyNowAndGetWrapperRef.SetActive(remainingTime > 0);
            CharacterNameBadgeWrapperRef.SetActive(!BuyNowAndGetWrapperRef.activeSelf);

            buyNowAndGetWrapperCanvasGroup.DOFade(1, 1f);

            if (remainingTime > 0)
                StartCoroutine(UpdateBuyNowAndGet(isExpired));
        }
        XMoreTextRef.text = string.Format("25% {0}", Localizer.text("SHOP_MORE"));
    }

    protected override void OnEnableAction()
    {
        StartCoroutine(EnableCoroutine());
    }

    long GetBuyNowAndGetRemainingTime()
    {
        long result = BuyNowTimeInSeconds - (Utils.getSystemTimestamp() - GameData.Instance.GetFirstGameOpenTimestamp());

        return result > 0 ? result : 0;
    }

    IEnumerator UpdateBuyNowAndGet(bool isSubscribed)
    {
        bool update = true;
        bool firstTimerRun = true;
        float defaultDelay = 1f;

        while (update)
        {
            long remainingTime = GetBuyNowAndGetRemainingTime();

            if (remainingTime > 0 && !isSubscribed)
            {
                OneTimeBonusTimeLeftTextRef.text = string.Format(Localizer.text("SUBSCRIPTION_TIME_LEFT"), Utils.timeInSecondsToDHMS(remainingTime));

                float waitTime = defaultDelay;
                if (firstTimerRun)
                {
                    waitTime = 0.05f;
                    firstTimerRun = false;
                }

                yield return new WaitForSeconds(waitTime);
            }
            else
            {
                update = false;
                BuyNowAndGetWrapperRef.SetActive(false);
                CharacterNameBadgeWrapperRef.SetActive(true);

                yield break;
            }
        }
    }

    void InitButtons()
    {
        claim = claimButton.GetComponent<DisableableButton>();
        purchase = activePurchaser.GetComponent<DisableableButton>();
        this.PurchaseButton.interactable = true;
    }

    void HideButtons()
    {
        claim.gameObject.SetActive(false);
        purchase.gameObject.SetActive(false);
    }

    void ShowButtons()
    {
        claim.GetComponent<CanvasGroup>().alpha = 0;
        purchase.GetComponent<CanvasGroup>().alpha = 0;
        claim.gameObject.SetActive(true);
        purchase.gameObject.SetActive(true);
        DOTween.To(UpdateAlpha, 0f, 1f, 1f).SetEase(Ease.OutExpo);
    }

    void UpdateAlpha(float value)
    {
        claim.GetComponent<CanvasGroup>().alpha = value;
        purchase.GetComponent<CanvasGroup>().alpha = value;
    }

    public override void ChangeDisplayedOffer()
    {
        ShowLoadingIndicator();

        isActiveFromSWRVE = GameData.Instance.Player.subscriptionData.isOpened;

        displayedOffer = ShopOffersManager.Instance.GenerateSubscriptionOffer(TransactionIDSuffix.subscription_vip_m);

        if (!GameData.Instance.Player.subscriptionData.isOpened)
            displayedOffer = null;
        this.Shop3DOfferUIHandler.SetOfferPermDisableStatus(false);

        ShopManager.Instance.UpdateSubscriptionInformation();

        if (displayedOffer == null)
        {
            Hide();
            return;
        }

        if (!isActiveFromSWRVE)
        {
            SubscriptionInfo subInfo = ShopManager.Instance.GetSubscriptionInfo();
            if (subInfo == null || (subInfo != null && (subInfo.isExpired() == Result.False)))
            {
                Hide();
                return;
            }
        }

        SetPurchasedSourceToShopItems();

        if (gameObject.activeInHierarchy)
            StartCoroutine(UpdateOfferCost());

        SetPurchaser();
        StartCoroutine(SetSubscriptionInformation());

        bool has3dOffer = !string.IsNullOrEmpty(displayedOffer.Rendered3DPrefabName);
        WelcomeOfferUIObject.SetActive(has3dOffer);
        if (has3dOffer)
        {
            if (LoadingIndicator != null)
                this.RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted += OnLoading3DObjectCompleted;
            this.RenderedToTextureObjectHandler.ShowOfferObject(displayedOffer.Rendered3DPrefabName);
            this.Shop3DOfferUIHandler.SetDisplayedOffer(displayedOffer);
        }

        if(!backgroundAlreadyGenerated)
        {
            RenderedToTextureBackgroundObjectHandler.ShowOfferObject(Rendered3DBackgroundPrefabName);
            backgroundAlreadyGenerated = true;
        }

        for(int i = 0; i < this.DailyBonusElementValues.Length; i++)
            if (this.DailyBonusElementValues[i] != null && this.displayedOffer.OptionalShopItems[i] != null)
            {
                this.DailyBonusElementValues[i].text = string.Format("x{0}", this.displayedOffer.OptionalShopItems[i].GetAmount());

                if (this.DailyBonusElementImages[i] != null)
                {
                    this.DailyBonusElementImages[i].sprite = displayedOffer.OptionalShopItems[i].CurrencyIcon;
                }
            }
    
        if(IsPopup)
        {
            OneTimeBonusForPopupIconRef.sprite = OneTimeBonusForPopupShopItem.CurrencyIcon;
            OneTimeBonusForPopupValueTextRef.text = OneTimeBonusForPopupShopItem.GetAmount().ToString();
        }
    }

    /*
     * Move on left with the width of the tile and resize to occupy the space
     */
    void Hide()
    {
        if (!IsPopup)
        {
            MoveOtherShopElements();
        
            this.Shop3DOfferUIHandler.SetOfferPermDisableStatus(true);
            transform.SetParent(ParentForInactiveState);
            NotificationCounter.RefreshNotificationOffsets();
        }
        gameObject.SetActive(false);
    }

    protected override IEnumerator UpdateOfferCost()
    {
        if (displayedOffer == null)
            yield break;

        string text = "";
        for (var i = 0; i < 600 / 100; i++)
        {
            text = ShopManager.Instance.GetLocalizedPriceString(ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer), this.activePurchaser);
            if (GiftNaviBar.inst.shopConfig.feedback_characters.Length >= 1)
                text = GiftNaviBar.inst.shopConfig.feedback_characters[0].price;

            if (text == "0" || text == "" || text == Localizer.text("BUY_BUTTON"))
            {
                BuyNowForText.text = string.Format(Localizer.text("BUY_BUTTON"));
                yield return CoroutineUtils.Realtime.WaitFor500Ms;
            }
            else
            {
                BuyNowForText.text = string.Format(Localizer.text("SUBSCRIPTION_PER_MONTH"), text);
                break;
            }
        }

    }

    void SetPurchasedSourceToShopItems()
    {
        this.displayedOffer.ShopItems.ForEach(x => x.PurchaseSource = "Subscription_vip_m");
        this.displayedOffer.OptionalShopItems.ForEach(x => x.PurchaseSource = "Subscription_vip_m");
    }

    IEnumerator SetSubscriptionInformation()
    {
        string generatedText = Localizer.text("SUBSCRIPTION_TERMS");
        generatedText = generatedText.Replace("_NAME_", Localizer.text("SUBSCRIPTION_TITLE"));
        
        string priceText = ShopManager.Instance.GetLocalizedPriceString(ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer), this.activePurchaser);
        generatedText = generatedText.Replace("_PRICE_", priceText);
        generatedText = generatedText.Replace("_STORE_", "GOOGLE PLAY");

        if (ModeSetting.inst.channel == Channel.AppstoreChina)
            subscriptionInformation.text = generatedText;
        else
            subscriptionInformation.text = "";

        yield return new WaitForEndOfFrame();

        RectTransform parentTransform = subscriptionInformation.transform.parent.GetComponent<RectTransform>();
        float informationHeight = subscriptionInformation.GetComponent<RectTransform>().sizeDelta.y;
        parentTransform.sizeDelta = new Vector2(parentTransform.sizeDelta.x, parentTransform.sizeDelta.y 
            - addedSubscriptionInformationHeight + informationHeight);
        addedSubscriptionInformationHeight = informationHeight;
    }

    void SetPurchaser()
    {
        activePurchaser.GenerateListOfProducts();
        activePurchaser.ChangeProductID(ShopManager.GetProductIdPrefix() + displayedOffer.TransactionIdSuffix);
        activePurchaser.TypeOfProduct = ProductType.Subscription;
    }

    /*
     * Shop can't display notification for subscription offers
     */
    public override bool IsNotificationActive()
    {
        return false;
    }

    private void MoveOtherShopElements()
    {
        float tileWidth = getTileWidth();

        for (int i = 0; i < ElementsToMove.Count; i++)
        {
            RectTransform element = ElementsToMove[i];
            element.localPosition -= new Vector3(tileWidth, 0);
        }

        ScrollContent.sizeDelta -= new Vector2(tileWidth, 0);
    }
    
    private float getTileWidth()
    {
        float spacingOffset = 20f;
        return GetComponent<RectTransform>().rect.width + spacingOffset;
    }

	private void OfferPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		PurchaseButton.interactable = true;
	}
    
    public void SpecialOfferPurchaseCompleted()
    {
		PurchaseButton.interactable = true;

        if (ShopManager.Instance.GetPotencialPurchaseOffer() == null)
            ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, activePurchaser.ProductID, displayedOffer);

        GameData.Instance.Player.subscriptionData.isOpened = false;
        ShopManager.Instance.UpdateSubscriptionInformation();

        ShopManager.Instance.ConsumeItems(displayedOffer.ShopItems, "IAP", false);
        GameData.Instance.setSelectedCharacterId(CharacterIds.CHARACTER_BLACK_MALE);
        
        if (IsPopup)
        {
            var isExpired = GetBuyNowAndGetRemainingTime() > 0;
            if (isExpired)
            {
                OneTimeBonusForPopupShopItem.PurchaseSource = "Subscription Popup";
                OneTimeBonusForPopupShopItem.AssignItemToUserAccount(true);
                StartCoroutine(UpdateBuyNowAndGet(isExpired));
            }

            SubscriptionPopupHandlerRef.SubscriptionPurchaseOccured();
        }


        DisableFade();

        SwitchButtons(true);
        BuyNowAndGetWrapperRef.SetActive(GameData.Instance.Player.subscriptionData.isOpened);
        Hide();

        GameData.Instance.setAndroidBackButtonAction(null);
    }

    private static void DisableFade()
    {
        if (FadeManager.Instance)
            FadeManager.Instance.Fade.SetActive(false);
    }

#region Public methodes

    public void ButtonBuyClicked()
    {
        this.PurchaseButton.interactable = false;
        ShopManager.Instance.IsPurchase = true;
        ShopManager.Instance.GeneratePotencialPurchaseOffer(this.displayedOffer.TransactionIdSuffix, this.activePurchaser.ProductID, this.displayedOffer);
        ShopManager.Instance.SavePotencialPurchaseOffer(displayedOffer.Name, displayedOffer.ShopItems);
    }

    public void SetClaimNextOpeningTime()
    {
        SubscriptionData newClaimReward = new SubscriptionData(Utils.getSystemTimestamp() + SubscriptionData.TimeBetweenClaimReward);
        GameData.Instance.SetSubscriptionData(newClaimReward);
        GameData.Instance.savePlayerData(true);
    }

    public void ClaimSubscriptionReward()
    {
        SetClaimNextOpeningTime();
        ShopManager.Instance.ConsumeItems(displayedOffer.OptionalShopItems, "Subscription_vip_m", true);
        
        ShopManager.Instance.UpdateSubscriptionInformation();
        CheckIsSubscribed();
        claim.ChangeCanvasGroup(0);
    }

    public void CheckIsSubscribed()
    {
        ShopManager.Instance.UpdateSubscriptionInformation();
        SubscriptionInfo subInfo = ShopManager.Instance.GetSubscriptionInfo();
        if (ModeSetting.inst.version == GameVersion.Dev)
        {
            isSubscribed = true;
        }
        else
            isSubscribed = subInfo != null && subInfo.isSubscribed() == Result.True;

        if (claim == null || purchase == null)
            InitButtons();

        if (debugSubscribe || isSubscribed)
        {
            if (!purchase.IsAlphaZero() || claim.IsAlphaZero())
                SwitchButtons(true);
        }
        else
        {
            if (purchase.IsAlphaZero() && !claim.IsAlphaZero())
                SwitchButtons(false);
        }
    }

    void SwitchButtons(bool isSubscribed)
    {
        purchase.ChangeCanvasGroup(isSubscribed ? 0 : 1, !isSubscribed, !isSubscribed);
        claim.ChangeCanvasGroup(isSubscribed ? 1 : 0, isSubscribed, isSubscribed);
    }

#endregion

    IEnumerator updateApperanceCoroutine()
    {
        while (true)
        {
            CheckIsSubscribed();
            if (isSubscribed || debugSubscribe){
                updateClaimButtonApperance();
            }
            yield return CoroutineUtils.General.WaitFor1000Ms;
        }
    }

    private void updateClaimButtonApperance()
    {
        SubscriptionData claimData = GameData.Instance.GetClaimSubscriptionData();

        if (claimData.GetRemainingTimeToClaim() > 0)
        {
            AvailableInText.gameObject.SetActive(true);
            claimText.gameObject.SetActive(false);
            LightweightMaskTimer.gameObject.SetActive(true);

            LightweightMaskTimer.SetTime(Mathf.Clamp(claimData.claimTimestamp - Utils.getSystemTimestamp(), 0, float.MaxValue));
            canBeClaimed = false; //used for player feedback purpose
            if (ClaimButtonTopImageRef.material != null)
                ClaimButtonTopImageRef.material = null;
        }
        else
        {
            AvailableInText.gameObject.SetActive(false);
            claimText.gameObject.SetActive(true);
            LightweightMaskTimer.gameObject.SetActive(false);
            canBeClaimed = true;
            LightweightMaskTimer.HideAllTimerElements();

            if (ClaimButtonTopImageRef.material == null || ClaimButtonTopImageRef.material.name.Contains("Default"))
                ClaimButtonTopImageRef.material = this.UiShineMaterial;
        }

        claimButton.GetComponent<DisableableButton>().SetState(canBeClaimed);
    }

    private void DisableAdsIfSubscriptionCancelledInTrialPeriod()
    {
        if (ShopManager.Instance.GetSubscriptionInfo() != null)
        {
            if (ShopManager.Instance.GetSubscriptionInfo().isExpired() == Result.False)
            {
                //Unsuscribed - but time is still remaining
                GameData.Instance.RemoveVerifiedPurchaseIds(ShopOffersManager.Instance.GenerateSubscriptionOffer(TransactionIDSuffix.subscription_vip_m).TransactionIdSuffix);
            }
        }
    }

    public void OpenTermsOfServiceUrl()
    {
        Application.OpenURL(this.TermsOfServiceUrl);
    }

    protected override void initializeSetRestoreOff()
    {
        //Do nothing - Restore offset should apply to 1 time offers only
    }

    protected override void SetDuration()
    {
        //do nothing on subscriptions
        Duration = -1;
    }

    protected override void DiscardOldOffer()
    {
        //do nothing on subscriptions
    }

    protected override void SetTimestampIfZero()
    {
        //Do nothing here
    }
}
