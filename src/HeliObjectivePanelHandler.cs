/*
 * Slides a HUD panel showing a countdown and a progress bar in and out with DOTween. ShowPanel
 * first moves the wrapper to the hidden Y, then a coroutine activates it and eases it to the shown
 * Y over 1 second. HidePanel eases it back and deactivates it when the move finishes. SetTimeLeft
 * and SetProgress update the texts and can punch-scale them, completing any running punch first.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HeliObjectivePanelHandler : MonoBehaviour
{
    public GameObject ElementsWrapperRef;
    public Image ProgressImageRef;
    public Text ProgressTextRef;
    // The text field to display the session level progress timer in.
    public Text TimeLeftTextRef;
    // References to system to add audible tick for timer.
    public AudioSource TickSoundAudioSource;
    public AudioClip TickSound;

    public float HiddenPosition = 120f;
    public float ShownPosition = -80f;

    private Tweener _timerSizeTween;
    private Tweener _itemCounterSizeTween;

    public void ShowPanel()
    {
        // Set element off screen, show it so it's ready to animate
        ElementsWrapperRef.transform.DOLocalMoveY(HiddenPosition, 0.1f);
        StartCoroutine(ShowPanelCoroutine(0));
    }

    public void HidePanel()
    {
        StartCoroutine(HidePanelCoroutine(0));
    }

    public void SetTimeLeft(int seconds, bool animate = false, bool withSound = false)
    {
        TimeLeftTextRef.text = Utils.timeInSecondsToMS(seconds);
        if (animate)
        {
            // Completing the previous punch snaps the scale back before a new punch starts, so
            // rapid calls do not stack on each other.
            _timerSizeTween?.Complete();
            _timerSizeTween = TimeLeftTextRef.transform.DOPunchScale(Vector3.one / 2, 0.35f)
                .SetEase(Ease.OutExpo)
                .OnComplete(() =>
                {
                    // Clearing the field lets the next call's ?. skip a tween that has already
                    // finished.
                    _timerSizeTween = null;
                });

            // The tick plays only when animate is true and both the audio source and the clip are
            // assigned.
            if (withSound
                && TickSoundAudioSource != null && TickSound != null)
            {
                TickSoundAudioSource.PlayOneShot(TickSound);
            }
        }
    }

    public void SetProgress(int counter, int total)
    {
        // No punch for a zero counter, so setting the progress to 0 is silent.
        if (counter > 0)
        {
            _itemCounterSizeTween?.Complete();
            _itemCounterSizeTween = ProgressTextRef.transform.DOPunchScale(Vector3.one / 2, 0.35f)
                .SetEase(Ease.OutExpo)
                .OnComplete(() =>
                {
                    _itemCounterSizeTween = null;
                });
        }
        // The float cast avoids integer division: 3 of 10 fills 0.3 rather than 0.
        ProgressImageRef.fillAmount = (float)counter / total;
        // At or above the total, the text reads MAX; for example, 10 of 10 shows MAX instead of
        // 10/10.
        if (counter < total)
        {
            ProgressTextRef.text = string.Format("{0}/{1}", counter, total);
        }
        else
        {
            ProgressTextRef.text = "MAX";
        }
    }

    private IEnumerator ShowPanelCoroutine(float delay)
    {
        // Both callers pass a delay of 0.
        yield return new WaitForSeconds(delay);
        ElementsWrapperRef.SetActive(true);
        ElementsWrapperRef.transform.DOLocalMoveY(ShownPosition, 1).SetEase(Ease.InOutSine);
    }

    private IEnumerator HidePanelCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        ElementsWrapperRef.transform.DOLocalMoveY(HiddenPosition, 1).SetEase(Ease.InOutSine).OnComplete(() =>
        { ElementsWrapperRef.SetActive(false); });
    }

}
