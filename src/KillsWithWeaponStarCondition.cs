/*
 * Star condition requiring a number of AI kills while a particular weapon at a minimum level is
 * active. setStarConditionValue validates a three-part value and fails immediately if the value is
 * malformed or if the active weapon or its level does not match. Otherwise each LevelController AI
 * kill event increments a counter and updates the progress bar. When the minimum is reached, the
 * handler unsubscribes and success fires.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "StarConditions", menuName = "Config/StarConditions/KillsWithWeaponStarCondition")]
public class KillsWithWeaponStarCondition : StarConditionScript
{
	//Public

	public WeaponIds requiredWeaponId;
	public int requiredWeaponLevel = 1;
	public int minimumKills = 1;

	// Private

	private int _kills;

	// Methods

	public override void init(Image starIcon, Image progressFill, Text description)
	{
		base.init(starIcon, progressFill, description);
		// Kills arriving before setStarConditionValue are effectively discarded, because that
		// method resets the counter to 0.
		LevelController.Instance.AIKillCallback += addAIKill;
	}

	public override float getProgress()
	{
		// Example: 3 kills against a minimum of 4 gives 0.75; the result is capped at 1.
		return Mathf.Min((_kills / (float)minimumKills), 1);
	}

	public override string getDescription()
	{
		WeaponSpecs requiredWeaponSpec = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(requiredWeaponId);
		return string.Format(Localizer.text("STARS_DEFEAT_ENEMIES_WITH_WEAPON"), minimumKills, requiredWeaponSpec.GetName(), requiredWeaponLevel);
	}

	private void addAIKill()
	{
		// Once the condition has settled either way, later kills are ignored.
		if (_failure || _success)
		{
			return;
		}

		_kills++;
		progressFillImage.fillAmount = getProgress();
		if(_kills >= minimumKills)
		{
			LevelController.Instance.AIKillCallback -= addAIKill;
			_success = true;
			onSuccess();
		}
	}

	public override void setStarConditionValue(string newValue)
	{
		// The counter is reset before validation, so a failed value still starts from zero kills.
		_kills = 0;
		if (!CheckStarConditionValues(newValue))
		{
			_failure = true;
			if (onFailure != null)
			{
				onFailure();
			}
		}
	}

	private bool CheckStarConditionValues(string newValue)
	{
		// 0 -> Weapon
		// 1 -> Level of the weapon
		// 2 -> Min. Kills
		string[] values = newValue.Split(' ');
		// All three tokens are required, separated by single spaces; fewer tokens fail the whole
		// condition.
		if (values.Length < 3)
		{
			return false;
		}

		string weaponNameToCheck = values[0].Trim();
		weaponNameToCheck = weaponNameToCheck.ToUpper();

		if (weaponNameToCheck == "" || !GameData.Instance.getSkills().SkillsDictionary.ContainsKey(weaponNameToCheck))
		{
			Debug.LogWarning("KillsWithWeaponStarCondition weaponName set Wrong: " + weaponNameToCheck);
			return false;
		}

		Skill skill = GameData.Instance.getSkills().SkillsDictionary[weaponNameToCheck];
		string weaponId = skill.Id;
		// The skill id is resolved directly as a weapon id, unlike the character lookup used
		// elsewhere.
		requiredWeaponId = ListConfig<WeaponSpecs, WeaponIds>.getIdByStringId(weaponId);

		if (!int.TryParse(values[1], out requiredWeaponLevel))
		{
			Debug.LogWarning("KillsWithWeaponStarCondition requiredWeaponLevel set Wrong: " + values[1]);
			return false;
		}

		if (!int.TryParse(values[2], out minimumKills))
		{
			Debug.LogWarning("KillsWithWeaponStarCondition minimumKills set Wrong: " + values[2]);
			return false;
		}

		// A kill count of 0 is raised to 1, which keeps getProgress from dividing by zero and
		// means at least one kill is needed.
		if (minimumKills == 0)
		{
			minimumKills = 1;
		}

		if (GameData.Instance.getActiveWeapon().id != requiredWeaponId)
		{
			return false;
		}

		// Locked skills count as level 0 and unlocked ones as stored level plus 1; stored level 1
		// therefore meets a required level of 2.
		if ((skill.IsLocked() ? 0 : GameData.Instance.getSkillLevel(skill.Id) + 1) < requiredWeaponLevel)
		{
			return false;
		}

		return true;
	}
}
