/*
 * Adds a weave to LinearMovementHandler. Every frame, Update rotates _direction about Y by a sine
 * angle of up to Amplitude degrees and moves by speed along it. This runs in addition to the base
 * class's FixedUpdate step.
 */
using UnityEngine;

// Any gameObject will need either LinearMovementHandler or HomingMissileMovementHandler in order to move
public class SineMovementHandler : LinearMovementHandler
{
    [Header("Sine Movement Variables")]
    [Tooltip("This varaiable means how much in degress your forward vector will be rotated in plus and negative")]
    public float Amplitude = 60;
    [Tooltip("Amplitude in seconds")]
    public float Interval = 0.5f;


    void Update()
    {
        if (Amplitude > 0)
        {
            // The angle is clamped to ±90 degrees, and one full swing takes Interval seconds, so
            // 0.5 gives two swings per second.
            float angle = Mathf.Clamp(Mathf.Sin(Time.time * Mathf.PI * 2 / Interval) * Amplitude,-90, 90);
            Quaternion normalizedAngleRotation = Quaternion.Euler(0, angle, 0);
            Vector3 MovementDirection =  normalizedAngleRotation * _direction;
            
            Vector3 newPosition = transform.position + (speed * Time.deltaTime * MovementDirection);
            transform.position = newPosition;
        }
        else
        {
            transform.position = transform.position + (speed * Time.deltaTime * _direction);
        }
      
    }
}
