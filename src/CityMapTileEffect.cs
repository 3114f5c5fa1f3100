using static Map3DEffects;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// A ScriptableObject with a city map tile effect definition.
/// Multiple city tile views will refer to this object,
/// then use its parameters to make and show a certain effect type.
/// </summary>
[CreateAssetMenu(
        fileName = "CityMapTileEffect",
        menuName = "Config/City/CityMapTileEffect")]
public class CityMapTileEffect : ScriptableObject
{
    /// <summary>
    /// Editing position in the inspector moves every scene view using this asset at once.
    /// </summary>
    [OnValueChanged("OnPositionChanged")]
    public Vector2Int position;
    public MapEffect effect;
    public RenderTexture renderTexture;

    private void OnPositionChanged()
    {
        // Searches all loaded objects on each change, so it stays an editor-time helper.
        var views = FindObjectsOfType<CityTileEffectView>();
        for (int i = 0; i < views.Length; i++)
        {
            var view = views[i];
            if (view.effectDefinition == this)
            {
                var viewTransform = view.transform as RectTransform;
                viewTransform.anchoredPosition = view.effectDefinition.position;
            }
        }
    }
}
