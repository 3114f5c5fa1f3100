/*
 * Shows the live-event results board after a game and controls its continue button. On enable it
 * checks whether the daily tournament is over. If so, it shows the over message and either unlocks
 * continue or goes to the global board step; if not, it starts with the board id step. The
 * completion handlers chain board id, score submission, position lookup and global board id. Each
 * failed step goes through RequestFailed, which retries that step by method name.
 */
using static ZalviToServer;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventGameResultsBoardPopup : MonoBehaviour
{
    public LeaderboardPanel leadrboardPanel;
    public DisableableButton continueButton;

    private Tournament _tournament;
    private int _requestFailedCount;
    private int _tournamentBoardId;
    private int _tournamentGlobalBoardId;
    private bool _dailyTournamentEnded;
    private string _requestRetryMethodName;

    private void OnEnable()
    {
        _tournament = GameData.Instance.getSessionTournament();
        leadrboardPanel.SetTournament(_tournament);
        leadrboardPanel.dailyBoard.SetBoardVisibility(false);
        // The daily tournament counts as ended when under 5 time units remain or there is no end
        // timestamp, and the session tournament's progress is then set to -1.
        if (LiveEventsController.Instance.GetRemainingTimeOfCurrentTournament() < 5 ||
            GameData.Instance.getTournamentEndTimestamp() <= 0)
        {
            _dailyTournamentEnded = true;
            GameData.Instance.setTournamentProgress(GameData.Instance.getSessionTournament().tournamentId, -1);
            leadrboardPanel.dailyBoard.ShowTournamentOverMessage();
            // Continue unlocks at once only when the whole event is also nearly over; otherwise
            // GetGlobalBoardId runs and the button keeps its current state.
            if (LiveEventsController.Instance.GetRemainingTimeOfCurrentEvent() < 5)
            {
                continueButton.SetState(true);
            }
            else
            {
                GetGlobalBoardId();
            }
        }
        else
        {
            _dailyTournamentEnded = false;
            // Outside OnEnable, only a successful SendTournamentGlobalScoreCompleted turns the
            // button back on.
            continueButton.SetState(false);
            GetBoardId();
        }
    }

    private void noConnectionRetry()
    {
        // Invoke calls the stored step by name on this component, so every step name passed to
        // RequestFailed must match a method in this class.
        Invoke(_requestRetryMethodName, 1.0f);
    }

    private void RequestFailed(string requestRetryMethodName)
    {
        // When offline and the popup is shown, the step name is kept for noConnectionRetry and no
        // timed retry is scheduled; otherwise the step is retried after one second.
        if (!InternetConnectionManager.Instance.isConnected())
        {
            CheckInternetConnection ci = GetComponent<CheckInternetConnection>();
            if (ci && ci.showPopup(noConnectionRetry))
            {
                _requestRetryMethodName = requestRetryMethodName;
                return;
            }
        }

        // The failure count wraps back to 0 after reaching 6 and does not limit the number of
        // retries.
        _requestFailedCount++;
        if (_requestFailedCount > 5)
        {
            _requestFailedCount = 0;
        }

        Invoke(requestRetryMethodName, 1.0f);
    }

    private void SendTournamentGlobalScoreCompleted(bool success)
    {
        if (!success)
        {
            RequestFailed("SendTournamentGlobalScore");
            return;
        }

        // Daily scores are fetched only while the daily tournament is still running, but continue
        // unlocks either way.
        if (!_dailyTournamentEnded)
        {
            leadrboardPanel.dailyBoard.GetDailyScores(_tournament);
        }

        continueButton.SetState(true);
    }

    private void SendTournamentGlobalScore()
    {
        LiveEventModeController.Instance.GetScore();
    }

    private void GetGlobalBoardIdCompleted(bool success, int boardId)
    {
        if (!success)
        {
            RequestFailed("GetGlobalBoardId");
            return;
        }

        // A negative board id ends the chain here without storing the id or unlocking continue.
        if (boardId < 0)
        {
            int tournamentLeagueIndex = GameData.Instance.getTournamentLeagueIndex(_tournament.gameMode);
            return;
        }

        _tournamentGlobalBoardId = boardId;
        SendTournamentGlobalScore();
    }

    private void GetGlobalBoardId()
    {
        int tournamentLeagueIndex = GameData.Instance.getTournamentLeagueIndex(_tournament.gameMode);
    }

    private void GetPlayerTournamentPosition()
    {
        ZalviToServer.inst.GetLeaderboard(int.MaxValue, ret =>
        {
            // The stored position is the 1-based index of this device's entry in the full
            // leaderboard, so a missing entry gives 0.
            GameData.Instance.setTournamentLeaderboardPosition(_tournament.tournamentId, ret.data.leaderboard.FindIndex(e => e.playerid == BelveDex.Utils.GetUniqueDeviceId()) + 1);
            GetGlobalBoardId();
        }, () => RequestFailed("GetPlayerTournamentPosition"));
    }

    private void SendTournamentScoreCompleted(bool success)
    {
        if (!success)
        {
            RequestFailed("SendTournamentScore");
            return;
        }

        GetPlayerTournamentPosition();
    }

    private void SendTournamentScore()
    {
        LiveEventModeController.Instance.GetScore();
    }

    private void GetBoardIdCompleted(bool success, int boardId)
    {
        if (!success)
        {
            RequestFailed("GetBoardId");
            return;
        }

        if (boardId < 0)
        {
            int tournamentLeagueIndex = GameData.Instance.getTournamentLeagueIndex(_tournament.gameMode);
            return;
        }

        _tournamentBoardId = boardId;
        SendTournamentScore();
    }

    private void GetBoardId()
    {
        // The server keeps a single league board, so the tournament's id names it.
        GetBoardIdCompleted(true, _tournament.tournamentId);
    }
}
