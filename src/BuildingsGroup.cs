/*
 * Groups building prefabs with the footprint size they share when placed.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class BuildingsGroup
{
	public List<GameObject> Prefabs;
	public Vector2Int Size;
}
