/*
 * Places the tutorial's 3D hand, drawn by handCam, over either a world point or a UI element. Both
 * paths pass through viewport coordinates: the source camera converts the point to viewport space,
 * handCam converts it back to world space, and handOffset is added. A world target is kept in
 * _worldPosition and reapplied every LateUpdate, so the hand follows it as the main camera moves.
 * Placing or tweening onto a UI element clears it.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialHandHandler : MonoBehaviour
{

    public Camera uiCamera, handCam;
    public GameObject handRoot, handModel;
    public Vector3 handOffset;

    /// <summary>
    /// Null means the hand follows a UI element; a value means LateUpdate keeps re-projecting this
    /// world point.
    /// </summary>
    private Vector3? _worldPosition;

    public void setWorldPosition(Vector3 pos)
    {
        handModel.SetActive(true);

        _worldPosition = pos;

        Vector3 worldViewPort = CameraMain.main.WorldToViewportPoint(pos);

        handRoot.transform.position = handCam.ViewportToWorldPoint(worldViewPort) + handOffset;
    }

    public void setUIPosition(GameObject uiItem, bool hideHand)
    {
        handModel.SetActive(true);

        // hideHand hides handRoot, yet handModel is still set active above.
        if (hideHand)
            handRoot.SetActive(false);
        else
            handRoot.SetActive(true);
        
        _worldPosition = null;
        handRoot.transform.position = getTargetPosition(uiItem) + handOffset;
    }

    public Tween SlideHand(Vector3 offset, float slideDuration, Ease easeType)
    {
        // Tweens forever, back and forth between the current position and position plus offset;
        // the caller keeps the returned Tween to stop it.
        return handRoot.transform.DOMove(handRoot.transform.position + offset, slideDuration).SetEase(easeType).SetLoops(-1, LoopType.Yoyo);
    }

    public void TweenUIPosition(GameObject uiTargetItem, Vector2 relativeOffset)
    {
        _worldPosition = null;
        // Clears world tracking first so LateUpdate does not override the 0.3 second OutSine move.
        handRoot.transform.DOMove(getTargetPosition(uiTargetItem, relativeOffset) + handOffset, 0.3f).SetEase(Ease.OutSine);
    }

    private Vector3 getTargetPosition(GameObject uiTargetItem)
    {
        return getTargetPosition(uiTargetItem, Vector2.zero);
    }

    private Vector3 getTargetPosition(GameObject uiTargetItem, Vector2 relativeOffset)
    {
        // calc hand position
        RectTransform t = uiTargetItem.GetComponent<RectTransform>();
        // relativeOffset is a fraction of the rect size. For example, (0.5, 0) on a 200×80 rect
        // gives (100, 0), moving the point from the centre to the right edge.
        Vector2 offsetVector = new Vector2(t.rect.size.x * relativeOffset.x, t.rect.size.y * relativeOffset.y);
        // From Screen point to world for the hand cam
        Vector3 uiWorldViewPort = uiCamera.WorldToViewportPoint(t.TransformPoint(t.rect.center + offsetVector));
        // Converts the UI point from uiCamera's viewport into handCam's world space.
        return handCam.ViewportToWorldPoint(uiWorldViewPort);
    }

    public void playDoubleTap()
    {
        // Plays the double tap state directly on handRoot's Animator.
        handRoot.GetComponent<Animator>().Play("IDLE_DOUBLE_TAP");
    }


    protected virtual void LateUpdate()
    {
        // A world position stays in effect until a UI placement clears it.
        if (_worldPosition != null)
            setWorldPosition(_worldPosition.Value);
    }
}
