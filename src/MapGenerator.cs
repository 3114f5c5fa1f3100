using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Generates the procedural city map of a mission from the session's level seed: an island of
/// sidewalk blocks cut by two-lane roads, with water around it that the roads leave over bridges.
/// It fills the tile grid, then runs the placers in order (walls, objectives and player, buildings,
/// road details, brushes, bridges, water, drop boxes, cars, trash, supplies, colliders) and raises
/// MapGeneratedCallback. Tiles are GridCellSize apart, tile (i, j) centred at (i, 0, j) * size.
/// </summary>
public class MapGenerator : MonoBehaviour
{
	public const float GridCellSize = 5f;

	/// <summary>
	/// Tile values are bit flags: plain sidewalk 1, water 2, road 4; buildings use 8 in their own
	/// grid. Water is what walls the map in, so it is the walls marker.
	/// </summary>
	private const int SIDEWALK_MARKER = 1;
	public const int WALLS_MARKER = 2;
	private const int ROAD_MARKER = 4;
	public const int BUILDINGS_MARKER = 8;

	/// <summary>
	/// Tiles in a merged cell along each axis; the placers parent tile (i, j) under cell (i / 5, j / 5).
	/// </summary>
	private const int MergedCellTiles = 5;

	/// <summary>
	/// Set by the first drop box that picks a card, so one generated map gives at most one card box.
	/// </summary>
	public static bool cardAlreadyChosen;

	public event SimpleCallback MapGeneratedCallback;

	[SerializeField] private MapGeneratorSettings settings;
	[SerializeField] private MapGeneratorPrefabs prefabs;

	private int[,] mapData;
	private int[,] roadDirectionMap;
	private bool[,] blockedTiles;
	private bool[,] replacedTiles;
	private Dictionary<string, List<Vector2Int>> markers;
	private Transform[,] mergedCellsGrid;
	private int randomSeed;

	/// <summary>
	/// Generating in Awake gives every Start (MissionController, CityEnemySpawner) the created
	/// objectives and the map size.
	/// </summary>
	private void Awake()
	{
		// A session started on a level file (the console's loadLevel) plays that level instead.
		if (GameData.Instance && !string.IsNullOrEmpty(GameData.Instance.getSessionLevelFilePath()))
			Level.LoadLevel(GameData.Instance.getSessionLevelFilePath());
		else
			generate();
	}

	/// <summary>
	/// The walkable area inside the walls, in world x/z (Rect.y is z); empty before generation.
	/// </summary>
	public Rect GetMapRect()
	{
		if (mapData == null)
			return new Rect();

		int wallSize = settings.WallSize;
		float innerTilesX = mapData.GetLength(0) - 2 * wallSize - 2;
		float innerTilesZ = mapData.GetLength(1) - 2 * wallSize - 2;
		// Tile wallSize + 1 is the first inside the walls; its edge lies half a cell before its centre.
		float start = (wallSize + 0.5f) * GridCellSize;
		return new Rect(start, start, innerTilesX * GridCellSize, innerTilesZ * GridCellSize);
	}

	/// <summary>
	/// A plaza tile is free sidewalk with sidewalk all around it, so a building placed on it keeps
	/// a sidewalk ring towards the roads and the water.
	/// </summary>
	public static bool IsPlazaTile(int[,] mapData, bool[,] blockedTiles, int x, int y)
	{
		if (mapData[x, y] != SIDEWALK_MARKER || blockedTiles[x, y])
			return false;

		for (int i = x - 1; i <= x + 1; i++)
			for (int j = y - 1; j <= y + 1; j++)
				if (!MathUtils.IsOutOfBounds(new Vector2Int(i, j), mapData) && mapData[i, j] != SIDEWALK_MARKER)
					return false;

		return true;
	}

	private void generate()
	{
		cardAlreadyChosen = false;
		CampaignDropBox.CurrentBoxIndex = 0;

		// Live events give every player the same layout; a scene run alone gets a new map each time.
		randomSeed = GameData.Instance && GameData.Instance.GetCurrentMission() != null
			? GameData.Instance.getSessionLevelSeed()
			: Environment.TickCount;
		Random.InitState(randomSeed);

		int width = Random.Range(settings.MinMapSize, settings.MaxMapSize + 1);
		int height = Random.Range(settings.MinMapSize, settings.MaxMapSize + 1);
		buildGrid(width, height);

		GameObject mapContainer = new GameObject("MapContainer");
		mapContainer.transform.SetParent(transform, false);
		createMergedCellsGrid(mapContainer.transform, width, height);

		new MapGeneratorWallsPlacer().PlaceTiles(settings, prefabs, mapData, blockedTiles, mapContainer.transform, mergedCellsGrid);
		// Objectives and the player spawn point block their tiles before anything is built there.
		new MapGeneratorObjectivesPlacer().PlaceTiles(settings, mapData, blockedTiles, randomSeed);
		new MapGeneratorBuildingsPlacer().PlaceTiles(prefabs, mapData, blockedTiles, replacedTiles, randomSeed, mapContainer.transform);
		new MapGeneratorRoadDetailsPlacer().PlaceTiles(settings, prefabs, mapData, roadDirectionMap, blockedTiles, replacedTiles, markers, randomSeed, mergedCellsGrid);
		new MapGeneratorTileBrushPlacer(SIDEWALK_MARKER, ROAD_MARKER, prefabs.SidewalkBrush).ApplyBrush(mapData, replacedTiles, null, mergedCellsGrid);
		new MapGeneratorTileBrushPlacer(WALLS_MARKER, SIDEWALK_MARKER, prefabs.WaterEdgesBrush).ApplyBrush(mapData, replacedTiles, null, mergedCellsGrid);
		new MapGeneratorBridgesPlacer().PlaceTiles(prefabs, markers["bridges"], mapContainer.transform);
		new MapGeneratorWaterPlacer().PlaceTiles(prefabs, mapData, mapContainer.transform);
		placeCampaignDropBoxes(mapContainer.transform);
		new MapGeneratorCarsPlacer().PlaceTiles(settings, prefabs, mapData, roadDirectionMap, blockedTiles, markers, randomSeed, mapContainer.transform, mergedCellsGrid);
		new MapGeneratorTrashPlacer().PlaceTiles(prefabs, mapData, mergedCellsGrid);
		new MapGeneratorSuppliesPlacer().PlaceTiles(prefabs, mapData, mapContainer.transform);
		new MapGeneratorCollidersPlacer().PlaceTiles(prefabs, mapData, mapContainer.transform);

		foreach (Transform mergedCell in mergedCellsGrid)
			mergedCell.gameObject.AddComponent<MeshCombine>();

		MapGeneratedCallback?.Invoke();
	}

	/// <summary>
	/// Water rings the map up to the walls; inside, sidewalk is cut by full-length two-lane roads
	/// every MinSectorSize to MaxSectorSize tiles. Roads run on over the water to the map edge.
	/// </summary>
	private void buildGrid(int width, int height)
	{
		int wallSize = settings.WallSize;
		mapData = new int[width, height];
		roadDirectionMap = new int[width, height];
		blockedTiles = new bool[width, height];
		replacedTiles = new bool[width, height];
		markers = new Dictionary<string, List<Vector2Int>>();
		foreach (string key in new[] { "intersections", "exitRoads", "parkings", "narrowRoadsEnds", "narrowRoadsStarts", "distortions", "bridges" })
			markers.Add(key, new List<Vector2Int>());

		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				bool isWater = i < wallSize || j < wallSize || i >= width - wallSize || j >= height - wallSize;
				mapData[i, j] = isWater ? WALLS_MARKER : SIDEWALK_MARKER;
				roadDirectionMap[i, j] = -1;
			}
		}

		List<int> verticalRoads = getRoadLines(width);
		List<int> horizontalRoads = getRoadLines(height);

		// Lanes keep to the right: a vertical road's left lane heads down (180) and its right one
		// up (0); a horizontal road's lower lane heads right (90) and its upper one left (270).
		foreach (int x in verticalRoads)
			for (int j = 0; j < height; j++)
			{
				setRoadTile(x, j, 180);
				setRoadTile(x + 1, j, 0);
			}

		foreach (int y in horizontalRoads)
			for (int i = 0; i < width; i++)
			{
				setRoadTile(i, y, 90);
				setRoadTile(i, y + 1, 270);
			}

		// An intersection is the 2x2 square where two roads cross, marked by its lower-left tile;
		// it has no lane direction, so no car stops in it.
		foreach (int x in verticalRoads)
			foreach (int y in horizontalRoads)
			{
				markers["intersections"].Add(new Vector2Int(x, y));
				for (int i = x; i < x + 2; i++)
					for (int j = y; j < y + 2; j++)
						roadDirectionMap[i, j] = -1;
			}

		foreach (int x in verticalRoads)
		{
			addExitRoad(new Vector2Int(x + 1, 0), new Vector2Int(x, 0), new Vector2Int(x - 1, 0), new Vector2Int(x - 1, wallSize - 1));
			addExitRoad(new Vector2Int(x, height - 1), new Vector2Int(x + 1, height - 1), new Vector2Int(x + 2, height - 1), new Vector2Int(x + 2, height - wallSize));
		}
		foreach (int y in horizontalRoads)
		{
			addExitRoad(new Vector2Int(0, y), new Vector2Int(0, y + 1), new Vector2Int(0, y + 2), new Vector2Int(wallSize - 1, y + 2));
			addExitRoad(new Vector2Int(width - 1, y + 1), new Vector2Int(width - 1, y), new Vector2Int(width - 1, y - 1), new Vector2Int(width - wallSize, y - 1));
		}

		addParkings(verticalRoads, horizontalRoads);
	}

	/// <summary>
	/// Road positions along one axis, keeping at least half a sector of sidewalk between a road and
	/// the walls; a map too small for that still gets one road through its middle.
	/// </summary>
	private List<int> getRoadLines(int size)
	{
		int firstInside = settings.WallSize + 1;
		int lastInside = size - settings.WallSize - 2;
		int margin = Mathf.Max(settings.MinSectorSize / 2, 3);

		List<int> lines = new List<int>();
		int position = firstInside + Random.Range(margin, settings.MinSectorSize + 1);
		while (position + 1 <= lastInside - margin)
		{
			lines.Add(position);
			position += 2 + Random.Range(settings.MinSectorSize, settings.MaxSectorSize + 1);
		}

		if (lines.Count == 0)
			lines.Add((firstInside + lastInside) / 2);

		return lines;
	}

	/// <summary>
	/// Road over water is a bridge: the tile stays road for the grid but gets no road piece.
	/// </summary>
	private void setRoadTile(int x, int y, int direction)
	{
		if (mapData[x, y] == WALLS_MARKER)
			replacedTiles[x, y] = true;

		mapData[x, y] = ROAD_MARKER;
		roadDirectionMap[x, y] = direction;
	}

	/// <summary>
	/// exitFirst and exitSecond are the road's two tiles on the map edge, ordered so that the
	/// direction between them turned 90 degrees points into the map. The bridge runs from
	/// bridgeStart on the map edge to bridgeEnd at the coast, along the tiles just beside the road.
	/// </summary>
	private void addExitRoad(Vector2Int exitFirst, Vector2Int exitSecond, Vector2Int bridgeStart, Vector2Int bridgeEnd)
	{
		markers["exitRoads"].Add(exitFirst);
		markers["exitRoads"].Add(exitSecond);

		if (settings.WallSize <= 0)
			return;

		markers["bridges"].Add(bridgeStart);
		markers["bridges"].Add(bridgeEnd);
	}

	/// <summary>
	/// Some blocks get a parking strip along a vertical road: a run of road tiles with no lane
	/// direction, an even 4 to 8 tiles long and two tiles clear of the block's corners.
	/// </summary>
	private void addParkings(List<int> verticalRoads, List<int> horizontalRoads)
	{
		int height = mapData.GetLength(1);

		List<int> blockStarts = new List<int> { settings.WallSize + 1 };
		List<int> blockEnds = new List<int>();
		foreach (int y in horizontalRoads)
		{
			blockEnds.Add(y - 1);
			blockStarts.Add(y + 2);
		}
		blockEnds.Add(height - settings.WallSize - 2);

		foreach (int x in verticalRoads)
		{
			for (int block = 0; block < blockStarts.Count; block++)
			{
				if (Random.Range(0f, 1f) > 0.35f)
					continue;

				int room = blockEnds[block] - blockStarts[block] + 1 - 4;
				int length = Mathf.Min(Random.Range(2, 5) * 2, room - room % 2);
				if (length < 4)
					continue;

				int column = Random.Range(0f, 1f) < 0.5f ? x - 1 : x + 2;
				Vector2Int start = new Vector2Int(column, blockStarts[block] + 2);
				Vector2Int end = new Vector2Int(column, start.y + length - 1);

				for (int j = start.y; j <= end.y; j++)
					mapData[column, j] = ROAD_MARKER;

				markers["parkings"].Add(start);
				markers["parkings"].Add(end);
			}
		}
	}

	private void createMergedCellsGrid(Transform parent, int width, int height)
	{
		GameObject mergedCellsContainer = new GameObject("MergedCellsContainer");
		mergedCellsContainer.transform.SetParent(parent, false);

		mergedCellsGrid = new Transform[(width + MergedCellTiles - 1) / MergedCellTiles, (height + MergedCellTiles - 1) / MergedCellTiles];
		for (int i = 0; i < mergedCellsGrid.GetLength(0); i++)
		{
			for (int j = 0; j < mergedCellsGrid.GetLength(1); j++)
			{
				GameObject mergedCell = new GameObject("MergedCell" + i + "_" + j);
				mergedCell.transform.SetParent(mergedCellsContainer.transform, false);
				mergedCellsGrid[i, j] = mergedCell.transform;
			}
		}
	}

	/// <summary>
	/// Campaign missions get their drop boxes on free sidewalk inside the walls, each loot rolled
	/// by weights. Box indices follow placement order from 0, as the results screen reads them.
	/// </summary>
	private void placeCampaignDropBoxes(Transform parent)
	{
		if (!GameData.Instance || prefabs.CampaignDropBox == null)
			return;

		Mission mission = GameData.Instance.GetCurrentMission();
		if (mission == null || mission.MissionType != MissionType.Campaign)
			return;

		// Reading the count reseeds Random with the mission seed, so placement reseeds after it.
		int boxesCount = mission.CampaignDropBoxes;
		Random.InitState(randomSeed + 1);

		List<Vector2Int> freeTiles = new List<Vector2Int>();
		int wallSize = settings.WallSize;
		for (int i = wallSize + 1; i < mapData.GetLength(0) - wallSize - 1; i++)
			for (int j = wallSize + 1; j < mapData.GetLength(1) - wallSize - 1; j++)
				if (mapData[i, j] == SIDEWALK_MARKER && !blockedTiles[i, j])
					freeTiles.Add(new Vector2Int(i, j));

		GameObject boxesContainer = new GameObject("CampaignDropBoxesContainer");
		boxesContainer.transform.SetParent(parent, false);

		for (int i = 0; i < boxesCount && freeTiles.Count > 0; i++)
		{
			int index = Random.Range(0, freeTiles.Count);
			Vector2Int tile = freeTiles[index];
			freeTiles.RemoveAt(index);
			blockedTiles[tile.x, tile.y] = true;

			GameObject box = Instantiate(prefabs.CampaignDropBox, new Vector3(tile.x, 0, tile.y) * GridCellSize, Quaternion.Euler(0, 90 * Random.Range(0, 4), 0), boxesContainer.transform);
			CampaignDropBox campaignDropBox = box.GetComponent<CampaignDropBox>();
			campaignDropBox.SetCampaignDropBoxUsingWeights();
			campaignDropBox.Initialize(false);
		}
	}
}
