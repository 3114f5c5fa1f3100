/*
 * Brush asset of prefab-pattern entries; on load it builds each entry's weighted pick table.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewMapGeneratorBrush", menuName = "Config/MapGenerator/Brush")]
public class MapGeneratorBrush : ScriptableObject
{
	public List<BrushPrefabsPattern> BrushPrefabsPatterns;

	private void OnEnable()
	{
		for(int i = 0; i < BrushPrefabsPatterns.Count; i++)
			BrushPrefabsPatterns[i].PrefabsContainer.Initialize();
	}
}
