/*
 * Adds map-wide colliders: one large box under the map, tagged Floor on the TerrainPlane layer,
 * and a NavMeshModifierCollider prefab on each walls tile whose in-grid neighbours are all walls
 * too.
 */
using UnityEngine;

public class MapGeneratorCollidersPlacer
{
	public void PlaceTiles(MapGeneratorPrefabs prefabs, int[,] mapData, Transform parent)
	{
		Vector2 mapSize = new Vector2(mapData.GetLength(0), mapData.GetLength(1)) * MapGenerator.GridCellSize;
		// Half a cell back, so the map rectangle starts at the edge of tile (0,0) rather than at
		// its centre.
		Vector2 offset = -new Vector3(1, 1) * (MapGenerator.GridCellSize/2.0f);

		GameObject mainCollidersContainter = new GameObject("MainCollidersContainer");
		mainCollidersContainter.transform.parent = parent;

		GameObject floorCollider = new GameObject("FloorCollider");
		floorCollider.transform.parent = parent;
		floorCollider.tag = "Floor";
		floorCollider.layer = LayerMask.NameToLayer("TerrainPlane");
		// Centred 25 below ground with height 50, so the box top sits at y = 0.
		floorCollider.transform.position = new Vector3(offset.x + mapSize.x * 0.5f, -25, offset.y + mapSize.y * 0.5f);
		floorCollider.transform.SetParent(mainCollidersContainter.transform);
		floorCollider.AddComponent<BoxCollider>().size = new Vector3(mapSize.x * (MapGenerator.GridCellSize/2.0f), 50, mapSize.y * (MapGenerator.GridCellSize/2.0f));

		for(int i = 0; i < mapData.GetLength(0); i++)
		{
			for(int j = 0; j < mapData.GetLength(1); j++)
			{
				if (mapData[i,j] == MapGenerator.WALLS_MARKER && areNeighboursWater(i, j, mapData))
				{
					GameObject.Instantiate(prefabs.NavMeshModifierCollider, MapGenerator.GridCellSize * new Vector3(i, 0, j), Quaternion.identity, mainCollidersContainter.transform);
				}
			}
		}
	}

	/// <summary>
	/// Out-of-grid neighbours are skipped, so edge tiles are judged only by neighbours inside the
	/// grid; the centre tile itself is not checked.
	/// </summary>
	private bool areNeighboursWater(int x, int y, int[,] mapData)
	{
		for(int i = x - 1; i <= x + 1; i++)
			for(int j = y - 1; j <= y + 1; j++)
				if ((i != x || j != y) && !MathUtils.IsOutOfBounds(new Vector2Int(i, j), mapData) && mapData[i, j] != MapGenerator.WALLS_MARKER)
					return false;

		return true;
	}
}
