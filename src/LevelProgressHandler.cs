/*
 * Drives one row of a rank-progression list. SetDisplayedRank picks a Rank, either from the fixed
 * pioneer level list (sector index 0) or from the infinite list, which it cycles through by
 * modulo. It then derives a 1-based level number, writes it into the texts and object names, and
 * calls refreshApperance. refreshApperance compares that number with the player's level to fill
 * the bar and show the reward. OnEnable repeats the refresh once a rank is set. The click handlers
 * raise events carrying the stored level number or the row itself, and Select/Deselect pass
 * through to the selection circle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelProgressHandler : MonoBehaviour
{
    public event Action<int> RankInfoButtonClicked;
    public event Action<LevelProgressHandler> RankRewardButtonClicked;
    public event Action<int> ClaimRewardButtonClicked;

    public Rank DisplayedRank;
    public Image ProgressBarBg;
    public Image ProgressBarFill;
    public Image EndLineImage;
    public Image EndArrowImage;

    public RectTransform RankInfoContainer;

    public Image RankRewardIcon;
    public Text RankRewardName;
    public Image RankRewardSuffixIcon;
    public HorizontalLayoutGroup RewardTextLayoutGroup;

    public Button ClaimRewardButton;
    public Button RankInfoButton;
    public Button RewardInfoButton;

    public RectTransform RewardReadyGlow;
    public RectTransform RewardContainer;
    public RectTransform ClaimedCheckmark;

    public Text RankName;
    public Text YourRankText;
    public GameObject ReadyToClaimHighlight;
    public Shadow ReadyToClaimShadow;
    public SelectionCircle SelectedSplash;
    public Text LevelExperienceTargetValueTextRef;

    public RanksProgressionPanelHandler RanksProgressionPanelHandlerRef;

    /// <summary>
    /// Shared scale applied to RankInfoContainer in Awake, so the info container starts at 80%
    /// size.
    /// </summary>
    private static Vector3 smallScale = new Vector3( 0.8f, 0.8f, 0.8f );

    /// <summary>
    /// 1-based level number shown by this row; it stays 0 until SetDisplayedRank runs and is what
    /// the click events report.
    /// </summary>
    private int displayedRankNumber;

    public void Awake()
    {
        if( this.DisplayedRank != null )
        {
            var rankAward = this.DisplayedRank.Reward;
            rankAward?.Awake();
        }

        RankInfoContainer.localScale = smallScale;
    }

    public void SetDisplayedRank( RankMatchedSector matchedSector, int elementIndex, Rank overrideRank = null )
    {
        // Zero-based level of this element. For example, sector min 5 and elementIndex 3 give 7,
        // which is displayed as 8 after the increment further down.
        int levelNumber = matchedSector.min -1 + elementIndex;
        var pioneerLevels = GameData.Instance.getPioneerLevels();
        var index = 0;

        if( matchedSector.index == 0 )
        {
            index = levelNumber;  //for Elem 0 first shall be 0, second 1, etc..
            // Element 0 always takes Levels[0]; any other element indexes by the zero-based level
            // number.
            DisplayedRank = pioneerLevels.Levels[elementIndex == 0 ? 0 : index];

            if( DisplayedRank != null )
            {
                var rankAward = DisplayedRank.Reward;
                rankAward?.Awake(); //avoid if we have no reward
            }
        }
        else
        {
            // Element 0 maps to entry 0; later elements wrap around the infinite list. With 4
            // entries, elementIndex 6 gives (6 - 1) % 4 = 1.
            index = elementIndex == 0 ? 0 : ( elementIndex - 1 ) % GameData.Instance.getPioneerLevelsInfinite().Levels.Count;

            // overrideRank is only honoured in the infinite-sector branch.
            DisplayedRank = overrideRank != null ? overrideRank : GameData.Instance.getPioneerLevelsInfinite().Levels[index];
            if( DisplayedRank != null )
            {
                var rankAward = DisplayedRank.Reward;
                rankAward?.Awake(); //avoid if we have no reward
            }
        }

        levelNumber += 1; //display numbers will be from 1
        displayedRankNumber = levelNumber;
        // Levels 1 and below show an empty target; higher levels show the experience value
        // GameData reports for that level.
        LevelExperienceTargetValueTextRef.text = levelNumber < 2 ? "" : GameData.Instance.GetExperienceOnLevel( levelNumber ).ToString();
        RankName.text = levelNumber.ToString();

        // Object names embed the level number so each row and its buttons can be found by name.
        name = "RankProgress " + levelNumber;
        RankInfoButton.name = "Rank_" + levelNumber + "_InfoButton";
        RewardInfoButton.name = "Rank_" + levelNumber + "_RewardButton";
        ClaimRewardButton.name = "Rank_" + levelNumber + "_ClaimButton";

        refreshApperance();
    }

    private void refreshApperance()
    {
        // The row compares its number with player level + 1. With player level 4, rows 1 to 4 are
        // full and checked, row 5 shows the partial current progress and moves the XP marker, and
        // row 6 and above are empty.
        var maxUnlockedLevelNumber = GameData.Instance.getPlayerLevel() + 1;
        var isLevelReached = false;

        if( displayedRankNumber < maxUnlockedLevelNumber )
        {
            ProgressBarFill.fillAmount = 1f;
            isLevelReached = true;
        } else if( displayedRankNumber > maxUnlockedLevelNumber )
        {
            ProgressBarFill.fillAmount = 0f;
        } else
        {
            ProgressBarFill.fillAmount = GameData.Instance.GetCurrentRankProgress();
            RanksProgressionPanelHandlerRef.UpdateXpProgressMarker();
        }

        ClaimedCheckmark.gameObject.SetActive( isLevelReached );

        // Reward visuals are only written when the rank has a reward; otherwise whatever the
        // fields already held stays in place.
        if( DisplayedRank.Reward != null )
        {
            RankRewardName.text = DisplayedRank.Reward.GetName();
            ReadyToClaimShadow.enabled = false;

            RankRewardIcon.sprite = DisplayedRank.Reward.GetIcon();
            RankRewardIcon.transform.localScale = Vector3.one * DisplayedRank.Reward.GetIconScale();

            // The suffix icon and the layout group are switched together, so the text is only laid
            // out alongside an icon when one exists.
            var enableSuffix = DisplayedRank.Reward.GetTextSuffixIcon() != null;
            RankRewardSuffixIcon.gameObject.SetActive( enableSuffix );
            RewardTextLayoutGroup.enabled = enableSuffix;

            if( enableSuffix )
            {
                RankRewardSuffixIcon.sprite = DisplayedRank.Reward.GetTextSuffixIcon();
            }

            // Forces the name's layout to rebuild now, so its size is correct in the same frame
            // the text changed.
            LayoutRebuilder.ForceRebuildLayoutImmediate( RankRewardName.GetComponent<RectTransform>() );
        }
    }

    public void OnEnable()
    {
        // Uses the implicit bool of a Unity object; this skips the refresh before any rank is
        // assigned, since refreshApperance dereferences DisplayedRank.
        if( this.DisplayedRank )
        {
            refreshApperance();
        }
    }

    /// <summary>
    /// Hides the bar, reward block and end markers, leaving only the rank info visible.
    /// </summary>
    public void DisableProgressionElements()
    {
        ProgressBarBg.gameObject.SetActive( false );
        ProgressBarFill.gameObject.SetActive( false );
        RewardContainer.gameObject.SetActive( false );
        EndLineImage.gameObject.SetActive( false );
        EndArrowImage.gameObject.SetActive( false );
    }

    public void ClaimRewardClicked()
    {
        // Each event is raised only if something subscribed; the listener receives the 1-based
        // level number.
        if( ClaimRewardButtonClicked != null )
        {
            ClaimRewardButtonClicked( displayedRankNumber );
        }
    }

    public void RankInfoClicked()
    {
        if( RankInfoButtonClicked != null )
        {
            RankInfoButtonClicked( displayedRankNumber );
        }
    }

    public void RankRewardClicked()
    {
        if( RankRewardButtonClicked != null )
        {
            // Passes the row itself, so the listener can read its DisplayedRank and position.
            RankRewardButtonClicked( this );
        }
    }

    public void Select()
    {
        SelectedSplash.Select();
    }

    public void Deselect()
    {
        SelectedSplash.Deselect();
    }
}
