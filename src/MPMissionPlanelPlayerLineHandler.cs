/*
 * Fills one player row of a multiplayer mission panel with a name, a level label, four colors, and
 * a loading or loaded icon state.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPMissionPlanelPlayerLineHandler : MonoBehaviour
{

	public Text PlayerName;
	public Text PlayerLevel;
	public GameObject CheckmarkIcon;
	public GameObject LoadingIcon;

	public Image HighlightImage;
	public Image CorImage;
	public Image EndImage;

	public enum EIconType
	{
		ICON_LOADING,
		ICON_LOADED
	}

	/// <summary>
	/// Colors the row's own Image plus the three child images; GetComponent returns null if the
	/// row's GameObject has no Image.
	/// </summary>
	public void SetColors (Color MainObjectColor, Color HighLightColor, Color CorElementColor, Color EndElementColor)
	{
		this.gameObject.GetComponent<Image> ().color = MainObjectColor;
		HighlightImage.color = HighLightColor;
		CorImage.color = CorElementColor;
		EndImage.color = EndElementColor;

	}

	public void SetName (string Name)
	{
		PlayerName.text = Name;
	}

	public void SetLevel (int Level)
	{
		// Example: level 7 shows "LVL. 7".
		PlayerLevel.text = "LVL. " + Level;
	}

	/// <summary>
	/// Loading shows the spinner and hides the checkmark and level text; loaded does the reverse.
	/// Any other value changes nothing.
	/// </summary>
	public void SetIcon (EIconType Icon)
	{
		switch (Icon) {
		case EIconType.ICON_LOADING:
			CheckmarkIcon.SetActive (false);
			LoadingIcon.SetActive (true);
			PlayerLevel.gameObject.SetActive (false);
			break;
		case EIconType.ICON_LOADED:
			CheckmarkIcon.SetActive (true);
			LoadingIcon.SetActive (false);
			PlayerLevel.gameObject.SetActive (true);
			break;
		default:
			break;
		}
	}
}
