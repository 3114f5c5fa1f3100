/*
 * One upgrade line of a skill: an upgrade type plus one value per level, read with the level
 * clamped into the list's range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SkillUpgrade
{
	public SkillUpgradeType UpgradeType;
	public List<float> Values;

	public float GetUpgradeValue( int level )
	{
		int clampedLevel = Mathf.Clamp( level, 0, Values.Count - 1 );
		return Values[clampedLevel];
	}
}
