/*
 * Plays the level-up reveal for the next unclaimed player level and grants its reward when the
 * player continues. OnEnable starts the rankUpAnimation coroutine only when the tutorial is done
 * and the player level is ahead of the claimed level. The coroutine picks the reward from the
 * fixed level list or, past its end, from the repeating infinite list plus any per-level
 * overrides, and then shows the matching skill, chest or currency visuals. ContinueButtonClicked
 * grants the reward held in the shared reward field, advances the claimed level, saves and sends
 * analytics, then either replays the reveal for the next level or closes the panel. Chest rewards
 * go to the chest-opening panel first and finish through ContinueAfterChestOpeningClicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RankUpPanelHandler : MonoBehaviour
{
    public Image RankIcon;
    public Text ProfileLevelNumberTextRef;
    public Text RewardTextRef;

    public RectTransform Header;
    public GameObject ContinueButton;
    public GameObject TutorialEventsUnlocked;
    /// <summary>
    /// Optional reference, checked for null before it is shown after the last rank-up when the
    /// minefield equip tutorial is pending and that skill is unlocked.
    /// </summary>
    public TutorialMinefieldEquip TutorialMinefieldEquip;

    public ParticleSystem SplendorParticles;
    public ParticleSystem ExplosionParticles;
    public ParticleSystem MagicParticles;
    public ParticleSystem TransformationParticles;
    

    [Header("Reward Elements References")]
    public GameObject RewardParent;
    public Text RewardHeaderTextRef;
    public Text RewardDescriptionTextRef;
    public GameObject Skills3DPrefab;
    [HideInInspector] public Skills3DPreview skills3DPreview;
    private Vector3 initialRankNamePos;
    private int displayedRankNumber;
    private GameObject skills;

    public Text CurrencyAmountRef;
    public Image CurrencyIconRef;

    [Header("SC Reward Prefabs & Config")]
    public GameObject[] SoftCurrency3dObjects;
    public int[] SoftCurrencyLevels;
    public Sprite SCIcon;

    [Header("HC Reward Prefabs & Config")]
    public GameObject[] HardCurrency3dObjects;
    public int[] HardCurrencyLevels;
    public Sprite HCIcon;

    public ChestOpeningPanelHandler ChestOpeningPanelHandlerRef;
    public Chests3DHandler Chests3DHandlerRef;
    
    public RawImage Chest3DImage;
    public RenderTexture ChestsRenderTexture;

    public event Action<int> ContinueButtonClickedAction;

    /// <summary>
    /// Reward resolved by the latest rankUpAnimation run; ContinueButtonClicked grants whatever
    /// this holds, so the animation must set it before the continue button becomes usable.
    /// </summary>
    private PlayerReward reward;
    /// <summary>
    /// False from the start of each reveal until the reward is granted; for chests it stays false
    /// until the chest panel calls back, which keeps this panel from closing meanwhile.
    /// </summary>
    private bool rewardProcessed;

    /// <summary>
    /// Analytics label made of a type word plus an amount, skill id or chest name, for example
    /// "COINS 250".
    /// </summary>
    private string claimedRewardName;

    /// <summary>
    /// Character-skill rewards put the text 60 units higher than all other rewards; both positions
    /// are taken in Awake from the scene layout.
    /// </summary>
    private Vector3 _standardRewardTextPosition;
    private Vector3 _characterRewardTextPosition;

    private bool _infiniteOverridenLevelsProcessed;
    /// <summary>
    /// Infinite-level overrides keyed by the absolute level number they replace, filled once by
    /// preparePioneerLevelsInfiniteOverride.
    /// </summary>
    private Dictionary<int, Rank> _infiniteOverridenLevels = new Dictionary<int, Rank>();
    
    /// <summary>
    /// Builds the shared 3D skill preview once per panel under RewardParent, on the UI layer at
    /// scale 300 and offset -400 on local z. It also caches the text positions and the override
    /// table that every later reveal reuses.
    /// </summary>
    public void Awake()
    {
        initialRankNamePos = ProfileLevelNumberTextRef.rectTransform.anchoredPosition;
        
        skills = Instantiate(Skills3DPrefab, RewardParent.transform);
       
        skills3DPreview = skills.GetComponent<Skills3DPreview>();
        skills.SetLayerRecursively(LayerMask.NameToLayer("UI"));
        skills.transform.localScale = new Vector3(300f, 300f, 300f);
        skills.transform.localPosition = new Vector3(0f, 0f, -400f);
        
        _standardRewardTextPosition = RewardTextRef.rectTransform.localPosition;
        _characterRewardTextPosition = _standardRewardTextPosition + new Vector3(0f, 60f, 0f);

        preparePioneerLevelsInfiniteOverride();
    }

    /// <summary>
    /// Enabling the panel is the trigger, and with nothing to claim the panel switches itself
    /// straight off again. The Android back button is routed to ContinueButtonClicked, whose
    /// active-button check keeps it inert until the reveal finishes.
    /// </summary>
    public void OnEnable()
    {
        if (GameData.Instance.isTutorialCompleted() && GameData.Instance.getPlayerLevel() > GameData.Instance.getPlayerProgressionClaimedLevelNumber())
        {
            ShowRankup();
            GameData.Instance.setAndroidBackButtonAction(ContinueButtonClicked);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void ShowRankup()
    {
        StartCoroutine(rankUpAnimation());
    }

    public void SetDisplayedRank(int rankNumber)
    {
        displayedRankNumber = rankNumber;
    }

    /// <summary>
    /// Splits levels into consecutive sectors of size (fixed level count - 1) starting at 1, and
    /// returns the sector containing level, with max exclusive. With 26 fixed levels the size is
    /// 25, so level 30 falls in index 1 with min 26 and max 51. Only the first 100 sectors are
    /// searched; past that, or with a size of zero, the default-constructed result comes back.
    /// </summary>
    public RankMatchedSector MatchSector(int level)
    {
        int sectorSize = GameData.Instance.getPioneerLevels().Levels.Count - 1;
        RankMatchedSector result = new RankMatchedSector();

        for (int i = 0; i < 100; i++)
        {
            int secMin = (i * sectorSize) + 1;
            int secMax = secMin + sectorSize;

            if (level >= secMin && level < secMax)
            {
                result = new RankMatchedSector {index = i, min = secMin, max = secMax};

                return result;
            }
        }

        return result;
    }

    /// <summary>
    /// Every reward visual is hidden before the reveal because the same panel replays for
    /// consecutive levels, and the previous reward's chest, currency or skill would otherwise stay
    /// on.
    /// </summary>
    private IEnumerator rankUpAnimation()
    {
        rewardProcessed = false;
        
        int currentRank = GameData.Instance.getPlayerProgressionClaimedLevelNumber();
        int nextRank = currentRank + 1;

        Chests3DHandlerRef.gameObject.SetActive(false);
        
        Chest3DImage.gameObject.SetActive(false);
        
        // The old number is shown first and is swapped to nextRank after the explosion.
        ProfileLevelNumberTextRef.text = currentRank.ToString();
        ProfileLevelNumberTextRef.gameObject.SetActive(false);

        setEmission(SplendorParticles, false);
        setEmission(TransformationParticles, true);
        setEmission(MagicParticles, false);

        RankIcon.rectTransform.localScale = Vector3.one;

        ContinueButton.SetActive(false);
        Header.gameObject.SetActive(false);
        RewardTextRef.gameObject.SetActive(false);
        
        RewardHeaderTextRef.gameObject.SetActive(false);
        RewardDescriptionTextRef.gameObject.SetActive(false);
        CurrencyAmountRef.gameObject.SetActive(false);
        
        skills.gameObject.SetActive(false);

        SplendorParticles.Play();

        foreach (GameObject obj in SoftCurrency3dObjects)
        {
            obj.SetActive(false);
        }

        foreach (GameObject obj in HardCurrency3dObjects)
        {
            obj.SetActive(false);
        }

        ProfileLevelNumberTextRef.gameObject.SetActive(true);

        AudioManager.Instance.playSound(SoundIds.SOUND_TROPHY_SHOW_NOTIFICATION);

        Header.gameObject.SetActive(true);

        yield return CoroutineUtils.General.WaitFor500Ms;
        ExplosionParticles.Play();
        
        setEmission(TransformationParticles, false);

        yield return CoroutineUtils.General.WaitFor100Ms;
        
        RankMatchedSector currectRankSector = MatchSector(currentRank);
        RankMatchedSector nextRankSector = MatchSector(nextRank);

        // Offset of nextRank from its sector's min, minus one; it feeds the infinite-list index
        // below.
        int levelInSectorIndex = nextRank - nextRankSector.min - 1;
        int levelIndex = 0;

        // Levels up to the fixed list's length read that list directly, with level n at index n-1.
        if (nextRank <= GameData.Instance.getPioneerLevels().Levels.Count)
        {
            reward = GameData.Instance.getPioneerLevels().Levels[nextRank - 1].Reward;
            reward?.Awake();
        }
        else
        {
            // Past the fixed list the infinite list repeats. With min 26, level 27 gives i 1 and
            // level 30 gives i 4, each taken modulo the infinite list's length. The first level of
            // a later sector, such as 51, gives i 0 and therefore index 0.
            int i = levelInSectorIndex + 1;
            levelIndex = (i == 0) ? 0 : i % GameData.Instance.getPioneerLevelsInfinite().Levels.Count;
            
            reward = GameData.Instance.getPioneerLevelsInfinite().Levels[levelIndex].Reward;

            // An override for this exact level number replaces the infinite-list reward.
            if (_infiniteOverridenLevels.ContainsKey(nextRank))
            {
                reward = _infiniteOverridenLevels[nextRank].Reward;
                reward?.Awake();
            }
        }

        // The reward text pops from half size back to full with an elastic ease over one second.
        RewardTextRef.rectTransform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        RewardTextRef.gameObject.SetActive(true);
        RewardTextRef.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 1.0f).SetEase(Ease.OutElastic);
        
        // The text position is set on every run because the panel is reused, and a character skill
        // from a previous level would otherwise leave the text raised.
        if (reward.GetType() == typeof(PlayerRewardSkill))
        {
            PlayerRewardSkill rewardSkill = (PlayerRewardSkill) reward;
            PioneerSkills skills = GameData.Instance.getSkills();

            if (rewardSkill.Skill.Category == skills.CharacterSkill)
            {
                RewardTextRef.rectTransform.localPosition = _characterRewardTextPosition;
            }
            else
            {
                RewardTextRef.rectTransform.localPosition = _standardRewardTextPosition;
            }
        }
        else
        {
            RewardTextRef.rectTransform.localPosition = _standardRewardTextPosition;
        }
        
        setEmission(SplendorParticles, true);
        
        Header.DOPunchPosition(new Vector3(0f, 15f, 0f), 0.5f);
        ProfileLevelNumberTextRef.text = nextRank.ToString();

        // The icon dips to half size over 0.1 s and springs back over 0.9 s, while the level
        // number swells to double size over 0.3 s and settles over 0.7 s.
        Sequence rankIconSequence = DOTween.Sequence();
        rankIconSequence.Append(RankIcon.rectTransform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.1f));
        rankIconSequence.Append(RankIcon.rectTransform.DOScale(new Vector3(1f,1f,1f), 0.9f).SetEase(Ease.OutElastic));

        Sequence rankTextSequence = DOTween.Sequence();
        rankTextSequence.Append(ProfileLevelNumberTextRef.rectTransform.DOScale(Vector3.one * 2, 0.3f).SetEase(Ease.OutSine));
        rankTextSequence.Append(ProfileLevelNumberTextRef.rectTransform.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutSine));

        setEmission(MagicParticles, true);

        
        // Exact type checks pick the visual. A skill reward whose alternate should be shown
        // displays that SC or HC reward instead of the skill.
        if (reward.GetType() == typeof(PlayerRewardSkill))
        {
            skills3DPreview.gameObject.SetActive(true);
            PlayerRewardSkill rewardSkill = (PlayerRewardSkill) reward;
            
            if (!rewardSkill.shouldShowAlternateReward())
            {
                skills.gameObject.SetActive(true);
                skills3DPreview.SetSkill(rewardSkill.Skill);
                RewardHeaderTextRef.gameObject.SetActive(true);
                RewardDescriptionTextRef.gameObject.SetActive(true);
                RewardHeaderTextRef.text = rewardSkill.Skill.GetName();
                RewardDescriptionTextRef.text = rewardSkill.Skill.GetDescription();
            }
            else if (rewardSkill.AlternateReward.GetType() == typeof(PlayerRewardSC))
            {
                ShowSCReward(rewardSkill.AlternateReward);
            }
            else if (rewardSkill.AlternateReward.GetType() == typeof(PlayerRewardHC))
            {
                ShowHCReward(rewardSkill.AlternateReward);
            }
        }
        else if (reward.GetType() == typeof(PlayerRewardChest))
        {
            PlayerRewardChest rewardChest = (PlayerRewardChest) reward;
            
            Chests3DHandlerRef.gameObject.SetActive(true);
            
            // The chest model is chosen by the chest asset's name, while the header shows the
            // localized ChestName.
            Chests3DHandlerRef.Show(rewardChest.Chest.name);
            
            RewardHeaderTextRef.gameObject.SetActive(true);
            RewardHeaderTextRef.text = Localizer.text(rewardChest.Chest.ChestName);
            Chest3DImage.gameObject.SetActive(true);
        }
        else if (reward.GetType() == typeof(PlayerRewardSC))
        {
            ShowSCReward(reward);
        }
        else if (reward.GetType() == typeof(PlayerRewardHC))
        {
            ShowHCReward(reward);
        }

        // Enabling the button last is what arms both ContinueButtonClicked and the back button.
        ContinueButton.SetActive(true);
    }

    /// <summary>
    /// Hides the skill preview, then picks the last tier whose threshold the amount meets. For
    /// example, thresholds {0, 100, 500} with 250 coins select index 1. If no threshold is met it
    /// falls back to index 0.
    /// </summary>
    private void ShowSCReward(PlayerReward reward)
    {
        if (skills3DPreview.gameObject.activeInHierarchy)
        {
            skills3DPreview.gameObject.SetActive(false);
        }
        
        PlayerRewardSC scReward = (PlayerRewardSC) reward;
        int scIndex = 0;

        for (int j = 0; j < SoftCurrencyLevels.Length; j++)
        {
            if (scReward.EncryptedSCAmount >= SoftCurrencyLevels[j])
            {
                scIndex = j;
            }
        }

        CurrencyAmountRef.text = scReward.EncryptedSCAmount.ToString();
        CurrencyIconRef.sprite = SCIcon;

        CurrencyAmountRef.gameObject.SetActive(true);
        
        SoftCurrency3dObjects[scIndex].SetActive(true);
    }

    /// <summary>
    /// Uses the same tier selection as ShowSCReward, with the hard-currency thresholds, objects and
    /// icon.
    /// </summary>
    private void ShowHCReward(PlayerReward reward)
    {
        if (skills3DPreview.gameObject.activeInHierarchy)
        {
            skills3DPreview.gameObject.SetActive(false);
        }
        
        PlayerRewardHC hcReward = (PlayerRewardHC) reward;
        int hcIndex = 0;

        for (int j = 0; j < HardCurrencyLevels.Length; j++)
        {
            if (hcReward.EncryptedHCAmount >= HardCurrencyLevels[j])
            {
                hcIndex = j;
            }
        }

        CurrencyAmountRef.text = hcReward.EncryptedHCAmount.ToString();
        CurrencyIconRef.sprite = HCIcon;
        
        CurrencyAmountRef.gameObject.SetActive(true);

        HardCurrency3dObjects[hcIndex].SetActive(true);
    }

    /// <summary>
    /// EmissionModule is a struct handle onto the particle system, so setting enabled on the local
    /// copy still changes the system. This toggles emission without stopping particles that are
    /// already alive.
    /// </summary>
    private void setEmission(ParticleSystem particles, bool value)
    {
        ParticleSystem.EmissionModule skillParticlesEmission = particles.emission;
        skillParticlesEmission.enabled = value;
    }

    public void ContinueButtonClicked()
    {
        // Returns early while the button is hidden, so a back-button press during the reveal does
        // nothing.
        if (!ContinueButton.activeSelf)
        {
            return;
        }

        // First pass for this level: it hides the rank visuals and claims the reward. Non-chest
        // rewards are granted at once and marked processed. Chests go to the chest panel and stay
        // unprocessed, so the navigation below is skipped until ContinueAfterChestOpeningClicked
        // calls back.
        if (!rewardProcessed)
        {
            Header.gameObject.SetActive(false);
            ProfileLevelNumberTextRef.gameObject.SetActive(false);
            RankIcon.rectTransform.localScale = Vector3.zero;
            
            if (reward.GetType() == typeof(PlayerRewardChest))
            {
                PlayerRewardChest rewardChest = (PlayerRewardChest) reward;

                // The chest panel gets a one-item list and a callback, and the callback
                // unsubscribes itself when it fires.
                ChestOpeningPanelHandlerRef.ChestsConfigs = new List<TokenCurrencyChest>{rewardChest.Chest};
                
                ChestOpeningPanelHandlerRef.gameObject.SetActive(true);
                ChestOpeningPanelHandlerRef.ContinueButtonAction += ContinueAfterChestOpeningClicked;

                SplendorParticles.Stop();
                
                claimedRewardName = "CHEST " + rewardChest.Chest.ChestName;
            }
            else
            {
                if (reward.GetType() == typeof(PlayerRewardSC))
                {
                    GiveSCReward(reward);
                }
                else if (reward.GetType() == typeof(PlayerRewardHC))
                {
                    GiveHCReward(reward);
                }
                else if (reward.GetType() == typeof(PlayerRewardSkill))
                {
                    PlayerRewardSkill rewardSkill = (PlayerRewardSkill) reward;
                
                    if (!rewardSkill.shouldShowAlternateReward())
                    {
                        // The skill is granted by adding its id to the bought skills.
                        GameData.Instance.AddBoughtSkillId(rewardSkill.Skill.Id);

                        claimedRewardName = "SKILL " + rewardSkill.Skill.Id;

                    }
                    else if (rewardSkill.AlternateReward.GetType() == typeof(PlayerRewardSC))
                    {
                        GiveSCReward(rewardSkill.AlternateReward);
                    }
                    else if (rewardSkill.AlternateReward.GetType() == typeof(PlayerRewardHC))
                    {
                        GiveHCReward(rewardSkill.AlternateReward);
                    }
                }

                rewardProcessed = true;

            }
            // The claimed level advances and is saved here for every reward type, including chests
            // before they are opened, so the analytics below reports the new claimed level.
            GameData.Instance.increasePlayerProgressionClaimedLevelNumber();
            GameData.Instance.savePlayerData(true);
            
            SendLevelUpAnalytics();

        }

        // Once the reward is processed, more unclaimed levels replay the reveal for the next one.
        // Otherwise the back button is released, the minefield equip tutorial opens if it is
        // pending and Minefield is unlocked, and the panel closes.
        if (rewardProcessed)
        {
            if (GameData.Instance.isTutorialCompleted())
            {
                if (GameData.Instance.getPlayerLevel() > GameData.Instance.getPlayerProgressionClaimedLevelNumber())
                {
                    ShowRankup();
                }
                else
                {
                    GameData.Instance.setAndroidBackButtonAction(null);
                    
                    if (!GameData.Instance.tutorialMinefieldEquipCompleted && TutorialMinefieldEquip != null && !GameData.Instance.getSkills().Minefield.IsLocked())
                    {
                        TutorialMinefieldEquip.gameObject.SetActive(true);
                    }
		
                    gameObject.SetActive(false);
                }
            }
            else
            {
                GameData.Instance.setAndroidBackButtonAction(null);
		
                if (!GameData.Instance.tutorialMinefieldEquipCompleted && TutorialMinefieldEquip != null && !GameData.Instance.getSkills().Minefield.IsLocked())
                {
                    TutorialMinefieldEquip.gameObject.SetActive(true);
                }
		
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Grants the SC amount as coins with the source tag "PlayerLevelUp" and records a label such
    /// as "COINS 250" for analytics.
    /// </summary>
    private void GiveSCReward(PlayerReward reward)
    {
        PlayerRewardSC rewardSC = (PlayerRewardSC) reward;
        GameData.Instance.addCoins((int) rewardSC.EncryptedSCAmount, "PlayerLevelUp");
        
        claimedRewardName = "COINS " + rewardSC.EncryptedSCAmount;
    }

    /// <summary>
    /// Does the same as GiveSCReward, but grants gems from the HC amount.
    /// </summary>
    private void GiveHCReward(PlayerReward reward)
    {
        PlayerRewardHC rewardHC = (PlayerRewardHC) reward;
        GameData.Instance.addGems((int) rewardHC.EncryptedHCAmount, "PlayerLevelUp");
        
        claimedRewardName = "GEMS " + rewardHC.EncryptedHCAmount;
    }

    /// <summary>
    /// Called by the chest panel's continue: it unsubscribes, marks the reward processed and reruns
    /// ContinueButtonClicked. That rerun skips granting and goes straight to replay or close, which
    /// requires ContinueButton to still be active.
    /// </summary>
    public void ContinueAfterChestOpeningClicked()
    {
        ChestOpeningPanelHandlerRef.ContinueButtonAction -= ContinueAfterChestOpeningClicked;
        rewardProcessed = true;
        ContinueButtonClicked();
    }
    
    /// <summary>
    /// Sends a "player.levelUp" event with the reward label, the already-incremented claimed level,
    /// the player level and the mission after the highest completed one.
    /// </summary>
    private void SendLevelUpAnalytics()
    {
		var builder = new SWRVE.EventBuilder();
        builder.AddParam("reward", claimedRewardName);
        builder.AddParam("level", GameData.Instance.getPlayerProgressionClaimedLevelNumber());
        builder.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        builder.AddParam("topMission", (GameData.Instance.getHighestCompletedLevel() + 1));

		SWRVE.SendEvent("player.levelUp", builder);
    }

    /// <summary>
    /// Builds the override table once. Entries must be non-null, flagged OverridesInfiniteLevel and
    /// target a level above 25; when two entries target the same level, the first in the list wins.
    /// </summary>
    private void preparePioneerLevelsInfiniteOverride()
    {
        PioneerLevels overridesInfiniteLevels = GameData.Instance.getPioneerLevelsInfiniteOverride();

        if (overridesInfiniteLevels != null && !_infiniteOverridenLevelsProcessed)
        {
            List<Rank> levels = overridesInfiniteLevels.Levels;

            if (levels.Count > 0)
            {
                for (int i = 0; i < levels.Count; i++)
                {
                    if (levels[i] != null && levels[i].OverridesInfiniteLevel && levels[i].LevelToOverride > 25 && !_infiniteOverridenLevels.ContainsKey(levels[i].LevelToOverride))
                    {
                        _infiniteOverridenLevels.Add(levels[i].LevelToOverride, levels[i]);
                    }
                }
            }

            _infiniteOverridenLevelsProcessed = true;
        }
    }
}
