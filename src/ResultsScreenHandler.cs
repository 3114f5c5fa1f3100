/*
 * Runs the end-of-mission results flow: showResults picks the victory or failure path, and on
 * victory displayResults (after a 5 s realtime wait or an earlier direct call) grants XP and
 * hunter points, evaluates stars and starts the displayResultsAndRewards coroutine. That coroutine
 * plays the found-chest sequence and then grants and counts up coins, gems, tickets, cards and XP.
 * Only after it finishes do the buttons become interactable. While the success screen is active,
 * Update decides each frame which coin-multiplication offers (rewarded video or gems) are visible,
 * keyed on _wasCoinsMultipliedCount. continuePressed hands off to the chest-opening panel and
 * replayMission reloads the "Game" scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using DG.Tweening;
using System;
using System.Collections;

public class ResultsScreenHandler : MonoBehaviour
{
    /// <summary>
    /// One container per star slot; checkStarConditions fills them in the order star conditions
    /// appear, skipping conditions with no script.
    /// </summary>
    public StarContainer[] starContainers = new StarContainer[3];

    public FailureScreenHandler failureScreen;
    public GameObject victoryPanel;
    public ChestOpeningPanelHandler chestOpeningPanel;

    public TokenCurrencyChest passiveTokensChest;

    /// <summary>
    /// Deactivated when results are shown and reactivated only through showHiddenObjects.
    /// </summary>
    public List<GameObject> objectsToHide;

    
    [Header("Success Screen")]
    public GameObject successScreen;
    public GameObject ButtonsParent;
    public GameObject objectiveTracker;
    public GameObject replayButton;
    public XpLevelProgressHandler xpLevelProgressHandler;
    public Button continueButton;
    public Button doubleCoinsButton;
    public Button trippleCoinsButton;
    public DisableableButton doubleCoinsButtonGems;
    public DisableableButton trippleCoinsButtonGems;

    public Text doubleCoinsButtonGemsAmountLabel;
    public Text trippleCoinsButtonGemsAmountLabel;

    public GameObject doubleCoinsInfo;
    public GameObject SuccessScreenContinueButton;

    [Header("Standard Rewards")]
    public GameObject StandardRewardsParent;
    public ResultsScreenStandardReward CoinsReward;
    public ResultsScreenStandardReward GemsReward;
    public ResultsScreenStandardReward XpsReward;
    public ResultsScreenStandardReward TicketsReward;
    public GameObject CardsReward;
    public SkillCardHandler CardsRewardCardHandler;
    public Text CardsRewardValueRef;

    [Header("Found Rewards")]
    public GameObject FoundChestsParent;
    /// <summary>
    /// Receives the box-availability lists built in DisplayChestsFound, first the stored state and
    /// then this session's finds.
    /// </summary>
    public ResultScreenChestsFoundHandler ResultScreenChestsFoundHandlerRef;

    [Header("Multipliers")]
    public MultiplyCoinsModifierUpdater DoubleCoinsModifier;
    public MultiplyCoinsModifierUpdater DoubleCoinsByGemsModifier;
    public MultiplyCoinsModifierUpdater TripleCoinsModifier;
    public MultiplyCoinsModifierUpdater TripleCoinsByGemsModifier;

    /// <summary>
    /// Gem prices for the double and triple offers, read in SetGemsForMultiplication with a default
    /// of 1 each.
    /// </summary>
    private int gemsForDouble;
    private int gemsForTripple;

    /// <summary>
    /// Handle to the delayed auto-advance from the victory panel, kept so displayResults can stop
    /// it if called first.
    /// </summary>
    private Coroutine _autoContinueRoutine;
    private CanvasGroup _victoryGroup;
    private ParticleSystem _victoryParticles;
    private AudioSource _expLoopSound;

    /// <summary>
    /// Set by showResults so Start does not deactivate an object that was activated to show
    /// results.
    /// </summary>
    private bool _isShown;
    private bool isSuccess;
    /// <summary>
    /// Running coin total shown on the success screen: it holds gameplay coins plus subscription
    /// and doubler gains, and grows with each multiplication. While it is 0, Update hides every
    /// multiply button.
    /// </summary>
    private int _totalDisplayedCoins;
    /// <summary>
    /// Counts completed multiplications and is reset in OnEnable. At 0 only a double offer can
    /// appear, at 1 only a triple offer, and from 2 on neither.
    /// </summary>
    private int _wasCoinsMultipliedCount = 0;
    private bool _doubleCoinsEnabled;
    private bool _trippleCoinsEnabled;

    public Color flagCenterActiveColor;
    
    public Color flagCenterInactiveColor;
    public Color flagActiveColor;
    public Color flagInactiveColor;

    public Color textActiveColor;
    public Color textInactiveColor;

    public Material shineMaterial;

    public GameObject CoinsDoublerBoostBadgeRef;
    public GameObject SubscriptionBoostBadgeRef;

    /// <summary>
    /// Make sure each offer's potential rewarded-video view is recorded once; both are cleared
    /// again when an ad multiplication completes.
    /// </summary>
    private bool _doubleCoinsPotencialStatusUpdated = false;
    private bool _tripleCoinsPotencialStatusUpdated = false;


    // Use this for initialization
    void Awake()
    {
        // The XP bar must not animate on its own when enabled; StartXpProgressBarDelayed starts it
        // explicitly once the reward count-up begins.
        xpLevelProgressHandler.SetStartOnEnable(false);
    }

    private void Start()
    {
        // Start runs on first activation. If showResults has not activated the object yet, it is
        // hidden again until results are requested.
        if (!_isShown)
        {
            gameObject.SetActive(false);
        }

        // The looping counting sound is fetched from the first clip of its sound spec and played
        // by startCountingSound and stopped by endCountingSound or continuePressed.
        _expLoopSound = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).getSource(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).sounds[0]);
        _expLoopSound.loop = true;

        _victoryGroup = victoryPanel.GetComponent<CanvasGroup>();
        _victoryParticles = victoryPanel.GetComponentInChildren<ParticleSystem>();

        AudioManager.Instance.playSound(SoundIds.SOUND_VICTORY_PANEL);

        // Double-coins offers default to enabled and triple-coins offers to disabled when the
        // attribute is absent.
        _doubleCoinsEnabled = SWRVE.GetPlatformSpecificResourceAttribute<bool>("AdsRewardedVideos", "DoubleCoinsEnabled", true);
        _trippleCoinsEnabled = SWRVE.GetPlatformSpecificResourceAttribute<bool>("AdsRewardedVideos", "TripleCoinsEnabled", false);

        SetGemsForMultiplication();
    }

    private void SetGemsForMultiplication()
    {
        // Costs default to 1 gem each; the labels on the gem buttons mirror whatever value was
        // read.
        gemsForDouble = SWRVE.GetPlatformSpecificResourceAttribute<int>("AdsRewardedVideos", "doubleCoinsGemsCost", 1);
        gemsForTripple = SWRVE.GetPlatformSpecificResourceAttribute<int>("AdsRewardedVideos", "tripleCoinsGemsCost", 1);

        trippleCoinsButtonGemsAmountLabel.text = gemsForTripple.ToString();
        doubleCoinsButtonGemsAmountLabel.text = gemsForDouble.ToString();
    }

    public void OnEnable()
    {
        // Each time the screen is enabled, multiplication starts over, so the double offer can
        // appear again.
        _wasCoinsMultipliedCount = 0;
    }
    // Update is called once per frame
    void Update()
    {
        // Button visibility is recomputed every frame so offers react at once to connectivity, ad
        // readiness and completed multiplications.
        if (successScreen.activeInHierarchy)
        {
            var isTutorialCompleted = GameData.Instance.isTutorialCompleted();

            bool isRewardedVideoReady = InternetConnectionManager.Instance.isConnected() &&
                                        AdsManager.inst.IsAdsReady(AdsPos.DoubleReward);

            // Offers require coins to multiply and a finished tutorial; otherwise all four buttons
            // are hidden.
            if (_totalDisplayedCoins > 0 && isTutorialCompleted)
            {
                bool buttonIsActive = isRewardedVideoReady && _wasCoinsMultipliedCount == 0 && _doubleCoinsEnabled;

                doubleCoinsButton.gameObject.SetActive(buttonIsActive);
                // The gem-priced double button is always hidden here, so doubling is offered only
                // through a rewarded video.
                doubleCoinsButtonGems.gameObject.SetActive(false);
                // The potential view is recorded once per offer, on the first frame the ad button
                // becomes visible.
                if (isRewardedVideoReady && _wasCoinsMultipliedCount == 0 && _doubleCoinsEnabled && _doubleCoinsPotencialStatusUpdated == false) 
                { 
                    _doubleCoinsPotencialStatusUpdated = true;
                    GameData.Instance.RecordPotencialRewardedVideo();
                }
                // When rewarded video is disabled for this gem price, the triple offer is made
                // only for gems, after exactly one multiplication.
                if (GameData.Instance.IsRewardedVideoDisabledForGems(gemsForTripple))
                {
                    trippleCoinsButton.gameObject.SetActive(false);
                    trippleCoinsButtonGems.gameObject.SetActive(_wasCoinsMultipliedCount == 1 && _trippleCoinsEnabled);
                }
                else
                {
                    // Otherwise the gem and ad triple buttons are mutually exclusive: gems show
                    // only while no ad is ready. For example, with one multiplication done and the
                    // ad ready, only the ad button is shown.
                    trippleCoinsButtonGems.gameObject.SetActive(!isRewardedVideoReady && _wasCoinsMultipliedCount == 1 && _trippleCoinsEnabled);
                    trippleCoinsButton.gameObject.SetActive(isRewardedVideoReady && _wasCoinsMultipliedCount == 1 && _trippleCoinsEnabled);
                    if(isRewardedVideoReady && _wasCoinsMultipliedCount == 1 && _trippleCoinsEnabled && _tripleCoinsPotencialStatusUpdated == false) 
                    {
                        _tripleCoinsPotencialStatusUpdated = true;
                        GameData.Instance.RecordPotencialRewardedVideo();
                    }
                }
            }
            else
            {
                doubleCoinsButtonGems.gameObject.SetActive(false);
                trippleCoinsButtonGems.gameObject.SetActive(false);
                doubleCoinsButton.gameObject.SetActive(false);
                trippleCoinsButton.gameObject.SetActive(false);
            }
        }
    }

    public void multiplyCoinsPressed(int multiplication)
    {
        // Only 2 and 3 select a modifier; any other value leaves 0, so multiplyPlayerCoins would
        // add nothing but still count a multiplication.
        float modifier = 0f;
        if (multiplication == 2)
        {
            modifier = DoubleCoinsModifier.GetModifier();
        }
        else if (multiplication == 3)
        {
            modifier = TripleCoinsModifier.GetModifier();

        }

        // In the first callback given to PlayAds, the potential-view flags are cleared, the coins
        // are multiplied, the watch is recorded and the continue button is shown.
        AdsManager.inst.PlayAds(AdsPos.DoubleReward, () =>
        {
            _doubleCoinsPotencialStatusUpdated = false;
            _tripleCoinsPotencialStatusUpdated = false;
                
            multiplyPlayerCoins(modifier);
            GameData.Instance.RecordRewardedVideoWatch();
            continueButton.gameObject.SetActive(true);
        },
        null,
        ()=>
        {
        });

    }

    public void multiplyCoinsPressedByGems(int multiplication)
    {
        float modifier = 0f;
        if (multiplication == 2)
        {
            modifier = DoubleCoinsByGemsModifier.GetModifier();
        }
        else if (multiplication == 3)
        {
            modifier = TripleCoinsByGemsModifier.GetModifier();

        }
        // A price of 3 uses the triple cost and every other value uses the double cost. When gems
        // are short, the lack-of-currency feedback is shown and nothing is granted or spent.
        if (multiplication == 3)
        {
            if (GameData.Instance.getGems() < gemsForTripple)
            {
                LevelController.Instance.hcCounter.ShowLackOfCurrency();
                return;
            }
            if (GameData.Instance.getGems() >= gemsForTripple)
            {
                // Coins are granted before the gems are spent; both happen in the same call once
                // the balance check has passed.
                multiplyPlayerCoins(modifier);                
            }

            GameData.Instance.spendGems(gemsForTripple);
        }
        else
        {
            if (GameData.Instance.getGems() < gemsForDouble)
            {
                LevelController.Instance.hcCounter.ShowLackOfCurrency();
                return;
            }
            if (GameData.Instance.getGems() >= gemsForDouble)
            {
                multiplyPlayerCoins(modifier);                
            }

            GameData.Instance.spendGems(gemsForDouble);
        }
    }

    /// <summary>
    /// The gain is the current displayed total times the modifier, truncated. For example, 120
    /// displayed coins with modifier 1.0 add 120 coins, and the label counts from 120 to 240.
    /// </summary>
    private void multiplyPlayerCoins(float modifier)
    {
        _wasCoinsMultipliedCount++;
        // The coins are granted and saved immediately; the tween below only updates the label.
        GameData.Instance.addCoins((int)(_totalDisplayedCoins * modifier), "GameplayAds", true, null, true);
        GameData.Instance.savePlayerData(true);

        // Only tweens registered with SetTarget(gameObject), like the count-up created below, are
        // found here. Each is moved to the time position Time.deltaTime before the new count-up
        // starts.
        List<Tween> activeTweens = DOTween.TweensByTarget(gameObject);
        if (activeTweens != null)
        {
            foreach (var tween in activeTweens)
            {
                tween.Goto(Time.deltaTime);
            }
        }

        // The count-up starts after 0.2 s and runs 1 s, which matches the counting sound started
        // at 0.2 s and ended at 1.2 s.
        DOTween.To(updateTotalCoins, _totalDisplayedCoins, _totalDisplayedCoins + (int)(_totalDisplayedCoins * modifier), 1f)
            .SetDelay(0.2f)
            .SetEase(Ease.InOutSine)
            .SetTarget(gameObject);

        // The stored total is updated at once, without waiting for the tween, so a later
        // multiplication builds on the new value.
        _totalDisplayedCoins = (int)(_totalDisplayedCoins * modifier) + _totalDisplayedCoins;

        StartCoroutine(startCountingSound(0.2f));
        StartCoroutine(endCountingSound(1.2f, true));
    }

    public void continuePressed()
    {
        LevelController.Instance.hcCounter.HideCounter();

        GameData.Instance.disableAndroidBackButton();
        GameData.Instance.GameSession.ReturnedToMenuAfterFailure = false;
        // Stopping every coroutine cancels pending sound, badge, XP-bar and star animations before
        // the object is deactivated.
        StopAllCoroutines();
        _expLoopSound.Stop();
        _expLoopSound.loop = false;
        gameObject.SetActive(false);
        // The chest panel is given a single chest, the passive tokens chest. Unless the level was
        // just completed for the first time, the token count is forced to 1.
        chestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest> { passiveTokensChest };
        if (!GameData.Instance.CompletedCurrentLevelFirstTime)
        {
            chestOpeningPanel.ForcedTokensCount = 1;
        }
        chestOpeningPanel.gameObject.SetActive(true);

        HideContinueButtonTutorialHand();
    }

    public void showHiddenObjects()
    {
        foreach (GameObject obj in objectsToHide)
        {
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// Tween setters for each reward counter; all of them format through updateRewardTotalCounter.
    /// </summary>
    private void updateTotalCoins(float value)
    {        
        updateRewardTotalCounter(CoinsReward.ValueTextRef, value);
    }   

    private void updateTotalGems(float value)
    {
        updateRewardTotalCounter(GemsReward.ValueTextRef, value);
    }

    private void updateTotalTickets(float value)
    {
        updateRewardTotalCounter(TicketsReward.ValueTextRef, value);
    }

    private void updateTotalCards(float value)
    {
        updateRewardTotalCounter(CardsRewardValueRef, value);
    }

    private void updateTotalXp(float value)
    {
        updateRewardTotalCounter(XpsReward.ValueTextRef, value);
    }

    private void updateRewardTotalCounter(Text textRef, float value)
    {        
        // Values are truncated to int and positive values get a plus sign: 12.7 shows "+12", while
        // 0 shows "0".
        textRef.text = value > 0 ? "+" + ((int)value).ToString() : ((int)value).ToString();
    }


    public void showResults(bool success)
    {
        isSuccess = success;
        
        GameData.Instance.disableAndroidBackButton();

        _isShown = true;
        gameObject.SetActive(true);

        // Everything in objectsToHide is hidden while results are visible.
        for (int i = 0; i < objectsToHide.Count; i++)
        {
            objectsToHide[i].SetActive(false);
        }

        if (success)
        {
            failureScreen.gameObject.SetActive(false);
            victoryPanel.SetActive(true);

            GameData.Instance.setRootWindowOnStack(victoryPanel.gameObject);

            // The victory panel starts at ten times its size and springs down to normal scale in
            // 0.5 s; the failure screen gets the same entrance.
            victoryPanel.transform.localScale = Vector3.one * 10;
            victoryPanel.transform.DOScale(1f, 0.5f).SetEase(DOTweenModuleUtils.SpringFunction);

            // The success screen appears automatically after the delay unless displayResults is
            // called sooner, in which case it stops this routine.
            _autoContinueRoutine = StartCoroutine(delayedShowResults());

            GetComponent<PlayMusic>().enabled = true;

            LevelController.Instance.endGameEvents();
        }
        else
        {
            failureScreen.showFailureScreen();
            failureScreen.transform.localScale = Vector3.one * 10;
            failureScreen.transform.DOScale(1f, 0.5f).SetEase(DOTweenModuleUtils.SpringFunction);

            victoryPanel.SetActive(false);
        }
    }

    private IEnumerator delayedShowResults()
    {
        // Waits 5000 ms in realtime, so a paused timeScale does not hold up the results.
        yield return CoroutineUtils.Realtime.WaitFor5000Ms;

        displayResults();
    }

    private IEnumerator displayResultsAndRewards(bool XPCoinSubscriptionBoost)
    {
        // This first yield lets displayResults finish its synchronous work, such as granting XP,
        // before any reward is processed here.
        yield return new WaitForSecondsRealtime(0f);


        // All counters start at zero so no previous values show while the chest sequence plays.
        updateRewardTotalCounter(CoinsReward.ValueTextRef, 0);
        updateRewardTotalCounter(GemsReward.ValueTextRef, 0);
        updateRewardTotalCounter(XpsReward.ValueTextRef, 0);
        updateRewardTotalCounter(TicketsReward.ValueTextRef, 0);
        updateRewardTotalCounter(CardsRewardValueRef, 0);
             
        // Coins are the sum of five session sources: mandatory and optional objectives, enemies,
        // tutorial play and boxes.
        var totalCoins = GameData.Instance.getSessionMandatoryObjectivesCoins() + GameData.Instance.getSessionOptionalObjectivesCoins() + GameData.Instance.getSessionEnemyCoins()
                     + GameData.Instance.getSessionPlayTutorialCoins() + GameData.Instance.getSessionBoxCoins();
        var totalTickets = GameData.Instance.getSessionBoxTickets();
        var totalCards = GameData.Instance.getSessionBoxCards();
        var cardSkill = GameData.Instance.getSessionCardsSkill();
        var totalGems = GameData.Instance.getSessionGemCount();
        var boosted = CoinsDoublerController.Instance.IsDoubling();

        // The chest sequence must finish before the standard rewards appear. That takes about 5 s
        // when boxes were found and about 4 s otherwise.
        yield return StartCoroutine(DisplayChestsFound());

        yield return StartCoroutine(scaleIn(StandardRewardsParent.gameObject, 0f, 0.25f));

        if (totalCoins > 0)
        {
            _totalDisplayedCoins = totalCoins;
            // Coins are granted as the rewards appear, in up to three entries: gameplay coins, the
            // subscription boost and the coin doubler gain.
            GameData.Instance.addCoins(totalCoins, "Gameplay");

            // Stars and bonuses are granted to GameData here, at the moment they are displayed;
            // the buttons stay locked until then.
            var xpCoinSubscriptionBoost = (int)(totalCoins * SubscriptionData.XpCoinPercentageBoost);
            int subBoostCoinsGain = 0;
            if (XPCoinSubscriptionBoost)
            {
                _totalDisplayedCoins += xpCoinSubscriptionBoost;
                subBoostCoinsGain = xpCoinSubscriptionBoost;
                GameData.Instance.addCoins(subBoostCoinsGain, "GameplaySubscriptionBoost");
                StartCoroutine(ShowSubscriptionBoostBadge(0));
            }
            var boostCoinsGain = 0;
            if (boosted)
            {
                // The doubler applies to gameplay coins plus the subscription boost. For example,
                // 100 coins with a 0.1 boost give 10 more; a multiplier of 2 then adds 110, for
                // 220 displayed.
                boostCoinsGain = (((totalCoins + subBoostCoinsGain) * CoinsDoublerController.Instance.GetMultiplier()) - (totalCoins + subBoostCoinsGain));
                _totalDisplayedCoins += boostCoinsGain;
                GameData.Instance.addCoins(boostCoinsGain, "GameplayBoost");
            }



            // The first count-up, after 1.4 s, covers gameplay coins plus the subscription boost;
            // the doubler gain is counted separately from 2.4 s, when its badge appears.
            DOTween.To(updateTotalCoins, 0, totalCoins + subBoostCoinsGain, 1f)
                .SetDelay(1.4f)
                .SetEase(Ease.InOutSine);

            CoinsDoublerBoostBadgeRef.SetActive(false);

            if (boosted){
                StartCoroutine(ShowBoostBadge(2.4f));

                DOTween.To(updateTotalCoins, totalCoins + subBoostCoinsGain, totalCoins + subBoostCoinsGain + boostCoinsGain, 1f)
                    .SetDelay(2.4f)
                    .SetEase(Ease.InOutSine);
            }
        }

        var xpProgress = xpLevelProgressHandler.GetTotalXp();
        int totalXpSubscriptionBoost = 0;

        if (XPCoinSubscriptionBoost)
        {
            // The subscription XP bonus uses the same percentage as for coins, truncated. Here it
            // only affects the displayed number; displayResults grants the XP itself.
            totalXpSubscriptionBoost = (int)(xpProgress * SubscriptionData.XpCoinPercentageBoost);
        }

        XpsReward.ValueTextRef.text = "0";
        DOTween.To(updateTotalXp, 0, xpProgress + totalXpSubscriptionBoost, 1f)
            .SetDelay(1.4f)
            .SetEase(Ease.InOutSine);

        StartCoroutine(StartXpProgressBarDelayed(1.4f));

        // Each reward row is shown only when its amount is positive. The coins row stays visible
        // even at zero.
        GemsReward.gameObject.SetActive(totalGems > 0);
        TicketsReward.gameObject.SetActive(totalTickets > 0);
        CardsReward.gameObject.SetActive(totalCards > 0);
        XpsReward.gameObject.SetActive(xpProgress > 0);

        if (totalCards > 0)
        {
            DOTween.To(updateTotalCards, 0, totalCards, 1f)
                .SetDelay(1.4f)
                .SetEase(Ease.InOutSine);

            // Card rewards are granted as tokens for the session's skill, and the row's card view
            // is set to show just that skill's enlarged icon.
            GameData.Instance.addTokens(cardSkill.Id, totalCards);

            CardsRewardCardHandler.setSkill(cardSkill);
            CardsRewardCardHandler.Refresh();
            CardsRewardCardHandler.ShowIconOnly();
            CardsRewardCardHandler.SetIconScale(Vector3.one * 1.65f);
        }

        if (totalGems > 0)
        {
            DOTween.To(updateTotalGems, 0, totalGems, 1f)
                .SetDelay(1.4f)
                .SetEase(Ease.InOutSine);

            GameData.Instance.addGems(totalGems, "GameplayDropBox");
        }

        if (totalTickets > 0)
        {
            DOTween.To(updateTotalTickets, 0, totalTickets, 1f)
                .SetDelay(1.4f)
                .SetEase(Ease.InOutSine);

            GameData.Instance.addSpecialEventTickets(totalTickets, "GameplayDropBox");
        }

        doubleCoinsInfo.SetActive(false);
        // Nothing that could change coins is usable until every reward above has been granted.
        ButtonsParent.GetComponent<CanvasGroup>().interactable = true;
    }

    private IEnumerator StartXpProgressBarDelayed(float delay)
    {
        // Unlike the other delays here, this uses scaled time, so it lines up with the 1.4 s
        // counter delays only while timeScale is 1.
        yield return new WaitForSeconds(delay);
        // The delay is cleared so the bar starts at once; the wait above already supplies the
        // timing.
        xpLevelProgressHandler.EnabledDelay = 0;
        xpLevelProgressHandler.ManualEnable();
    }

    private IEnumerator DisplayChestsFound()
    {
        // Hides the rewards and fully hides and locks the buttons until the sequence and reward
        // granting finish.
        StandardRewardsParent.SetActive(false);
        ButtonsParent.GetComponent<CanvasGroup>().alpha = 0;
        ButtonsParent.GetComponent<CanvasGroup>().interactable = false;

        var dropBoxesCount = GameData.Instance.GetCurrentMission().CampaignDropBoxes;
        var currentLevel = GameData.Instance.getSessionLevel();        

        // Stored availability is read before this session's boxes are saved below; otherwise newly
        // found boxes would already appear as owned in the initial state.
        var previousBoxesAvailability = new List<bool>();
        for(int i = 0; i < dropBoxesCount; i++)
        {
            var boxAvailable = GameData.Instance.isBoxObtained(currentLevel, i);
            previousBoxesAvailability.Add(boxAvailable);
        }        

        ResultScreenChestsFoundHandlerRef.Initialize(previousBoxesAvailability);

        yield return new WaitForSeconds(0.5f);

        List<bool> newBoxesAvailability = new List<bool>();
        var newBoxesCount = 0;

        for (int i = 0; i < dropBoxesCount; i++)
        {
            // Session finds are saved to the level's stored state as they are checked, so they
            // count as obtained on later visits.
            var sessionBoxObtained = GameData.Instance.isSessionBoxObtained(i);
            newBoxesAvailability.Add(sessionBoxObtained);

            if (sessionBoxObtained)
            {
                newBoxesCount++;
                GameData.Instance.setBoxObtained(currentLevel, i);
            }
        }

        if (newBoxesCount > 0)
        {
            // Found chests get 4 s on screen; with none found, the handler is hidden after 3 s.
            ResultScreenChestsFoundHandlerRef.ShowChestsFound(newBoxesAvailability, 1);
            yield return new WaitForSeconds(4);
        }
        else
        {
            yield return new WaitForSeconds(3);
        }

        ResultScreenChestsFoundHandlerRef.HideChests();

        // Buttons fade in over 1 s; they become interactable once the rewards are granted.
        DOTween.To(UpdateCanvasAlpha, 0f, 1f, 1f)
            .SetEase(Ease.OutExpo);

        yield return new WaitForSeconds(0.5f);
    }

    private void UpdateCanvasAlpha(float value)
    {
        // Tween setter for the buttons' fade-in; it looks up the CanvasGroup on every call.
        ButtonsParent.GetComponent<CanvasGroup>().alpha = value;
    }

    /// <summary>
    /// Shows a badge after a realtime delay with a short punch-scale, for the coin doubler or the
    /// subscription boost.
    /// </summary>
    private IEnumerator ShowBoostBadge(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        CoinsDoublerBoostBadgeRef.SetActive(true);
        CoinsDoublerBoostBadgeRef.transform.DOPunchScale(Vector3.one * 1.15f, 0.5f, 3, 1f);
    }

    private IEnumerator ShowSubscriptionBoostBadge(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        SubscriptionBoostBadgeRef.SetActive(true);
        SubscriptionBoostBadgeRef.transform.DOPunchScale(Vector3.one * 1.15f, 0.5f, 3, 1f);
    }

    private void showScreen(GameObject screen, float targetScale)
    {
        // Screens enter from 5.5 times their size with a 0.5 s spring to the target scale and
        // become the root window on the stack.
        screen.transform.localScale = new Vector3(5.5f, 5.5f, 5.5f);
        screen.transform.DOScale(targetScale, 0.5f).SetEase(DOTweenModuleUtils.SpringFunction);
        screen.gameObject.SetActive(true);
        GameData.Instance.setRootWindowOnStack(screen.gameObject);

        // Star conditions are evaluated only for sessions not started from the city map, so star
        // state is already updated when displayResults checks for a defeated opponent.
        if (!GameData.Instance.IsSessionStartedByCityMap())
        {
            checkStarConditions();
        }

        updateReplayButtonState();

        // The gem label is set here straight from the session count; displayResultsAndRewards
        // later resets it and counts it up.
        GemsReward.ValueTextRef.text = "+" + GameData.Instance.getSessionGemCount();

        AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);

        if (screen == successScreen)
        {
            // The hand pointing at the continue button appears one second after the success
            // screen, and only during the tutorial.
            Invoke(nameof(ShowContinueButtonTutorialHand), 1f);
        }
    }

    private void ShowContinueButtonTutorialHand()
    {
        if (!GameData.Instance.isTutorialCompleted())
        {
            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            // The hand is placed on the continue button with a horizontal offset of 0.35 and no
            // vertical offset.
            TutorialManager.Instance.SetTutorialHand(SuccessScreenContinueButton, new Vector2(0.35f, 0));
        }
    }

    private void HideContinueButtonTutorialHand()
    {
        TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);
    }
    
    public void displayResults()
    {
        // The victory panel button is disabled so the results cannot be triggered twice.
        victoryPanel.GetComponent<Button>().enabled = false;

        if(_autoContinueRoutine != null)
        {
            StopCoroutine(_autoContinueRoutine);
            _autoContinueRoutine = null;
        }

        victoryPanel.SetActive(false);

        gameObject.SetActive(true);

        // The level and XP before this fight's XP is added below are passed to the progress bar,
        // so it can animate from there.
        xpLevelProgressHandler.SetLevelInformationBeforeAddXP(GameData.Instance.getPlayerLevel(), GameData.Instance.getPlayerXp());

        if(GameData.Instance.isTutorialCompleted() && GameData.Instance.IsRewardedVideoDisabledForGems())
        {
            // The currency counter is shown only while a gem-priced offer can still appear: before
            // any multiplication, or after one when triple offers are enabled.
            if (_wasCoinsMultipliedCount == 0 || (_wasCoinsMultipliedCount == 1 && _trippleCoinsEnabled))
            {
                LevelController.Instance.hcCounter.ShowCurrencyCounter();
            }
        }

        showScreen(successScreen, 1f);

        var subscriptionBoostxpCoinReward = false;
        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.UpdateSubscriptionInformation();
            var subinfo = ShopManager.Instance.GetSubscriptionInfo();
            // The boost applies only to an active subscription that is not expired. Without a
            // ShopManager instance it stays false.
            if (subinfo != null && subinfo.isSubscribed().Equals(Result.True) && subinfo.isExpired().Equals(Result.False))
            {
                subscriptionBoostxpCoinReward = true;
            }
            else
            {
                subscriptionBoostxpCoinReward = false;
            }
        }
        // The coroutine runs only up to its first yield here; the rest of this method, including
        // adding XP, finishes before rewards are granted.
        StartCoroutine(displayResultsAndRewards(subscriptionBoostxpCoinReward));

        var currCampaign = GameData.Instance.getCampaign();
        bool chapterFinished = false;
        int currentChapterNumber = 0;
        bool opponentDefeated = false;

        if (!GameData.Instance.IsSessionStartedByCityMap())
        {
            // Mission numbers are one-based. A mission finishes its chapter when it sits just
            // before the next chapter's first planet: if that planet is 11, mission 10 is the
            // last.
            var missionIndex = GameData.Instance.getSessionLevel() + 1;
            currentChapterNumber = GameData.Instance.getCampaign().GetMissionChapterNumber(missionIndex);
            chapterFinished = (currCampaign.GetChapterFirstPlanetNumber(currentChapterNumber + 1) - 1) == missionIndex;

            // The opponent counts as defeated when any of the three stars is held, including stars
            // just set by checkStarConditions.
            for (int i = 0; i < 3; i++)
            {
                if (GameData.Instance.isMissionStarObtained(GameData.Instance.getSessionLevel(), i))
                {
                    opponentDefeated = true;
                    break;
                }
            }
        }
        else
        {
            currentChapterNumber = GameData.Instance.getCampaign().GetMissionChapterNumber(GameData.Instance.GetCurrentMission());
            var uncompletedMissions = GameData.Instance.GetUncompletedMissions(GameData.Instance.getCampaign().GetChapter(currentChapterNumber));
            // From the city map, the chapter counts as finished when no mission is left
            // uncompleted or the only one left is the current mission; opponentDefeated stays
            // false on this path.
            chapterFinished =  uncompletedMissions.Count == 0 || (uncompletedMissions.Count == 1 && uncompletedMissions.Contains(GameData.Instance.GetCurrentMission()));
        }

        if (chapterFinished && GameData.Instance.CompletedCurrentLevelFirstTime)
        {
            if (opponentDefeated)
            {
                // After chapters 2, 5, 8 and 11 the offer for the next chapter is registered, so
                // finishing chapter 5 registers "AchievementOfferChapter6".
                switch (currentChapterNumber)
                {
                    case 2:
                    case 5:
                    case 8:
                    case 11:
                        GameData.Instance.RegisterAchievementForOffer("AchievementOfferChapter" + (currentChapterNumber + 1));
                        break;
                }
            }
        }

        var totalXpProgress = xpLevelProgressHandler.GetTotalXp();
        int totalXpBoost = 0;
        var initialPlayerLevel = GameData.Instance.getPlayerLevel();

        // Hunter points depend on the current mission and the session difficulty and are granted
        // alongside the XP.
        var hunterPointsGain = GameData.Instance.GetMissionHunterPointsReward(GameData.Instance.GetCurrentMission(), GameData.Instance.GetSessionDifficulty());

        GameData.Instance.addXp(totalXpProgress);
        GameData.Instance.AddHunterPoints(hunterPointsGain, "Gameplay");

        var tokenSkill = GameData.Instance.getSessionCardsSkill();
        if (subscriptionBoostxpCoinReward) 
        { 
            // The subscription XP bonus is the same truncated percentage shown by
            // displayResultsAndRewards, and it is added only when positive.
            totalXpBoost = (int)(totalXpProgress * SubscriptionData.XpCoinPercentageBoost);
            if (totalXpBoost > 0)
            {
                GameData.Instance.addXp(totalXpBoost);
            }            
        }

        BattlePassManager.Instance.MissionResultsScreenDataProcessing(true, true);

        // All grants made in this method are saved together at the end; coin and gem grants in the
        // coroutine happen later.
        GameData.Instance.savePlayerData(true);
    }

    private IEnumerator startCountingSound(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        // The loop is stopped before it plays, so a count-up that starts while one is still
        // running begins from the start of the sound.
        _expLoopSound.Stop();
        AudioManager.Instance.playSound(_expLoopSound);
    }

    private IEnumerator endCountingSound(float delay, bool stopLoopingSound)
    {
        yield return new WaitForSecondsRealtime(delay);

        // The loop is stopped only when asked; the end sound plays either way.
        if (stopLoopingSound)
        {
            _expLoopSound.Stop();
        }
        AudioManager.Instance.playSound(SoundIds.SOUND_EXP_LOOP_END);
    }

    private void ActivateObjectDelayed(GameObject obj, float delay)
    {
        StartCoroutine(activateObjectDelayedCoroutine(obj, delay));
    }

    private IEnumerator activateObjectDelayedCoroutine(GameObject obj, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        obj.SetActive(true);
    }

    private IEnumerator scaleIn(GameObject item, float delay, float scaleTime)
    {
        yield return new WaitForSecondsRealtime(delay);
        item.SetActive(true);
        // The item's current scale is the target, so the scale it has in the scene is preserved
        // while it pops in from zero.
        Vector3 desiredScale = item.transform.localScale;
        item.transform.localScale = Vector3.zero;
        // The second argument to SetUpdate makes the tween ignore timeScale, in line with the
        // realtime delays.
        item.transform.DOScale(desiredScale, scaleTime).SetEase(DOTweenModuleUtils.SpringFunction).SetUpdate(UpdateType.Normal, true);
        
    }

    private IEnumerator scaleInItemCoroutine(GameObject item, float delay, int ElementIndex)
    {
        yield return new WaitForSecondsRealtime(delay);
        item.SetActive(true);
        Vector3 desiredScale = item.transform.localScale;
        // Star icons shrink from three times their scale in 0.2 s. Indexes 0 to 2 each play their
        // own star sound, and any other index plays none.
        item.transform.localScale = Vector3.one * 3;
        item.transform.DOScale(desiredScale, 0.2f).SetEase(DOTweenModuleUtils.SpringFunction).SetUpdate(UpdateType.Normal, true);
        switch (ElementIndex)
        {
            case 0:
                AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_STAR_1);
                break;
            case 1:
                AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_STAR_2);
                break;
            case 2:
                AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_STAR_3);
                break;
        }
    }

    private void scaleInItem(GameObject item, float delay, int ElementIndex)
    {
        // The item is hidden first so it stays invisible until its delayed scale-in begins.
        item.SetActive(false);
        StartCoroutine(scaleInItemCoroutine(item, delay, ElementIndex));
    }

    private void checkStarConditions()
    {
        int lvl = GameData.Instance.getSessionLevel();
        // New stars pop in from 1 s, 0.2 s apart, each splash appearing with the next step. With
        // two new stars: the first star at 1.0 s, its splash and the second star at 1.2 s, the
        // second splash at 1.4 s.
        float scaleDelay = 1;
        int currStar = 0;
        int earnedStars = 0;
        int totalStars = 0;
        Mission currMission = GameData.Instance.GetCurrentMission();
        for (int i = 0; i < currMission.StarsConditionsList.Count; i++)
        {
            StarConditionScript starCondition = currMission.StarsConditionsList[i].StarConditionScript;

            // Conditions without a script are skipped and do not advance currStar, so the star
            // slots fill with no gaps.
            if (starCondition)
            {
                currMission.StarsConditionsList[i].SetStarConditionValue();

                starContainers[currStar].description.text = starCondition.getDescription();

                // This is read before setMissionStar, so a star earned now still counts as not
                // previously obtained, and its timer can show below.
                bool wasStarObtained = GameData.Instance.isMissionStarObtained(lvl, currStar);
                starContainers[currStar].starSplashImage.gameObject.SetActive(wasStarObtained);

                if (starCondition.getIsSuccess() && !wasStarObtained)
                {
                    GameData.Instance.setMissionStar(lvl, currStar);

                    if (LiveEventsController.Instance)
                    {
                        LiveEventsController.Instance.SendStarsScore();
                    }

                    updateFlagState(currStar, isStarObtained: true, wasStarObtainedThisFight: true);

                    scaleInItem(starContainers[currStar].starIconSuccess.gameObject, scaleDelay, currStar);                    
                    scaleDelay += 0.2f;
                    ActivateObjectDelayed(starContainers[currStar].starSplashImage.gameObject, scaleDelay);
                    
                    earnedStars++;
                    
                }
                else
                {                    
                    updateFlagState(currStar, isStarObtained: wasStarObtained, wasStarObtainedThisFight: false);
                }

                // The elapsed time is shown only for stars not held before this fight whose
                // condition has a timer, formatted by Utils.timeInSecondsToHMS.
                if (!wasStarObtained && starCondition.hasTimer())
                {
                    starContainers[currStar].timerText.text = Utils.timeInSecondsToHMS((long)starCondition.GetTimeElapsed());
                    starContainers[currStar].timerText.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    starContainers[currStar].timerText.transform.parent.gameObject.SetActive(false);
                }

                if (wasStarObtained)
                {
                    // totalStars counts only stars held before this fight.
                    totalStars++;
                }
                
                currStar++;
            }
            
        }
        
        // The streak grows only when all three stars are earned in this fight; a mission where any
        // star was already held resets it.
        if (earnedStars == 3)
        {
            GameData.Instance.IncreaseConsequentThreeStarsMissionsCount();        
        }
        else 
        {
            GameData.Instance.ResetConsequentThreeStarsMissionsCount();
        }
        GameData.Instance.LastMissionStarsObtained = earnedStars;
    }

    private void updateFlagState(int flagIndex, bool isStarObtained, bool wasStarObtainedThisFight)
    {        
        starContainers[flagIndex].description.color = (isStarObtained) ? textActiveColor : textInactiveColor;        
        starContainers[flagIndex].starIconSuccess.gameObject.SetActive(isStarObtained);
        // Only stars earned in this fight get the shine material; all others have the material
        // cleared to null.
        starContainers[flagIndex].starIconSuccess.material = (wasStarObtainedThisFight) ? shineMaterial : null;
    }

    private void updateReplayButtonState()
    {
        // Hidden by default. It is shown only after the tutorial, for sessions not started from
        // the city map, when at least one of the mission's three stars is still missing.
        replayButton.SetActive(false);

        if (!GameData.Instance.isTutorialCompleted())
        {
            return;
        }

        if (!GameData.Instance.IsSessionStartedByCityMap())
        {
            var missionWarriorId = GameData.Instance.getSessionLevel();

            for (int i = 0; i < 3; i++)
            {
                if (!GameData.Instance.isMissionStarObtained(missionWarriorId, i))
                {
                    replayButton.SetActive(true);
                    break;
                }
            }
        }                
    }

    public void replayMission()
    {
        LevelController.Instance.hcCounter.HideCounter();

        gameObject.SetActive(false);
        // Leaves through the transition manager to the "Game" scene; the counter is hidden and the
        // screen deactivated first.
        TransitionManager.Instance.transitionTo("Game");
    }
}
