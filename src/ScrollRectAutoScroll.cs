using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls the sibling ScrollRect slowly downward each frame until it reaches the bottom.
/// </summary>
public class ScrollRectAutoScroll : MonoBehaviour
{
    [Tooltip("Fraction of whole rect per second")]
    public float scrollSpeed;

    private ScrollRect _scrollRect;

    /// <summary>
    /// Gets the reference to the scroll rect.
    /// </summary>
    private void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();
    }

    /// <summary>
    /// Is called each frame.
    /// </summary>
    private void Update()
    {
        // Stops short of 0 instead of clamping, so the last step that would overshoot is skipped
        // and the position stays slightly above the bottom.
        if (_scrollRect.verticalNormalizedPosition - (scrollSpeed * Time.deltaTime) > 0f)
        {
            _scrollRect.verticalNormalizedPosition -= scrollSpeed * Time.deltaTime;
        }
    }

    /// <summary>
    /// Makes this instance scroll to the top of the scroll rect's content when the script component is enabled.
    /// </summary>
    private void OnEnable()
    {
        // The first OnEnable runs before Start has fetched the ScrollRect, so the reset is skipped
        // then; the rect is assumed to start at the top anyway.
        if (_scrollRect)
        {
            _scrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
