/*
 * Serializable data for one day of the daily sign-in calendar. The type field decides which of
 * skill, weapon or cardLevel matters. DailySignPanel fills day, icon, frame and isSigned at
 * runtime before a card displays them.
 */
using UnityEngine;

[System.Serializable]
public class DailyReward
{
    public DailyRewardType type;
    public SkillType skill;
    public CharacterType weapon;
    public CardLevel cardLevel;
    public Sprite icon;
    public Sprite frame;
    public int count;
    public int maxCount;
    public int minCount;
    public int day;
    public bool isSigned;

    public bool IsWeapon()
    {
        return type == DailyRewardType.Character;
    }

    public Skill GetSkill()
    {
        return GameData.Instance.GetSkill(skill.ToString());
    }
    public Skill GetWeapon()
    {
        return GameData.Instance.GetSkill(weapon.ToString());
    }
    public int cost = 1000;
    public bool isCoinCost = true;
}
