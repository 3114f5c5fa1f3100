/*
 * Computes the quality settings when this object awakes.
 */
using UnityEngine;

public class CameraSettings : MonoBehaviour
{
    void Awake()
    {
        QualityManager.CalculateQualitySettings();
    }
}
