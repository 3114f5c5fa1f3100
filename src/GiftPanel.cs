/*
 * Shows one server activity's rewards and claims them. Init resets the view, then fills the coin
 * and gem texts and reuses or creates skill cards for each reward. OnGetBtn asks the server to
 * grant the activity. On success it applies each reward through GetReward, collecting Card and
 * Chest rewards into ChestOpeningPanel before showing it. currentActivity, set by Init, must be
 * set before OnGetBtn runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class GiftPanel : MonoBehaviour
{
    public Text coin;
    public Text gem;
    public SkillCardHandler card;
    public Transform cardPanel;

    public Button getBtn;

    public TokenCurrencyChest smallChestConfig;
    public TokenCurrencyChest mediumChestConfig;
    public TokenCurrencyChest bigChestConfig;
    public TokenCurrencyChest giftChestConfig;

    public ChestOpeningPanelHandler ChestOpeningPanel;

    private List<SkillCardHandler> cards = new List<SkillCardHandler>();
    private ZalviToServer.Activity currentActivity;
    public void Init(ZalviToServer.Activity activity)
    {
        currentActivity = activity;
        coin.gameObject.SetActive(false);
        gem.gameObject.SetActive(false);
        cardPanel.gameObject.SetActive(false);

        // Only status 1 activities can be claimed.
        getBtn.gameObject.SetActive(activity.status == 1);

        // Pooled cards are hidden first; the rewards below turn back on the ones they reuse.
        if (cards.Count > 0)
        {
            cards.ForEach(obj =>
            {
                obj.gameObject.SetActive(false);
            });
        }

        // i counts every reward, not just card rewards, so a card is reused only when the pool is
        // longer than the reward's position; e.g. with one pooled card, a Skill reward at position
        // 1 creates a second card.
        int i = 0;

        foreach (var item in activity.rewards)
        {
            if (cards.Count > i)
            {
                InitReward(item, cards[i]);
            }
            else
            {
                InitReward(item);
            }
            i++;
        }
    }

    private void InitReward(ZalviToServer.ActivityReward reward, SkillCardHandler oldCard = null)
    {
        // category is cast straight to DailyRewardType; type is cast to CharacterType or SkillType
        // depending on it.
        DailyRewardType rewardType = (DailyRewardType)reward.category;

        switch (rewardType)
        {
            case DailyRewardType.Coin:
                coin.gameObject.SetActive(true);
                coin.text = reward.count + "";
                break;
            case DailyRewardType.Gem:
                gem.gameObject.SetActive(true);
                gem.text = reward.count + "";
                break;
            case DailyRewardType.Character:
                cardPanel.gameObject.SetActive(true);
                if (oldCard != null)
                {
                    SetCard(oldCard, GetCharacter((CharacterType)reward.type), reward.count);
                }
                else
                {
                    var card = Instantiate(this.card, cardPanel);
                    SetCard(card, GetCharacter((CharacterType)reward.type), reward.count);
                    cards.Add(card);
                }
                break;
            case DailyRewardType.Skill:
                cardPanel.gameObject.SetActive(true);
                if (oldCard != null)
                {
                    SetCard(oldCard, GetSkill((SkillType)reward.type), reward.count);
                }
                else
                {
                    var card = Instantiate(this.card, cardPanel);
                    SetCard(card, GetSkill((SkillType)reward.type), reward.count);
                    cards.Add(card);
                }
                break;
            // Card and Chest rewards have no preview here; they show up only as chests after
            // claiming.
            case DailyRewardType.Card:
            case DailyRewardType.Chest:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException when the enum name has no entry.
    /// </summary>
    private Skill GetSkill(SkillType skill)
    {
        return GameData.Instance.getSkills().SkillsDictionary[skill.ToString()];
    }

    /// <summary>
    /// Characters are looked up in the same skills dictionary by their CharacterType name.
    /// </summary>
    private Skill GetCharacter(CharacterType skill)
    {
        return GameData.Instance.getSkills().SkillsDictionary[skill.ToString()];
    }

    private void SetCard(SkillCardHandler cardHandlers, Skill skill, int count)
    {
        cardHandlers.setSkill(skill);
        cardHandlers.SetMultipleAmount(count);
        // Cards are shown at 80 percent scale.
        cardHandlers.transform.localScale = Vector3.one * 0.8f;
        cardHandlers.gameObject.SetActive(true);
    }

    public void OnGetBtn()
    {
        // Hidden while the request is pending so the reward cannot be claimed twice; it returns on
        // a nonzero ret or a failed request.
        getBtn.gameObject.SetActive(false);
        ZalviToServer.inst.GetActivityReward(currentActivity.activityid, new Action<ZalviToServer.GetActivityRewardRet>((ZalviToServer.GetActivityRewardRet ret) =>
        {
            if (ret.ret == 0)
            {
                // A fresh list per claim, so chests from an earlier claim are not opened again.
                ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>();
                foreach (var item in currentActivity.rewards)
                {
                    GetReward(item);
                }
                // Refreshes the top bar after coins and gems are added.
                TopNaviBar.inst.Refresh();
                if (ChestOpeningPanel.ChestsConfigs.Count > 0)
                    ChestOpeningPanel.gameObject.SetActive(true);
                // After a successful claim the gift button and this panel close.
                GiftNaviBar.inst.giftBtn.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
            else
            {
                getBtn.gameObject.SetActive(true);
            }
        }), () =>
        {
            getBtn.gameObject.SetActive(true);
        });
    }

    private void GetReward(ZalviToServer.ActivityReward reward)
    {
        switch ((DailyRewardType)reward.category)
        {
            case DailyRewardType.Coin:
                // Coins and gems are credited with the ActivityGift source tag.
                GameData.Instance.addCoins(reward.count, "ActivityGift", true, null, true);
                break;
            case DailyRewardType.Gem:
                GameData.Instance.addGems(reward.count, "ActivityGift", true, null, true);
                break;
            case DailyRewardType.Card:
                // Card rewards retune giftChestConfig to one rarity: type 1 is all common, 2 is
                // all rare, and any other value is all epic; the first scaling tier's token total
                // becomes count.
                if (reward.type == 1)
                {
                    giftChestConfig.CommonTokenFrequency = 1f;
                    giftChestConfig.RareTokenFrequency = 0;
                    giftChestConfig.EpicTokenFrequency = 0;
                }
                else if (reward.type == 2)
                {
                    giftChestConfig.CommonTokenFrequency = 0;
                    giftChestConfig.RareTokenFrequency = 1f;
                    giftChestConfig.EpicTokenFrequency = 0;
                }
                else
                {
                    giftChestConfig.CommonTokenFrequency = 0;
                    giftChestConfig.RareTokenFrequency = 0;
                    giftChestConfig.EpicTokenFrequency = 1f;
                }
                giftChestConfig.RewardsScalling[0].TotalTokenAmount = reward.count;
                ChestOpeningPanel.ChestsConfigs.Add(giftChestConfig);
                break;
            case DailyRewardType.Chest:
                // Chest type 3 is big, 2 is medium, and anything else is small.
                if (reward.type == 3)
                {
                    ChestOpeningPanel.ChestsConfigs.Add(bigChestConfig);
                }
                else if (reward.type == 2)
                {
                    ChestOpeningPanel.ChestsConfigs.Add(mediumChestConfig);
                }
                else
                {
                    ChestOpeningPanel.ChestsConfigs.Add(smallChestConfig);
                }
                break;
            case DailyRewardType.Skill:
                // Tokens are added either way; when the player held none, the skill is also
                // recorded in both bought lists.
                if (GameData.Instance.getTokenCount(((SkillType)reward.type).ToString()) > 0)
                {
                    GameData.Instance.addTokens(((SkillType)reward.type).ToString(), reward.count);
                }
                else
                {
                    GameData.Instance.addTokens(((SkillType)reward.type).ToString(), reward.count);
                    GameData.Instance.AddBoughtSkillId(((SkillType)reward.type).ToString());
                    GameData.Instance.AddBoughtBeforeUnlockSkillId(((SkillType)reward.type).ToString());
                }
                break;
            case DailyRewardType.Character:
                // Characters follow the same rule and are stored in the skill id lists under their
                // CharacterType name.
                if (GameData.Instance.getTokenCount(((CharacterType)reward.type).ToString()) > 0)
                {
                    GameData.Instance.addTokens(((CharacterType)reward.type).ToString(), reward.count);
                }
                else
                {
                    GameData.Instance.addTokens(((CharacterType)reward.type).ToString(), reward.count);
                    GameData.Instance.AddBoughtSkillId(((CharacterType)reward.type).ToString());
                    GameData.Instance.AddBoughtBeforeUnlockSkillId(((CharacterType)reward.type).ToString());
                }
                break;
            default:
                break;
        }
    }

    public void OnCloseBtn()
    {
        gameObject.SetActive(false);
    }
}
