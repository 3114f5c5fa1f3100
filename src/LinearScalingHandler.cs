/*
 * Changes the transform's local scale on every physics step, after resetting it to startScale on
 * enable. In time mode it lerps from startScale to endScale over scalingTime seconds and then
 * holds at endScale, because Lerp clamps its factor at 1. Otherwise it adds scalingSpeed per
 * second to every axis with no limit.
 */
using UnityEngine;

public class LinearScalingHandler : MonoBehaviour
{
    public float scalingSpeed = 3f;
    public bool UseScalingTimeInsteadOfSpeed;
    [Tooltip("Will scale Fro startscale to endscale for specified scalingTime")]
    public float scalingTime =1;
    public Vector3 startScale;
    [Tooltip("For ScalingTime only")]
    public Vector3 endScale;
    private float scaleTime;
    void OnEnable()
    {
        resetScale();
        scaleTime = 0.0f;
    }

    protected virtual void FixedUpdate()
    {
        scale();
    }

    void resetScale()
    {
        transform.localScale = startScale;
    }

    void scale()
    {
        Vector3 newScale = transform.localScale;
        if (UseScalingTimeInsteadOfSpeed)
        {
            // Example: a scalingTime of 2 with a fixed step of 0.02 adds 0.01 per step, so the
            // scale reaches endScale after 100 steps.
            scaleTime += Time.fixedDeltaTime/scalingTime;
            newScale = Vector3.Lerp(startScale, endScale, scaleTime);
        }
        else
        {
            newScale += Vector3.one * scalingSpeed * Time.fixedDeltaTime;
        }

        transform.localScale = newScale;
    }
}
