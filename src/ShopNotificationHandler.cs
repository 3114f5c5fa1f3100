/*
 * Each frame, counts the listed handlers that report an active notification and shows that count
 * on a badge. The number is written to the text, and the badge object is visible only while the
 * count is above zero. Null entries in the list are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopNotificationHandler : MonoBehaviour
{
    public Text NotificationsAmountText;
    public GameObject NotificationObject;
    public List<NotificationHandler> NotificationHandlers;

    /// <summary>
    /// Starts at -1, a count the loop can never produce, so the first Update always passes the
    /// change check and sets the badge's initial state.
    /// </summary>
    private int prevNumberOfNotifications = -1;

    protected virtual void Update()
    {
        int numberOfAvailableNotifications = 0;

        for (int i = 0; i < NotificationHandlers.Count; ++i)
        {
            if (NotificationHandlers[i] != null)
            {
                if (NotificationHandlers[i].IsNotificationActive())
                {
                    ++numberOfAvailableNotifications;
                }
            }
        }

        // Skips the UI writes when the count has not changed since the last frame.
        if (numberOfAvailableNotifications == prevNumberOfNotifications)
        {
            return;
        }

        prevNumberOfNotifications = numberOfAvailableNotifications;
        if (numberOfAvailableNotifications > 0)
        {
            NotificationsAmountText.text = numberOfAvailableNotifications.ToString();
        }

        NotificationObject.SetActive(numberOfAvailableNotifications > 0);
    }
}
