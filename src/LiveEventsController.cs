using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps the live-event tournaments set up in the scene and times them by the game server's league
/// period, which settles at the server's settle time and starts again at once. Also holds the
/// league names, colors, key looks and reward tiers, starts a tournament's mission and sends scores
/// to the server.
/// </summary>
public class LiveEventsController : MonoBehaviour
{
    [Serializable]
    public class KeyRewardConfig
    {
        public Sprite keySprite;
        public Color textColor = Color.white;
    }

    /// <summary>
    /// One reward for a run of places, counted on from the previous tier; rewards are comma
    /// separated, e.g. "500 COINS,20 GEMS".
    /// </summary>
    [Serializable]
    public class RewardTier
    {
        public int places;
        public string rewards;
    }

    [Serializable]
    public class LeagueRewards
    {
        public List<RewardTier> tiers = new List<RewardTier>();
    }

    /// <summary>
    /// The campaign stars board; tournament boards use their tournament ids, which start at 1.
    /// </summary>
    public const int bestCampaignPlayersLeaderboardId = 0;

    private static LiveEventsController instance;

    public static LiveEventsController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<LiveEventsController>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Order matters: the lobby plays index 0 for time and endless mode and index 2 for quick mode.
    /// </summary>
    [SerializeField]
    private List<Tournament> tournaments = new List<Tournament>();

    /// <summary>
    /// Must match the server's league period.
    /// </summary>
    [SerializeField]
    private long eventLengthSeconds = 24 * 60 * 60;

    [SerializeField]
    private string[] leagueNames = new string[0];

    public List<Color> leaguesColors = new List<Color> { Color.white };

    /// <summary>
    /// One entry per key type: A, B and C.
    /// </summary>
    public KeyRewardConfig[] keysRewardConfig = { new KeyRewardConfig(), new KeyRewardConfig(), new KeyRewardConfig() };

    /// <summary>
    /// One entry per league; every tournament and event pays the same tiers.
    /// </summary>
    [SerializeField]
    private List<LeagueRewards> tournamentRewards = new List<LeagueRewards>();

    [SerializeField]
    private List<LeagueRewards> eventRewards = new List<LeagueRewards>();

    public event Action onTournamentRequestAction;
    public event Action onEventRequestAction;
    public event Action onEventStartedAction;
    public event Action onRequestTournamentMessagesCompleted;

    private LiveEvent currentEvent;
    // Server clock minus device clock, in milliseconds, from the last league info.
    private long clockOffset;

    private long now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + clockOffset;

    private void Awake()
    {
        // One controller lives across scenes; a copy loaded with a later scene removes itself.
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }

        instance = this;
        if (transform.parent == null)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    private void Start()
    {
        if (instance != this)
        {
            return;
        }

        requestTournaments(null);
    }

    #region Tournaments and event

    /// <summary>
    /// Returns a new list, so callers may add to it. A tournament the server has not timed yet has
    /// no window and counts as active.
    /// </summary>
    public List<Tournament> GetTournaments(bool activeOnly)
    {
        rollEvent();
        List<Tournament> list = new List<Tournament>();
        foreach (Tournament tournament in tournaments)
        {
            if (!activeOnly || tournament.startTimestamp <= now)
            {
                list.Add(tournament);
            }
        }

        return list;
    }

    public LiveEvent GetCurrentEvent()
    {
        rollEvent();
        return currentEvent;
    }

    /// <summary>
    /// Milliseconds until the current event settles; 0 when no event is known.
    /// </summary>
    public long GetRemainingTimeOfCurrentEvent()
    {
        rollEvent();
        return currentEvent == null ? 0 : Math.Max(0, currentEvent.endTimestamp - now);
    }

    /// <summary>
    /// Milliseconds left in the session tournament; 0 when it has no window.
    /// </summary>
    public long GetRemainingTimeOfCurrentTournament()
    {
        rollEvent();
        Tournament tournament = GameData.Instance.getSessionTournament();
        if (tournament == null || tournament.endTimestamp < 0)
        {
            return 0;
        }

        return Math.Max(0, tournament.endTimestamp - now);
    }

    /// <summary>
    /// Asks the server for the league period. The events fire when the answer or the failure
    /// arrives, so waiting screens always close.
    /// </summary>
    private void requestTournaments(Action onDone)
    {
        onEventRequestAction?.Invoke();
        ZalviToServer.inst.GetLiveEventInfo(ret =>
        {
            if (ret.ret == 0)
            {
                applyEventInfo(ret.data);
            }

            tournamentsRequestDone(onDone);
        }, () => tournamentsRequestDone(onDone));
    }

    private void tournamentsRequestDone(Action onDone)
    {
        onEventStartedAction?.Invoke();
        onTournamentRequestAction?.Invoke();
        onRequestTournamentMessagesCompleted?.Invoke();
        onDone?.Invoke();
    }

    /// <summary>
    /// Server times are in seconds. The event id counts league periods since 1970.
    /// </summary>
    private void applyEventInfo(ZalviToServer.LiveEventData data)
    {
        clockOffset = data.curtime * 1000 - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        long end = data.settletime * 1000;
        long start = end - eventLengthSeconds * 1000;
        currentEvent = new LiveEvent((int)(data.settletime / Math.Max(1, eventLengthSeconds)), start, end);
        setTournamentWindows();
        if (GameData.Instance != null)
        {
            GameData.Instance.setLiveEventEndTimestamp(end);
        }
    }

    /// <summary>
    /// A settled period is followed at once by the next one, so a passed end moves the event on by
    /// whole periods.
    /// </summary>
    private void rollEvent()
    {
        long length = Math.Max(1, eventLengthSeconds) * 1000;
        if (currentEvent == null || now < currentEvent.endTimestamp)
        {
            return;
        }

        long periods = (now - currentEvent.startTimestamp) / length;
        currentEvent = new LiveEvent(currentEvent.eventId + (int)periods, currentEvent.startTimestamp + periods * length,
            currentEvent.endTimestamp + periods * length);
        setTournamentWindows();
    }

    private void setTournamentWindows()
    {
        foreach (Tournament tournament in tournaments)
        {
            tournament.eventId = currentEvent.eventId;
            tournament.startTimestamp = currentEvent.startTimestamp;
            tournament.endTimestamp = currentEvent.endTimestamp;
        }
    }

    #endregion

    #region Play

    /// <summary>
    /// With requestTournament the league period is asked for first and the mission starts when the
    /// answer or the failure arrives; port modes play offline too.
    /// </summary>
    public void PlayLiveEvent(Tournament tournament, bool requestTournament)
    {
        if (requestTournament)
        {
            requestTournaments(() => startTournament(tournament));
        }
        else
        {
            startTournament(tournament);
        }
    }

    private void startTournament(Tournament tournament)
    {
        // setSessionDataForLevel clears the session, so the tournament is set after it.
        GameData.Instance.setSessionDataForLevel(0, tournament.mission, tournament);
        GameData.Instance.setSessionLiveEvent(tournament);
        GameData.Instance.setTournamentEndTimestamp(tournament.endTimestamp);
        GameData.Instance.savePlayerData(true);
        if (ZalviToServer.inst != null)
        {
            ZalviToServer.inst.TrackEvent(ZalviToServer.TrackEventType.enteractivity, tournament.tournamentId.ToString());
        }

        if (LoadingPanel.inst != null)
        {
            LoadingPanel.inst.LoadScene("Game");
        }
        else
        {
            SceneManager.LoadScene("Game");
        }
    }

    #endregion

    #region Scores

    private static readonly Dictionary<TournamentGameMode, ZalviToServer.LiveEventType> leagueTypes =
        new Dictionary<TournamentGameMode, ZalviToServer.LiveEventType>
        {
            { TournamentGameMode.HORDE, ZalviToServer.LiveEventType.Groupattack },
            { TournamentGameMode.KILLING_FEAST, ZalviToServer.LiveEventType.GetCarter },
            { TournamentGameMode.CHALLENGE_RUSH, ZalviToServer.LiveEventType.Quickattack }
        };

    /// <summary>
    /// Sends the session tournament's best score to its server league. The server answers with
    /// the player's place there, kept as the tournament's leaderboard position.
    /// </summary>
    public void SendTrophyScore()
    {
        Tournament tournament = GameData.Instance.getSessionTournament();
        if (!leagueTypes.TryGetValue(tournament.gameMode, out ZalviToServer.LiveEventType leagueType))
        {
            return;
        }

        int score = GameData.Instance.getTournamentHighScore(tournament.tournamentId);
        if (score <= 0)
        {
            return;
        }

        int tournamentId = tournament.tournamentId;
        ZalviToServer.inst.GetLiveEventRewards(leagueType, score, ret =>
        {
            if (ret.ret == 0 && GameData.Instance != null)
            {
                GameData.Instance.setTournamentLeaderboardPosition(tournamentId, ret.data.explevel);
            }
        });
    }

    /// <summary>
    /// Records a run's score in the session tournament's server league and hands on the server's
    /// rewards for it (a cup for a new best); none for a mode without a league, a run without a
    /// score, or when the server does not answer.
    /// </summary>
    public void GetRunRewards(int score, Action<ZalviToServer.LiveEventRewards> onDone)
    {
        if (score <= 0 || !leagueTypes.TryGetValue(GameData.Instance.getSessionTournament().gameMode, out ZalviToServer.LiveEventType leagueType))
        {
            onDone(default);
            return;
        }

        ZalviToServer.inst.GetLiveEventRewards(leagueType, score, ret => onDone(ret.ret == 0 ? ret.data : default), () => onDone(default));
    }

    /// <summary>
    /// Writes the campaign star count into the player's cloud profile.
    /// </summary>
    public void SendStarsScore()
    {
        ZalviToServer.inst.UploadSyncData(new Dictionary<string, string>
        {
            { "starsCount", GameData.Instance.getStarsCount().ToString() }
        }, null);
    }

    #endregion

    #region Leagues and rewards

    /// <summary>
    /// Unnamed leagues are numbered from 1, as their localized names are.
    /// </summary>
    public string GetLeagueName(int leagueIndex)
    {
        if (leagueIndex >= 0 && leagueIndex < leagueNames.Length)
        {
            return leagueNames[leagueIndex];
        }

        return "League" + (leagueIndex + 1);
    }

    public string GetTournamentReward(int tournamentId, int leagueIndex, int position, out int numberOfPositions)
    {
        return getTierReward(tournamentRewards, leagueIndex, position, out numberOfPositions);
    }

    public string GetEventReward(int eventId, int leagueIndex, int position, out int numberOfPositions)
    {
        return getTierReward(eventRewards, leagueIndex, position, out numberOfPositions);
    }

    /// <summary>
    /// Finds the tier holding the 1-based position and returns its rewards and how many places it
    /// covers. Past the last tier it returns "" and 0, which ends the callers' loops. A league past
    /// the list uses the last one.
    /// </summary>
    private static string getTierReward(List<LeagueRewards> leagues, int leagueIndex, int position, out int numberOfPositions)
    {
        numberOfPositions = 0;
        if (leagues.Count == 0)
        {
            return "";
        }

        int firstPlace = 1;
        foreach (RewardTier tier in leagues[Mathf.Clamp(leagueIndex, 0, leagues.Count - 1)].tiers)
        {
            if (tier.places <= 0)
            {
                break;
            }

            if (position >= firstPlace && position < firstPlace + tier.places)
            {
                numberOfPositions = tier.places;
                return tier.rewards ?? "";
            }

            firstPlace += tier.places;
        }

        return "";
    }

    #endregion
}
