/*
 * Fades a top and a bottom stripe in and out together through one DOTween float tween that sets
 * both alphas, running on unscaled time. The tween is targeted at this transform so DOKill can
 * stop a fade still running. ShowTalkingHead cancels any pending delayed hide and fades in.
 * HideTalkingHead waits a real-time delay, then fades out and deactivates both stripes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TalkingPortraits : MonoBehaviour
{
    public CanvasGroup BottomStripe;
    public CanvasGroup TopStripe;

    public Text BottomFadeText;

    private Coroutine delayedHideCoroutine;

    private const float animTime = 0.5f;

    public void Awake()
    {
        // The stripes start invisible but stay active until the first hide finishes.
        BottomStripe.alpha = 0;
        TopStripe.alpha = 0;
    }

    public void SetText(string text)
    {
        BottomFadeText.text = text;
    }

    public void ShowTalkingHead()
    {
        if (delayedHideCoroutine != null)
        {
            StopCoroutine(delayedHideCoroutine);
        }

        transform.DOKill();

        BottomStripe.gameObject.SetActive(true);
        TopStripe.gameObject.SetActive(true);

        // Starting from the bottom stripe's current alpha lets an interrupted fade continue from
        // where it stopped instead of jumping.
        DOTween.To(updateStripes, BottomStripe.alpha, 1f, animTime)
            .SetEase(Ease.OutCubic).SetTarget(transform).SetUpdate(true);
    }

    public void HideTalkingHead(float delay = 1f)
    {
        if (delayedHideCoroutine != null)
        {
            StopCoroutine(delayedHideCoroutine);
        }

        delayedHideCoroutine = StartCoroutine(hideCoroutine(delay));
    }

    private IEnumerator hideCoroutine(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        // Kills a fade-in still running so that it and this fade-out do not both drive the alphas.
        transform.DOKill();

        DOTween.To(updateStripes, BottomStripe.alpha, 0f, animTime)
            .SetEase(Ease.InCubic).OnComplete(hideAnimationCompleted).SetTarget(transform).SetUpdate(true);
    }

    private void hideAnimationCompleted()
    {
        TopStripe.gameObject.SetActive(false);
        BottomStripe.gameObject.SetActive(false);
    }

    private void updateStripes(float value)
    {
        BottomStripe.alpha = value;
        TopStripe.alpha = value;
    }
}
