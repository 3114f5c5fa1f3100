/*
 * Creates a screen-sized render texture in Awake, points the camera's output at it and shows it
 * through the RawImage, so that camera's view appears inside the UI. The size is fixed when Awake
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuntimeRenderTexture : MonoBehaviour
{
    public RenderTexture tempTexture;
    public Camera RenderCamera;
    public RawImage outPutImage;
    
    private void Awake()
    {
        var width = Screen.width;
        var height = Screen.height;
        tempTexture = new RenderTexture(width, height, 16, RenderTextureFormat.ARGB32);
        RenderCamera.targetTexture = tempTexture;
        outPutImage.texture = tempTexture;
    }

    private void Update()
    {
    }
    private void OnDisable()
    {   
    }
}
