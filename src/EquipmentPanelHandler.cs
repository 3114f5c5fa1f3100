/*
 * Skills panel variant for equippable gear. It shows whether the selected skill is equipped and
 * enables the equip button only for an unlocked skill that is not equipped. The button opens a
 * slot picker popup. Equipping through the popup raises SkillEquipped, which runs refresh again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentPanelHandler : SkillsPanelHandler
{
	public DisableableButton EquipButton;

	public PopupSelectEquipSlot PopupSelectEquipSlot;

	public DisableableButton EqippedIndicator;

	public TutorialMinefieldEquip TutorialMinefieldEquip;

	protected override void Awake()
	{
		base.Awake();
		PopupSelectEquipSlot.SetMainCanvasRaycaster(GetComponentInParent<GraphicRaycaster>());
		PopupSelectEquipSlot.SkillEquipped += refresh;
	}

	protected override bool isSkillEquipped(Skill skill)
	{
		// Compares the enum names of the active skills with the skill's id string, so the id must
		// match an enum member name exactly.
		EquipmentIds[] activeSkills = GameData.Instance.getActiveSkills();
		string[] activeSkillsStrings = new string[activeSkills.Length];
		for (int i = 0; i < activeSkills.Length; i++)
		{
			activeSkillsStrings[i] = activeSkills[i].ToString();
		}
		return activeSkillsStrings.Contains(skill.Id);
	}

	public override void refresh()
	{
		base.refresh();
		// Before initialization, only the base refresh runs.
		if (isInitialized)
		{
			bool isEquipped = isSkillEquipped(selectedSkill);
			EquipButton.gameObject.SetActive(!isEquipped);
			EqippedIndicator.gameObject.SetActive(isEquipped);
			EquipButton.SetState(!isEquipped && !selectedSkill.IsLocked());
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public void EquipButtonClicked()
	{
		PopupSelectEquipSlot.SetSkill(selectedSkill);
		PopupSelectEquipSlot.gameObject.SetActive(value: true);
	}

	protected override void startContextualTutorial()
	{
		// The minefield equip tutorial starts only if it was never completed, a tutorial object is
		// assigned, and the minefield skill is unlocked.
		if (!GameData.Instance.tutorialMinefieldEquipCompleted && TutorialMinefieldEquip != null && !GameData.Instance.getSkills().Minefield.IsLocked())
		{
			TutorialMinefieldEquip.IsInsideGearsPanel = true;
			TutorialMinefieldEquip.gameObject.SetActive(value: true);
		}
	}
}
