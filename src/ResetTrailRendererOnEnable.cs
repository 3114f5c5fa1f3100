/*
 * Clears the attached TrailRenderer whenever this object is enabled, dropping stale trail points.
 */
using UnityEngine;

public class ResetTrailRendererOnEnable : MonoBehaviour
{
    protected virtual void OnEnable()
    {
        GetComponent<TrailRenderer>().Clear();
    }
}
