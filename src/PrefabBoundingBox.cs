/*
 * Holds a prefab's box size, which the trash placer reads for overlap checks; the gizmo draws the
 * box resting on the pivot.
 */
using UnityEngine;

public class PrefabBoundingBox : MonoBehaviour
{
	public Vector3 Size;

	public void OnDrawGizmosSelected()
	{
		Gizmos.matrix = Matrix4x4.TRS(base.transform.position, base.transform.rotation, base.transform.lossyScale);
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(new Vector3(0f, Size.y * 0.5f, 0f), Size);
	}
}
