/*
 * Shows the special-event ticket count on a currency display and animates it toward new totals.
 * With IsCounteFromZero set, it starts at zero and reacts to each recorded ticket pickup: it shows
 * the counter, animates after a 0.5 s delay and hides the counter again. Otherwise it starts at
 * the saved ticket total and follows every amount change. OnDisable removes whichever subscription
 * OnEnable made, if GameData still exists.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TicketsGameplayHandler : CurrencyGameplayHandler
{
    public ParticleSystem CurrencySpentParticles;

    private int currentDisplayedCurrencyAmount;
    private int targetCurrencyAmount;
    /// <summary>
    /// Chooses which GameData event drives the counter and whether Start seeds it from the profile.
    /// </summary>
    public bool IsCounteFromZero = false;
    private int profileCurrencyAmount { get { return GameData.Instance.getSpecialEventTickets(); } }

    protected virtual void OnEnable()
    {
        if (IsCounteFromZero)
           GameData.Instance.TicketCollectibleRecorded += currencyCollected;
        else
            GameData.Instance.SpecialEventTicketsAmountChanged += ticketsAmountChanged;
        
    }

    protected virtual void OnDisable()
    {
        if (GameData.Instance)
        {
            if (IsCounteFromZero)
                GameData.Instance.TicketCollectibleRecorded -= currencyCollected;
            else
                GameData.Instance.SpecialEventTicketsAmountChanged -= ticketsAmountChanged;


        }
    }

    private void Start()
    {   
        Init();
        // In count-from-zero mode both values stay 0, so the display adds up only the tickets
        // picked up since it appeared.
        if (!IsCounteFromZero)
            currentDisplayedCurrencyAmount = targetCurrencyAmount = profileCurrencyAmount;
        countText.text = currentDisplayedCurrencyAmount.ToString();
    }

    private void currencyCollected(int amount)
    {
        ShowCurrencyCounter();
        currencyAmountChanged(amount, 0.5f);
        StartCoroutine(delayedHideCurrencyCounter());
    }

    private void ticketsAmountChanged(int amount)
    {
        currencyAmountChanged(amount);
    }

    private void currencyAmountChanged(int amount, float delay = 0)
    {
        if (amount < 0)
        {
            CurrencySpentParticles.Emit(5);
        }

        // Animates from the displayed value to the accumulated target, so overlapping changes add up; a
        // negative delta also emits spend particles.
        targetCurrencyAmount += amount;
        DOTween.To(updateCurrencyAnimation, currentDisplayedCurrencyAmount, targetCurrencyAmount, 0.5f).SetTarget(transform).SetDelay(delay);
    }

    protected virtual void updateCurrencyAnimation(float value)
    {
        currentDisplayedCurrencyAmount = (int)value;
        countText.text = currentDisplayedCurrencyAmount.ToString();
    }
}
