/*
 * Animates the XP earned in a session onto a level bar. SetLevelInformationBeforeAddXP records the
 * level and leftover XP from before the gain. OnEnable computes the session total, and
 * EnableOnDemand (run at once if starting on enable, else through ManualEnable) starts the
 * gain-text tween and, after EnabledDelay, raises the visual target. Update eases a visual counter
 * toward that target, and setLevelProgress turns the counter into level, fill and indicator
 * position, with a level-up effect when the level changes. A looping sound runs while counting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class XpLevelProgressHandler : MonoBehaviour
{
    public Canvas parentCanvas;
    public Image levelFillImage;
    public Image progressIndicator;
    public Text playerXpText;
    public Text currentLevelText;
    public Text nextLevelText;
    [Tooltip("Can Be null")]
    public Text XpTextToUpdate;

    public float ProgressAnimationTime = 1.5f;
    public float EnabledDelay = 1.8f;
    private float _xpMultiplierForEnemies = 1f;
    private float _xpMultiplierForObjectives = 1f;
    private AudioSource _expLoopSound;

    private int _visualLevel;
    private float _visualXpCounter;
    private float _visualXpTarget;

    /// <summary>
    /// Level and XP left over within it before the session's XP is added; all level math counts
    /// from these.
    /// </summary>
    private int prevLevel;
    private int prevXpRest;

    /// <summary>
    /// True lets OnEnable start the animation; false leaves it to ManualEnable.
    /// </summary>
    private bool _startOnEnable = true;
    private bool Started = false;

    private int _currentExperienceOnStart;
    private bool _animated;

    private Coroutine _scaleInA;
    private Coroutine _scaleInB;

    private int _totalXp;

    private void Awake()
    {
        // Live-event sessions keep both multipliers at 1; otherwise they come from the Gameplay
        // resource attributes, defaulting to 1.
        if (!GameData.Instance.isLiveEventSession())
        {
            _xpMultiplierForEnemies = SWRVE.GetResourceAttribute<float>(
                "Gameplay",
                "XpMultiplierForEnemies",
                1f);
            _xpMultiplierForObjectives = SWRVE.GetResourceAttribute<float>(
                "Gameplay",
                "XpMultiplierForObjectives",
                1f);
        }
    }

    public void SetStartOnEnable(bool startOnEnable)
    {
        _startOnEnable = startOnEnable;
    }

    public void EnableOnDemand()
    {
        // The gain text counts from 0 to _totalXp over ProgressAnimationTime after EnabledDelay;
        // the bar starts after the same delay in increaseVisualXp.
        DOTween.To(updateTotalXp, 0, _totalXp, ProgressAnimationTime).SetDelay(EnabledDelay).SetEase(Ease.InOutSine);
        StartCoroutine(increaseVisualXp(EnabledDelay, _totalXp));
        if (_totalXp > 0)
        {
            StartCoroutine(startCountingSound(EnabledDelay));
        }
    }

    public void ManualEnable()
    {
        if (!_startOnEnable)
        {
            EnableOnDemand();
        }
    }

    public void OnEnable()
    {
        _expLoopSound = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).getSource(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).sounds[0]);
        _expLoopSound.loop = true;

        _visualXpCounter = 0;
        _visualXpTarget = 0;

        // Starting from prevLevel means the setLevelProgress(0) call below raises no level-up
        // effect.
        _visualLevel = prevLevel;


        _totalXp = GetTotalXp();
        if (GameData.Instance.isLiveEventSession())
        {
            // In live-event sessions, XP already claimed this session is subtracted, so only the
            // rest is animated.
            _totalXp -= LiveEventModeController.Instance.GetSessionXpClaimed();
        }
        if (_startOnEnable)
        {
            EnableOnDemand();
        }
        _animated = false;
        // Draws the bar at its pre-gain state before any counting starts.
        setLevelProgress(0);
    }

    private void OnDisable()
    {
        if (_expLoopSound != null)
        {
            _expLoopSound.Stop();
            _expLoopSound.loop = false;
        }
    }

    private void updateTotalXp(float value)
    {
        if (XpTextToUpdate != null)
        {
            // Positive values get a leading plus: 42.7 shows "+42", and 0 shows "0".
            XpTextToUpdate.text = value > 0 ? "+" + (int)value : ((int)value).ToString();
        }
    }

    public int GetTotalXp()
    {
        // Example: 100 objective XP with multiplier 1.5 and 50 enemy XP with multiplier 1, at a
        // 0.2 boost, gives (150 + 50) × 1.2 = 240; the int cast truncates.
        float objectivesXp = (GameData.Instance.getSessionMandatoryObjectivesXp() + GameData.Instance.getSessionOptionalObjectivesXp()) * _xpMultiplierForObjectives;
        float enemiesXp = GameData.Instance.getSessionEnemyXp() * _xpMultiplierForEnemies;
        return (int)((objectivesXp + enemiesXp) * (1f + GameData.Instance.playerXPBoost));
    }

    private void Update()
    {
        if (Started)
        {
            // Within 1 XP of the target the counter snaps and stops; otherwise it closes 4.5 ×
            // unscaled delta of the gap each frame (7.5% at 60 fps), so it keeps running while
            // time is paused and slows near the end.
            if (_visualXpTarget - _visualXpCounter < 1f)
            {
                _visualXpCounter = _visualXpTarget;
                Started = false;
            }
            else
            {
                _visualXpCounter = Mathf.Lerp(_visualXpCounter, _visualXpTarget, Time.unscaledDeltaTime * 4.5f);
            }

            setLevelProgress(Mathf.FloorToInt(_visualXpCounter));
        }
    }

    private void setLevelProgress(int xp)
    {
        int level = GameData.Instance.getPlayerLevelAfterAdd(xp, prevLevel, prevXpRest);

        // A _visualLevel of 0 suppresses the effect, and updating it makes each level change fire
        // the effect once.
        if (_visualLevel != level && _visualLevel != 0)
        {
            _visualLevel = level;
            setToScaleIn(0f, nextLevelText, Vector3.zero, _scaleInA);
            setToScaleIn(0f, currentLevelText, Vector3.zero, _scaleInB);

            AudioManager.Instance.playSound(SoundIds.SOUND_LEVEL_UP);
        }
        if (Started)
        {
            // While counting, the shown total is the current experience minus the part not yet
            // counted: experience 1000, target 240 and counter 100 show 860.
            playerXpText.text = (GameData.Instance.GetExperience() - _visualXpTarget + Mathf.CeilToInt(_visualXpCounter)).ToString();
            _animated = true;
        }
        else if (_animated)
        {
            playerXpText.text = GameData.Instance.GetExperience().ToString();
        }
        else
        {
            playerXpText.text = _currentExperienceOnStart.ToString();
        }

        currentLevelText.text = level.ToString();
        nextLevelText.text = (level + 1).ToString();
        levelFillImage.fillAmount = GameData.Instance.getPlayerLevelProgressAfterAdd(xp, prevLevel, prevXpRest);

        Rect fillAmountReference = levelFillImage.GetComponent<RectTransform>().rect;

        // Puts the indicator over the fill's end: half the scaled bar width left of the bar's
        // position, plus fill times that width. Vertically, it sits half the bar's height plus
        // three quarters of the indicator's height above, all scaled by the canvas factor.
        progressIndicator.transform.position = new Vector3(
            (fillAmountReference.width * parentCanvas.scaleFactor) * levelFillImage.fillAmount +
            levelFillImage.transform.position.x - (fillAmountReference.width * parentCanvas.scaleFactor) / 2, levelFillImage.transform.position.y +
            fillAmountReference.height / 2 * parentCanvas.scaleFactor +
            progressIndicator.GetComponent<RectTransform>().rect.height * 0.75f * parentCanvas.scaleFactor, 0);
    }

    private void setToScaleIn(float delay, Text item, Vector3 movementOffset, Coroutine coroutineHandle)
    {
        if (coroutineHandle != null)
        {
            StopCoroutine(coroutineHandle);
        }

        coroutineHandle = StartCoroutine(scaleInItem(delay, item, movementOffset));
    }

    /// <summary>
    /// Pops the text in from four times its size with a spring ease on unscaled time and fades its
    /// alpha back over 0.2 s; a nonzero offset also slides it back from that offset.
    /// </summary>
    private static IEnumerator scaleInItem(float delay, Text item, Vector3 movementOffset)
    {
        yield return new WaitForSecondsRealtime(delay);
        item.gameObject.SetActive(true);

        Vector3 itemScale = item.transform.localScale;
        item.transform.localScale = Vector3.one * 4f;
        item.transform.DOScale(itemScale, 0.5f).SetEase(DOTweenModuleUtils.SpringFunction).SetUpdate(UpdateType.Normal, true);


        float itemAlpha = item.color.a;
        item.color =
            new Color(item.color.r, item.color.g, item.color.b, 0);
        item.DOFade(itemAlpha, 0.2f);

        if (movementOffset.Equals(Vector3.zero))
        {
            yield break;
        }

        Vector3 itemOriginalPosition = item.transform.position;

        item.transform.position += movementOffset;
        item.transform.DOMove(itemOriginalPosition, 0.2f);
    }

    private IEnumerator increaseVisualXp(float delay, int amount)
    {
        yield return new WaitForSecondsRealtime(delay);
        // Adds to the target rather than replacing it; OnEnable resets it to 0.
        _visualXpTarget += amount;
        Started = true;
        if (amount > 0)
        {
            StartCoroutine(startCountingSound(0));
            // The end sound plays 1.5 s after counting begins and stops the loop.
            StartCoroutine(endCountingSound(1.5f, true));
        }
    }

    private IEnumerator startCountingSound(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        _expLoopSound.Stop();
        AudioManager.Instance.playSound(_expLoopSound);
    }

    private IEnumerator endCountingSound(float delay, bool stopLoopingSound)
    {
        yield return new WaitForSecondsRealtime(delay);
        if (stopLoopingSound)
        {
            _expLoopSound.Stop();
        }
        AudioManager.Instance.playSound(SoundIds.SOUND_EXP_LOOP_END);
    }

    /// <summary>
    /// Call this before enabling, so OnEnable and setLevelProgress start from the pre-gain level
    /// and XP.
    /// </summary>
    public void SetLevelInformationBeforeAddXP(int level, int xpRest)
    {
        prevLevel = level;
        _visualLevel = level;
        prevXpRest = xpRest;
        _currentExperienceOnStart = GameData.Instance.GetExperience();
        _animated = false;
    }
}
