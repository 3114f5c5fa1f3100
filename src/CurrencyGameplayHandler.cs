/*
 * Base class for gameplay currency counters. Init caches the counter rect and parks it above its
 * anchor, ShowCurrencyCounter slides it down into view and HideCounter slides it back up, each
 * over 0.5 s. Subclasses must call Init before any show or hide, because the rect is cached there,
 * and they use delayedHideCurrencyCounter to hide after a wait. ShowLackOfCurrency flashes the
 * count text red with a scale and position punch and plays a sound.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyGameplayHandler : MonoBehaviour
{
    public Image counter;
    public Text countText;

    private RectTransform counterRect;

    protected void Init()
    {
        counterRect = counter.rectTransform;
        // The hidden Y is 0.55 of the rect height. For example, a 100-high counter sits at Y 55.
        counterRect.anchoredPosition = new Vector3(counterRect.anchoredPosition.x, counterRect.rect.height * 0.55f, 0);
    }
    protected IEnumerator delayedHideCurrencyCounter()
    {
        yield return CoroutineUtils.Realtime.WaitFor3000Ms;
        HideCounter();
    }

    public void ShowCurrencyCounter()
    {
        // Stopping coroutines cancels a pending delayed hide, so each show restarts the hide
        // countdown. DOKill stops a slide that is already running.
        StopAllCoroutines();
        counterRect.DOKill();
        // The shown Y is minus half the height, for example -50 for a 100-high counter.
        counterRect.DOAnchorPos(new Vector3(counterRect.anchoredPosition.x, -counterRect.rect.height * 0.5f, 0), 0.5f).SetEase(Ease.OutSine).SetDelay(0.01f);
    }

    public void HideCounter()
    {
        if (counter.gameObject != null)
        {
            counterRect.DOAnchorPos(new Vector3(counterRect.anchoredPosition.x, counterRect.rect.height * 0.55f, 0), 0.5f).SetEase(Ease.OutSine).SetDelay(0.01f);
        }        
    }

    protected float _tweenDelay = 0.75f;
    private Vector3 startPos = Vector3.zero;
    private Vector3 startScale = Vector3.zero;

    public void ShowLackOfCurrency()
    {
        // Position and scale are captured on the first call only, with Vector3.zero meaning "not
        // yet stored". Later punches therefore reset to the original transform.
        if (startPos == Vector3.zero)
        {
            startPos = countText.transform.position;
        }
        if(startScale == Vector3.zero)
        {
            startScale = countText.gameObject.transform.localScale;
        }
        // While any tween targets the text transform the call does nothing, so rapid repeats don't
        // stack punches.
        if(DOTween.IsTweening(countText.transform))
        {
            return;
        }

        countText.gameObject.transform.localScale = startScale;
        countText.transform.position = startPos;
        countText.transform.DOPunchScale(new Vector3(1.3f, 1.3f, 1f), 1f).SetDelay(0.1f).SetEase(Ease.OutExpo);
        countText.transform.DOPunchPosition(new Vector3(0, -1, 1), 1f).SetDelay(0.1f).SetEase(Ease.OutExpo);
        // The text turns red at once and fades back to white between 0.7 s and 0.9 s.
        countText.color = Color.red;
        countText.DOColor(Color.white, 0.2f).SetDelay(0.7f).SetEase(Ease.OutExpo);
        AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_NOT_ENOUGH_CURRENCY), false);
    }
}
