/*
 * Popup for the monthly subscription reward. On enable it binds the Android back button to
 * ClosePopup and closes at once if the remote isEnabled flag for Subscription_Monthly is false.
 * Otherwise it generates the subscription offer, whose items ClaimItems grants before closing.
 */
using System;
using UnityEngine;

public class SubscriptionPopupHandler : MonoBehaviour
{
    private ShopOffer offer;
    public Action OnSubscriptionPopupHandlerClosedAfterSubscriptionPurchase;
    private void OnEnable()
    {
        AndroidBackButtonManager.Instance.SetAndroidBackButton(ClosePopup);
        bool enabled = SWRVE.GetResourceAttribute<bool>("Subscription_Monthly", "isEnabled", true);

        if (!enabled)
        {
            ClosePopup();
            return;
        }

        offer = ShopOffersManager.Instance.GenerateSubscriptionOffer(TransactionIDSuffix.subscription_vip_m);

    }

    public void ClaimItems()
    {
        SetClaimNextOpeningTime();
        ShopManager.Instance.ConsumeItems(offer.ShopItems, "Subscription", true);
        ShopManager.Instance.UpdateSubscriptionInformation(false);
        ClosePopup();
    }

    private void SetClaimNextOpeningTime()
    {
        // The next claim opens TimeBetweenClaimReward after the current timestamp, and the data is
        // saved immediately so it persists.
        SubscriptionData data = new SubscriptionData(Utils.getSystemTimestamp() + SubscriptionData.TimeBetweenClaimReward);
        GameData.Instance.SetSubscriptionData(data);
        GameData.Instance.savePlayerData();
    }

    public void ClosePopup()
    {
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        FadeManager.Instance.Fade.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public void SubscriptionPurchaseOccured()
    {
        if (OnSubscriptionPopupHandlerClosedAfterSubscriptionPurchase != null)
        {
            OnSubscriptionPopupHandlerClosedAfterSubscriptionPurchase.Invoke();
        }
    }
}
