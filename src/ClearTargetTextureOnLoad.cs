using UnityEngine;

/// <summary>
/// Sits on a prefab rendered to texture: once loaded, its cameras stop drawing into the texture
/// saved with the asset, until setTargetTexture gives them the one to use.
/// </summary>
public class ClearTargetTextureOnLoad : MonoBehaviour
{
    private void Awake()
    {
        setTargetTexture(null);
    }

    public void setTargetTexture(RenderTexture renderTexture)
    {
        foreach (Camera renderCamera in GetComponentsInChildren<Camera>(true))
        {
            renderCamera.targetTexture = renderTexture;
        }
    }
}
