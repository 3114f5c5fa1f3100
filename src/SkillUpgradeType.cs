/*
 * Config asset for a kind of skill upgrade. Its Id is derived from the asset name and serves as
 * the localization key for its short description. Its display format may embed a <lang>id</lang>
 * section, which GetValueDisplayFormat replaces with localized text. DisplayedValueMultiplier and
 * Icon are data for callers.
 */
using System.Text.RegularExpressions;
using UnityEngine;

[CreateAssetMenu( fileName = "NewSkillUpgradeType", menuName = "Config/SkillUpgradeType" )]
public class SkillUpgradeType : ScriptableObject
{
	public Sprite Icon;
	public string Id;
	public float DisplayedValueMultiplier = 1f;
	public string ValueDisplayFormat;

	public string GetShortDescription()
	{
		return Localizer.text( Id );
	}

	/// <summary>
	/// Replaces the first &lt;lang&gt;id&lt;/lang&gt; section with Localizer.text(id), leaving the
	/// text around it unchanged. For example, "+{0} &lt;lang&gt;SEC&lt;/lang&gt;" becomes "+{0} "
	/// followed by the localized text for SEC. A format without a start tag is returned unchanged.
	/// </summary>
	public string GetValueDisplayFormat()
	{
		string tagIdentifier = "<lang>";
		int tagIdentifierIndex = ValueDisplayFormat.IndexOf( tagIdentifier );
		if( tagIdentifierIndex >= 0 )
		{
			string endTagIdentifier = "</lang>";
			int endTagIdentifierIndex = ValueDisplayFormat.IndexOf( endTagIdentifier );
			string localizationId = ValueDisplayFormat.Substring( tagIdentifierIndex + tagIdentifier.Length, endTagIdentifierIndex - ( tagIdentifierIndex + tagIdentifier.Length ) );
			string localizedText = Localizer.text( localizationId );
			string valueFormatToReturn = ValueDisplayFormat.Remove( tagIdentifierIndex, endTagIdentifierIndex - tagIdentifierIndex + endTagIdentifier.Length );
			valueFormatToReturn = valueFormatToReturn.Insert( tagIdentifierIndex, localizedText );
			return valueFormatToReturn;
		}
		else
		{
			return ValueDisplayFormat;
		}
	}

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
		// Same scheme as Skill: CritChance becomes CRIT_CHANCE. It runs on validate and on awake,
		// so the Id follows the current asset name.
		Id = string.Join( "_", Regex.Split( this.name, @"(?<!^)(?=[A-Z])" ) ).ToUpper();
	}
}
