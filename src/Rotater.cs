/*
 * Spins the object every frame by rotateSpeed degrees per second.
 */
using UnityEngine;

public class Rotater : MonoBehaviour
{
    public Vector3 rotateSpeed = Vector3.forward;

    void Update()
    {
        transform.Rotate(rotateSpeed * Time.deltaTime);
    }
}
