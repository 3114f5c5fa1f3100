/*
 * Exposes a UI stick's offset, length and heading each frame and relays press, release, hold and
 * drag events to callbacks set by Init. Press starts and release stops the hold state, during
 * which Update calls the stay callback every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class VirtualStick : MonoBehaviour
{
    public RectTransform stick;
    public Transform arrow;
    public Transform arrowStick;
    public CanvasGroup canvas;

    public System.Action onPress, onRelease, onStay, onDragBegin, onDragEnd, onDrag;

    float range = 25f;
	public Vector2 dragValue = Vector2.zero;
    public float distance;
    public float angle;
    [HideInInspector]
    public bool isStaying;

    private void Update()
    {
        // Rounds the stick's local offset to whole units: (12.4, -3.6) becomes (12, -4), giving a
        // distance of about 12.65.
        dragValue = new Vector2(Mathf.Round(stick.localPosition.x), Mathf.Round(stick.localPosition.y));

        distance = Vector2.Distance(Vector2.zero, dragValue);

        // When the stick sits at the center the arrow keeps its last rotation.
        if ( distance > 0)
        {
            arrow.LookAt(stick.transform);
        }

        angle = arrowStick.eulerAngles.y;

        if (isStaying)
        {

            OnStay();
        }
    }

    public void Init(Action press, Action release = null, Action stay = null, Action dragBegin = null, Action dragEnd = null, Action drag = null)
    {
        // Every call replaces all six callbacks, so any left out become null and are skipped by
        // the On methods.
        onPress = press;
        onRelease = release;
        onStay = stay;
        onDragBegin = dragBegin;
        onDragEnd = dragEnd;
        onDrag = drag;
    }

    public void OnPress()
    {
        if (onPress != null)
        {
            onPress();
        }

        isStaying = true;

    }

    public void OnRelease()
    {
        if (onRelease != null)
        {
            onRelease();
        }

        isStaying = false;
    }

    public void OnStay()
    {
        if (onStay != null)
        {
            onStay();
        }

    }

    public void OnDragBegin()
    {
        if (onDragBegin != null)
        {
            onDragBegin();
        }

    }

    public void OnDragEnd()
    {
        if (onDragEnd != null)
        {
            onDragEnd();
        }

    }

    public void OnDrag()
    {
        if (onDrag != null)
        {
            onDrag();
        }
        
    }

    public void SetAlpha(float alpha)
    {
        canvas.alpha = alpha;
    }


    public void OnEnter(BaseEventData data)
    {
    }
}
