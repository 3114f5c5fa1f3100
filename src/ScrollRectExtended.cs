/*
 * A ScrollRect for nested scroll views that can hand a drag to another ScrollRect. When a drag
 * begins with a move over 5 on either axis and a prevent flag is set, a mainly horizontal or
 * mainly vertical move goes to the matching reference. Otherwise this rect scrolls. The
 * DragHorizontal and DragVertical flags set at that point route the following drag and end-drag
 * calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectExtended : ScrollRect
{
	[Header("Extended Version Properties")]
	public bool PreventHorizontalScrolling = false;

	[Tooltip("Scroll Rect to pass horizontal scrolling events to")]
	public ScrollRect HorizontalScrollingSrollRectReference;

	public bool PreventVerticalScrolling = false;

	[Tooltip("Scroll Rect to pass vertical scrolling events to")]
	public ScrollRect VerticalScrollingSrollRectReference;

	private bool DragDetected;

	private bool DragHorizontal;

	private bool DragVertical;


	public override void OnBeginDrag(PointerEventData eventData)
	{
		// DragDetected is cleared at each end drag, so the direction is chosen once per gesture.
		if (!DragDetected)
		{
			if (PreventHorizontalScrolling || PreventVerticalScrolling)
			{
				// A begin-drag delta of 5 or less on both axes falls through to this rect's own
				// scrolling, with no direction recorded.
				if (Mathf.Abs(eventData.delta.x) > 5 || Mathf.Abs(eventData.delta.y) > 5)
				{
					DragDetected = true;

					if (PreventHorizontalScrolling == true)
					{
						if (HorizontalScrollingSrollRectReference != null)
						{
							// Equal deltas on both axes match neither test and leave the drag with
							// this rect.
							if (Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y))
							{
								DragHorizontal = true;
								HorizontalScrollingSrollRectReference.OnBeginDrag(eventData);
								return;
							}
						}
					}

					if (PreventVerticalScrolling == true)
					{
						if (VerticalScrollingSrollRectReference != null)
						{
							if (Mathf.Abs(eventData.delta.x) < Mathf.Abs(eventData.delta.y))
							{
								DragVertical = true;
								VerticalScrollingSrollRectReference.OnBeginDrag(eventData);
								return;
							}
						}
					}

					DragHorizontal = false;
					DragVertical = false;

					base.OnBeginDrag(eventData);
					return;
				}
			}
		}

		base.OnBeginDrag(eventData);
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		if ((DragHorizontal == false) && (DragVertical == false))
		{
			base.OnEndDrag(eventData);
		}
		else if (DragHorizontal == true && HorizontalScrollingSrollRectReference != null)
		{
			HorizontalScrollingSrollRectReference.OnEndDrag(eventData);
		}
		else if (PreventVerticalScrolling == true && VerticalScrollingSrollRectReference != null)
		{
			VerticalScrollingSrollRectReference.OnEndDrag(eventData);
		}

		// Lets the next drag choose again. The direction flags are cleared with it.
		DragDetected = false;
		DragHorizontal = false;
		DragVertical = false;
    }

	public override void OnDrag(PointerEventData eventData)
	{
		if ((DragHorizontal == false) && (DragVertical == false))
		{
			base.OnDrag(eventData);
			return;
		}

		if (DragHorizontal == true && HorizontalScrollingSrollRectReference != null)
		{
			HorizontalScrollingSrollRectReference.OnDrag(eventData);
			return;
		}

		if (PreventVerticalScrolling == true && VerticalScrollingSrollRectReference != null)
		{
			VerticalScrollingSrollRectReference.OnDrag(eventData);
		}
	}

	public void SetHorizontalScrollingSrollRectReference(ScrollRect PassedScrollRect)
	{
		HorizontalScrollingSrollRectReference = PassedScrollRect;
	}

	public void SetVerticalScrollingSrollRectReference(ScrollRect PassedScrollRect)
	{
		VerticalScrollingSrollRectReference = PassedScrollRect;
	}
}
