using UnityEngine;


/// <summary>
/// A decoration drawn on a city map tile's road slots (see CityTileView.AddDecorations).
/// </summary>
[CreateAssetMenu(fileName = "RoadDecorationDefinition", menuName = "Config/City/RoadDecorationDefinition")]
public class RoadDecorationDefinition : ScriptableObject
{
    [Sirenix.OdinInspector.PreviewField(Height = 100)]
    public Sprite image;
    /// <summary>
    /// Mirrored when placed in a slot on the right side of the tile.
    /// </summary>
    public bool flipWhenOnSide;
    /// <summary>
    /// CityTile stores this path on release and passes it to Resources.Load on reload, so it must
    /// resolve inside a Resources folder.
    /// </summary>
    [Sirenix.OdinInspector.ReadOnly]
    public string resourcePath;
}
