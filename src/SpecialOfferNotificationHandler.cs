/*
 * Badge for a special or custom shop offer, chosen by customOffer; it is active while the offer
 * tile reports a notification. When the offer timestamp differs from the last acknowledged
 * notification timestamp, Update counts down 3 s of display while the scroll content's x is above
 * -20. It then records the offer timestamp as acknowledged, saves player data and resets the
 * timer.
 */
using UnityEngine;

public class SpecialOfferNotificationHandler : NotificationHandler
{
    public RectTransform Viewport;
    public RectTransform ScrollContent;
    float displayTimeRemaining = 3;

    [SerializeField]
    ShopTileOffer offerTile;
    [SerializeField]
    bool customOffer;

    long timeStampNotification;
    long timeStampOffer;

    public override bool IsNotificationActive()
    {
        // Unity's object check makes a missing or destroyed tile count as inactive.
        return offerTile && offerTile.IsNotificationActive();
    }

    protected override void Update()
    {
        base.Update();

        if(customOffer){
            timeStampNotification = GameData.Instance.CustomOfferNotificationTimestamp;
            timeStampOffer = GameData.Instance.CustomOfferTimestamp;
        }
        else{
            timeStampNotification = GameData.Instance.SpecialOfferNotificationTimestamp;
            timeStampOffer = GameData.Instance.SpecialOfferTimestamp;
        }

        if (timeStampOffer != timeStampNotification)
        {
            if (displayTimeRemaining > 0f)
            {
                float x = ScrollContent.position.x;
                float leftBorder = -20;

                // The countdown pauses while the content's x is at or below -20.
                if (x > leftBorder)
                {
                    displayTimeRemaining -= Time.deltaTime;
                    return;
                }
            }
            else
            {
                // Example: after 3 s of counting, the remaining time drops to 0 or below; on the
                // next frame the offer is marked as seen, so the timestamps match, and the timer
                // resets to 3 for a future offer.
                displayTimeRemaining = 3f;

                if(customOffer){
                    GameData.Instance.CustomOfferNotificationTimestamp = timeStampOffer;
                }
                else{
                    GameData.Instance.SpecialOfferNotificationTimestamp = timeStampOffer;
                }

                GameData.Instance.savePlayerData();
            }
        }
    }
}
