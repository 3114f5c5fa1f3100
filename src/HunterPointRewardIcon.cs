/*
 * Fills one reward icon. It sets the quantity text and shows only the child icon named after the
 * reward type. Chest rewards get the chest sprite, and card rewards show the sub-icon named after
 * the rarity.
 */
using UnityEngine;
using UnityEngine.UI;

public class HunterPointRewardIcon : MonoBehaviour
{
	[SerializeField]
	private RectTransform icons;

	[SerializeField]
	private Image highlight;

	[SerializeField]
	private Text text;

	public void Init(HunterPointsReward reward)
	{
		text.text = reward.quantity.ToString();
		// The quantity is hidden only for a single chest; a chest with quantity 2 or any other
		// type shows it.
		text.gameObject.SetActive(reward.type != HunterPointsRewardType.Chest || reward.quantity > 1);
		foreach (RectTransform icon in icons)
		{
			icon.gameObject.SetActive(icon.gameObject.name == reward.type.ToString());
			if (!icon.gameObject.activeSelf)
			{
				continue;
			}
			switch (reward.type)
			{
			case HunterPointsRewardType.Chest:
				if (reward.chest == null)
				{
					Debug.LogError("No chest set for chest reward!");
					// A chest reward without a chest hides the whole icon.
					base.gameObject.SetActive(value: false);
				}
				else
				{
					icon.GetComponent<Image>().overrideSprite = reward.chest.ChestIcon;
				}
				break;
			case HunterPointsRewardType.Card:
				{
					foreach (RectTransform item in icon)
					{
						item.gameObject.SetActive(item.gameObject.name == reward.rarity.ToString());
					}
					break;
				}
			}
		}
	}

	public void SetHighlight(bool value)
	{
		highlight.gameObject.SetActive(value);
	}
}
