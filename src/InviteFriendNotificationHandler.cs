/// <summary>
/// Active only while the remote InviteFriend feature flag is on, and then until the panel has been
/// seen this session, or whenever successful invites exist.
/// </summary>
public class InviteFriendNotificationHandler : NotificationHandler
{
    public static bool DidPlayerSeePanelThisSession;

    public override bool IsNotificationActive()
    {
        if (!SWRVE.GetResourceAttribute("Features", "InviteFriend", false))
            return false;

        return (!DidPlayerSeePanelThisSession || GameData.Instance.getSuccessfulInvitesCount() > 0);
    }
}
