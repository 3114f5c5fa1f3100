/*
 * Tracks whether the pointer is inside a zone rectangle, using the mouse on Windows and touches
 * elsewhere, and moves a marker to the pointer's position in canvas space. Update recomputes the
 * in-zone state each frame. The IsStayInZone setter raises onTouchStart or onTouchEnd only when
 * that state flips, and entering also traces once. With isKeepTracingOnDrag the marker follows the
 * pointer every frame while it stays inside; with isNeedRaycast, tracing waits for OnTouchStart
 * and stops after OnTouchEnd.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

using UnityEngine.AI;



using DG.Tweening;

public class TouchTracer : MonoBehaviour
{
    [SerializeField] private Canvas canvas;
    
    [SerializeField] private RectTransform zone;
    
    [SerializeField] private RectTransform tracedPoint;
    
    [SerializeField] private Transform obj;
    private Image p;
    
    [SerializeField] private bool isKeepTracingOnDrag;
    
    [SerializeField] private UnityEngine.Events.UnityEvent onTouchStart;
    
    [SerializeField] private UnityEngine.Events.UnityEvent onTouchEnd;
    
    [SerializeField]
    private bool isNeedRaycast;

    private bool isRaycastTouch;
    private bool isStayInZone;
    
    /// <summary>
    /// Setting the same value again raises no event, so holding inside the zone fires onTouchStart
    /// once.
    /// </summary>
    private bool IsStayInZone
    {
        get { return isStayInZone; }
        
        set
        {
            if (isStayInZone != value)
            {
                isStayInZone = value;
                
                if (isStayInZone)
                {
                    OnEnterZone();
                }
                else
                {
                    OnExitZone();
                }
            }
        }
    }

    /// <summary>
    /// fingerId of the touch found in the zone, used to follow that same finger while tracing.
    /// </summary>
    private int touchId;
    
    bool IsInZone(Vector2 pos)
    {
        return
        RectTransformUtility.RectangleContainsScreenPoint(zone, pos, canvas.worldCamera);
    }
    


    public void OnEnterZone()
    {
        onTouchStart.Invoke();

        TraceCrossPlatform();
    }

    public void OnExitZone() 
    {
        onTouchEnd.Invoke();
    }

    public void OnTouchStart()
    {
        isRaycastTouch = true;
    }

    public void OnTouchEnd()
    {
        isRaycastTouch = false;
    }

    void Trace(Vector2 touchPos)
    {
        // With raycast gating on, positions are ignored unless OnTouchStart was called more
        // recently than OnTouchEnd.
        if (isNeedRaycast && !isRaycastTouch) return;

        Vector2 pos = Vector2.zero;


        // The screen point becomes a point local to the canvas rectangle, applied as
        // anchoredPosition; obj then copies the marker's world position.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvas.transform as RectTransform, touchPos,
            canvas.worldCamera, out pos);

        tracedPoint.anchoredPosition = pos;

        if (obj != null)
        {
            obj.position = tracedPoint.position;
        }

        for (int i = 0; i < Input.touches.Length; i++)
        {
            Input.touches[i].phase = TouchPhase.Ended;
        }
    }

    void TraceCrossPlatform()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer)
        {
            Trace(Input.mousePosition);
        }
        else
        {
            // touchId is a fingerId, so the touch is looked up by fingerId rather than by index.
            foreach (Touch tt in Input.touches)
            {
                if (tt.fingerId == touchId)
                {
                    Trace(tt.position);
                    break;
                }
            }
        }
    }

    void Update()
    {
        // Any touch or a held left mouse button counts as input; with neither, the state drops to
        // false, which fires onTouchEnd once.
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                IsStayInZone = IsInZone(Input.mousePosition);
            }
            else
            {
                bool t = false;
                // The first touch inside the zone wins and its fingerId is kept; touches outside
                // are ignored.
                foreach (Touch tt in Input.touches)
                {
                    if(IsInZone(tt.position))
                    {
                        t = true;
                        touchId = tt.fingerId; 
                        break;
                    }
                }
                
                
                IsStayInZone = t;
                
            }
            
            if (IsStayInZone && isKeepTracingOnDrag)
            {
                TraceCrossPlatform();
            }
        }
        else
        {
            IsStayInZone = false;
        }
    }
}
