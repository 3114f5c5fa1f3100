/*
 * On Awake, nudges local position, rotation and scale by independent random amounts per axis, each
 * within plus or minus its maximum.
 */
using UnityEngine;

public class RandomPositionRotationOffset : MonoBehaviour
{
	public Vector3 PositionMaxOffset;

	public Vector3 RotationMaxOffset;

	public Vector3 ScaleMaxOffset;

	public void Awake()
	{
		base.transform.localPosition += new Vector3(Random.Range(0f - PositionMaxOffset.x, PositionMaxOffset.x), Random.Range(0f - PositionMaxOffset.y, PositionMaxOffset.y), Random.Range(0f - PositionMaxOffset.z, PositionMaxOffset.z));
		// Rotate adds to the current rotation in local space.
		base.transform.Rotate(new Vector3(Random.Range(0f - RotationMaxOffset.x, RotationMaxOffset.x), Random.Range(0f - RotationMaxOffset.y, RotationMaxOffset.y), Random.Range(0f - RotationMaxOffset.z, RotationMaxOffset.z)));
		// A scale of 1 with a maximum of 0.2 ends between 0.8 and 1.2.
		base.transform.localScale += new Vector3(Random.Range(0f - ScaleMaxOffset.x, ScaleMaxOffset.x), Random.Range(0f - ScaleMaxOffset.y, ScaleMaxOffset.y), Random.Range(0f - ScaleMaxOffset.z, ScaleMaxOffset.z));
	}
}
