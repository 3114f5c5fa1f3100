/*
 * Asset describing a tile type: a sprite and effect list for the destroyed state, another pair for
 * the rebuilt state, and an HQ flag.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "CityTileTypeDefinition", menuName = "Config/City/CityTileTypeDefinition")]
public class CityTileTypeDefinition : ScriptableObject
{
    [Sirenix.OdinInspector.PreviewField(Height = 200)]
    public Sprite destroyed;
    public CityMapTileEffect[] destroyedEffects;
    [Sirenix.OdinInspector.PreviewField(Height = 200)]
    public Sprite rebuild;
    public CityMapTileEffect[] rebuildEffects;
    public bool isHQ;
    /// <summary>
    /// CityTile saves this path on release and passes it to Resources.Load to get the asset back.
    /// </summary>
    [Sirenix.OdinInspector.ReadOnly]
    public string resourcePath;
}
