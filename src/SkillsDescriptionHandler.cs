/*
 * Shows the name and description of a skill, updating the texts only when a different skill is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillsDescriptionHandler : MonoBehaviour
{
    public Text HeaderText;
    public Text DescriptionText;
    
    private Skill skill;

    public void SetSkill(Skill skill)
    {
        if (this.skill != skill)
        {
            this.skill = skill;
            refresh();
        }
    }

    private void refresh()
    {
        HeaderText.text = skill.GetName();
        DescriptionText.text = skill.GetDescription();
    }
}
