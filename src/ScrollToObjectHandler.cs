/*
 * Scrolls a horizontal ScrollRect so that a given content child sits centred in the view, either
 * at once or with a tween that calls onCompleteScrolling when it finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

//To scroll to an element with this scroll
//set parent object to be the same as in the scroll rect content object's hierarchy.
public class ScrollToObjectHandler : MonoBehaviour
{
    public float time = 0.5f;
	public Vector2 Offset;

    ScrollRect scrollRect;
	public Action onCompleteScrolling;
	private float scrollWidth;
	private float contentWidth;

	protected virtual void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
	}

	public void ScrollHorizontally(RectTransform rectTransform, float scrollTime = -10)
	{
		// The default of -10 is a sentinel that means "use the time field"; zero or any other
		// negative value jumps without a tween.
		if(scrollTime < -9.9998f)
		{
			scrollTime = time;
		}

		float tgr = GetHorizontalNormalizedPosition(rectTransform);

		// The widths cached by the call above decide this check, so content narrower than the view
		// never moves.
		if( contentWidth < scrollWidth ) {//if content is not bigger than scrollRect
			return;
		}
		DOTween.Kill(transform);

		if(scrollTime <= 0)
		{
			scrollRect.horizontalNormalizedPosition = tgr;
		}
		else
		{
			DOTween.To(updateAnim, scrollRect.horizontalNormalizedPosition, tgr, scrollTime).SetEase(Ease.OutCubic).OnComplete(onComplete).SetTarget(transform);
		}
	}

	private float GetHorizontalNormalizedPosition(RectTransform rectTransform)
	{
		// This is the child's centre plus half of Offset.x. With a view of 400, content of 1200
		// and a centre at 700, the result is (700 - 200) / 800 = 0.625.
		float targetPos = rectTransform.anchoredPosition.x + Offset.x * 0.5f + (0.5f - rectTransform.pivot.x) * rectTransform.rect.width;
		scrollWidth = scrollRect.GetComponent<RectTransform>().rect.width;
		contentWidth = scrollRect.content.GetComponent<RectTransform>().sizeDelta.x;

		return Mathf.Clamp((targetPos - scrollWidth * 0.5f) / (contentWidth - scrollWidth), 0, 1);
	}

	private void updateAnim(float value)
	{
		scrollRect.horizontalNormalizedPosition = value;
	}
    
	private void onComplete()
	{
		if(onCompleteScrolling != null)
		{
			onCompleteScrolling.Invoke();
		}
	}


}
