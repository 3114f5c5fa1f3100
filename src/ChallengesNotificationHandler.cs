/*
 * Shows a badge with the number of battle pass challenges ready to claim, summing the counts for
 * both flag values. It recounts whenever the manager raises BattlePassDataRefreshed while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengesNotificationHandler : MonoBehaviour {
    public GameObject Notification;
    public Text NotificationTextRef;

    public void UpdateNotificationStatus () {
        int challengeReadyToClaimCount = BattlePassManager.Instance.GetReadyToClaimChallengesCount (true) + BattlePassManager.Instance.GetReadyToClaimChallengesCount (false);
        NotificationTextRef.text = challengeReadyToClaimCount.ToString ();
        Notification.SetActive (challengeReadyToClaimCount > 0);
    }

    void OnDisable () {
        // Guards against the manager being gone when this disables, such as at shutdown.
        if (BattlePassManager.Instance != null) {
            BattlePassManager.Instance.BattlePassDataRefreshed -= UpdateNotificationStatus;
        }
    }

    void OnEnable () {
        UpdateNotificationStatus ();
        BattlePassManager.Instance.BattlePassDataRefreshed += UpdateNotificationStatus;
    }
}
