/*
 * Asset data for one battle pass level: the challenge type and target value to reach, the basic
 * and VIP rewards, and any extra challenge parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;


using Random = UnityEngine.Random;

[CreateAssetMenu(fileName = "NewBattlePassLevel", menuName = "Config/BattlePass/Level")]
public class BattlePassLevel : SerializedScriptableObject
{
    [HideInInspector]
    public string LockitId;
    
    [Header("Challenge Settings")]
    public EBattlePassChallengeTypes Challenge;
    public int TargetValue;
    public bool IsSingleMissionChallenge;
    
    [Header("Reward Settings")]
    public PlayerReward BasicReward;
    public PlayerReward VipReward;

    /// <summary>
    /// Initialised to an empty list, so a newly created level asset has no extra parameters rather
    /// than a null list.
    /// </summary>
    public List<BattlePassChallengeParameters> ParametersToMeet = new List<BattlePassChallengeParameters>();
}
