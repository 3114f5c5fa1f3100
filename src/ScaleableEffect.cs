/*
 * Scales this object relative to the local scale captured in Awake. It reapplies the last
 * requested factor whenever it is enabled and restores the captured scale when disabled.
 */
using UnityEngine;

public class ScaleableEffect : MonoBehaviour
{

    Vector3 _initialScale;

    private void Awake()
    {
        _initialScale = transform.localScale;
    }

    private void OnEnable()
    {
        setScale(_scale);
    }

    private void OnDisable()
    {
        // Reset scale to prevent Transform hierarchy non-sense...
        transform.localScale = _initialScale;
    }

    float _scale = 1;
    public void setScale(float scale)
    {
        _scale = scale;
        transform.localScale = _initialScale * _scale;
    }
}
