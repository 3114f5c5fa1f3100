/*
 * Deactivates its own GameObject as soon as it first awakes.
 */
using UnityEngine;

public class DisableOnAwake : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }
}
