/*
 * Spins the object each frame by a per-second rotation scaled by frame time.
 */
using UnityEngine;

public class CFX2_AutoRotate : MonoBehaviour
{
    public Vector3 speed = new Vector3 (0, 40, 0);

    void Update ()
    {
        transform.Rotate (speed * Time.deltaTime);
    }
}
