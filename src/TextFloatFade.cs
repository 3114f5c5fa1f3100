/*
 * Floats the text five local units upward over two seconds, fades it out during the last 30
 * percent, then deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class TextFloatFade : MonoBehaviour, IResetable
{

    public Text text; 
    private Vector3 initialPosition;
    private Vector3 maxPositionOffset = new Vector3(0f, 5, 0f);
    public virtual void Animate(){
        initialPosition = transform.localPosition;
        // Killing earlier tweens on the transform lets a repeated call restart cleanly from the
        // current position.
        this.transform.DOKill();
        DOTween.To(updateTween, 0, 1, 2).SetEase(Ease.InOutSine).SetTarget(transform).OnComplete(completeTween);
    }
    protected virtual void updateTween(float value){
        transform.localPosition = initialPosition + maxPositionOffset * value;
        // At 0.85, alpha is 1 - 0.15/0.3 = 0.5, and it reaches 0 at 1.
        float a = value > 0.7f ? 1-(value-0.7f)/.3f : 1;
        text.color = new Color(text.color.r, text.color.g, text.color.b, a);
    }
    protected virtual void completeTween(){
        this.gameObject.SetActive(false);
    }
    public void reset()
    {
    }
}
