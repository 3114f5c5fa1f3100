/*
 * Switches a tournament results panel between a daily and a global leaderboard and slides two
 * focus bars with tweens to mark the active tab. SetTournament sets the league name and bar colour
 * and stores the tournament that the global fetch uses, so it must be called before the global tab
 * opens. Global scores are fetched at most once per enable.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPanel : MonoBehaviour
{
    public RectTransform dailyFocusBar;
    public RectTransform globalFocusBar;
    public Text leagueName;
    public BoardHandler dailyBoard;
    public BoardHandler globalBoard;
    public List<GameObject> globalBoardObjectsToHide;

    private Tournament _tournament;
    private float _dailyFocusBarPositionOffset;
    private float _globalFocusBarPositionOffset;
    private bool _globalLeaderboardRequested;


    void Awake()
    {
        // The bars' designed x positions are captured once and serve as their "selected"
        // positions. Three times each value is the "away" position; for example, an offset of 100
        // moves away to 300.
        _dailyFocusBarPositionOffset = dailyFocusBar.anchoredPosition.x;
        _globalFocusBarPositionOffset = globalFocusBar.anchoredPosition.x;
    }

    void OnEnable()
    {
        _globalLeaderboardRequested = false;
        dailyFocusBar.anchoredPosition = new Vector2(_dailyFocusBarPositionOffset, dailyFocusBar.anchoredPosition.y);
        // Each enable resets to the daily tab, with the daily bar at its offset and the global bar
        // at three times its own.
        globalFocusBar.anchoredPosition =
            new Vector2(_globalFocusBarPositionOffset * 3, globalFocusBar.anchoredPosition.y);
        ShowDailyBoard();
    }

    public void SetTournament(Tournament tournament)
    {
        _tournament = tournament;
        int tournamentLeagueIndex = GameData.Instance.getTournamentLeagueIndex(tournament.gameMode);
        // The league index is zero-based while the localization keys start at 1, so index 0 reads
        // LEAGUE_TOURNAMENT_NAME_1. The same index picks the bar colour from leaguesColors.
        leagueName.text = Localizer.text("LEAGUE_TOURNAMENT_NAME_" + (tournamentLeagueIndex + 1));
        dailyFocusBar.GetComponent<Image>().color =
            LiveEventsController.Instance.leaguesColors[tournamentLeagueIndex];
    }

    private void ShowDailyBoard()
    {
        // Objects listed in globalBoardObjectsToHide are shown for the daily tab and hidden for
        // the global one.
        for (int i = 0; i < globalBoardObjectsToHide.Count; i++)
        {
            globalBoardObjectsToHide[i].SetActive(true);
        }

        dailyBoard.gameObject.SetActive(true);
        globalBoard.gameObject.SetActive(false);
    }

    private void ShowGlobalBoard()
    {
        for (int i = 0; i < globalBoardObjectsToHide.Count; i++)
        {
            globalBoardObjectsToHide[i].SetActive(false);
        }

        dailyBoard.gameObject.SetActive(false);
        globalBoard.gameObject.SetActive(true);
        // Scores are fetched only on the first switch after an enable; later switches keep what
        // the board already shows.
        if (!_globalLeaderboardRequested)
        {
            _globalLeaderboardRequested = true;
            globalBoard.GetGlobalScores(_tournament);
        }
    }

    private void UpdateFocusBarPosition(float positionX)
    {
        dailyFocusBar.anchoredPosition = new Vector2(positionX, dailyFocusBar.anchoredPosition.y);
    }

    private void UpdateGlobalFocusBarPosition(float positionX)
    {
        globalFocusBar.anchoredPosition = new Vector2(positionX, globalFocusBar.anchoredPosition.y);
    }

    public void DailyLeaderboardButtonOnClick()
    {
        ShowDailyBoard();
        // Each tween starts from the bar's current x, so a click during a running slide continues
        // from where the bar is. Both tweens run 0.4 seconds with OutExpo easing.
        DOTween.To(UpdateFocusBarPosition, dailyFocusBar.anchoredPosition.x, _dailyFocusBarPositionOffset, 0.4f)
            .SetEase(Ease.OutExpo);
        DOTween.To(UpdateGlobalFocusBarPosition, globalFocusBar.anchoredPosition.x, _globalFocusBarPositionOffset * 3,
            0.4f).SetEase(Ease.OutExpo);
    }

    public void GlobalLeaderboardButtonOnClick()
    {
        ShowGlobalBoard();
        DOTween.To(UpdateFocusBarPosition, dailyFocusBar.anchoredPosition.x, _dailyFocusBarPositionOffset * 3, 0.4f)
            .SetEase(Ease.OutExpo);
        DOTween.To(UpdateGlobalFocusBarPosition, globalFocusBar.anchoredPosition.x, _globalFocusBarPositionOffset, 0.4f)
            .SetEase(Ease.OutExpo);
    }
}
