/*
 * Star condition requiring that the mission be finished with a given weapon at a minimum level.
 * setStarConditionValue reads a skill key and an optional level and maps the skill through its
 * character specs to a WeaponIds value. It fails at once if the active weapon differs or the level
 * is too low. Otherwise update grants success when all mandatory objectives are complete.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "StarConditions", menuName = "Config/StarConditions/FinishMissionWithWeapon")]
public class FinishMissionWithWeaponStarCondition : StarConditionScript
{
	//Public

	public WeaponIds requiredWeaponId;
	public int requiredWeaponLevel;

	// Methods

	public override void init(Image starIcon, Image progressFill, Text description)
	{
		base.init(starIcon, progressFill, description);
	}

	public override float getProgress()
	{
		return _failure ? 0.0f : 1;
	}

	public override string getDescription()
	{
		WeaponSpecs requiredWeaponSpec = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(requiredWeaponId);
		string weapon = requiredWeaponSpec.GetName();
		return string.Format(Localizer.text("SC_FINISH_MISSION_WEAPON"), weapon, requiredWeaponLevel);
	}

	public override void update()
	{
		if (!_failure && !_success && MissionController.Instance.AreAllMandatoryObjectivesCompleted())
		{
			_success = true;
			onSuccess();
		}
	}

	public override void setStarConditionValue(string newValue)
	{
		// Starts true, so with an empty or unknown key only the comparison of the active weapon
		// against the previous requiredWeaponId decides failure.
		bool levelIsRequired = true;
		string[] newValues = newValue.Split(' ');
		string weaponToCheck = newValues[0].Trim().ToUpper();
		if (weaponToCheck != "" && GameData.Instance.getSkills().SkillsDictionary.ContainsKey(weaponToCheck))
		{
			Skill skill = GameData.Instance.getSkills().SkillsDictionary[weaponToCheck];
			// The skill id is looked up as a character, and that character's WeaponIds field
			// supplies the required weapon.
			requiredWeaponId = ListConfig<CharacterSpecs, CharacterIds>.getSpecs(ListConfig<CharacterSpecs, CharacterIds>.getIdByStringId(skill.Id)).WeaponIds;
			requiredWeaponLevel = 1;
			if (newValues.Length >= 2)
			{
				// If the level token does not parse, TryParse sets requiredWeaponLevel to 0, which
				// any skill level meets.
				int.TryParse(newValues[1], out requiredWeaponLevel);
			}
			// Locked counts as level 0 and unlocked as stored level plus 1, so stored level 0
			// meets a requirement of 1.
			levelIsRequired = ((skill.IsLocked() ? 0 : GameData.Instance.getSkillLevel(skill.Id) + 1) >= requiredWeaponLevel);
		}

		if (GameData.Instance.getActiveWeapon().id != requiredWeaponId || !levelIsRequired)
		{
			_failure = true;
			if (onFailure != null)
			{
				onFailure();
			}
		}
	}
}
