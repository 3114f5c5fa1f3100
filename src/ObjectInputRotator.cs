using UnityEngine;
using UnityEngine.EventSystems;


public class ObjectInputRotator : MonoBehaviour, IDragHandler, IEndDragHandler
{

    public GameObject target;
    public bool lockX = false;
    public bool lockY = false;
    bool isDragging = false;
    private Vector3 center;

    public Behaviour ComponentToDisableOnDragStart;
    public Behaviour ComponentToEnableOnDragEnd;

    void Start()
    {
        setTarget(target);
    }

    public void setTarget(GameObject target)
    {
        this.target = target;

        if (target == null)
            return;

        // Rotation pivots on the collider's bounds centre, else the renderer's, else the transform
        // position. The pivot is taken once, so it does not follow later moves of the target.
        center = target.transform.position;

        if (target.GetComponent<Collider>())
        {
            center = target.GetComponent<Collider>().bounds.center;
        }
        else if (target.GetComponent<Renderer>())
        {
            center = target.GetComponent<Renderer>().bounds.center;
        }
    }

    void IDragHandler.OnDrag(PointerEventData data)
    {
        if (!target)
            return;

        if (!isDragging && ComponentToDisableOnDragStart)
        {
            // Disable input scrolling
            // Has to be done each time a new button is dragged as this reference is lost when closing a window and opening one with a new button
            ComponentToDisableOnDragStart.enabled = false;
        }

        isDragging = true;

        if (lockX == false)
        {
            // Horizontal drag turns the object around its own up axis, one degree per pixel of
            // delta.
            target.transform.RotateAround(center, target.transform.up, -data.delta.x);
        }

        if (lockY == false)
        {
            target.transform.RotateAround(center, target.transform.right, -data.delta.y);
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData data)
    {
        if (!target)
            return;

        // Has to be done each time a new button is dragged as this reference is lost when closing a window and opening one with a new button
        if (ComponentToEnableOnDragEnd)
        {
            // Enable input scrolling again
            ComponentToEnableOnDragEnd.enabled = true;
        }

        isDragging = false;
    }
}
