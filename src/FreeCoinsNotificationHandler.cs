/// <summary>
/// Active once the system timestamp is more than 86400 past the stored free-coins claim timestamp.
/// </summary>
public class FreeCoinsNotificationHandler : NotificationHandler
{
    public override bool IsNotificationActive()
    {
        return Utils.getSystemTimestamp() > GameData.Instance.ShopFreeCoinsClaimTimestamp + 86400L;
    }
}
