/*
 * Pops a text label at a world position, then either lifts it by floatingTextHeight while fading
 * it out, or leaves it still and fully visible. The object deactivates itself when the float ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FloatingTextDisplayer : MonoBehaviour
{
    public Text floatingText;
    public float floatingTextHeight = 2.0f;

    private Vector3 _initialPosition;
    private Color floatingTextColor;
    private float _floatingTime;

    public void ShowText(Vector3 position, string text, Color color, bool floatingAnimation = true, float floatingTime = 0.75f, float punchScale = 2f)
    {
        transform.position = position;

        // The local start is recorded after the move, so TweenUpdate offsets from the new spot.
        _initialPosition = transform.localPosition;
        floatingText.text = text;
        floatingTextColor = color;
        _floatingTime = floatingTime;

        // Kills earlier tweens on this transform, including a float still running, so the object
        // can show a new text at once.
        transform.DOKill(false);
        transform.localScale = Vector3.one;
        transform.DOPunchScale(Vector3.one*punchScale, 0.25f, 2);

        if (floatingAnimation)
        {
            StartFloating();
        }
        else
        {
            // Without the float, TweenUpdate(0) places the label at its start with full alpha, and
            // nothing hides it afterwards.
            TweenUpdate(0f);
        }
    }

    public void StartFloating()
    {
        DOTween.To(TweenUpdate, 0, 1, _floatingTime)
            .SetEase(Ease.Linear)
            .SetTarget(transform)
            .OnComplete(TweenOnComplete);
    }

    private void TweenUpdate(float value)
    {
        transform.localPosition = _initialPosition + Vector3.up * (floatingTextHeight * value);

        // Alpha follows cos(value·π/2): 1 at the start, about 0.71 halfway, and 0 at the end.
        floatingTextColor.a = Mathf.Cos(value * Mathf.PI * 0.5f);
        floatingText.color = floatingTextColor;
    }

    private void TweenOnComplete()
    {
        gameObject.SetActive(false);
    }
}
