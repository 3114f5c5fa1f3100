/*
 * Draws a health bar by resizing a fill image and a decreased-health image as fractions of the
 * widths they had at Awake, and shows health as text multiplied by displayedHealthValueMultiplier.
 * SetMaxHealth must run before SetActualHealth or ChangeHealth, since both divide by maxHealth.
 * SetActualHealth jumps everything to the new value. ChangeHealth subtracts a delta and raises
 * onHealthChange, which starts a tween for each assigned part: the fill shrinks at once, the
 * decreased image follows after decreaseTweenDelay, and the number counts toward the new health.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [SerializeField] private Image fillImage;
    [SerializeField] private Image decreasedHealthImage;
    [SerializeField] private TextMeshProUGUI healthText;
    [SerializeField] private Image ammoIconImage;

    [Header("Tweens configuration")]
    [SerializeField] private Ease textTweenEase = Ease.OutExpo;
    [SerializeField] private float textTweenDuration = 0.2f;
    [Space]
    [SerializeField] private Ease fillTweenEase = Ease.OutExpo;
    [SerializeField] private float fillTweenDuration = 0.2f;
    [Space]
    [SerializeField] private Ease decreaseTweenEase = Ease.OutExpo;
    [SerializeField] private float decreaseTweenDuration = 0.2f;
    [SerializeField] private float decreaseTweenDelay = 0.5f;

    public float displayedHealthValueMultiplier = 10f;

    private float maxHealth;
    private float actualHealth;

    /// <summary>
    /// Fractions of full width; the setters below resize the images from these.
    /// </summary>
    private float fillAmountValue, decreasedAmountValue;
    /// <summary>
    /// Full-health widths, read in InitializeStartWidths.
    /// </summary>
    private float fillImageWidth, decreasedHealthImageWidth;

    private Tween lastFillTween, lastDecreaseTween, lastTextTween;

    private event Action<float, float> onHealthChange;

    private float fillAmount
    {
        get
        {
            return fillAmountValue;
        }
        set
        {
            // Stores the fraction and sets width to fraction × full width, keeping the height. For
            // example, 0.4 on a 200-wide fill gives 80.
            fillAmountValue = value;
            RectTransform fillRect = fillImage.rectTransform;
            fillRect.sizeDelta = new Vector2(fillAmountValue * fillImageWidth, fillRect.sizeDelta.y);
        }
    }
    private float decreasedAmount
    {
        get
        {
            return decreasedAmountValue;
        }
        set
        {
            decreasedAmountValue = value;
            RectTransform decreaseRect = decreasedHealthImage.rectTransform;
            decreaseRect.sizeDelta = new Vector2(decreasedAmountValue * decreasedHealthImageWidth, decreaseRect.sizeDelta.y);
        }
    }

    private void Awake()
    {
        InitializeStartWidths();

        // Only assigned parts get a handler, so ChangeHealth animates just the parts that are
        // present.
        if (fillImage != null)
        {
            onHealthChange += updateFillSequence;
        }
        if (decreasedHealthImage != null)
        {
            onHealthChange += updateDecreaseSequence;
        }
        if (healthText != null)
        {
            onHealthChange += updateTextSequence;
        }
    }

    /// <summary>
    /// Must run while the images are at full size, since every later width is a fraction of these
    /// values. Awake calls it once.
    /// </summary>
    public void InitializeStartWidths()
    {
        if (decreasedHealthImage)
        {
            decreasedHealthImageWidth = decreasedHealthImage.rectTransform.sizeDelta.x;
        }
        if (fillImage)
        {
            fillImageWidth = fillImage.rectTransform.sizeDelta.x;
        }
    }

    public void SetAmmoIcon(Sprite sprite)
    {
        ammoIconImage.sprite = sprite;
    }

    public void OffsetAmmoIcon(Vector2 offset)
    {
        ammoIconImage.rectTransform.anchoredPosition += offset;
    }

    public void ScaleAmmoIcon(float scale)
    {
        ammoIconImage.rectTransform.sizeDelta *= scale;
    }

    public void SetMaxHealth(float value)
    {
        maxHealth = value;
    }

    public void SetActualHealth(float value)
    {
        actualHealth = value;
        // Kills all running fill, decrease and text tweens, which all target this transform, so
        // they can't overwrite the new value.
        transform.DOKill();
        updateFill();

        UpdateHealthText(actualHealth);
    }

    public void ChangeHealth(float delta)
    {
        // A positive delta lowers health and a negative one raises it, clamped to 0 through
        // maxHealth. For example, with max 10 and health 3, a delta of 5 gives 0 and a fill of 0.
        actualHealth = Mathf.Clamp(actualHealth - delta, 0, maxHealth);
        var fillValue = actualHealth / maxHealth;

        onHealthChange?.Invoke(delta, fillValue);
    }

    public void SetFillColor(Color fillColor)
    {
        fillImage.color = fillColor;
    }

    public void SetTextColor(Color textColor)
    {
        healthText.color = textColor;
    }

    public Transform GetTextTransform()
    {
        return healthText.transform;
    }

    public Color GetFillColor()
    {
        return fillImage.color;
    }

    private void updateFillSequence(float delta, float fillValue)
    {
        // The previous tween is killed only when the new one starts. SetAutoKill(false) keeps
        // finished tweens alive, so the saved reference can still be killed.
        Tween previousTween = lastFillTween;

        lastFillTween = DOTween.To(() => fillAmount, x => fillAmount = x, fillValue, fillTweenDuration)
            .SetEase(fillTweenEase)
            .SetTarget(transform)
            .OnStart(() => killTweenIfIsNotNullAndIsPlaying(previousTween))
            .SetAutoKill(false);
    }

    private void updateDecreaseSequence(float delta, float fillValue)
    {
        Tween previousTween = lastDecreaseTween;

        // The delay makes the trailing image lag behind the fill, showing the lost chunk before it
        // shrinks. The previous decrease tween keeps running until this one starts.
        lastDecreaseTween = DOTween.To(() => decreasedAmount, x => decreasedAmount = x, fillValue, decreaseTweenDuration)
            .SetEase(decreaseTweenEase)
            .SetDelay(decreaseTweenDelay)
            .SetTarget(transform)
            .OnStart(() => killTweenIfIsNotNullAndIsPlaying(previousTween))
            .SetAutoKill(false);
    }

    private void updateTextSequence(float delta, float fillValue)
    {
        Tween previousTween = lastTextTween;

        // Reads the shown number back from the text, so the text must hold a parsable number, as
        // UpdateHealthText writes. Dividing by the multiplier gives the start in health units, and
        // each step writes ceil(x × multiplier). For example, text "30", multiplier 10 and health
        // 2 count 30 down to 20.
        lastTextTween = DOTween.To(() => Convert.ToSingle(healthText.text) / displayedHealthValueMultiplier, x => healthText.text = NumberToStringPool.Get[Mathf.CeilToInt(x * displayedHealthValueMultiplier)], actualHealth, textTweenDuration)
            .SetEase(textTweenEase)
            .SetTarget(transform)
            .OnStart(() => killTweenIfIsNotNullAndIsPlaying(previousTween))
            .SetAutoKill(false);
    }

    /// <summary>
    /// Kills the tween if one exists, whether it is playing or already finished.
    /// </summary>
    private static void killTweenIfIsNotNullAndIsPlaying(Tween tween)
    {
        if (tween != null)
        {
            tween.Kill();
        }
    }

    private void updateFill()
    {
        // Sets both images directly, so no trailing gap shows after SetActualHealth.
        fillAmount = actualHealth / maxHealth;
        decreasedAmount = actualHealth / maxHealth;
    }

    public void UpdateHealthText(float value)
    {
        if (healthText)
        {
            // Negative values show as 0, and rounding up shows small remainders as at least 1. For
            // example, 0.01 health with multiplier 10 shows 1.
            healthText.text = NumberToStringPool.Get[Mathf.Max(0, Mathf.CeilToInt(value * displayedHealthValueMultiplier))];
        }
    }
}
