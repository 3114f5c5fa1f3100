/*
 * Each time the object is enabled, it jumps to endScale and then tweens back to unit scale over
 * 0.3 seconds, ignoring time scale.
 */
using UnityEngine;

using DG.Tweening;

public class ScaleAnimOnEnable : MonoBehaviour
{
    public float endScale = 1.5f;
    private Tweener scaleTween;

    protected virtual void OnEnable()
    {
        transform.localScale = Vector3.one * endScale;

        if (scaleTween != null && !scaleTween.IsComplete())
        {
            scaleTween.Kill();
        }

        scaleTween = transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack).SetDelay(0.02f).SetUpdate(UpdateType.Normal, true);
    }
}
