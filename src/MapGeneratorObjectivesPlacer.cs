/*
 * Places the player and mission objectives when a GameData instance exists. It seeds the random
 * generator, falls back to the campaign's first mission when none is set, creates missing
 * objective objects, then picks grid points: the player spawn first, then one per required
 * objective place. Each chosen point blocks a 1-tile ring in blockedTiles and a 3-tile ring in a
 * local grid, keeping later objective points apart. The player is moved to the born position and
 * given a parachute landing handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapGeneratorObjectivesPlacer
{
	private MapGeneratorSettings settings;

	public void PlaceTiles(MapGeneratorSettings settings, int[,] mapData, bool[,] blockedTiles, int randomSeed)
	{
		if (GameData.Instance)
		{
			Random.InitState(randomSeed);

			if (GameData.Instance.GetCurrentMission() == null)
				GameData.Instance.setSessionDataForLevel(0, GameData.Instance.getCampaign().GetFirstMission(), null);

			this.settings = settings;

			Mission mission = GameData.Instance.GetCurrentMission();
			List<ObjectiveData> objectivesData = mission.ObjectivesData;

			for(int i = 0; i < objectivesData.Count; i++)
			{
				if (objectivesData[i].ObjectiveGameObject == null)
				{
					objectivesData[i].CreateObjective(null);
				}
			}

			// Index 0 of the result is the player spawn point and objective places follow from
			// index 1, which is why counter starts at 1.
			List<Vector2Int> markedPositions = findAndMarkMissionKeyPoints(mapData, blockedTiles, mission);

			GameObject playerGameObject = LevelController.Instance.player;

			GameObject bornPoint = MapPosManager.inst.GetBornPos().gameObject;

			playerGameObject.transform.position = bornPoint.transform.position;
			playerGameObject.SetActive(true);
			ParachuteLandingAnimationHandler animationHandler = playerGameObject.AddComponent<ParachuteLandingAnimationHandler>();

			// In challenge mode the landing handler runs with the parachute turned off.
			if (ObvaTixGameConfigs.mode == GameMode.Challenge)
			{
				animationHandler.usePara = false;
			}

			int counter = 1;
			for(int i = 0; i < objectivesData.Count; i++)
			{
				// Objects are walked in the order findAndMarkMissionKeyPoints added places, so
				// object n of the whole run takes markedPositions[n+1].
				foreach(GameObject objective in objectivesData[i].Objective.GetObjectiveGameObjects())
				{
					// A mission that gives its objectives' places gets them (the key points marked above); the others keep the landing point.
					objective.transform.position = mission.ObjectivesGridSpawnPoints.Length > 0 ? new Vector3(markedPositions[counter].x, 0, markedPositions[counter].y) * MapGenerator.GridCellSize : bornPoint.transform.position;
					counter++;
				}
			}
		}
	}

	private List<Vector2Int> findAndMarkMissionKeyPoints(int[,] mapData, bool[,] blockedTiles, Mission mission)
	{
		List<ObjectiveData> objectivesData = mission.ObjectivesData;
		List<Vector2Int> result = new List<Vector2Int>();

		bool[,] blockedObjectiveTiles = new bool[mapData.GetLength(0), mapData.GetLength(1)];

		// A spawn point of (0,0) counts as unset, so a random non-wall tile with a free ring is
		// chosen instead.
		Vector2Int spawnPoint = mission.PlayerGridSpawnPoint; 
		if (mission.PlayerGridSpawnPoint.x == 0 && mission.PlayerGridSpawnPoint.y == 0)
			spawnPoint = findRandomSpawnPoint(mapData, blockedTiles, blockedObjectiveTiles, false, 1);

		markSpawnPoint(mapData, blockedTiles, blockedObjectiveTiles, spawnPoint);
		result.Add(spawnPoint);

		bool useProvidedObjectivesPositions = true;
		int objectivesSpawnPointsAmount = mission.GetRequiredSpawnPoints();

		// A configured list whose length differs from the required count is logged and ignored,
		// and random points are used for every objective.
		if (mission.ObjectivesGridSpawnPoints.Length > 0 && objectivesSpawnPointsAmount != mission.ObjectivesGridSpawnPoints.Length)
		{
			useProvidedObjectivesPositions = false;
			Debug.LogError("Wrong amount of objectives spawn points defined in configuration");
		}

		if (mission.ObjectivesGridSpawnPoints.Length == 0)
			useProvidedObjectivesPositions = false;

		int createdSpawnPoints = 0;

		for(int i = 0; i < objectivesData.Count; i++)
		{
			for(int j = 0; j < objectivesData[i].Objective.GetRequiredPlacesCount(); j++)
			{
				// Objectives that can spawn anywhere get Vector2Int.zero so result indexes stay
				// aligned with the objects, and they block no tiles.
				if (objectivesData[i].Objective.CanSpawnAnywhere())
				{
					result.Add(Vector2Int.zero);
				}
				else
				{
					// createdSpawnPoints indexes the configured list and advances only for
					// objectives that need a real place.
					Vector2Int objectiveSpawnPoint = useProvidedObjectivesPositions ? mission.ObjectivesGridSpawnPoints[createdSpawnPoints] : findRandomSpawnPoint(mapData, blockedTiles, blockedObjectiveTiles, settings.SpawnObjectivesOnPlazasOnly, 1);
					createdSpawnPoints++;
					markSpawnPoint(mapData, blockedTiles, blockedObjectiveTiles, objectiveSpawnPoint);
					result.Add(objectiveSpawnPoint);
				}
			}
		}
		return result;
	}

	private void markSpawnPoint(int[,] mapData, bool[,] blockedTiles, bool[,] blockedObjectiveTiles, Vector2Int spawnPoint)
	{
		// Example: a point at (10,10) blocks tiles 9 to 11 for later placers and 7 to 13 for later
		// objective picks.
		int blockedSpaceRadius = 1; //how many neighbour tiles from spawnpoint to block
		int blockedSpaceRadiusObjectives = 3; //how many neighbour tiles from spawnpoint to block

		markBlockedTilesAroundSpawnPoint(mapData, blockedTiles, spawnPoint.x, spawnPoint.y, blockedSpaceRadius);
		markBlockedTilesAroundSpawnPoint(mapData, blockedObjectiveTiles, spawnPoint.x, spawnPoint.y, blockedSpaceRadiusObjectives);
	}

	/// <summary>
	/// Collects every tile at least ObjectivesSpawnPointsMapEdgeBounds from the edge that passes
	/// isValidSpawnPoint and picks one at random; an empty candidate list makes the indexer throw.
	/// </summary>
	private Vector2Int findRandomSpawnPoint(int[,] mapData, bool[,] blockedTiles, bool[,] blockedObjectiveTiles, bool onlyPlazaTile, int size) 
	{
		int objectiveSpawnPointBounds = settings.ObjectivesSpawnPointsMapEdgeBounds;
		List<Vector2Int> filteredSpawnPoints = new List<Vector2Int>();

		for(int i = objectiveSpawnPointBounds; i < mapData.GetLength(0) - objectiveSpawnPointBounds; i++)
			for(int j = objectiveSpawnPointBounds; j < mapData.GetLength(1) - objectiveSpawnPointBounds; j++)
				if (isValidSpawnPoint(mapData, blockedTiles, blockedObjectiveTiles, i, j, onlyPlazaTile, size))
					filteredSpawnPoints.Add(new Vector2Int(i, j));

		return filteredSpawnPoints[Random.Range(0, filteredSpawnPoints.Count)];
	}

	/// <summary>
	/// Checks the tile and a one-tile ring (size 1 gives a 3x3 area): each cell must be unblocked
	/// in both grids and not a wall, and with onlyPlazaTile not 4 either. The ring reads x-1 and
	/// y-1, so the edge bound must be at least 1 to stay in the grid.
	/// </summary>
	private bool isValidSpawnPoint(int [,] mapData, bool[,] blockedTiles, bool[,] blockedObjectiveTiles, int x, int y, bool onlyPlazaTile, int size)
	{
		for(int i = -1; i < size+1; i++)
		{
			for(int j = -1; j < size+1; j++)
			{
				if (blockedTiles[x + i, y + j] || blockedObjectiveTiles[x + i, y + j])
					return false;

				if (onlyPlazaTile)
				{
					if (mapData[x + i, y + j] == MapGenerator.WALLS_MARKER || mapData[x + i, y + j] == 4) //4 is for parking
						return false;
				}
				else
				{
					if (mapData[x + i, y + j] == MapGenerator.WALLS_MARKER)
						return false;
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Marks the (2*width+1) square around (x,y), clipped to the grid, in whichever grid is passed;
	/// markSpawnPoint uses it for both blockedTiles and the objective grid.
	/// </summary>
	private void markBlockedTilesAroundSpawnPoint(int[,] mapData, bool[,] blockedObjectiveTiles, int x, int y, int width)
	{
		for(int i = x - width; i <= x + width; i++)
			for(int j = y - width; j <= y + width; j++)
				if (!MathUtils.IsOutOfBounds(new Vector2Int(i, j), mapData))
					blockedObjectiveTiles[i, j] = true;
	}
}
