/*
 * Fills one row of the battle-pass challenge list from a ChallengeData: the standard and VIP
 * reward cells, the progress bar and text, the claim buttons and the info text. The panel passes
 * itself in through SetChallengesPanelHandlerReference and then calls SetContainerData for each
 * slot. The claim buttons report the stored slot index back to that panel. On the last slot, the
 * VIP cell can show an override skill reward instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ChallengeContainerHandler : MonoBehaviour
{
    [Header("References")]
    public Material GreyscaleMaterialRef;
    public ChallengeCointainerRewardHandler StandardRewardHandlerRef;
    public ChallengeCointainerRewardHandler VipRewardHandlerRef;

    public Image ChallengeProgressFillImageRef;

    public Text ChallengeProgressTextRef;

    public GameObject RewardStandardButton;
    public GameObject RewardVipButton;
    public HelpBoxHandler InfoHelpBoxHandlerRef;
    public Text InfoHelpBoxTextRef;


    /// <summary>
    /// Stays -1 until SetContainerData runs; both claim methods send this index to the panel.
    /// </summary>
    int _slotIndex = -1;
    int _progressCurrentValue;
    int _progressTargetValue;

    string _challengeDesctiption;

    /// <summary>
    /// Must be set before a claim button is pressed, since both claim paths call through it.
    /// </summary>
    ChallengesPanelHandler _challengesPanelHandlerRef;

    public void ShowInfo()
    {
        InfoHelpBoxTextRef.text = _challengeDesctiption;
        InfoHelpBoxHandlerRef.gameObject.SetActive(true);
        InfoHelpBoxHandlerRef.Show();
    }

    public void SetChallengesPanelHandlerReference(ChallengesPanelHandler reference)
    {
        _challengesPanelHandlerRef = reference;
    }

    public void SetContainerData(int slotIndex, ChallengeData challengeData, bool isLastSlot = false)
    {
        _slotIndex = slotIndex;

        StandardRewardHandlerRef.SetReward(false, challengeData.Level.BasicReward, challengeData.IsClaimed);
        VipRewardHandlerRef.SetReward(true, challengeData.Level.VipReward, challengeData.IsClaimedVip);

        if (isLastSlot)
        {
            // The override is shown only when it is a skill the player has not bought; otherwise
            // the level's VIP reward stays. Either way, the slot's IsClaimedVip flag is used.
            var overrideReward = BattlePassManager.Instance.GetRewardToOverrideLastRewardWith();

            if (overrideReward != null && overrideReward.rewardToOverrideLastRewardWith != null && 
                overrideReward.rewardToOverrideLastRewardWith.GetType() == typeof(PlayerRewardSkill))
            {
                var playerRewardSkill = (PlayerRewardSkill) overrideReward.rewardToOverrideLastRewardWith;

                if (!GameData.Instance.GetBoughtSkillsIds().Contains(playerRewardSkill.Skill.Id)) {
                    VipRewardHandlerRef.SetReward(true, overrideReward.rewardToOverrideLastRewardWith,
                        challengeData.IsClaimedVip);
                }
            }
        }

        _progressCurrentValue = challengeData.CurrentValue;
        _progressTargetValue = challengeData.Level.TargetValue;
        // LockitId serves as a format string with the target value as its {0} argument.
        _challengeDesctiption = string.Format(challengeData.Level.LockitId, challengeData.Level.TargetValue);

        var currentSlotIndex = BattlePassManager.Instance.GetCurrentSlotIndex();
        // Only the current slot shows full colour; earlier and later slots both get the greyscale
        // material.
        if (slotIndex == currentSlotIndex)
        {
            StandardRewardHandlerRef.RewardIconRef.material = null;
            VipRewardHandlerRef.RewardIconRef.material = null;
        }
        else
        {
            StandardRewardHandlerRef.RewardIconRef.material = GreyscaleMaterialRef;
            VipRewardHandlerRef.RewardIconRef.material = GreyscaleMaterialRef;
        }

        StandardRewardHandlerRef.IsReadyToClaimRef.SetActive(challengeData.IsCompleted && !challengeData.IsClaimed);
        if (StandardRewardHandlerRef.IsNotReadyToClaimRef != null)
        {
            // The not-ready indicator mirrors the ready one. activeSelf is read right after
            // SetActive, so it reflects the new state.
            StandardRewardHandlerRef.IsNotReadyToClaimRef.SetActive(!StandardRewardHandlerRef.IsReadyToClaimRef.activeSelf);
        }
        VipRewardHandlerRef.IsReadyToClaimRef.SetActive(challengeData.IsCompleted && !challengeData.IsClaimedVip);
        if (VipRewardHandlerRef.IsNotReadyToClaimRef != null)
        {
            VipRewardHandlerRef.IsNotReadyToClaimRef.SetActive(!VipRewardHandlerRef.IsReadyToClaimRef.activeSelf);
        }

        RewardStandardButton.SetActive(false);
        RewardVipButton.SetActive(false);
        // A button appears only for a completed challenge whose reward is still unclaimed. The VIP
        // button shows even without VIP, and ClaimVipReward handles that case.
        RewardStandardButton.SetActive(challengeData.IsCompleted && !challengeData.IsClaimed);
        RewardVipButton.SetActive(challengeData.IsCompleted && !challengeData.IsClaimedVip);

        UpdateProgress();
    }

    void UpdateProgress()
    {
        // The text is clamped at the target, so 12 of 10 shows 10/10. The fill ratio is not
        // clamped here, but Image.fillAmount limits itself to the 0–1 range.
        ChallengeProgressTextRef.text = $"{Mathf.Min(_progressCurrentValue, _progressTargetValue)}/{_progressTargetValue}";

        ChallengeProgressFillImageRef.fillAmount = (float)_progressCurrentValue / _progressTargetValue;
    }

    public void ClaimStandardReward()
    {
        _challengesPanelHandlerRef.ClaimReward(_slotIndex, false);
    }

    public void ClaimVipReward()
    {
        // Without VIP, the tap only shakes the lock and nothing is claimed.
        if (GameData.Instance.GetBattlePassVip())
        {
            _challengesPanelHandlerRef.ClaimReward(_slotIndex, true);
        }
        else
        {
            VipRewardHandlerRef.PlayLockedAnimation();
        }
    }
}
