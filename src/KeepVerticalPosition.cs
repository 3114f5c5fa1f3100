/*
 * Each frame, snaps the object's world Y back to TargetYPosition when it drifts more than 0.0001.
 */
using UnityEngine;

public class KeepVerticalPosition : MonoBehaviour
{
	public float TargetYPosition;

	protected virtual void Update()
	{
		if (Mathf.Abs(transform.position.y - TargetYPosition) > 0.0001f)
		{
			transform.position = new Vector3(transform.position.x, TargetYPosition, transform.position.z);
		}
	}
}
