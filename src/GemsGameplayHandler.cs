/*
 * Shows the gem counter in one of two modes chosen by IsCounteFromZero. In the first mode it
 * counts gems collected from zero, sliding the counter in and hiding it later. In the second it
 * mirrors the profile gem total from GameData and animates each change in place. In both modes
 * changes add to a running target that a single tween counts toward, and a negative change emits a
 * burst of particles.
 */
using DG.Tweening;
using UnityEngine;

public class GemsGameplayHandler : CurrencyGameplayHandler
{
    public ParticleSystem CurrencySpentParticles;

    private int profileCurrencyAmount => GameData.Instance.getGems();

    private int currentDisplayedCurrencyAmount;

    private int targetCurrencyAmount;

    private Tween currencyTween;

    /// <summary>
    /// OnDisable unsubscribes by this same flag, so the flag needs the value it had in OnEnable.
    /// </summary>
    public bool IsCounteFromZero;

    protected virtual void OnEnable()
    {
        if (IsCounteFromZero)
        {
            GameData.Instance.GemCollectibleRecorded += currencyCollected;
        }
        else
        {
            GameData.Instance.GemsAmountChanged += gemsAmountChanged;
        }
    }

    protected virtual void OnDisable()
    {
        if (GameData.Instance)
        {
            if (IsCounteFromZero)
            {
                GameData.Instance.GemCollectibleRecorded -= currencyCollected;
            }
            else
            {
                GameData.Instance.GemsAmountChanged -= gemsAmountChanged;
            }
        }
    }

    private void Start()
    {
        Init();
        // In from-zero mode the shown amount stays at its default of 0; otherwise it starts at the
        // profile gems. The target is then synced so the first change adds to the shown amount.
        if (!IsCounteFromZero)
        {
            currentDisplayedCurrencyAmount = profileCurrencyAmount;
        }
        targetCurrencyAmount = currentDisplayedCurrencyAmount;
        countText.text = currentDisplayedCurrencyAmount.ToString();
    }

    private void currencyCollected(int amount)
    {
        ShowCurrencyCounter();
        currencyAmountChanged(amount, 0.5f);
        StartCoroutine(delayedHideCurrencyCounter());
    }

    /// <summary>
    /// Profile changes animate at once and don't slide the counter in or out.
    /// </summary>
    private void gemsAmountChanged(int amount)
    {
        currencyAmountChanged(amount);
    }

    private void currencyAmountChanged(int amount, float delay = 0f)
    {
        // Any negative amount, meaning a spend, emits five particles.
        if (amount < 0)
        {
            CurrencySpentParticles.Emit(5);
        }

        float currentValue = currentDisplayedCurrencyAmount;
        targetCurrencyAmount += amount;
        float endValue = targetCurrencyAmount;
        const float duration = 0.5f;

        // The new tween starts from the shown value, so the count stays continuous. For example,
        // shown 40 heading to 50, a change of -5 tweens from 40 to 45.
        currencyTween?.Kill();
        currencyTween = DOTween.To(updateCurrencyAnimation, currentValue, endValue, duration)
            .SetTarget(transform) // tween will be killed when object will be destroyed
            .SetDelay(delay);
    }

    protected virtual void updateCurrencyAnimation(float value)
    {
        currentDisplayedCurrencyAmount = (int) value;
        countText.text = currentDisplayedCurrencyAmount.ToString();
    }
}
