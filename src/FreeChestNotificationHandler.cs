/*
 * Reports a free-chest notification as active once the chest at the configured index has no time
 * remaining, unless the notification is disabled or the chest list is missing or too short.
 */
using UnityEngine;

public class FreeChestNotificationHandler : NotificationHandler
{
    public int FreeChestDataIndex;

    public bool disabledNotification = false;

    public override bool IsNotificationActive()
    {
        var freeChests = GameData.Instance.GetFreeChests();
        // An index at or past the list count returns false instead of indexing out of range.
        if (!disabledNotification && freeChests != null && freeChests.Count > FreeChestDataIndex)
        {
            bool active = freeChests[FreeChestDataIndex].GetRemainingTime() <= 0;
            // Only switches the image on here; switching it off is left to the base Update, which
            // applies the returned value every frame.
            if(active && NotificationImage.activeSelf != active){
                NotificationImage.SetActive(active);
            }

            return active;
        }
        return false;
    }
}
