/*
 * Keeps a notification marker, reparented under the scroll content, pinned 70 units inside the
 * visible edge whenever its own spot scrolls out of view, and grows the arrow on that side.
 */
using DG.Tweening;
using UnityEngine;

public class ScrollViewNotification : MonoBehaviour
{
    public RectTransform ScrollViewContent;
	public GameObject LeftArrow;
	public GameObject RightArrow;

	private RectTransform rectTransform;

    private Vector3 initialPosition;

	private float offset = 70;
	private float verticalPosition = -55;
    private float scrollVisibleAreaWidth;

	private int previousDirection;
	private int currentDirection;

	protected virtual void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		rectTransform.SetParent(ScrollViewContent);
		initialPosition = rectTransform.localPosition;

		LeftArrow.transform.localScale = new Vector3(1, 0, 1);
		RightArrow.transform.localScale = new Vector3(1, 0, 1);

		// The visible width is taken from the content's parent, the viewport.
		scrollVisibleAreaWidth = ScrollViewContent.parent.GetComponent<RectTransform>().rect.width;
	}

	protected virtual void LateUpdate()
	{
		Vector3 ltPos;

		// This is the marker's x measured in viewport space. With a width of 400, a value of 500
		// passes 470 and pins the marker at 330.
		float posX = ScrollViewContent.localPosition.x + initialPosition.x;

		if(posX > scrollVisibleAreaWidth + offset)
		{
			ltPos = new Vector3(scrollVisibleAreaWidth - offset, verticalPosition, initialPosition.z);
			// The pinned spot is given in viewport space, so the content offset is subtracted to
			// turn it back into a position local to the content.
			ltPos -= ScrollViewContent.localPosition;
			currentDirection = 1;
		}
		else if(posX < 0 - offset)
		{
			ltPos = new Vector3(0 + offset, verticalPosition, initialPosition.z);
			ltPos -= ScrollViewContent.localPosition;
			currentDirection = -1;
		}
		else
		{
			ltPos = initialPosition;
			currentDirection = 0;
		}

		rectTransform.localPosition = ltPos;

		// Arrows are animated only when the direction changes, not on every frame.
		if(previousDirection != currentDirection)
		{
			// if infinite scrolling leftwards
			if(currentDirection == -1)
			{
				animateArrow(0, RightArrow);
				animateArrow(1, LeftArrow);
			}
			// if infinite scrolling rightwards
			else if(currentDirection == 1)
			{
				animateArrow(1, RightArrow);
				animateArrow(0, LeftArrow);
			}
			else
			{
				animateArrow(0, RightArrow);
				animateArrow(0, LeftArrow);
			}

			previousDirection = currentDirection;
		}
    }

	private void animateArrow(float scale, GameObject target)
	{
		target.transform.DOKill();
		// The scale also serves as the duration: 0 collapses the arrow at once, and 1 grows it
		// over one second.
		target.transform.DOScale(new Vector3(1, scale, 1), scale).SetEase(Ease.OutExpo).SetTarget(target.transform);
	}

	private void animateNotification()
	{
		transform.DOComplete();
		rectTransform.localScale = new Vector3(1, 1, 1);

		transform.DOPunchScale(new Vector3(1f, 1f, 0), 1f, 1, 1).SetEase(Ease.OutExpo).SetTarget(transform);
	}
}
