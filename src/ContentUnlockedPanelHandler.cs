/*
 * Announces a newly unlocked skill. A 3D skill preview is built once in Awake, and the caller
 * passes the skill through SetSkill before activating the panel. OnEnable then fills the texts
 * from that skill. The continue button appears after one second, and closing the panel clears the
 * Android back action.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ContentUnlockedPanelHandler : MonoBehaviour
{
	public GameObject Skills3DPrefab;

	public GameObject RewardParent;

	public Text HeaderText;

	public Text NameText;

	public Text DescriptionText;

	public GameObject ContinueButton;

	private GameObject skillsParent;

	private Skill displayedSkill;

	private Skills3DPreview skills3DPreview;

	public void Awake()
	{
		// The preview is placed under RewardParent, moved to the UI layer, centred and scaled by
		// 220 on each axis.
		skillsParent = Object.Instantiate(Skills3DPrefab, RewardParent.transform);
		skillsParent.SetLayerRecursively(LayerMask.NameToLayer("UI"));
		skillsParent.transform.localScale = new Vector3(220f, 220f, 220f);
		skillsParent.transform.localPosition = new Vector3(0f, 0f, 0f);
		skills3DPreview = skillsParent.GetComponent<Skills3DPreview>();
	}

	private void OnEnable()
	{
		ContinueButton.SetActive(value: false);
		// displayedSkill must already be set through SetSkill; a null skill fails at the Category
		// lookup on the next line.
		skills3DPreview.SetSkill(displayedSkill);
		HeaderText.text = string.Format(Localizer.text("UNLOCKED"), Localizer.text(displayedSkill.Category.CategoryNameId));
		NameText.text = displayedSkill.GetName();
		DescriptionText.text = displayedSkill.GetDescription();
		// The continue button stays hidden for the first second, and the Android back button
		// closes the panel the same way the button does.
		StartCoroutine(delayedContinueEnable());
		GameData.Instance.setAndroidBackButtonAction(ContinueButtonClicked);
	}

	private IEnumerator delayedContinueEnable()
	{
		yield return CoroutineUtils.General.WaitFor1000Ms;
		ContinueButton.SetActive(value: true);
	}

	public void SetSkill(Skill skill)
	{
		displayedSkill = skill;
	}

	public void ContinueButtonClicked()
	{
		base.gameObject.SetActive(value: false);
		GameData.Instance.setAndroidBackButtonAction(null);
	}
}
