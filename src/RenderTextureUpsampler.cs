/*
 * Holds an Inspector-set render texture target size, 2048 by default.
 */
using UnityEngine;

public class RenderTextureUpsampler : MonoBehaviour
{
    [Header("Windows build settings")]
    public float renderTextureTargetSize = 2048.0f;
}
