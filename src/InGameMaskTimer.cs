/*
 * Adds a final-five-seconds warning to a countdown display. Once the time passed to SetTime falls
 * to five or below, every timer text and the clock image start a looping color tween toward the
 * warning color, and the seconds text gets a punch each time a whole second is crossed. Near zero
 * the loops are swapped for a single tween that settles on the warning color. A later time above
 * five restores the initial colors and flags. The looping tweens are given this transform as their
 * target, so one transform.DOKill stops them all.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InGameMaskTimer : LightweightMaskTimer
{
    [SerializeField] private Image clockImage;
    [SerializeField] private Color colorIndicatingLastFiveSeconds;
    [SerializeField] private Color initialColor;
    private int secondToIndicate;
    private bool finishColorizeTriggered;
    private bool startedIndicating;

    protected override void initialize()
    {
        base.initialize();
        // Sets the flags and the seconds countdown to their starting values and puts every element
        // back in the initial color before the first SetTime call.
        resetState();
    }

    public override void SetTime(float time)
    {
        base.SetTime(time);
        // A call with zero or less does nothing more here, so the finish tween only fires if some
        // call lands between 0 and 0.35.
        if (time <= 0)
            return;

        if (time <= 5.0f && !startedIndicating)
        {
            startColorBlinkingAnimation();
            startedIndicating = true;
        }

        // Covers time being raised back above five after the warning began: the loops are killed
        // and the colors restored, so the warning can start again later.
        if (startedIndicating && time > 5.0f)
            resetState();

        if (!startedIndicating)
            return;

        if (time <= 0.35f && !finishColorizeTriggered)
        {
            // Kills the endless loops first so the one-shot tweens that follow are the only ones
            // left changing the colors, and the display ends on the warning color.
            transform.DOKill();
            finishColorize();
            finishColorizeTriggered = true;
        }

        // With time at most five the modulo leaves it unchanged. Example: secondToIndicate is 5,
        // time 4.9 gives a punch and makes it 4, and the next punch waits for a time below 4. Only
        // one second is counted per call.
        if (time % 6000 < secondToIndicate)
        {
            secondToIndicate--;
            timerTextElements.SecondsText.transform.DOPunchScale(Vector3.one * 1.15f, 0.35f, 0, 1f).SetEase(Ease.OutElastic);
        }
    }

    private void finishColorize()
    {
        finishColorizeElement(timerTextElements.DaysText);
        finishColorizeElement(timerTextElements.AfterDaysText);
        finishColorizeElement(timerTextElements.HoursText);
        finishColorizeElement(timerTextElements.AfterHoursText);
        finishColorizeElement(timerTextElements.MinutesText);
        finishColorizeElement(timerTextElements.AfterMinutesText);
        finishColorizeElement(timerTextElements.SecondsText);
        finishColorizeElement(timerTextElements.AfterSecondsText);
        finishColorizeElement(timerTextElements.MillisecondsText);
        finishColorizeElement(timerTextElements.AfterMillisecondsText);
        clockImage.DOColor(colorIndicatingLastFiveSeconds, 0.35f).SetEase(Ease.InOutBounce);
    }

    private void startColorBlinkingAnimation()
    {
        colorizeElement(timerTextElements.DaysText);
        colorizeElement(timerTextElements.AfterDaysText);
        colorizeElement(timerTextElements.HoursText);
        colorizeElement(timerTextElements.AfterHoursText);
        colorizeElement(timerTextElements.MinutesText);
        colorizeElement(timerTextElements.AfterMinutesText);
        colorizeElement(timerTextElements.SecondsText);
        colorizeElement(timerTextElements.AfterSecondsText);
        colorizeElement(timerTextElements.MillisecondsText);
        colorizeElement(timerTextElements.AfterMillisecondsText);
        // SetTarget(transform) ties this loop to the transform, so resetState and the finish step
        // can stop it with transform.DOKill.
        clockImage.DOColor(colorIndicatingLastFiveSeconds, 0.35f).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetTarget(transform);
    }

    private void colorizeElement(Text textComponent)
    {
        if (!textComponent) return;
        textComponent.DOColor(colorIndicatingLastFiveSeconds, 0.35f).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo)
            .SetTarget(transform);
    }

    private void finishColorizeElement(Text textComponent)
    {
        if (!textComponent) return;
        // Unlike colorizeElement this tween has no loop and no transform target, so
        // transform.DOKill does not stop it.
        textComponent.DOColor(colorIndicatingLastFiveSeconds, 0.35f).SetEase(Ease.InOutBounce);
    }

    private void resetState()
    {
        startedIndicating = false;
        // Five matches the 5.0 threshold, so the first punch comes once time drops below five.
        secondToIndicate = 5;
        finishColorizeTriggered = false;
        transform.DOKill();
        resetElementColor(timerTextElements.DaysText);
        resetElementColor(timerTextElements.AfterDaysText);
        resetElementColor(timerTextElements.HoursText);
        resetElementColor(timerTextElements.AfterHoursText);
        resetElementColor(timerTextElements.MinutesText);
        resetElementColor(timerTextElements.AfterMinutesText);
        resetElementColor(timerTextElements.SecondsText);
        resetElementColor(timerTextElements.AfterSecondsText);
        resetElementColor(timerTextElements.MillisecondsText);
        resetElementColor(timerTextElements.AfterMillisecondsText);
        if (clockImage != null)
            clockImage.color = initialColor;
    }

    private void resetElementColor(Text textComponent)
    {
        if (!textComponent) return;
        textComponent.color = initialColor;
    }
}
