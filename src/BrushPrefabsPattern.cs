/*
 * Pairs a weighted prefab pool with a brush pattern and a rotation flag.
 */
using System;

[Serializable]
public class BrushPrefabsPattern
{
	public WeightedFrequencyPrefabsContainer PrefabsContainer;
	public MapGeneratorBrushPattern Pattern;
	public bool AllowAnyRotation;
}
