/*
 * Runs the daily sign-in screen. Init builds the card grid once, recomputes each reward's display
 * state from the saved signDay, and picks today's and tomorrow's cards; RefreshChest and
 * RefreshSign then set the buttons, the reward detail view and the three-day chest bar. Signing,
 * through OnGetBtn or the doubled OnWatchAdBtn path, grants todayReward via GetReward; OnSign then
 * advances signDay and the chest counter, stamps the server time, re-runs Init and saves. CanSign
 * compares that stamp with the server clock by calendar date, so signing is allowed once per day.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System;
public class DailySignPanel : MonoBehaviour
{
    /// <summary>
    /// Frame sprites chosen by JudgeFrame: signed for claimed days, goingToSign for the next
    /// claimable day, and epicSign for every seventh day.
    /// </summary>
    public Sprite signed, goingToSign, epicSign;
    public Sprite coin, gem, normalCard, rareCard, epicCard, missile, character;
    public Button signBtn, watchAdBtn;
    public Text gotTip;
    public Image rewardIcon;
    public Text rewardNum, rewardTitle, rewardDesc;
    public Image chestProgressBar,chestFillBar;
    public Text chestDayTip;
    public Button getChestBtn;
    public DailySignCard card;
    /// <summary>
    /// Each row receives seven card instances, and cards are matched to rewards by flat index, row
    /// by row.
    /// </summary>
    public Transform[] rows;
    public DailyReward[] rewards;
    public TokenCurrencyChest dailyChestConfig,cardChestConfig;
    public ChestOpeningPanelHandler ChestOpeningPanel;
    public GameObject infoPanel;

    public Image selectedFrame;
    public RectTransform selectedGlow;
    /// <summary>
    /// today is the card the sign button acts on, or the one just claimed. tomorrow is the card
    /// after it, and is null once no card follows.
    /// </summary>
    private DailySignCard selected, today, tomorrow;
    private DailyReward todayReward;
    private List<DailySignCard> allCards = new List<DailySignCard>();

    /// <summary>
    /// Number of days already claimed, which is also the zero-based index of the next reward to
    /// claim.
    /// </summary>
    private int signDay;

    /// <summary>
    /// Display copy of the saved chest progress, capped at 3 while the saved counter keeps growing.
    /// </summary>
    private int dailyChestProgress;
    
    void OnEnable()
    {
        Init();
    }

    public void Init()
    {
        // The count check keeps OnEnable from adding duplicate cards each time the panel reopens.
        // allCards must end up with at least rewards.Length cards, or the indexing below fails.
        if (allCards.Count == 0)
        {
            foreach (Transform row in rows)
            {
                for (int i = 0; i < 7; i++)
                {
                    allCards.Add(Instantiate(card, row));
                }
            }
        }

        this.signDay = GameData.Instance.Player.signDay;
        for (int i = 0; i < rewards.Length; i++)
        {
            rewards[i].day = i + 1;
            rewards[i].icon = GetIcon(rewards[i].type, rewards[i].cardLevel);
            rewards[i].frame = JudgeFrame(i);
            rewards[i].isSigned = i < this.signDay;
            allCards[i].gameObject.SetActive(true);
            allCards[i].Init(rewards[i]);
            
            // CanSign is true here: the next unclaimed reward, at index signDay, becomes today.
            if (CanSign())
            {
                if (i == this.signDay)
                {
                    today = allCards[i];
                    todayReward = rewards[i];
                    if (allCards.Count > i + 1)
                    {
                        tomorrow = allCards[i + 1];
                    }
                    else
                    {
                        tomorrow = null;
                    }
                }
            }
            else
            {
                // Already signed today: the card just claimed, at signDay-1, stays as today and
                // signDay is previewed as tomorrow. For example, with signDay 3 today is day 3
                // (index 2) and tomorrow is day 4 (index 3). This branch never sees signDay 0
                // because CanSign returns true then.
                if (i == this.signDay)
                {
                    today = allCards[i - 1];
                    todayReward = rewards[i - 1];
                    tomorrow = allCards[i];
                }
            }
            
        }
        
        // Once every reward has been claimed, the last card stays as today.
        if (this.signDay >= rewards.Length && rewards.Length > 0)
        {
            today = allCards[rewards.Length - 1];
            todayReward = rewards[rewards.Length - 1];
            tomorrow = null;
        }

        RefreshChest();
        RefreshSign();
        
    }

    private void RefreshSign()
    {
        // The sign button appears only when a claim is due and a reward remains. Otherwise the got
        // tip is shown and tomorrow's reward is previewed, falling back to today when no later
        // card exists.
        if (CanSign() && this.signDay < rewards.Length)
        {
            signBtn.gameObject.SetActive(true);
            gotTip.gameObject.SetActive(false);

            if (AdsManager.inst.IsAdsReady(AdsPos.DoubleReward))
            {
                watchAdBtn.gameObject.SetActive(true);
            }
            else
            {
                watchAdBtn.gameObject.SetActive(false);
            }

            RefreshReward(today);
        }
        else
        {
            signBtn.gameObject.SetActive(false);
            watchAdBtn.gameObject.SetActive(false);
            gotTip.gameObject.SetActive(true);
            if (tomorrow != null)
            {
                RefreshReward(tomorrow);
            }
            else
            {
                RefreshReward(today);
            }
            
        }
    }


    private void RefreshSelected()
    {
        // The comparison is by card reference. Picking today's card restores the sign controls,
        // and any other card shows its reward read-only.
        if (selected == today)
        {
            RefreshSign();
        }
        else
        {
            signBtn.gameObject.SetActive(false);
            watchAdBtn.gameObject.SetActive(false);
            gotTip.gameObject.SetActive(true);
            RefreshReward(selected);
        }
    }

    private void RefreshChest()
    {
        dailyChestProgress = Mathf.Min(GameData.Instance.Player.dailyChestProgress, 3);
        // For example, progress 2 gives a fill of 0.667 and the text "2/3 " plus the localized
        // DAYS word. At 3 the claim button replaces the bar.
        this.chestFillBar.fillAmount = dailyChestProgress / 3.0f;
        this.chestDayTip.text = dailyChestProgress + "/3 " + Localizer.Instance.getLocalizedText("DAYS");
        if (dailyChestProgress == 3)
        {
            this.getChestBtn.gameObject.SetActive(true);
            this.chestProgressBar.gameObject.SetActive(false);
        }
        else
        {
            this.getChestBtn.gameObject.SetActive(false);
            this.chestProgressBar.gameObject.SetActive(true);
        }
    }
    
    private Sprite GetIcon(DailyRewardType type, CardLevel level)
    {
        switch (type)
        {
            case DailyRewardType.Coin:
                return coin;
            case DailyRewardType.Gem:
                return gem;
            case DailyRewardType.Card:
                // Any level other than Normal or Rare falls through to the epic card sprite.
                if (level == CardLevel.Normal)
                {
                    return normalCard;
                }
                else if (level==CardLevel.Rare)
                {
                    return rareCard;
                }
                else
                {
                    return epicCard;
                }
            case DailyRewardType.Chest:
                // Chest rewards and unmatched types get no icon, so the card's icon sprite becomes
                // null.
                return null;
                case DailyRewardType.Skill:
                    return missile;
                case DailyRewardType.Character:
                    return character;
                
        }
        return null;
    }

    /// <summary>
    /// day is the zero-based reward index, not the 1-based day number.
    /// </summary>
    private Sprite JudgeFrame(int day)
    {
        if (day < this.signDay)
        {
            return signed;
        }

        if (day == this.signDay)
        {
            return goingToSign;
        }
        
        // Indices 6, 13, 20 and so on (day 7, 14, 21) get the epic frame. Other future days return
        // null, so the card keeps its existing frame.
        if ((day + 1) % 7 == 0)
        {
            return epicSign;
        }

        return null;
    }
    
    public void OnCardBtn(DailySignCard card)
    {
        selected = card;
        selectedFrame.gameObject.SetActive(true);
        selectedFrame.transform.position = selected.transform.position;
        selectedGlow.gameObject.SetActive(true);
        selectedGlow.transform.position = selected.transform.position;
        // Reparenting the glow to the card and making it the first sibling draws it behind the
        // card's other children, because Unity UI renders earlier siblings first.
        selectedGlow.transform.SetParent(selected.transform);
        selectedGlow.transform.SetAsFirstSibling();
        RefreshSelected();
    }

    private void RefreshReward(DailySignCard card)
    {
        // Values are copied from the card's UI rather than from reward data, so an "UNLOCK" label
        // on the card also appears here.
        rewardTitle.text = card.day.text + Localizer.Instance.getLocalizedText("REWARD");
        rewardIcon.sprite = card.icon.sprite;
        rewardNum.text = card.num.text;
        // The description shows only for today's card after it has been claimed.
        rewardDesc.gameObject.SetActive(today == card && !CanSign());
    }

    public void OnGetChestBtn()
    {
        GetChestReward();
        // Progress resets to 0 and is saved before the display refreshes, so the claim button
        // hides right away.
        GameData.Instance.Player.dailyChestProgress = 0;
        GameData.Instance.savePlayerData(true);
        this.RefreshChest();
    }

    //在可以领取宝箱的时候显示
    private void GetChestReward()
    {
        ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>() { this.dailyChestConfig };
        ChestOpeningPanel.gameObject.SetActive(true);
    }

    //签到
    public void OnGetBtn()
    {
        // GetReward must run first: OnSign calls Init, which moves todayReward on to the next day.
        GetReward();
        OnSign();
    }

    private void OnSign()
    {
        // Server time in milliseconds is added to 1970-01-01 08:00 and stored as a FILETIME.
        // CanSign rebuilds the same clock the same way and reads the stamp back with FromFileTime.
        DateTime startTime = new System.DateTime(1970, 1, 1, 8, 0, 0);
        DateTime serverTime = startTime.Add(TimeSpan.FromMilliseconds(ZalviToServer.inst.serverTime));
        GameData.Instance.Player.lastSignTime = serverTime.ToFileTime();
        // The chest counter increments without a cap, and RefreshChest caps it at 3 only for
        // display.
        GameData.Instance.Player.dailyChestProgress++;
        GameData.Instance.Player.signDay++;
        Init();
        TopNaviBar.inst.Refresh();
        GameData.Instance.savePlayerData(true);

    }
    
    /// <summary>
    /// multiply is 1 for a normal claim and 2 after a rewarded ad. For example, 500 coins become
    /// 1000.
    /// </summary>
    private void GetReward(int multiply = 1)
    {
        switch (todayReward.type)
        {
            case DailyRewardType.Coin:
                GameData.Instance.addCoins(todayReward.count * multiply, "DailySign", true,null,true);
                break;
            case DailyRewardType.Gem:
                GameData.Instance.addGems(todayReward.count * multiply, "DailySign", true,null,true);
                break;
            case DailyRewardType.Card:
                if (todayReward.cardLevel == CardLevel.Normal)
                {
                    // Setting one rarity's frequency to 1 and the others to 0 limits the drop to
                    // that rarity. cardChestConfig is changed in place, so each Card claim
                    // overwrites the previous settings.
                    cardChestConfig.CommonTokenFrequency = 1.0f;
                    cardChestConfig.RareTokenFrequency = 0.0f;
                    cardChestConfig.EpicTokenFrequency = 0.0f;
                }
                else if(todayReward.cardLevel==CardLevel.Rare)
                {
                    cardChestConfig.CommonTokenFrequency = 0.0f;
                    cardChestConfig.RareTokenFrequency = 1.0f;
                    cardChestConfig.EpicTokenFrequency = 0.0f;
                }
                else
                {
                    cardChestConfig.CommonTokenFrequency = 0.0f;
                    cardChestConfig.RareTokenFrequency = 0.0f;
                    cardChestConfig.EpicTokenFrequency = 1.0f;
                }
                // Only the first scaling entry gets the token amount, which is count times
                // multiply. Coins are zeroed so the chest grants cards alone.
                cardChestConfig.RewardsScalling[0].TotalTokenAmount=todayReward.count*multiply;
                ChestOpeningPanel.ChestsConfigs =new List<TokenCurrencyChest>(){cardChestConfig};
                cardChestConfig.CoinsAmount=0;
                ChestOpeningPanel.gameObject.SetActive(true);
                break;
            case DailyRewardType.Chest:
                dailyChestConfig.SetRewardsMultiplier(multiply);
                ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>() { this.dailyChestConfig };
                ChestOpeningPanel.gameObject.SetActive(true);
                break;
            case DailyRewardType.Skill:
                // Holders of ORBITAL_STRIKE tokens get a fixed 10 tokens times multiply (20 after
                // an ad), whatever reward.count says. Otherwise the skill is unlocked instead.
                if (GameData.Instance.getTokenCount(SkillType.ORBITAL_STRIKE.ToString())>0)
                {
                       GameData.Instance.addTokens(SkillType.ORBITAL_STRIKE.ToString(), 10*multiply);
                }
                else
                {
                    //解锁并添加到可用技能列表里
                    GameData.Instance.AddBoughtSkillId(SkillType.ORBITAL_STRIKE.ToString());
                    GameData.Instance.AddBoughtBeforeUnlockSkillId(SkillType.ORBITAL_STRIKE.ToString());
                }
                break;
            case DailyRewardType.Character:
                // Works the same way as the Skill case, but for CHARACTER_GRENADE_LAUNCHER.
                if (GameData.Instance.getTokenCount(CharacterType.CHARACTER_GRENADE_LAUNCHER.ToString())>0)
                {
                    GameData.Instance.addTokens(CharacterType.CHARACTER_GRENADE_LAUNCHER.ToString(), 10*multiply);
                }
                else
                {
                    //解锁并添加到可用技能列表里
                    GameData.Instance.AddBoughtSkillId(CharacterType.CHARACTER_GRENADE_LAUNCHER.ToString());
                    GameData.Instance.AddBoughtBeforeUnlockSkillId(CharacterType.CHARACTER_GRENADE_LAUNCHER.ToString());
                }
                break;
        }
    }

    private bool CanSign()
    {
        // The first sign-in has no stored stamp, so it is always allowed.
        if (this.signDay == 0)
        {
            return true;
        }
        DateTime startTime = new System.DateTime(1970, 1, 1, 8, 0, 0);

        DateTime serverTime = startTime + TimeSpan.FromMilliseconds(ZalviToServer.inst.serverTime);
        DateTime signTime = DateTime.FromFileTime(GameData.Instance.Player.lastSignTime);
        // Only the calendar date counts, not elapsed hours. A sign at 23:50 allows another at
        // 00:05.
        if (signTime.Day == serverTime.Day && signTime.Month == serverTime.Month && signTime.Year == serverTime.Year)
        {
            return false;
        }
        return true;
        
    }

    public void OnWatchAdBtn()
    {
        // Both buttons hide while the ad plays, so no second claim can start.
        signBtn.gameObject.SetActive(false);
        watchAdBtn.gameObject.SetActive(false);
        AdsManager.inst.PlayAds(AdsPos.DoubleReward, () =>
        {
            // After the ad, the doubled reward is granted before OnSign advances the day, for the
            // same reason as in OnGetBtn.
            GetReward(2);
            OnSign();
        }, () =>
        {
            // On this path only the plain sign button comes back, and the ad button stays hidden.
            signBtn.gameObject.SetActive(true);
            watchAdBtn.gameObject.SetActive(false);
        }, null);
        
    }

    public void OnCloseBtn()
    {
        gameObject.SetActive(false);
    }

    public void OnInfoBtn()
    {
        infoPanel.SetActive(true);
    }
}
