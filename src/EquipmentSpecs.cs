using UnityEngine;

[System.Serializable]
public class EquipmentSpecs : IListItem<EquipmentIds> {
    /// <summary>
    /// The skill asset of this gear; its upgrades can replace the cooldown and duration below.
    /// </summary>
    public Skill Skill;
    [Tooltip("Seconds before the gear can be used again, unless the skill has a cooldown upgrade")]
    public float Cooldown;
    [Tooltip("Seconds the placed gear lasts, unless the skill has a duration upgrade")]
    public float Duration;
    [Tooltip("Seconds between use and activation")]
    public float ActivationDelay;
    [Tooltip("How many instances can be in use at once")]
    public int NumberOfUses = 1;

    [Header("Placement")]
    public bool Aimable;
    [Tooltip("Thrown from the player to the target instead of placed at the target")]
    public bool ThrowableFromTo;
    [Tooltip("Distance in front of the player used when there is no target")]
    public float SkillPlacementRange;
    public bool CanBePlacedAtPlayerPosition;
    public bool FindsClosestEnemyOnAutoAim;

    /// <summary>
    /// A cooldown upgrade on the skill replaces the base Cooldown, as a duration upgrade replaces
    /// Duration in SkillSlot.init.
    /// </summary>
    public float GetCooldown() {
        SkillUpgradeType cooldownUpgrade = GameData.Instance.getSkills().CooldownUpgrade;
        if (Skill != null && cooldownUpgrade != null && Skill.HasUpgradeType(cooldownUpgrade)) {
            return Skill.GetSkillValue(cooldownUpgrade);
        }
        return Cooldown;
    }
}
