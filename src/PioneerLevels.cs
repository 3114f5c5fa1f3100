/*
 * Holds the ordered rank assets and answers which rank unlocks a given skill. The answer comes
 * from a map built when the asset is enabled or, in override mode, from a scan of the ranks for an
 * override level.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "NewPioneerRanks", menuName = "Config/Levels/PioneerLevels")]
public class PioneerLevels : ScriptableObject
{
    public List<Rank> Levels;
    private Dictionary<Skill, int> skillsRequiredRanks;

    /// <summary>
    /// Every skill given as a rank reward maps to that rank's number, so the non-overridden lookup
    /// returns the rank rewarding a skill and 0 for any other skill.
    /// </summary>
    public void OnEnable()
    {
        skillsRequiredRanks = new Dictionary<Skill, int>();
        for (var i = 0; i < Levels.Count; i++)
        {
            // The runtime type must match exactly, so rewards whose type derives from
            // PlayerRewardSkill are not mapped.
            if (Levels[i] != null && Levels[i].Reward != null && Levels[i].Reward.GetType() == typeof(PlayerRewardSkill))
            {
                var skillReward = Levels[i].Reward as PlayerRewardSkill;
                // Ranks are numbered from 1, so list index 0 is rank 1. If a second rank rewards
                // the same skill, Add throws.
                skillsRequiredRanks.Add(skillReward.Skill, i + 1);
            }
        }
    }

    public int GetSkilLRequiredRankNumber(Skill skill, bool overridenRanks)
    {
        if (!overridenRanks)
        {
            // This reads the map that OnEnable built, so it only reflects the Levels list as it
            // was when the asset was enabled.
            if (skillsRequiredRanks.ContainsKey(skill))
            {
                return skillsRequiredRanks[skill];
            }
        }
        else
        {
            for (var i = 0; i < Levels.Count; i++)
            {
                if (Levels[i] != null && Levels[i].Reward != null && Levels[i].Reward.GetType() == typeof(PlayerRewardSkill))
                {
                    var skillReward = Levels[i].Reward as PlayerRewardSkill;
                    // Returns the override level of the first matching flagged rank, which is -1
                    // unless set. A skill with no match falls through to 0.
                    if (skillReward.Skill == skill && Levels[i].OverridesInfiniteLevel)
                    {
                        return Levels[i].LevelToOverride;
                    }
                }
            }
        }
        return 0;
    }
}
