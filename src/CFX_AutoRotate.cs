/*
 * Rotates the object either by a per-second amount each frame, or to an absolute angle given by
 * elapsed time since the start of play.
 */
using UnityEngine;

public class CFX_AutoRotate : MonoBehaviour
{
    public Space space = Space.Self;
    public Vector3 rotation;
    public bool constantGlobalRotation = false;
    public bool unscaledTime = false;
    Quaternion initialRotation;
    
    void Awake()
    {
        initialRotation = transform.localRotation;
    }
    
    void Update ()
    {
        //global
        if(constantGlobalRotation)
        {   
            float t = unscaledTime ?  Time.unscaledTime : Time.time;
            // Resetting to the start pose first makes the angle depend only on time. With
            // rotation.y of 90 at t = 2 the object sits 180° from its start, whatever the frame
            // rate.
            transform.localRotation = initialRotation;
            transform.Rotate(rotation*t, space);
            return;
        }
        
        //not global
        float dt = unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        transform.Rotate(rotation*dt, space);
    }
}
