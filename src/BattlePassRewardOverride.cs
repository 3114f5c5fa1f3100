/*
 * Asset holding a PlayerReward that managers read as a replacement for the final reward.
 */
using Sirenix.OdinInspector;
using UnityEngine;

#region INVENTORY
[CreateAssetMenu(fileName = "NewBattlePassRewardOverride", menuName = "Config/BattlePass/RewardOverride")]
public class BattlePassRewardOverride : SerializedScriptableObject
{
    public PlayerReward rewardToOverrideLastRewardWith;
}
#endregion
