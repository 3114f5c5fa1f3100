/*
 * Plays the reveal for a claimed battle-pass reward, grants the reward, and tells the battle-pass
 * manager the slot is claimed. Callers pass the reward to SetReward and then activate the panel.
 * OnEnable runs rewardAnimation, which shows the header and particles and then a 3D skill, a
 * chest, or a tiered currency model before enabling Continue. GiveRewardToPlayer adds coins, gems
 * or the skill, or hands a chest to the chest-opening panel and waits for its continue event.
 * Continue marks the slot claimed and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class ChallengeRewardClaimPanelHandler : MonoBehaviour
{

    public Text RewardTextRef;
    public RectTransform Header;
    public GameObject ContinueButton;
    public ParticleSystem ExplosionParticles;
    public ParticleSystem MagicParticles;
    public ParticleSystem TransformationParticles;
    
    [Header("Reward Elements References")]
    public GameObject RewardParent;
    public Text RewardHeaderTextRef;
    public Text RewardDescriptionTextRef;
    /// <summary>
    /// Instantiated once in Awake under RewardParent and reused for every skill reward.
    /// </summary>
    public GameObject Skills3DPrefab;
    [HideInInspector]
    public Skills3DPreview skills3DPreview;
    GameObject skills;

    public Text CurrencyAmountRef;
    public Image CurrencyIconRef;

    [Header("SC Reward Prefabs & Config")]
    public GameObject[] SoftCurrency3dObjects;
    /// <summary>
    /// Amount thresholds matched to SoftCurrency3dObjects by index.
    /// </summary>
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


    /// <summary>
    /// Set by SetReward and cleared in OnDisable; null means there is nothing to show.
    /// </summary>
    PlayerReward reward;
    string claimedRewardName;

    /// <summary>
    /// Slot index and track, passed unchanged to BattlePassManager.ClaimReward in Continue.
    /// </summary>
    int _slotIndex;
    bool _isVip;

    private Vector3 _standardRewardTextPosition;
    private Vector3 _characterRewardTextPosition;

    public event Action<int> ContinueButtonClickedAction;

    public void Awake()
    {
        // Builds the skill preview on the UI layer at scale 300 and z -400. It also stores the
        // text's authored position and a copy raised by 60 units for character skills.
        skills = Instantiate(Skills3DPrefab, RewardParent.transform);
        skills3DPreview = skills.GetComponent<Skills3DPreview>();
        skills.SetLayerRecursively(LayerMask.NameToLayer("UI"));
        skills.transform.localScale = new Vector3(300, 300, 300);
        skills.transform.localPosition = new Vector3(0, 0, -400);
        _standardRewardTextPosition = RewardTextRef.rectTransform.localPosition;
        _characterRewardTextPosition = _standardRewardTextPosition + new Vector3(0, 60.0f, 0);
    }

    public void SetReward(int slotIndex, bool isVip, PlayerReward rewardToGive)
    {
        reward = rewardToGive;
        _slotIndex = slotIndex;
        _isVip = isVip;
    }

    public void OnEnable()
    {
        // SetReward must come before activation; without a reward, the panel deactivates itself at
        // once.
        if (reward != null)
        {
            ShowReward();
            GameData.Instance.setAndroidBackButtonAction(OnAndroidBack);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void ShowReward()
    {
        StartCoroutine(rewardAnimation());
    }

    private IEnumerator rewardAnimation()
    {
        // Everything starts hidden, so leftovers from a previous reward do not show during the
        // intro.
        Chests3DHandlerRef.gameObject.SetActive(false);
        Chest3DImage.gameObject.SetActive(false);
        setEmission(TransformationParticles, true);
        setEmission(MagicParticles, false);
        ContinueButton.SetActive(false);
        Header.gameObject.SetActive(false);
        RewardTextRef.gameObject.SetActive(false);
        RewardHeaderTextRef.gameObject.SetActive(false);
        RewardDescriptionTextRef.gameObject.SetActive(false);
        CurrencyAmountRef.gameObject.SetActive(false);
        skills.gameObject.SetActive(false);

        foreach (var obj in SoftCurrency3dObjects)
        {
            obj.SetActive(false);
        }

        foreach (var obj in HardCurrency3dObjects)
        {
            obj.SetActive(false);
        }

        AudioManager.Instance.playSound(SoundIds.SOUND_TROPHY_SHOW_NOTIFICATION);

        Header.gameObject.SetActive(true);

        // The header shows alone for 500 ms. Then the particles switch from transformation to
        // explosion, and after another 100 ms the reward appears.
        yield return CoroutineUtils.General.WaitFor500Ms;

        ExplosionParticles.Play();
        setEmission(TransformationParticles, false);

        yield return CoroutineUtils.General.WaitFor100Ms;
        reward?.Awake();

        RewardTextRef.rectTransform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        RewardTextRef.gameObject.SetActive(true);
        RewardTextRef.rectTransform.DOScale(new Vector3(1, 1, 1), 1).SetEase(Ease.OutElastic);

        if (reward.GetType() == typeof(PlayerRewardSkill))
        {
            PlayerRewardSkill skill = (PlayerRewardSkill)reward;
            var characterPioneerSkills = GameData.Instance.getSkills();

            // Character-category skills raise the reward text by 60 units; every other reward uses
            // the authored position.
            if (skill.Skill.Category == characterPioneerSkills.CharacterSkill)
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

        Header.DOPunchPosition(new Vector3(0, 15, 0), 0.5f);

        setEmission(MagicParticles, true);
        if (reward.GetType() == typeof(PlayerRewardSkill))
        {
            skills3DPreview.gameObject.SetActive(true);
            PlayerRewardSkill skill = (PlayerRewardSkill)reward;
            // When the skill has an alternate reward to show, a soft or hard currency alternate is
            // displayed as currency instead of the skill. An alternate of any other type shows
            // nothing more.
            if (!skill.shouldShowAlternateReward())
            {
                skills.gameObject.SetActive(true);
                skills3DPreview.SetSkill(skill.Skill);

                RewardHeaderTextRef.gameObject.SetActive(true);
                RewardDescriptionTextRef.gameObject.SetActive(true);
                RewardHeaderTextRef.text = skill.Skill.GetName();
                RewardDescriptionTextRef.text = skill.Skill.GetDescription();
            }
            else
            {
                if (skill.AlternateReward.GetType() == typeof(PlayerRewardSC))
                {
                    ShowSCReward(skill.AlternateReward);
                }
                else if (skill.AlternateReward.GetType() == typeof(PlayerRewardHC))
                {
                    ShowHCReward(skill.AlternateReward);
                }
            }
        }
        else if (reward.GetType() == typeof(PlayerRewardChest))
        {
            PlayerRewardChest playerChest = (PlayerRewardChest) reward;
            Chests3DHandlerRef.gameObject.SetActive(true);
            // The chest is chosen by its asset name, while the header uses its localized
            // ChestName.
            Chests3DHandlerRef.Show(playerChest.Chest.name);
            RewardHeaderTextRef.gameObject.SetActive(true);
            RewardHeaderTextRef.text = Localizer.text(playerChest.Chest.ChestName);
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


        ContinueButton.SetActive(true);
    }

    void ShowSCReward(PlayerReward reward)
    {
        if (skills3DPreview.gameObject.activeInHierarchy)
        {
            skills3DPreview.gameObject.SetActive(false);
        }

        PlayerRewardSC playerRewardSC = (PlayerRewardSC)reward;
        int scLevelId = 0;
        for (int i = 0; i < SoftCurrencyLevels.Length; i++)
        {
            // Picks the last index whose threshold the amount reaches, and 0 when it reaches none.
            // For example, thresholds {0, 100, 500} with 250 select index 1.
            if (playerRewardSC.EncryptedSCAmount >= SoftCurrencyLevels[i])
            {
                scLevelId = i;
            }
        }

        CurrencyAmountRef.text = playerRewardSC.EncryptedSCAmount.ToString();
        CurrencyIconRef.sprite = SCIcon;
        CurrencyAmountRef.gameObject.SetActive(true);
        SoftCurrency3dObjects[scLevelId].SetActive(true);
    }
    
    void ShowHCReward(PlayerReward reward)
    {
        if (skills3DPreview.gameObject.activeInHierarchy)
        {
            skills3DPreview.gameObject.SetActive(false);
        }

        PlayerRewardHC playerRewardHC = (PlayerRewardHC)reward;
        int hcLevelId = 0;
        for (int i = 0; i < HardCurrencyLevels.Length; i++)
        {
            // Same tier selection as the soft currency path, using HardCurrencyLevels.
            if (playerRewardHC.EncryptedHCAmount >= HardCurrencyLevels[i])
            {
                hcLevelId = i;
            }
        }

        CurrencyAmountRef.text = playerRewardHC.EncryptedHCAmount.ToString();
        CurrencyIconRef.sprite = HCIcon;
        CurrencyAmountRef.gameObject.SetActive(true);
        HardCurrency3dObjects[hcLevelId].SetActive(true);
    }

    private void setEmission(ParticleSystem particles, bool value)
    {
        // EmissionModule is a struct that refers back to its particle system, so setting enabled
        // on this local copy still takes effect.
        ParticleSystem.EmissionModule emission = particles.emission;
        emission.enabled = value;
    }

    private void OnAndroidBack()
    {
        // Back acts only once Continue is visible, which is after the reveal has finished.
        if (reward != null && ContinueButton.activeSelf)
        {
            GiveRewardToPlayer();
        }
    }

    public void ContinueAfterChestOpeningClicked()
    {
        // Unsubscribes first, so a later chest opened through this panel does not trigger Continue
        // twice.
        ChestOpeningPanelHandlerRef.ContinueButtonAction -= ContinueAfterChestOpeningClicked;
        Continue();
    }

    public void GiveRewardToPlayer()
    {
        // A chest is not granted here. The chest-opening panel receives it, and Continue runs only
        // when that panel fires its continue event.
        if (reward.GetType() == typeof(PlayerRewardChest))
        {
            PlayerRewardChest playerChest = (PlayerRewardChest) reward;

            ChestOpeningPanelHandlerRef.ChestsConfigs = new List<TokenCurrencyChest>() {playerChest.Chest};
            ChestOpeningPanelHandlerRef.gameObject.SetActive(true);
            ChestOpeningPanelHandlerRef.ContinueButtonAction += ContinueAfterChestOpeningClicked;
            claimedRewardName = "CHEST " + playerChest.Chest.ChestName;
            return;
        }
        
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
            PlayerRewardSkill skill = (PlayerRewardSkill)reward;
            // Without an alternate, the skill is added to the bought list; otherwise only the
            // alternate currency is granted.
            if (!skill.shouldShowAlternateReward())
            {
                GameData.Instance.AddBoughtSkillId(skill.Skill.Id);
                claimedRewardName = "SKILL " + skill.Skill.Id;
            }
            else
            {
                if (skill.AlternateReward.GetType() == typeof(PlayerRewardSC))
                {
                    GiveSCReward(skill.AlternateReward);
                }
                else if (skill.AlternateReward.GetType() == typeof(PlayerRewardHC))
                {
                    GiveHCReward(skill.AlternateReward);
                }
            }
        }

        Continue();
    }

    void GiveSCReward(PlayerReward reward)
    {
        PlayerRewardSC playerRewardSC = (PlayerRewardSC)reward;

        GameData.Instance.addCoins((int)playerRewardSC.EncryptedSCAmount, "PlayerLevelUp", true, null, true);
        claimedRewardName = "COINS " + playerRewardSC.EncryptedSCAmount;
    }

    void GiveHCReward(PlayerReward reward)
    {
        PlayerRewardHC playerRewardHC = (PlayerRewardHC)reward;

        GameData.Instance.addGems((int)playerRewardHC.EncryptedHCAmount, "PlayerLevelUp", true, null, true);
        claimedRewardName = "GEMS " + playerRewardHC.EncryptedHCAmount;
    }

    public void Continue()
    {
        // Runs only after the reward has been granted, or after the chest panel has finished, and
        // marks the slot on the stored track.
        BattlePassManager.Instance.ClaimReward(_slotIndex, _isVip);
        TopNaviBar.inst.Refresh();
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Clearing the reward makes the next OnEnable close the panel unless SetReward is called
        // again.
        reward = null;
    }
}
