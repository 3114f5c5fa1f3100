/*
 * Lays out up to rewardContainers.Count reward slots along a fill bar and shows how many of them a
 * 0-to-1 progress value has reached. Rewards are added with addReward, which re-runs the layout
 * and then setProgress. clearRewards empties the list, hides checkmarks and particles and resets
 * progress. The getters sum or pick rewards between an already-won index and the number reached at
 * the last setProgress. scaleInReward plays a delayed pop-in with sound and particles for one
 * slot.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RewardProgressBar : MonoBehaviour
{
    /// <summary>
    /// One slot's scene references. archievedParticle and checkmark mark a reached reward, and
    /// RankPointsTextRef shows extra rank points only when ShowRankPoints is set.
    /// </summary>
    [System.Serializable]
    public class RewardContainer
    {
        public GameObject rewardContainer;
        public Image rewardBG;
        public Image rewardIcon;
        public Text rewardAmount;
        public GameObject archievedParticle;
        public GameObject checkmark;
        public bool ShowRankPoints;
        public Text RankPointsTextRef;
    }

    public Sprite rewardIconCoins;
    public Sprite rewardIconGems;
    public Sprite rewardIconRankPoints;

    public Image fillbar;

    public List<RewardContainer> rewardContainers;

    protected List<RewardItem> _rewards;

    protected float _progressBarWidth;
    protected float _rewardWidth;
    /// <summary>
    /// The last value passed to setProgress, unclamped. It is re-applied whenever the layout
    /// changes.
    /// </summary>
    protected float _progress;
    /// <summary>
    /// Count of rewards whose threshold the last setProgress reached. The reward getters stop at
    /// this index.
    /// </summary>
    protected int _numberOfGainedRewards;
    protected Material _shineMaterial;
    /// <summary>
    /// Guards the material swap in setProgress so it happens only after Awake has captured the
    /// shine material.
    /// </summary>
    private bool _shineMaterialInitialized;

    protected virtual void Awake()
    {
        _progressBarWidth = fillbar.GetComponent<RectTransform>().rect.size.x;
        // Every slot is taken to be as wide as the first one, and the bar width is fixed here, so
        // later resizing of either is not followed.
        _rewardWidth = rewardContainers[0].rewardContainer.GetComponent<RectTransform>().rect.size.x;
        // The first icon's material serves as the shine for every reached reward. Unreached icons
        // get a null material, which is the default one.
        _shineMaterial = rewardContainers[0].rewardIcon.material;
        _shineMaterialInitialized = true;
        clearRewards();
    }

    protected virtual void updateRewardList()
    {
        // Splits the bar space left after the slots into one gap per reward. A 600-wide bar with
        // three 100-wide slots gives a gap of 100.
        float gap = _rewards.Count > 0 ? (_progressBarWidth - _rewardWidth*_rewards.Count)/_rewards.Count : 0;

        for (int i = 0; i < rewardContainers.Count; i++)
        {
            rewardContainers[i].rewardContainer.SetActive(i < _rewards.Count);

            if (i < _rewards.Count)
            {
                var rect = rewardContainers[i].rewardContainer.GetComponent<RectTransform>();
                // Slot i sits at 1.13 gaps plus i times (gap + slot width). With gap 100 and width
                // 100 that places slots at 113, 313 and 513.
                rect.anchoredPosition = new Vector2(1.13f*gap + (gap + _rewardWidth)*i, rect.anchoredPosition.y);

                rewardContainers[i].rewardAmount.text = "x" + _rewards[i].rewardAmount.ToString();

                if (_rewards[i].rewardType == RewardType.REWARD_COINS)
                {
                    rewardContainers[i].rewardIcon.sprite = rewardIconCoins;
                }
                else if (_rewards[i].rewardType == RewardType.REWARD_GEMS)
                {
                    rewardContainers[i].rewardIcon.sprite = rewardIconGems;
                }
                else if (_rewards[i].rewardType == RewardType.REWARD_TROPHIES)
                {
                    // Rank point rewards show "+amount" instead of the "x amount" set above.
                    rewardContainers[i].rewardAmount.text = "+" + _rewards[i].rewardAmount;
                    rewardContainers[i].rewardIcon.sprite = rewardIconRankPoints;
                }
                else if (_rewards[i].rewardType == RewardType.REWARD_CHEST)
                {
                    rewardContainers[i].rewardIcon.sprite = _rewards[i].chest.ChestIcon;
                }
                
                // The default rank point value of -1 leaves this label untouched, as does any
                // value of zero or less.
                if (rewardContainers[i].ShowRankPoints && rewardContainers[i].RankPointsTextRef != null 
                                                       && _rewards[i].rewardRankPoints > 0)
                {
                    rewardContainers[i].RankPointsTextRef.gameObject.SetActive(true);
                    rewardContainers[i].RankPointsTextRef.text = $"+{_rewards[i].rewardRankPoints} {Localizer.text("RANK_POINTS")}";
                }
            }
        }

        setProgress(_progress);
    }

    private IEnumerator showRewardParticles(int rewardIndex, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        rewardContainers[rewardIndex].archievedParticle.SetActive(true);
    }

    /// <summary>
    /// Waits in real time, then pops the icon in from three times its size over 0.2 seconds with
    /// timeScale ignored, and shows the particles 0.2 seconds later.
    /// </summary>
    private IEnumerator scaleInRewardCoroutine(int rewardIndex, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        var rewardIconObject = rewardContainers[rewardIndex].rewardIcon.gameObject;
        rewardIconObject.SetActive(true);
        var originalScale = rewardIconObject.transform.localScale;
        rewardIconObject.transform.localScale = Vector3.one*3f;
        rewardIconObject.transform.DOScale(originalScale, 0.2f).SetEase(DOTweenModuleUtils.SpringFunction).SetUpdate(UpdateType.Normal, true);
        
        // After both lines, slots 0 and 1 play REWARD_INFLATED and every later slot plays
        // FINISH_REWARD_INFLATED.
        SoundIds sound = rewardIndex == 0 ? SoundIds.SOUND_COLLECT_COIN : SoundIds.FINISH_REWARD_INFLATED;
        sound = rewardIndex < 2 ? SoundIds.REWARD_INFLATED : sound;
        
        AudioManager.Instance.playSound(sound);
        StartCoroutine(showRewardParticles(rewardIndex, 0.2f));
    }

    /// <summary>
    /// Hides the icon and particles right away so nothing shows during the delay before the pop-in.
    /// </summary>
    public void scaleInReward(int rewardIndex, float delay)
    {
        rewardContainers[rewardIndex].rewardIcon.gameObject.SetActive(false);
        rewardContainers[rewardIndex].archievedParticle.SetActive(false);
        StartCoroutine(scaleInRewardCoroutine(rewardIndex, delay));
    }

    public void addReward(RewardType rewardType, int rewardAmount, TokenCurrencyChest chest, int RankPoints = -1)
    {
        _rewards.Add(new RewardItem(rewardType, rewardAmount, chest, RankPoints));
        updateRewardList();
    }

    public void checkmarkReward(int rewardIndex)
    {
        rewardContainers[rewardIndex].checkmark.SetActive(true);
    }

    /// <summary>
    /// Reward i is reached once progress is at least (i + 1) divided by the reward count, so the
    /// last reward needs full progress.
    /// </summary>
    public virtual void setProgress(float progress)
    {
        _progress = progress;
        _numberOfGainedRewards = 0;

        progress = Mathf.Clamp(progress, 0f, 1f);
        // The bar fills in two parts: progress scales only the space between slots, and each
        // reached slot adds its full width. With bar 600, slot 100, three rewards and progress
        // 0.7: 0.7 × 300 / 600 = 0.35, plus two reached slots × 1/6 gives about 0.683. With no
        // rewards the fill equals the clamped progress.
        float fillValue = progress*(_progressBarWidth - _rewards.Count*_rewardWidth)/_progressBarWidth;

        for (int i = 0; i < rewardContainers.Count && i < _rewards.Count; i++)
        {
            float rewardProgress = (1f + i)/_rewards.Count;
            if (progress >= rewardProgress)
            {
                fillValue += _rewardWidth/_progressBarWidth;
                _numberOfGainedRewards++;
            }

            rewardContainers[i].rewardBG.gameObject.SetActive(progress >= rewardProgress);

            if (_shineMaterialInitialized)
            {
                rewardContainers[i].rewardIcon.material = progress >= rewardProgress ? _shineMaterial : null;
            }

            // Once a slot's checkmark is on, for example through checkmarkReward, later calls no
            // longer change its particle or checkmark, and only clearRewards resets them.
            if (!rewardContainers[i].checkmark.activeSelf && rewardContainers[i].archievedParticle)
            {
                rewardContainers[i].archievedParticle.SetActive(progress >= rewardProgress);
                rewardContainers[i].checkmark.SetActive(progress >= rewardProgress);

            }
        }

        fillbar.fillAmount = fillValue;
    }

    public float getProgress()
    {
        return _progress;
    }

    public int getNumberOfGainedRewards()
    {
        return _numberOfGainedRewards;
    }

    public void clearRewards()
    {
        _rewards = new List<RewardItem>();
        for (int i = 0; i < rewardContainers.Count; i++)
        {
            if (rewardContainers[i].archievedParticle)
            {
                rewardContainers[i].archievedParticle.SetActive(false);
            }

            if (rewardContainers[i].checkmark)
            {
                rewardContainers[i].checkmark.SetActive(false);
            }
        }

        updateRewardList();
        setProgress(0f);
    }

    /// <summary>
    /// Adds up amounts of the given type at indexes from numberOfRewardsAlreadyWon up to the
    /// reached count. With 3 reached and 1 already won, indexes 1 and 2 are summed. An already-won
    /// count at or past the reached count returns 0.
    /// </summary>
    public int getRewardAmount(RewardType rewardType, int numberOfRewardsAlreadyWon)
    {
        int rewardAmount = 0;
        for (int i = numberOfRewardsAlreadyWon; i < _numberOfGainedRewards && i < _rewards.Count; i++)
        {
            if (_rewards[i].rewardType == rewardType)
            {
                rewardAmount += _rewards[i].rewardAmount;
            }
        }

        return rewardAmount;
    }

    public int getCoinsReward(int numberOfRewardsAlreadyWon)
    {
        return getRewardAmount(RewardType.REWARD_COINS, numberOfRewardsAlreadyWon);
    }

    public int getGemsReward(int numberOfRewardsAlreadyWon)
    {
        return getRewardAmount(RewardType.REWARD_GEMS, numberOfRewardsAlreadyWon);
    }
    
    public int getRankPointsReward(int numberOfRewardsAlreadyWon)
    {
        return getRewardAmount(RewardType.REWARD_TROPHIES, numberOfRewardsAlreadyWon);
    }

    /// <summary>
    /// Returns the first reached chest after the already-won rewards, or null if there is none.
    /// </summary>
    public TokenCurrencyChest getChestReward(int numberOfRewardsAlreadyWon)
    {
        for (int i = numberOfRewardsAlreadyWon; i < _numberOfGainedRewards && i < _rewards.Count; i++)
        {
            if (_rewards[i].rewardType == RewardType.REWARD_CHEST)
            {
                return _rewards[i].chest;
            }
        }

        return null;
    }

    public class RewardItem
    {
        public RewardType rewardType;
        public int rewardAmount;
        public TokenCurrencyChest chest;
        /// <summary>
        /// Rank points shown beside the reward. -1 by default, and only values above zero are
        /// displayed.
        /// </summary>
        public int rewardRankPoints;

        public RewardItem(RewardType type, int amount, TokenCurrencyChest tokenChest, int rankPoints = -1)
        {
            rewardType = type;
            rewardAmount = amount;
            chest = tokenChest;
            rewardRankPoints = rankPoints;
        }
    }
}
