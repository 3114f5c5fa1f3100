/*
 * Runs the end-of-match results screen each time the panel is enabled. First it stops gameplay,
 * saves player data and resets every readout to zero. It then places the gem and coin icons for
 * tutorial or normal layout and plays a victory scale-in. When that animation finishes it asks the
 * current mission's first objective for rewards. The rewards callback fills in the score and best
 * score, counts up gems and coins, adds XP and credits the rewards through GetReward. The lobby
 * and replay buttons appear only after the coin count-up ends, and each one loads a scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result panel.
/// </summary>
public class ResultPanel : MonoBehaviour
{
    [SerializeField]
    public Image victory;

    [SerializeField]
    public Image scorePanel;

    [SerializeField]
    public Image gemIcon;

    [SerializeField]
    public Image coinIcon;

    [SerializeField]
    public Text score;

    [SerializeField]
    public Text best;

    [SerializeField]
    public Text gem;

    [SerializeField]
    public Text coin;

    [SerializeField]
    public Text piece;

    [SerializeField]
    public Button lobbyBtn;
    
    [SerializeField]
    public Button replayBtn;

    /// <summary>
    /// Y positions for the gem and coin icons: tutorialHeight is used while the score panel is
    /// hidden, and normalHeight when it is shown.
    /// </summary>
    private float normalHeight = -112.6f;
    private float tutorialHeight = -52.3f;
    
    /// <summary>
    /// Set in the GetRewards callback and read afterwards by the tween completion callbacks and by
    /// GetReward.
    /// </summary>
    private Rewards rewards;

    private void OnEnable()
    {
        // Both buttons stay hidden until the coin count-up completes, so the player cannot leave
        // mid-animation.
        this.lobbyBtn.gameObject.SetActive(false);
        this.replayBtn.gameObject.SetActive(false);
        
        // Resets the readouts to zero so that values from an earlier showing are not visible
        // during the victory intro.
        this.score.text = "0";
        this.best.text = "0";
        this.gem.text = "0";
        this.coin.text = "0";
        // Stops gameplay in steps: it clears the running flag, turns off enemy spawners, lowers
        // the player's targeting priority, disables the player and stops the level.
        LevelController.Instance.gameRunning = false;
        LiveEventModeController.Instance.GetFailureScreenHandler().toggleEnemySpawners(false);
        LiveEventModeController.Instance.SwitchObjectsToHide(false);
        LevelController.Instance.player.GetComponent<AttackTarget>().defaultPriority = -1;
        LevelController.Instance.player.GetComponent<PlayerController>().disablePlayer(false);
        LevelController.Instance.stopGame();
        // Saves once on entry; GetReward saves again after the rewards are credited.
        GameData.Instance.savePlayerData(true);
        AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);
        GameData.Instance.disableAndroidBackButton();
        
        // The tutorial shows no score, so its panel is hidden there.
        if (ObvaTixGameConfigs.mode == GameMode.Tutorial)
        {
            gemIcon.rectTransform.anchoredPosition = new Vector2(gemIcon.rectTransform.anchoredPosition.x, this.tutorialHeight);
            coinIcon.rectTransform.anchoredPosition = new Vector2(coinIcon.rectTransform.anchoredPosition.x, this.tutorialHeight);
            this.scorePanel.gameObject.SetActive(false);
        }
        else
        {
            gemIcon.rectTransform.anchoredPosition = new Vector2(gemIcon.rectTransform.anchoredPosition.x, this.normalHeight);
            coinIcon.rectTransform.anchoredPosition = new Vector2(coinIcon.rectTransform.anchoredPosition.x, this.normalHeight);
            this.scorePanel.gameObject.SetActive(true);
        }
        
        // Only the first objective is used, and it must be a LiveEventMode, or the cast throws
        // InvalidCastException.
        LiveEventMode objective = (LiveEventMode)(GameData.Instance.GetCurrentMission().ObjectivesData[0].Objective);
        // The image starts at four times its size and shrinks to 1 over 0.5s with OutBack
        // overshoot; rewards are requested only after this finishes.
        this.victory.transform.localScale = (Vector3.one) * 4f;
        this.victory.transform.DOScale(((((1f))))
        , 0.5f)
            .SetEase(Ease.OutBack)
            .OnComplete(delegate
            {
                objective.GetRewards(delegate(Rewards gotRewards)
                {
                    if (ObvaTixGameConfigs.mode != GameMode.Tutorial)
                    {
                        int value = LiveEventModeController.Instance.GetScore();
                        TournamentGameMode gameMode = GameData.Instance.getSessionTournament().gameMode;
                        int tournamentId = GameData.Instance.getSessionTournament().tournamentId;
                        int tournamentHighScore = GameData.Instance.getTournamentHighScore(tournamentId);
                        // Scrambles the score text for 1.2s, showing numerals, before it settles
                        // on the mode-specific representation of the value.
                        this.score.DOText (LiveEventModeController.GetProgressRepresentation(gameMode, value), 1.2f, true, ScrambleMode.Numerals);
                        
                        // A score of zero is never stored. Otherwise the score is stored when it
                        // beats the record under the mode's own comparison, or when there is no
                        // record yet (0). For example, stored 0 and score 350 gives a stored and
                        // displayed best of 350.
                        if (value != 0)
                        {
                            if (LiveEventModeController.IsScoreBetter(gameMode, value, tournamentHighScore) ||
                                tournamentHighScore == 0)
                            {
                                GameData.Instance.setTournamentHighScore(tournamentId, value);
                                tournamentHighScore = value;
                            }
                        }
                        
                        this.best.DOText(LiveEventModeController.GetProgressRepresentation(GameData.Instance.getSessionTournament().gameMode, tournamentHighScore), 1.2f, true, ScrambleMode.Numerals);
                    }
                    
                    // Used only in the log line at the end of this callback.
                    bool gotAnyReward = gotRewards.EventTrophiesAmount > 0 ||
                                        gotRewards.CoinsAmount > 0 ||
                                        gotRewards.GemsAmount > 0 ||
                                        gotRewards.KeyAmount > 0;
                    
                    this.rewards = gotRewards;
                    // The final amount is written first and then parsed back as the tween's end
                    // value. For example, GemsAmount 25 counts from 0 to 25 over 1.2s, and
                    // OnComplete then writes the exact "25".
                    this.gem.text = rewards.GemsAmount + "";
                    DOVirtual.Float(0, float.Parse(this.gem.text), 1.2f, delegate (float val)
                        {
                            this.gem.text = Mathf.RoundToInt(val) + "";
                        })
                        .OnComplete(delegate
                        {
                            this.gem.text = rewards.GemsAmount + "";
                        });
                    
                    this.coin.text = this.rewards.CoinsAmount + "";
                    DOVirtual.Float(0, float.Parse(this.coin.text), 1.2f, delegate (float val)
                        {
                            this.coin.text = Mathf.RoundToInt(val) + "";
                        })
                        .OnComplete(delegate
                        {
                            this.coin.text = rewards.CoinsAmount + "";
                            // The lobby button appears once coins finish counting; replay is
                            // offered only outside the tutorial.
                            this.lobbyBtn.gameObject.SetActive(true);

                            if (ObvaTixGameConfigs.mode != GameMode.Tutorial)
                            {
                                this.replayBtn.gameObject.SetActive(true);
                            }
                        });
                    
                    float xp = GameData.Instance.getSessionMandatoryObjectivesXp() +
                               GameData.Instance.getSessionOptionalObjectivesXp();
                    float xpFromKilledEnemies = GameData.Instance.getSessionEnemyXp();

                    // XP is the objective XP plus the enemy XP, scaled by the boost and truncated.
                    // For example, objectives 120 and enemies 30 with a boost of 0.5 give 150 ×
                    // 1.5 = 225.
                    int totalXPFromGame = (int) (((xp + xpFromKilledEnemies) * (1.0f + GameData.Instance.playerXPBoost)));
                    int totalXPFromCanister = 0;

                    GameData.Instance.addXp(totalXPFromGame + totalXPFromCanister);

                    // Credits the rewards right away, without waiting for the count-up tweens.
                    GetReward();

                    Debug.LogWarning("gotAnyReward " + gotAnyReward);
                });
            });
        
        // tutorial
        if(ObvaTixGameConfigs.mode== GameMode.Tutorial)
        {
            ObvaTixTutorialManager.inst.EndGuide();
            AnalyzeManager.inst.OnCompleted($"{ObvaTixGameConfigs.mode}_{ObvaTixGameConfigs.tutorial}");
        }else
        {
            AnalyzeManager.inst.OnCompleted($"{ObvaTixGameConfigs.mode}");
        }
    }

    /// <summary>
    /// Credits each positive reward amount, tagged with the session tournament as its source.
    /// Trophies are also reported to the live events controller. The tournament is then marked with
    /// progress 1 and data is saved.
    /// </summary>
    private void GetReward()
    {
        // "G" yields the enum member's name, so the tag is that name followed by "Tournament" and
        // the numeric id.
        string pickupSourceLocation = GameData.Instance.getSessionTournament().gameMode.ToString("G") + "Tournament" + GameData.Instance.getSessionTournament().tournamentId;
        if (this.rewards.CoinsAmount > 0)
        {
            GameData.Instance.addCoins(this.rewards.CoinsAmount, pickupSourceLocation);
        }

        if (this.rewards.GemsAmount > 0)
        {
            GameData.Instance.addGems(this.rewards.GemsAmount, pickupSourceLocation);
        }
        
        if (this.rewards.EventTrophiesAmount > 0)
        {
            GameData.Instance.addEventTrophies(this.rewards.EventTrophiesAmount);
            LiveEventsController.Instance.SendTrophyScore();
        }

        if (this.rewards.KeyAmount > 0)
        {
            // KeyType is an int compared against the cast key enums; any other value grants no
            // keys.
            switch (this.rewards.KeyType)
            {
                case (int) GameCurrency.KEYS_A:
                    GameData.Instance.addKeys(GameCurrency.KEYS_A, this.rewards.KeyAmount, "LiveEventGameplay", false);
                    break;
                case (int) GameCurrency.KEYS_B:
                    GameData.Instance.addKeys(GameCurrency.KEYS_B, this.rewards.KeyAmount, "LiveEventGameplay", false);
                    break;
                case (int) GameCurrency.KEYS_C:
                    GameData.Instance.addKeys(GameCurrency.KEYS_C, this.rewards.KeyAmount, "LiveEventGameplay", false);
                    break;
            }
        }

        // Progress is set to 1 whether or not any reward was granted.
        GameData.Instance.setTournamentProgress(GameData.Instance.getSessionTournament().tournamentId, 1);
        GameData.Instance.savePlayerData();
    }
    
    public void OnLobbyBtn()
    {
        // Clears the tutorial type before returning to the main menu.
        ObvaTixGameConfigs.tutorial = ObvaTixTutorialType.Close;
        // Disabling both buttons stops a second click from starting another scene load.
        this.lobbyBtn.interactable = false;
        this.replayBtn.interactable = false;
        Debug.LogWarning("OnLobbyBtn");
        LoadingPanel.inst.LoadScene("MainMenu");
    }
    
    public void OnReplayBtn()
    {
        // Same double-load guard as the lobby button, but it reloads the Game scene.
        this.replayBtn.interactable = false;
        this.lobbyBtn.interactable = false;
        Debug.LogWarning("OnReplayBtn");
        LoadingPanel.inst.LoadScene("Game");
    }
}
