/*
 * Spins the flash to a random yaw each time it is enabled.
 */
using UnityEngine;

public class MuzzleFlash : MonoBehaviour
{
	private void OnEnable()
	{
		transform.Rotate(0.0f, Random.Range(0.0f, 360.0f), 0.0f);
	}
}
