/*
 * Swings the local rotation around the Euler angles captured on first enable. Each axis adds a
 * sine offset in degrees with its own period.
 */
using UnityEngine;

public class AdvancedSinRotation : MonoBehaviour
{
	public Vector3 MaxRotationOffset;

	public float XSinePeroid;
	public float YSinePeroid;
	public float ZSinePeroid;

	Vector3 initialRotation;
	float XactualPeroid;
	float YactualPeroid;
	float ZactualPeroid;

	protected virtual void OnEnable()
	{
		// The rotation is captured only while the stored angles are zero, so later enables keep
		// the first capture.
		if(initialRotation == Vector3.zero)
		{
			initialRotation = transform.localRotation.eulerAngles;
		}
		XactualPeroid = 2 * Mathf.PI / XSinePeroid;
		YactualPeroid = 2 * Mathf.PI / YSinePeroid;
		ZactualPeroid = 2 * Mathf.PI / ZSinePeroid;
	}

	protected virtual void Update()
	{
		// Offsets are added in Euler degrees. A MaxRotationOffset.x of 30 swings pitch between -30
		// and +30 around the start angle.
		transform.localRotation = Quaternion.Euler(initialRotation + new Vector3(MaxRotationOffset.x * Mathf.Sin(Time.time * XactualPeroid),
															 MaxRotationOffset.y * Mathf.Sin(Time.time * YactualPeroid),
															 MaxRotationOffset.z * Mathf.Sin(Time.time * ZactualPeroid)));
	}
} 
