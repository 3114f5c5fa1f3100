using System.Collections.Generic;

/// <summary>
/// Product prices, names and descriptions for the payment plugin. Prices are in yuan and come from
/// the server's shop list; a product it does not list, or another currency, has no price (0).
/// </summary>
public static class IapConfig
{
    private static readonly Dictionary<string, float> serverPrices = new Dictionary<string, float>();

    public static void AddServerPrice(string productId, float price)
    {
        serverPrices[productId] = price;
    }

    public static float GetServerPrice(string productId)
    {
        float price;
        return serverPrices.TryGetValue(productId, out price) ? price : 0f;
    }

    public static float GetPrice(string productId, Currency currency)
    {
        return currency == Currency.CNR ? GetServerPrice(productId) : 0f;
    }

    /// <summary>
    /// The store id without the shop prefix.
    /// </summary>
    public static string GetName(string productId)
    {
        return productId.Replace(ShopManager.GetProductIdPrefix(), "");
    }

    /// <summary>
    /// The description the server's shop list gives the product, or its name.
    /// </summary>
    public static string GetDesc(string productId)
    {
        if (GiftNaviBar.inst != null)
        {
            ZalviToServer.ShopConfig config = GiftNaviBar.inst.shopConfig;
            foreach (ZalviToServer.SubscriptionItem item in config.feedback_characters ?? new ZalviToServer.SubscriptionItem[0])
            {
                if (item.productid == productId) return item.description;
            }

            foreach (ZalviToServer.ShopGift[] gifts in new[] { config.firstrechargebag, config.shop_giftpacks })
            {
                foreach (ZalviToServer.ShopGift gift in gifts ?? new ZalviToServer.ShopGift[0])
                {
                    if (gift.productid == productId) return gift.description;
                }
            }

            foreach (ZalviToServer.ShopGem gem in config.shop_gems ?? new ZalviToServer.ShopGem[0])
            {
                if (gem.productid == productId) return gem.description;
            }
        }

        return GetName(productId);
    }

    public static Currency GetCurrency(Region region)
    {
        switch (region)
        {
            case Region.CN: return Currency.CNR;
            case Region.IN: return Currency.INR;
            case Region.ID: return Currency.IDR;
            case Region.TW: return Currency.TWD;
            case Region.VN: return Currency.VND;
            case Region.TH: return Currency.THB;
            case Region.PH: return Currency.PHP;
            case Region.MY: return Currency.MYR;
            case Region.KE: return Currency.KES;
            case Region.NG: return Currency.NGN;
            case Region.UG: return Currency.UGX;
            case Region.ET: return Currency.ETB;
            case Region.IR: return Currency.IRR;
            // No local currency is listed for Egypt, so it pays in dollars like the US.
            default: return Currency.USD;
        }
    }
}
