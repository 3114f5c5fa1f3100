/*
 * Tilts the object on its X and Y axes from the gyroscope's rotation rate. Each frame the tilt
 * eases toward a sine-shaped target angle.
 */
using UnityEngine;

public class GyroRotation : MonoBehaviour
{
    public float XStrength = -3f;
    public float YStrength = -6f;
    private Vector3 actualEuler;
    private bool initialized;
    
    protected virtual void Start()
    {
        Input.gyro.enabled = true;
        Input.gyro.updateInterval = 0.1f;
    }

    protected virtual void Update()
    {
        //Apply device rotation to object rotation,
        Quaternion attitude = GyroAttitude();
        // Dividing by 180 and multiplying by 2π makes the sine run two cycles over 0–360 degrees.
        // For example, 45 degrees gives sin(π/2) = 1, which is -3 with the default XStrength.
        Vector3 newEuler = new Vector3(Mathf.Sin((attitude.eulerAngles.x / 180f) * Mathf.PI * 2) * XStrength,
                                       Mathf.Sin((attitude.eulerAngles.y / 180f) * Mathf.PI * 2) * YStrength, 0);
        
        if (!initialized)
        {
            // Initialize actual rotation to replace Unity's zero rotation at the beginning.
            initialized = true;
            actualEuler = newEuler;
        }

        // Uses unscaled time, so the easing continues while timeScale is zero. At 60 fps the
        // factor 3 closes about 5% of the gap each frame.
        actualEuler = Vector3.Lerp(actualEuler, newEuler, Time.unscaledDeltaTime * 3);
        transform.eulerAngles = actualEuler;
    }

    private static Quaternion GyroAttitude()
    {
        return Quaternion.Euler(Input.gyro.rotationRate * 20);
    }
}
