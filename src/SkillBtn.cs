/*
 * Switches one skill-list button between its selected and unselected look: selected shows the
 * highlight sprite, gives the icon its sprite's native size, enlarges the label and hides the
 * cover.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

using UnityEngine.AI;


public class SkillBtn : MonoBehaviour {
	public SkillType type;
	
	public Image btnImage;
	public Sprite selected, unselected;
	
	public Image btnIcon;
	public Text uiName, lv;
	
	public Image cover;

	Vector2 iconSize;  
	
	/// <summary>
	/// The inspector icon size is saved so OnUnselected can restore it after SetNativeSize.
	/// </summary>
	void Start() {
		iconSize = btnIcon.rectTransform.sizeDelta;
	}

	public void OnSelected() {
		btnImage.sprite = selected;
		btnIcon.SetNativeSize();
		uiName.fontSize = 38;
		cover.gameObject.SetActive(false);
		AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
	}
	
	public void OnUnselected() {
		btnImage.sprite = unselected;
		btnIcon.rectTransform.sizeDelta = iconSize;
		uiName.fontSize = 30;
		cover.gameObject.SetActive(true);
	}
}
