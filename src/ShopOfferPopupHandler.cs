/*
 * Drives the special-offer popup. SetDisplayedOffer points the purchaser at the offer's scaled
 * product ID, picks a consumable or non-consumable type, starts loading the offer's 3D object,
 * records the popup as seen and sets the promo badges. After ShopManager is initialized, and on
 * each enable, a coroutine polls for the localized price to fill the buy text. Purchase start,
 * completion and failure toggle the global fade overlay. ButtonBuyClicked hands the pending offer
 * to ShopManager. PurchaseCompleted grants the offer's items when purchase arguments exist, and
 * otherwise checks the connection.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopOfferPopupHandler : MonoBehaviour
{
    public GameObject MainObject;
    public Text BuyNowForText;
    public ShopPurchaser ActivePurchaser;
    public RenderedToTextureObjectHandler RenderedToTextureObjectHandler;
    public Shop3DOfferUIHandler Shop3DOfferUIHandler;
    public GameObject LoadingIndicator;

    [Header("Shop Promo Badges References")]
    public GameObject BadgeBestSellerRef;
    public GameObject BadgeSaleRef;
    public Text BadgeSaleValueRef;

    public GameObject closeBtn;

    /// <summary>
    /// Set by SetDisplayedOffer. The price coroutine, the buy flow and PurchaseCompleted all
    /// dereference it, so it must be set before the object is enabled or initialize runs.
    /// </summary>
    private ShopOffer displayedOffer;

    /// <summary>
    /// True only when initialize was subscribed to InitializationCompleted, so initialize
    /// unsubscribes only in that case.
    /// </summary>
    private bool callbackAttached;

    /// <summary>
    /// Supplied to SetDisplayedOffer. It is invoked with false on close and with true from the
    /// trial-ad callback.
    /// </summary>
    private Action<bool> onEntry;

    protected virtual void Start()
    {
        // If the shop is not ready yet, initialization waits for the InitializationCompleted
        // event.
        if (ShopManager.Instance.IsInitialized())
        {
            initialize();
        }
        else
        {
            ShopManager.Instance.InitializationCompleted += initialize;
            callbackAttached = true;
        }

        // The fade stays visible while a purchase is in progress and is hidden on either
        // completion or failure.
        ActivePurchaser.OnPurchaseStarted.AddListener(() => activateFade());
        ActivePurchaser.OnPurchaseComplete.AddListener((Product product) => { deactivateFade(); });
        ActivePurchaser.OnPurchaseFailed.AddListener((Product product, PurchaseFailureReason reason) => { deactivateFade(); });
    }

    void activateFade()
    {
        if (FadeManager.Instance)
        {
            FadeManager.Instance.Fade.SetActive(true);
        }
    }

    void deactivateFade()
    {
        if (FadeManager.Instance)
        {
            FadeManager.Instance.Fade.SetActive(false);
        }
    }

    private void initialize()
    {
        if (callbackAttached)
        {
            ShopManager.Instance.InitializationCompleted -= initialize;
        }

        // StartCoroutine needs an active object; when the object is inactive, OnEnable starts the
        // price update later instead.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateSpecialOfferCost());
        }
    }

    private void ShowLoadingIndicator()
    {
        if (LoadingIndicator != null)
        {
            LoadingIndicator.SetActive(true);
        }
    }

    private void OnLoading3DObjectCompleted(GameObject loadedObject)
    {
        Shop3dOfferPrefabsInitializer prefabsInitializer = loadedObject.GetComponent<Shop3dOfferPrefabsInitializer>();

        if (prefabsInitializer != null)
        {
            prefabsInitializer.SetOffer(displayedOffer);
        }

        if (LoadingIndicator != null)
        {
            // The handler detaches itself after one load, so repeated SetDisplayedOffer calls do
            // not stack subscriptions. It is attached only when LoadingIndicator exists, which is
            // why the same check guards the removal.
            RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted -= OnLoading3DObjectCompleted;
            LoadingIndicator.SetActive(false);
        }
    }
    public void SetDisplayedOffer(ShopOffer shopOffer, System.Action<bool> entry = null)
    {
        ShowLoadingIndicator();

        this.displayedOffer = shopOffer;
        onEntry = entry;

        ActivePurchaser.GenerateListOfProducts();
        // The product ID is the prefix plus the scaled suffix, and the same value is used for the
        // badges below.
        ActivePurchaser.ChangeProductID(ShopManager.GetProductIdPrefix() + ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer));

        bool isNonConsumable = ShopOffersManager.Instance.IsOfferNonConsumable(displayedOffer);
        ActivePurchaser.TypeOfProduct = isNonConsumable ? ProductType.NonConsumable : ProductType.Consumable;

        if (LoadingIndicator != null)
        {
            RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted += OnLoading3DObjectCompleted;
        }

        RenderedToTextureObjectHandler.ShowOfferObject(displayedOffer.Rendered3DPrefabName);

        Shop3DOfferUIHandler.SetDisplayedOffer(displayedOffer);
        // Records the popup as seen under the stored suffix, not the scaled one, and saves player
        // data at once.
        GameData.Instance.AddSeenOfferPopup(displayedOffer.TransactionIdSuffix);
        GameData.Instance.savePlayerData(true);

        SetPromoBadges(ShopManager.GetProductIdPrefix() + ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer));
    }

    protected void SetPromoBadges(string productId)
    {
        // Both badges are hidden first, so when the flag is off (its default is false) the popup
        // shows neither.
        bool PromoBadgesFeatureEnabled = (bool)SWRVE.GetResourceAttribute<bool>("Features", "ShopPromoBadges", false);
        BadgeBestSellerRef.SetActive(false);
        BadgeSaleRef.SetActive(false);

        if (!PromoBadgesFeatureEnabled)
        {
            return;
        }

        const string BEST_SELLER_ID = "com.zalvito.modernpioneer.spe_off_m_d1";

        Dictionary<string, int> OffersWithCustomSale = new Dictionary<string, int>
        {
            // TYPE S
            {"com.zalvito.modernpioneer.welcome_offers_d1", 0},

            {"com.zalvito.modernpioneer.welcome_offer_big_d1", 60},
            {"com.zalvito.modernpioneer.welcome_offer_rick_d1", 80},
            {"com.zalvito.modernpioneer.spe_off_s_d1", 0},

            // TYPE M
            {"com.zalvito.modernpioneer.spe_off_m_d1", 40},


            // TYPE L
            {"com.zalvito.modernpioneer.spe_off_l_d1", 50},


            // TYPE XL
            {"com.zalvito.modernpioneer.spe_off_xl_d1", 50},

            // TYPE XXL
            {"com.zalvito.modernpioneer.spe_off_xxl_d1", 33},

            // TYPE XXXL
            {"com.zalvito.modernpioneer.spe_off_xxxl_d1", 40},

            //special offers
            {"com.zalvito.modernpioneer.welcome_offer_big_special", 60},
            {"com.zalvito.modernpioneer.welcome_offer_rick_special", 80}
        };

        //Show "SALE" for offers who have a Custom Sale
        if (OffersWithCustomSale.ContainsKey(productId))
        {
            //Show SALE value from Offers dictionary
            if (OffersWithCustomSale[productId] > 0)
            {
                // Only IDs listed in the table with a positive percentage show the sale badge; for
                // example, a value of 60 renders "60% SALE". Entries with 0 and unlisted IDs leave
                // the badge hidden.
                BadgeSaleRef.SetActive(true);
                BadgeSaleValueRef.text = string.Format("{0}% SALE", OffersWithCustomSale[productId]);
            }
            else
                BadgeSaleRef.SetActive(false);
        }

        // Always default to off.
        BadgeBestSellerRef.SetActive(false);


        //Show "BEST SELLER" for the M offer
        if (productId.Equals(BEST_SELLER_ID))
        {
            // The best-seller badge appears only for the single ID in BEST_SELLER_ID.
            BadgeBestSellerRef.SetActive(true);
        }
    }

    public void SetHeaderText(string headerText)
    {
        Shop3DOfferUIHandler.HeaderText.text = headerText;
    }

    protected virtual void OnEnable()
    {
        // Pop-in animation: the popup starts at 2.5 times its configured scale and springs back to
        // it over 0.25 seconds.
        Vector3 targetScale = transform.localScale;
        transform.localScale = Vector3.one * 2.5f;
        transform.DOScale(targetScale, .25f).SetEase(DOTweenModuleUtils.SpringFunction);
        StartCoroutine(UpdateSpecialOfferCost());

        AndroidBackButtonManager.Instance.SetAndroidBackButton(ClosePopup);

        // The close button stays hidden for three seconds. A 3-second scale tween of BuyNowForText
        // to 1 serves as the timer that shows it again.
        closeBtn.SetActive(false);
        BuyNowForText.transform.DOScale(1, 3).OnComplete(delegate {
            closeBtn.SetActive(true);
        });
    }

    private IEnumerator UpdateSpecialOfferCost()
    {
        string productId = displayedOffer.TransactionIdSuffix;
        string price = "";

        // Makes up to six tries, waiting 500 ms of real time after each failed one. While the
        // price is "0", empty or equal to the plain buy label, the button shows that label; the
        // first real price is formatted into BUY_NOW_FOR and ends the loop.
        for (int i = 0; i < 6; i++)
        {
            price = ShopManager.Instance.GetLocalizedPriceString(ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer), ActivePurchaser);

            if (price == "0" || price == "" || price == Localizer.text("BUY_BUTTON"))
            {
                BuyNowForText.text = string.Format(Localizer.text("BUY_BUTTON"));
                yield return CoroutineUtils.Realtime.WaitFor500Ms;
            }
            else
            {
                BuyNowForText.text = string.Format(Localizer.text("BUY_NOW_FOR"), price);
                break;
            }
        }
    }

    public void ButtonBuyClicked()
    {
        // A clone is registered first. Then the name defaults to "CUSTOM_OFFER" when it is empty,
        // the items are saved under that name, and GeneratePotencialPurchaseOffer is called again
        // with displayedOffer itself.
        ShopOffer potentialOffer = makeOfferFromPopup(displayedOffer);
        ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, ActivePurchaser.ProductID, potentialOffer);
        if (string.IsNullOrEmpty(displayedOffer.Name))
        {
            displayedOffer.Name = "CUSTOM_OFFER";
        }

        ShopManager.Instance.SavePotencialPurchaseOffer(displayedOffer.Name, displayedOffer.ShopItems);

        ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, ActivePurchaser.ProductID, displayedOffer);
    }

    private ShopOffer makeOfferFromPopup(ShopOffer shopOffer)
    {
        ShopOffer newOffer = shopOffer.Clone();
        shopOffer.isFromPopup = true;

        return newOffer;
    }

    public void ClosePopup()
    {
        // Clears the back-button handler and the fade before hiding the popup, then reports false
        // to the entry callback.
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        FadeManager.Instance.Fade.SetActive(false);
        MainObject.SetActive(false);
        onEntry?.Invoke(false);
    }

    /// <summary>
    /// Called by the buy function.
    /// </summary>
    public void PurchaseCompleted()
    {
        string productId = displayedOffer.TransactionIdSuffix;

        // With purchase arguments present, the pending offer's items are granted and the purchase
        // time is stored. The achievement ID (when set) and the suffix are recorded as seen, and
        // the offer is removed from the displayed ones.
        if (ShopManager.Instance.GetPurchaseArgs() != null)
        {
            ShopManager.Instance.ConsumeItems(
          ShopManager.Instance.GetPurchaseArgs().purchasedProduct,
          ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems,
          "");
            GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp();

            if (!String.IsNullOrEmpty(displayedOffer.AchievementOfferId))
            {
                GameData.Instance.AddSeenSpecialOfferId(displayedOffer.AchievementOfferId);
            }

            GameData.Instance.AddSeenSpecialOfferId(productId);

            ShopOffersManager.Instance.RemovePurchasedDisplayedOffer();

            MainObject.SetActive(false);
        }
        else
        {
            // Without purchase arguments, a connection check runs with InformAboutAccountIssue and
            // ActivePurchaser.BreakBuying as its two callbacks.
            StartCoroutine(InternetConnectionManager.Instance.checkConnection(
                InformAboutAccountIssue,
                ActivePurchaser.BreakBuying));
        }

        GameData.Instance.setAndroidBackButtonAction(null);
    }
    private void InformAboutAccountIssue()
    {
        ShopManager.Instance.ShowPopupShopIsNotInitialized();
        MainObject.SetActive(false);
    }

    public void OnTry()
    {
        // Plays a trial ad, passing a callback that reports true to the entry callback.
        AdsManager.inst.PlayAds(AdsPos.Trial, () => { onEntry?.Invoke(true); }, null, null);
    }

    private void TrialEntry()
    {
        onEntry?.Invoke(true);
    }
}
