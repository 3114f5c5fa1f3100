/*
 * Scatters random trash prefabs wherever Perlin noise exceeds 0.5, sampling at twice the tile
 * density. Each spot is jittered within its half-tile sub-cell and dropped if its bounding box
 * would hit an existing collider. Each piece is parented to the 5x5-tile block it falls in.
 */
using UnityEngine;

/// <summary>
/// Fills empty tiles with trash based on perlin noise.
/// </summary>
public class MapGeneratorTrashPlacer
{
	private int perlinResolution = 2;

	public void PlaceTiles(MapGeneratorPrefabs prefabs, int[,] mapData, Transform[,] mergedCellsGrid)
	{
		int sizeX = mapData.GetLength(0);
		int sizeZ = mapData.GetLength(1);
		float noiseScale = 5f;
		for (int i = 0; i < sizeX * perlinResolution; i++)
		{
			for (int j = 0; j < sizeZ * perlinResolution; j++)
			{
				float noise = Mathf.PerlinNoise((float)i / noiseScale, (float)j / noiseScale);
				if (noise > 0.5f)
				{
					// With resolution 2, samples are 2.5 units apart: sample i = 3 is centred at
					// (3 + 0.5) * 5 / 2 = 8.75.
					instantiateTrash(prefabs, mergedCellsGrid, ((float)i + 0.5f) * 5f / (float)perlinResolution, ((float)j + 0.5f) * 5f / (float)perlinResolution, noise);
				}
			}
		}
	}

	private void instantiateTrash(MapGeneratorPrefabs prefabs, Transform[,] mergedCellsGrid, float posX, float posZ, float noise)
	{
		// A jitter of 1.25 keeps the spot inside its sub-cell, e.g. 8.75 ± 1.25 gives 7.5 to 10.
		float jitter = 5f / (float)perlinResolution / 2f;
		posX += Random.Range(0f - jitter, jitter);
		posZ += Random.Range(0f - jitter, jitter);
		GameObject trashPrefab = prefabs.TrashPrefabs[Random.Range(0, prefabs.TrashPrefabs.Count)];
		Vector3 size = trashPrefab.GetComponent<PrefabBoundingBox>().Size;
		Quaternion rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
		// The test box rests on the ground plane, raised by 0.01; any overlap drops this piece.
		if (!Physics.CheckBox(new Vector3(posX, size.y / 2f + 0.01f, posZ), size / 2f, rotation))
		{
			Transform mergedCellsGridParent = getMergedCellsGridParent(mergedCellsGrid, posX, posZ);
			GameObject trash = Object.Instantiate(trashPrefab, mergedCellsGridParent);
			trash.transform.localPosition = new Vector3(posX, 0f, posZ) - trash.transform.parent.localPosition;
			trash.transform.localRotation = rotation;
		}
	}

	private static Transform getMergedCellsGridParent(Transform[,] mergedCellsGrid, float posX, float posZ)
	{
		// Tile centres are multiples of 5, so adding 2.5 shifts to tile edges, and 25 units span
		// five tiles: x = 22.6 gives column 1. Clamping sends spots past the map edge to the edge
		// block.
		int column = Mathf.FloorToInt((posX + 2.5f) / 25f);
		int row = Mathf.FloorToInt((posZ + 2.5f) / 25f);
		column = Mathf.Clamp(column, 0, mergedCellsGrid.GetLength(0) - 1);
		row = Mathf.Clamp(row, 0, mergedCellsGrid.GetLength(1) - 1);
		return mergedCellsGrid[column, row];
	}
}
