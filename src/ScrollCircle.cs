/*
 * Keeps a ScrollRect's content inside a circle whose radius is half the rect's width, by clamping
 * the content back onto the circle's edge after each drag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 只拖动环形范围内
/// </summary>
public class ScrollCircle : ScrollRect
{
    protected float mRadius;

    protected override void Start()
    {
        base.Start();

        mRadius = (transform as RectTransform).sizeDelta.x * 0.5f;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        var contentPostion = this.content.anchoredPosition;
        // With a radius of 100, content at (120,160) has a magnitude of 200 and is pulled back to
        // (60,80).
        if (contentPostion.magnitude > mRadius)
        {
            contentPostion = contentPostion.normalized * mRadius;
            SetContentAnchoredPosition(contentPostion);
        }
    }
}
