/*
 * Shows and hides a circle image with scale and fade tweens. isSelected makes repeated Select or
 * Deselect calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SelectionCircle : MonoBehaviour
{
    public bool animateFirstTime;

    private Image circleImage;
    private float showAnimLength = 0.6f;
    private float hideAnimLength = 0.4f;
    private Vector3 startAnimScale = new Vector3(0.85f, 0.85f, 0.85f);
    private bool isSelected;

	protected virtual void Awake()
    {
        circleImage = GetComponent<Image>();
    }

    public void Select()
    {
        if(!isSelected)
        {
            gameObject.SetActive(true);
			// When animateFirstTime starts false, the first Select shows the circle without
			// animating; every later Select animates.
			if(!animateFirstTime)
			{
				animateFirstTime = true;
			}
			else
			{
	            transform.localScale = startAnimScale;
	            // Killing the tweens on the transform also stops a running Deselect fade, so its
	            // disableObject callback does not hide the circle again.
	            transform.DOKill();

	            transform.DOScale(1f, showAnimLength).SetEase(Ease.OutCubic).SetDelay(0.02f);
	            DOTween.To(updateAlpha, circleImage.color.a, 1f, 1f).SetEase(Ease.OutCubic).SetTarget(transform);
			}
            isSelected = true;
        }
    }

    public void Deselect()
    {
        if(!isSelected)
        {
            return;
        }
        transform.DOKill();

        transform.DOScale(startAnimScale, hideAnimLength).SetEase(Ease.OutCubic).SetDelay(0.02f);
        DOTween.To(updateAlpha, circleImage.color.a, 0f, hideAnimLength).SetEase(Ease.OutCubic).OnComplete(disableObject).SetTarget(transform);

        isSelected = false;
    }

    protected virtual void updateAlpha(float a)
    {
        // The colour is always forced to white, so only the alpha comes from the tween.
        circleImage.color = new Color(1, 1, 1, a);
    }

    protected virtual void disableObject()
    {
        gameObject.SetActive(false);
    }
}
