/*
 * Draws one reward cell of a challenge row: the icon, the name, a claimed checkmark and, for VIP
 * cells, a lock that shows while the player lacks battle-pass VIP. ChallengeContainerHandler calls
 * SetReward on each refresh, and calls PlayLockedAnimation when a locked VIP reward is tapped.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class ChallengeCointainerRewardHandler : MonoBehaviour
{
    [Header("References")]

    public Text RewardNameTextRef;
    public Image RewardIconRef;

    public GameObject IsReadyToClaimRef;
    public GameObject IsNotReadyToClaimRef;

    public Image CollectedCheckmarkImageRef;

    [Tooltip("Vip Reward Only")]
    public Image LockedImageRef;

    private Tweener _lockTweener;

    public void SetReward(bool isVipReward, PlayerReward reward, bool IsClaimed)
    {
        reward.Awake();
        RewardIconRef.sprite = reward.GetIcon();
        RewardIconRef.SetNativeSize();
        // The scale is reset first, so a reused cell does not keep the smaller scale of an earlier
        // skill or chest reward.
        RewardIconRef.transform.localScale = Vector3.one;

        if (reward.GetType() == typeof(PlayerRewardSkill))
        {
            RewardIconRef.transform.localScale = Vector3.one * 0.6f;
        }
        else if (reward.GetType() == typeof(PlayerRewardChest))
        {
            RewardIconRef.transform.localScale = Vector3.one * 0.8f;
        }

        RewardNameTextRef.text = reward.GetName();

        CollectedCheckmarkImageRef.gameObject.SetActive(IsClaimed);

        if (LockedImageRef != null)
        {
            if (isVipReward)
            {
                // Only VIP cells update the lock; for standard cells its current state is left
                // untouched.
                LockedImageRef.gameObject.SetActive(!GameData.Instance.GetBattlePassVip());
            }
        }
    }

    public void PlayLockedAnimation()
    {
        // Completing a running punch snaps it to its end, so rapid taps do not stack scale
        // changes; OnComplete then resets the scale to one.
        _lockTweener?.Complete();
        _lockTweener = LockedImageRef.gameObject.transform.DOPunchScale(Vector3.one * 1.15f, 0.25f, 3)
            .OnComplete(() =>
            {
                LockedImageRef.gameObject.transform.localScale = Vector3.one;
                _lockTweener = null;
            });
    }
}
