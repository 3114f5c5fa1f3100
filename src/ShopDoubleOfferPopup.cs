/*
 * Shows a popup offering twice the contents of a given offer. ShowDoubleOfferPopup clones and
 * doubles the offer, points the purchaser at the original offer's product id, fills the coin, gem
 * and chest fields and shows the popup with a buy button. ButtonBuyClicked stores the doubled
 * offer as the potential purchase and starts the store purchase. SpecialOfferPurchaseCompleted
 * grants the items only when the purchased product id matches the stored one. The Android back
 * button closes the popup while it is open and is cleared on every close path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopDoubleOfferPopup : PopupHandler
{
    [Header("DOUBLE OFFER SPECIFIC")]
    [SerializeField]
    private Text coinsAmount;
    [SerializeField]
    private Text gemsAmount;
    [SerializeField]
    private Text chestName;
    [SerializeField]
    private Image chestImg;
    /// <summary>
    /// The doubled copy built by ShowDoubleOfferPopup, which ButtonBuyClicked uses as the potential
    /// purchase.
    /// </summary>
    private ShopOffer doubledOffer;

    [SerializeField] private ShopPurchaser activePurchaser;
    [SerializeField] private ChestOpeningPanelHandler ChestOpeningPanel;

    //################### 1. PUBLIC METHODS ###################
    public void ShowDoubleOfferPopup(ShopOffer offerToDouble)
    {
        doubledOffer = Double(offerToDouble);

        // The purchaser gets the original offer's scaled product id, so the doubled contents are
        // sold under that product.
        SetProductToPurchaser(offerToDouble);
        SetDataToPopup();

        // The popup stays open after the buy click and is closed in SpecialOfferPurchaseCompleted.
        AutoCloseOnButtonClick = false;

        AndroidBackButtonManager.Instance.SetAndroidBackButton(CloseDoubleOfferPopup);

        string title = Localizer.text("SPECIAL_PROMOTION");
        string description = Localizer.text("DOUBLE_CONTENT");
        // Runs before ShowPopup. When the price is unusable, this call clears the back-button
        // binding and returns the raw price text.
        string buttonText = GetButtonTextWithOfferCost(offerToDouble);
        string areaToIlluminate = "DoublePopup";
        string descriptionButton = "";

        ShowPopup(title, description, areaToIlluminate, buttonText, descriptionButton, "", "", true, false, false, ButtonBuyClicked);
        CloseButton.SetActive(true);
        SetOnCloseAction(CloseDoubleOfferPopup);
    }
    //################### 2. PRIVATE METHODS ###################
    private void SetDataToPopup()
    {
        // The first item with non-zero coins supplies the amount, and the coins row is hidden when
        // no item has coins.
        ShopItem coinsData = doubledOffer.ShopItems.Find(x => x.CoinsAmountEncrypted != 0);
        if (coinsData != null)
        {
            coinsAmount.text = coinsData.CoinsAmountEncrypted.ToString();
        }
        coinsAmount.transform.parent.gameObject.SetActive(coinsData != null);

        ShopItem gemsData = doubledOffer.ShopItems.Find(x => x.GemsAmountEncrypted != 0);
        if (gemsData != null)
        {
            gemsAmount.text = gemsData.GemsAmountEncrypted.ToString();
        }
        gemsAmount.transform.parent.gameObject.SetActive(gemsData != null);

        ShopItem chestData = doubledOffer.ShopItems.Find(x => x.Chest != null);

        // The chest label is prefixed with "2x", and the chest icon comes from the first chest
        // item.
        if (chestData != null && chestData.Chest != null)
        {
            chestName.text = "2x\n" + Localizer.text(doubledOffer.ShopItems.Find(x => x.Chest != null).Chest.ChestName);
            chestImg.sprite = doubledOffer.ShopItems.Find(x => x.Chest != null).Chest.ChestIcon;
        }
    }

    private void SetProductToPurchaser(ShopOffer offerToDouble)
    {
        activePurchaser.GenerateListOfProducts();
        activePurchaser.ChangeProductID(ShopManager.GetProductIdPrefix() + ShopManager.Instance.GetScaledOfferProductIdSuffix(offerToDouble));
        bool isOfferProductNonConsumable = ShopOffersManager.Instance.IsOfferNonConsumable(offerToDouble);
        activePurchaser.TypeOfProduct = isOfferProductNonConsumable ? UnityEngine.Purchasing.ProductType.NonConsumable : UnityEngine.Purchasing.ProductType.Consumable;
    }

    private ShopOffer Double(ShopOffer offerToDouble)
    {
        ShopOffer doubledOffer = offerToDouble.Clone();
        // Coin and gem amounts on the clone's items are doubled; for example, 500 coins and 20
        // gems become 1000 and 40. The encrypted fields are then set from the doubled plain
        // values.
        for (int i = 0; i < offerToDouble.ShopItems.Count; i++)
        {
            doubledOffer.ShopItems[i].CoinsAmount = doubledOffer.ShopItems[i].CoinsAmount * 2;
            doubledOffer.ShopItems[i].GemsAmount = doubledOffer.ShopItems[i].GemsAmount * 2;
            doubledOffer.ShopItems[i].CoinsAmountEncrypted = doubledOffer.ShopItems[i].CoinsAmount;
            doubledOffer.ShopItems[i].GemsAmountEncrypted = doubledOffer.ShopItems[i].GemsAmount;
        }

        // The first chest item is appended once more, so the doubled offer lists that chest item
        // twice.
        if (doubledOffer.ShopItems.Exists(x => x.Chest != null))
        {
            doubledOffer.ShopItems.Add(doubledOffer.ShopItems.Find(x => x.Chest != null));
        }
        doubledOffer.isDoubled = true;
        return doubledOffer;
    }

    private string GetButtonTextWithOfferCost(ShopOffer offer)
    {
        string text = "";
        text = ShopManager.Instance.GetLocalizedPriceString(ShopManager.Instance.GetScaledOfferProductIdSuffix(offer), activePurchaser);
        // A price of "0", an empty string or the generic buy label counts as having no real price.
        if (text == "0" || text == "" || text == Localizer.text("BUY_BUTTON"))
        {
            CloseDoubleOfferPopup();
        }
        else
        {
            text = string.Format(Localizer.text("BUY_NOW_FOR"), text);
        }

        return text;
    }
    //###################
    public void SpecialOfferPurchaseCompleted()
    {
        // Items are granted only when purchase args exist and their product id matches the stored
        // potential purchase. Otherwise a connection check runs, with InformAboutAccountIssue and
        // BreakBuying as its callbacks.
        if (ShopManager.Instance.GetPurchaseArgs() != null && ShopManager.Instance.GetPurchaseArgs().purchasedProduct.definition.id == ShopManager.Instance.GetPotencialPurchaseOffer().Id)
        {
            ShopManager.Instance.ConsumeItems(ShopManager.Instance.GetPurchaseArgs().purchasedProduct, ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems, "SpecialOffer");
        }
        else
        {
            StartCoroutine(InternetConnectionManager.Instance.checkConnection(InformAboutAccountIssue, activePurchaser.BreakBuying));
        }

        CloseDoubleOfferPopup();
        ClosePopup();
    }

    private void InformAboutAccountIssue()
    {
        ShopManager.Instance.ShowPopupShopIsNotInitialized();
    }
    public void ButtonBuyClicked()
    {
        ShopManager.Instance.IsPurchase = true;
        ShopManager.Instance.GeneratePotencialPurchaseOffer(doubledOffer.TransactionIdSuffix, activePurchaser.ProductID, doubledOffer);
        ShopManager.Instance.SavePotencialPurchaseOffer("SPECIAL_OFFER", doubledOffer.ShopItems);
        // The purchase starts through the ShopPurchaser on this same GameObject.
        GetComponent<ShopPurchaser>().BuyProduct();
    }

    private void CloseDoubleOfferPopup()
    {
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
    }
}
