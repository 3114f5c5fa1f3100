/*
 * Shows an aim indicator that fades in with a DOTween alpha tween and redraws it every LateUpdate
 * while it is visible; subclasses supply the alpha access and the drawing. Callers set the weapon
 * range and the range factor first, then can-shoot, distance and direction, and call Show and
 * Hide. When the fade-in ends, the alpha can optionally yoyo forever between its current value and
 * AlphaLoopMinValue. Hide kills the tween and resets the distance and direction.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public abstract class AimIndicator : MonoBehaviour
{
    [Header("Settings"), Tooltip("Aiming distance always shown at max range")]
    public bool StaticDistance;
    public float WeaponRangeToIndicatorRangeFactor = 1.5f;
    public float ShowTime = 1f;
    public float MaxAlpha = 0.25f;
    /// <summary>
    /// The default of -1 fails the loop check in AlphaLooping, so no loop runs until this is set to
    /// a value from 0 up to below MaxAlpha.
    /// </summary>
    public float AlphaLoopMinValue = -1f;
    public float AlphaLoopTime;
    
    protected float _weaponRange = 8f;
    protected Tweener _tweener;
    protected float _distance;
    protected Vector3 _direction;
    protected bool _canShoot;
    protected bool _isVisible;

    protected abstract void SetAlpha(float value);
    
    protected abstract float GetAlpha();

    /// <summary>
    /// Starts fully transparent, so the first Show fades in from 0.
    /// </summary>
    private void Start() => SetAlpha(0f);

    public void SetWeaponRange(float range)
    {
        _weaponRange = range;
    }

    public void SetWeaponRangeToIndicatorRangeFactor(float rangeToIndicatorRange)
    {
        WeaponRangeToIndicatorRangeFactor = rangeToIndicatorRange;
    }

    public void SetCanShoot(bool state)
    {
        _canShoot = state;
    }
    
    /// <summary>
    /// Reads the current range and factor, so set those before calling this. Example: value 0.5,
    /// range 8, factor 1.5 gives 6; with StaticDistance the value counts as 1, giving 12.
    /// </summary>
    public void SetDistance(float value) => _distance = (StaticDistance ? 1f : value) * _weaponRange * WeaponRangeToIndicatorRangeFactor;
    
    public void SetDirection(Vector3 direction) => _direction = direction;

    public void Show()
    {
        _isVisible = true;
        // While any tween reference is kept, including a finished fade or a running loop, Show
        // only sets the visible flag and does not restart the fade.
        if (_tweener != null) return;
        // Fades from the current alpha rather than from 0, so a partly faded indicator continues
        // smoothly.
        _tweener = DOTween.To(SetAlpha, GetAlpha(), MaxAlpha, ShowTime).OnComplete(AlphaLooping);
    }

    private void AlphaLooping()
    {
        // looping animation only if loop min value is more that 0 (and less than MaxAlpha), and loop time is more than 0
        if (AlphaLoopMinValue >= 0 && AlphaLoopMinValue < MaxAlpha && AlphaLoopTime > 0)
        {
            // Loops -1 means infinite; Yoyo swings back and forth, e.g. between 0.25 and 0.1 every
            // AlphaLoopTime seconds.
            _tweener = _tweener = DOTween.To(SetAlpha, GetAlpha(), AlphaLoopMinValue, AlphaLoopTime).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void Hide()
    {
        _direction = Vector3.zero;
        _distance = 0f;
        // Kill(false) stops the tween without jumping to its end, so OnComplete does not fire and
        // no loop starts after Hide.
        _tweener.Kill(false);
        _tweener = null;
        HideIndicator();
        _isVisible = false;
    }

    private void LateUpdate()
    {
        if (!_isVisible) return;
        DrawIndicator();
    }

    protected abstract void HideIndicator();
    
    protected abstract void DrawIndicator();
}
