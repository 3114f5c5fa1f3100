/*
 * Asset holding a tile size, a tile offset, a center position and a dictionary of backgrounds,
 * editable as an Odin-serialized object.
 */
using Sirenix.OdinInspector;
using UnityEngine;


[CreateAssetMenu(fileName = "CityTileSettings", menuName = "Config/City/CityTileTypeSettings")]
public class CityTileTypeSettings : SerializedScriptableObject
{
    public Vector2 tileSize;
    public float tileOffset;
    public Vector2 centerPosition;

    public CityBackgroundDictionary backgrounds;
}
