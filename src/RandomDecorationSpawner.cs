/*
 * On Awake, initializes the weighted container and places one randomly chosen prefab as a child; a
 * null pick places nothing.
 */
using UnityEngine;

public class RandomDecorationSpawner : MonoBehaviour
{
	public WeightedFrequencyPrefabsContainer Prefabs;

	public void Awake()
	{
		Prefabs.Initialize();
		GameObject randomPrefab = Prefabs.GetRandomPrefab();
		if ((bool)randomPrefab)
		{
			Object.Instantiate(randomPrefab, base.transform);
		}
	}
}
