/*
 * Pops a help box in with a 0.25 s overshoot scale, then starts shrinking it three seconds after
 * Show and deactivates it when the shrink completes. A touch while DOTween reports the transform
 * as tweening kills those tweens and starts the shrink at once.
 */
using DG.Tweening;
using UnityEngine;

public class HelpBoxHandler : MonoBehaviour
{
    public void Show()
    {
        transform.localScale = Vector3.zero;
        // Kills tweens left by an earlier Show, so the new pop-in and delayed close do not run
        // alongside them.
        transform.DOKill();
        transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
        transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InQuad).SetDelay(3).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    private void Update()
    {
        if(this.gameObject.activeSelf == false)
            return;
        if(Input.touchCount <= 0)
            return;
        if(transform.DOIsTweening() == false)
            return;
        // Killing first drops the pending delayed close; the shrink started next takes over hiding
        // the box.
        transform.DOKill();
        transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InQuad).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
