/*
 * Plays a press tween on tweenTarget, scaling it to 0.75 and back to 1, with each half taking
 * tweenTime seconds. DelayedButton reads tweenTime and tweenWait to size its click delay.
 * Disabling kills any running tween and restores unit scale, so the target is not left shrunk.
 */
using DG.Tweening;
using UnityEngine;

public class ButtonTween : MonoBehaviour {
    [Tooltip("How long we play the tween until button action is taken")]
    [Range(0,1)]
    public  float                       tweenWait = 0.5f;
    public  float                       tweenTime = 0.15f;
    public  GameObject                  tweenTarget;


    void OnDisable()
    {
        tweenTarget.transform.DOKill();
        tweenTarget.transform.localScale=Vector3.one;
    }

    public void tweenButton()
    {
        tweenTarget.transform.localScale=Vector3.one;
        var sequence = DOTween.Sequence();
        sequence.Append(tweenTarget.transform.DOScale(Vector3.one*0.75f, tweenTime).SetEase(Ease.OutSine));
        sequence.Append(tweenTarget.transform.DOScale(Vector3.one, tweenTime).SetEase(Ease.OutSine));
    }
}
