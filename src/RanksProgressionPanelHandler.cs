/*
 * Drives the ranks progression panel. On start and on each later re-enable, it points the
 * progression scroll at the player's level relative to the current sector. A rank's info button
 * scrolls to that rank with animation, and a reward button shows or hides the shared reward hint
 * box. Scroll events are subscribed in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class RanksProgressionPanelHandler : MonoBehaviour
{
    public RanksProgressionScrollHandler ProgressionScrollHandler;
    public RankRewardHelpBoxHandler RewardHelpBoxHandler;
    public RankUpPanelHandler RankUpPanelHandler;
    public TutorialRankAchieved TutorialRankAchieved;
    public Text CurrentPlayerLevelValueTextRef;
    public GameObject CurrentPlayerExperienceMarker;
    public Text CurrentPlayerExperienceFlyerTextRef;

    /// <summary>
    /// Set at the end of Start. Unity runs the first OnEnable before Start, so the flag keeps that
    /// call from positioning the scroll a second time.
    /// </summary>
    bool initialized;

    #region Mono

    public void Awake()
    {
        ProgressionScrollHandler.RankInfoButtonClicked += onRankInfoButtonClicked;
        ProgressionScrollHandler.RankRewardButtonClicked += onRankRewardButtonClicked;
    }

    public void Start()
    {
        SetDisplayedRank(GetCorrectedPlayerLevel(),/*animate=*/false);
        initialized = true;
    }

    #endregion

    private int GetCorrectedPlayerLevel()
    {
        // For example, level 12 with a sector minimum of 10 gives 2. SetDisplayedRank clamps the
        // result later.
        return GameData.Instance.getPlayerLevel() - ProgressionScrollHandler.currentSector.min;
    }

    public void UpdateXpProgressMarker()
    {
        CurrentPlayerExperienceMarker.SetActive(true);
        CurrentPlayerExperienceFlyerTextRef.enabled = true;
        CurrentPlayerExperienceFlyerTextRef.text = GameData.Instance.GetExperience().ToString();
    }

    /// For showing achieved ranks as per actual player level. animate meaning positioning on the target item may be a gradual process
    public void SetDisplayedRank(int targetRankNumber, bool animate)
    {
        // The label shows the absolute player level, not the rank number passed in.
        CurrentPlayerLevelValueTextRef.text = GameData.Instance.getPlayerLevel().ToString();
        int ranksCount = GameData.Instance.getPioneerLevels().Levels.Count;
        // For example, 0 becomes 1, and 30 with 25 ranks becomes 25.
        targetRankNumber = Mathf.Clamp(targetRankNumber, 1, ranksCount);

        ProgressionScrollHandler.SetDisplayedRank(targetRankNumber, animate);
    }

    public void OnEnable()
    {
        if (initialized)
        {
            SetDisplayedRank(GetCorrectedPlayerLevel(), false);
        }

        RankUpPanelHandler.gameObject.SetActive(true);
    }

    void onRankRewardButtonClicked(LevelProgressHandler levelProgressHandler)
    {
        if (levelProgressHandler.DisplayedRank.Reward.GetHintDescription().Length > 0)
        {
            // The single help box is moved under the clicked reward's container without keeping
            // its world position. A reward with empty hint text hides the box instead.
            RewardHelpBoxHandler.transform.SetParent(levelProgressHandler.RewardContainer.transform, false);
            RewardHelpBoxHandler.Show(levelProgressHandler.DisplayedRank.Reward);
        }
        else
        {
            RewardHelpBoxHandler.gameObject.SetActive(false);
        }
    }

    private void onRankInfoButtonClicked(int rankNumber)
    {
        SetDisplayedRank(rankNumber, /*animate=*/true);
    }
}
