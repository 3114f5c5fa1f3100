/*
 * Builds a vertical list of reward rows, one for each placement bracket. It walks the reward tiers
 * that LiveEventsController returns, instantiates a prefab row for each tier into
 * rewardsContainer, and grows the container's height by each row. SetTournament must come before
 * any rows are added, because each row reads the tournament's tileOrderValue and game mode. In
 * snap mode the container sits outside the scrolled content, and Update repositions it every frame
 * from the scroll offset and the bracket end positions recorded per row. ClearRewards destroys the
 * rows and resets the recorded positions and height so a new list can be built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoardRewardsHandler : MonoBehaviour
{
    public TournamentRewardHandler rewardItemPrefab;
    public RectTransform rewardsContainer;
    public RectTransform scrollContent;

    private List<TournamentRewardHandler> _rewardsItems = new List<TournamentRewardHandler>();
    /// <summary>
    /// Running total of itemHeight * places after each row, in the order rows were added; Update
    /// reads these as the scroll offsets where each bracket ends.
    /// </summary>
    private List<float> _rewardsEndYPositions = new List<float>();
    
    private Tournament _tournament;
    private bool _firstItemAdded;
    private void Awake()
    {
        rewardItemPrefab.gameObject.SetActive(false);
    }

    private bool _snapMode;
    private int _rewardBlockItemCount;

    private void Update()
    {
        if (!_snapMode)
        {
            // Outside snap mode the container is a child of scrollContent, so it scrolls with the
            // content and needs no per-frame work.
            return;
        }

        float snapPosition = 0;
        float currentPosition = scrollContent.anchoredPosition.y;
        float currentEnd = 0;
        float previousEnd = 0;
        float currentStart = 0;
        // Uses a fixed row height of 60 here, not the itemHeight passed to AddRewards. Example:
        // with a block count of 3 the block height is 180 and the ends are [600, 900]. At offset
        // 500, bracket 0 starts at 420, so the container is moved to 80. At offset 700 the offset
        // is past 600 but before 720, the start of bracket 1, so the container holds at 180. An
        // offset that matches no bracket leaves snapPosition at 0.
        for (int i = 0; i < _rewardsEndYPositions.Count; i++)
        {
            const float itemHeightTemp = 60;
            previousEnd = currentEnd;
            currentEnd = _rewardsEndYPositions[i];
            currentStart = _rewardsEndYPositions[i] - itemHeightTemp * _rewardBlockItemCount;

            if (currentPosition >= currentStart && currentPosition >= previousEnd && currentPosition <= currentEnd)
            {
                snapPosition = itemHeightTemp * _rewardBlockItemCount * i;
                snapPosition += currentPosition - currentStart;
                break;
            }
            if (currentPosition >= previousEnd && currentPosition <= currentEnd)
            {
                snapPosition = itemHeightTemp * _rewardBlockItemCount * i;
            }
        }
        rewardsContainer.anchoredPosition = new Vector2(0, snapPosition);
    }

    public void ClearRewards()
    {
        for (int i = 0; i < _rewardsItems.Count; i++)
        {
            Destroy(_rewardsItems[i].gameObject);
        }
        _rewardsItems.Clear();
        _rewardsEndYPositions.Clear();
        _firstItemAdded = false;
        // Height goes back to zero because AddRewards only ever adds to it.
        rewardsContainer.sizeDelta =  new Vector2(rewardsContainer.sizeDelta.x, 0);
    }

    private void AddRewards(string rewardsString, float itemHeight, int places, string headerText)
    {
        float height;
        if (_snapMode)
        {
            // Example: a viewport of 300 with rows of 60 gives (300 + 30) / 60 = 5.5, truncated to
            // 5, plus 1 = 6 rows, so the block is 360 high. In snap mode every row gets this
            // height whatever its number of places.
            _rewardBlockItemCount =
                1 + (int) ((scrollContent.parent.GetComponent<RectTransform>().rect.height + itemHeight * 0.5f) /
                           itemHeight); //one whole item plus height for half of other two
            height = itemHeight * _rewardBlockItemCount;
        }
        else
        {
            height = itemHeight * places;
        }

        TournamentRewardHandler tournamentRewardItem =
            Instantiate(rewardItemPrefab, rewardsContainer);

        // tileOrderValue is one-based, so it is shifted down by one; the row clamps the result to
        // its key config.
        tournamentRewardItem.SetKeyIndex(_tournament.tileOrderValue - 1);
        tournamentRewardItem.SetRewards(rewardsString);
        tournamentRewardItem.headerText.text = headerText;
        // Only the first row moves its header down by half the header's height. Outside snap mode
        // it also shows a promotion badge for the next league when the league index is below 4.
        if (!_firstItemAdded)
        {
            _firstItemAdded = true;
            RectTransform headingRect = tournamentRewardItem.headerText.transform.parent.GetComponent<RectTransform>();
            headingRect.anchoredPosition = new Vector2(0, -headingRect.rect.height * 0.5f);
            if (!_snapMode)
            {
                
                int leagueIndex = GameData.Instance.getTournamentLeagueIndex(_tournament.gameMode);
                if (leagueIndex < 4)
                {
                    tournamentRewardItem.SetPromotionReward(leagueIndex+1);
                }
            }
        }
        // A zero width delta keeps the row's anchored width; only its height is set.
        tournamentRewardItem.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height);

        tournamentRewardItem.gameObject.SetActive(true);

        rewardsContainer.sizeDelta += new Vector2(0, height);

        _rewardsItems.Add(tournamentRewardItem);

        float previousEnd = _rewardsEndYPositions.Count == 0 ? 0 : _rewardsEndYPositions[_rewardsEndYPositions.Count - 1];

        // Uses places rather than the snap block height, so snap-mode end positions still follow
        // the real size of each bracket.
        _rewardsEndYPositions.Add(previousEnd + itemHeight * places);
    }

    /// <summary>
    /// Starts at position 1 and asks for a tier; the out value is how many positions that tier
    /// covers, and zero or less ends the loop. Example: tiers of 3 and then 5 give headers "1 - 3"
    /// and "4 - 8".
    /// </summary>
    public void AddRewardsForTournament(int tournamentId, int leagueIndex, float itemHeight)
    {
        int numberOfPositionsAheadFull = 0;
        int rewardNumberOfPositionsAhead = 1;
        int playerPosition = 1;
        while (rewardNumberOfPositionsAhead > 0)
        {
            string reward =
                LiveEventsController.Instance.GetTournamentReward(tournamentId, leagueIndex, playerPosition,
                    out rewardNumberOfPositionsAhead);

            if (rewardNumberOfPositionsAhead > 0)
            {
                AddRewards(reward, itemHeight, rewardNumberOfPositionsAhead, (numberOfPositionsAheadFull+1) + " - " + (numberOfPositionsAheadFull+rewardNumberOfPositionsAhead));
            }

            numberOfPositionsAheadFull += rewardNumberOfPositionsAhead;

            playerPosition += rewardNumberOfPositionsAhead;
        }
    }
    /// <summary>
    /// Walks the tiers the same way but adds a row only for a tier that overlaps
    /// firstPosition..lastPosition, sized to the overlap. Example: a tier covering positions 4-8
    /// with a range of 6..20 gives min(20, 8) - max(6, 4) + 1 = 3 rows, while the header still
    /// shows the full "4 - 8".
    /// </summary>
    public void AddRewardsForEvent(int eventId, int leaguedIndex, int firstPosition, int lastPosition, float itemHeight)
    {
        int numberOfPositionsAheadFull = 0;
        int rewardNumberOfPositionsAhead = 1;
        int playerPosition = 1;
        while (rewardNumberOfPositionsAhead > 0)
        {
            string reward =
                LiveEventsController.Instance.GetEventReward(eventId, leaguedIndex, playerPosition,
                    out rewardNumberOfPositionsAhead);

            if (rewardNumberOfPositionsAhead > 0)
            {
                if (firstPosition <= playerPosition-1+rewardNumberOfPositionsAhead && lastPosition >= playerPosition)
                {
                    int numberOfRows = Mathf.Min(lastPosition, playerPosition - 1 + rewardNumberOfPositionsAhead) - Mathf.Max(firstPosition, playerPosition) + 1;
                    AddRewards(reward, itemHeight, numberOfRows, (numberOfPositionsAheadFull + 1) + " - " + (numberOfPositionsAheadFull + rewardNumberOfPositionsAhead));
                }
            }

            numberOfPositionsAheadFull += rewardNumberOfPositionsAhead;

            playerPosition += rewardNumberOfPositionsAhead;
        }
    }
    public void SetTournament(Tournament tournament)
    {
        _tournament = tournament;
    }

    public void SetSnapMode(bool snapMode)
    {
        // Reparenting decides whether the container scrolls with the content or is placed by
        // Update.
        _snapMode = snapMode;
        if(_snapMode)
            rewardsContainer.SetParent(scrollContent.parent);
        else
        {
            rewardsContainer.SetParent(scrollContent);
        }   
    }

    public bool IsSnapModeActive()
    {
        return _snapMode;
    }
}
