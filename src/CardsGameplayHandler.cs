/*
 * Shows a counter of cards recorded during play. Each recorded card slides the shared counter into
 * view and counts the shown number toward a running target after half a second. The base class's
 * delayed hide then slides the counter away again.
 */
using DG.Tweening;
using UnityEngine;

public class CardsGameplayHandler : CurrencyGameplayHandler
{
    private int currentDisplayedCurrencyAmount;
    /// <summary>
    /// Running sum of every recorded amount. The tween animates toward this sum, so a card arriving
    /// mid-animation adds to the sum rather than to the shown value.
    /// </summary>
    private int targetCurrencyAmount;
    private Tween countTween;

    protected virtual void OnEnable()
    {
        GameData.Instance.CardCollectibleRecorded += cardAmountChanged;
    }

    protected virtual void OnDisable()
    {
        if (GameData.Instance)
        {
            GameData.Instance.CardCollectibleRecorded -= cardAmountChanged;
        }
    }

    private void Start()
    {
        Init();

        // The count starts from zero rather than any stored total, so only cards recorded after
        // this point are shown.
        currentDisplayedCurrencyAmount = 0;
        countText.text = currentDisplayedCurrencyAmount.ToString();
    }

    private void cardAmountChanged(int amount)
    {
        ShowCurrencyCounter();
        currencyAmountChanged(amount, 0.5f);
        StartCoroutine(delayedHideCurrencyCounter());
    }

    private void currencyAmountChanged(int amount, float delay = 0f)
    {
        // The running tween is killed and a new one starts from the shown integer, so the count
        // never jumps. For example, shown 2 heading to 3, another card gives a tween from 2 to 4.
        countTween?.Kill();
        float currentValue = currentDisplayedCurrencyAmount;
        targetCurrencyAmount += amount;
        float endValue = targetCurrencyAmount;
        const float duration = 0.5f;

        countTween = DOTween.To(updateCurrencyAnimation, currentValue, endValue, duration)
            .SetTarget(transform) // tween will be killed when object will be destroyed
            .SetDelay(delay);
    }

    protected virtual void updateCurrencyAnimation(float value)
    {
        // Truncation to int means the text changes only as the tween passes each whole number.
        currentDisplayedCurrencyAmount = (int) value;
        countText.text = currentDisplayedCurrencyAmount.ToString();
    }
}
