/*
 * Lets the player pick which equip slot receives a skill. SetSkill and SetMainCanvasRaycaster must
 * be called before the popup is enabled. OnEnable fills each slot button with its current skill
 * and blocks the main canvas. A slot click stores the skill, closes the popup and raises
 * SkillEquipped.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupSelectEquipSlot : MonoBehaviour
{
    public List<EquipSlotButton> EquipSlotButtons;

    public Text SelectSlotText;
    public Text GearTitle;

    GraphicRaycaster mainCanvasGraphicRaycaster;
    Skill skill;

    public event Action SkillEquipped;

    protected virtual void Awake()
    {
        for (int i = 0; i < EquipSlotButtons.Count; i++)
        {
            // Copied on each iteration so each listener keeps its own slot index instead of the
            // final loop value.
            var index = i;
            EquipSlotButtons[i].GetComponentInChildren<Button>().onClick.AddListener(() => equipSkill(index));
        }
    }

    public void SetSkill(Skill skill)
    {
        this.skill = skill;
    }

    protected virtual void equipSkill(int slotId)
    {
        // The skill's string id is mapped to an equipment id before being stored in the chosen
        // slot, and the popup closes before SkillEquipped fires.
        EquipmentIds equipmentSpecsId = ListConfig<EquipmentSpecs, EquipmentIds>.getIdByStringId(skill.Id);
        GameData.Instance.setActiveSkill(slotId, equipmentSpecsId);
        ClosePopup();
        if(SkillEquipped != null)
        {
            SkillEquipped.Invoke();
        }
    }

    public void SetMainCanvasRaycaster(GraphicRaycaster mainCanvasGraphicRaycaster)
    {
        this.mainCanvasGraphicRaycaster = mainCanvasGraphicRaycaster;
    }

    protected virtual void OnEnable()
    {
        // The active-skill array needs at least one entry per slot button.
        EquipmentIds[] activeSkills = GameData.Instance.getActiveSkills();
        for(int i = 0; i < EquipSlotButtons.Count; i++)
        {
            Skill activeSkillInGame = ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(activeSkills[i]).Skill;
            EquipSlotButtons[i].SetSkill(activeSkillInGame);
        }
        GearTitle.text = skill.GetName();
        SelectSlotText.text = $"{Localizer.Instance.getLocalizedText("EQUIP_GEAR_DESCRIPTION")}";
        GameData.Instance.setAndroidBackButtonAction(ClosePopup);
        // Blocks clicks on the main canvas while the popup is open; OnDisable turns them back on.
        mainCanvasGraphicRaycaster.enabled = false;
    }

    protected virtual void OnDisable()
    {
        mainCanvasGraphicRaycaster.enabled = true;
    }

    public void ClosePopup()
    {
        GameData.Instance.setAndroidBackButtonAction(null);
        gameObject.SetActive(false);
    }


}
