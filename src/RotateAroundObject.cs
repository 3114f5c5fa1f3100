/*
 * Swings the object's yaw and x position sinusoidally around the pose cached in Awake. The x and z
 * angles stay fixed, and the cached y angle is replaced rather than offset.
 */
using UnityEngine;

public class RotateAroundObject : MonoBehaviour 
{
	public float rotationSpeed;
	public float maxRotation;
	public float translationSpeed;
	public float maxTranslation;

	private Vector3 cachedRot;
	private Vector3 cachedPos;

	void Awake () 
	{
		cachedRot = new Vector3 (transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
		cachedPos = new Vector3 (transform.position.x, transform.position.y, transform.position.z);
	}
	
	void Update () 
	{
		transform.rotation = Quaternion.Euler (cachedRot.x, maxRotation * Mathf.Sin (Time.time * rotationSpeed) * -1, cachedRot.z);
        Vector3 PositionData = new Vector3(cachedPos.x + maxTranslation, cachedPos.y, cachedPos.z);
        // The added and subtracted maxTranslation cancel out, so x is start plus maxTranslation
        // times the sine; with maxTranslation 2 it moves between start minus 2 and start plus 2.
        PositionData.x += maxTranslation * Mathf.Sin (Time.time * translationSpeed) - maxTranslation;
        transform.position = PositionData;
	}
}
