/*
 * Runs the live event results screen shown when the player dies or the objective fails, with two
 * layouts chosen by the session tournament's special flag. Initialize must be called first: it
 * resets the revive count, collects the objective's enemy spawners that ShowFailScreen and
 * revivePlayer pause and resume, and wires the buttons of whichever layout applies. The regular
 * layout offers revives through usable revives, gems or ads, capped by maxRevive, and otherwise
 * returns to the menu or replays. The special layout scores the run, may store a new highscore,
 * awards XP with a subscription bonus and offers a retry paid in tickets.
 */
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Object = System.Object;


[Serializable]
public class LiveEventFailScreenController
{
    [SerializeField] private GameObject resultsBase;
    
    [SerializeField] private GameObject failPanel;
    [SerializeField] private GameObject tipGameObject;

    [SerializeField] private DelayedButton backToMenuButton;
    [SerializeField] private DelayedButton repeatEventButton;
    [SerializeField] private DelayedButton reviveForAdButton;
    [SerializeField] private DelayedButton reviveForUsableRevivesButton;
    [SerializeField] private DelayedButton reviveForGemsButton;
    [SerializeField] private Text reviveForGemsButtonAmountText;
    [SerializeField] private SpecialLiveEventFailScreenPanel specialLiveEventFailScreenPanel;
    [SerializeField] private GameObject SubscriptionBoostBadgeRef;
    
    /// <summary>
    /// With a cap of 1, CanRevive is true only until the first revive in a run, since Initialize
    /// resets revive to 0.
    /// </summary>
    private int maxRevive = 1; 
    
    private EnemySpawner[] objectiveEnemySpawners;
    
    private int _reviveForHCAmount;
    private bool _reviveForAdOption;
    private int revive;

    public void Initialize(Objective objective)
    {
	    revive = 0;
	    
        var tournament = GameData.Instance.getSessionTournament();
		
		// The results handler component is switched off here, and this controller shows
		// resultsBase itself.
		resultsBase.GetComponent<ResultsScreenHandler>().enabled = false;

        // Only spawners on active objects are found, because includeInactive defaults to false;
        // the array stays fixed for the run and is used by toggleEnemySpawners.
        objectiveEnemySpawners = objective.GetComponentsInChildren<EnemySpawner>();

        if (tournament.isSpecialTournament)
        {
            specialLiveEventFailScreenPanel.EnterCost = GameData.Instance.GetCurrentStageEnterCost();
            var failScreenPanel = specialLiveEventFailScreenPanel;
            failScreenPanel.RetryCostText.text = failScreenPanel.EnterCost.ToString();
            specialLiveEventFailScreenPanel.GoalText.text = LiveEventModeController.GetProgressRepresentation(
                tournament.gameMode, GameData.Instance.GetCurrentStageGoal(), false);
            specialLiveEventFailScreenPanel.RetryButton.onClick.AddListener(repeatSpecialEventButtonCallback);
            specialLiveEventFailScreenPanel.ContinueButton.onClick.AddListener(backToMenuButtonCallback);

            // Horde shows the down arrow and other modes the up arrow; showSpecialEventFailScreen
            // later starts the sine motion on the arrow chosen by the same test.
            if (tournament.gameMode == TournamentGameMode.HORDE)
            {
                specialLiveEventFailScreenPanel.UpgradeArrowDown.gameObject.SetActive(true);
                specialLiveEventFailScreenPanel.UpgradeArrowUp.gameObject.SetActive(false);
            }
            else
            {
                specialLiveEventFailScreenPanel.UpgradeArrowDown.gameObject.SetActive(false);
                specialLiveEventFailScreenPanel.UpgradeArrowUp.gameObject.SetActive(true);
            }
        }
        else
        {
            backToMenuButton.onClick.AddListener(backToMenuButtonCallback);
            repeatEventButton.onClick.AddListener(repeatEventButtonCallback);
            reviveForAdButton.onClick.AddListener(reviveForAdButtonCallback);
            reviveForGemsButton.onClick.AddListener(reviveForGemsButtonCallback);
            reviveForUsableRevivesButton.onClick.AddListener(reviveForUsableRevivesButtonCallback);

            // Remote resource values with fallbacks: 5 gems per revive, and the ad option off.
            _reviveForHCAmount = SWRVE.GetPlatformSpecificResourceAttribute<int>("AdsRewardedVideos", "GemsForRevive", 5);
            _reviveForAdOption = SWRVE.GetPlatformSpecificResourceAttribute<bool>("AdsRewardedVideos", "ReviveForAdOption", false);
            reviveForGemsButtonAmountText.text = _reviveForHCAmount.ToString();
        }
    }


    public void ShowFailScreen(bool isObjectiveFailed)
    {
        // Gameplay and spawning stop first for both layouts; showSpecialEventFailScreen repeats
        // these two steps.
        LevelController.Instance.gameRunning = false;
        toggleEnemySpawners(false);

        if (GameData.Instance.getSessionTournament().isSpecialTournament)
        {
            showSpecialEventFailScreen(isObjectiveFailed);
            return;
        }

        repeatEventButton.gameObject.SetActive(true);
        
        // Revives are offered only when the objective itself did not fail. Usable revives take
        // precedence; otherwise both remaining branches show the gems button and hide the ad
        // button, and the last one also shows the gem counter.
        if (!isObjectiveFailed && GameData.Instance.getUsableRevives() > 0)
        {
            LevelController.Instance.usableRevivesCounter.ShowCurrencyCounter();
            reviveForUsableRevivesButton.gameObject.SetActive(true);
        }
        else if (!GameData.Instance.IsRewardedVideoDisabledForGems(_reviveForHCAmount) && !isObjectiveFailed)
        {
            reviveForAdButton.gameObject.SetActive(false);
            reviveForGemsButton.gameObject.SetActive(true);
        }
        else if (!isObjectiveFailed)
        {
            reviveForGemsButton.gameObject.SetActive(true);
            reviveForAdButton.gameObject.SetActive(false);
            LevelController.Instance.hcCounter.ShowCurrencyCounter();
            if (!CanRevive())
            {
                reviveForAdButton.gameObject.SetActive(false);
                reviveForGemsButton.gameObject.SetActive(false);
            }
        }
        
        // After the first revive CanRevive is false, so this hides the ad and gems buttons; the
        // usable-revives button is not touched by this check.
        if (!CanRevive())
        {
            reviveForAdButton.gameObject.SetActive(false);
            reviveForGemsButton.gameObject.SetActive(false);     
        }
        
        LiveEventModeController.Instance.SwitchObjectsToHide(false);

        // A failed objective ends the game: the player's attack priority is set to -1, the player
        // is disabled, and the panel appears after a 1.5s delay. The delayed tween acts as a
        // timer: its OnStart resets the panel scale to 2.5 and springs it to 1 over 0.35s, and the
        // tip pops in 3s later.
        if (isObjectiveFailed)
        {
            LevelController.Instance.player.GetComponent<AttackTarget>().defaultPriority = -1;
            LevelController.Instance.player.GetComponent<PlayerController>().disablePlayer(false);
            LevelController.Instance.stopGame();
            failPanel.transform.DOScale(1f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction).SetDelay(1.5f).OnStart(() =>
            {
                resultsBase.SetActive(true);
                failPanel.SetActive(true);
                failPanel.transform.localScale = Vector3.one * 2.5f;
                failPanel.transform.DOScale(1f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction);
                tipGameObject.transform.localScale = Vector3.zero;
                tipGameObject.transform.DOScale(1f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction).SetDelay(3f);
                GameData.Instance.pushWindowOnStack(failPanel);
                GameData.Instance.setAndroidBackButtonAction(backToMenuButtonCallback);
            });
        }
        else
        {
            // Without a failed objective the game is not stopped and the panel shows at once, so a
            // revive can resume the same run.
            resultsBase.SetActive(true);
            failPanel.SetActive(true);
            failPanel.transform.localScale = Vector3.one * 2.5f;
            failPanel.transform.DOScale(1f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction);
            tipGameObject.transform.localScale = Vector3.zero;
            tipGameObject.transform.DOScale(1f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction).SetDelay(3f);
            GameData.Instance.pushWindowOnStack(failPanel);
            GameData.Instance.setAndroidBackButtonAction(backToMenuButtonCallback);
        }

        GameData.Instance.savePlayerData(true);
        AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);
    }

    private void showSpecialEventFailScreen(bool isObjectiveFailed)
    {
        LevelController.Instance.gameRunning = false;
        toggleEnemySpawners(false);
        // Retry is shown only if tickets cover the entry cost read in Initialize; for example, a
        // cost of 3 with 2 tickets hides it.
        specialLiveEventFailScreenPanel.RetryButton.gameObject.SetActive(GameData.Instance.getSpecialEventTickets() >= specialLiveEventFailScreenPanel.EnterCost);
        LiveEventModeController.Instance.SwitchObjectsToHide(false);
        LevelController.Instance.player.GetComponent<AttackTarget>().defaultPriority = -1;
        LevelController.Instance.player.GetComponent<PlayerController>().disablePlayer(false);
        LevelController.Instance.stopGame();
        
        // The code treats the first objective of the current mission as a LiveEventMode; the
        // as-cast yields null for any other type.
        var liveEvent = GameData.Instance.GetCurrentMission().ObjectivesData[0].Objective as LiveEventMode;
        var tournament = GameData.Instance.getSessionTournament();
        var isHordeLiveEvent = liveEvent is HordeLiveEvent;
        var scoreToBeat = GameData.Instance.GetSpecialEventCurrentHighscore();
        // The substitution applies only to a horde run that did not fail while the stored
        // highscore is 0.
        if (isHordeLiveEvent && !isObjectiveFailed && scoreToBeat == 0)
        {
            scoreToBeat = int.MaxValue; // first try for horde is always a new record
        }
            
        // A failed objective never counts as a record, so the record images stay off and the
        // highscore is not written.
        var isNewRecord = !isObjectiveFailed && LiveEventModeController.IsScoreBetterOrEqual(tournament.gameMode, liveEvent.GetScore(), scoreToBeat);
        specialLiveEventFailScreenPanel.RectImage.enabled = isNewRecord;
        specialLiveEventFailScreenPanel.TriangleImage.enabled = isNewRecord;
        // if objective failed and it's horde special event, we always put 0 as a result
        if (isHordeLiveEvent && isObjectiveFailed)
        {
            specialLiveEventFailScreenPanel.YourScoreText.text =
                LiveEventModeController.GetProgressRepresentation(tournament.gameMode, 0, false);
        }
        else
        {
            specialLiveEventFailScreenPanel.YourScoreText.text =
                LiveEventModeController.GetProgressRepresentation(tournament.gameMode, liveEvent.GetScore(), false);
                
        }
            
        if (isNewRecord)
        {
            // The stored highscore is replaced only on a new record, which then titles the score
            // as best rather than total.
            GameData.Instance.SetSpecialEventCurrentHighscore(liveEvent.GetScore());
            specialLiveEventFailScreenPanel.YourScoreTitleText.text = Localizer.Instance.getLocalizedText("YOUR_BEST_SCORE");
        }
        else
        {

            specialLiveEventFailScreenPanel.YourScoreTitleText.text = Localizer.Instance.getLocalizedText("YOUR_TOTAL_SCORE");
        }
        
        // The handler receives the level and XP from before the award, before addXp runs;
        // GetTotalXp then supplies the base award.
        specialLiveEventFailScreenPanel.XpLevelProgressHandler.SetLevelInformationBeforeAddXP(GameData.Instance.getPlayerLevel(),GameData.Instance.getPlayerXp());
        
        var xp = specialLiveEventFailScreenPanel.XpLevelProgressHandler.GetTotalXp();
        ShopManager.Instance.UpdateSubscriptionInformation(false);
        SubscriptionInfo subscriptionInfo = ShopManager.Instance.GetSubscriptionInfo();
        // The player counts as subscribed only when the info exists, isSubscribed is True and
        // isExpired is False; any other Result, such as Unknown, gives no bonus.
        var isPlayerSubscribed = subscriptionInfo != null && subscriptionInfo.isSubscribed().Equals(Result.True) && subscriptionInfo.isExpired().Equals(Result.False); 
        var bonus = 0;

        if (isPlayerSubscribed)
        {
            // The bonus is the boost share of the base XP, truncated by the int cast; for
            // instance, 150 XP with a boost of 0.2 gives 30, so 180 is added. Analytics record the
            // base and the bonus separately.
            bonus = (int) (xp * SubscriptionData.XpCoinPercentageBoost);
            SubscriptionBoostBadgeRef.SetActive(true);
            SubscriptionBoostBadgeRef.transform.DOPunchScale(Vector3.one * 1.15f, 0.5f, 3, 1f);
        }

        GameData.Instance.addXp(xp + bonus);
        LiveEventModeAnalytics.setReceivedXp(xp);
        LiveEventModeAnalytics.setReceivedSubscriptionBonusXp(bonus);

        // Uses the same delayed reveal as the regular layout; once the spring-in tween completes,
        // the arrow enabled in Initialize starts its sine movement.
        specialLiveEventFailScreenPanel.Panel.transform.DOScale(1f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction).SetDelay(1.5f)
            .OnStart(() =>
            {
                resultsBase.SetActive(true);
                specialLiveEventFailScreenPanel.Panel.SetActive(true);
                specialLiveEventFailScreenPanel.Panel.transform.localScale = Vector3.one * 2.5f;
                specialLiveEventFailScreenPanel.Panel.transform.DOScale(1f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction);
                GameData.Instance.pushWindowOnStack(specialLiveEventFailScreenPanel.Panel);
                GameData.Instance.setAndroidBackButtonAction(backToMenuButtonCallback);
                LevelController.Instance.ticketsCounter.ShowCurrencyCounter();
            }).OnComplete(() =>
            {
                if (tournament.gameMode == TournamentGameMode.HORDE)
                {
                    specialLiveEventFailScreenPanel.UpgradeArrowDown.GetComponent<SineMovement>().enabled = true;    
                }
                else
                {
                    specialLiveEventFailScreenPanel.UpgradeArrowUp.GetComponent<SineMovement>().enabled = true;
                }
                
            });

        GameData.Instance.savePlayerData(true);
        AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);
    }

    /// <summary>
    /// Requires Initialize to have filled objectiveEnemySpawners.
    /// </summary>
    public void toggleEnemySpawners(bool isActive)
    {
        foreach (var enemySpawner in objectiveEnemySpawners)
        {
            enemySpawner.SetSpawnerActive(isActive);
        }
    }


    

    /// <summary>
    /// Undoes ShowFailScreen after a revive: hides every panel and revive button, shows the hidden
    /// scene objects again, pops the window pushed on show and keeps the back button leading to the
    /// menu.
    /// </summary>
    private void hideFailScreen()
	{
        resultsBase.SetActive(false);
        repeatEventButton.gameObject.SetActive(false);
        reviveForAdButton.gameObject.SetActive(false);
        reviveForGemsButton.gameObject.SetActive(false);
        reviveForUsableRevivesButton.gameObject.SetActive(false);
        failPanel.SetActive(false);
        LiveEventModeController.Instance.SwitchObjectsToHide(true);
        GameData.Instance.popLastWindowFromStack();
        GameData.Instance.setAndroidBackButtonAction(backToMenuButtonCallback);
    }

    /// <summary>
    /// Ignored while a scene transition is already running, so repeated taps cannot start a second
    /// transition.
    /// </summary>
    private static void backToMenuButtonCallback()
    {
        if (TransitionManager.Instance.isTransitioning()) return;
        BattlePassManager.Instance.EventMissionResultsScreenDataProcessing(false);

        GameData.Instance.incrementFailuresForPopupOfferCount();
        GameData.Instance.GameSession.ReturnedToMenuAfterFailure = true;
        GameData.Instance.disableAndroidBackButton();

        // Restores normal time before loading the menu.
        Time.timeScale = 1;
        // Only regular events zero the XP analytics here; the special layout already set its award
        // in showSpecialEventFailScreen.
        if (!GameData.Instance.getSessionTournament().isSpecialTournament)
        {
            LiveEventModeAnalytics.setReceivedXp(0);
            LiveEventModeAnalytics.setReceivedSubscriptionBonusXp(0);    
        }
        GameData.Instance.Player.RestoreTrial();
        TransitionManager.Instance.transitionTo("MainMenu");
    }

    /// <summary>
    /// Replays the regular event by reloading the Game scene at no cost, counting the attempt as a
    /// failure and reporting 0 XP.
    /// </summary>
    private static void repeatEventButtonCallback()
    {
        if (TransitionManager.Instance.isTransitioning()) return;
        BattlePassManager.Instance.EventMissionResultsScreenDataProcessing(false);

        GameData.Instance.incrementFailuresForPopupOfferCount();
        LiveEventModeAnalytics.setReceivedXp(0);
        LiveEventModeAnalytics.setReceivedSubscriptionBonusXp(0);
        
        TransitionManager.Instance.transitionTo("Game");
    }

    private static void repeatSpecialEventButtonCallback()
    {
        if (TransitionManager.Instance.isTransitioning()) return;
        // The cost is read again here and spent before saving and transitioning, so the ticket
        // spend is persisted before the Game scene loads.
        var retryCost = GameData.Instance.GetCurrentStageEnterCost();
        GameData.Instance.spendSpecialEventTickets(retryCost, null);
        SWRVE.SendPurchase("SpecialLiveEventRetry", "SPECIAL_EVENT_TICKETS", retryCost, 1);
        GameData.Instance.savePlayerData(true);
        TransitionManager.Instance.transitionTo("Game");
    }

    private void reviveForAdButtonCallback()
    {        
        // Records the watch, then revives and closes the screen.
        GameData.Instance.RecordRewardedVideoWatch();
        revivePlayer();
        hideFailScreen();
    }

    private void reviveForGemsButtonCallback()
    {
        // Too few gems shows the lack-of-currency feedback and leaves the screen open; with the
        // default cost of 5 and only 3 gems, nothing is spent.
        if (GameData.Instance.getGems() < _reviveForHCAmount)
        {
            LevelController.Instance.hcCounter.ShowLackOfCurrency();
            return;
        }
        
        GameData.Instance.spendGems(_reviveForHCAmount);
        revivePlayer();
        LevelController.Instance.hcCounter.HideCounter();
        hideFailScreen();
    }

    private void reviveForUsableRevivesButtonCallback()
    {
        GameData.Instance.SpendUsableRevive();
        LevelController.Instance.usableRevivesCounter.HideCounter();
        revivePlayer();
        hideFailScreen();
    }

    /// <summary>
    /// Respawns the player where they stood, resumes spawners and gameplay, and counts the revive
    /// toward maxRevive; it does not check CanRevive itself.
    /// </summary>
    public void revivePlayer()
    {
        GameData.Instance.recordRevive();
        LevelController.Instance.player.GetComponent<PlayerController>().respawnPlayer(LevelController.Instance.player.gameObject.transform.position);
        toggleEnemySpawners(true);
        revive++;
        LevelController.Instance.gameRunning = true;
    }

    public bool CanRevive()
    {
        return revive < maxRevive;
    }
}
