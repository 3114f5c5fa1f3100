/*
 * Each frame, shows one shared hint object when the first free-chest notification is active, or
 * when the second one is active and rewarded video for gems is not disabled.
 */
using UnityEngine;

public class FreeChestHintHandler : MonoBehaviour
{
    public NotificationHandler FreeChestHandler1;

    public NotificationHandler FreeChestHandler2;

    public GameObject NotificationHint;

    protected virtual void Update()
    {
        bool isNotificationActive = FreeChestHandler1.IsNotificationActive() || (FreeChestHandler2.IsNotificationActive() && !GameData.Instance.IsRewardedVideoDisabledForGems());
        NotificationHint.SetActive(isNotificationActive);
    }
}
