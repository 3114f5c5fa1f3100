/*
 * Shakes the main camera through its CameraFollow when this object is enabled or, if
 * shakeOnDisable is set, when it is disabled instead.
 */
using UnityEngine;


public class ShakeCameraFX : MonoBehaviour
{
    public float shakeTime = 0.25f;
    public float shakeAmount = 2.0f;
    public bool shakeOnDisable = false;

	void OnEnable ()
    {
        if (!shakeOnDisable)
        {
            doShake();
        }
	}

    void OnDisable()
    {
        if (shakeOnDisable)
        {
            doShake();
        }
    }

    void doShake()
    {
        Camera cameraToShake = LevelController.Instance.mainCamera;

        // Skips the shake when there is no camera, when the camera has no CameraFollow, or when it
        // is inactive.
        if (cameraToShake && cameraToShake.GetComponent<CameraFollow>() && cameraToShake.isActiveAndEnabled)
        {
            cameraToShake.GetComponent<CameraFollow>().shake(shakeTime, shakeAmount);
        }
    }

}
