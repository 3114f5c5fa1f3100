/*
 * PotentialPurchaseOffer pairs an offer with an id. ShopSpecialOfferTileHandler extends
 * ShopTileOffer and shows either the rookie offer, backed by the first firstrechargebag entry, or
 * the welcome offer, backed by the first shop_giftpacks entry. ChangeDisplayedOffer fills the item
 * rows, discount, price, product ID and optional 3D scene. When no offer exists, it hides the tile
 * and shifts the other shop elements left. Update counts Duration down from
 * GameData.SpecialOfferTimestamp and moves to the next offer when time runs out. A completed
 * purchase grants the items, marks the offer as seen and rebuilds the tile.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class PotentialPurchaseOffer
{
    public ShopOffer Offer;
    public string Id;
}

public class ShopSpecialOfferTileHandler : ShopTileOffer
{
    public bool isRookie;
    public NotificationCounter NotificationCounter;
    public RectTransform ScrollContent;
    public List<RectTransform> ElementsToMove;

    /// <summary>
    /// Set in ChangeDisplayedOffer, and its price text is used for the buy button and the rookie
    /// purchase amount.
    /// </summary>
    private ZalviToServer.ShopGift gift;

    protected override void SetDuration()
    {
        // Defaults to -1, which Update treats as an offer with no time limit.
        Duration = SWRVE.GetResourceAttribute("SpecialOffer", "SpecialOfferDurationSeconds", -1);
    }

    protected override void DiscardOldOffer()
    {
        SetTimestampIfZero();
        ShopOffer rookieOffer = isRookie ? ShopOffersManager.Instance.GetRookieShopOffer() : ShopOffersManager.Instance.GetWelcomeShopOffer();
        if(rookieOffer != null)
        {
            // Elapsed seconds since the current offer window began.
            long time = Utils.getSystemTimestamp() - GameData.Instance.SpecialOfferTimestamp;
            if (Duration - time <= 0)
            {
                // Moves the window start back to the beginning of the current period. With
                // Duration 3600 and 8000 s elapsed, 8000 % 3600 = 800, so the timestamp becomes
                // now minus 800 and 2800 s remain.
                long timestampDiff = (Utils.getSystemTimestamp() - GameData.Instance.SpecialOfferTimestamp) % Duration;
                GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp() - timestampDiff;
                GameData.Instance.AddSeenSpecialOfferId(rookieOffer.TransactionIdSuffix);
                ShopOffersManager.Instance.RemovePurchasedDisplayedOffer();
            }
        }
    }

    protected override void SetTimestampIfZero()
    {
        if (GameData.Instance.SpecialOfferTimestamp == 0)
            GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp();
    }

    public override void ChangeDisplayedOffer()
    {
        ShowLoadingIndicator();
        if (isRookie)
        {
            // When the config list is empty, gift and displayedOffer keep their earlier values.
            if (GiftNaviBar.inst.shopConfig.firstrechargebag.Length>0)
            {
                gift = GiftNaviBar.inst.shopConfig.firstrechargebag[0];
                displayedOffer = ShopOffersManager.Instance.rookieOffer;
                // A rookie offer that was already bought and verified is dropped, so the tile
                // hides below.
                if (GameData.Instance.GetVerifiedPurchasesIds().Contains(displayedOffer.TransactionIdSuffix))
                {
                    displayedOffer = null;
                }
            }
        }
        else
        {
            if (GiftNaviBar.inst.shopConfig.shop_giftpacks.Length > 0)
            {
                gift = GiftNaviBar.inst.shopConfig.shop_giftpacks[0];
                displayedOffer = ShopOffersManager.Instance.GetWelcomeShopOffer();
            }
        }
        Shop3DOfferUIHandler.SetOfferPermDisableStatus(false);
        if (displayedOffer == null)
        {
            // Removes this tile's width from the scroll row before the tile is hidden and moved to
            // ParentForInactiveState.
            MoveOtherShopElements();

            Shop3DOfferUIHandler.SetOfferPermDisableStatus(true);
            gameObject.SetActive(false);
            transform.SetParent(ParentForInactiveState);
            NotificationCounter.RefreshNotificationOffsets();
        }
        else
        {
            // ItemHandlers must hold at least as many entries as the offer has items.
            for (int i = 0; i < displayedOffer.ShopItems.Count; i++)
            {
                ItemHandlers[i].SetShopItem(displayedOffer.ShopItems[i]);
            }

            var percentageDiscount = ShopOffersManager.Instance.GetOfferPercentageDiscount(displayedOffer);
            TotalValueText.text = string.Format(Localizer.text("OFFER_VALUE_OFF"), percentageDiscount);
            if (percentageDiscount.Contains("NaN"))// Shop not ready - attempt to update after shop init
            {
                // SetOfferPercentageDiscountAfterShopInitialization removes itself from the event
                // after it runs once.
                ShopManager.Instance.ProductCatalogCompleted += SetOfferPercentageDiscountAfterShopInitialization;
            }
            if (gameObject.activeInHierarchy)
            {
                // A price from the server config is shown directly. Only an empty price falls back
                // to the UpdateOfferCost coroutine, which needs an active object.
                if (string.IsNullOrEmpty(gift.price))
                {
                    StartCoroutine(UpdateOfferCost());
                }
                else
                {
                    BuyNowForText.text = string.Format(Localizer.text("BUY_NOW_FOR"), gift.price);
                }
            }

            activePurchaser.GenerateListOfProducts();
            // The product ID is the shop prefix plus the scaled suffix, and the same string drives
            // the promo badges below.
            activePurchaser.ChangeProductID(ShopManager.GetProductIdPrefix() + ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer));
            bool isNonConsumable = ShopOffersManager.Instance.IsOfferNonConsumable(displayedOffer);
            activePurchaser.TypeOfProduct = isNonConsumable ? UnityEngine.Purchasing.ProductType.NonConsumable : UnityEngine.Purchasing.ProductType.Consumable;
            HeaderText.text = Localizer.text(displayedOffer.Name);
            // A non-empty prefab name selects the 3D scene, and the flat tile shows otherwise.
            bool has3dScene = !string.IsNullOrEmpty(displayedOffer.Rendered3DPrefabName);
            WelcomeOfferUIObject.SetActive(has3dScene);
            TileWhenNo3DScene.SetActive(!has3dScene);
            if(has3dScene)
            {
                if (LoadingIndicator != null)
                {
                    // The completion callback is subscribed only when there is a loading indicator
                    // to clear.
                    RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted += OnLoading3DObjectCompleted;
                }
                RenderedToTextureObjectHandler.ShowOfferObject(displayedOffer.Rendered3DPrefabName);
                Shop3DOfferUIHandler.SetDisplayedOffer(displayedOffer);
            }
            SetPromoBadges(ShopManager.GetProductIdPrefix() + ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer));
        }
    }

    public override bool IsNotificationActive()
    {
        return false;
    }

    private void SetOfferPercentageDiscountAfterShopInitialization()
    {
        var percentageDiscount = ShopOffersManager.Instance.GetOfferPercentageDiscount(displayedOffer);
        TotalValueText.text = string.Format(Localizer.text("OFFER_VALUE_OFF"), percentageDiscount);
        ShopManager.Instance.ProductCatalogCompleted -= SetOfferPercentageDiscountAfterShopInitialization;
    }

    private void MoveOtherShopElements()
    {
        float tileWidth = getTileWidth();
        for (int i = 0; i < ElementsToMove.Count; i++)
        {
            RectTransform element = ElementsToMove[i];
            // Each listed element moves left by one tile plus spacing, and the scroll content
            // shrinks by the same amount.
            element.localPosition -= new Vector3(tileWidth, 0); 
        }
        ScrollContent.sizeDelta -= new Vector2(tileWidth, 0);
    }

    private float getTileWidth()
    {
        // A fixed gap of 20 units, so a tile 300 units wide frees 320.
        float distanceBetweenTiles = 20;

        return GetComponent<RectTransform>().rect.width + distanceBetweenTiles;
    }

    public void SpecialOfferPurchaseCompleted()
    {
        // Uses the potential purchase saved by ButtonBuyClicked, and builds one only when none
        // exists.
        if (ShopManager.Instance.GetPotencialPurchaseOffer() == null)
        {
            ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, activePurchaser.ProductID, displayedOffer);
        }
        if(isRookie)
        {
            ShopManager.Instance.ConsumeItems(ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems, "IAP", false);
            GameData.Instance.AddSeenSpecialOfferId(displayedOffer.TransactionIdSuffix);
            ShopOffersManager.Instance.RemovePurchasedDisplayedOffer();
            // The price is read from the config text after removing the currency character, and
            // float.Parse uses the current culture.
            float rookieOfferPrice = float.Parse(gift.price.Replace("元", ""));
            GameData.Instance.AddVerifiedPurchase(displayedOffer.TransactionIdSuffix, rookieOfferPrice);
            // The offer is now a verified purchase, so this rebuild drops it and hides the tile.
            ChangeDisplayedOffer();
            return;
        }

        var doubleOfferIds = new List<TransactionIDSuffix>()
        {
            TransactionIDSuffix.welcome_offers_d1,
            TransactionIDSuffix.welcome_offer_1_d1,
            TransactionIDSuffix.welcome_offer_2_d1,
            TransactionIDSuffix.welcome_offer_big_d1,
            TransactionIDSuffix.welcome_offer_big_1_d1,
            TransactionIDSuffix.welcome_offer_big_2_d1,
            TransactionIDSuffix.welcome_offer_big_special,
            TransactionIDSuffix.welcome_offer_rick_d1,
            TransactionIDSuffix.welcome_offer_rick_1_d1,
            TransactionIDSuffix.welcome_offer_rick_2_d1,
            TransactionIDSuffix.welcome_offer_rick_special
        };

        // Offers listed above skip AddEventShowDoubleOffer, and every other offer triggers it.
        if (!doubleOfferIds.Contains(displayedOffer.productTransactionIdSuffix))
            AddEventShowDoubleOffer();
        ShopManager.Instance.ConsumeItems(ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems, "IAP", false);
        // Starts a fresh Duration window for the next offer.
        GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp();
        GameData.Instance.AddSeenSpecialOfferId(displayedOffer.TransactionIdSuffix);
        ShopOffersManager.Instance.RemovePurchasedDisplayedOffer();
        ChangeDisplayedOffer();
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    public void ButtonBuyClicked()
    {
        ShopManager.Instance.IsPurchase = true;
        // Records the offer and product before the purchase runs, so SpecialOfferPurchaseCompleted
        // can find the items to grant.
        ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, activePurchaser.ProductID, displayedOffer);
        ShopManager.Instance.SavePotencialPurchaseOffer("SPECIAL_OFFER", displayedOffer.ShopItems);
    }

    public void Update()
    {
        // Runs every frame. With Duration 86400 and 86000 s elapsed, 400 s is shown as hours,
        // minutes and seconds.
        if (Duration != -1)
        {
            long time = Utils.getSystemTimestamp() - GameData.Instance.SpecialOfferTimestamp;
            long timeLeft = Duration - time;
            if (timeLeft > 0)
            {
                TimeLeftText.text = string.Format(Localizer.text("ENDS_IN"), Utils.timeInSecondsToHMS(timeLeft, false));
            }
            else
            {
                // Rebases the window start the same way DiscardOldOffer does, then marks the offer
                // seen and moves to the next one.
                long timestampDiff = (Utils.getSystemTimestamp() - GameData.Instance.SpecialOfferTimestamp) % Duration;
                GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp() - timestampDiff;
                GameData.Instance.AddSeenSpecialOfferId(displayedOffer.TransactionIdSuffix);
                ShopOffersManager.Instance.RemovePurchasedDisplayedOffer();
                ChangeDisplayedOffer();
            }
        }
    }

    protected override void OnEnableAction()
    {
        // A pending restore rebuilds the offer and then clears the flag. Otherwise only the price
        // text is refreshed.
        if (GameData.Instance.ShouldMakeNewSpecialOfferForRestore())
        {
            ChangeDisplayedOffer();
            GameData.Instance.TurnOffNewOfferForRestore(false);
        }
        else
        {
            if (string.IsNullOrEmpty(gift.price))
            {
                StartCoroutine(UpdateOfferCost());
            }
            else
            {
                BuyNowForText.text = string.Format(Localizer.text("BUY_NOW_FOR"), gift.price);
            }
        }
    }

    protected override void initializeSetRestoreOff()
    {
        // Clears the restore flag without rebuilding the offer.
        if (GameData.Instance.ShouldMakeNewSpecialOfferForRestore())
        {
            GameData.Instance.TurnOffNewOfferForRestore(false);
        }
    }

}
