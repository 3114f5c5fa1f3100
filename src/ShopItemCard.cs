/*
 * Fills a shop card from a DailyReward. Whether the reward is a weapon decides the card and button
 * sprites and which skill object supplies the name and icon. The card then shows the count, title,
 * currency icon and price.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemCard : MonoBehaviour
{
    [SerializeField] public Image card;
    [SerializeField] public Sprite weaponCard;
    [SerializeField] public Sprite skillCard;

    [SerializeField] public Text num;

    [SerializeField] public Text title;

    [SerializeField] public Image icon;

    [SerializeField] public Sprite coin;
    [SerializeField] public Sprite diamond;

    [SerializeField] public Button btn;
    [SerializeField] public Image priceUnit;
    [SerializeField] public Sprite weaponBtn;
    [SerializeField] public Sprite skillBtn;
    [SerializeField] public Text price;
    [HideInInspector] public DailyReward reward;
    [HideInInspector] public Skill skill;

    public void Init(DailyReward item)
    {
        reward = item;
        if (reward.IsWeapon())
        {
            // The weapon is kept in the same skill field, so the title and icon code below serve
            // both cases.
            skill = reward.GetWeapon();
            this.card.sprite = this.weaponCard;
            this.btn.image.sprite = this.weaponBtn;
        }
        else
        {
            skill = reward.GetSkill();
            this.card.sprite = this.skillCard;
            this.btn.image.sprite = this.skillBtn;
        }

        // A count of 5 displays as "x5".
        this.num.text = $"x{this.reward.count}";
        this.title.text = skill.GetName() + "碎片";
        this.icon.sprite = skill.Icon;

        // A coin sprite is shown when isCoinCost is true; otherwise the diamond sprite is shown.
        this.priceUnit.sprite = this.reward.isCoinCost ? this.coin : this.diamond;
        this.price.text = $"{this.reward.cost}";
    }
}
