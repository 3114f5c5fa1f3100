/*
 * Drives a single arrow that fades in and turns toward a target. Each time the object is enabled,
 * the arrow's alpha is reset to 0 and a fade to full runs after StartDelay over ShowTime.
 * SetDelay, SetShowTime and SetColor therefore only affect a fade when they are called before
 * activation. Update turns the arrow toward the target every frame while one is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ChargeIndicatorArrow : MonoBehaviour
{
    public RectTransform Arrow;
    GameObject Target;
    public bool UseTargetDirectionInsteadOfTargetPosition = false;
    float ShowTime = 1.0f;
    
    private Image _arrowImage;
    private Color _targetColor;
    
    private float StartDelay = 0;

    void OnEnable()
    {
        if (_arrowImage == null)
        {
            _arrowImage = Arrow.GetComponent<Image>();
        }
        // This also zeroes the alpha of any colour set through SetColor, so the fade starts
        // invisible.
        ResetAlpha();
        StartCoroutine(StartFadeing(StartDelay));
    }

    void Update()
    {
        if (Target != null)
        {
            UpdateRotation();
        }
    }

    void ResetAlpha()
    {
        Color color = _arrowImage.color;
        color.a = 0f;
        _arrowImage.color = color;
    }
    
    IEnumerator StartFadeing(float StartDelay)
    {
        // Uses scaled time, so the delay stretches when timeScale is below 1.
        yield return new WaitForSeconds(StartDelay);
        _arrowImage.DOFade(1f, ShowTime).SetEase(Ease.OutExpo).SetLoops(1);
    }

    public void SetTarget(GameObject TargetObject)
    {
        Target = TargetObject;
    }

    public void SetDelay(float Delay)
    {
        StartDelay = Delay;
    }

    public void SetShowTime(float Time)
    {
        ShowTime = Time;
    }

    public void SetColor(Color color)
    {
        _targetColor = color;
        if (_arrowImage == null)
        {
            _arrowImage = Arrow.GetComponent<Image>();
        }
        _arrowImage.color = color;
    }

    /// <summary>
    /// Moves the arrow along its local y, which sets its spacing along the indicator.
    /// </summary>
    public void SetPositionOffset(float offset)
    {
        Vector3 position = Arrow.gameObject.transform.localPosition;
        position.y = offset;
        Arrow.gameObject.transform.localPosition = position;
    }

    void UpdateRotation()
    {
        if (Target != null)
        {
            if (UseTargetDirectionInsteadOfTargetPosition)
            {
                // A point 1000 units along the direction gives the same look direction as the
                // other branch.
                Vector3 DirectionPoint = gameObject.transform.position + (Target.transform.position - gameObject.transform.position).normalized * 1000;
                transform.rotation = Quaternion.LookRotation(DirectionPoint - transform.position);
            }
            else
            {
                transform.rotation = Quaternion.LookRotation(Target.gameObject.transform.position - transform.position);
            }

            // Overrides both branches: the arrow lies flat (pitch 90) and keeps only the yaw read
            // from Arrow's world rotation. That yaw follows the rotation set just above when Arrow
            // is a child of this transform.
            transform.rotation = Quaternion.Euler(90, Arrow.transform.eulerAngles.y, 0);
        }
    }
}
