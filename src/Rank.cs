/*
 * Defines a rank asset: a polymorphic reward stored through Odin serialization, plus optional
 * infinite-level override settings.
 */
using System;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

[CreateAssetMenu(fileName = "NewRank", menuName = "Config/Ranks/Rank")]
public class Rank : SerializedScriptableObject
{
    #region Acquirables

    [NonSerialized, OdinSerialize] public PlayerReward Reward;

    [Header("Infinite Levels overriding")]
    public bool OverridesInfiniteLevel;
    public int LevelToOverride = -1;
    #endregion
}
