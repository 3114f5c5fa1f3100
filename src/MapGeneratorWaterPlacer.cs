using UnityEngine;

/// <summary>
/// Places water surface prefabs under the map areas that contain floor tiles.
/// </summary>
public class MapGeneratorWaterPlacer
{
	/// <summary>
	/// Places a water surface prefab for every map chunk that contains floor tiles.
	/// </summary>
	/// <param name="mapData">The square grid map tiles.</param>
	/// <param name="parent">This will be the parent object for the container of all the instantiated water surfaces.</param>
	public void PlaceTiles(MapGeneratorPrefabs prefabs, int[,] mapData, Transform parent)
	{
		// Water is placed per chunk of 6x6 tiles; a chunk gets water if any of its tiles has bit 2
		// set.
		int chunkSize = 6;
		bool[,] chunkHasWater = new bool[Mathf.CeilToInt((float)mapData.GetLength(0) / (float)chunkSize), Mathf.CeilToInt((float)mapData.GetLength(1) / (float)chunkSize)];
		for (int i = 0; i < mapData.GetLength(0); i++)
		{
			for (int j = 0; j < mapData.GetLength(1); j++)
			{
				if ((mapData[i, j] & 2) != 0)
				{
					chunkHasWater[i / chunkSize, j / chunkSize] = true;
				}
			}
		}
		// Offset to a chunk's centre, 15 units in, moved back by half a tile and lowered 4 units
		// below the floor.
		Vector3 chunkCenterOffset = 2.5f * -new Vector3(1f, 0f, 1f) + 5f * (float)chunkSize * 0.5f * new Vector3(1f, 0f, 1f) + new Vector3(0f, -4f, 0f);
		GameObject waterContainer = new GameObject("WaterContainer");
		waterContainer.transform.parent = parent;
		for (int k = 0; k < chunkHasWater.GetLength(0); k++)
		{
			for (int l = 0; l < chunkHasWater.GetLength(1); l++)
			{
				if (chunkHasWater[k, l])
				{
					Object.Instantiate(prefabs.WaterSurfacePrefab, chunkCenterOffset + (float)(chunkSize * 5) * new Vector3(k, 0f, l), Quaternion.identity, waterContainer.transform);
				}
			}
		}
	}
}
