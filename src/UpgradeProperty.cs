/*
 * Fills one stat row for a skill upgrade: icon, short description, the current value and the
 * change the next level would bring, both scaled by the upgrade's display multiplier.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeProperty : MonoBehaviour
{
    public Image icon;
    public Text uiName, val, bonus;

    public void Init(Skill skill, SkillUpgrade data)
    {
        icon.sprite = data.UpgradeType.Icon;
        uiName.text = data.UpgradeType.GetShortDescription();
        float currentVal = skill.GetSkillValue(data.UpgradeType);

        // The "###0.##" format keeps up to two decimals: 0.1234 with a multiplier of 100 shows as
        // "12.34".
        string valStr = (currentVal * data.UpgradeType.DisplayedValueMultiplier).ToString("###0.##");
        if (data.UpgradeType.ValueDisplayFormat != "")
        {
            valStr = string.Format(data.UpgradeType.GetValueDisplayFormat(), valStr);
        }

        int currentSkillLv = GameData.Instance.getSkillLevel(skill.Id);
        float deltaValue = skill.GetSkillValue(data.UpgradeType, currentSkillLv + 1
            ) - currentVal;
        string deltaStr = (deltaValue * data.UpgradeType.DisplayedValueMultiplier).ToString("###0.##");
        // A zero change shows nothing; a positive one gets "+", a negative one keeps its own minus
        // sign.
        if (deltaValue == 0)
        {
            deltaStr = "";
        }
        else if (deltaValue > 0) {

            deltaStr = "+" + deltaStr;
        }

        val.text = valStr;
        bonus.text = deltaStr;
    }
}
