/*
 * Fills open plaza areas of the generated map with buildings or apartment blocks. PlaceTiles seeds
 * the random generator, marks plaza tiles not already replaced, then flood-fills them into
 * four-connected plazas with bounding rectangles and drops plazas only one tile wide or tall. Each
 * remaining plaza gets either randomly placed square buildings or a 2x2 apartment layout drawn
 * through a tile brush. The plazaTiles grid is shared by all plazas and shrinks as buildings claim
 * their tiles plus a one-tile margin, while blockedTiles is set on building footprints.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One connected plaza region: its tiles and the smallest rectangle enclosing them.
/// </summary>
public class MapSidewalkPlaza
{
	public RectInt Bounds;
	public List<Vector2Int> TilePoints;
}

public class MapGeneratorBuildingsPlacer
{
	private MapGeneratorPrefabs prefabs;
	/// <summary>
	/// Four-neighbour offsets for the flood fill, so diagonal tiles never join the same plaza.
	/// </summary>
	private Vector2Int[] directions = new Vector2Int[] { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left };
	private GameObject buildingsContainer;

	public void PlaceTiles(MapGeneratorPrefabs prefabs, int[,] mapData, bool[,] blockedTiles, bool[,] replacedTiles, int randomSeed, Transform parent)
	{
		// Seeding makes plaza choices and prefab picks repeat for the same seed and input.
		Random.InitState(randomSeed);

		buildingsContainer = new GameObject("BuildingsContainer");
		buildingsContainer.transform.parent = parent;

		this.prefabs = prefabs;

		List<Vector2Int> allPlazaTiles = new List<Vector2Int>();
		// Tiles still free for buildings; starts as every plaza tile and is cleared as buildings
		// claim space.
		bool[,] plazaTiles = new bool[mapData.GetLength(0), mapData.GetLength(1)];

		for(int i = 0; i < mapData.GetLength(0); i++)
		{
			for(int j = 0; j < mapData.GetLength(1); j++)
			{
				if (MapGenerator.IsPlazaTile(mapData, blockedTiles, i, j) && !replacedTiles[i, j]) 
				{
					plazaTiles[i, j] = true;
					allPlazaTiles.Add(new Vector2Int(i, j));
				}
			}
		}

		// getAllPlazas empties allPlazaTiles while grouping it, so the list holds nothing
		// afterwards.
		List<MapSidewalkPlaza> plazas = getAllPlazas(mapData, plazaTiles, allPlazaTiles);
		// Plazas whose bounds are only one tile wide or tall get no buildings at all.
		filterOutSmallPlazas(plazas);

		for(int i = 0; i < plazas.Count; i++)
		{
			// Plazas wider or taller than 8 tiles always get buildings; smaller ones get buildings
			// or apartments with even odds. Example: a 9x3 plaza takes placeBuildings without
			// drawing a random number, since || stops at the first true test.
			if (plazas[i].Bounds.width > 8 || plazas[i].Bounds.height > 8 || Random.Range(0.0f, 1.0f) > 0.5f)
				placeBuildings(plazaTiles, mapData, blockedTiles, plazas[i]);
			else
				placeApartments(plazaTiles, mapData, blockedTiles, plazas[i]);
		}
	}

	/// <summary>
	/// Marks every free 2x2 spot of the plaza as a buildings marker in a fresh grid and lets a
	/// randomly chosen apartments brush turn that grid into prefabs. Spots are not recomputed after
	/// each one, so overlapping 2x2 spots all get marked, and plazaTiles is left as it was.
	/// </summary>
	private void placeApartments(bool[,] plazaTiles, int[,] mapData, bool[,] blockedTiles, MapSidewalkPlaza plaza)
	{
		List<Vector2Int> spawnPoints = getPossibleSpawnPoints(plazaTiles, plaza, 2);

		GameObject apartmentsContainer = new GameObject("ApartmentContainer");
		apartmentsContainer.transform.SetParent(buildingsContainer.transform);

		// A separate grid, so the brush sees only this plaza's marked cells and not the rest of
		// the map.
		int[,] apartmentData = new int[mapData.GetLength(0), mapData.GetLength(1)];

		for(int i = 0; i < spawnPoints.Count; i++)
			for(int j = 0; j < 2; j++)
				for(int k = 0; k < 2; k++)
					apartmentData[spawnPoints[i].x + j, spawnPoints[i].y + k] = MapGenerator.BUILDINGS_MARKER;

		// Even odds between the normal and the tall apartments brush.
		MapGeneratorBrush brush = Random.Range(0.0f, 1.0f) > 0.5f ? prefabs.ApartmentsBrush : prefabs.TallApartmentsBrush;
		GameObject[,] placedPrefabs = new MapGeneratorTileBrushPlacer(MapGenerator.BUILDINGS_MARKER, 0, brush).ApplyBrush(apartmentData, blockedTiles, apartmentsContainer.transform, null);
		
		// A placed prefab with an AlphaFadeTrigger whose neighbours at i+1 and j+1 both hold
		// prefabs gets its fade oversize set to -0.1.
		for(int i = 0; i < placedPrefabs.GetLength(0); i++)
		{
			for(int j = 0; j < placedPrefabs.GetLength(1); j++)
			{
				if (placedPrefabs[i, j] != null && placedPrefabs[i, j].GetComponentInChildren<AlphaFadeTrigger>() != null)
					if (i+1 < placedPrefabs.GetLength(0) && placedPrefabs[i + 1, j] != null && j+1 < placedPrefabs.GetLength(1) && placedPrefabs[i, j + 1] != null)
						{
							placedPrefabs[i, j].GetComponentInChildren<AlphaFadeTrigger>().overSizeModificator = -0.1f;
						}
			}
		}
	}

	/// <summary>
	/// Picks a random index into BuildingsGroups and fills the plaza with that group, then with
	/// each group below it down to index 0. Example: with three groups and a draw of 1, group 1 is
	/// placed first, then group 0 fills what remains.
	/// </summary>
	private void placeBuildings(bool[,] plazaTiles, int[,] mapData, bool[,] blockedTiles, MapSidewalkPlaza plaza)
	{
		for(int i = Random.Range(0, prefabs.BuildingsGroups.Count); i >= 0; i--)
			placeBuildingsOfSize(plazaTiles, mapData, blockedTiles, plaza, prefabs.BuildingsGroups[i]);
	}

	/// <summary>
	/// Places random buildings of this group at random valid spots until no free square of
	/// buildingSize tiles is left, recomputing candidates after each one because the margin around
	/// a building rules out nearby spots. Only Size.x is read, so footprints are square.
	/// </summary>
	private void placeBuildingsOfSize(bool[,] plazaTiles, int[,] mapData, bool[,] blockedTiles, MapSidewalkPlaza plaza, BuildingsGroup buildingGroup)
	{
		int buildingSize = buildingGroup.Size.x;
		List<Vector2Int> spawnPoints = getPossibleSpawnPoints(plazaTiles, plaza, buildingSize);
		
		// Shift from the corner tile's centre to the middle of the footprint. Example: size 3
		// gives (1,1) cells times GridCellSize, so the building sits over the centre tile of its
		// 3x3 area.
		Vector2 buildingRenderGroundPos = new Vector2(buildingSize-1, buildingSize-1) * 0.5f * MapGenerator.GridCellSize;
		while(spawnPoints.Count > 0)
		{
			Vector2Int spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Count)];

			// Rotation is a random multiple of 90 degrees.
			GameObject.Instantiate(buildingGroup.Prefabs[Random.Range(0, buildingGroup.Prefabs.Count)], new Vector3(spawnPoint.x * MapGenerator.GridCellSize + buildingRenderGroundPos.x, 0, spawnPoint.y * MapGenerator.GridCellSize + buildingRenderGroundPos.y), Quaternion.Euler(0, 90 * Random.Range(0, 4), 0), buildingsContainer.transform);

			markOccupiedTiles(plazaTiles, mapData, blockedTiles, spawnPoint, buildingSize);
			
			spawnPoints = getPossibleSpawnPoints(plazaTiles, plaza, buildingSize);
		}
	}

	/// <summary>
	/// Clears plazaTiles over the footprint plus a one-tile ring, keeping buildings at least one
	/// tile apart, but sets blockedTiles only on the footprint. Example: size 2 at (5,5) clears x
	/// and y 4..7 and blocks 5..6.
	/// </summary>
	private void markOccupiedTiles(bool[,] plazaTiles, int[,] mapData, bool[,] blockedTiles, Vector2Int position, int size)
	{
		for(int i = -1; i < size+1; i++)
		{
			for(int j = -1; j < size+1; j++)
			{	
				if (!MathUtils.IsOutOfBounds(new Vector2Int(i + position.x, j + position.y), mapData))
				{
					plazaTiles[i + position.x, j + position.y] = false;
					if (i > -1 && i < size && j > -1 && j < size)
						blockedTiles[i + position.x, j + position.y] = true;
				}
			}
		}
	}

	/// <summary>
	/// Returns the corner tile of every size x size square of free tiles inside the plaza bounds
	/// whose corner belongs to this plaza. The loop limits keep the square inside the bounds; the
	/// TilePoints check rejects tiles of another plaza lying within these bounds.
	/// </summary>
	private List<Vector2Int> getPossibleSpawnPoints(bool[,] plazaTiles, MapSidewalkPlaza plaza, int size)
	{
		List<Vector2Int> spawnPoints = new List<Vector2Int>();

		for(int i = 0; i < plaza.Bounds.width - size+1; i++)
		{
			for(int j = 0; j < plaza.Bounds.height - size+1; j++)
			{
				if (isPossibleBuildingSpawnPoint(plazaTiles, plaza.Bounds.position.x + i, plaza.Bounds.position.y + j, size))
					if (plaza.TilePoints.Contains(new Vector2Int(plaza.Bounds.position.x + i, plaza.Bounds.position.y + j)))	
						spawnPoints.Add(new Vector2Int(plaza.Bounds.position.x + i, plaza.Bounds.position.y + j));
			}
		}	

		return spawnPoints;
	}

	/// <summary>
	/// True only when all size x size tiles from (x,y) are still free; the caller keeps the square
	/// inside the plaza bounds, so indexes stay in the grid.
	/// </summary>
	private bool isPossibleBuildingSpawnPoint(bool[,] plazaTiles, int x, int y, int size)
	{
		for(int i = 0; i < size; i++)
			for(int j = 0; j < size; j++)
				if (!plazaTiles[i + x, j + y])
					return false;

		return true;
	}

	private void filterOutSmallPlazas(List<MapSidewalkPlaza> plazas)
	{
		for(int i = plazas.Count - 1; i >= 0; i--)
			if (plazas[i].Bounds.width == 1 || plazas[i].Bounds.height == 1)
				plazas.RemoveAt(i);
	}

	/// <summary>
	/// Bounds include the extreme tiles, hence the +1. Example: tiles with x from 3 to 5 give xMin
	/// 3 and width 3.
	/// </summary>
	private void calculatePlazaBounds(MapSidewalkPlaza plaza)
	{
		int xMin = int.MaxValue;
		int yMin = int.MaxValue;

		int xMax = int.MinValue;
		int yMax = int.MinValue;

		for(int i = 0; i < plaza.TilePoints.Count; i++)
		{
			if (plaza.TilePoints[i].x > xMax)
				xMax = plaza.TilePoints[i].x;
			if (plaza.TilePoints[i].y > yMax)
				yMax = plaza.TilePoints[i].y;
			if (plaza.TilePoints[i].x < xMin)
				xMin = plaza.TilePoints[i].x;
			if (plaza.TilePoints[i].y < yMin)
				yMin = plaza.TilePoints[i].y;
		}

		plaza.Bounds = new RectInt(xMin, yMin, xMax - xMin + 1, yMax - yMin + 1);
	}

	/// <summary>
	/// Groups tiles into plazas by flood-filling from whichever tile is first in allPlazaTiles
	/// until the list is empty. It works on a copy so plazaTiles stays intact for building
	/// placement.
	/// </summary>
	private List<MapSidewalkPlaza> getAllPlazas(int[,] mapData, bool[,] plazaTiles, List<Vector2Int> allPlazaTiles)
	{
		bool[,] availablePlazaTiles = new bool[plazaTiles.GetLength(0), plazaTiles.GetLength(1)];
		System.Array.Copy(plazaTiles, availablePlazaTiles, plazaTiles.Length);

		List<MapSidewalkPlaza> plazas = new List<MapSidewalkPlaza>();
		while(allPlazaTiles.Count > 0)
			plazas.Add(getPlazaFromPoint(mapData, availablePlazaTiles, allPlazaTiles, allPlazaTiles[0].x, allPlazaTiles[0].y));

		return plazas;
	}

	private MapSidewalkPlaza getPlazaFromPoint(int[,] mapData, bool[,] plazaTiles, List<Vector2Int> allPlazaTiles, int x, int y)
	{
		MapSidewalkPlaza plaza = new MapSidewalkPlaza();
		plaza.TilePoints = new List<Vector2Int>();

		addPointsToPlaza(mapData, plazaTiles, plaza, allPlazaTiles, x, y);
		calculatePlazaBounds(plaza);

		return plaza;
	}

	/// <summary>
	/// Recursive four-way flood fill: each tile is added, marked unavailable before recursing so it
	/// is never visited twice, and removed from allPlazaTiles so the loop in getAllPlazas ends.
	/// Recursion depth grows with plaza size.
	/// </summary>
	private void addPointsToPlaza(int[,] mapData, bool[,] availablePlazaTiles, MapSidewalkPlaza plaza, List<Vector2Int> allPlazaTiles, int x, int y)
	{
		plaza.TilePoints.Add(new Vector2Int(x, y));
		availablePlazaTiles[x, y] = false;
		allPlazaTiles.Remove(new Vector2Int(x, y));
		
		for(int i = 0; i < directions.Length; i++)
		{
			Vector2Int neighbour = new Vector2Int(x, y) + directions[i];

			if (!MathUtils.IsOutOfBounds(neighbour, mapData) && availablePlazaTiles[neighbour.x, neighbour.y])
				addPointsToPlaza(mapData, availablePlazaTiles, plaza, allPlazaTiles, neighbour.x, neighbour.y);
		}
	}
}
