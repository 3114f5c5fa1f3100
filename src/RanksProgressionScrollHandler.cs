/*
 * Builds a horizontal strip of rank-progress elements by cloning a template once per pioneer
 * level, then scrolls the strip and highlights one element. Awake lays out the line and scroll
 * content, loads the level overrides and fills every element through Refresh. OnEnable refreshes
 * again and places the player's experience marker on the line. Clicks on each element are passed
 * on through this component's own events. SetDisplayedRank moves the content, updates the edge
 * arrows and selects an element, with displayedRankNumber remembering which one is selected.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RanksProgressionScrollHandler : MonoBehaviour {
    public RanksProgressionPanelHandler RanksProgressionPanelHandlerRef;
    public RectTransform RankProgressTemplate;
    public RectTransform ProgressionLine;
    public RectTransform ProgressionScrollContent;
    public GameObject LeftArrow;
    public GameObject RightArrow;
    public event System.Action<int> RankInfoButtonClicked;
    public event System.Action<LevelProgressHandler> RankRewardButtonClicked;
    public event System.Action<int> ClaimRewardButtonClicked;

    private RectTransform rectTransform;
    private List<LevelProgressHandler> rankProgressHandlers;
    private float rankProgressWidth;
    private float halfRectWidth;
    private float contentWidth;
    private float arrowsPadding = 20;
    /// <summary>
    /// -1 means nothing is selected yet, so selectRankHandler has no previous element to deselect.
    /// </summary>
    private int displayedRankNumber = -1;

    /// <summary>
    /// Set once the override list has been read, so the dictionary below is filled only once.
    /// </summary>
    private bool infiniteOverridenLevelsProcessed;
    private Dictionary<int, Rank> infiniteOverridenLevels = new Dictionary<int, Rank>();

    [HideInInspector]
    public int _progressionMultiplier;

    public RankMatchedSector currentSector;
    public void Awake() {
        rectTransform = GetComponent<RectTransform>();
        int pioneerLevelsCount = GameData.Instance.getPioneerLevels().Levels.Count;

        rankProgressWidth = RankProgressTemplate.rect.width;
        rankProgressHandlers = new List<LevelProgressHandler>();
        rankProgressHandlers.Add(RankProgressTemplate.GetComponent<LevelProgressHandler>());
        // The template itself becomes element 0 and sits one width left of the line start, so
        // clones occupy 0, w, 2w and so on, giving one handler per level.
        RankProgressTemplate.anchoredPosition = new Vector2(-rankProgressWidth, RankProgressTemplate.anchoredPosition.y);

        for (int i = 0; i < pioneerLevelsCount - 1; i++) {
            RectTransform newElement = Instantiate(RankProgressTemplate, ProgressionLine);
            newElement.anchoredPosition = new Vector2(rankProgressWidth * i, newElement.anchoredPosition.y);
            rankProgressHandlers.Add(newElement.GetComponent<LevelProgressHandler>());
        }

        // Covers N-1 element widths; for example 5 levels of width 100 give 400.
        float lineWidth = rankProgressWidth * (pioneerLevelsCount - 1);
        // With a view 800 wide and elements 100 wide, the line starts at 400 - 145 = 255.
        float lineStartingPosition = rectTransform.rect.width * 0.5f - rankProgressWidth * 1.45f;
        // Extra scroll room of one view width less one element; with the numbers above the content
        // becomes 400 + 700 = 1100.
        float contentPadding = rectTransform.rect.width - rankProgressWidth;

        halfRectWidth = rectTransform.rect.width * 0.5f;

        ProgressionScrollContent.sizeDelta = new Vector2(lineWidth + contentPadding, ProgressionScrollContent.sizeDelta.y);
        ProgressionLine.sizeDelta = new Vector2(lineWidth, ProgressionLine.sizeDelta.y);
        // Read after sizeDelta is set so the arrow checks use the new content size.
        contentWidth = ProgressionScrollContent.rect.width;
        ProgressionLine.anchoredPosition = new Vector2(lineStartingPosition, ProgressionLine.anchoredPosition.y);

        preparePioneerLevelsInfiniteOverride();
        Refresh();
    }

    private void Refresh() {
        currentSector = RanksProgressionPanelHandlerRef.RankUpPanelHandler.MatchSector(GameData.Instance.getPlayerLevel());
        rankProgressHandlers[0].DisableProgressionElements();
        for (int i = 0; i < rankProgressHandlers.Count; i++) {
            Rank overridenRank = null;
            // Element i shows the absolute level currentSector.min + i, and overrides are looked
            // up by that absolute number.
            int rankHandlingNumber = currentSector.min + i;
            if (infiniteOverridenLevels.ContainsKey(rankHandlingNumber)) {
                overridenRank = infiniteOverridenLevels[rankHandlingNumber];
            }
            rankProgressHandlers[i].SetDisplayedRank(currentSector, i, overridenRank);
            // Removing before adding keeps one subscription per handler even though Refresh runs
            // in both Awake and OnEnable.
            rankProgressHandlers[i].RankInfoButtonClicked -= onRankInfoButtonClicked;
            rankProgressHandlers[i].RankInfoButtonClicked += onRankInfoButtonClicked;
            rankProgressHandlers[i].RankRewardButtonClicked -= onRankRewardButtonClicked;
            rankProgressHandlers[i].RankRewardButtonClicked += onRankRewardButtonClicked;
        }
    }
    void OnEnable() {
        Refresh();
        float nextLevelPercentage = GameData.Instance.getPlayerLevelProgress() * rankProgressWidth;
        int localPlayerLevel = GameData.Instance.getPlayerLevel() - currentSector.min;
        // Marker x is line start + w * (player level - sector min) + progress * w; for example 255
        // + 100 * (7 - 5) + 0.4 * 100 = 495, at a fixed y of -120.
        RanksProgressionPanelHandlerRef.CurrentPlayerExperienceMarker.GetComponent<RectTransform>()
                                       .anchoredPosition = new Vector2(ProgressionLine.anchoredPosition.x + rankProgressWidth * localPlayerLevel + nextLevelPercentage, -120f);
    }

    private void onRankRewardButtonClicked(LevelProgressHandler levelProgressHandler) {
        RankRewardButtonClicked?.Invoke(levelProgressHandler);
    }

    private void onRankInfoButtonClicked(int rankNumber) {
        RankInfoButtonClicked?.Invoke(rankNumber);
    }

    private void selectRankHandler(int rankNumber) {
        int pioneerLevelsCount = GameData.Instance.getPioneerLevels().Levels.Count;
        // Keeps the number in 1..N, so the list index rankNumber - 1 is always valid.
        rankNumber = Mathf.Clamp(rankNumber, 1, pioneerLevelsCount);

        if (rankNumber != displayedRankNumber) {
            rankProgressHandlers[rankNumber - 1].Select();
            if (displayedRankNumber != -1) {//if not first element
                rankProgressHandlers[displayedRankNumber - 1].Deselect();
            }

            displayedRankNumber = rankNumber;
        }
    }

    public void SetDisplayedRank(int targetRankNumber, bool animate) {
        Vector2 targetScrollPosition = new Vector2(getRankTargetScrollPosition(targetRankNumber), ProgressionScrollContent.anchoredPosition.y);

        if (animate) {
            // When animated, the arrow update below still sees the position from before the tween
            // moves the content.
            ProgressionScrollContent.DOAnchorPos(targetScrollPosition, 0.8f).SetEase(Ease.OutCirc);
        } else {
            ProgressionScrollContent.anchoredPosition = targetScrollPosition;
        }

        updateArrowsVisibility();
        // Passing targetRankNumber + 1 selects the element at list index targetRankNumber.
        selectRankHandler(targetRankNumber + 1);
    }

    private float getRankTargetScrollPosition(int targetRankNumber) {
        // Ranks 1 and 2 both give offset 0, and rank k > 2 uses element k - 2; for example rank 5
        // with width 100 scrolls to -300.
        int elementWithNumberToCenter = targetRankNumber == 1 ? 0 : targetRankNumber - 2;
        return -rankProgressWidth * elementWithNumberToCenter;
    }

    public LevelProgressHandler GetTutorialRankProgressHandler() {
        // Fixed index 1, so at least two levels must exist.
        return rankProgressHandlers[1];
    }

    public void OnScrollValueChanged(Vector2 scrollValue) {
        updateArrowsVisibility();
    }

    private void updateArrowsVisibility() {
        // With a half width of 400, the left arrow shows once x < -420.
        bool shouldDisplayLeftArrow = ProgressionScrollContent.anchoredPosition.x < -halfRectWidth - arrowsPadding;
        // With content 1100 and half width 400, the right arrow shows while x > -1100 + 1200 + 20
        // = 120.
        bool shouldDisplayRightArrow = ProgressionScrollContent.anchoredPosition.x > -contentWidth + (halfRectWidth * 3) + arrowsPadding;

        LeftArrow.SetActive(shouldDisplayLeftArrow);
        RightArrow.SetActive(shouldDisplayRightArrow);
    }
    private void preparePioneerLevelsInfiniteOverride() {
        PioneerLevels pioneerLevelsOverride = GameData.Instance.getPioneerLevelsInfiniteOverride();
        if (pioneerLevelsOverride!=null && !infiniteOverridenLevelsProcessed) {
            List<Rank> allRanks = pioneerLevelsOverride.Levels;
            if (allRanks.Count > 0) {
                for (int i = 0; i < allRanks.Count; i++) {
                    Rank rankToProcess = allRanks[i];
                    // Keeps only flagged ranks above level 25, and the first one wins when several
                    // target the same level.
                    if (rankToProcess!=null && rankToProcess.OverridesInfiniteLevel && rankToProcess.LevelToOverride>25 && !infiniteOverridenLevels.ContainsKey(rankToProcess.LevelToOverride)) {
                        infiniteOverridenLevels.Add(rankToProcess.LevelToOverride,rankToProcess);
                    }
                }
            }
            // Set only when override data was returned, even if its list is empty.
            infiniteOverridenLevelsProcessed = true;
        }
    }
}
