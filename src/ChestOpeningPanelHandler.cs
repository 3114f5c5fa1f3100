/*
 * Opens a queue of token-and-coin chests, one per enable of this panel. On each enable it picks
 * the skill cards for the current chest, splits its tokens among them and credits the tokens,
 * coins and refunds at once. Then it lays out the card grid and plays the chest and card reveal
 * through two DOTween sequences, the second started from the first, ending in the continue and
 * extra-chest buttons. The queue lives in ChestsConfigs, whose first entry is the current chest.
 * OnDisable drops that entry and re-enables the panel a frame later while entries remain. An extra
 * chest, paid by ad or gems, is a disable-then-enable of this object, which runs OnDisable and
 * OnEnable again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChestOpeningPanelHandler : MonoBehaviour
{
    /// <summary>
    /// Card slots are created once in Awake; OnEnable shows only the first displayedCardsAmount of
    /// them.
    /// </summary>
    private const int CardPlacesAmount = 8;

    public GridLayoutGroup TokensGridLayoutGroup;
    public GameObject CurrencyObject;
    public Text CurrencyText;
    public GameObject ContinueButton;
    public GameObject DoubleChestButton;

    /// <summary>
    /// Gem-paid alternative to DoubleChestButton, switched on and off by the
    /// updateAnotherChestButton polling loop.
    /// </summary>
    public DisableableButton DoubleChestButtonByGems;
    
    public Text GemsAmountLabel;
    public Action ContinueButtonAction;
    public Action ActionAfterAllChestsOpened;
    public GameObject TapToOpen;
    public GameObject SkipAnimationButton;
    public ParticleSystem SplendorParticles;
    public GameObject ChestsParent;
    public GameObject CardsGrid;
    public GameObject SkillCardPrefab;
    public Button FadeButton;

    public GameObject BonusGemsParent;
    public Text BonusGemsAmountText;

    /// <summary>
    /// Gems spent on the current chest. When above zero, refunded tokens come back as gems,
    /// otherwise as coins; assigning ChestsConfigs resets it to 0.
    /// </summary>
    [HideInInspector]
    public int GemsPaidForChest;

    /// <summary>
    /// OnDisable sets this back to true after the last chest; the extra-chest paths set it to false
    /// only after disabling, so the reset does not undo it.
    /// </summary>
    public bool SendPurchaseAnalytics = true;

    public List<GameObject> ChestsForAnimation;

    /// <summary>
    /// When nonzero, caps the tokens any one card can reach and replaces the refund totals with
    /// ForcedTokensCount refund fractions; OnContinue clears it.
    /// </summary>
    public int ForcedTokensCount;

    public SoundIds ShowCardsSound;

    /// <summary>
    /// Hides both extra-chest buttons on the next reveal; OnContinue clears it.
    /// </summary>
    [HideInInspector]
    public bool SkipDoubleChestButtonOnce;

    public string SceneToLoad = "MainMenu";

    private List<SkillCardHandler> SkillCardHandlers;
    /// <summary>
    /// Rarity weights of the current chest, rebuilt on every enable and used both to pick card
    /// rarities and to split tokens between cards.
    /// </summary>
    private Dictionary<RarityIds, float> raritiesFrequencies;
    private List<GameObject> cardEffects = new List<GameObject>();
    /// <summary>
    /// Set by either extra-chest click; while true, delayedContinueButtonShow offers no extra
    /// chest.
    /// </summary>
    private bool doubleRewardClicked;

    /// <summary>
    /// Parallel lists: entry i of selectedSkillCards, selectedSkillCardsAmounts and
    /// SkillCardHandlers all describe the same card.
    /// </summary>
    private List<Skill> selectedSkillCards;
    private List<int> selectedSkillCardsAmounts;
    private int displayedCardsAmount;

    private int amountOfRefundedCards;
    /// <summary>
    /// Refunds build up as fractional amounts and are rounded up with CeilToInt when credited.
    /// </summary>
    private float amountOfRefundedGems;
    private float amountOfRefundedCoins;

    private List<TokenCurrencyChest> chestConfigs;

    public List<TokenCurrencyChest> ChestsConfigs
    {
        get { return chestConfigs; }
        // Resets GemsPaidForChest, so callers must assign the configs first and the gems paid
        // afterwards.
        set
        {
            chestConfigs = value;
            GemsPaidForChest = 0;
        }
    }

    private AudioSource TokensAudioSource;

    /// <summary>
    /// Selects the chest model by this name instead of the config name; TapToOpenClicked clears it,
    /// so it lasts for one opening.
    /// </summary>
    private string overrideModelName = "";

    /// <summary>
    /// Each sequence field is non-null only while it runs; SkipAnimationClicked uses this to tell
    /// which phase to finish.
    /// </summary>
    Sequence chestAnimationSequence = null;
    Sequence cardsAppearingSequence = null;

    Animation chestAnimation;
    GameObject animatedChest;

    /// <summary>
    /// Gem price of an extra chest, read once in Awake.
    /// </summary>
    private int gemsAmount;

    private Coroutine updateAnotherChestButtonRoutine;

    protected virtual void Awake()
    {
        SkillCardHandlers = new List<SkillCardHandler>();
        for (var i = 0; i < CardPlacesAmount; i++)
        {
            var cardPlace = Instantiate(SkillCardPrefab, CardsGrid.transform, false);
            SkillCardHandlers.Add(cardPlace.GetComponent<SkillCardHandler>());
        }

        // Keeps the coin cell after all the pooled card cells in the grid.
        CurrencyObject.transform.SetAsLastSibling();
        
        // Platform-specific remote setting, falling back to 1 gem when absent.
        gemsAmount = SWRVE.GetPlatformSpecificResourceAttribute<int>("AdsRewardedVideos", "anotherChestGemsCost", 1);
        GemsAmountLabel.text = gemsAmount.ToString();

    }

    protected virtual void OnEnable()
    {
        GameData.Instance.disableAndroidBackButton();
        // Each call reads ChestsConfigs[0], so the weights always belong to the chest at the head
        // of the queue.
        this.raritiesFrequencies = new Dictionary<RarityIds, float>()
            {
                {RarityIds.COMMON, this.getCurrentChestConfig().CommonTokenFrequency},
                {RarityIds.RARE, this.getCurrentChestConfig().RareTokenFrequency},
                {RarityIds.EPIC, this.getCurrentChestConfig().EpicTokenFrequency},
                {RarityIds.GALACTIC, this.getCurrentChestConfig().GalacticTokenFrequency}
            };

        // Choosing the amounts also credits the tokens through addTokens, so rewards are granted
        // here, before any animation plays.
        selectedSkillCards = selectSkillCards();
        selectedSkillCardsAmounts = calculateSkillCardsAmounts(selectedSkillCards);
        displayedCardsAmount = selectedSkillCards.Count;

        TokensGridLayoutGroup.enabled = false;
        BonusGemsParent.SetActive(false);

        CurrencyObject.SetActive(false);

        if ( ! getCurrentChestConfig().IsNotShowingChest)
        {
            TapToOpen.SetActive(true);
            SkipAnimationButton.SetActive(false);
        }

        // One extra cell for coins. For example, 5 cards plus coins make 6 cells, giving a
        // constraintCount of (6+1)/2 = 3; 3 cards without coins keep 4.
        var cellsCount = getTotalCoinsAmount() > 0 ? displayedCardsAmount + 1 : displayedCardsAmount;
        // for adapting cards
        if (cellsCount > 4)
        {
            TokensGridLayoutGroup.constraintCount = (cellsCount + 1) / 2;
        }
        else
        {
            TokensGridLayoutGroup.constraintCount = 4;
        }
        



        for (var i = 0; i < displayedCardsAmount; i++)
        {
            // Cards start at zero scale so delayedAppearAnimation can grow them in.
            SkillCardHandlers[i].gameObject.transform.localScale = Vector3.zero;

        }
        for (var i = 0; i < SkillCardHandlers.Count; i++)
        {
            SkillCardHandlers[i].gameObject.SetActive(i < displayedCardsAmount);

        }
        if (getTotalCoinsAmount() > 0)
        {
            CurrencyObject.SetActive(true);
            CurrencyObject.transform.localScale = Vector3.zero;
        }

        SplendorParticles.Play();

        // Hides every chest model, then shows only the one whose GameObject name matches. If none
        // matches, animatedChest is null and TapToOpenClicked uses its default 1 second delay.
        ChestsForAnimation.ForEach((x) => { x.gameObject.SetActive(false); });

        if ( ! getCurrentChestConfig().IsNotShowingChest)
        {
           

            animatedChest = ChestsForAnimation.Find(x => x.name.Equals(string.IsNullOrEmpty(overrideModelName) ? getCurrentChestConfig().name : overrideModelName));

            if (animatedChest != null)
            {
                animatedChest.SetActive(true);
                chestAnimation = animatedChest.GetComponent<Animation>();
                // Poses the model on the clip's first frame until the player taps.
                chestAnimation.clip.SampleAnimation(animatedChest, 0f);
            }

            ChestsParent.transform.localScale = Vector3.zero;
            ChestsParent.transform.DOKill();
            ChestsParent.transform.DOScale(1f, 0.6f).SetEase(Ease.OutBack).SetDelay(0.02f);
        }

        ContinueButton.SetActive(false);
        DoubleChestButton.SetActive(false);
        DoubleChestButtonByGems.gameObject.SetActive(false);

        FadeButton.enabled = false;

        TokensGridLayoutGroup.enabled = true;

        if ( ! getCurrentChestConfig().IsNotShowingChest)
        {
            AudioManager.Instance.playSound(getCurrentChestConfig().ChestShowSound);
        }
        // Saves after the tokens were credited.
        GameData.Instance.savePlayerData(true);

        if (getCurrentChestConfig().IsNotShowingChest)
        {
            TapToOpenClicked();
        }

        // Refunds are rounded up, so 2.3 refunded gems credit 3.
        GameData.Instance.addCoins(getCurrentChestConfig().CoinsAmount, getCurrentChestConfig().ChestName, true, actionFuncCodition);
        if (amountOfRefundedCoins > 0)
        {
            GameData.Instance.addCoins(Mathf.CeilToInt(amountOfRefundedCoins), "ChestRefund", true, actionFuncCodition);
        }
        if (amountOfRefundedGems > 0)
        {
            GameData.Instance.addGems(Mathf.CeilToInt(amountOfRefundedGems), "ChestRefund", true, actionFuncCodition);
        }
    }

    /// <summary>
    /// Returns true once this panel's GameObject is inactive; passed as the condition argument of
    /// every addCoins and addGems call here.
    /// </summary>
    bool actionFuncCodition()
    {
        return !gameObject.activeSelf;
    }

    protected TokenCurrencyChest getCurrentChestConfig()
    {
        // Throws if ChestsConfigs is empty or null, since the current chest is always index 0.
        return ChestsConfigs[0];
    }

    public void OnDisable()
    {
        if (GameData.Instance)
        {
            GameData.Instance.setAndroidBackButtonAction(null);

            // This object is already inactive here and cannot run its own coroutine, so GameData
            // runs the one that re-enables it for the next chest.
            if (ChestsConfigs.Count > 1)
            {
                ChestsConfigs.RemoveAt(0);
                GameData.Instance.StartCoroutine(openAnotherChest());    
            }
            else
            {
                if (ActionAfterAllChestsOpened != null)
                {
                    ActionAfterAllChestsOpened();
                }

                SendPurchaseAnalytics = true; 
            }
            
        }
    }

    IEnumerator openAnotherChest()
    {
        // Waits for the end of the frame so the re-activation does not happen inside OnDisable.
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        this.gameObject.SetActive(true);
    }

    private int getTotalCoinsAmount()
    {
        // The cast truncates: 100 coins plus a 2.6 coin refund give 102.
        return (int) (getCurrentChestConfig().CoinsAmount + amountOfRefundedCoins);
    }

    /// <summary>
    /// Starts the reveal. The wait before the cards is the clip length plus 0.05 s when a model was
    /// found, otherwise 1 s, and 0 for chests that are not shown.
    /// </summary>
    public void TapToOpenClicked()
    {
        TokensGridLayoutGroup.enabled = false;
        TapToOpen.SetActive(false);
        SkipAnimationButton.SetActive(true);

        SplendorParticles.Stop();

        var delay = 1.0f;


      

        if (animatedChest != null)
        {
            delay = chestAnimation.clip.length + 0.05f;
            chestAnimation.Play();
        }

        if ( ! getCurrentChestConfig().IsNotShowingChest)
        {
            AudioManager.Instance.playSound(getCurrentChestConfig().ChestOpenSound);
        }
        else
        {
            AudioManager.Instance.playSound(ShowCardsSound);
        }

        if (getCurrentChestConfig().IsNotShowingChest)
        {
            delay = 0;
        }

        // When the delay ends, cardsAnimation builds and starts the second sequence.
        chestAnimationSequence = DOTween.Sequence();
        chestAnimationSequence.AppendInterval(delay);
        chestAnimationSequence.AppendCallback(() =>
            {
                cardsAnimation();
            }
        );

        chestAnimationSequence.OnComplete(() => { chestAnimationSequence = null; });


        overrideModelName = "";
    }

    /// <summary>
    /// Schedules each card callback followed by a 0.4 s gap, then the coin cell, then 1 s before
    /// the buttons. With 3 cards and coins, cards appear at 0, 0.4 and 0.8 s, coins at 1.2 s and
    /// buttons at 2.2 s.
    /// </summary>
    private void cardsAnimation()
    {
        var baseDelay = 0.4f;
        cardsAppearingSequence = DOTween.Sequence();

        for (var i = 0; i < displayedCardsAmount; i++)
        {
            var iteration = i;
            cardsAppearingSequence.AppendCallback(() =>
            {
                delayedAppearAnimation(SkillCardHandlers[iteration].gameObject, iteration);
            });

            cardsAppearingSequence.AppendInterval(baseDelay);
        }

        if (getTotalCoinsAmount() > 0)
        {
            cardsAppearingSequence.AppendCallback(() =>
            {
                // Passing displayedCardsAmount as the index makes delayedAppearAnimation use gold
                // particles and sound.
                delayedAppearAnimation(CurrencyObject, displayedCardsAmount);
            });
            CurrencyText.text = "x " + getTotalCoinsAmount().ToString();
        }

        cardsAppearingSequence.AppendInterval(1f);

        cardsAppearingSequence.AppendCallback(() =>
        {
            delayedContinueButtonShow();
        });

        cardsAppearingSequence.OnComplete(() => { cardsAppearingSequence = null; });

        // Card contents are filled right away, while the cards are still at zero scale and the
        // sequence callbacks have not yet fired.
        for (var i = 0; i < selectedSkillCards.Count; i++)
        {
            var amount = selectedSkillCardsAmounts[i];
            SkillCardHandlers[i].SetMultipleAmount(amount);
            SkillCardHandlers[i].setSkill(selectedSkillCards[i]);
            SkillCardHandlers[i].Refresh();
            if (selectedSkillCards[i].AreAllTokensFound())
            {
                SkillCardHandlers[i].DisplayMaxAmount();
            }
        }

        GameData.Instance.SendSkillStatusEvent();
    }

    /// <summary>
    /// Final step of the reveal. Extra-chest buttons are offered only after the tutorial, outside
    /// the MainMenu scene, before any extra chest was taken and unless SkipDoubleChestButtonOnce is
    /// set.
    /// </summary>
    private void delayedContinueButtonShow()
    {
        ChestsParent.transform.DOKill();
        ChestsParent.transform.DOScale(0f, 0.6f).SetEase(Ease.InBack).SetDelay(0.02f);
        ContinueButton.SetActive(true);
        SkipAnimationButton.SetActive(false);


        if (amountOfRefundedGems > 0)
        {
            BonusGemsParent.SetActive(true);
            BonusGemsAmountText.text = Mathf.CeilToInt(amountOfRefundedGems).ToString();

        }

        if (GameData.Instance.isTutorialCompleted())
		{
			if (SceneManager.GetActiveScene().name != "MainMenu" && doubleRewardClicked == false)
			{
                
                if (SkipDoubleChestButtonOnce)
                {
                    DoubleChestButtonByGems.gameObject.SetActive(false);
                    DoubleChestButton.SetActive(false);
                    return;
                }
                // When gem payment is disabled, only the ad button can appear and the currency
                // counter is shown; otherwise the polling loop decides between the two buttons.
                if (GameData.Instance.IsRewardedVideoDisabledForGems(gemsAmount))
                {
                    LevelController.Instance.hcCounter.ShowCurrencyCounter();
                    DoubleChestButton.SetActive(AdsManager.inst.IsAdsReady(AdsPos.ExtraChest));
                    DoubleChestButtonByGems.gameObject.SetActive(false);
                }
                else
                {
                    DoubleChestButton.SetActive(AdsManager.inst.IsAdsReady(AdsPos.ExtraChest));
                    updateAnotherChestButtonRoutine = StartCoroutine(updateAnotherChestButton());
                }
			   
			}
		}
		else
		{
			// During the tutorial the hand points at the continue button instead.
			TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
			TutorialManager.Instance.SetTutorialHand(ContinueButton, new Vector2(0.35f,0f ));
        }
    }

    /// <summary>
    /// The first press snaps the chest to its last frame and completes the chest sequence; that
    /// runs its callback, which starts the card sequence. A second press completes the card
    /// sequence, firing every pending callback so all cards and the buttons appear at once.
    /// </summary>
    public void SkipAnimationClicked()
    {
        if (chestAnimationSequence != null)
        {
            if (animatedChest != null)
            {
                chestAnimation.Stop();
                chestAnimation.clip.SampleAnimation(animatedChest, chestAnimation.clip.length);
            }

            chestAnimationSequence.Complete(true);
        }
        else if (cardsAppearingSequence != null)
        {
            cardsAppearingSequence.Complete(true);
        }
    }

    /// <summary>
    /// Set on the first poll where an ad is ready, so the potential view is recorded once for this
    /// component.
    /// </summary>
    bool _doubleChestPotencialStatusUpdated = false;

    /// <summary>
    /// Every 250 ms while gem payment is enabled, shows the ad button if an ad is ready, otherwise
    /// the gem button. Runs until stopUpdateAnotherChestButton or until this component is disabled,
    /// since Unity stops its coroutines then.
    /// </summary>
    private IEnumerator updateAnotherChestButton()
    {
        while (true)
        {
            Debug.LogWarning("updateAnotherChestButton " + (GameData.Instance.IsRewardedVideoDisabledForGems(gemsAmount) == false) + " " + AdsManager.inst.IsAdsReady(AdsPos.ExtraChest));
            if (GameData.Instance.IsRewardedVideoDisabledForGems(gemsAmount) == false)
            {
                DoubleChestButtonByGems.gameObject.SetActive(false);
                DoubleChestButton.SetActive(AdsManager.inst.IsAdsReady(AdsPos.ExtraChest));
                if (AdsManager.inst.IsAdsReady(AdsPos.ExtraChest))
                {
                    if (!_doubleChestPotencialStatusUpdated)
                    {
                        _doubleChestPotencialStatusUpdated = true;
                        GameData.Instance.RecordPotencialRewardedVideo();
                    }
                }
                else
                {
                    DoubleChestButtonByGems.gameObject.SetActive(true);
                }
            }

            yield return CoroutineUtils.General.WaitFor250Ms;
        }

    }

    private void stopUpdateAnotherChestButton()
    {
        if (updateAnotherChestButtonRoutine != null)
        {
            StopCoroutine(updateAnotherChestButtonRoutine);
            updateAnotherChestButtonRoutine = null;
        }
    }

    public void AnotherChestClicked()
    {
        DestroyUnusedCardEffects();
        doubleRewardClicked = true;
        stopUpdateAnotherChestButton();
        DoubleChestButton.SetActive(false);
        DoubleChestButtonByGems.gameObject.SetActive(false);
        LevelController.Instance.hcCounter.HideCounter();
        
        // On a completed ad, the off-then-on toggle re-runs OnDisable and OnEnable; with one
        // config left, this reopens the same chest as the extra reward.
        AdsManager.inst.PlayAds(AdsPos.ExtraChest, () =>
        {
            gameObject.SetActive(false);
            SendPurchaseAnalytics = false;

            gameObject.SetActive(true);
            GameData.Instance.RecordRewardedVideoWatch();
        }, null, () =>
        {
            DoubleChestButton.SetActive(false);
        });
    }

    public void AnotherChestClickedByGems()
    {
        Debug.LogWarning("AnotherChestClickedByGems " + GameData.Instance.getGems() + " " +   gemsAmount);
        // Not enough gems shows the lack-of-currency prompt and leaves the buttons as they are.
        if (GameData.Instance.getGems() < gemsAmount)
        {
            LevelController.Instance.hcCounter.ShowLackOfCurrency();
            return;
        }

        Debug.LogWarning("AnotherChestClickedByGems");
        GameData.Instance.spendGems(gemsAmount);
        DestroyUnusedCardEffects();
        doubleRewardClicked = true;
        stopUpdateAnotherChestButton();
        DoubleChestButton.SetActive(false);
        DoubleChestButtonByGems.gameObject.SetActive(false);
        ContinueButton.SetActive(false);
        LevelController.Instance.hcCounter.HideCounter();

        // Same restart as the ad path, after the gems were spent.
        gameObject.SetActive(false);
        SendPurchaseAnalytics = false;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Pops a cell into place: scale 0 to 1 in 0.3 s, rotation from a random tilt back to 0, and a
    /// move from the grid centre back to its laid-out position. Then it attaches rarity particles
    /// and plays the sounds.
    /// </summary>
    private void delayedAppearAnimation(GameObject targetObject, int particlesIndex)
    {
        var scaleSnimation = targetObject.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);

        // Range(0, 2) yields 0 or 1, giving a sign of -1 or +1 times 30 to 45 degrees; for
        // example, 1 and 10 give +40 degrees.
        var randomRotationAngle = (UnityEngine.Random.Range(0, 2) * 2 - 1) * (30f + UnityEngine.Random.Range(0f, 15f));

        targetObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomRotationAngle));
        var rotateAnimation = targetObject.transform.DOLocalRotate(Vector3.zero, 0.5f).SetEase(Ease.OutBack);

        var originalPosition = targetObject.transform.localPosition;
        targetObject.transform.localPosition = new Vector3(0, 0, originalPosition.z);
        var moveAnimation = targetObject.transform.DOLocalMove(originalPosition, 0.5f).SetEase(Ease.OutBack);

        RaritySpecs rarity = null;
        GameObject particlesGameObject;
        if (particlesIndex < selectedSkillCards.Count)
        {
            rarity = ListConfig<RaritySpecs, RarityIds>.getSpecs(selectedSkillCards[particlesIndex].UpgradePrices);
            // The particle prefab is loaded from Resources by rarity id. Each instance is kept in
            // cardEffects so DestroyUnusedCardEffects can remove it.
            particlesGameObject = Instantiate(Resources.Load("Effects/Particles/CardOpeningParticles_" + rarity.id)) as GameObject;
            cardEffects.Add(particlesGameObject);
        }
        else
        {
            particlesGameObject = Instantiate(Resources.Load("Effects/Particles/CardOpeningParticles_Gold")) as GameObject;
            cardEffects.Add(particlesGameObject);
        }
        particlesGameObject.transform.SetParent(targetObject.transform);
        particlesGameObject.transform.localPosition = new Vector3(0, 0, -15);
        particlesGameObject.transform.localRotation = Quaternion.Euler(new Vector3(-90, 180, 0));
        particlesGameObject.transform.localScale = new Vector3(5, 5, 5);

        if (TokensAudioSource == null)
        {
            // The AudioSource is added on first use and reused afterwards.
            TokensAudioSource = this.gameObject.AddComponent<AudioSource>();
        }

        var Sound = ListConfig<SoundSpecs, SoundIds>.getSpecs(rarity == null ? SoundIds.SOUND_SHOW_TOKEN_GOLD : rarity.ShowSoundId);

        if (GameData.Instance.isSoundEnabled())
        {
            TokensAudioSource.outputAudioMixerGroup = Sound.audioMixerGroup;
            TokensAudioSource.PlayOneShot(Sound.sounds[0]);
        }

        if (GameData.Instance.isSoundEnabled() && rarity != null && rarity.AdditionalSoundId != SoundIds.SOUND_NONE)
        {
            var AdditionalSound = ListConfig<SoundSpecs, SoundIds>.getSpecs(rarity.AdditionalSoundId);
            TokensAudioSource.outputAudioMixerGroup = AdditionalSound.audioMixerGroup;
            TokensAudioSource.PlayOneShot(AdditionalSound.sounds[0]);
        }
        if (GameData.Instance.isSoundEnabled() && rarity != null && (rarity.AdditionalDelayedSoundId != SoundIds.SOUND_NONE) && (rarity.DelayOfTheSound > 0))
        {
            StartCoroutine(DelayedSoundPlayRoutine(rarity.AdditionalDelayedSoundId, rarity.DelayOfTheSound));
        }
    }

    /// <summary>
    /// Runs on this component, so disabling the panel before the delay ends cancels the sound.
    /// </summary>
    IEnumerator DelayedSoundPlayRoutine(SoundIds DelayedSoundToPlay, float Delay)
    {
        yield return new WaitForSeconds(Delay);
        AudioManager.Instance.playSound(DelayedSoundToPlay);
    }

    /// <summary>
    /// Buckets every skill by its UpgradePrices rarity and keeps those still eligible. If no bucket
    /// keeps any, it falls back to all unlocked skills, so completed skills can still be drawn;
    /// their tokens then turn into refunds.
    /// </summary>
    private Dictionary<RarityIds, List<Skill>> getAvailableSkills()
    {
        var listOfSkills = GameData.Instance.getSkills();
        var rarityDictionary = new Dictionary<RarityIds, List<Skill>>()
        {
            {RarityIds.COMMON, new List<Skill>()},
            {RarityIds.RARE, new List<Skill>()},
            {RarityIds.EPIC, new List<Skill>()},
            {RarityIds.GALACTIC, new List<Skill>()}
        };

        foreach (var skill in listOfSkills.SkillsDictionary)
        {
            rarityDictionary[skill.Value.UpgradePrices].Add(skill.Value);
        }

        var availableSkills = new Dictionary<RarityIds, List<Skill>>()
        {
            {RarityIds.COMMON, getAvailableSkills(rarityDictionary[RarityIds.COMMON])},
            {RarityIds.RARE, getAvailableSkills(rarityDictionary[RarityIds.RARE])},
            {RarityIds.EPIC, getAvailableSkills(rarityDictionary[RarityIds.EPIC])},
            {RarityIds.GALACTIC, getAvailableSkills(rarityDictionary[RarityIds.GALACTIC])}
        };

        if (noSkillsAvailable(availableSkills))
        {
            availableSkills[RarityIds.COMMON] = getAllNotLockedSkills(rarityDictionary[RarityIds.COMMON]);
            availableSkills[RarityIds.RARE] = getAllNotLockedSkills(rarityDictionary[RarityIds.RARE]);
            availableSkills[RarityIds.EPIC] = getAllNotLockedSkills(rarityDictionary[RarityIds.EPIC]);
            availableSkills[RarityIds.GALACTIC] = getAllNotLockedSkills(rarityDictionary[RarityIds.GALACTIC]);
        }

        return availableSkills;
    }

    /// <summary>
    /// True only when all four rarity buckets are empty.
    /// </summary>
    private bool noSkillsAvailable(Dictionary<RarityIds, List<Skill>> dictionary)
    {
        return dictionary[RarityIds.EPIC].Count == 0 && dictionary[RarityIds.RARE].Count == 0 && dictionary[RarityIds.COMMON].Count == 0 && dictionary[RarityIds.GALACTIC].Count == 0;
    }

    private List<Skill> getAvailableSkills(List<Skill> skills)
    {
        var availableSkills = new List<Skill>();

        for (var i = 0; i < skills.Count; i++)
        {
            // Find card in allowed rarities
            if (isSkillAvailableForLottery(skills[i]))
            {
                availableSkills.Add(skills[i]);
            }
        }

        return availableSkills;
    }

    private List<Skill> getAllNotLockedSkills(List<Skill> allSkillsRarity)
    {
        var availableSkills = new List<Skill>();

        for (var i = 0; i < allSkillsRarity.Count; i++)
        {
            // Find card in allowed rarities
            if (!allSkillsRarity[i].IsLocked())
            {
                availableSkills.Add(allSkillsRarity[i]);
            }
        }

        return availableSkills;
    }

    private bool isSkillAvailableForLottery(Skill skill)
    {
        // Eligible means unlocked, tokens not complete and not at max level.
        return (!skill.IsLocked()) && (!skill.AreAllTokensFound()) && (!skill.IsMaxLevel());
    }

    private Skill pickRandomSkillFromList(List<Skill> skills)
    {
        if (skills.Count == 0)
        {
            return null;
        }
        // Uniform pick; an empty list returns null.
        var randomIndex = UnityEngine.Random.Range(0, skills.Count);
        return skills[randomIndex];
    }

    /// <summary>
    /// Weighted choice among rarities that have skills left and a weight above 0. With COMMON 0.7,
    /// RARE 0.3 and EPIC 0, only COMMON and RARE can be drawn. A skill is then picked uniformly
    /// within that rarity and removed from the pool, so a chest shows no duplicates.
    /// </summary>
    private Skill selectSkillCard(Dictionary<RarityIds, List<Skill>> availableSkills)
    {
        var availablePieces = new List<RarityIds>();
        var frequencies = new List<float>();

        foreach (var rarity in availableSkills)
        {
            if (rarity.Value.Count > 0 && raritiesFrequencies[rarity.Key] > 0)
            {
                availablePieces.Add(rarity.Key);
                frequencies.Add(raritiesFrequencies[rarity.Key]);
            }
        }

        if (availablePieces.Count == 0)
        {
            return null;
        }

        var randomIndex = Utils.PickRandomIndex(frequencies);
        var selectedRarity = availablePieces[randomIndex];
        var skill = pickRandomSkillFromList(availableSkills[selectedRarity]);
        if (skill != null)
        {
            removeSkillFromAvailableList(skill, availableSkills);
        }
        return skill;
    }

    /// <summary>
    /// A skill sits in one bucket, so the loop stops after the first removal.
    /// </summary>
    private void removeSkillFromAvailableList(Skill skill, Dictionary<RarityIds, List<Skill>> availableSkills)
    {
        foreach (var rarity in availableSkills)
        {
            if (rarity.Value.Contains(skill))
            {
                rarity.Value.Remove(skill);
                break;
            }
        }
    }

    /// <summary>
    /// Gives at most one guaranteed tutorial card: the first skill if it has no tokens and level 0,
    /// otherwise the second skill under the same test. The chosen card is removed from the pool so
    /// the random picks cannot repeat it.
    /// </summary>
    private List<Skill> selectTutorialChestSkills(Dictionary<RarityIds, List<Skill>> availableSkills)
    {
        var selectedList = new List<Skill>();
        var firstSkill = GameData.Instance.getSkills().CharacterAssaultRifle;
        var secondSkill = GameData.Instance.getSkills().HealthPack;

        if (GameData.Instance.getTokenCount(firstSkill.Id) < 1 && GameData.Instance.getSkillLevel(firstSkill.Id) == 0)
        {
            selectedList.Add(firstSkill);
            removeSkillFromAvailableList(firstSkill, availableSkills);
        }
        else if (GameData.Instance.getTokenCount(secondSkill.Id) < 1 && GameData.Instance.getSkillLevel(secondSkill.Id) == 0)
        {
            selectedList.Add(secondSkill);
            removeSkillFromAvailableList(secondSkill, availableSkills);
        }

        return selectedList;
    }

    private List<Skill> selectSkillCards()
    {
        var pieces = getAvailableSkills();
        var selectedSkills = new List<Skill>();

        if (!GameData.Instance.isTutorialCompleted())
        {
            selectedSkills = selectTutorialChestSkills(pieces);
        }

        // Tutorial picks count toward DisplayedCardsAmount. The loop stops early when the pool
        // runs dry, so fewer cards than configured can appear.
        var remainingCardsAmount = getCurrentChestConfig().DisplayedCardsAmount - selectedSkills.Count;
        for (var i = 0; i < remainingCardsAmount; i++)
        {
            var skill = selectSkillCard(pieces);
            if (skill != null)
            {
                selectedSkills.Add(skill);
            }
            else
            {
                break;
            }
        }

        return selectedSkills;
    }

    /// <summary>
    /// Every incomplete card first gets 1 token. The rest of TotalTokenAmount is drawn one token at
    /// a time by per-card weight. A draw that lands on a complete card, or any draw when no cards
    /// were picked, becomes a refund fraction instead.
    /// </summary>
    private List<int> calculateSkillCardsAmounts(List<Skill> selectedSkills)
    {
        var skillAmounts = new List<int>();

        for (var i = 0; i < selectedSkills.Count; i++)
        {
            if (selectedSkills[i].AreAllTokensFound())
            {
                skillAmounts.Add(0);
            }
            else
            {
                skillAmounts.Add(1); // Add one card of hero skill for proper distribution of cards if chest post less cards than hero skils
                GameData.Instance.addTokens(selectedSkills[i].Id, 1);
            }
        }

        var normalizedFrequencies = calculateCardNormalizedFrequencies(selectedSkills);

        var remainingCardsAmount = getCurrentChestConfig().TotalTokenAmount - skillAmounts.Sum();

        amountOfRefundedCards = 0;
        amountOfRefundedGems = 0f;
        amountOfRefundedCoins = 0f;
        // With TotalTokenAmount 10 and 50 gems paid, each refunded token is worth 5 gems.
        var gemsRefundFraction = (float)GemsPaidForChest / (float)getCurrentChestConfig().TotalTokenAmount;
        var coinsRefundFraction = (float)getCurrentChestConfig().CoinsCost / (float)getCurrentChestConfig().TotalTokenAmount;

        for (var i = 0; i < remainingCardsAmount; i++)
        {
            var index = Utils.PickRandomIndex(normalizedFrequencies);
            if ((selectedSkills.Count == 0) || (selectedSkills[index].AreAllTokensFound()))
            {
                amountOfRefundedCards++;
                if (GemsPaidForChest > 0)
                {
                    amountOfRefundedGems += gemsRefundFraction;
                }
                else
                {
                    amountOfRefundedCoins += coinsRefundFraction;
                }
            }
            else if ((ForcedTokensCount == 0) || (ForcedTokensCount > 0 && skillAmounts[index] < ForcedTokensCount))
            {
                // Adding one more Token of skill if ForcedTokenCount is 0 or don't count skillCardCount is not equal ForcedTokenCount
                skillAmounts[index]++;
                GameData.Instance.addTokens(selectedSkills[index].Id, 1);
            }
        }

        if (amountOfRefundedGems > 0 && ForcedTokensCount != 0)
        {
            // For example, ForcedTokensCount 3 with a 5 gem fraction gives 15 gems, however many
            // draws were refunded.
            amountOfRefundedGems = ForcedTokensCount * gemsRefundFraction;
        }

        if (getCurrentChestConfig().CoinsAmount > 0)
        {
            considerCoinsAmountForGemsRefund();
        }

        if (amountOfRefundedCoins > 0 && ForcedTokensCount != 0)
        {
            amountOfRefundedCoins = ForcedTokensCount * coinsRefundFraction;
        }

        return skillAmounts;
    }

    /// <summary>
    /// Divides each rarity's weight among the incomplete selected cards of that rarity, so each
    /// rarity's total share equals its weight. COMMON 0.6 over 3 common cards gives 0.2 each.
    /// </summary>
    private List<float> calculateCardNormalizedFrequencies(List<Skill> selectedSkills)
    {
        var rarityCounts = new Dictionary<RarityIds, int>();
        rarityCounts[RarityIds.COMMON] = 0;
        rarityCounts[RarityIds.RARE] = 0;
        rarityCounts[RarityIds.EPIC] = 0;
        rarityCounts[RarityIds.GALACTIC] = 0;

        for (var i = 0; i < selectedSkills.Count; i++)
        {
            if (selectedSkills[i].AreAllTokensFound())
            {
                continue;
            }
            rarityCounts[selectedSkills[i].UpgradePrices]++;
        }

        var normalizedFrequencies = new List<float>();
        // A complete card is not counted, but it still gets its rarity's share when other
        // incomplete cards of that rarity exist; draws landing on it become refunds.
        for (var i = 0; i < selectedSkills.Count; i++)
        {
            var rarity = selectedSkills[i].UpgradePrices;
            var fraction = 0.0f;
            if (rarityCounts[rarity] != 0)
            {
                fraction = raritiesFrequencies[rarity] / rarityCounts[rarity];
            }

            normalizedFrequencies.Add(fraction);
        }

        return normalizedFrequencies;
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs ContinueButtonAction at most once, then clears it. Then it saves and changes scene only
    /// when not already in SceneToLoad, restoring normal time scale first.
    /// </summary>
    public void OnContinue()
    {
        DestroyUnusedCardEffects();
        if (ContinueButtonAction != null)
        {
            ContinueButtonAction();
            ContinueButtonAction = null;
        }

        GameData.Instance.savePlayerData(true);
        if (SceneManager.GetActiveScene().name != SceneToLoad)
        {
            Time.timeScale = 1f;
            GameData.Instance.Player.RestoreTrial();
            TransitionManager.Instance.transitionTo(SceneToLoad);
        }

        // One-shot options end here so they do not carry over to the next chest.
        ForcedTokensCount = 0;
        SkipDoubleChestButtonOnce = false;

        if (!GameData.Instance.isTutorialCompleted())
		{
			TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Scales the gem refund down by the coins the chest also gave. With 100 coins and 10 gems
    /// paid, 100 / 45.45 = 2.2 truncates to 2, leaving 8. A 5 gem refund becomes floor(5 / 10 * 8)
    /// = 4.
    /// </summary>
    private void considerCoinsAmountForGemsRefund()
    {
        var cost = 45.45f;
        var coins = getCurrentChestConfig().CoinsAmount;
        var gems = GemsPaidForChest;
        var leftCurrency = (float)coins / cost;
        var gemsForRefund = gems - (int)leftCurrency;
        gemsForRefund = Math.Max(gemsForRefund, 0);
        amountOfRefundedGems = Mathf.FloorToInt(amountOfRefundedGems / gems * gemsForRefund);
    }


    public void OnContinueClicked()
    {
        GameData.Instance.setAndroidBackButtonAction(null);
        // Closing first runs OnDisable, which may queue the next chest, before the continue logic.
        ClosePanel();
        OnContinue();
    }

    private void DestroyUnusedCardEffects()
    {
        for (int i = 0; i < cardEffects.Count; i++)
        {
            // The null check skips effects Unity has already destroyed.
            if (cardEffects[i] != null)
            {
                Destroy(cardEffects[i]);
            }
        }

    }

    /// <summary>
    /// Must be called before the panel is enabled to affect which chest model is shown.
    /// </summary>
    public void SetOverrideModelName(string newOverrideModeName)
    {
        overrideModelName = newOverrideModeName;
    }

}
