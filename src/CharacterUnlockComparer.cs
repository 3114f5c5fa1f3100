using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sorts by required rank ascending, but a skill not unlocked by profile level is treated as
/// greater once the rank test has not already decided. When both skills are not unlocked by profile
/// level and share a rank, they compare as equal.
/// </summary>
public class CharacterUnlockComparer : IComparer<Skill> {
    public int Compare (Skill first, Skill second) {
        int rankFirst = first.GetRequiredRankNumber ();
        int rankSecond = second.GetRequiredRankNumber ();

        if (rankFirst > rankSecond || (rankFirst == rankSecond && !first.UnlockedByProfileLevel && second.UnlockedByProfileLevel)) {
            return 1;
        } else if (rankFirst < rankSecond || (rankFirst == rankSecond && first.UnlockedByProfileLevel && !second.UnlockedByProfileLevel)) {
            return -1;
        }
        return 0;
    }
}
