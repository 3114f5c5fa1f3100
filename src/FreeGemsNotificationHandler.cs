/// <summary>
/// Active once the system timestamp exceeds the stored free-gems claim timestamp by more than the
/// shop's shared free-currency interval.
/// </summary>
public class FreeGemsNotificationHandler : NotificationHandler
{
    public override bool IsNotificationActive()
    {
        return Utils.getSystemTimestamp() > GameData.Instance.ShopFreeGemsClaimTimestamp + ShopRewardedVideoTileHandler.FreeCurrencyInterval;
    }
}
