/*
 * Shows the player's level, XP bar, name and character icon in the top bar and animates XP as it
 * arrives. The GameData event handlers only copy the latest level and XP into cached fields.
 * Update then moves the displayed level and xpRest toward those values: at once, or step by step
 * as each batch of flying XP lands through AddFlyingXp while delayed mode is on. Each frame,
 * calculateUpgradeFill then previews an upgrade's XP gain on a second fill and pulses the level
 * text when that gain would raise the level. The static inst points to the most recently awakened
 * instance.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TopBarHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the last instance that woke and is never cleared.
    /// </summary>
    public static TopBarHandler inst;

    public Text levelText;
    public Text xpText;
    public Image levelProgressFill;
    public Image levelUpgradeFill;
    public Image levelProgressFillFlasher;
    public Image levelUpgradeFillFlasher;
    public Text playerNameText;
    public Image selectedCharacterIcon;
    public Image loginToFacebookHint;

    private Tweener _levelUpgradeTextTween;
    private Tweener _levelTextScaleTween;
    private bool _isScaling = false;

    //the current visible xp values
    private int xpRest = -1;

    private int level = -1;

    // the not yet visible xp, waiting for becoming visible
    private int _upgradedXpValue = -1;

    /// <summary>
    /// The last progress written; comparing against it means fills are only reassigned when the
    /// value changes.
    /// </summary>
    private float LastFillAmount = -1f;
    /// <summary>
    /// Holds the preview level while previewing; when the preview ends, the mismatch with level
    /// makes calculateUpgradeFill rewrite the real level text once.
    /// </summary>
    private int _lastLevelValue = -1;

    private void Awake()
    {
        inst = this;
    }

    // Use this for initialization
    void Start()
    {
        // The cached GameData values and the displayed values start equal, so Update has nothing
        // to catch up on the first frame.
        CurrentGameDataXpLevel = xpRest = GameData.Instance.getPlayerXp();
        CurrentGameDataPlayerLevel = level = GameData.Instance.getPlayerLevel();
        updateVisualTopBar(level, GetPlayerLevelProgress());
        _upgradedXpValue = -1;
        playerNameText.text = GameData.Instance.getPlayerName();

        // An empty name, or one containing "PLAYER", only refreshes the hint's text and does not
        // activate the hint; any other name hides it.
        if (string.IsNullOrEmpty(GameData.Instance.getPlayerName()) || GameData.Instance.getPlayerName().Contains("PLAYER"))
        {
            UpdateFacebookHint(true);
        }
        else
        {
            loginToFacebookHint.gameObject.SetActive(false);
        }

        previousFacebookLoginState = false;

        setCharacterIcon(GameData.Instance.getSelectedCharacterId());
    }

    private float GetPlayerLevelProgress()
    {
        // Current XP divided by the XP needed for the next level; for example, 30 XP toward a 120
        // XP requirement gives a fill of 0.25.
        return (float)CurrentGameDataXpLevel / (float)GameData.Instance.GetExperienceToLevel(CurrentGameDataPlayerLevel + 1);
    }

    private void updateVisualTopBar(int currentLevel, float progress, int delayedXpTotal = -1)
    {
        levelText.text = currentLevel + "";
        levelProgressFill.fillAmount = progress;
        // The XP label is read from GameData.GetExperience rather than from the arguments.
        xpText.text = GameData.Instance.GetExperience().ToString();
    }

    public void UpdateFacebookHint(bool allowShow = true)
    {
        if (Localizer.Instance != null)
        {
            loginToFacebookHint.GetComponentInChildren<Text>().text = Localizer.text("POPUP_NAME_INSERT");
        }
    }

    public void ShowHint()
    {
        loginToFacebookHint.gameObject.SetActive(true);
        UpdateFacebookHint(true);
    }

    /// <summary>
    /// Completes any running flash and level-text tweens before switching, and clears _isScaling so
    /// the next preview restarts the pulse. When enabled, the flasher alpha is reset to 1 and faded
    /// to 0 over 0.5 s, repeating up to 10000 times; the fill objects themselves are only activated
    /// later by calculateUpgradeFill.
    /// </summary>
    public void SetUpgradeFillActive(bool Active)
    {
        _levelUpgradeTextTween?.Complete();
        _levelTextScaleTween?.Complete();
        _isScaling = false;
        ShowUpgradeFill = Active;

        if (!Active)
        {
            levelUpgradeFill.gameObject.SetActive(false);
            levelUpgradeFillFlasher.gameObject.SetActive(false);
        }
        else
        {
            Color currentFlasherColor = levelUpgradeFillFlasher.color;
            currentFlasherColor.a = 1;
            levelUpgradeFillFlasher.color = currentFlasherColor;

            _levelUpgradeTextTween = levelUpgradeFillFlasher.DOFade(0f, 0.5f)
                .SetEase(Ease.OutCubic)
                .SetLoops(10000)
                .OnComplete(() =>
                {
                    _levelUpgradeTextTween = null;
                });
        }
    }

    bool previousFacebookLoginState = false;

    //keep track of delayed XP Amount being animated into xp bar
    private int DelayedXpTotal = 0;

    private bool delayedAmount = false;

    private int CurrentGameDataPlayerLevel = 0;
    private int CurrentGameDataXpLevel = 0;

    private bool ShowUpgradeFill = false;

    private void Update()
    {
        // A pending batch is applied on top of the currently displayed level and xpRest, so the
        // bar advances step by step. Once the displayed values match GameData, delayed mode ends
        // and later changes snap directly.
        if (DelayedXpTotal != 0 && delayedAmount)
        {
            int temp_level = level;
            int temp_rest_xp = xpRest;

            // Both results use copies taken before either assignment, because otherwise xpRest
            // would change before level is computed.
            xpRest = GameData.Instance.getPlayerRestXPAfterAdd(DelayedXpTotal, temp_level, temp_rest_xp);

            level = GameData.Instance.getPlayerLevelAfterAdd(DelayedXpTotal, temp_level, temp_rest_xp);

            updateVisualTopBar(level, GameData.Instance.getPlayerLevelProgressAfterAdd(DelayedXpTotal, temp_level, temp_rest_xp), DelayedXpTotal);
            DelayedXpTotal = 0;

            if (level == CurrentGameDataPlayerLevel && xpRest == CurrentGameDataXpLevel)
            {
                delayedAmount = false;
            }
        }
        else if (delayedAmount == false)
        {
            //update level only if it doesn't match the GameData..
            if ((level != CurrentGameDataPlayerLevel) || (xpRest != CurrentGameDataXpLevel))
            {
                level = CurrentGameDataPlayerLevel;
                xpRest = CurrentGameDataXpLevel;
                updateVisualTopBar(level, GetPlayerLevelProgress());
            }
        }

        calculateUpgradeFill();

        // Keeps the flash overlay the same length as the visible bar every frame.
        levelProgressFillFlasher.fillAmount = levelProgressFill.fillAmount;
    }

    private void calculateUpgradeFill()
    {
        if (ShowUpgradeFill)
        {
            //if upgrade
            if (_upgradedXpValue > 0 && !levelUpgradeFill.gameObject.activeInHierarchy)
            {
                levelUpgradeFill.gameObject.SetActive(_upgradedXpValue > 0);
            }

            if (_upgradedXpValue > 0 && !levelUpgradeFillFlasher.gameObject.activeInHierarchy)
            {
                levelUpgradeFillFlasher.gameObject.SetActive(_upgradedXpValue > 0);
            }

            // Level-up preview: when adding _upgradedXpValue to the displayed level and xpRest
            // passes a level, the main fill is emptied, the level text shows the future level and
            // the upgrade fill shows progress inside that new level.
            if (GameData.Instance.getPlayerLevelAfterAdd(_upgradedXpValue, level, xpRest) > level)
            {
                _lastLevelValue = GameData.Instance.getPlayerLevelAfterAdd(_upgradedXpValue, level, xpRest);

                if (_isScaling == false)
                {
                    // The text starts at 1.5 scale and tweens to 1 over one second, looping up to
                    // 10000 times; _isScaling stops a new tween from starting every frame.
                    levelText.transform.localScale = Vector3.one * 1.5f;
                    _levelTextScaleTween = levelText.transform.DOScale(Vector3.one, 1f).SetEase(Ease.Linear).SetLoops(10000).OnComplete(() =>
                    {
                        _levelTextScaleTween = null;
                    });
                    _isScaling = true;
                }

                updateVisualTopBar(GameData.Instance.getPlayerLevelAfterAdd(_upgradedXpValue, level, xpRest), GetPlayerLevelProgress());

                levelProgressFill.fillAmount = 0f;

                float CurrentLevelProgress = GameData.Instance.getPlayerLevelProgressAfterAdd(_upgradedXpValue, level, xpRest);

                //do update only if value has changed
                if (CurrentLevelProgress != LastFillAmount)
                {
                    levelUpgradeFill.fillAmount = CurrentLevelProgress;
                    levelUpgradeFillFlasher.fillAmount = CurrentLevelProgress;
                    LastFillAmount = CurrentLevelProgress;
                }
            }
            else
            {
                // No level up: real progress stays on the main fill, and the upgrade fill shows
                // the combined progress behind it.
                if (_upgradedXpValue > 0)
                {
                    levelProgressFill.fillAmount = GetPlayerLevelProgress();

                    levelText.text = level + "";

                    float CurrentLevelProgress = GameData.Instance.getPlayerLevelProgressAfterAdd(_upgradedXpValue, level, xpRest);

                    //do update only if value has changed
                    if (CurrentLevelProgress != LastFillAmount)
                    {
                        levelUpgradeFill.fillAmount = CurrentLevelProgress;
                        levelUpgradeFillFlasher.fillAmount = CurrentLevelProgress;
                        LastFillAmount = CurrentLevelProgress;
                    }
                }
            }
        }
        else
        {
            // Outside a preview, this restores the real level text once and, when not in delayed
            // mode, keeps the main fill matched to GameData progress.
            if (_lastLevelValue != level)
            {
                levelText.text = level + "";
                _lastLevelValue = level;
            }

            if (!delayedAmount && LastFillAmount != GetPlayerLevelProgress())
            {
                LastFillAmount = GetPlayerLevelProgress();
                levelProgressFill.fillAmount = LastFillAmount;
            }

            // make sure the flasher is disabled
            levelUpgradeFillFlasher.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Redraws from the cached GameData level and progress, undoing the preview's level text and
    /// emptied fill.
    /// </summary>
    public void RevertToPreviousAfterUpgradeClose()
    {
        updateVisualTopBar(CurrentGameDataPlayerLevel, GetPlayerLevelProgress());
    }

    private void OnEnable()
    {
        GameData.Instance.PlayerNameChanged += updatePlayerName;
        GameData.Instance.PlayerLevelChanged += PlayerLevelHasChanged;
        GameData.Instance.PlayerXpChanged += PlayerXpHasChanged;

        GameData.Instance.SelectedCharacterChanged += SelectedCharacterHasChanged;
    }

    private void OnDisable()
    {
        if (GameData.Instance)
        {
            GameData.Instance.PlayerNameChanged -= updatePlayerName;
            GameData.Instance.PlayerLevelChanged -= PlayerLevelHasChanged;
            GameData.Instance.PlayerXpChanged -= PlayerXpHasChanged;

            GameData.Instance.SelectedCharacterChanged -= SelectedCharacterHasChanged;
        }
    }

    private void SelectedCharacterHasChanged(CharacterIds characterId)
    {
        setCharacterIcon(characterId);

        selectedCharacterIcon.DOKill();
        selectedCharacterIcon.transform.localScale = Vector3.one;
        // The scale is reset to 1 before a 0.25 s punch, so the icon bounces from its normal size
        // on each change.
        selectedCharacterIcon.transform.DOPunchScale(Vector3.one * 1.25f, 0.25f, 2, 1f);
    }

    private void setCharacterIcon(CharacterIds characterId)
    {
        // Throws KeyNotFoundException if the skills dictionary has no entry for the ID's name.
        Skill currentSkill = GameData.Instance.getSkills().SkillsDictionary[characterId.ToString()];

        selectedCharacterIcon.sprite = currentSkill.Icon;
    }

    private void PlayerLevelHasChanged()
    {
        CurrentGameDataPlayerLevel = GameData.Instance.getPlayerLevel();
    }

    private void PlayerXpHasChanged()
    {
        CurrentGameDataXpLevel = GameData.Instance.getPlayerXp();
    }

    private void updatePlayerName(string name)
    {
        playerNameText.text = name;
    }

    public void setUpgradedXpValue(int xp)
    {
        _upgradedXpValue = xp;
    }

    /// <summary>
    /// Switches to delayed mode, which stops Update from snapping to GameData until the flying XP
    /// has landed.
    /// </summary>
    public void AddDelayedXpAmount(int Amount, int startLevel, int startRestXp)
    {
        delayedAmount = true;
    }

    /// <summary>
    /// Adds a landed batch to the pending total that Update applies next frame, then flashes the
    /// bar. Update resets the total after applying it, so the flash amount is usually just this
    /// batch.
    /// </summary>
    public void AddFlyingXp(int Amount)
    {
        delayedAmount = true;

        DelayedXpTotal += Amount;

        ShowFlyingXpLandedFx(DelayedXpTotal);
    }

    public void ShowFlyingXpLandedFx(int AmountLeftToShow)
    {
        // A zero amount gets a longer flash of 0.5 s instead of 0.2 s.
        float TweenDurationSeconds = 0.2f;
        if (AmountLeftToShow == 0)
        {
            TweenDurationSeconds = 0.5f;
        }

        // Flash the visible progress bar
        _flyingXpReachDestinationTween?.Complete();
        // Tweens the flasher alpha from 1 to 0; the previous tween is completed first, so
        // overlapping arrivals restart the flash.
        _flyingXpReachDestinationTween = DOTween.To(UpdateColorAnimation, 1, 0, TweenDurationSeconds)
            .SetEase(Ease.OutExpo)
            .OnComplete(() =>
        {
            _flyingXpReachDestinationTween = null;
        });
    }

    private Tweener _flyingXpReachDestinationTween;

    private void UpdateColorAnimation(float value)
    {
        Color currentColor = levelProgressFillFlasher.color;
        currentColor.a = value;
        levelProgressFillFlasher.color = currentColor;
    }
}
