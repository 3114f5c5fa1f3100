using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;


/// <summary>
/// Purchasing interface for shop items.
/// </summary>
public class ShopPurchaser : MonoBehaviour
{
    [HideInInspector]
    public UnityEvent OnPurchaseStarted;
    [Tooltip("Event fired after a successful purchase of this product")]
    public OnPurchaseCompletedEvent OnPurchaseComplete;
    [HideInInspector]
    [Tooltip("Event fired after a failed purchase of this product")]
    public OnPurchaseFailedEvent OnPurchaseFailed;
    [Tooltip("[Optional] Displays the localized price from the app store")]
    [SerializeField]
    private Text priceText;
    string lastOrderId;

    [FormerlySerializedAs("package")]
    [SerializeField]
    ProductList packageKey;

    [SerializeField]
    private UnityEngine.Purchasing.ProductType typeOfProduct;

    private Dictionary<ProductList, string> dictOfProducts;
    bool isPurchaserReady;
    string productID;
    float timestampBuying;

    public UnityEngine.Purchasing.ProductType TypeOfProduct
    {
        get { return typeOfProduct; }
        set { typeOfProduct = value; }
    }

    public bool IsPurchaserReady
    {
        get
        {
            return isPurchaserReady;
        }

        set
        {
            isPurchaserReady = value;
        }
    }

    public string ProductID
    {
        get
        {
            return productID;
        }

        private set
        {
            productID = value;
        }
    }

    void Awake()
    {
        GenerateListOfProducts();
    }
    void OnEnable()
    {
        IsPurchaserReady = true;

        StartCoroutine(Initialize());
    }

    void OnDisable()
    {
        ShopManager.Instance.PurchaseCompleted -= CompletePurchase;
        ShopManager.Instance.PurchaseFaild -= FailPurchase;
    }

    IEnumerator Initialize()
    {
        while (!ShopManager.Instance.IsInitialized())
        {
            yield return null;
        }

        ShopManager.Instance.PurchaseCompleted += CompletePurchase;
        ShopManager.Instance.PurchaseFaild += FailPurchase;
        UpdateText();
    }


    void SetBackgroundFade(bool fadeEnabled)
    {
        if (FadeManager.Instance && FadeManager.Instance.Fade)
        {
            FadeManager.Instance.Fade.SetActive(fadeEnabled);
        }

        if (fadeEnabled)
        {
            //disable back button when purchase dialog is appearing
            GameData.Instance.disableAndroidBackButton();
        }
        else
        {
            GameData.Instance.setAndroidBackButtonAction(null);
        }
    }

    public void GenerateListOfProducts()
    {
        if (dictOfProducts == null)
        {
            var prefix = ShopManager.GetProductIdPrefix();
            dictOfProducts = new Dictionary<ProductList, string>();

            dictOfProducts.Add(ProductList.NONE, "none");
            dictOfProducts.Add(ProductList.SMALL_HC_1, prefix + "small_hc_1");
            dictOfProducts.Add(ProductList.MEDIUM_HC, prefix + "medium_hc");
            dictOfProducts.Add(ProductList.LARGE_HC, prefix + "large_hc");
            dictOfProducts.Add(ProductList.HUGE_HC, prefix + "huge_hc");
            dictOfProducts.Add(ProductList.COLLOSAL_HC, prefix + "collosal_hc");
            dictOfProducts.Add(ProductList.WELCOME_OFFERS_D1, prefix + "welcome_offers_d1");
            dictOfProducts.Add(ProductList.WELCOME_OFFER_1_D1, prefix + "welcome_offer_1_d1");
            dictOfProducts.Add(ProductList.WELCOME_OFFER_2_D1, prefix + "welcome_offer_2_d1");
            dictOfProducts.Add(ProductList.SPE_OFF_S_D1, prefix + "spe_off_s_d1");
            dictOfProducts.Add(ProductList.SPE_OFF_M_D1, prefix + "spe_off_m_d1");
            dictOfProducts.Add(ProductList.SPE_OFF_L_D1, prefix + "spe_off_l_d1");
            dictOfProducts.Add(ProductList.SPE_OFF_XL_D1, prefix + "spe_off_xl_d1");
            dictOfProducts.Add(ProductList.SPE_OFF_XXL_D1, prefix + "spe_off_xxl_d1");
            dictOfProducts.Add(ProductList.SPE_OFF_XXXL_D1, prefix + "spe_off_xxxl_d1");
            dictOfProducts.Add(ProductList.PREREGISTRATION_REWARDS, prefix + "preregistration_rewards");
            dictOfProducts.Add(ProductList.WELCOME_OFFER_BIG_D1, prefix + "welcome_offer_big_d1");
            dictOfProducts.Add(ProductList.WELCOME_OFFER_BIG_1_D1, prefix + "welcome_offer_big_1_d1");
            dictOfProducts.Add(ProductList.WELCOME_OFFER_BIG_2_D1, prefix + "welcome_offer_big_2_d1");
            dictOfProducts.Add(ProductList.SUBSCRIPTION, prefix + "subscription.vip1");
            dictOfProducts.Add(ProductList.LIVE_OFFER_1_D1, prefix + "live_offer_1_d1");
            dictOfProducts.Add(ProductList.WELCOME_OFFER_RICK_D1, prefix + "welcome_offer_rick_d1");
            dictOfProducts.Add(ProductList.WELCOME_OFFER_RICK_1_D1, prefix + "welcome_offer_rick_1_d1");
            dictOfProducts.Add(ProductList.WELCOME_OFFER_RICK_2_D1, prefix + "welcome_offer_rick_2_d1");
            dictOfProducts.Add(ProductList.LIVE_EVENT_1_D1, prefix + "live_event_1_d1");
            dictOfProducts.Add(ProductList.LIVE_EVENT_2_D1, prefix + "live_event_2_d1");
            dictOfProducts.Add(ProductList.CHARACTER_OFFER_LING_D1, prefix + "character_ling_d1");
            dictOfProducts.Add(ProductList.CHARACTER_OFFER_BILL, prefix + "character_bill");
            dictOfProducts.Add(ProductList.CHARACTER_OFFER_RICK, prefix + "character_rick");
            dictOfProducts.Add(ProductList.CHARACTER_OFFER_KAREN, prefix + "character_karen");
            dictOfProducts.Add(ProductList.CHARACTER_OFFER_VANESSA, prefix + "character_vanessa");
            dictOfProducts.Add(ProductList.CHARACTER_OFFER_JAVIER, prefix + "character_javier");
            dictOfProducts.Add(ProductList.CHARACTER_OFFER_SANTA, prefix + "character_santa");
            dictOfProducts.Add(ProductList.BATTLE_PASS, prefix + "battle_pass");
            dictOfProducts.Add(ProductList.SUBSCRIPTION_VIP_M, prefix + "subscription_vip_m");
            dictOfProducts.Add(ProductList.WELCOME_OFFER_RICK_SPECIAL, prefix + "welcome_offer_rick_special");
            dictOfProducts.Add(ProductList.WELCOME_OFFER_BIG_SPECIAL, prefix + "welcome_offer_big_special");

            if (!dictOfProducts.ContainsKey(packageKey))
                packageKey = ProductList.NONE;


            ProductID = dictOfProducts[packageKey];
        }
    }

    public void ResetPurchaser()
    {
        packageKey = ProductList.NONE;
        IsPurchaserReady = true;
    }

    // This is called only when Buy was pressed not on Start etc.
    public void BuyProduct()
    {
        OnPurchaseStarted.Invoke();
        GameData.Instance.disableAndroidBackButton();

        if (InternetConnectionManager.Instance.isConnected())
        {
            ContinueByuing();
        }
        else
        {
            BreakBuying();
        }
    }

    /// <summary>
    /// Continues the byuing after checking Internet.
    /// </summary>
    public void ContinueByuing()
    {
        if (!ShopManager.Instance.IsPurchase)
        {
            ShopManager.Instance.IsPurchase = true;
        }

        BuyProductID(ProductID);
    }

    /// <summary>
    /// Breaks the buying when lack of Internet.
    /// </summary>
    public void BreakBuying()
    {
        SetBackgroundFade(false);
        ShopManager.Instance.ShowNoInternetPopup();
        ShopManager.Instance.IsPurchase = false;
    }

    public void BreakAlipayBuying()
    {
        OnPurchaseFailed?.Invoke(null, PurchaseFailureReason.PurchasingUnavailable);

        SetBackgroundFade(false);
        ShopManager.Instance.ShowAlipayFailPopup();
        ShopManager.Instance.IsPurchase = false;
    }


    /// <summary>
    /// Starts the purchase through the Android plugin.
    /// </summary>
    public void BuyProductID(string productId)
    {
        if (ShopManager.Instance.IsInitialized() && IsPurchaserReady)
        {
            IsPurchaserReady = false;
            AndroidPluginManager.Purchase(productId, delegate ()
            {
                OnAlipayComplete();
            }, delegate ()
            {
                BreakAlipayBuying();
                IsPurchaserReady = true;
            }, delegate(){
                OnPurchaseFailed?.Invoke(null, PurchaseFailureReason.PurchasingUnavailable);
                SetBackgroundFade(false);
                ShopManager.Instance.IsPurchase = false;
                IsPurchaserReady = true;
            }, true);
        }
        else
        {
            SetBackgroundFade(false);
            ShopManager.Instance.ShowPopupShopIsNotInitialized();
        }


    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up, stop restoring.
        if (!ShopManager.Instance.IsInitialized())
        {
            return;
        }
    }

    private void CompletePurchase(Product product)
    {
        if (IsPurchaserReady == false)
        {
            OnAlipayComplete();
        }
    }

    public void OnAlipayComplete()
    {
        ZalviToServer.inst.AlipayVerify(AndroidPluginManager.lastAlipayOrderInfo, (string json) => {
            var ret = JsonUtility.FromJson<ZalviToServer.AlipayVerifyRet>(json);
            if (ret.code == 0)
            {
                Product p = null;
                Debug.LogWarning("OnAlipayComplete " + OnPurchaseComplete);
                if (OnPurchaseComplete != null && OnPurchaseComplete.GetPersistentEventCount() > 0)
                {
                    OnPurchaseComplete.Invoke(p);
                    SetBackgroundFade(false);
                    IsPurchaserReady = true;
                }
                else
                {
                    Debug.LogError(AndroidPluginManager.lastPid + " no OnPurchaseComplete!");
                    BreakBuying();
                    IsPurchaserReady = true;
                }
            }
            else
            {
                Debug.LogError(AndroidPluginManager.lastPid + " CompletePurchase error:" + json);
                BreakBuying();
                IsPurchaserReady = true;
            }
        }, () => {
            BreakBuying();
            IsPurchaserReady = true;
        });
    }

    public void OnVerifySuccess()
    {
        Product p = null;
        OnPurchaseComplete.Invoke(p);
        SetBackgroundFade(false);
        IsPurchaserReady = true;
    }

    void UnknownOfferPurchaseCompleted(Product product)
    {
        UnityEngine.Debug.Log("PSHOP: UnknownOfferPurchaseCompleted(): id=" + product.definition.id + " transactionId=" + product.transactionID + " type=" + product.definition.type + " storeId=" + product.definition.storeSpecificId);
        ShopOffer offer = ShopManager.Instance.GetPotencialPurchaseOffer().Offer;

        if (ShopManager.Instance.GetPotencialPurchaseOffer() != null)
        {
            ShopManager.Instance.ConsumeItems(product, ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems, "");
        }
        switch (offer.Name)
        {
            case "DEEPLINK_OFFER":
                GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp();
                GameData.Instance.AddSeenSpecialOfferId(offer.TransactionIdSuffix);
                ShopOffersManager.Instance.RemovePurchasedDisplayedOffer();
                break;
            case "CUSTOM_OFFER":
                {
                    GameData.Instance.CustomOfferTimestamp = Utils.getSystemTimestamp();
                    GameData.Instance.AddSeenSpecialOfferId(offer.TransactionIdSuffix);
                    GameData.Instance.DisplayedCustomOfferIndex++;
                    break;
                }
            case "SPECIAL_OFFER":
                GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp();
                GameData.Instance.AddSeenSpecialOfferId(offer.TransactionIdSuffix);
                ShopOffersManager.Instance.RemovePurchasedDisplayedOffer();
                break;
            case "GEMS_OFFER":

                break;
        }
    }

    private void FailPurchase(Product product, PurchaseFailureReason failReason)
    {
        if (IsPurchaserReady == false)
        {
#if !UNITY_EDITOR
            if (OnPurchaseFailed != null)
            {
                OnPurchaseFailed.Invoke(product, failReason);
            }
            else
            {
            SetBackgroundFade(false);
            }
            IsPurchaserReady = true;
#endif
        }
    }

    void InternalStartRestore()
    {
        ShopManager.Instance.IsPurchase = false;
        ShopManager.Instance.IsRestore = true;
        IsPurchaserReady = false;
        SetBackgroundFade(true);
    }

    void InternalRestoreFinished(bool success = false)
    {
        if (!success)
        {
            SetBackgroundFade(false);
            ShopManager.Instance.IsRestore = false;
            IsPurchaserReady = true;
        }
        else
        {
            SetBackgroundFade(false);
            IsPurchaserReady = true;
            ShopManager.Instance.IsRestore = false;
        }
    }

    public void UpdateText()
    {
        Product product = ShopManager.Instance.GetProduct(ProductID);
        if (product != null)
        {
            string price = product.metadata.localizedPriceString;
            if (priceText != null && product.metadata.localizedPriceString != null)
            {
                priceText.text = price;
            }
            else if (priceText != null && price == null)
            {
                priceText.text = Localizer.text("BUY_BUTTON");
            }
        }
        else if (priceText != null)
        {
            priceText.text = Localizer.text("BUY_BUTTON");
        }
    }

    public void ChangeProductID(string newID)
    {
        foreach (KeyValuePair<ProductList, string> entry in dictOfProducts)
        {
            if (entry.Value == newID)
            {
                packageKey = entry.Key;
                break;
            }
        }

        ProductID = dictOfProducts[packageKey];
    }

    private enum ProductList
    {
        NONE,
        SMALL_HC_1,
        MEDIUM_HC,
        LARGE_HC,
        HUGE_HC,
        COLLOSAL_HC,
        WELCOME_OFFERS_D1,
        WELCOME_OFFER_1_D1,
        WELCOME_OFFER_2_D1,
        SPE_OFF_S_D1,
        SPE_OFF_M_D1,
        SPE_OFF_L_D1,
        SPE_OFF_XL_D1,
        SPE_OFF_XXL_D1,
        SPE_OFF_XXXL_D1,
        PREREGISTRATION_REWARDS,
        WELCOME_OFFER_BIG_D1,
        WELCOME_OFFER_BIG_1_D1,
        WELCOME_OFFER_BIG_2_D1,
        SUBSCRIPTION,
        LIVE_OFFER_1_D1,
        WELCOME_OFFER_RICK_D1,
        WELCOME_OFFER_RICK_1_D1,
        WELCOME_OFFER_RICK_2_D1,
        LIVE_EVENT_1_D1,
        LIVE_EVENT_2_D1,
        CHARACTER_OFFER_LING_D1,
        CHARACTER_OFFER_BILL,
        CHARACTER_OFFER_RICK,
        CHARACTER_OFFER_KAREN,
        CHARACTER_OFFER_VANESSA,
        CHARACTER_OFFER_JAVIER,
        CHARACTER_OFFER_SANTA,
        BATTLE_PASS,
        SUBSCRIPTION_VIP_M,
        WELCOME_OFFER_BIG_SPECIAL,
        WELCOME_OFFER_RICK_SPECIAL
    }

    // This event is triggered when a purchase is complete and you need to update the
    // amount the player has, append a powerup image to the player's screen, etc.
    [System.Serializable]
    public class OnPurchaseCompletedEvent : UnityEvent<Product>
    {
    }

    // Catch a failed attempt to make a purchase and do something such as update the player
    // about the problem
    [System.Serializable]
    public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason>
    {
    }
}
