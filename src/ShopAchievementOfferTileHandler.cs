/*
 * Shows a time-limited achievement offer tile and handles its countdown, price label, 3D preview
 * and purchase. Show and Hide move the tile between an active and an inactive parent.
 * UpdateDisplayedOffer builds the offer, points the purchaser at its product id and type, and
 * starts loading the preview. Update counts down from GameData.AchievementOfferTimestamp, using a
 * duration that Start reads from SWRVE. When time runs out, it marks the offer seen, clears it,
 * hides the tile and saves. ButtonBuyClicked records the pending purchase with ShopManager, and
 * AchievementOfferPurchaseCompleted grants items when the store result matches that pending offer.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ShopAchievementOfferTileHandler : MonoBehaviour
{
    /// <summary>
    /// Default lifetime of the offer (86400 seconds is 24 hours). Start replaces it with the SWRVE
    /// value and keeps this number as the fallback.
    /// </summary>
    public long AchievementOfferDuration = 86400L;
    public Text HeaderText;
    public Text TimeLeftText;
    public NotificationCounter NotificationCounter;
    public RenderedToTextureObjectHandler RenderedToTextureObjectHandler;
    public Shop3DOfferUIHandler Shop3DOfferUIHandler;
    public Text BuyNowForText;

    public Transform ParentForActiveState;
    public Transform ParentForInactiveState;

    public GameObject LoadingIndicator;

    /// <summary>
    /// Its purchase events drive the fade overlay, and UpdateDisplayedOffer changes its product id
    /// and product type for each offer.
    /// </summary>
    [SerializeField]
    private ShopPurchaser activePurchaser;
    private ShopOffer displayedOffer;

    /// <summary>
    /// Starts false, so the first Show leaves the tile where it is; only a Hide moves it to the
    /// inactive parent and sets this flag.
    /// </summary>
    private bool isHidden;

    public void Show(string offerName)
    {
        // The guard means the tile is reparented and notification offsets are refreshed only when
        // the visibility state actually changes.
        if (isHidden)
        {
            // Passing false keeps the tile's local layout values, so it fits the new parent
            // instead of keeping its world position.
            transform.SetParent(ParentForActiveState, false);
            NotificationCounter.RefreshNotificationOffsets();
            isHidden = false;
        }

        UpdateDisplayedOffer(offerName);
        StartCoroutine(updateOfferCost());
    }

    public void Hide()
    {
        if (!isHidden)
        {
            transform.SetParent(ParentForInactiveState, false);
            NotificationCounter.RefreshNotificationOffsets();
            isHidden = true;
        }
    }

    /// <summary>
    /// Seconds left, measured in the same units as the stored start timestamp. Example: duration
    /// 86400 and an offer started 3600 earlier gives 82800. The result becomes zero or negative
    /// once the offer has expired.
    /// </summary>
    long getOfferSecondsRemaining()
    {
        long currentDate = Utils.getSystemTimestamp();
        long timeSinceOfferStarted = currentDate - GameData.Instance.AchievementOfferTimestamp;
        return AchievementOfferDuration - timeSinceOfferStarted;
    }

    protected virtual void Start()
    {
        // The fade overlay stays up from purchase start until the purchase either completes or
        // fails.
        activePurchaser.OnPurchaseStarted.AddListener(activateFade);
        activePurchaser.OnPurchaseComplete.AddListener(product => deactivateFade());
        activePurchaser.OnPurchaseFailed.AddListener((product, reason) => deactivateFade());

        AchievementOfferDuration = SWRVE.GetResourceAttribute("AchievementOffers", "AchievementOfferDurationSeconds", AchievementOfferDuration);
    }

    private void ShowLoadingIndicator()
    {
        if (LoadingIndicator != null)
        {
            LoadingIndicator.SetActive(true);
        }
    }

    /// <summary>
    /// Called by RenderedToTextureObjectHandler when the preview finishes loading, and hands the
    /// current offer to the prefab's initializer if it has one. It unsubscribes only when a loading
    /// indicator exists, matching UpdateDisplayedOffer, which subscribes only in that case.
    /// </summary>
    private void OnLoading3DObjectCompleted(GameObject loadedObject)
    {
        var shop3DOfferPrefabsInitializer = loadedObject.GetComponent<Shop3dOfferPrefabsInitializer>();
        if (shop3DOfferPrefabsInitializer != null)
        {
            shop3DOfferPrefabsInitializer.SetOffer(displayedOffer);
        }

        if (LoadingIndicator != null)
        {
            RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted -= OnLoading3DObjectCompleted;
            LoadingIndicator.SetActive(false);
        }
    }

    void activateFade()
    {
        FadeManager.Instance.Fade.SetActive(true);
    }

    void deactivateFade()
    {
        FadeManager.Instance.Fade.SetActive(false);
    }

    public void Update()
    {
        // The countdown and expiry check run only while the tile is shown.
        if (!isHidden)
        {
            long remaining = getOfferSecondsRemaining();

            if (remaining>0)
            {
                TimeLeftText.text = string.Format(Localizer.text("ENDS_IN"), Utils.timeInSecondsToHMS(remaining, false));
            }
            else
            {
                // On expiry, the timestamp is reset and the offer id is stored as seen, so
                // ShopAchievementTileEnabler will not show it again. The current offer is then
                // cleared and the data saved.
                GameData.Instance.AchievementOfferTimestamp = 0;

                GameData.Instance.AddSeenSpecialOfferId(GameData.Instance.CurrentlyDisplayedAchievementOffer);
                GameData.Instance.CurrentlyDisplayedAchievementOffer = "";
                gameObject.SetActive(false);
                Hide();
                GameData.Instance.savePlayerData(true);
            }
        }
    }

    /// <summary>
    /// Polls the price up to 6 times, waiting 500 ms of real time between tries (about 3 seconds in
    /// all). While the price is "0", empty or equal to the BUY_BUTTON text, it shows the generic
    /// buy label. The first real price switches to the BUY_NOW_FOR text and stops the polling.
    /// </summary>
    private IEnumerator updateOfferCost()
    {
        if (displayedOffer == null)
        {
            yield break;
        }
        for (int j = 0; j < 6; j++)
        {
            string price = ShopManager.Instance.GetLocalizedPriceString(ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer), activePurchaser);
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

    public void UpdateDisplayedOffer(string offerName)
    {
        // The indicator is shown first and hidden either below (when there is no 3D prefab) or in
        // OnLoading3DObjectCompleted.
        ShowLoadingIndicator();

        ShopOffer offer = ShopOffersManager.Instance.GenerateAchievementOffer(offerName);
        displayedOffer = offer;

        StartCoroutine(updateOfferCost());

        activePurchaser.GenerateListOfProducts();
        // The product id is the shop prefix plus the offer's TransactionIdSuffix, and
        // ButtonBuyClicked later reads this id from the purchaser.
        activePurchaser.ChangeProductID(ShopManager.GetProductIdPrefix() + displayedOffer.TransactionIdSuffix);

        bool isOfferNonConsumable = ShopOffersManager.Instance.IsOfferNonConsumable(displayedOffer);
        activePurchaser.TypeOfProduct = isOfferNonConsumable ? ProductType.NonConsumable : ProductType.Consumable;

        // Offers without a 3D prefab skip the async load, so the indicator is hidden straight
        // away.
        if (!string.IsNullOrEmpty(displayedOffer.Rendered3DPrefabName))
        {
            if (LoadingIndicator != null)
            {
                RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted += OnLoading3DObjectCompleted;
            }

            RenderedToTextureObjectHandler.ShowOfferObject(displayedOffer.Rendered3DPrefabName);
        }
        else if (LoadingIndicator != null)
        {
            LoadingIndicator.SetActive(false);
        }

        Shop3DOfferUIHandler.SetDisplayedOffer(displayedOffer);

        HeaderText.text = displayedOffer.Name;
    }

    public void AchievementOfferPurchaseCompleted()
    {
        // Items are granted only when the store's purchased product id equals the id of the
        // potential purchase offer recorded by ButtonBuyClicked.
        if (ShopManager.Instance.GetPurchaseArgs() != null && ShopManager.Instance.GetPurchaseArgs().purchasedProduct.definition.id == ShopManager.Instance.GetPotencialPurchaseOffer().Id)
        {
            ShopManager.Instance.ConsumeItems(ShopManager.Instance.GetPurchaseArgs().purchasedProduct, ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems, "");
            GameData.Instance.AddSeenSpecialOfferId(GameData.Instance.CurrentlyDisplayedAchievementOffer);
            GameData.Instance.CurrentlyDisplayedAchievementOffer = "";
            gameObject.SetActive(false);
            Hide();
            GameData.Instance.savePlayerData(true);
        }
        else
        {
            // Otherwise it runs a connection check and passes InformAboutAccountIssue and the
            // purchaser's BreakBuying as its two callbacks.
            StartCoroutine(InternetConnectionManager.Instance.checkConnection(InformAboutAccountIssue, activePurchaser.BreakBuying));
        }

        // The Android back-button action is cleared in both branches.
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    void InformAboutAccountIssue()
    {
        ShopManager.Instance.ShowPopupShopIsNotInitialized();
    }

    /// <summary>
    /// Sets the purchase flag before registering the displayed offer and the purchaser's current
    /// product id as the pending purchase.
    /// </summary>
    public void ButtonBuyClicked()
    {
        ShopManager.Instance.IsPurchase = true;
        ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, activePurchaser.ProductID, displayedOffer);
    }
}
