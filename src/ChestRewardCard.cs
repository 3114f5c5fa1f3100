/*
 * Fills one chest reward card from a DailyReward. Coin rewards get the coin background, title and
 * icon, while other rewards resolve to a weapon or a skill whose name and icon are shown. The
 * count is prefixed with X, so a count of 5 reads X5.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestRewardCard : MonoBehaviour
{
    public Text title;
    public Text num;
    public Image icon;
    public Image bg;
    public Sprite coinIcon;
    public Sprite skillBg;
    public Sprite weaponBg;
    public Sprite coinBg;

    private Skill skill;

    public void Init(DailyReward reward)
    {
        if (reward.type == DailyRewardType.Coin)
        {
            bg.sprite = coinBg;
            title.text = "金币";

            icon.sprite = coinIcon;
        }
        else
        {
            if (reward.IsWeapon())
            {
                skill = reward.GetWeapon();
                bg.sprite = weaponBg;
            }
            else
            {
                skill = reward.GetSkill();
                bg.sprite = skillBg;
            }

            title.text = skill.GetName() + "碎片";

            // Only this branch activates the icon, so a coin card relies on the icon's current
            // active state.
            icon.gameObject.SetActive(true);
            icon.sprite = skill.Icon;
        }

        num.text = "X" + reward.count;
    }
}
