/*
 * Wobbles the object about world up by sin(elapsed) times frequency degrees on top of a base
 * rotation that is captured on each enable. When ReturnToInitialRotationOnEnable is set and the
 * object is enabled away from its start rotation, the base slerps back to the start over
 * ReturnToInitialRotationTime seconds.
 */
using UnityEngine;

public class RotateObjectPingPong : MonoBehaviour 
{
	public float frequency;
    public float ReturnToInitialRotationTime = 1.0f;
    public bool ReturnToInitialRotationOnEnable = false;

    private Quaternion initialRotation;
	private Quaternion enableRotation;
	private float timeDelta = 0.0f;

    private bool _rotationComeback;
    private float _comebackTime;

    public void ResetToInitialRotation()
    {
        transform.rotation = initialRotation;
        // Reruns OnEnable so the base is the start rotation again and the wobble timer restarts;
        // because the rotation now equals the start, no return is triggered.
        OnEnable();
    }

    void Start()
    {
        // Start runs after the first OnEnable, so the start rotation is only captured at that
        // later point.
        initialRotation = transform.rotation;
    }

    void OnEnable()
    {
        enableRotation = transform.rotation;

        timeDelta = 0;
        if(enableRotation != initialRotation && ReturnToInitialRotationOnEnable)
        {
            _rotationComeback = true;
            _comebackTime = 0f;
        }
    }

	void Update () 
	{
		timeDelta += Time.deltaTime;

		float factor = Mathf.Sin (timeDelta) * frequency;
		Quaternion rotation = enableRotation;
        if (_rotationComeback)
        {
            // Slerp clamps its fraction, so once the comeback time passes the limit the base stays
            // exactly at the start rotation; on that frame the comeback ends.
            rotation = Quaternion.Slerp(enableRotation, initialRotation, _comebackTime / ReturnToInitialRotationTime);
            if (_comebackTime >= ReturnToInitialRotationTime)
            {
                enableRotation = initialRotation;
                _rotationComeback = false;
            }
            _comebackTime += Time.deltaTime;
        }

        transform.rotation = Quaternion.AngleAxis(factor, Vector3.up) * rotation;
    }
}
