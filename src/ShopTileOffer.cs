/*
 * Base class for shop offer tiles. Start runs the subclass hooks in a fixed order, links the
 * screen fade to the purchaser's start, complete and fail events, and keeps DiscardOldOffer
 * subscribed to the offers manager's discard event until the tile is destroyed. Restore-related
 * setup waits until the shop manager reports that it is initialized, either at once or through a
 * one-shot handler. Subclasses set displayedOffer, which the price coroutine, the 3D loading
 * callback and the promo badges read. offerToDouble is captured when chest opening is hooked and
 * is shown once all chests are opened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public abstract class ShopTileOffer : MonoBehaviour
{
    [SerializeField]
    protected Text HeaderText;

    [SerializeField]
    protected ShopSpecialOfferItemHandler[] ItemHandlers;

    [SerializeField]
    protected Text TimeLeftText;

    [SerializeField]
    protected Text TotalValueText;

    [SerializeField]
    protected Text BuyNowForText;

    [SerializeField]
    protected ShopPurchaser activePurchaser;

    [SerializeField]
    protected ChestOpeningPanelHandler ChestOpeningPanel;

    [SerializeField]
    protected ShopDoubleOfferPopup doublePopup;

    [SerializeField]
    protected GameObject WelcomeOfferUIObject;

    [SerializeField]
    protected RenderedToTextureObjectHandler RenderedToTextureObjectHandler;

    [SerializeField]
    protected Shop3DOfferUIHandler Shop3DOfferUIHandler;

    [SerializeField]
    protected GameObject LoadingIndicator;

    /// <summary>
    /// Set by subclasses in ChangeDisplayedOffer; a null value makes UpdateOfferCost stop at once.
    /// </summary>
    protected ShopOffer displayedOffer;
    protected bool isInitialized = false;
    protected ShopOffer offerToDouble;

    /// <summary>
    /// Holds long.MaxValue until SetDuration runs; a value of -1 hides the time-left label.
    /// </summary>
    public long Duration { get; protected set; } = long.MaxValue;
    [SerializeField]
    protected Transform ParentForInactiveState;
    [SerializeField]
    protected GameObject TileWhenNo3DScene;

    #region Shop Promo Badges
    [Header("Shop Promo Badges References")]
    public GameObject BadgeBestSellerRef;
    public GameObject BadgeSaleRef;
    public Text BadgeSaleValueRef;
    #endregion

    #region Abstract_Methods
    protected abstract void OnEnableAction();

    protected abstract void DiscardOldOffer();

    protected abstract void initializeSetRestoreOff();

    protected abstract void SetTimestampIfZero();

    protected abstract void SetDuration();

    public abstract void ChangeDisplayedOffer();

    public abstract bool IsNotificationActive();
    #endregion

    #region Unity_Methods

    /// <summary>
    /// SetTimestampIfZero and SetDuration must run before ShouldShowTimeLeftLabel, which reads
    /// Duration, and ChangeDisplayedOffer comes last so the offer is built on the finished setup.
    /// </summary>
    protected virtual void Start()
    {
        if (ShopManager.Instance.IsInitialized())
        {
            initialize();
        }
        else
        {
            // The shop is not ready yet, so initialize runs later and removes itself from the
            // event, which makes it fire only once.
            ShopManager.Instance.InitializationCompleted += initialize;
        }

        activePurchaser.OnPurchaseStarted.AddListener(activateFade);
        // Both completion and failure remove the fade, so the screen is not left covered after the
        // store flow ends either way.
        activePurchaser.OnPurchaseComplete.AddListener((product) => { deactivateFade(); });
        activePurchaser.OnPurchaseFailed.AddListener((product, reason) => { deactivateFade(); });
        SetTimestampIfZero();
        SetDuration();
        ShouldShowTimeLeftLabel();
        ChangeDisplayedOffer();
        // Subscribed once per Start; removed again in OnDestroy.
        ShopOffersManager.OnDiscardEvent += DiscardOldOffer;
    }

    protected virtual void OnEnable()
    {
        OnEnableAction();
    }

    protected virtual void OnDestroy()
    {
        ShopOffersManager.OnDiscardEvent -= DiscardOldOffer;
    }

    #endregion

    private void initialize()
    {
        isInitialized = true;
        initializeSetRestoreOff();
        ShopManager.Instance.InitializationCompleted -= initialize;
    }
    private void activateFade()
    {
        FadeManager.Instance.Fade.SetActive(true);
    }

    private void deactivateFade()
    {
        FadeManager.Instance.Fade.SetActive(false);
    }

    protected void ShowLoadingIndicator()
    {
        if (LoadingIndicator != null)
        {
            LoadingIndicator.SetActive(true);
        }
    }

    protected void InformAboutAccountIssue()
    {
        ShopManager.Instance.ShowPopupShopIsNotInitialized();
    }

    /// <summary>
    /// Handles the renderer's async load event and passes the displayed offer to the loaded
    /// prefab's initializer if it has one. It unsubscribes only when a LoadingIndicator exists,
    /// which matches subclasses that subscribe only in that case.
    /// </summary>
    protected void OnLoading3DObjectCompleted(GameObject loadedObject)
    {
        Shop3dOfferPrefabsInitializer i = loadedObject.GetComponent<Shop3dOfferPrefabsInitializer>();
        if (i != null)
        {
            i.SetOffer(displayedOffer);
        }

        if (LoadingIndicator != null)
        {
            RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted -= OnLoading3DObjectCompleted;
            LoadingIndicator.SetActive(false);
        }
    }

    /// <summary>
    /// Runs after all chests are opened and removes itself from the panel's callback, so each
    /// AddEventShowDoubleOffer call leads to at most one popup.
    /// </summary>
    protected void ShowDoubleOfferPopup()
    {
        if (offerToDouble != null)
        {
            doublePopup.ShowDoubleOfferPopup(offerToDouble);
        }
        
        if (ChestOpeningPanel.ActionAfterAllChestsOpened != null)
        {
            ChestOpeningPanel.ActionAfterAllChestsOpened -= ShowDoubleOfferPopup;
        }
    }

    protected void ShouldShowTimeLeftLabel()
    {
        if (Duration != -1)
        {
            TimeLeftText.gameObject.SetActive(true);
        }
        else
        {
            TimeLeftText.gameObject.SetActive(false);
        }
    }

    protected void AddEventShowDoubleOffer()
    {
        // Stores a Clone of the pending purchase offer at hook time, for the popup to show later.
        offerToDouble = ShopManager.Instance.GetPotencialPurchaseOffer().Offer.Clone();
        ChestOpeningPanel.ActionAfterAllChestsOpened += ShowDoubleOfferPopup;
    }
    
    /// <summary>
    /// Polls every 500 ms of real time until the store returns a usable localized price. A result
    /// of "0", an empty string or the plain buy label counts as not yet available, and the buy
    /// label is shown in the meantime. The loop does not end until a real price arrives.
    /// </summary>
    protected virtual IEnumerator UpdateOfferCost()
    {
        if (displayedOffer == null)
        {
            yield break;
        }
        var localizedPriceInfo = "";
        while (true)
        {
            localizedPriceInfo = ShopManager.Instance.GetLocalizedPriceString(ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer), activePurchaser);
            if (localizedPriceInfo == "0" || localizedPriceInfo == "" || localizedPriceInfo == Localizer.text("BUY_BUTTON"))
            {
                BuyNowForText.text = string.Format(Localizer.text("BUY_BUTTON"));
                yield return CoroutineUtils.Realtime.WaitFor500Ms;
            }
            else
            {
                BuyNowForText.text = string.Format(Localizer.text("BUY_NOW_FOR"), localizedPriceInfo);
                break;
            }
        }
    }

    /// <summary>
    /// Both badges start hidden, and nothing else changes unless the remote ShopPromoBadges feature
    /// flag is true.
    /// </summary>
    protected void SetPromoBadges(string productId)
    {
        BadgeBestSellerRef.SetActive(false);
        BadgeSaleRef.SetActive(false);
        //set only if enable in swrve
        if (SWRVE.GetResourceAttribute<bool>("Features", "ShopPromoBadges", false))
        {
            // Maps product IDs to sale percentages and is rebuilt on every call.
            Dictionary<string, int> saleBadgeValuePairs = new Dictionary<string, int>();
            saleBadgeValuePairs.Add("com.zalvito.modernpioneer.welcome_offers_d1", 0);
            saleBadgeValuePairs.Add("com.zalvito.modernpioneer.welcome_offer_big_d1", 60);
            saleBadgeValuePairs.Add("com.zalvito.modernpioneer.welcome_offer_rick_d1", 80);
            saleBadgeValuePairs.Add("com.zalvito.modernpioneer.spe_off_s_d1", 0);
            saleBadgeValuePairs.Add("com.zalvito.modernpioneer.spe_off_m_d1", 40);
            saleBadgeValuePairs.Add("com.zalvito.modernpioneer.spe_off_l_d1", 50);
            saleBadgeValuePairs.Add("com.zalvito.modernpioneer.spe_off_xl_d1", 50);
            saleBadgeValuePairs.Add("com.zalvito.modernpioneer.spe_off_xxl_d1", 33);
            saleBadgeValuePairs.Add("com.zalvito.modernpioneer.spe_off_xxxl_d1", 40);
            saleBadgeValuePairs.Add("com.zalvito.modernpioneer.welcome_offer_big_special", 60);
            saleBadgeValuePairs.Add("com.zalvito.modernpioneer.welcome_offer_rick_special", 80);

            // A listed ID above zero shows, for example, "60% SALE". A zero or unlisted ID leaves
            // the sale badge hidden.
            if (saleBadgeValuePairs.ContainsKey(productId))
            {
                if (saleBadgeValuePairs[productId] > 0)
                {
                    BadgeSaleRef.SetActive(true);
                    BadgeSaleValueRef.text = string.Format("{0}% SALE", saleBadgeValuePairs[productId]);
                }
                else
                {
                    BadgeSaleRef.SetActive(false);
                }
            }

            //by default deactivate, activate only on demand depending on decision
            BadgeBestSellerRef.SetActive(false);

            //best seller
            //those offers should display best seller
            if (productId.Equals("com.zalvito.modernpioneer.spe_off_m_d1"))
            {
                BadgeBestSellerRef.SetActive(true);
            }
        }
    }
}
