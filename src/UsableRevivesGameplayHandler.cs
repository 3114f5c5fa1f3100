/*
 * Shows the usable revive count and follows GameData's revive change event. Any change sets the
 * text straight to the current total. A decrease also emits five particles and, after killing any
 * running tween, tweens the number from the last displayed value down to the total over one second
 * with an out-cubic ease.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UsableRevivesGameplayHandler : CurrencyGameplayHandler
{
    public ParticleSystem CurrencySpentParticles;

    private int currentDisplayedCurrencyAmount;
    private int profileCurrencyAmount { get { return GameData.Instance.getUsableRevives(); } }

    protected virtual void OnEnable()
    {
        GameData.Instance.RevivesAmountChanged += currencyAmountChanged;
    }

    protected virtual void OnDisable()
    {
        if (GameData.Instance)
        {
            GameData.Instance.RevivesAmountChanged -= currencyAmountChanged;
        }
    }

    private void Start()
    {
        Init();
        // Seeds the displayed value so the first decrease tween starts from the starting count.
        currentDisplayedCurrencyAmount = profileCurrencyAmount;
        countText.text = profileCurrencyAmount.ToString();
    }

    private void currencyAmountChanged(int amount)
    {
        countText.text = GameData.Instance.getUsableRevives().ToString();

        if (amount < 0)
        {
            currencyAmountDecreased();
        }
    }

    private void currencyAmountDecreased()
    {
        CurrencySpentParticles.Emit(5);
        transform.DOKill();
        DOTween.To(updateCurrencyAnimation, currentDisplayedCurrencyAmount, profileCurrencyAmount, 1f).SetEase(Ease.OutCubic).SetTarget(transform);
    }

    protected virtual void updateCurrencyAnimation(float value)
    {
        currentDisplayedCurrencyAmount = (int)value;
        countText.text = currentDisplayedCurrencyAmount.ToString();
    }
}
