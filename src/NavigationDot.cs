/*
 * Animates a chapter dot between inactive (half alpha, 0.7 scale) and active (full alpha, full
 * scale) over 0.25 s.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NavigationDot : MonoBehaviour
{
    public Image CircleIcon;

    float animValue;
    bool isActive;

    public void SetActive(bool active)
    {
        // isActive starts false, so a first SetActive(false) does nothing and the dot keeps its
        // initial look.
        if (active != isActive)
        {
            isActive = active;
            float newValue = active ? 1 : 0;

            transform.DOKill();
            // Tweening from the stored animValue lets a reversed change continue from the current
            // look instead of jumping.
            DOTween.To(updateAnimVal, animValue, newValue, 0.25f).SetEase(Ease.InCubic).SetTarget(transform);
        }
    }

    void updateAnimVal(float animVal)
    {
        CircleIcon.color = new Color(1, 1, 1, 0.5f + 0.5f * animVal);
        var val = 0.7f + 0.3f * animVal;
        transform.localScale = new Vector2(val, val);
        animValue = animVal;
    }
}
