/*
 * Shows a countdown fill that follows a world object in UI space and destroys itself when the time
 * runs out. Callers set the duration and owner, then call StartCounting. Each Update shrinks
 * TimerFill from full to empty, and each LateUpdate maps the owner's position through the main
 * camera's viewport into the UI camera, raised by OffsetY. The element deactivates itself when its
 * owner is missing or inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class DurationElement : MonoBehaviour
{
    public Image TimerFill;
    public float OffsetY;

    private GameObject owner;
    private Canvas parentCanvas;
    private RectTransform rect;
    private float duration;
    private float startTimestamp;
    private bool counting;

    private void Start()
    {
        rect = GetComponent<RectTransform>();
        parentCanvas = Utils.findParentCanvas(gameObject);
    }

    protected virtual void LateUpdate()
    {
        if (owner == null || !owner.activeSelf)
        {
            gameObject.SetActive(false);
            return;
        }

        Vector3 ownerPositionInViewPort = CameraMain.main.WorldToViewportPoint(owner.transform.position);

        // Subtracting 0.5 recentres the point on the middle of the screen. For example, an owner
        // at viewport (0.75, 0.5) becomes (0.25, 0).
        ownerPositionInViewPort.x -= 0.5f;
        ownerPositionInViewPort.y -= 0.5f;

        Vector3 screenToPointPosition = LevelController.Instance.uiCamera.ViewportToScreenPoint (ownerPositionInViewPort);
        // Dividing by the canvas scale factor turns pixels into canvas units.
        screenToPointPosition /= parentCanvas.scaleFactor;

        screenToPointPosition.y += OffsetY;
        rect.anchoredPosition = screenToPointPosition;

    }

    private void Update()
    {
        if(counting)
        {
            // A zero duration destroys the object on the first counting frame.
            if (Time.time - startTimestamp < duration)
            {
                // The fill runs from 1 down to 0. For example, with duration 4 and 1 s elapsed,
                // the fill is 0.75.
                TimerFill.fillAmount = (duration - (Time.time - startTimestamp)) / duration;
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    public void SetDuration(float duration)
    {
        this.duration = duration;
    }

    public void StartCounting()
    {
        gameObject.SetActive(true);
        startTimestamp = Time.time;
        counting = true;
    }

    /// <summary>
    /// Refills the countdown to full without changing the duration.
    /// </summary>
    public void refreshStartTimestamp()
    {
        startTimestamp = Time.time;
    }

    public void assignOwner(GameObject obj)
    {
        owner = obj;
    }
}
