/*
 * Debug panel that prints the current subscription state and the usable revive count into text
 * fields. On enable it asks the shop manager to refresh subscription information, then rewrites
 * the fields from GetSubscriptionInfo; when that returns null, the fields keep their previous
 * text.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class SubscriptionDebug : MonoBehaviour
{
    [SerializeField]
    private Text isSubscribed;

    [SerializeField]
    private Text isExpired;

    [SerializeField]
    private Text cancelDate;

    [SerializeField]
    private Text purchaseDate;

    [SerializeField]
    private Text isFreeTrial;

    [SerializeField]
    private Text remainedTime;

    [SerializeField]
    private Text revives;

    public void OnEnable()
    {
        ShopManager.Instance.UpdateSubscriptionInformation(true);
        UpdateDebug();
    }

    private void UpdateDebug()
    {
        SubscriptionInfo info = ShopManager.Instance.GetSubscriptionInfo();
        if (info != null)
        {
            isSubscribed.text = string.Format("isSubscribed: {0} period: {1}", info.isSubscribed(), info.getSubscriptionPeriod());
            cancelDate.text = string.Format("isCancelled: {0} getCancelDate: {1}", info.isCancelled(), info.getCancelDate());
            purchaseDate.text = string.Format("purchased date: {0}", info.getPurchaseDate());
            isFreeTrial.text = string.Format("free trial: {0} period:  {1}", info.isFreeTrial(), info.getFreeTrialPeriod());
            remainedTime.text = string.Format("remainedTime: {0} json:  {1}", info.getRemainingTime(), info.getSubscriptionInfoJsonString());
            revives.text = "REVIVES: " + GameData.Instance.getUsableRevives();
        }
    }

    /// <summary>
    /// Runs every frame while enabled, so later changes to the subscription info appear without
    /// re-enabling the panel.
    /// </summary>
    private void Update()
    {
        UpdateDebug();
    }
}
