/*
 * Runs the end-of-run results for a live event, for both special tournaments and regular ones.
 * Initialize wires the buttons and reads the configured gem costs. For special events it also
 * fills in the goal, promotion and stage reward. ShowSuccessScreen then stops play and takes one
 * of two paths. The special path grants XP and the stage reward, then loads the main menu. The
 * regular path waits for the mode's rewards callback, fills the rewards panel and high score, and
 * grants XP. The `rewards` field set in that callback is read later by the claim sequence, the
 * double-reward buttons and giveActualRewards, so all of them depend on the callback having run.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Utils;
using PurchasingPlugin = UnityEngine.Purchasing;

/// <summary>
/// A plain serializable class rather than a MonoBehaviour, so Unity shows its fields inside the
/// owning component but never calls into it; the owner must call Initialize before
/// ShowSuccessScreen.
/// </summary>
[Serializable]
public class LiveEventSuccessScreenController
{
    [SerializeField] private GameObject resultsBase;
    [SerializeField] private XpLevelProgressHandler xpLevelProgressHandler;
    [SerializeField] private Button skipVictoryButton;
    [SerializeField] private GameObject SubscriptionBoostBadgeRef;
    [SerializeField] private LiveEventRewardsPanel liveEventRewardsPanel;
    [SerializeField] private LiveEventLeaderboardPanel liveEventLeaderboardPanel;
    [SerializeField] private ChestSpritesContainer chestSpritesContainer;
    [SerializeField] private SpecialLiveEventSuccessScreen specialLiveEventSuccessScreen;

    /// <summary>
    /// XP already granted earlier in this run, before a revive; later results subtract it so the
    /// same XP is not granted twice.
    /// </summary>
    private int xpClaimedThisSession = 0;
    /// <summary>
    /// Filled only inside the GetRewards callback in ShowSuccessScreen; every reader of it must run
    /// after that callback.
    /// </summary>
    private Rewards rewards;

    /// <summary>
    /// Kept so skipVictoryCallback can finish the victory animation early; it has no value until
    /// showVictoryScreenSequences builds it.
    /// </summary>
    private Sequence showVictoryPanelSequence;

    /// <summary>
    /// Gem cost of a revive and the ad-revive flag, both read from the AdsRewardedVideos attributes
    /// in Initialize.
    /// </summary>
    private int _reviveForHCAmount;
    private bool _reviveForAdOption;


    public void Initialize()
    {
        Tournament sessionTournament = GameData.Instance.getSessionTournament();

        //Special event
        if (sessionTournament.isSpecialTournament)
        {
            specialLiveEventSuccessScreen.ContinueButton.onClick.AddListener(leaderboardContinueCallback);
            specialLiveEventSuccessScreen.GoalText.text =
                LiveEventModeController.GetProgressRepresentation(sessionTournament.gameMode, GameData.Instance.GetCurrentStageGoal());

            int currentSpecialEventStage = GameData.Instance.GetSpecialEventCurrentStage();
            int stageCount = GameData.Instance.GetSpecialEventStagesCount();
            // Works out the stage after this one, wrapping back to 1 after the last. With 5
            // stages, stage 2 gives 3 % 6 = 3, so 3. Stage 5 gives 6 % 6 = 0, which the clamp
            // raises to 1.
            int nextStage = Mathf.Clamp((currentSpecialEventStage + 1) % (stageCount + 1), 1, stageCount);

            // Shown only when the run moves up a stage; a wrap back to stage 1 hides it.
            specialLiveEventSuccessScreen.PromotionText.gameObject.SetActive(nextStage > 1);
            specialLiveEventSuccessScreen.PromotionText.text = string.Format(Localizer.Instance.getLocalizedText("LIVE_EVENT_SUMMARY_PROMOTED"), nextStage);

            var allRewards = GameData.Instance.GetSpecialEventCurrentRewards();
            // Stages are 1-based here, so stage 1 reads element 0. The stage is read before
            // giveSpecialEventReward advances it, so this is the reward for the stage just played.
            specialLiveEventSuccessScreen.CustomReward = allRewards[GameData.Instance.GetSpecialEventCurrentStage() - 1];

            switch (specialLiveEventSuccessScreen.CustomReward.rewardType)
            {
                case RewardType.REWARD_GEMS:
                    specialLiveEventSuccessScreen.GemsValueText.transform.parent.gameObject.SetActive(true);
                    specialLiveEventSuccessScreen.GemsValueText.text = specialLiveEventSuccessScreen.CustomReward.amount.ToString();
                    break;
                case RewardType.REWARD_SKILL:

                    PioneerSkills skills = GameData.Instance.getSkills();

                    // Reward names carry a "SKILL_" prefix that the dictionary keys lack; a name
                    // with no matching key makes the dictionary indexer throw.
                    Skill skill =
                        skills.SkillsDictionary[
                            specialLiveEventSuccessScreen.CustomReward.rewardName.Replace("SKILL_", string.Empty)];
                    specialLiveEventSuccessScreen.SkillSprite.sprite = skill.Icon;
                    specialLiveEventSuccessScreen.SkillSprite.transform.parent.gameObject.SetActive(true);

                    break;
                case RewardType.REWARD_COINS:

                    specialLiveEventSuccessScreen.CoinsValueText.transform.parent.gameObject.SetActive(true);
                    int rewardAmount = specialLiveEventSuccessScreen.CustomReward.amount;
                    //subscription check
                    bool enabledSubscription = false;
                    if (ShopManager.Instance != null)
                    {
                        ShopManager.Instance.UpdateSubscriptionInformation();

                        PurchasingPlugin.SubscriptionInfo subInfo = ShopManager.Instance.GetSubscriptionInfo();
                        // Counts as subscribed only when the store reports subscribed True and
                        // expired False; any Unspecified answer counts as not subscribed.
                        enabledSubscription = subInfo != null && subInfo.isSubscribed() == PurchasingPlugin.Result.True &&
                                              subInfo.isExpired() == PurchasingPlugin.Result.False;
                    }

                    if (enabledSubscription)
                        rewardAmount += (int)(rewardAmount * SubscriptionData.XpCoinPercentageBoost);

                    specialLiveEventSuccessScreen.CoinsValueText.text = rewardAmount.ToString();
                    break;
                default:
                    // Any other reward type throws here, so Initialize stops before the skip
                    // button is wired.
                    throw new ArgumentOutOfRangeException();
            }

            skipVictoryButton.interactable = false;
            // Switches off the button's first inspector-assigned listener so only
            // skipVictoryCallback responds; this assumes such a listener exists at index 0.
            skipVictoryButton.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
            skipVictoryButton.onClick.AddListener(skipVictoryCallback);

            // Special events stop here, so the rewards panel, leaderboard and revive buttons are
            // never wired for them.
            return;
        }

        liveEventRewardsPanel.ContinueButton.onClick.AddListener(rewardsContinueCallback);
        liveEventRewardsPanel.DoubleRewardButton.onClick.AddListener(doubleRewardCallback);
        liveEventRewardsPanel.DoubleRewardButtonByGems.onClick.AddListener(doubleRewardCallbackByGems);
        // Gem price of the double-coins button, shown on its label and later compared with the
        // player's gems in doubleRewardCallbackByGems.
        liveEventRewardsPanel.GemsAmount = SWRVE.GetPlatformSpecificResourceAttribute("AdsRewardedVideos", "doubleCoinsGemsCost", 1);
        liveEventRewardsPanel.GemsAmountLabel.text = liveEventRewardsPanel.GemsAmount.ToString();

        liveEventLeaderboardPanel.ContinueButton.onClick.AddListener(leaderboardContinueCallback);

        skipVictoryButton.interactable = false;
        skipVictoryButton.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
        skipVictoryButton.onClick.AddListener(skipVictoryCallback);

        liveEventRewardsPanel.ReviveForAdButton.onClick.AddListener(reviveForAdButtonCallback);
        liveEventRewardsPanel.ReviveForGemsButton.onClick.AddListener(reviveForGemsButtonCallback);

        _reviveForHCAmount = SWRVE.GetPlatformSpecificResourceAttribute("AdsRewardedVideos", "GemsForRevive", 5);
        _reviveForAdOption = SWRVE.GetPlatformSpecificResourceAttribute("AdsRewardedVideos", "ReviveForAdOption", false);
        liveEventRewardsPanel.ReviveForGemsButtonAmountText.text = _reviveForHCAmount.ToString();

        // Starts a fresh XP tally for the run; revives within the same run add to it without
        // calling Initialize again.
        xpClaimedThisSession = 0;
    }

    private void skipVictoryCallback()
    {
        // Does nothing before the victory sequence exists; otherwise it jumps that sequence to its
        // end so the results panel follows at once.
        if (showVictoryPanelSequence == null) return;
        skipVictoryButton.interactable = false;
        showVictoryPanelSequence.Complete();
    }

    /// <summary>
    /// Exposes the XP already granted before revives in this run.
    /// </summary>
    public int GetSessionXpClaimed()
    {
        return xpClaimedThisSession;
    }

    public void ShowSuccessScreen(bool canPlayerStillRevive)
    {
        // Stop the game since to wait for the player to select if he wants to revive or not
        LevelController.Instance.gameRunning = false;
        // After dying and watching a video to revive, we use true for this bool in endGame from LevelController
        // since we don't want to restore the trial. This way, we always start false again
        GameData.Instance.GameSession.ReturnedToMenuAfterFailure = false;

        Tournament sessionTournament = GameData.Instance.getSessionTournament();

        // Play is stopped for good only when no revive remains or the event is special; otherwise
        // the player is left in place so a revive can resume the run.
        if (!canPlayerStillRevive || sessionTournament.isSpecialTournament)
        {
            LevelController.Instance.player.GetComponent<AttackTarget>().defaultPriority = -1;
            LevelController.Instance.player.GetComponent<PlayerController>().disablePlayer();
            LevelController.Instance.stopGame();
        }

        // The back button stays off until a results sequence installs its own back action.
        GameData.Instance.disableAndroidBackButton();

        //New special
        if (sessionTournament.isSpecialTournament)
        {
            showSpecialEventSuccessScreen();
            return;
        }

        // Assumes the current mission's first objective is a LiveEventMode; any other objective
        // makes this cast throw.
        LiveEventMode mode = (LiveEventMode)GameData.Instance.GetCurrentMission().ObjectivesData[0].Objective;

        // Rewards arrive through a callback, so the panel contents, high score and XP are all
        // applied only when the mode calls back.
        mode.GetRewards(gotRewards =>
            {
                Debug.LogWarning("gotRewards " + gotRewards.xpLevel);
                // Counts as empty only when all four amounts are zero or below.
                bool rewardsAreEmpty = gotRewards.EventTrophiesAmount <= 0 && gotRewards.CoinsAmount <= 0 &&
                                       gotRewards.GemsAmount <= 0 && gotRewards.KeyAmount <= 0;
                rewards = gotRewards;
                processRewards(mode);
                processHighScore();

                //Xp handled here and not in BP
                xpLevelProgressHandler.SetLevelInformationBeforeAddXP(GameData.Instance.getPlayerLevel(), GameData.Instance.getPlayerXp());
                // Grants only XP not already granted before a revive. A handler total of 300 with
                // 120 already claimed adds 180.
                int totalXpToAdd = xpLevelProgressHandler.GetTotalXp() - xpClaimedThisSession;
                // The bonus stays 0 on this path, so addXp receives exactly totalXpToAdd and
                // analytics records a zero bonus.
                int subscriptionXpBonus = 0;
                GameData.Instance.addXp(totalXpToAdd + subscriptionXpBonus);
                LiveEventModeAnalytics.setReceivedXp(totalXpToAdd);
                LiveEventModeAnalytics.setReceivedSubscriptionBonusXp(subscriptionXpBonus);

                // With no rewards the method returns here instead of loading the main menu.
                if (rewardsAreEmpty) return;

                LoadingPanel.inst.LoadScene("MainMenu");
            }
        );
    }

    private void showSpecialEventSuccessScreen()
    {
        // Uses the same first-objective cast as ShowSuccessScreen to read the run's score for
        // display.
        LiveEventMode mode = (LiveEventMode)GameData.Instance.GetCurrentMission().ObjectivesData[0].Objective;
        Tournament specialEventTournament = GameData.Instance.getSessionTournament();

        specialLiveEventSuccessScreen.YourScoreText.text =
            LiveEventModeController.GetProgressRepresentation(specialEventTournament.gameMode, mode.GetScore());
        
        // Score added
        specialLiveEventSuccessScreen.XpLevelProgressHandler.SetLevelInformationBeforeAddXP(GameData.Instance.getPlayerLevel(), GameData.Instance.getPlayerXp());
            // The full handler total is granted here with no earlier claims subtracted, since
            // special runs are stopped without a revive.
            int totalXpToAdd = specialLiveEventSuccessScreen.XpLevelProgressHandler.GetTotalXp();

        //subscription check
        ShopManager.Instance.UpdateSubscriptionInformation();
        PurchasingPlugin.SubscriptionInfo subInfo = ShopManager.Instance.GetSubscriptionInfo();
        bool enabledSubscription = subInfo != null && subInfo.isSubscribed() == PurchasingPlugin.Result.True &&
                                   subInfo.isExpired() == PurchasingPlugin.Result.False;

        int subscriptionXpBonus = 0;
        if (enabledSubscription)
        {
            // The bonus is computed from the base XP and truncated; analytics gets the base and
            // the bonus as separate values.
            subscriptionXpBonus = (int)(totalXpToAdd * SubscriptionData.XpCoinPercentageBoost);
            specialLiveEventSuccessScreen.SubscriptionBoostBadgeRef.SetActive(true);
            // Shows the boost badge and gives it a short scale punch: a 1.15 punch vector over 0.5
            // seconds with 3 vibrations.
            specialLiveEventSuccessScreen.SubscriptionBoostBadgeRef.transform.DOPunchScale(Vector3.one * 1.15f, 0.5f, 3);
        }

        GameData.Instance.addXp(totalXpToAdd + subscriptionXpBonus);
        LiveEventModeAnalytics.setReceivedXp(totalXpToAdd);
        LiveEventModeAnalytics.setReceivedSubscriptionBonusXp(subscriptionXpBonus);
        
        
        //Reward
        giveSpecialEventReward();
            
        LoadingPanel.inst.LoadScene("MainMenu");
    }

    /// <summary>
    /// Builds two chained DOTween sequences. The victory part waits 3 seconds and reveals the
    /// results base and the skip button. It springs the button from 2.5x down to 1x in 0.35 seconds
    /// and enables the button after 1 more second. After a final 1.5 seconds its completion plays
    /// the returned results sequence.
    /// </summary>
    private Sequence showVictoryScreenSequences()
    {
        showVictoryPanelSequence = DOTween.Sequence();
        var showResultsScreenSequence = DOTween.Sequence();
        showVictoryPanelSequence.AppendInterval(3.00f);
        showVictoryPanelSequence.AppendCallback(() =>
        {
            LiveEventModeController.Instance.SwitchObjectsToHide(false);
            AudioManager.Instance.playSound(SoundIds.SOUND_VICTORY_PANEL);
            skipVictoryButton.gameObject.SetActive(true);
            resultsBase.SetActive(true);
            skipVictoryButton.gameObject.transform.localScale = Vector3.one * 2.5f;
        });
        showVictoryPanelSequence.Append(skipVictoryButton.gameObject.transform.DOScale(1.00f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction));
        showVictoryPanelSequence.AppendInterval(1.00f);
        showVictoryPanelSequence.AppendCallback(() => { skipVictoryButton.interactable = true; });
        showVictoryPanelSequence.AppendInterval(1.50f);

        // This is registered before the results sequence has content; the lambda holds the same
        // sequence object, so the steps appended below are the ones that play.
        showVictoryPanelSequence.OnComplete(() => { showResultsScreenSequence.Play(); });

        if (GameData.Instance.getSessionTournament().isSpecialTournament)
        {
            showResultsScreenSequence.AppendCallback(() =>
            {
                AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);
                skipVictoryButton.gameObject.SetActive(false);
    
                // The parent is enabled first because a child under an inactive parent stays
                // hidden; the panel then starts at 2.5x and springs to 1x.
                specialLiveEventSuccessScreen.Panel.transform.parent.gameObject.SetActive(true);
                specialLiveEventSuccessScreen.Panel.SetActive(true);
                specialLiveEventSuccessScreen.Panel.transform.localScale = Vector3.one * 2.5f;
                BattlePassManager.Instance.EventMissionResultsScreenDataProcessing(true);
            });
            showResultsScreenSequence.Append(
                specialLiveEventSuccessScreen.Panel.transform.DOScale(1.00f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction));
            showResultsScreenSequence.AppendCallback(() =>
            {
                // Back is only enabled once the panel has finished scaling in. It presses
                // Continue, which leads to leaderboardContinueCallback and the main menu.
                GameData.Instance.setAndroidBackButtonAction(() =>
                {
                    // Here we don't want to revive, we just want to end and got to main menu
                    specialLiveEventSuccessScreen.ContinueButton.onClick.Invoke();
                    GameData.Instance.disableAndroidBackButton();
                });
            });
        }
        else
        {
            showResultsScreenSequence.AppendCallback(() =>
            {
                AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);
                skipVictoryButton.gameObject.SetActive(false);

                liveEventRewardsPanel.Panel.transform.parent.gameObject.SetActive(true);
                liveEventRewardsPanel.Panel.SetActive(true);
                liveEventRewardsPanel.Panel.transform.localScale = Vector3.one * 2.5f;
                BattlePassManager.Instance.EventMissionResultsScreenDataProcessing(true);
            });
            showResultsScreenSequence.Append(
                liveEventRewardsPanel.Panel.transform.DOScale(1.00f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction));
            showResultsScreenSequence.AppendCallback(() =>
            {
                // Back presses the claim button; its listener is whatever
                // prepareClaimRewardsSequence last installed.
                GameData.Instance.setAndroidBackButtonAction(() =>
                {
                    // Here we don't want to revive, we just want to end and got to main menu
                    liveEventRewardsPanel.ClaimRewardsButton.onClick.Invoke();
                    GameData.Instance.disableAndroidBackButton();
                });
            });
        }

        return showResultsScreenSequence;
    }

    /// <summary>
    /// Builds the claim animation and installs the claim button's click handler, which plays it.
    /// The sequence is built from the state at call time: rewards, each button's activeSelf. So
    /// rewards and the revive buttons must be set up before calling. Rewards are revealed in a
    /// fixed order: keys, trophies, coins, gems.
    /// </summary>
    private Sequence prepareClaimRewardsSequence()
    {
        var claimRewardsSequence = DOTween.Sequence();

        // Clears runtime listeners so building the sequence again does not stack a second handler
        // that would play an old sequence.
        liveEventRewardsPanel.ClaimRewardsButton.onClick.RemoveAllListeners();

        liveEventRewardsPanel.ClaimRewardsButton.onClick.AddListener(
            () =>
            {
                Debug.LogWarning("ClaimRewardsButton Clicked");

                // Set this as done since we want to reflect in the game stats the amount of rewards that were given for event tournament of this type.
                GameData.Instance.setTournamentProgress(GameData.Instance.getSessionTournament().tournamentId, 1);

                GameData.Instance.savePlayerData(true);

                claimRewardsSequence.Play();
                liveEventRewardsPanel.ClaimRewardsButton.interactable = false;
                liveEventRewardsPanel.ReviveForAdButton.interactable = false;
                liveEventRewardsPanel.ReviveForGemsButton.interactable = false;
            }
        );

        claimRewardsSequence.Append(liveEventRewardsPanel.NextRewardImage.transform.parent.transform
            .DOScale(0.00f, 0.50f));
        claimRewardsSequence.Join(liveEventRewardsPanel.ClaimRewardsButton.transform.DOScale(0.00f, 0.25f));
        // Only one revive button is shrunk: the ad button if it is active, otherwise the gems
        // button.
        if (liveEventRewardsPanel.ReviveForAdButton.gameObject.activeSelf)
        {
            claimRewardsSequence.Join(liveEventRewardsPanel.ReviveForAdButton.transform.DOScale(0.00f, 0.25f));
        }
        else if (liveEventRewardsPanel.ReviveForGemsButton.gameObject.activeSelf)
        {
            claimRewardsSequence.Join(liveEventRewardsPanel.ReviveForGemsButton.transform.DOScale(0.00f, 0.25f));
        }
        // A 0.25 second pause before the explosion plays and the chest shrinks away.
        claimRewardsSequence.AppendInterval(0.25f);
        claimRewardsSequence.AppendCallback(() =>
        {
            liveEventRewardsPanel.ExplosionParticleSystem.gameObject.SetActive(true);
            liveEventRewardsPanel.ExplosionParticleSystem.Play();
        });
        claimRewardsSequence.Append(chestSpritesContainer.ChestImage.transform.parent.DOScale(0, 0.75f)
            .SetEase(Ease.InOutBack));
        // The buttons are only deactivated here, after they have already scaled to zero.
        claimRewardsSequence.AppendCallback(() =>
        {
            liveEventRewardsPanel.ClaimRewardsButton.gameObject.SetActive(false);
            liveEventRewardsPanel.ReviveForAdButton.gameObject.SetActive(false);
            liveEventRewardsPanel.ReviveForGemsButton.gameObject.SetActive(false);
        });

        // Each reward base was set to zero scale in processRewards, so these steps grow it to full
        // size with its own sound.
        if (rewards.KeyAmount > 0)
        {
            claimRewardsSequence.AppendCallback(() =>
                {
                    AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_STAR_1);
                }
            );
            claimRewardsSequence.Append(liveEventRewardsPanel.KeysBase.transform.DOScale(1.00f, 0.50f));
        }

        if (rewards.EventTrophiesAmount > 0)
        {
            claimRewardsSequence.AppendCallback(() =>
                {
                    AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_STAR_2);
                }
            );
            claimRewardsSequence.Append(liveEventRewardsPanel.RankPointsBase.transform.DOScale(1.00f, 0.50f));
        }

        if (rewards.CoinsAmount > 0)
        {
            claimRewardsSequence.AppendCallback(() =>
                {
                    AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_STAR_3);
                }
            );
            claimRewardsSequence.Append(liveEventRewardsPanel.CoinsBase.transform.DOScale(1.00f, 0.50f));
        }

        if (rewards.GemsAmount > 0)
        {
            claimRewardsSequence.AppendCallback(() =>
                {
                    AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_STAR_2);
                }
            );
            claimRewardsSequence.Append(liveEventRewardsPanel.GemsBase.transform.DOScale(1.00f, 0.50f));
        }

        claimRewardsSequence.AppendCallback(() =>
        {
            bool isDoubleCoinsEnabled = SWRVE.GetPlatformSpecificResourceAttribute(
                "AdsRewardedVideos",
                "DoubleCoinsEnabled",
                true
            );
            bool isAdProviderAvailable = false;

            // `&` binds tighter than `&&`, so this reads ((enabled & adAvailable) && coins > 0) &&
            // !disabledForGems. With isAdProviderAvailable false, the ad button stays hidden and
            // no potential video is recorded.
            liveEventRewardsPanel.DoubleRewardButton.gameObject.SetActive(isDoubleCoinsEnabled &
                                                                          isAdProviderAvailable &&
                                                                          rewards.CoinsAmount > 0
                                                                          && (
                                                                              !GameData.Instance
                                                                                  .IsRewardedVideoDisabledForGems(
                                                                                      liveEventRewardsPanel
                                                                                          .GemsAmount)));

            if (isDoubleCoinsEnabled
                & isAdProviderAvailable
                && rewards.CoinsAmount > 0
                && (!GameData.Instance.IsRewardedVideoDisabledForGems(liveEventRewardsPanel.GemsAmount))
                )
            {
                GameData.Instance.RecordPotencialRewardedVideo();
            }

            //Double Rewards By Gems Button
            liveEventRewardsPanel.DoubleRewardButtonByGems.gameObject.SetActive(isDoubleCoinsEnabled &&
                                                                                !isAdProviderAvailable &&
                                                                                rewards.CoinsAmount > 0);

            // When the gems check also holds with -1, the button's visibility is decided again
            // with the real gem cost and the currency counter is shown.
            if (rewards.CoinsAmount > 0 && GameData.Instance.IsRewardedVideoDisabledForGems(-1))
            {
                liveEventRewardsPanel.DoubleRewardButtonByGems.gameObject.SetActive(isDoubleCoinsEnabled &&
                                                                                    rewards.CoinsAmount > 0 &&
                                                                                    GameData.Instance
                                                                                        .IsRewardedVideoDisabledForGems(
                                                                                            liveEventRewardsPanel
                                                                                                .GemsAmount));

                LevelController.Instance.hcCounter.ShowCurrencyCounter();
            }
        });
            claimRewardsSequence.AppendCallback(() =>
            {
                liveEventRewardsPanel.ContinueButton.gameObject.SetActive(true);
                // Activated at zero scale so the later Join tween grows it in.
                liveEventRewardsPanel.ContinueButton.transform.localScale = Vector3.zero;
            });
        // This check happens while the sequence is built, not when it plays. It reflects
        // processRewards, which shows the claim button only when a chest reward exists.
        if (liveEventRewardsPanel.ClaimRewardsButton.gameObject.activeSelf)
        {
            claimRewardsSequence.Append(liveEventRewardsPanel.DoubleRewardButton.transform.DOScale(1.00f, 0.35f));
            claimRewardsSequence.Append(liveEventRewardsPanel.DoubleRewardButtonByGems.transform.DOScale(1.00f, 0.35f));
            // Join scales the continue button together with the gems double button instead of
            // after it.
            claimRewardsSequence.Join(liveEventRewardsPanel.ContinueButton.transform.DOScale(1.00f, 0.35f));
        }
        
        claimRewardsSequence.AppendCallback(() =>
        {
            GameData.Instance.setAndroidBackButtonAction(() =>
            {
                // Back is ignored while the panel is still tweening, so it cannot skip an
                // animation that is still running.
                if (DOTween.IsTweening(liveEventRewardsPanel.Panel.transform))
                {
                    return;
                }

                rewardsContinueCallback();
            });
        });
        return claimRewardsSequence;
    }

    /// <summary>
    /// Sets up the revive offer. Both buttons are hidden when no revive is allowed. Otherwise enemy
    /// spawners are paused first. Then either the gems button is shown, if the gems path applies
    /// and the player can afford it, or the ad button is hidden and the gems button shown while a
    /// potential video is recorded.
    /// </summary>
    private void prepareReviveButtons(bool canPlayerStillRevive)
    {
        // Note that in the case where we want to show the gems button, we just show it without checking if the player has actually the enough HC.
        // this way it will look always the same
        if (!canPlayerStillRevive || !LiveEventModeController.Instance.GetFailureScreenHandler().CanRevive())
        {
            liveEventRewardsPanel.ReviveForGemsButton.gameObject.SetActive(false);
            liveEventRewardsPanel.ReviveForAdButton.gameObject.SetActive(false);
            return;
        } 
        
        LiveEventModeController.Instance.GetFailureScreenHandler().toggleEnemySpawners(false);
        
        if (GameData.Instance.IsRewardedVideoDisabledForGems(_reviveForHCAmount))
        {
            // When the player has too few gems this returns early, leaving both buttons as they
            // were.
            if (GameData.Instance.getGems() < _reviveForHCAmount) return;
            
            liveEventRewardsPanel.ReviveForGemsButton.gameObject.SetActive(true);
            liveEventRewardsPanel.ReviveForAdButton.gameObject.SetActive(false);
            liveEventRewardsPanel.ReviveForGemsButton.interactable = true;
            liveEventRewardsPanel.ReviveForGemsButton.gameObject.SetActive(true);
        }
        else
        {
            liveEventRewardsPanel.ReviveForGemsButton.gameObject.SetActive(false);
            liveEventRewardsPanel.ReviveForAdButton.gameObject.SetActive(false);
            liveEventRewardsPanel.ReviveForGemsButton.gameObject.SetActive(true);
            GameData.Instance.RecordPotencialRewardedVideo();
        }
    }

    /// <summary>
    /// Logic for considering and showing the user score.
    /// </summary>
    private void processHighScore()
    {
        // Compares this run's score with the stored best for the tournament using the mode's own
        // ordering. It then shows the best of the two. For example, a stored 1200 and a current
        // 1500, where higher is better, shows the banner and 1500 in both texts.
        int currentScore = LiveEventModeController.Instance.GetScore();
        int tournamentId = GameData.Instance.getSessionTournament().tournamentId;
        int tournamentHighScore = GameData.Instance.getTournamentHighScore(tournamentId);
        var currentGameServerModeId = GameData.Instance.getSessionTournament().gameMode;

        // Set the score representation, regardless they will be shown or not
        // Infinity is better with with less seconds, while the others consider lower score as worse.
        liveEventRewardsPanel.ScoreText.text =
            LiveEventModeController.GetProgressRepresentation(currentGameServerModeId, currentScore, true);

        // Infinity is better with with less seconds, while the others consider lower score as worse.
        // We consider the total score, independent of the progress representation given above
        if (LiveEventModeController.IsScoreBetter(currentGameServerModeId, currentScore, tournamentHighScore))
        {
            // The new high score is stored only outside production (release) builds, although it is
            // displayed as a high score in every build.
            if (Debug.isDebugBuild)
            {
                GameData.Instance.setTournamentHighScore(tournamentId, currentScore);
            }

            // The displayed high score is updated even when the store above is skipped.
            tournamentHighScore = currentScore;
            liveEventRewardsPanel.HighScoreText.SetActive(true);
        }
        else
        {
            liveEventRewardsPanel.HighScoreText.SetActive(false);
        }

        liveEventRewardsPanel.HighScoreValueText.text =
            LiveEventModeController.GetProgressRepresentation(
                GameData.Instance.getSessionTournament().gameMode,
                tournamentHighScore,
                true
            );
    }

    /// <summary>
    /// Activates each positive reward at zero scale so the claim sequence can grow it in. It then
    /// chooses the chest from xpLevel with index = xpLevel - 1, clamped to [0, max]. xpLevel 0
    /// gives index -1: chest sprite 0, a "next reward" header with its condition, continue shown,
    /// claim hidden.
    /// </summary>
    private void processRewards(LiveEventMode liveEventMode)
    {
        if (rewards.CoinsAmount > 0)
        {
            liveEventRewardsPanel.CoinsBase.SetActive(true);
            liveEventRewardsPanel.CoinsText.text = "+" + rewards.CoinsAmount;
            liveEventRewardsPanel.CoinsBase.transform.localScale = Vector3.zero;
        }

        if (rewards.GemsAmount > 0)
        {
            liveEventRewardsPanel.GemsBase.SetActive(true);
            liveEventRewardsPanel.GemsText.text = "+" + rewards.GemsAmount;
            liveEventRewardsPanel.GemsBase.transform.localScale = Vector3.zero;
        }

        if (rewards.EventTrophiesAmount > 0)
        {
            liveEventRewardsPanel.RankPointsBase.SetActive(true);
            liveEventRewardsPanel.RankPointsText.text = "+" + rewards.EventTrophiesAmount;
            liveEventRewardsPanel.RankPointsBase.transform.localScale = Vector3.zero;
        }

        if (rewards.KeyAmount > 0)
        {
            liveEventRewardsPanel.KeysBase.SetActive(true);

            // Only the three known key types light an icon; any other KeyType shows the count with
            // no key image.
            switch (rewards.KeyType)
            {
                case (int)GameCurrency.KEYS_A:
                    liveEventRewardsPanel.KeyA.SetActive(true);
                    break;
                case (int)GameCurrency.KEYS_B:
                    liveEventRewardsPanel.KeyB.SetActive(true);
                    break;
                case (int)GameCurrency.KEYS_C:
                    liveEventRewardsPanel.KeyC.SetActive(true);
                    break;
            }

            liveEventRewardsPanel.KeysText.text = "+" + rewards.KeyAmount;
            liveEventRewardsPanel.KeysBase.transform.localScale = Vector3.zero;
        }

        int index = rewards.xpLevel - 1;
        chestSpritesContainer.ChestImage.sprite =
            chestSpritesContainer.ChestSprites[Mathf.Clamp(index, 0, liveEventMode.GetMaxRewardIndex())];

        if (index < 0)
        {
            liveEventRewardsPanel.RewardsHeaderText.text = Localizer.Instance.getLocalizedText("NEXT_REWARD");
            liveEventRewardsPanel.RewardsFooterText.text = liveEventMode.GetNextRewardConditionDescription();
            liveEventRewardsPanel.RewardsFooterText.gameObject.SetActive(true);
            liveEventRewardsPanel.ChestSplendorParticles.SetActive(false);
            liveEventRewardsPanel.ChestGlow.SetActive(false);
            liveEventRewardsPanel.ContinueButton.gameObject.SetActive(true);
            liveEventRewardsPanel.ClaimRewardsButton.gameObject.SetActive(false);
        }
        else
        {
            liveEventRewardsPanel.RewardsHeaderText.text = Localizer.Instance.getLocalizedText("HORDE_REWARDS");
            liveEventRewardsPanel.RewardsFooterText.gameObject.SetActive(false);
            liveEventRewardsPanel.ChestSplendorParticles.SetActive(true);
            liveEventRewardsPanel.ChestGlow.SetActive(true);
            liveEventRewardsPanel.ContinueButton.gameObject.SetActive(false);
            liveEventRewardsPanel.ClaimRewardsButton.gameObject.SetActive(true);
        }

        // Hides the next-reward preview at either end of the range. With a max index of 4, xpLevel
        // 5 gives index 4 and no preview, while xpLevel 3 gives index 2 and previews sprite 3.
        if (index >= liveEventMode.GetMaxRewardIndex() || index < 0)
        {
            liveEventRewardsPanel.NextRewardImage.transform.parent.gameObject.SetActive(false);
            return;
        }

        liveEventRewardsPanel.NextRewardImage.sprite = chestSpritesContainer.ChestSprites[index + 1];
    }


    private void reviveForAdButtonCallback()
    {
        LiveEventModeController.Instance.GetFailureScreenHandler().revivePlayer();
        hideSuccessScreen();
        // This sets the tally to the handler's current total. A total of 300 with 120 claimed adds
        // 180, making 300, so the next results screen adds only XP gained after the revive.
        xpClaimedThisSession += xpLevelProgressHandler.GetTotalXp() - xpClaimedThisSession;
        GameData.Instance.RecordRewardedVideoWatch();
    }


    
    
    private void reviveForGemsButtonCallback()
    {
        //Spend the configured gems to revive
        GameData.Instance.spendGems(_reviveForHCAmount);
        LiveEventModeController.Instance.GetFailureScreenHandler().revivePlayer();
        hideSuccessScreen();
        xpClaimedThisSession += xpLevelProgressHandler.GetTotalXp() - xpClaimedThisSession;
    }
    private void rewardsContinueCallback()
    {
        AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);
        
        // Rewards are granted before leaving, so a doubled coin amount is the one that gets added.
        giveActualRewards();

        leaderboardContinueCallback();
    }

    private void doubleRewardCallback()
    {
        // Both double buttons hide first so neither can be used a second time.
        liveEventRewardsPanel.DoubleRewardButton.gameObject.SetActive(false);
        liveEventRewardsPanel.DoubleRewardButtonByGems.gameObject.SetActive(false);
        if (rewards.CoinsAmount > 0)
        {
            // Doubles the stored amount that giveActualRewards will grant later and updates the
            // text. The video watch is recorded even when there were no coins to double.
            rewards.CoinsAmount *= 2;
            liveEventRewardsPanel.CoinsText.text = "+" + Convert.ToString(rewards.CoinsAmount);
            liveEventRewardsPanel.CoinsBase.transform.DOPunchScale(Vector3.one * 1.15f, 0.45f, 0);
        }

        GameData.Instance.RecordRewardedVideoWatch();
    }

    
    private void doubleRewardCallbackByGems()
    {
        // Without enough gems it shows the lack-of-currency prompt and returns, leaving both
        // buttons visible to try again.
        if (GameData.Instance.getGems() < liveEventRewardsPanel.GemsAmount)
        {
            LevelController.Instance.hcCounter.ShowLackOfCurrency();
            return;
        }
        
        if (rewards.CoinsAmount > 0 && GameData.Instance.getGems() >= liveEventRewardsPanel.GemsAmount)
        {
            GameData.Instance.spendGems(liveEventRewardsPanel.GemsAmount);

            rewards.CoinsAmount *= 2;
            liveEventRewardsPanel.CoinsText.text = "+" + Convert.ToString(rewards.CoinsAmount);
            liveEventRewardsPanel.CoinsBase.transform.DOPunchScale(Vector3.one * 1.15f, 0.45f, 0);
        }

        //Hide Gems Button
        liveEventRewardsPanel.DoubleRewardButtonByGems.gameObject.SetActive(false);
        liveEventRewardsPanel.DoubleRewardButton.gameObject.SetActive(false);

        // Hides the currency counter that was shown when the gems option appeared.
        LevelController.Instance.hcCounter.HideCounter();   
    }

    private void giveActualRewards()
    {
        // Builds a source tag from the mode's enum name, "Tournament" and the tournament id. A
        // mode named Horde with id 7 gives "HordeTournament7".
        string eventId = GameData.Instance.getSessionTournament().gameMode.ToString("G") +
                         "Tournament" + GameData.Instance.getSessionTournament().tournamentId;
        if (rewards.CoinsAmount > 0)
        {
            GameData.Instance.addCoins(rewards.CoinsAmount, eventId, true);
        }

        if (rewards.GemsAmount > 0)
        {
            GameData.Instance.addGems(rewards.GemsAmount, eventId, true);
        }

        if (rewards.EventTrophiesAmount > 0)
        {
            GameData.Instance.addEventTrophies(rewards.EventTrophiesAmount);
            // Trophies are added locally first and then sent as a score.
            LiveEventsController.Instance.SendTrophyScore();
        }

        if (rewards.KeyAmount > 0)
        {
            Tournament eventTournament = GameData.Instance.getSessionTournament();
            // Key types other than the three listed grant nothing.
            switch (rewards.KeyType)
            {
                case (int)GameCurrency.KEYS_A:
                    GameData.Instance.addKeys(GameCurrency.KEYS_A, rewards.KeyAmount, "LiveEventGameplay");
                    break;
                case (int)GameCurrency.KEYS_B:
                    GameData.Instance.addKeys(GameCurrency.KEYS_B, rewards.KeyAmount, "LiveEventGameplay");
                    break;
                case (int)GameCurrency.KEYS_C:
                    GameData.Instance.addKeys(GameCurrency.KEYS_C, rewards.KeyAmount, "LiveEventGameplay");
                    break;
            }
        }
    }
    
    private void giveSpecialEventReward()
    {
        int currentSpecialEventStage = GameData.Instance.GetSpecialEventCurrentStage();
        int stageCount = GameData.Instance.GetSpecialEventStagesCount();
        // Uses the same wrap rule as Initialize. With 3 stages, stage 3 gives 4 % 4 = 0, clamped
        // to 1; since 1 is below 3, the event is marked as done once.
        int nextStage = Mathf.Clamp((currentSpecialEventStage + 1) % (stageCount + 1), 1, stageCount);

        if (nextStage < currentSpecialEventStage)
        {
            GameData.Instance.SetSpecialEventDoneAlreadyOnce(true);
        }
        
        GameData.Instance.SetSpecialEventCurrentStage(nextStage);
        // The new stage starts with its stored high score cleared to 0.
        GameData.Instance.SetSpecialEventCurrentHighscore(0);

        int rewardAmount = 0;
        // Grants the CustomReward that Initialize stored, so Initialize must have run for this
        // special event first.
        switch (specialLiveEventSuccessScreen.CustomReward.rewardType)
        {
            case RewardType.REWARD_GEMS:

                // The granted amount comes from encryptedAmount cast to int, while Initialize
                // displayed the amount field.
                GameData.Instance.addGems((int)specialLiveEventSuccessScreen.CustomReward.encryptedAmount, "SpecialEventReward", true);

                break;
            case RewardType.REWARD_COINS:

                rewardAmount = (int)specialLiveEventSuccessScreen.CustomReward.encryptedAmount;
                //subscription check
                ShopManager.Instance.UpdateSubscriptionInformation();
                PurchasingPlugin.SubscriptionInfo subInfo = ShopManager.Instance.GetSubscriptionInfo();
                bool enabledSubscription = subInfo != null && subInfo.isSubscribed() == PurchasingPlugin.Result.True &&
                                           subInfo.isExpired() == PurchasingPlugin.Result.False;

                if (enabledSubscription)
                    rewardAmount += (int)(rewardAmount * SubscriptionData.XpCoinPercentageBoost);

                GameData.Instance.addCoins(
                    rewardAmount,
                    "SpecialEventReward",
                    true
                );

                break;
            case RewardType.REWARD_SKILL:

                var skills = GameData.Instance.getSkills();
                var skill = skills.SkillsDictionary[specialLiveEventSuccessScreen.CustomReward.rewardName.Replace("SKILL_",string.Empty)];

                // A skill reward is recorded as bought and as bought before unlock, using the same
                // "SKILL_" stripping as Initialize.
                GameData.Instance.AddBoughtSkillId(skill.Id);
                GameData.Instance.AddBoughtBeforeUnlockSkillId(skill.Id);
                
                // Store this custom reward to be showed in inventory
                GameData.Instance.SetSpecialEventCustomReward(specialLiveEventSuccessScreen.CustomReward);

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Saved at once, and the caller then leaves the scene.
        GameData.Instance.savePlayerData(true);
    }

    /// <summary>
    /// Clears the results UI for a revive. SwitchObjectsToHide(true) reverses the false call made
    /// when the victory panel appeared.
    /// </summary>
    private void hideSuccessScreen()
    {
        liveEventRewardsPanel.ReviveForGemsButton.gameObject.SetActive(false);
        liveEventRewardsPanel.ReviveForAdButton.gameObject.SetActive(false);
        resultsBase.SetActive(false);
        liveEventRewardsPanel.Panel.SetActive(false);
        LiveEventModeController.Instance.SwitchObjectsToHide(true);
    }

    /// <summary>
    /// Static because it touches no instance state, which lets it serve both the special and the
    /// regular continue buttons.
    /// </summary>
    private static void leaderboardContinueCallback()
    {
        GameData.Instance.disableAndroidBackButton();

        // Returns time to normal speed before leaving, in case it had been changed.
        Time.timeScale = 1;

        //Restore Trial
        GameData.Instance.Player.RestoreTrial();

        TransitionManager.Instance.transitionTo("MainMenu");
    }
}
