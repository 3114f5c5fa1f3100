/*
 * A config asset that holds references to characters, equipment, upgrade types and categories. It
 * also keeps a dictionary from Skill.Id to Skill, built by reflection. The dictionary is rebuilt
 * on OnValidate and on Awake, so edits in the Inspector and loads both refresh it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[CreateAssetMenu(fileName = "NewPioneerSkills", menuName = "Config/PioneerSkills")]
public class PioneerSkills : ScriptableObject
{
    /// <summary>
    /// Unity does not serialize Dictionary fields, so this map exists only after initialize has
    /// run.
    /// </summary>
    public Dictionary<string, Skill> SkillsDictionary = new Dictionary<string, Skill>();
    [Header("CHARACTERS")]
    public Skill CharacterAssaultRifle;
    public Skill CharacterShotgun;
    public Skill CharacterGrenadeLauncher;
    public Skill CharacterFlamethrower;
    public Skill CharacterMachineGun;
    public Skill CharacterShotgunSheriff;
    public Skill CharacterSanta;
    public Skill CharacterChinese;
    public Skill CharacterBlackMale;

    [Header("CHARACTERS UPGRADES")]
    public SkillUpgradeType IncreasedHealthUpgrade;
    public SkillUpgradeType LowHealthDamageIncreaseUpgrade;
    public SkillUpgradeType HealthRegenerationUpgrade;
    public SkillUpgradeType LifeLeechUpgrade;
    public SkillUpgradeType CooldownReductionForKillingUpgrade;
    public SkillUpgradeType MovementSpeedUpgrade;
    public SkillUpgradeType MachineGunUpgrade;
    public SkillUpgradeType PowerShotUpgrade;
    public SkillUpgradeType FreezeAuraUpgrade;
    public SkillUpgradeType BulletSpeedUpgrade;
    public SkillUpgradeType EnergyWeaponUpgrade;

    [Header("EQUIPMENT")]
    [Space(8)]
    public Skill Grenade;
    public Skill HealthPack;
    public Skill Turret;
    public Skill Minefield;
    public Skill FreezingGrenade;
    public Skill OrbitalStrike;
    public Skill Stimpack;
    public Skill Decoy;

    [Header("SKILL UPGRADE TYPES")]
    [Space(8)]
    public SkillUpgradeType DamageIncreaseUpgrade;
    public SkillUpgradeType HealIncreaseUpgrade;
    public SkillUpgradeType CooldownUpgrade;
    public SkillUpgradeType FasterHealingUpgrade;
    public SkillUpgradeType RadiusIncreaseUpgrade;
    public SkillUpgradeType ArmourIncreaseUpgrade;
    public SkillUpgradeType StrikesIncreaseUpgrade;
    public SkillUpgradeType CountIncreaseUpgrade;
    public SkillUpgradeType DurationIncreaseUpgrade;
    public SkillUpgradeType FreezeDurationUpgrade;
    public SkillUpgradeType SpeedIncreaseUpgrade;
    public SkillUpgradeType StatusEffectDpsIncreaseUpgrade;

    [Header("WEAPON UPGRADE TYPES")]
    [Space(8)]
    public SkillUpgradeType WeaponRange;
    public SkillUpgradeType WeaponDamage;
    public SkillUpgradeType WeaponInitialAmmo;

    [Header("SKILL CATEGORIES")]
    [Space(8)]
    public SkillCategory ActiveSkill;
    public SkillCategory CharacterSkill;


    protected virtual void OnValidate()
    {
        initialize();
    }

    protected virtual void Awake()
    {
        initialize();
    }

    private void initialize()
    {
        // Only public instance fields of exact type Skill that are not null are taken; the
        // SkillUpgradeType and SkillCategory fields are skipped.
        var skillFields = typeof(PioneerSkills).GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(x => x.GetValue(this) != null && x.FieldType == typeof(Skill)).ToList();

        // Cleared first so that repeated validation does not add the same keys twice.
        SkillsDictionary.Clear();
        for (int i = 0; i < skillFields.Count; i++)
        {
            var skill = (Skill)skillFields[i].GetValue(this);
            // Add throws if two Skill fields share an Id, which stops the rest of the loop.
            SkillsDictionary.Add(skill.Id, skill);
        }
    }
}
