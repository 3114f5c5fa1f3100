/*
 * Extends the shop manager: it registers itself as VerificationOnSWIM and checks purchase receipts
 * on the device before granting them. PurchaseVerification parses the receipt JSON and runs the
 * cross-platform validator. Only when a validated receipt matches the product does it record the
 * verified purchase and hand off to ProcessPurchaseInternal. The private helpers update the stored
 * purchase statistics.
 */
using System.Collections;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Collections.Generic;

public class ShopVerificationOnSWIM : ShopManager
{
    protected override void Awake()
    {
        base.Awake();

        // Assigned after base.Awake, so the base setup has run first.
        VerificationOnSWIM = this;
    }

    public IEnumerator PurchaseVerification(PurchaseEventArgs args, bool isRestoreTransaction, string productIdSuffix, float productDollarPrice, List<ShopItem> items, bool isDoubled = false, bool isFromPopup = false)
    {
        var product = args.purchasedProduct.definition;
        string productID = product.id;
        string transactionID = args.purchasedProduct.transactionID;

        // The receipt must hold Store and Payload keys, and the payload must hold json and
        // signature; a missing key or a non-string value makes a lookup or cast throw.
        Dictionary<string, object> receipt = (Dictionary<string, object>)MiniJson.JsonDecode(args.purchasedProduct.receipt);


        string _Store = (string)receipt["Store"];
        Dictionary<string, object> dict_Payload = (Dictionary<string, object>)MiniJson.JsonDecode((string)receipt["Payload"]);

        string receiptJson = (string)dict_Payload["json"];
        string signature = (string)dict_Payload["signature"];

        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), "com.zalvito.modernpioneer");

        bool receiptMatchesProduct = false;
        // Accepts a match on either the store-specific ID or the generic product ID; with no match
        // the coroutine ends without granting anything.
        foreach (IPurchaseReceipt validReceipt in validator.Validate(args.purchasedProduct.receipt))
        {
            if (validReceipt.productID == product.storeSpecificId || validReceipt.productID == productID)
            {
                receiptMatchesProduct = true;
                break;
            }
        }

        if (!receiptMatchesProduct)
        {
            yield break;
        }

        // The previous IsPurchase value becomes the purchaser's ready flag, and IsPurchase is then
        // set to true for new purchases and false for restores.
        bool bought = IsPurchase;
        IsPurchase = (isRestoreTransaction == false);
        ShopManager.Instance.GetComponent<ShopPurchaser>().IsPurchaserReady = bought;

        GameData.Instance.AddVerifiedPurchase(productIdSuffix, productDollarPrice);
        ProcessPurchaseInternal(args, isRestoreTransaction);

        yield return null;
    }

    /// <summary>
    /// Adds this product's dollar price to the stored total (10.00 spent plus a 4.99 product gives
    /// 14.99). It sets the first-IAP timestamp only while that timestamp is still zero, then saves.
    /// </summary>
    private void SendUserProperties(string productId)
    {
        long currentTimestamp = Utils.getSystemTimestamp();
        GameData.Instance.increaseTotalNumberOfPurchasedIAPS();
        float totalUSDSpent = GameData.Instance.getTotalUSDSpent() + ShopManager.Instance.GetProductDollarPrice(productId);
        if (GameData.Instance.getFirstIAPTimestamp() == 0)
        {
            GameData.Instance.setFirstIAPTimestamp(currentTimestamp);
        }
        GameData.Instance.setLastIAPTimestamp(currentTimestamp);
        GameData.Instance.setTotalUSDSpent(totalUSDSpent);
        GameData.Instance.savePlayerData();
    }

    private void SendDataToSWRVE(string productID, PurchaseEventArgs args, string receiptJson, string signature, string rewards, string reciptTransactionID,
        int quantity, string store, string payload, bool isDoubled = false)
    {
        SendUserProperties(productID);
    }
}
