/*
 * Draws an editor wire box of Size in DrawColor around this object while it is selected.
 */
using UnityEngine;

public class DebugGizmoBox : MonoBehaviour
{
    public Color DrawColor;
    public Vector3 Size;

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = DrawColor;
        Gizmos.DrawWireCube(transform.position, Size);
    }
}
