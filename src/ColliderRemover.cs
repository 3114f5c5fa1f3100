/*
 * Runs once at Start: removes every collider on the object when its local y scale is below
 * scaleThreshold, then removes itself.
 */
using UnityEngine;

public class ColliderRemover : MonoBehaviour
{
    public float scaleThreshold = 1.5f;
    private void Start()
    {
        var colliders = GetComponents<Collider>();
        if (colliders.Length != 0 && transform.localScale.y < scaleThreshold)
        {
            for (int i = colliders.Length - 1; i >= 0; i--)
            {
                Destroy(colliders[i]);
            }
        }
        Destroy(this);
    }
}
