/*
 * Animates a countdown label in two phases. First, scale and alpha move from the start values to
 * the standard values over StartToStandardTime. Then, delayed by that time, they move to the end
 * values over StandardToEndTime. The text and its outline get the same string, and scale and alpha
 * are applied to the shared CanvasGroup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FullScreenCountDownHandler : MonoBehaviour
{
    public CanvasGroup CanvasGroupForAlphaAndScaleChange;
    public Text TextElement;
    public Text TextElementOutline;

    public float StartScale = 2.0f;
    public float StandardScale = 1.0f;
    public float EndScale = 1.0f;
    public float StartAlpha = 1.0f;
    public float StandardAlpha = 1.0f;
    public float EndAlpha = 0.0f;

    public float StartToStandardTime = 0.5f;
    public float StandardToEndTime = 0.5f;


    public void AnimateCounter(string TextToShow)
    {
        // Kills the previous label's tweens, which all target this transform, before the new
        // phases begin.
        transform.DOKill();
        TextElement.text = TextToShow;
        TextElementOutline.text = TextToShow;

        // A phase with a zero or negative time is skipped. The second phase still starts from the
        // standard values, because DOTween.To is given fixed start values.
        if (StartToStandardTime > 0.0f)
        {
            DOTween.To(ScaleUpdate, StartScale, StandardScale, StartToStandardTime).SetEase(Ease.OutExpo).SetTarget(transform);
            DOTween.To(AlphaUpdate, StartAlpha, StandardAlpha, StartToStandardTime).SetEase(Ease.Linear).SetTarget(transform);
        }
        if(StandardToEndTime > 0.0f)
        {
            // Delayed so it begins as phase one ends. With the defaults, the label shrinks from 2
            // to 1 in 0.5 s, then fades from 1 to 0 over the next 0.5 s.
            DOTween.To(ScaleUpdate, StandardScale, EndScale, StandardToEndTime).SetEase(Ease.Linear).SetDelay(StartToStandardTime).SetTarget(transform);
            DOTween.To(AlphaUpdate, StandardAlpha, EndAlpha, StandardToEndTime).SetEase(Ease.Linear).SetDelay(StartToStandardTime).SetTarget(transform);
        }
    }

    void ScaleUpdate(float Value)
    {
        CanvasGroupForAlphaAndScaleChange.gameObject.transform.localScale = new Vector3(Value, Value, Value);
    }

    void AlphaUpdate(float Value)
    {
        CanvasGroupForAlphaAndScaleChange.alpha = Value;
    }
}
