/*
 * Drives a live-event mission scene. Awake reads the current mission from GameData and switches
 * itself off unless it is a live event. Start wires the fail and success screens, the centre text
 * and the objective's completion and failure events to the result panel. Static helpers format and
 * compare tournament scores per game mode, and the remaining methods are entry points that other
 * scene objects reach through the lazily found singleton. The serializable classes below group UI
 * references for the inspector.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventModeController : MonoBehaviour
{
    public Transform CanvasTransform;
    public MapGenerator MapGenerator;
    public List<GameObject> ObjectsToHide;
    public ResultPanel result;

    [SerializeField]
    private CenterInfo centerInfo;
    [SerializeField]
    private LiveEventSuccessScreenController liveEventSuccessScreenController;
    [SerializeField]
    private LiveEventFailScreenController liveEventFailScreenController;

    /// <summary>
    /// Cached by Instance after the first scene search.
    /// </summary>
    private static LiveEventModeController instance;

    private Mission currentMission;

    public static LiveEventModeController Instance
    {
        // Unity's overloaded null check also treats a destroyed controller as null, so a later
        // access searches the scene again.
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<LiveEventModeController>();
            }

            return instance;
        }
    }

    private void Awake()
    {
        // Cached here because Start and GetScore read it. Deactivating the object on a
        // non-live-event mission means Unity never calls Start, so nothing below runs for other
        // mission types.
        currentMission = GameData.Instance.GetCurrentMission();
        if (currentMission.MissionType != MissionType.LiveEvent)
        {
            gameObject.SetActive(false);
            return;
        }
        centerInfo.InitializeCenterCounter(CanvasTransform);
    }

    private void Start()
    {
        // Both screens are set up before the objective events are subscribed, so they are ready if
        // the objective ends straight away. Only the first objective is used, here and throughout
        // the class.
        liveEventFailScreenController.Initialize(currentMission.ObjectivesData[0].Objective);
        liveEventSuccessScreenController.Initialize();

        disablePlayerEnemySpawner();
        // Sets the session's lowest health percentage to 1f, meaning full health, before play
        // begins.
        GameData.Instance.setLowestHealthPercentage(1f);

        // The as-cast passes null to PrepareStartSequence when the first objective is not a
        // LiveEventMode.
        centerInfo.PrepareStartSequence(currentMission.ObjectivesData[0].Objective as LiveEventMode);
        centerInfo.Start();
        
        currentMission.ObjectivesData[0].Objective.ObjectiveCompletedEvent += () =>
        {
            if (GameData.Instance.getSessionTournament().isSpecialTournament) {
                // In a special tournament the run's score is compared with the current stage goal
                // using the mode's rules.
                if(IsScoreBetterOrEqual(GameData.Instance.getSessionTournament().gameMode, GetScore(), GameData.Instance.GetCurrentStageGoal())) {
                    result.gameObject.SetActive(true);
                }else {
                    result.gameObject.SetActive(true);
                }
            }else {
                result.gameObject.SetActive(true);
            }
        };
        currentMission.ObjectivesData[0].Objective.ObjectiveFailedEvent += () =>
        {
            result.gameObject.SetActive(true);
        };
    }

    public LiveEventFailScreenController GetFailureScreenHandler()
    {
        return liveEventFailScreenController;
    }

    public void PlayerDied()
    {
        // Reads the mission from GameData again instead of using currentMission.
        LiveEventMode currentEvent = GameData.Instance.GetCurrentMission().ObjectivesData[0].Objective as LiveEventMode;
        // Horde events skip any score check and open the result panel at once.
        bool isHordeLiveEvent = currentEvent is HordeLiveEvent;
        if (!GameData.Instance.getSessionTournament().isSpecialTournament) {
            // Regular Tournament
            if(isHordeLiveEvent) {
                result.gameObject.SetActive(true);
            }else {
                if(currentEvent != null && currentEvent.GetScore() <= 0) {
                    result.gameObject.SetActive(true);
                }else {
                    result.gameObject.SetActive(true);
                }
            }
        } else {
            // Special Tournament
            if(isHordeLiveEvent) {
                result.gameObject.SetActive(true);
                return;
            }

            var score = currentEvent.GetScore();
            var goal = GameData.Instance.GetCurrentStageGoal();

            if(IsScoreBetterOrEqual(GameData.Instance.getSessionTournament().gameMode, score, goal)) {
                result.gameObject.SetActive(true);
            }else {
                result.gameObject.SetActive(true);
            }
        }
    }

    public Sequence ShowCenterText(string text)
    {
        return centerInfo.ShowText(text, DOTween.Sequence());
    }

    public int GetScore()
    {
        // A direct cast, so a first objective that is not a LiveEventMode throws
        // InvalidCastException instead of producing null.
        return ((LiveEventMode)currentMission.ObjectivesData[0].Objective).GetScore();
    }

    private static void disablePlayerEnemySpawner()
    {
        // Unity's bool conversion is false when the player has no EnemySpawner, so a missing
        // component is skipped.
        var playerEnemySpawner = LevelController.Instance.player.GetComponent<EnemySpawner>();
        if (playerEnemySpawner)
        {
            playerEnemySpawner.enabled = false;
        }
    }

    /// <summary>
    /// Turns a raw score into display text for the given mode. NONE returns "0" and any unlisted
    /// mode throws.
    /// </summary>
    public static string GetProgressRepresentation(TournamentGameMode tournamentGameMode, int score,
        bool showFraction = false)
    {
        switch (tournamentGameMode)
        {
            case TournamentGameMode.HORDE:
                // Horde scores are times in hundredths of a second. Example: 372550 gives h=1,
                // m=2, s=5, c=50, which is "1:02:05.50" with the fraction and "1:02:05" without
                // it. Without hours, 6150 gives "01:01.50".
                var h = score / 360000;
                var m = score % 360000 / 6000;
                var s = score % 6000 / 100;
                // Only seconds and hundredths are clamped to zero, so a negative score shows a
                // zero seconds part.
                s = Mathf.Clamp(s, 0, int.MaxValue);
                var c = score % 100;
                c = Mathf.Clamp(c, 0, int.MaxValue);
                if (showFraction)
                {
                    return h > 0 ? $"{h}:{m:00}:{s:00}.{c:00}" : $"{m:00}:{s:00}.{c:00}";
                }

                return h > 0 ? $"{h}:{m:00}:{s:00}" : $"{m:00}:{s:00}";
            case TournamentGameMode.KILLING_FEAST:
            case TournamentGameMode.CHALLENGE_RUSH:
            case TournamentGameMode.GATHER_PRESENTS:
            case TournamentGameMode.GATHER_LANTERNS:
                // Count-based modes show the score floored at zero.
                return Convert.ToString(Mathf.Clamp(score, 0, int.MaxValue));
            default:
                throw new ArgumentOutOfRangeException(nameof(tournamentGameMode), tournamentGameMode, null);
            case TournamentGameMode.NONE:
                return "0";
        }
    }

    /// <summary>
    /// Strict comparison of a new score (left) against an existing one (right). For Horde a lower
    /// time is better, and a right score of 0 or less counts as no record, so any left wins.
    /// Example: left 5000, right 0 gives true. Other listed modes need a strictly higher count.
    /// NONE is never better.
    /// </summary>
    public static bool IsScoreBetter(TournamentGameMode tournamentGameMode, int leftSideScore, int rightSideScore)
    {
        switch (tournamentGameMode)
        {
            case TournamentGameMode.HORDE:
                return leftSideScore < rightSideScore ||
                       rightSideScore <= 0; // survival time has to be less, unless there is no score to compare with
            case TournamentGameMode.KILLING_FEAST:
            case TournamentGameMode.CHALLENGE_RUSH:
            case TournamentGameMode.GATHER_PRESENTS:
            case TournamentGameMode.GATHER_LANTERNS:
                return leftSideScore > rightSideScore; // overall killed total has to be bigger
            default:
                throw new ArgumentOutOfRangeException(nameof(tournamentGameMode), tournamentGameMode, null);
            case TournamentGameMode.NONE:
                return false;
        }
    }

    /// <summary>
    /// Same rules as IsScoreBetter, except that a tie also counts. Example: Horde left 6000 and
    /// right 6000 gives true here and false there.
    /// </summary>
    public static bool IsScoreBetterOrEqual(TournamentGameMode tournamentGameMode, int leftSideScore, int rightSideScore)
    {
        switch (tournamentGameMode)
        {
            case TournamentGameMode.HORDE:
                return leftSideScore <= rightSideScore ||
                       rightSideScore <= 0; // survival time has to be less, unless there is no score to compare with
            case TournamentGameMode.KILLING_FEAST:
            case TournamentGameMode.CHALLENGE_RUSH:
            case TournamentGameMode.GATHER_PRESENTS:
            case TournamentGameMode.GATHER_LANTERNS:
                return leftSideScore >= rightSideScore; // overall killed total has to be bigger
            default:
                throw new ArgumentOutOfRangeException(nameof(tournamentGameMode), tournamentGameMode, null);
            case TournamentGameMode.NONE:
                return false;
        }
    }

    /// <summary>
    /// Creates the list on first use when it was not set in the inspector.
    /// </summary>
    public void AddObjectToHide(GameObject go)
    {
        if (ObjectsToHide == null)
        {
            ObjectsToHide = new List<GameObject>();
        }
        ObjectsToHide.Add(go);
    }

    /// <summary>
    /// Sets the active state of every listed object, in list order.
    /// </summary>
    public void SwitchObjectsToHide(bool state)
    {
        for (int i = 0; i < ObjectsToHide.Count; i++)
        {
            ObjectsToHide[i].SetActive(state);
        }
    }

    public int GetSessionXpClaimed()
    {
        // Passes the request through to the success screen controller, which holds the session's
        // claimed XP.
        return liveEventSuccessScreenController.GetSessionXpClaimed();
    }
}

/// <summary>
/// Groups the success screen's UI references so they appear as one block in the inspector.
/// </summary>
[Serializable]
public class SpecialLiveEventSuccessScreen
{
    public Text YourScoreText;
    public Text GoalText;
    public Text PromotionText;
    public XpLevelProgressHandler XpLevelProgressHandler;
    public DelayedButton ContinueButton;
    public Text CoinsValueText;
    public Text GemsValueText;
    public Image SkillSprite;
    public GameObject Panel;
    /// <summary>
    /// Excluded from Unity serialization, so it stays unset in the inspector and has to be assigned
    /// at runtime.
    /// </summary>
    [NonSerialized] public CustomReward CustomReward;
    public GameObject SubscriptionBoostBadgeRef;
}

/// <summary>
/// Groups the rewards panel's buttons, reward labels, key icons, score texts and chest effects for
/// inspector assignment.
/// </summary>
[Serializable]
public class LiveEventRewardsPanel
{
    public GameObject Panel;
    public DelayedButton ClaimRewardsButton;
    public DelayedButton ReviveForAdButton;
    public DelayedButton ReviveForGemsButton;
    public Text ReviveForGemsButtonAmountText;
    public DelayedButton ContinueButton;
    public DelayedButton DoubleRewardButton;
    public DelayedButton DoubleRewardButtonByGems;
    public Text GemsAmountLabel;
    /// <summary>
    /// A plain number, not a UI reference, kept beside the gems label.
    /// </summary>
    public int GemsAmount;
    public GameObject RankPointsBase;
    public Text RankPointsText;
    public GameObject CoinsBase;
    public Text CoinsText;
    public GameObject GemsBase;
    public Text GemsText;
    public GameObject KeysBase;
    public GameObject KeyA;
    public GameObject KeyB;
    public GameObject KeyC;
    public Text KeysText;
    public Text ScoreText;
    public GameObject HighScoreText;
    public Text HighScoreValueText;
    public Image NextRewardImage;
    public Text NextRewardDescription;
    public ParticleSystem ExplosionParticleSystem;
    public Text RewardsHeaderText;
    public Text RewardsFooterText;
    public GameObject ChestSplendorParticles;
    public GameObject ChestGlow;
}

/// <summary>
/// Holds the leaderboard panel root and its continue button.
/// </summary>
[Serializable]
public class LiveEventLeaderboardPanel
{
    public GameObject Panel;
    public DelayedButton ContinueButton;
}

/// <summary>
/// Pairs a chest image with its sprite set.
/// </summary>
[Serializable]
public class ChestSpritesContainer
{
    public Image ChestImage;
    public Sprite[] ChestSprites;
}
