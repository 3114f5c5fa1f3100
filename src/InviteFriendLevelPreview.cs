/*
 * Fills in the level the player must reach before inviting (remote value, default 3), along with a
 * progress figure from GameData.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteFriendLevelPreview : MonoBehaviour
{
	public Text LevelProgressText;
	public Text LevelNumberText; 

	void Awake()
	{
		int levelRequirement = SWRVE.GetResourceAttribute("Features", "InvitePlayerLevelRequired", 3);
		LevelProgressText.text = GameData.Instance.GetExperienceToLevel(levelRequirement, -levelRequirement).ToString(); 
		LevelNumberText.text = levelRequirement.ToString();
	}
}
