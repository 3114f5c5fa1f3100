/*
 * ScriptableObject config for hunter-point goals. Each goal entry sets the points needed and a
 * list of rewards, and there is one token chest per card rarity. Goal indexes past the end of the
 * list reuse the last entry, both for reward data and for point totals. Odin attributes on the
 * entry and reward classes show only the fields that matter for each reward type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "HunterPointsSettings", menuName = "Config/HunterPoints")]
[Serializable]
public class HunterPointsSettings : ScriptableObject
{
    [ListDrawerSettings(OnBeginListElementGUI = "BeginDrawListElement")]
    public List<HunterPointsEntry> rewards;

    public TokenCurrencyChest commonCardChest;
    public TokenCurrencyChest rareCardChest;
    public TokenCurrencyChest epicCardChest;
    public TokenCurrencyChest galacticCardChest;

    /// <summary>
    /// Empty hook named in ListDrawerSettings; Odin calls it before drawing each list element.
    /// </summary>
    private void BeginDrawListElement(int index)
    {
    }

    public HunterPointsEntry GetGoalData(int index)
    {
        // An index past the end is clamped to the last entry. An empty list would give index -1,
        // which the list indexer rejects.
        if (index >= rewards.Count)
        {
            index = rewards.Count - 1;
            Debug.LogWarning("Hunter points goal index exceeds defined rewards. Last reward repeated");
        }

        return rewards[index];
    }

    public int GetPointsForIndex(int index)
    {
        var result = 0;
        // Returns the cumulative points to reach goal index. With pointsNeeded [10, 20, 30], index
        // 1 gives 10 + 20 = 30. Index 4 sums all three to 60, then adds 1 + 4 - 3 = 2 repeats of
        // 30, for 120.
        var max = Math.Min(index, rewards.Count - 1);
        for (int i = 0; i <= max; i++)
        {
            result += rewards[i].pointsNeeded;
        }

        if (index >= rewards.Count)
        {
            var repeats = 1 + index - rewards.Count;
            result += repeats * rewards[rewards.Count - 1].pointsNeeded;
        }
        return result;
    }

    public TokenCurrencyChest GetCardChest(RarityIds rarity)
    {
        switch (rarity)
        {
            case RarityIds.COMMON:
                return commonCardChest;
            case RarityIds.RARE:
                return rareCardChest;
            case RarityIds.EPIC:
                return epicCardChest;
            case RarityIds.GALACTIC:
                return galacticCardChest;
        }
        // Any rarity without a case returns null.
        return null;
    }

}

[Serializable]
public class HunterPointsEntry
{
    [HorizontalGroup("Entry"), LabelWidth(90)]
    public int pointsNeeded;

    [HorizontalGroup("Entry")]
    public List<HunterPointsReward> rewards;
}

[Serializable]
public class HunterPointsReward
{
    /// <summary>
    /// The Odin conditions show chest only for Chest rewards, show rarity only for Card rewards,
    /// and hide quantity for Chest rewards.
    /// </summary>
    [LabelWidth(50)]
    public HunterPointsRewardType type;
    [LabelWidth(50)]
    [ShowIf("type", HunterPointsRewardType.Chest)]
    public TokenCurrencyChest chest;
    [LabelWidth(50)]
    [ShowIf("type", HunterPointsRewardType.Card)]
    public RarityIds rarity;
    [LabelWidth(50)]
    [HideIf("type", HunterPointsRewardType.Chest)]
    public int quantity;

}
