/*
 * Marks a one-tile ring of walls wallSize tiles in from the map edge, skipping tiles valued 2 and
 * tiles already blocked, then builds walls there with the walls brush. It also adds four box
 * colliders covering the border strips out to the middle of the wall ring, plus two edge gradient
 * objects on the high-x and high-z sides. The caller's blockedTiles grid gains the new wall tiles.
 */
using UnityEngine;

/// <summary>
/// Places wall tiles on all unoccupied tiles along border of the map based on given variables in <see cref="MapGeneratorSettings"/>.
/// </summary>
public class MapGeneratorWallsPlacer
{
	/// <summary>
	/// Stored so createMapEdgeCollider can reach the collider prefab.
	/// </summary>
	private MapGeneratorPrefabs prefabs;

	public void PlaceTiles(MapGeneratorSettings settings, MapGeneratorPrefabs prefabs, int[,] mapData, bool[,] blockedTiles, Transform parent, Transform[,] parentsGrid)
	{
		this.prefabs = prefabs;
		int[,] wallsData = new int[mapData.GetLength(0), mapData.GetLength(1)];
		// All false, so the brush considers every tile.
		bool[,] replacedTiles = new bool[mapData.GetLength(0), mapData.GetLength(1)];
		int wallSize = settings.WallSize;
		// Example: a map 20 tiles wide with wallSize 2 gives rows y = 2 and y = 17, each covering
		// x = 2 to 17. Corners are visited twice; the second call finds them blocked and leaves
		// them as they are.
		for (int i = wallSize; i < mapData.GetLength(0) - wallSize; i++)
		{
			markWallTileIfValid(mapData, blockedTiles, wallsData, i, wallSize);
			markWallTileIfValid(mapData, blockedTiles, wallsData, i, mapData.GetLength(1) - wallSize - 1);
		}
		for (int j = wallSize; j < mapData.GetLength(1) - wallSize; j++)
		{
			markWallTileIfValid(mapData, blockedTiles, wallsData, wallSize, j);
			markWallTileIfValid(mapData, blockedTiles, wallsData, mapData.GetLength(0) - wallSize - 1, j);
		}
		// 16 serves as both the target bit and the neighbour value, matching what
		// markWallTileIfValid writes. Walls go under the parentsGrid blocks, and the returned grid
		// is not kept.
		new MapGeneratorTileBrushPlacer(16, 16, prefabs.WallsBrush).ApplyBrush(wallsData, replacedTiles, null, parentsGrid);
		// Tile centres sit at multiples of 5, so the map's outer edge is at -2.5.
		Vector3 origin = new Vector3(-2.5f, 0f, -2.5f);
		// wallSize 2 gives 12.5 units, reaching from the map edge to the middle of the wall tile
		// at x = 10.
		Vector3 xSideColliderSize = new Vector3(((float)wallSize + 0.5f) * 5f, 1f, (float)mapData.GetLength(1) * 5f);
		GameObject wallsContainer = new GameObject("WallsContainer");
		wallsContainer.transform.parent = parent;
		createMapEdgeCollider(wallsContainer.transform, origin, xSideColliderSize, new Vector3(xSideColliderSize.x * 0.5f, 0f, xSideColliderSize.z * 0.5f));
		createMapEdgeCollider(wallsContainer.transform, origin, xSideColliderSize, new Vector3((float)mapData.GetLength(0) * 5f - xSideColliderSize.x * 0.5f, 0f, xSideColliderSize.z * 0.5f));
		Vector3 zSideColliderSize = new Vector3((float)mapData.GetLength(0) * 5f, 1f, ((float)wallSize + 0.5f) * 5f);
		createMapEdgeCollider(wallsContainer.transform, origin, zSideColliderSize, new Vector3(zSideColliderSize.x * 0.5f, 0f, zSideColliderSize.z * 0.5f));
		createMapEdgeCollider(wallsContainer.transform, origin, zSideColliderSize, new Vector3(zSideColliderSize.x * 0.5f, 0f, (float)mapData.GetLength(1) * 5f - zSideColliderSize.z * 0.5f));
		GameObject xEdgeGradient = Object.Instantiate(prefabs.MapEdgeGradientPrefab, wallsContainer.transform);
		// Puts the gradient on the outer face of the far wall ring: 20 tiles with wallSize 2 give
		// x = 90 - 2.5 = 87.5.
		xEdgeGradient.transform.position = origin + new Vector3(((float)mapData.GetLength(0) - (float)wallSize) * 5f, 5f, (float)mapData.GetLength(1) * 5f * 0.5f);
		xEdgeGradient.transform.localScale = new Vector3((float)mapData.GetLength(1) * 5f, 10f, 1f);
		// Turned so its scaled x span of mapSizeZ * 5 runs along world z.
		xEdgeGradient.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		GameObject zEdgeGradient = Object.Instantiate(prefabs.MapEdgeGradientPrefab, wallsContainer.transform);
		zEdgeGradient.transform.position = origin + new Vector3((float)mapData.GetLength(0) * 5f * 0.5f, 5f, ((float)mapData.GetLength(1) - (float)wallSize) * 5f);
		zEdgeGradient.transform.localScale = new Vector3((float)mapData.GetLength(0) * 5f, 10f, 1f);
	}

	private void createMapEdgeCollider(Transform parent, Vector3 origin, Vector3 boxColliderSize, Vector3 position)
	{
		GameObject colliderObject = Object.Instantiate(prefabs.NavMeshModifierCollider, parent);
		BoxCollider boxCollider = colliderObject.GetComponent<BoxCollider>();
		boxCollider.size = boxColliderSize;
		// The box spans 0 to 1 above the object's pivot.
		boxCollider.center = new Vector3(0f, 0.5f, 0f);
		colliderObject.transform.position = position + origin;
	}

	private void markWallTileIfValid(int[,] mapData, bool[,] blockedTiles, int[,] wallsData, int x, int y)
	{
		if (mapData[x, y] != 2 && !blockedTiles[x, y])
		{
			wallsData[x, y] = 16;
			blockedTiles[x, y] = true;
		}
	}
}
