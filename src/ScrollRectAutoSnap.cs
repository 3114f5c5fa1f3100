/*
 * Makes a horizontal ScrollRect snap to pages, each one viewport width wide. When a drag starts,
 * the page under the content is recorded. When the drag ends, the next page, the previous page or
 * the same page is chosen, and ScrollToSegment tweens the content there. The tween's completion
 * snaps the content exactly, re-enables the ScrollRect and passes the start and target pages to
 * scrollEndDelegate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class ScrollRectAutoSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler {

	public ScrollRect scrollRect;
	public RectTransform scrollContent;
	public RectTransform scrollViewport;
	
	public float shortSwipeMinLength = 2;
	public float scrollSnapTime = 0.25f;

	public Action<int, int> scrollStartDelegate;
	public Action<int, int> scrollEndDelegate;
	public Action dragStartDelegate;

	private Vector2 _dragBeginPosition;
	private int _dragBeginSegment;
	private int _scrollTargetSegment;

	private void OnDisable () {
		transform.DOComplete();
	}

	#region IBeginDragHandler implementation
	public void OnBeginDrag (PointerEventData eventData) {
		_dragBeginPosition = eventData.position;
		// The page index truncates the content offset divided by the viewport width; for example,
		// x = -850 with a width of 400 gives page 2.
		_dragBeginSegment = (int)(-scrollContent.anchoredPosition.x / scrollViewport.rect.width);
		if (dragStartDelegate != null) {
			dragStartDelegate();
		}
	}
	#endregion

	#region IEndDragHandler implementation
	public void OnEndDrag (PointerEventData eventData) {
		// The ScrollRect is disabled while a snap tween runs, so a drag that ends during the tween
		// is ignored.
		if( scrollRect.enabled == false ) {
			return;
		}
		scrollRect.enabled = false;
		_scrollTargetSegment = _dragBeginSegment;
		// A move to the right of more than half a viewport, or a last-frame delta above
		// shortSwipeMinLength, goes back one page. For example, with a width of 400, a drag from
		// 100 to 350 gives -250, which is below -200.
		if (_dragBeginPosition.x - eventData.position.x < -(scrollViewport.rect.width * 0.5f) || eventData.delta.x > shortSwipeMinLength) {
			_scrollTargetSegment--;
		} else if (_dragBeginPosition.x - eventData.position.x > scrollViewport.rect.width * 0.5f || eventData.delta.x < -shortSwipeMinLength) {
			_scrollTargetSegment++;
		}
		ScrollToSegment(_scrollTargetSegment);
	}
	#endregion

	public void ScrollToSegment(int segmentIndex) {
		// The page count adds 0.01 so that a content width of 1199.999 over a viewport of 400
		// still counts 3 pages, giving a highest index of 2.
		_scrollTargetSegment = Mathf.Clamp(segmentIndex, 0, ((int)((scrollContent.rect.width + 0.01f) / scrollViewport.rect.width)) - 1);

		float targetPos = -_scrollTargetSegment * scrollViewport.rect.width;
		// Setting the transform as the target lets OnDisable's DOComplete finish this tween at
		// once.
		DOTween.To(updateScrollPosition, scrollContent.anchoredPosition.x, targetPos, scrollSnapTime).SetEase(Ease.OutCubic).OnComplete(ScrollTweenComplete).SetTarget(transform);

		if (scrollStartDelegate != null) {
			scrollStartDelegate(_dragBeginSegment, _scrollTargetSegment);
		}
	}

	public int GetCurrentSegment() {
		return _scrollTargetSegment;
	}

	private void updateScrollPosition(float scrollPosition) {
		scrollContent.anchoredPosition = new Vector2(scrollPosition, 0);
	}

	private void ScrollTweenComplete() {
		// Writing the exact page position removes any rounding left by the tween before user
		// dragging is allowed again.
		scrollContent.anchoredPosition = new Vector2(-_scrollTargetSegment * scrollViewport.rect.width, 0);
		scrollRect.enabled = true;
		if (scrollEndDelegate != null)
		{
			scrollEndDelegate(_dragBeginSegment, _scrollTargetSegment);
		}
	}
}
