/*
 * Live-event offer tile built on ShopTileOffer. On enable it stays visible only while a special
 * event runs and the tutorial is done; otherwise it moves itself under the inactive parent and
 * hides. ChangeDisplayedOffer generates the offer and fills in the item handlers, the discount
 * text, the price, the purchaser's product and an optional 3D preview. Buying stores the offer as
 * the pending purchase, and completion consumes its items when the purchase arguments match it.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class SpecialEventOfferTileHandler : ShopTileOffer
{
    /// <summary>
    /// True while the tile sits under ParentForInactiveState, so each branch below acts only when
    /// the state changes.
    /// </summary>
    private bool objectsMovedToLeft;

    protected override void OnEnableAction()
    {
        activeOnlyIfSpecialEventInProgress();
    }

    private void activeOnlyIfSpecialEventInProgress()
    {
        if(GameData.Instance.IsSpecialEventInProgress() && GameData.Instance.isTutorialCompleted())
        {
            if (objectsMovedToLeft)
            {
                gameObject.SetActive(true);
                objectsMovedToLeft = false;
            }
        }
        else
        {
            if (!objectsMovedToLeft)
            {
                objectsMovedToLeft = true;
                transform.SetParent(ParentForInactiveState);
                gameObject.SetActive(false);
            }
        }
    }

    protected override void DiscardOldOffer()
    {
        //Not used here
    }

    protected override void initializeSetRestoreOff()
    {
        //Not used here
    }

    protected override void SetTimestampIfZero()
    {
        //Not used here
    }

    /// <summary>
    /// With -1, the base class hides the time-left label.
    /// </summary>
    protected override void SetDuration()
    {
        //This offer does not expire
        Duration = -1;
    }

    public override void ChangeDisplayedOffer()
    {
        ShowLoadingIndicator();
        displayedOffer = ShopOffersManager.Instance.GenerateLiveEventOffer(TransactionIDSuffix.live_event_2_d1);
        this.Shop3DOfferUIHandler.SetOfferPermDisableStatus(false);
        // When no offer is generated, the 3D handler is marked permanently disabled, the tile is
        // hidden and reparented, and nothing else is set up.
        if (displayedOffer == null)
        {
            this.Shop3DOfferUIHandler.SetOfferPermDisableStatus(true);
            this.gameObject.SetActive(false);
            this.transform.SetParent(ParentForInactiveState);
            return;
        }

        // Needs at least as many ItemHandlers as the offer has items; handlers past that count are
        // not updated here.
        for (int i = 0; i < displayedOffer.ShopItems.Count; i++)
        {
            ItemHandlers[i].SetShopItem(displayedOffer.ShopItems[i]);
        }

        String value = ShopOffersManager.Instance.GetOfferPercentageDiscount(displayedOffer);
        TotalValueText.text = string.Format(Localizer.text("OFFER_VALUE_OFF"), value);
        // A NaN percentage means prices are not known yet, so the text is refreshed when
        // ProductCatalogCompleted fires.
        if (value.Contains("NaN"))
        {
            ShopManager.Instance.ProductCatalogCompleted += SetOfferPercentageDiscountAfterShopInitialization;
        }
        // Unity does not start coroutines on inactive objects, so the price text is updated only
        // when the tile is active in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateOfferCost());
        }
        activePurchaser.GenerateListOfProducts();
        activePurchaser.ChangeProductID(ShopManager.GetProductIdPrefix() + ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer));

        bool isConsumable = ShopOffersManager.Instance.IsOfferNonConsumable(displayedOffer);
        activePurchaser.TypeOfProduct = isConsumable ? ProductType.NonConsumable : ProductType.Consumable;
        HeaderText.text = Localizer.text(displayedOffer.Name);

        // A 3D prefab name selects the welcome-offer layout with the rendered preview; without
        // one, the flat tile is shown.
        bool isWelcomeOffer = !string.IsNullOrEmpty(displayedOffer.Rendered3DPrefabName);
        WelcomeOfferUIObject.SetActive(isWelcomeOffer);
        TileWhenNo3DScene.SetActive(!isWelcomeOffer);
        if (isWelcomeOffer)
        {
            if (LoadingIndicator != null)
            {
                RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted += OnLoading3DObjectCompleted;
            }
            RenderedToTextureObjectHandler.ShowOfferObject(displayedOffer.Rendered3DPrefabName);
            Shop3DOfferUIHandler.SetDisplayedOffer(displayedOffer);
        }

        //set promo badges
        SetPromoBadges(ShopManager.GetProductIdPrefix() + ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer));

    }

    public void SpecialOfferPurchaseCompleted()
    {
        // Items are consumed only if stored purchase arguments exist and their product ID equals
        // the pending offer's ID. Otherwise a connection check runs with the account-issue popup
        // and the purchaser's BreakBuying as its callbacks.
        if (ShopManager.Instance.GetPurchaseArgs() != null && ShopManager.Instance.GetPurchaseArgs().purchasedProduct.definition.id == ShopManager.Instance.GetPotencialPurchaseOffer().Id)
        {
            ShopManager.Instance.ConsumeItems(ShopManager.Instance.GetPurchaseArgs().purchasedProduct, ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems, "IAP");
        }
        else
        {
            StartCoroutine(InternetConnectionManager.Instance.checkConnection(InformAboutAccountIssue, activePurchaser.BreakBuying));
        }
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    public void ButtonBuyClicked()
    {
        ShopManager.Instance.IsPurchase = true;
        // Records the displayed offer as the pending purchase, which SpecialOfferPurchaseCompleted
        // later compares against; displayedOffer must be non-null here.
        ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, activePurchaser.ProductID, displayedOffer);
        ShopManager.Instance.SavePotencialPurchaseOffer("LIVE_EVENT_OFFER", displayedOffer.ShopItems);
    }

    public override bool IsNotificationActive()
    {
        return false;
    }

    // Used only in case when configuration is loaded during game, mainly for new users cases.
    private void SetOfferPercentageDiscountAfterShopInitialization()
    {
        String value = ShopOffersManager.Instance.GetOfferPercentageDiscount(displayedOffer);
        if (!string.IsNullOrEmpty(value))
        {
            if (TotalValueText.text != null)
            {
                TotalValueText.text = string.Format(Localizer.text("OFFER_VALUE_OFF"), value);
            }
        }

        // Unsubscribes whatever the value, so it runs once for each subscription made in
        // ChangeDisplayedOffer.
        ShopManager.Instance.ProductCatalogCompleted -= SetOfferPercentageDiscountAfterShopInitialization;
    }
}
