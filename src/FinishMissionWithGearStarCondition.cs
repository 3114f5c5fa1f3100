/*
 * Star condition requiring that the mission be finished with a given piece of gear at a minimum
 * level. setStarConditionValue parses a skill key followed by an optional level and resolves it to
 * an EquipmentIds entry. It fails immediately if the gear is unknown, inactive or below the
 * required level. Otherwise update grants success once all mandatory objectives are complete.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[CreateAssetMenu(fileName = "StarConditions", menuName = "Config/StarConditions/FinishMissionWithGear")]
public class FinishMissionWithGearStarCondition : StarConditionScript
{
	//Public

	public EquipmentIds gearID;
	public int gearLevel;

	// Methods

	public override void init(Image starIcon, Image progressFill, Text description)
	{
		base.init(starIcon, progressFill, description);
	}

	public override float getProgress()
	{
		return _failure ? 0.0f : 1.0f;
	}

	public override string getDescription()
	{
		EquipmentSpecs requiredGearSpec = ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(gearID);
		string weapon = requiredGearSpec.Skill.GetName();
		return  string.Format(Localizer.text("SC_FINISH_MISSION_WEAPON"), weapon, gearLevel);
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
		// Starts false, so an empty or unknown skill key fails the check below.
		bool levelIsRequired = false;
		string[] newValues = newValue.Split(' ');
		// Only the first space-separated token names the skill, and it is upper-cased before the
		// dictionary lookup.
		string gearToCheck = newValues[0].Trim().ToUpper();
		gearID = EquipmentIds.NONE;
		if (gearToCheck != "" && GameData.Instance.getSkills().SkillsDictionary.ContainsKey(gearToCheck))
		{
			Skill skill = GameData.Instance.getSkills().SkillsDictionary[gearToCheck];
			gearID = ListConfig<EquipmentSpecs, EquipmentIds>.getIdByStringId(skill.Id);
			gearLevel = 1;
			if (newValues.Length >= 2)
			{
				int.TryParse(newValues[1], out gearLevel);
			}
			// A locked skill counts as level 0 and an unlocked one as its stored level plus 1. For
			// example, stored level 2 gives 3, which meets a required level of 3 but not 4.
			levelIsRequired = ((skill.IsLocked() ? 0 : GameData.Instance.getSkillLevel(skill.Id) + 1) >= gearLevel);
		}
		// A result of -1 from isSkillActive also fails the condition, as does a gear id still at
		// NONE.
		if (gearID == EquipmentIds.NONE
			|| GameData.Instance.isSkillActive(gearID) == -1 || !levelIsRequired)
		{
			_failure = true;
			if (onFailure != null)
			{
				onFailure();
			}
		}

	}


}
