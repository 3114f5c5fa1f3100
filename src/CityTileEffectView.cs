/*
 * Displays a tile effect by showing its render texture at native size, and keeps the effect
 * definition in a public field hidden from the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityTileEffectView : MonoBehaviour
{
    [SerializeField]
    RawImage image;

    [HideInInspector]
    public CityMapTileEffect effectDefinition;

    public void SetEffectDefinition(CityMapTileEffect effectDefinition)
    {
        this.effectDefinition = effectDefinition;
        image.texture = effectDefinition.renderTexture;
        image.SetNativeSize();
    }
}
