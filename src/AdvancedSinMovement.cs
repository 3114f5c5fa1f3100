/*
 * Moves the object around the local position captured at start. Each axis gets its own sine wave
 * with its own amplitude, period in seconds and time shift.
 */
using UnityEngine;

public class AdvancedSinMovement : MonoBehaviour
{
	public Vector3 MaxPositionOffset;

	public float XSinePeroid;
	public float YSinePeroid;
	public float ZSinePeroid;

	public float XTimeOffset;
	public float YTimeOffset;
	public float ZTimeOffset;

	Vector3 initialPosition;
	float XactualPeroid;
	float YactualPeroid;
	float ZactualPeroid;

	protected virtual void Start()
	{
		ResetInitialPosition();
	}

	public void ResetInitialPosition()
	{
		initialPosition = gameObject.transform.localPosition;
	}

	protected virtual void OnEnable()
	{
		// A zero stored position counts as not yet captured, so the first enable skips the snap,
		// and so does an object that starts at the origin.
		if(initialPosition != Vector3.zero)
		{
			updatePosition();
		}

		// Converts each period in seconds to an angular speed. A period of 2 gives π per second,
		// so that axis hits its full offset at t = 0.5. A period of 0 makes the factor infinite.
		XactualPeroid = 2 * Mathf.PI / XSinePeroid;
		YactualPeroid = 2 * Mathf.PI / YSinePeroid;
		ZactualPeroid = 2 * Mathf.PI / ZSinePeroid;
	}

	protected virtual void Update()
	{
		updatePosition();
	}

	private void updatePosition()
	{
		transform.localPosition = initialPosition + new Vector3(MaxPositionOffset.x * Mathf.Sin((Time.time + XTimeOffset) * XactualPeroid),
															 MaxPositionOffset.y * Mathf.Sin((Time.time + YTimeOffset) * YactualPeroid),
															 MaxPositionOffset.z * Mathf.Sin((Time.time + ZTimeOffset) * ZactualPeroid));
	}
} 
