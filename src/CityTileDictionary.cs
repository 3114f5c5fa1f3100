/*
 * Serializable map from a Vector2 key to a CityTile, adding no members.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class CityTileDictionary : SerializableDictionary<Vector2, CityTile>
{

}
