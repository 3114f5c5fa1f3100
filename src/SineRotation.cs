/*
 * Swings the local rotation around its starting Euler angles by MaxRotationOffset, scaled by a
 * sine with a period of SinePeroid seconds.
 */
using UnityEngine;

public class SineRotation : MonoBehaviour
{
    public Vector3 MaxRotationOffset;
    public float SinePeroid;
    
    private Vector3 initialRotation;
    private float actualPeroid;
    
    protected virtual void Start()
    {
        initialRotation = this.transform.localRotation.eulerAngles;

        // 2π/SinePeroid turns the period into angular speed; for example, 4 seconds gives about
        // 1.57 radians per second.
        actualPeroid = Mathf.PI*2f / SinePeroid;
    }
    
    protected virtual void Update()
    {
        transform.localRotation = Quaternion.Euler(
                                                initialRotation + MaxRotationOffset * Mathf.Sin(Time.time * actualPeroid)
                                                );
    }
}
