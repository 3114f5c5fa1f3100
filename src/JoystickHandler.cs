/*
 * Turns pointer positions from JoystickPlacer into stickDirection, a unit vector or zero, and
 * offsets the inner circle to show it. Alpha is tweened with DOTween from 0.4 when idle up to 1
 * while the stick is touched, and back down on release.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class JoystickHandler : MonoBehaviour
{
    public Vector2 stickDirection;

    private Image _joystickImage;
    private Image _joystickInnerCircle;

    private Vector2 currentMove = Vector2.zero;

    private float minAlphaValue = 0.4f;

    private Camera uiCamera;

    private float deltaChange;
    private bool keysInUse;

    private void Start() {
        uiCamera = LevelController.Instance.uiCamera;

        _joystickImage = GetComponent<Image>();
        _joystickInnerCircle = transform.GetChild(0).GetComponent<Image>();

        stickDirection = Vector2.zero;
        setAlpha(minAlphaValue);
    }

    void setAlpha(float alpha) {
        _joystickImage.color = new Color(1, 1, 1, alpha);
        _joystickInnerCircle.color = new Color(1,1,1,alpha);
    }
    
    float getAlpha() {
        return _joystickImage.color.a;
    }
    
    void setAlphaTween(float alpha, float time) {
        _joystickImage.color = new Color(_joystickImage.color.r, _joystickImage.color.b, _joystickImage.color.g, getAlpha() + 0.001f); // A hack? we need to lerp from some start value.
        transform.DOKill ();
        // DOKill stops any earlier tween aimed at this transform, so fade-in and fade-out never
        // run at the same time.
        DOTween.To(setAlpha, getAlpha(), alpha, time).SetEase (Ease.OutExpo).SetTarget (transform);
    }

    public void OnDrag(Vector2 pointerPosition) {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_joystickImage.rectTransform, pointerPosition, uiCamera, out pos);
        
        // Converts the local point to a value measured from the rect's centre, with the sign
        // adjusted for the pivot.
        stickDirection.x = (_joystickImage.rectTransform.pivot.x == 1f) ? pos.x * 2 + 1 : pos.x * 2 - 1;
        stickDirection.y = (_joystickImage.rectTransform.pivot.y == 1f) ? pos.y * 2 + 1 : pos.y * 2 - 1;

        // Dead zone: anything within 20 units of the centre gives a zero direction and leaves the
        // inner circle where it was.
        if (stickDirection.sqrMagnitude > 400) {

            // The offset is capped at 0.4 of the rect size; for example, with a width of 200 and a
            // magnitude of 100, the scale is 0.2, which moves the circle 40 units.
            float _clampedMagnitude = Mathf.Clamp(0.4f * (stickDirection.magnitude / _joystickImage.rectTransform.sizeDelta.x), 0, 0.4f);
            stickDirection.Normalize();
            _joystickInnerCircle.rectTransform.anchoredPosition = new Vector2(stickDirection.x * _joystickImage.rectTransform.sizeDelta.x, stickDirection.y * _joystickImage.rectTransform.sizeDelta.y) * _clampedMagnitude;
        }
        else {
            stickDirection = Vector2.zero;
        }
        

        if (getAlpha() <= minAlphaValue) {
            setAlphaTween(1f, 0.5f);
        }
    }

    public void OnPointerDown(Vector2 pointerPosition) {
        OnDrag (pointerPosition);
        
        if (getAlpha() < 1f) 
            setAlphaTween(1f, 0.5f);

    }

    public void OnPointerUp(Vector2 pointerPosition) {
        stickDirection = Vector2.zero;
        _joystickInnerCircle.rectTransform.anchoredPosition = Vector2.zero;
        
        if (getAlpha() > minAlphaValue) {
            setAlphaTween(minAlphaValue, 1f);
        }
    }
    
    
    public void OnDisable () {
        stickDirection = Vector2.zero;
    }
}
