/*
 * Shows one upgrade type of a skill: its icon, short description, current value and, optionally,
 * the change the next skill level brings. SetSkillUpgrade stores the pair and calls Refresh, which
 * can be called again later to re-read the values. Refresh needs both fields set first.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillUpgradeStatsHandler : MonoBehaviour
{
	public Image SkillIcon;
	public Text DescriptionText;
	public Text ValueText;
	public Text UpgradeBonusText;
	public bool DisplayUpgradeBonuses;
    
    private Skill skill;
	private SkillUpgradeType upgradeType;

	public void SetSkillUpgrade(Skill skill, SkillUpgradeType upgradeType)
	{
		this.upgradeType = upgradeType;
		this.skill = skill;
		Refresh();
	}

	public void Refresh()
	{
	    SkillIcon.sprite = upgradeType.Icon;
        DescriptionText.text = upgradeType.GetShortDescription();

	    float value = skill.GetSkillValue(upgradeType);
	    // "###0.##" keeps at most two decimals and drops trailing zeros, so 12.5 shows as "12.5"
	    // and 3 as "3".
	    string valueText = (value * upgradeType.DisplayedValueMultiplier).ToString("###0.##");

	    if (upgradeType.ValueDisplayFormat != "")
	    {
	        valueText = string.Format(upgradeType.GetValueDisplayFormat(), valueText);
	    }

	    ValueText.text = valueText;

	    UpgradeBonusText.gameObject.SetActive(DisplayUpgradeBonuses);

        if (DisplayUpgradeBonuses)
        {
            int skillLevel = GameData.Instance.getSkillLevel(skill.Id);
            // The bonus is the next-level value minus the current one; current 10 and next 12 give
            // 2, shown as "+2".
            float nextLevelValue = skill.GetSkillValue(upgradeType, skillLevel + 1) - value;
            string nextLevelValueText = (nextLevelValue * upgradeType.DisplayedValueMultiplier).ToString("###0.##");

            // An unchanged value shows an empty label instead of "+0", and a negative change keeps
            // its own minus sign without a "+".
            if (nextLevelValue == 0)
            {
                nextLevelValueText = "";
            }
            else
            {
                if (nextLevelValue > 0)
                {
                    nextLevelValueText = "+" + nextLevelValueText;
                }
                if (upgradeType.ValueDisplayFormat != "")
                {
                    nextLevelValueText = string.Format(upgradeType.GetValueDisplayFormat(), nextLevelValueText);
                }
            }

            UpgradeBonusText.text = nextLevelValueText;
        }
	}
}
