using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Dictionary taking Size (i.e. not position) for key
/// and returning background.
/// </summary>
[Serializable]
public class CityBackgroundDictionary : SerializableDictionary<Vector2Int, Sprite>
{
}
