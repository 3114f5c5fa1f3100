/*
 * Shows a skill granted through a special event's custom reward, then clears that stored reward.
 * OnEnable plays the reveal only when the tutorial is complete and the stored reward is a skill.
 * In every other case it clears the reward, saves, lets MenuStateManager check for tutorials and
 * popups, and turns itself off. The skillAnimation coroutine resolves the skill from the reward
 * name and fills the shared 3D preview and texts. ContinueButtonClicked closes the panel and then
 * runs the same clear-and-check step.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SpecialEventRewardPanel : MonoBehaviour
{
    public Text RewardTextRef;
    public GameObject ContinueButton;
    public MenuStateManager MenuStateManager;
    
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
    
    private GameObject skills;
    
    private Vector3 _standardRewardTextPosition;
    private Vector3 _characterRewardTextPosition;

    /// <summary>
    /// Creates the 3D skill preview once under RewardParent with scale 300 and offset -400 on local
    /// z. It also stores the standard text position and a position 60 units higher for character
    /// skills.
    /// </summary>
    public void Awake()
    {   
        skills = Instantiate(Skills3DPrefab, RewardParent.transform);
       
        skills3DPreview = skills.GetComponent<Skills3DPreview>();
        skills.SetLayerRecursively(LayerMask.NameToLayer("UI"));
        skills.transform.localScale = new Vector3(300f, 300f, 300f);
        skills.transform.localPosition = new Vector3(0f, 0f, -400f);
       
        _standardRewardTextPosition = RewardTextRef.rectTransform.localPosition;
        _characterRewardTextPosition = _standardRewardTextPosition + new Vector3(0f, 60f, 0f);
    }

    public void OnEnable()
    {
        // Before the tutorial is complete the stored reward is still cleared, so it is not shown
        // later.
        if (GameData.Instance.isTutorialCompleted())
        {
            if (GameData.Instance.GetSpecialEventCustomReward() == null || GameData.Instance.GetSpecialEventCustomReward().rewardType != RewardType.REWARD_SKILL)
            {
                checkOtherPopupsAndTutorials();
                gameObject.SetActive(false);
            }
            else
            {
                ShowSkill();
                GameData.Instance.setAndroidBackButtonAction(ContinueButtonClicked);
            }
        }
        else
        {
            gameObject.SetActive(false);
            checkOtherPopupsAndTutorials();
        }
    }
    
    /// <summary>
    /// Clearing and saving before the menu check keeps this reward from being shown again, and the
    /// check lets the next tutorial or popup open.
    /// </summary>
    private void checkOtherPopupsAndTutorials()
    {
        GameData.Instance.SetSpecialEventCustomReward(null);
        GameData.Instance.savePlayerData(true);
        MenuStateManager.checkForTutorialsAndPopups();
    }

    private void ShowSkill()
    {
        StartCoroutine(skillAnimation());
    }

    /// <summary>
    /// Resets the visuals and starts the particles, then after two waits pops the reward text and
    /// reveals the skill, enabling the continue button last.
    /// </summary>
    private IEnumerator skillAnimation()
    {
        setEmission(SplendorParticles, false);
        setEmission(TransformationParticles, true);
        setEmission(MagicParticles, false);

        ContinueButton.SetActive(false);

        RewardTextRef.gameObject.SetActive(false);
        RewardHeaderTextRef.gameObject.SetActive(false);
        RewardDescriptionTextRef.gameObject.SetActive(false);
        skills.gameObject.SetActive(false);
        SplendorParticles.Play();

        AudioManager.Instance.playSound(SoundIds.SOUND_TROPHY_SHOW_NOTIFICATION);

        yield return CoroutineUtils.General.WaitFor500Ms;
        ExplosionParticles.Play();
        
        setEmission(TransformationParticles, false);

        yield return CoroutineUtils.General.WaitFor100Ms;
        
        RewardTextRef.rectTransform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        RewardTextRef.gameObject.SetActive(true);
        RewardTextRef.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 1.0f).SetEase(Ease.OutElastic);
        
        CustomReward customReward = GameData.Instance.GetSpecialEventCustomReward();

        // The skill key is the reward name with every "SKILL_" removed, so "SKILL_ABC" looks up
        // "ABC".
        Skill skill = GameData.Instance.getSkills().SkillsDictionary[customReward.rewardName.Replace("SKILL_", string.Empty)];
        PioneerSkills pioneerSkills = GameData.Instance.getSkills();

        // Character skills raise the reward text; all others use the standard position.
        if (skill.Category == pioneerSkills.CharacterSkill)
        {
            RewardTextRef.rectTransform.localPosition = _characterRewardTextPosition;
        }
        else
        {
            RewardTextRef.rectTransform.localPosition = _standardRewardTextPosition;
        }
        
        setEmission(SplendorParticles, true);

        setEmission(MagicParticles, true);
        
        skills3DPreview.gameObject.SetActive(true);
        
        skills.gameObject.SetActive(true);
        skills3DPreview.SetSkill(skill);
        
        RewardHeaderTextRef.gameObject.SetActive(true);
        RewardDescriptionTextRef.gameObject.SetActive(true);
        RewardHeaderTextRef.text = skill.GetName();
        RewardDescriptionTextRef.text = skill.GetDescription();

        ContinueButton.SetActive(true);
    }

    /// <summary>
    /// EmissionModule is a struct handle, so changing the local copy still toggles the system's
    /// emission.
    /// </summary>
    private void setEmission(ParticleSystem particles, bool value)
    {
        ParticleSystem.EmissionModule skillParticlesEmission = particles.emission;
        skillParticlesEmission.enabled = value;
    }

    /// <summary>
    /// Clears and saves the reward, closes the panel, then runs the shared clear-and-check step so
    /// the menu can move on.
    /// </summary>
    public void ContinueButtonClicked()
    {
        GameData.Instance.SetSpecialEventCustomReward(null);
        GameData.Instance.savePlayerData(true);
        
        gameObject.SetActive(false);
        
        checkOtherPopupsAndTutorials();
    }
}
