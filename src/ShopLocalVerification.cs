/*
 * Checks a Unity IAP purchase receipt locally and records spending statistics for matched
 * purchases. VerifyPurchase validates the raw receipt with CrossPlatformValidator, using the
 * embedded Google Play and Apple tangle data. It returns true when a validated receipt entry has
 * the same product id and transaction id as the purchased product. Each match updates the player's
 * IAP count, timestamps and total USD spent through SendUserProperties. An IAPSecurityException
 * during validation returns false.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public static class ShopLocalVerification
{
    /// <summary>
    /// Sets the first-IAP timestamp only while it is still 0. Adds this product's dollar price to
    /// the total, so 4.99 already spent plus a 0.99 product stores 5.98, then saves.
    /// </summary>
    private static void SendUserProperties(string productId)
    {
        long systemTimestamp = Utils.getSystemTimestamp();
        GameData.Instance.increaseTotalNumberOfPurchasedIAPS();
        float value = GameData.Instance.getTotalUSDSpent() + ShopManager.Instance.GetProductDollarPrice(productId);
        if (GameData.Instance.getFirstIAPTimestamp() == 0)
            GameData.Instance.setFirstIAPTimestamp(systemTimestamp);
        GameData.Instance.setLastIAPTimestamp(systemTimestamp);
        GameData.Instance.setTotalUSDSpent(value);
        GameData.Instance.savePlayerData(true);
    }

    public static bool VerifyPurchase(PurchaseEventArgs args, List<ShopItem> items, bool isDoubled = false)
    {
        string id = args.purchasedProduct.definition.id;
        string transactionID = args.purchasedProduct.transactionID;
        Dictionary<string, object> dictionary1 = (Dictionary<string, object>) MiniJson.JsonDecode(args.purchasedProduct.receipt);
        string str1 = (string) dictionary1["Store"];
        Dictionary<string, object> dictionary2 = (Dictionary<string, object>) MiniJson.JsonDecode((string) dictionary1["Payload"]);
        string str2 = (string) dictionary2["json"];
        string str3 = (string) dictionary2["signature"];
        bool matched = false;
        try
        {
            foreach (IPurchaseReceipt purchaseReceipt in new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), "com.zalvito.modernpioneer").
                         Validate(args.purchasedProduct.receipt))
            {
                // SendUserProperties runs once for every matching entry.
                if (id == purchaseReceipt.productID && transactionID == purchaseReceipt.transactionID)
                {
                    matched = true;
                    SendUserProperties(id);
                }
            }
        }
        catch (IAPSecurityException)
        {
            return false;
        }

        return matched;
    }
}
