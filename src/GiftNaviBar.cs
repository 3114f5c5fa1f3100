/*
 * Drives the menu bar's gift, daily and shop buttons from server data. On Start, Init skips the
 * server when offline and hides the gift and daily buttons. Otherwise it fires independent
 * requests that redeem lost purchases, register shop prices, cache character data and decide which
 * buttons show. Lost purchases are granted through DoGetReward, which applies plain items at once
 * and hands chests to the shop's chest opening panel. The static inst lets other screens reach the
 * popups, OpenChests and giftBtn.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GiftNaviBar : MonoBehaviour
{
    public static GiftNaviBar inst;

    public Text giftLabel;
    public Button giftBtn;
    public RawImage giftIcon;
    public Button dailyBtn;
    public GiftPanel giftPanel;
    public GameObject dailyPanel;
    public PopupHandler PopupScreen;
    [HideInInspector]public ZalviToServer.ShopConfig shopConfig;

    public TokenCurrencyChest smallChestConfig;
    public TokenCurrencyChest mediumChestConfig;
    public TokenCurrencyChest bigChestConfig;
    public TokenCurrencyChest keyChestConfig;

    public RenderTexture freeChestTexture;
    public RenderTexture midChestTexture;
    public RenderTexture bigChestTexture;
    public ChestOpeningPanelHandler chestOpeningPanelHandler;
    public ChestContentPopupHandler chestContentPopupHandler;
    private ZalviToServer.GetActivityDataRet activityData;

    public List<ZalviToServer.CharactersData> charactersData = new List<ZalviToServer.CharactersData>();

    public GameObject shopBtn;
    private void Awake()
    {
        inst = this;
    }

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        // The shop button stays hidden after the tutorial until the shop config callback turns it
        // back on.
        if (GameData.Instance.isTutorialCompleted())
        {
            shopBtn.gameObject.SetActive(false);
        }
        
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {

            // The callbacks are not awaited, so they can finish in any order; an empty redeem list
            // shows nothing.
            ZalviToServer.inst.RedeemLostPurchase((ret) =>
            {
                if (ret.data.Count > 0)
                {
                    RedeemLostCheckPopup(ret.data.ToArray());
                }
            }, null);
            ZalviToServer.inst.GetShopConfig((ret) =>
            {
                shopConfig = ret;
                // Only the first entry of each list registers its price, and gift packs register
                // at most their first two.
                if (shopConfig.feedback_characters != null && shopConfig.feedback_characters.Length != 0)
                    IapConfig.AddServerPrice(shopConfig.feedback_characters[0].productid, GetPrice(shopConfig.feedback_characters[0].price));
                if (shopConfig.firstrechargebag != null && shopConfig.firstrechargebag.Length != 0)
                    IapConfig.AddServerPrice(shopConfig.firstrechargebag[0].productid, GetPrice(shopConfig.firstrechargebag[0].price));
                if (shopConfig.shop_giftpacks != null && shopConfig.shop_giftpacks.Length != 0)
                {
                    IapConfig.AddServerPrice(shopConfig.shop_giftpacks[0].productid, GetPrice(shopConfig.shop_giftpacks[0].price));
                    if (shopConfig.shop_giftpacks.Length > 1)
                        IapConfig.AddServerPrice(shopConfig.shop_giftpacks[1].productid, GetPrice(shopConfig.shop_giftpacks[1].price));
                }
                // Gem prices need more than six entries, yet only indices 1 to 5 are registered.
                if(shopConfig.shop_gems != null && shopConfig.shop_gems.Length>6)
                {
                    IapConfig.AddServerPrice(shopConfig.shop_gems[1].productid, GetPrice(shopConfig.shop_gems[1].price));
                    IapConfig.AddServerPrice(shopConfig.shop_gems[2].productid, GetPrice(shopConfig.shop_gems[2].price));
                    IapConfig.AddServerPrice(shopConfig.shop_gems[3].productid, GetPrice(shopConfig.shop_gems[3].price));
                    IapConfig.AddServerPrice(shopConfig.shop_gems[4].productid, GetPrice(shopConfig.shop_gems[4].price));
                    IapConfig.AddServerPrice(shopConfig.shop_gems[5].productid, GetPrice(shopConfig.shop_gems[5].price));
                }
                // Runs after the prices are added, then reveals the shop button even if the
                // tutorial check hid it.
                ShopOffersManager.Instance.FillNetConfig();
                this.shopBtn.SetActive(true);
            }, () =>
            {
            });

            ZalviToServer.inst.GetCharacters((ret) =>
            {
                // On a nonzero ret the previous character list is kept.
                if (ret.ret == 0)
                {
                    charactersData = new List<ZalviToServer.CharactersData>(ret.data);
                }
            }, () =>
            {
            });

            // The daily button shows only when the server time request succeeds.
            ZalviToServer.inst.GetServerTime((result) =>
            {
                dailyBtn.gameObject.SetActive(true);
            }, () =>
            {
                dailyBtn.gameObject.SetActive(false);
            });
            // Activity tag ret 0 leads to GetGift, and any other ret hides the gift button; a
            // failed request leaves it unchanged.
            ZalviToServer.inst.GetActivityTag((ret) =>
            {
                if (ret.ret == 0)
                {
                    GetGift();
                }
                else
                {
                    giftBtn.gameObject.SetActive(false);
                }
            }, () =>
            {
            });
            ZalviToServer.inst.GetExchangeState(null,null);
        }
        else
        {
            dailyBtn.gameObject.SetActive(false);
            giftBtn.gameObject.SetActive(false);
        }
        // Activated whether or not the device is online.
        chestContentPopupHandler.gameObject.SetActive(true);
    }

    /// <summary>
    /// Strips the monthly suffix and the currency sign before parsing, e.g. "30元/每月" gives 30; any
    /// other leftover text makes float.Parse throw.
    /// </summary>
    private float GetPrice(string price)
    {
        if (price.Contains("/每月"))
        {
            price = price.Replace("/每月", "");
        }
        return float.Parse(price.Replace("元", ""));
    }

    private void RedeemLostCheckPopup(ZalviToServer.ExchangeProduct[] products)
    {
        // Skipped while another popup is showing.
        if (!PopupScreen.gameObject.activeInHierarchy)
        {
            ErrorReporting errorReporting = PopupScreen.GetComponent<ErrorReporting>();
            PopupScreen.DisableAndroidBackButton();
            PopupScreen.ShowPopup(Localizer.text("INFO"), Localizer.text("REDEEM_TIP"), "REDEEM_TITLE", Localizer.text("BASEMENU_CLAIM"), "", "", null, true, false, false, delegate ()
            {
                GetReward(products);
                PopupScreen.ClosePopup();
            }, null, null);
            // With auto close off and the back button hidden, the claim button is the only way
            // out, and it grants the products before closing.
            PopupScreen.AutoCloseOnButtonClick = false;
            PopupScreen.BackButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Retry runs onRetryBtn and closes the popup; the second button quits the app.
    /// </summary>
    public void ShowRetryPopup(Action onRetryBtn)
    {
        ErrorReporting errorReporting = PopupScreen.GetComponent<ErrorReporting>();
        PopupScreen.DisableAndroidBackButton();
        PopupScreen.ShowPopup(Localizer.text("SYS_NO_CONNECTION_TITLE"), Localizer.text("SYS_NO_CONNECTION_MESSAGE"), "SWIM_MAITANANCE", Localizer.text("SYS_NO_CONNECTION_RETRY"), Localizer.text("EXIT"), Localizer.text("REPORT_ISSUE"), null, true, false, false, delegate ()
        {
            onRetryBtn.Invoke();
            PopupScreen.ClosePopup();
        }, delegate ()
        {
            Utils.ForceQuit();
        }, null);
        PopupScreen.AutoCloseOnButtonClick = false;
        PopupScreen.BackButton.gameObject.SetActive(false);
    }

    public void ShowNotifyPopup(string msg)
    {
        ErrorReporting errorReporting = PopupScreen.GetComponent<ErrorReporting>();
        PopupScreen.DisableAndroidBackButton();
        PopupScreen.ShowPopup(Localizer.text("SYS_NO_CONNECTION_TITLE"), msg, "SWIM_MAITANANCE", Localizer.text("SYS_NO_CONNECTION_RETRY"), Localizer.text("EXIT"), Localizer.text("REPORT_ISSUE"), null, true, false, false, delegate ()
        {
            // The first button quits too, after a pause-position ad when one is ready.
            if (AdsManager.inst.IsAdsReady(AdsPos.Pause))
                AdsManager.inst.PlayAds(AdsPos.Pause, () => { Utils.ForceQuit(); }, null);
            else
                Utils.ForceQuit();
        }, delegate ()
        {
            Utils.ForceQuit();
        }, null);
        PopupScreen.AutoCloseOnButtonClick = false;
        PopupScreen.BackButton.gameObject.SetActive(false);
    }

    public void GetReward(ZalviToServer.ExchangeProduct[] products)
    {
        StartCoroutine(DoGetReward(products));
    }

    /// <summary>
    /// All work happens before the single yield, so the rewards are applied within the
    /// StartCoroutine call.
    /// </summary>
    private IEnumerator DoGetReward(ZalviToServer.ExchangeProduct[] products)
    {
        if (products.Length != 0)
        {
            List<ShopItem> shopItems = new List<ShopItem>();
            for (int i = 0; i < products.Length; i++)
            {
                // The product name is the id with the store prefix removed; the generated offer is
                // then read back from ShopManager.
                string productName = products[i].productid.Replace(ShopManager.GetProductIdPrefix(), "");
                ShopManager.Instance.GeneratePotencialPurchaseOffer(productName, products[i].productid);
                if (ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems.Count == 0)
                {
                    Debug.LogError("Redeem Error " + products[i].productid);
                }
                else
                {
                    // count is a string; each unit adds the offer's items again, e.g. count "3"
                    // with two items adds six.
                    for (int j = 0; j < int.Parse(products[i].count); j++)
                    {
                        shopItems.AddRange(ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems.ToArray());
                    }
                }
            }
            // Items without a chest are granted here; chest items go to the opening panel below.
            shopItems.ForEach(item =>
            {
                if (item.Chest == null)
                {
                    item.AssignItemToUserAccount(false);
                }
            });

            List<TokenCurrencyChest> chests = new List<TokenCurrencyChest>();
            chests = shopItems.FindAll(x => x.Chest != null).Select(x => x.Chest).ToList();
            if (chests.Count > 0)
            {
                // Falls back to the shop panel's chest opening panel when none is set.
                if (ShopManager.Instance.ChestOpeningPanel == null)
                {
                    ShopManager.Instance.ChestOpeningPanel = MenuStateManager.Instance.ShopPanelHandler.chestOpeningPanel;
                }
                ShopManager.Instance.ChestOpeningPanel.ChestsConfigs = chests;
                // Purchase analytics are turned off for these restored items.
                ShopManager.Instance.ChestOpeningPanel.SendPurchaseAnalytics = false;
                ShopManager.Instance.ChestOpeningPanel.gameObject.SetActive(true);
            }
        }
        yield return null;
    }

    private void GetGift()
    {
        ZalviToServer.inst.GetActivityData(new Action<ZalviToServer.GetActivityDataRet>((ZalviToServer.GetActivityDataRet ret) =>
        {
            activityData = ret;
            // The gift shows only when ret is 0, data is nonempty and the first activity has
            // status 1; later activities are ignored.
            if (ret.ret == 0 && ret.data.Length != 0)
            {
                if(ret.data[0].status == 1)
                {
                    giftPanel.Init(ret.data[0]);
                    LoadIcon(ret.data[0].img, ret.data[0].md5);
                    // The LocalizeThis component is removed before the server description is
                    // written into the label.
                    Destroy(giftLabel.GetComponent<LocalizeThis>());
                    giftLabel.text = ret.data[0].description;
                }
                else
                {
                    giftBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                giftBtn.gameObject.SetActive(false);
            }
        }), () =>
        {
        });
    }

    private void LoadIcon(string iconAddr, string md5)
    {
        Http.inst.Load(iconAddr, (Texture2D tex) =>
        {
            // The gift button appears only after its icon downloads; a failed download leaves it
            // as it was.
            giftBtn.gameObject.SetActive(true);
            giftIcon.texture = tex;
        }, () =>
        {
        }, "", 30, md5);
    }

    public void OnGiftBtn()
    {
        giftPanel.gameObject.SetActive(true);
    }

    public void OnDailyBtn()
    {
        dailyPanel.gameObject.SetActive(true);
    }

    public void OpenChests(List<TokenCurrencyChest> chests,string overrideName = "")
    {
        // The chest list and model name are set before the panel is activated.
        chestOpeningPanelHandler.ChestsConfigs = chests;
        chestOpeningPanelHandler.SetOverrideModelName(overrideName);
        chestOpeningPanelHandler.gameObject.SetActive(true);
    }
}
