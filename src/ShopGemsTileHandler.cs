/*
 * Shows a tile for buying a single gems item. On Awake it shows the amount, ties the purchaser's
 * start, complete and failed events to a screen fade, and decides the promo badges from the shop
 * config slot at SlotIndex, hiding itself when that slot is missing. ButtonBuyClicked wraps the
 * item in a one-item offer and stores it as the potential purchase. PurchaseComplete passes the
 * store result to CompletePurchase, which grants the item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;

public class ShopGemsTileHandler : MonoBehaviour
{
    public Text CurrencyAmountText;
    public ShopItem ShopItem;

    ShopOffer displayedOffer;

    protected ShopPurchaser purchaser;

    [Header("Shop Promo Badges References")]
    public GameObject BadgeBestSellerRef;
    public GameObject BadgeSaleRef;
    public Text BadgeSaleValueRef;
    public int SlotIndex;

    protected virtual void Awake()
    {
        // May be null, in which case the fade listeners are not attached; ButtonBuyClicked still
        // reads purchaser.ProductID.
        purchaser = GetComponent<ShopPurchaser>();	
		
        CurrencyAmountText.text = ShopItem.GemsAmountEncrypted.ToString();
        if (purchaser != null)
        {
            purchaser.OnPurchaseStarted.AddListener(activateFade);
            purchaser.OnPurchaseComplete.AddListener((Product product) => { deactivateFade(); });                  
            purchaser.OnPurchaseFailed.AddListener((Product product, PurchaseFailureReason reason) => { deactivateFade(); });
        }

        // The remote feature flag defaults to false and is replaced by the slot setting when that
        // slot exists.
        bool mPromoBadgeActive = SWRVE.GetResourceAttribute("Features", "ShopPromoBadges", false);

        if (GiftNaviBar.inst.shopConfig.shop_gems != null && GiftNaviBar.inst.shopConfig.shop_gems.Length > SlotIndex)
        {
            // Badges show only when the slot's hotdesc is exactly "1".
            mPromoBadgeActive = GiftNaviBar.inst.shopConfig.shop_gems[SlotIndex].hotdesc == "1";
        }
        else
        {
            gameObject.SetActive(false);
        }
        
        BadgeBestSellerRef.SetActive(mPromoBadgeActive && ShopItem.BadgeBestSeller);	
        // The sale badge needs a positive sale value, and its text is set only in that case.
        BadgeSaleRef.SetActive(mPromoBadgeActive && ShopItem.BadgeSaleValue > 0);		
		if (mPromoBadgeActive && ShopItem.BadgeSaleValue > 0)	
		{		
            BadgeSaleValueRef.text = string.Format("{0}% SALE", ShopItem.BadgeSaleValue);	
		}	
    }

    void activateFade()
    {
        if (FadeManager.Instance)
        {
            FadeManager.Instance.Fade.SetActive(true);
            // The back button is disabled while the fade covers the purchase.
            GameData.Instance.disableAndroidBackButton();
        }
    }

    void deactivateFade()
    {
        if (FadeManager.Instance)
        {
            FadeManager.Instance.Fade.SetActive(false);
        }
    }

    public void ButtonBuyClicked()
    {
        displayedOffer = new ShopOffer();
        displayedOffer.Name = ShopItem.Name;
        // The product id without the prefix, lowercased, must name a TransactionIDSuffix value, or
        // Enum.Parse throws. For example, an id ending in "ABC" parses as "abc".
        displayedOffer.productTransactionIdSuffix = (TransactionIDSuffix)Enum.Parse(typeof(TransactionIDSuffix), purchaser.ProductID.Replace(ShopManager.GetProductIdPrefix(), "").ToLower());
        displayedOffer.TransactionIdSuffix = displayedOffer.productTransactionIdSuffix.ToString();
        displayedOffer.ShopItems = new System.Collections.Generic.List<ShopItem> { ShopItem };
        ShopManager.Instance.IsPurchase = true;
        ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, purchaser.ProductID, displayedOffer);
        ShopManager.Instance.SavePotencialPurchaseOffer("GEMS_OFFER", displayedOffer.ShopItems);
    }

    public void PurchaseComplete()
    {
        PurchaseEventArgs purchaseArgs = ShopManager.Instance.GetPurchaseArgs();

        CompletePurchase(purchaseArgs);
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    public virtual void CompletePurchase(PurchaseEventArgs purchaseArgs)
    {
        // Null purchase args still grant the item, passing a null product.
        if(purchaseArgs != null)
        {
            ShopManager.Instance.ConsumeItem(purchaseArgs.purchasedProduct, ShopItem);
        }
        else
        {
            ShopManager.Instance.ConsumeItem(null, ShopItem);
        }
    }
}
