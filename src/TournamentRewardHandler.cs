/*
 * Fills one reward row. SetRewards hides every reward slot, splits a comma-separated string into
 * CustomReward entries, shows the chest, gem, coin, key or trophy slot for each type found, and
 * keeps the parsed list for GetRewards. SetKeyIndex should come first, because key rewards take
 * their sprite and text colour from keysRewardConfig at _keyIndex. SetPromotionReward, called
 * after SetRewards, tints and shows the promotion badge. Each slot is the parent object of its
 * icon or text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TournamentRewardHandler : MonoBehaviour
{
    public Text headerText;
    public Image chestIcon;
    public Image keyIcon;
    public Text keysValue;
    public Text trophiesValue;
    public Text coinsValue;
    public Text gemsValue;
    public GameObject promotionReward;

    private List<CustomReward> _rewards;
    private int _keyIndex = 0;
    public void SetPromotionReward(int promotionLeagueIndex)
    {
        if (promotionReward == null)
        {
            return;
        }

        // Clamping keeps the index inside leaguesColors; with 5 colours, an index of 7 becomes 4.
        int colorIndex = Mathf.Clamp(promotionLeagueIndex, 0, LiveEventsController.Instance.leaguesColors.Count - 1);
        Color promotionColor = LiveEventsController.Instance.leaguesColors[colorIndex];
        foreach (Image image in promotionReward.GetComponentsInChildren<Image>())
        {
            image.color = promotionColor;
        }
        promotionReward.GetComponentInChildren<Text>().color = promotionColor;
        
        promotionReward.SetActive(true);
    }

    void SetKeyReward(int keyAmount)
    {
        keyIcon.sprite = LiveEventsController.Instance.keysRewardConfig[_keyIndex].keySprite;
        keysValue.color = LiveEventsController.Instance.keysRewardConfig[_keyIndex].textColor;
        keysValue.text = keyAmount.ToString();
        keysValue.transform.parent.gameObject.SetActive(true);
    }

    public void SetKeyIndex(int keyIndex)
    {
        // Example: a tileOrderValue of 0 gives -1, which is clamped to 0.
        _keyIndex = Mathf.Clamp(keyIndex, 0, LiveEventsController.Instance.keysRewardConfig.Length - 1); //sorta fail-safe
    }

    public void SetRewards(string rewardsString)
    {
        // Every slot is hidden first, so values set by an earlier SetRewards call on this row do
        // not stay visible.
        chestIcon.transform.parent.gameObject.SetActive(false);
        gemsValue.transform.parent.gameObject.SetActive(false);
        coinsValue.transform.parent.gameObject.SetActive(false);
        keysValue.transform.parent.gameObject.SetActive(false);
        trophiesValue.transform.parent.gameObject.SetActive(false);
        if (promotionReward)
        {
            promotionReward.SetActive(false);
        }

        _rewards = new List<CustomReward>();
        string[] rewardTexts = rewardsString.Split(',');
        // A type that appears twice overwrites the value in its slot, while every entry, including
        // types with no slot, is still added to _rewards.
        foreach (string rewardString in rewardTexts)
        {
            CustomReward customReward = new CustomReward(rewardString);
            switch (customReward.rewardType)
            {
                case RewardType.REWARD_CHEST:
                    TokenCurrencyChest tournamentChest =
                        Resources.Load<TokenCurrencyChest>(customReward.getChestFilename());
                    chestIcon.sprite = tournamentChest.ChestIcon;
                    chestIcon.transform.parent.gameObject.SetActive(true);
                    break;
                case RewardType.REWARD_GEMS:
                    gemsValue.text = customReward.encryptedAmount.ToString();
                    gemsValue.transform.parent.gameObject.SetActive(true);
                    break;
                case RewardType.REWARD_COINS:
                    coinsValue.text = customReward.encryptedAmount.ToString();
                    coinsValue.transform.parent.gameObject.SetActive(true);
                    break;
                case RewardType.REWARD_KEYS:
                    SetKeyReward((int) customReward.encryptedAmount);
                    break;
                case RewardType.REWARD_TROPHIES:
                    trophiesValue.text = customReward.encryptedAmount.ToString();
                    trophiesValue.transform.parent.gameObject.SetActive(true);
                    break;
            }

            _rewards.Add(customReward);
        }
    }


    public List<CustomReward> GetRewards()
    {
        return _rewards;
    }
}
