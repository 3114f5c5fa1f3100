/*
 * Builds a scrollable leaderboard from prefab rows filled with data fetched through ZalviToServer,
 * optionally beside a rewards column. GetDailyScores, GetGlobalScores and the public GetScores
 * reset the query state, clear the board, hide it and show the request indicator before any
 * request. GetLeaderboardScores loads the top window. When the player is not in it,
 * GetLeaderboardPlayerScore loads the whole board to locate them and calls GetLeaderboardScores
 * again for a window around them. GetLeaderboardScoresFinished scrolls to the player's row,
 * reports success through leaderboardLoadedAction and reveals the board. A failed request is
 * retried by method name after one second.
 */
using System;
using System.Collections.Generic;
using static ZalviToServer;
using UnityEngine;
using UnityEngine.UI;

public class BoardHandler : MonoBehaviour
{
    public BoardPlayerScoreItem playerScoreItemPrefab;
    public GameObject scoreSeparatorPrefab;
    public RectTransform scrollViewport;
    public RectTransform scrollContent;
    public RectTransform scoresContainer;
    public BoardRewardsHandler boardRewards;

    public GameObject scrollUpArrow;
    public GameObject scrollDownArrow;
    public GameObject requestIndicator;
    public GameObject tournamentOverInfo;

    public Action<bool> leaderboardLoadedAction;
    
    /// <summary>
    /// Live row and separator instances; their counts set the scroll content height, so both lists
    /// are emptied whenever their objects are destroyed.
    /// </summary>
    private List<BoardPlayerScoreItem> _boardItems = new List<BoardPlayerScoreItem>();
    private List<GameObject> _scoreSeparators = new List<GameObject>();

    private Tournament _tournament;
    private int _tournamentLeagueId;
    private int _tournamentId;
    private int _leaderboardId;
    private int _positionsInTheTop;
    private int _positionsAroundThePlayer;
    /// <summary>
    /// _boardLastPosition is sent to the server as the number of rows to return, and only rows from
    /// _boardFirstPosition onward are added to the board.
    /// </summary>
    private int _boardFirstPosition;
    private int _boardLastPosition;
    private int _scrollToPlayerIndexOffset;
    private int _requestFailedCount;
    private static int _debugPlayerGlobalPosition;

    private void Awake()
    {
        // The templates are deactivated so they stay hidden; clones copy the inactive state and
        // are activated when added.
        playerScoreItemPrefab.gameObject.SetActive(false);
        if (scoreSeparatorPrefab)
        {
            scoreSeparatorPrefab.SetActive(false);
        }
        
        ResizeScrollContent();
    }
    
    private void SetDebugPlayerGlobalPositionCmd(string arg)
    {
        _debugPlayerGlobalPosition = 0;
        int.TryParse(arg, out _debugPlayerGlobalPosition);
    }

    // Update is called once per frame
    private void Update()
    {
        UpdateScrollArrowsVisibility();
    }

    private void UpdateScrollArrowsVisibility()
    {
        float scrollViewportHeight = scrollViewport.rect.height;
        float scrollPosition = scrollContent.anchoredPosition.y;

        // The up arrow shows once the content is scrolled more than one unit. The down arrow shows
        // while more than 5% of a viewport height of content lies below the view: with viewport
        // 500 and content 2000, position 1400 gives -100 < -25 and shows it, while position 1480
        // gives -20 and hides it. Both stay hidden while the viewport is inactive.
        scrollUpArrow.SetActive(scrollPosition > 1 && scrollViewport.gameObject.activeSelf);
        scrollDownArrow.SetActive(scrollPosition + scrollViewportHeight - scrollContent.sizeDelta.y < -scrollViewportHeight * 0.05f && scrollViewport.gameObject.activeSelf);
    }

    void ResizeScrollContent()
    {
        float scoreItemHeight = playerScoreItemPrefab.GetComponent<RectTransform>().sizeDelta.y;
        float separatorHeight = scoreSeparatorPrefab ? scoreSeparatorPrefab.GetComponent<RectTransform>().sizeDelta.y : 0f;
        float scoreListsContainerHeight = scoreItemHeight * _boardItems.Count + separatorHeight * _scoreSeparators.Count;
        float rewardItemsContainerHeight = boardRewards ? boardRewards.rewardsContainer.sizeDelta.y : 0f;
        // In snap mode only the rows set the height; otherwise the content also grows to fit a
        // taller rewards column.
        scrollContent.sizeDelta = boardRewards && boardRewards.IsSnapModeActive() ?
            new Vector2(scrollContent.sizeDelta.x, scoreListsContainerHeight) :
            new Vector2(scrollContent.sizeDelta.x, Mathf.Max(scoreListsContainerHeight, rewardItemsContainerHeight));
    }

    void AddPlayerScoreItem(string playerPosition, string playerName, string playerScore, bool isPlayer)
    {
        BoardPlayerScoreItem boardPlayerScoreItem = Instantiate(playerScoreItemPrefab, scoresContainer);
        boardPlayerScoreItem.SetPlayerScore(playerPosition, playerName, playerScore, isPlayer);
        boardPlayerScoreItem.gameObject.SetActive(true);
        _boardItems.Add(boardPlayerScoreItem);
        ResizeScrollContent();
    }

    void AddScoreSeparator()
    {
        GameObject separator = Instantiate(scoreSeparatorPrefab, scoresContainer);
        separator.SetActive(true);
        _scoreSeparators.Add(separator);
        ResizeScrollContent();
    }

    private void SetRequestIndicatorVisibility(bool visible)
    {
        requestIndicator.gameObject.SetActive(visible);
    }

    public void SetBoardVisibility(bool visible)
    {
        scrollViewport.gameObject.SetActive(visible);
        if (tournamentOverInfo)
        {
            tournamentOverInfo.SetActive(false);
        }
    }

    public void ShowTournamentOverMessage()
    {
        if (tournamentOverInfo)
        {
            tournamentOverInfo.SetActive(true);
        }

        requestIndicator.SetActive(false);
    }

    void RequestFailed(string requestRetryMethodName)
    {
        // The counter runs 1 to 5 and wraps to 0 on the sixth failure. Invoke retries the named
        // method after one second in every case, so each name passed in must match a method of
        // this component.
        ++_requestFailedCount;
        if (_requestFailedCount > 5)
        {
            _requestFailedCount = 0;
        }
        Invoke(requestRetryMethodName, 1f);
    }
    
    private void ClearBoard()
    {
        for (int i = 0; i < _boardItems.Count; ++i)
        {
            Destroy(_boardItems[i].gameObject);
        }

        for (int i = 0; i < _scoreSeparators.Count; ++i)
        {
            Destroy(_scoreSeparators[i].gameObject);
        }
        
        // Destroy only takes effect at the end of the frame, so the lists are emptied here to let
        // the resize count zero rows at once.
        _boardItems.Clear();
        _scoreSeparators.Clear();
        ResizeScrollContent();
    }

    void GetLeaderboardScoresFinished(int playerPositionIndex)
    {
        float currentViewportHeight = scrollViewport.rect.height;
        float itemHeight = playerScoreItemPrefab.GetComponent<RectTransform>().sizeDelta.y;

        // A negative index scrolls to the top; otherwise the row is centered. For example, index
        // 20, row height 100 and viewport 500 give 2000 - 200 = 1800, so the view spans 1800 to
        // 2300 with the row at 2000 to 2100 in its middle.
        scrollContent.anchoredPosition = playerPositionIndex < 0 ? Vector2.zero : new Vector2(0, playerPositionIndex * itemHeight - (currentViewportHeight - itemHeight) * 0.5f);

        if (leaderboardLoadedAction != null)
        {
            leaderboardLoadedAction(true);
        }
        SetRequestIndicatorVisibility(false);
        SetBoardVisibility(true);
    }

    void GetLeaderboardScores(int firstPosition, int lastPosition)
    {
        _boardFirstPosition = Mathf.Max(firstPosition, 0);
        _boardLastPosition = Mathf.Max(_boardFirstPosition, lastPosition);
        GetLeaderboardScores();
    }

    void GetLeaderboardScores()
    {
        // The server answers the board from its top, so the rows before the first position are
        // skipped; the player's row index is kept to scroll to it.
        ZalviToServer.inst.GetLeaderboard(_boardLastPosition, ret =>
        {
            int playerIndex = -1;
            for (int i = _boardFirstPosition; i < ret.data.leaderboard.Count; i++)
            {
                LeaderboardItem e = ret.data.leaderboard[i];
                if (e.playerid == BelveDex.Utils.GetUniqueDeviceId())
                {
                    // The index counts rows already on the board, including top rows from an
                    // earlier pass, so it gives the row's place among all rows.
                    playerIndex = _boardItems.Count;
                }
                AddPlayerScoreItem(e.order.ToString(), e.playername, e.score, e.playerid == BelveDex.Utils.GetUniqueDeviceId());
            }

            // A player below the top rows is fetched with the positions around them.
            if (playerIndex < 0 && _boardFirstPosition == 0 && _positionsAroundThePlayer > 0)
            {
                GetLeaderboardPlayerScore();
            }
            else
            {
                GetLeaderboardScoresFinished(playerIndex);
            }
        }, () => RequestFailed("GetLeaderboardScores"));
    }

    void GetLeaderboardPlayerScore()
    {
        ZalviToServer.inst.GetLeaderboard(int.MaxValue, ret =>
        {
            // int.MaxValue asks for the whole board so the player can be found; FindIndex gives -1
            // when they are absent.
            int playerPosition = ret.data.leaderboard.FindIndex(e => e.playerid == BelveDex.Utils.GetUniqueDeviceId());
            // A missing player (-1) or one inside the top window ends loading without scrolling to
            // a row.
            if (playerPosition < _boardLastPosition)
            {
                GetLeaderboardScoresFinished(-1);
                return;
            }
            // A gap between the top rows and the player's rows is marked by a separator.
            if (scoreSeparatorPrefab && playerPosition - _positionsAroundThePlayer > _boardLastPosition)
            {
                AddScoreSeparator();
            }
            // The player's window never starts before the top window's end, so no row is repeated.
            // With 50 top rows and 10 around the player, a player at 100 gets a separator and rows
            // 90 to 110, while a player at 55 gets no separator and rows 50 to 65, joined to the
            // top rows.
            GetLeaderboardScores(Mathf.Max(playerPosition - _positionsAroundThePlayer, _boardLastPosition), playerPosition + _positionsAroundThePlayer + 1);
        }, () => RequestFailed("GetLeaderboardPlayerScore"));
    }

    void GetLeaderboardId()
    {
        // The server keeps a single league board, so the tournament's id names it.
        GetLeaderboardIdCompleted(true, _tournamentId);
    }

    void GetLeaderboardIdCompleted(bool success, int leaderboardId)
    {
        if (!success)
        {
            RequestFailed("GetLeaderboardId");
            return;
        }
        _leaderboardId = leaderboardId;

        // A negative id with no league to join ends loading and reports failure; with a positive
        // league id nothing further happens here and the indicator stays on.
        if (_leaderboardId < 0)
        {
            if (_tournamentLeagueId <= 0)
            {
                SetRequestIndicatorVisibility(false);
                if (leaderboardLoadedAction != null)
                {
                    leaderboardLoadedAction(false);
                }
            }
        }
        else
        {
            GetLeaderboardScores(0, _positionsInTheTop);
        }
    }

    void GetScores(int tournamentId, int positionsInTheTop, int positionsAroundThePlayer, int tournamentLeagueToJoin)
    {
        _tournamentId = tournamentId;
        _tournamentLeagueId = tournamentLeagueToJoin;
        _positionsInTheTop = positionsInTheTop;
        _positionsAroundThePlayer = positionsAroundThePlayer;
        _scrollToPlayerIndexOffset = 0;

        ClearBoard();
        SetBoardVisibility(false);
        SetRequestIndicatorVisibility(true);

        GetLeaderboardId();
    }
    
    public void GetDailyScores(Tournament tournament)
    {
        _tournament = tournament;
        boardRewards.SetSnapMode(false);
        boardRewards.SetTournament(tournament);
        boardRewards.ClearRewards();
        // Daily boards show 20 top rows and none around the player, so the player lookup is never
        // made, and the rewards column is not in snap mode.
        int localLeagueId = GameData.Instance.getTournamentLeagueIndex(tournament.gameMode);
        float itemHeight = playerScoreItemPrefab.GetComponent<RectTransform>().sizeDelta.y;
        boardRewards.AddRewardsForTournament(tournament.tournamentId, localLeagueId, itemHeight);
        GetScores(tournament.tournamentId, 20, 0, -1);
    }
    
    public void GetGlobalScores(Tournament tournament)
    {
        // Store the tournament data, and evaluate the index of the league player is playing in this event 
        _tournament = tournament;
        int leagueId = GameData.Instance.getTournamentLeagueIndex(_tournament.gameMode);
        boardRewards.SetSnapMode(true);
        boardRewards.SetTournament(tournament);
        boardRewards.ClearRewards();
        // Create rewards list
        // Each reward is associated to a specific place in the leaderboard
        float itemHeight = playerScoreItemPrefab.GetComponent<RectTransform>().sizeDelta.y;
        boardRewards.AddRewardsForEvent(tournament.eventId, leagueId, 0, 50, itemHeight);
        // The league index picks this event's tournament and league ids; the board shows 50 top
        // rows plus up to 10 on each side of a player found below them.
        GetScores(tournament.globalTournamentIds[leagueId], 50, 10, tournament.globalLeagueIds[leagueId]);
    }
    
    public void GetScores(int leaderboardId, int positionsInTheTop, int positionsAroundThePlayer)
    {
        _leaderboardId = leaderboardId;
        _tournamentId = 0;
        _tournamentLeagueId = 0;
        _positionsInTheTop = positionsInTheTop;
        _positionsAroundThePlayer = positionsAroundThePlayer;
        _scrollToPlayerIndexOffset = 0;
        
        ClearBoard();
        SetBoardVisibility(false);
        SetRequestIndicatorVisibility(true);

        GetLeaderboardScores(0, _positionsInTheTop);
    }

    /// <summary>
    /// Fills the board from a list already in hand without a request, then finishes with -1 so the
    /// view rests at the top and the indicator is hidden.
    /// </summary>
    public void SetScores(List<LeaderboardItem> leaderboard)
    {
        ClearBoard();
        for (int i = 0; i < leaderboard.Count; i++)
        {
            LeaderboardItem e = leaderboard[i];

            AddPlayerScoreItem(e.order.ToString(), leaderboard[i].playername, leaderboard[i].score, leaderboard[i].playerid == BelveDex.Utils.GetUniqueDeviceId());
        }

        GetLeaderboardScoresFinished(-1);
    }
}
