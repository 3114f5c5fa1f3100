/*
 * Serializable pair of a scheme name and a prefab to instantiate.
 */
using System;
using UnityEngine;

[Serializable]
public class SpecialLiveEventScheme
{
	public string SwrveSchemeName;

	public GameObject PrefabToInstantiate;
}
