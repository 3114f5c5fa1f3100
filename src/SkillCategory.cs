/*
 * Config asset grouping skills: it gives the resource key prefix Skill uses for remote values and
 * a localized display name.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "NewSkillCategory", menuName = "Config/SkillCategory" )]
public class SkillCategory : ScriptableObject
{
	public string ResourcePrefix;
	public float IconScale;
	public string CategoryNameId;

	public string GetCategoryName()
	{
		return Localizer.text( CategoryNameId );
	}
}
