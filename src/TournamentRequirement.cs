/// <summary>
/// Holds a tournament's join conditions, which Tournament.UpdateTournamentRequirement fills in, and
/// checks them against GameData. The player-level check applies only when PlayerLevelRequirement is
/// set. The skill check passes when MustFulfillRequirement is false or the skill id is unknown;
/// otherwise it needs the skill to be unlocked and at RequiredLevel.
/// </summary>
public class TournamentRequirement
{
    public string RequirementSkillId;
    public bool PlayerLevelRequirement;
    public int RequiredLevel;
    public bool MustFulfillRequirement;

    public TournamentRequirement()
    {
        RequirementSkillId = "";
        RequiredLevel = 0;
        MustFulfillRequirement = true;
        PlayerLevelRequirement = false;
    }

    public bool IsPlayerLevelRequirementFulfilled()
    {
        if (PlayerLevelRequirement)
        {
            int playerLevel = GameData.Instance.getPlayerLevel();
            int minLevel = GameData.Instance.GetMinimumLevelForEvents();
            if (playerLevel < minLevel)
            {
                return false;
            }
        }

        return true;
    }
    public bool IsRequirementFulfilled()
    {
        if (!MustFulfillRequirement)
        {
            return true;
        }
        
        if (!GameData.Instance.getSkills().SkillsDictionary.ContainsKey(RequirementSkillId))
        {
            return true;
        }
        
        Skill requirementSkill = GameData.Instance.getSkills().SkillsDictionary[RequirementSkillId];

        if (requirementSkill.IsLocked())
        {
            return false;
        }

        // The stored skill level counts from zero: a stored 2 counts as level 3, which meets a
        // RequiredLevel of 3.
        if (GameData.Instance.getSkillLevel(requirementSkill.Id) + 1 < RequiredLevel)
        {
            return false;
        }

        return true;
    }
}
