/*
 * Sets the camera's orthographic size to ten times the screen aspect, for example 1920 / 1080 * 10
 * ≈ 17.78.
 */
using UnityEngine;

public class InitOrtographicSize : MonoBehaviour
{
    public void Start()
    {
        GetComponent<Camera>().orthographicSize = Screen.width / ((float)Screen.height) * 10f;
    }
}
