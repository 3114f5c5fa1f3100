/*
 * Draws one cell of the daily sign-in grid: Init copies a DailyReward's frame, icon, checkmark,
 * amount and localized day label onto its UI elements. DailySignPanel later reads these same
 * elements back to fill its reward detail view, so the text set here is what the detail view
 * shows.
 */
using UnityEngine;
using UnityEngine.UI;


public class DailySignCard : MonoBehaviour
{
    public Image frame, icon, checker;
    public Text num, day;
    
    public void Init(DailyReward reward)
    {
        // A null frame keeps the sprite already on the Image, which on a reused card can be one
        // set by an earlier Init.
        if (reward.frame != null)
        {
            frame.sprite = reward.frame;
        }

        icon.sprite = reward.icon;
        checker.gameObject.SetActive(reward.isSigned);

        //为角色类或技能类的签到格子如果没有解锁显示【解锁】提示
        if (reward.type==DailyRewardType.Character )
        {
            if (GameData.Instance.getTokenCount(CharacterType.CHARACTER_GRENADE_LAUNCHER.ToString()) > 0)
                this.num.text = "+" + reward.count;
            else
                this.num.text = Localizer.Instance.getLocalizedText("UNLOCK");
        }

        else if (reward.type==DailyRewardType.Skill)
        {
            if (GameData.Instance.getTokenCount(SkillType.ORBITAL_STRIKE.ToString()) > 0)
                this.num.text = "+" + reward.count;
            else
                this.num.text = Localizer.Instance.getLocalizedText("UNLOCK");
        }
        else
        {
            this.num.text = "+" + reward.count;
        }
        // The localized DAY text is used as a format string, and the 1-based reward.day fills its
        // placeholder.
        day.text = string.Format(Localizer.Instance.getLocalizedText("DAY"), reward.day);
    }


    public void OnSigned(Sprite signedFrame)
    {
        frame.sprite = signedFrame;
        checker.gameObject.SetActive(true);
    }
}
