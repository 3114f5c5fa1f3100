/*
 * Scatters car prefabs over the map in two passes: first along parking marker pairs, then on road
 * tiles. PlaceTiles seeds the random generator and stores settings and prefabs for both passes.
 * Each car gets a random position jitter and is only spawned where a physics box check at its
 * bounding size reports no collider.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapGeneratorCarsPlacer
{
	private MapGeneratorPrefabs prefabs;
	private MapGeneratorSettings settings;
	private GameObject carsContainer;

	public void PlaceTiles(MapGeneratorSettings settings, MapGeneratorPrefabs prefabs, int[,] mapData, int[,] roadDirectionMap, bool[,] blockedTiles, Dictionary<string, List<Vector2Int>> markers, int randomSeed, Transform parent, Transform[,] mergedCellsGrid)
	{
		Random.InitState(randomSeed);

		carsContainer = new GameObject("CarsContainer");
		carsContainer.transform.parent = parent;

		this.prefabs = prefabs;
		this.settings = settings;

		// Requires a "parkings" entry in markers; the dictionary indexer throws if it is missing.
		placeParkingCars(blockedTiles, markers["parkings"], mergedCellsGrid);
		placeCarsOnRoads(mapData, blockedTiles, roadDirectionMap);
	}

	/// <summary>
	/// Each marker pair spans a parking strip, walked two tiles at a time; where both tiles are
	/// unblocked, three slots are tried, each filled with 40% chance.
	/// </summary>
	private void placeParkingCars(bool[,] blockedTiles, List<Vector2Int> parkingMarkers, Transform[,] mergedCellsGrid)
	{
		for(int parkingMarkerIndex = 0; parkingMarkerIndex < parkingMarkers.Count; parkingMarkerIndex+=2)
		{
			Vector2Int startMarker = parkingMarkers[parkingMarkerIndex];
			Vector2Int endMarker = parkingMarkers[parkingMarkerIndex+1];

			Vector2Int parkingMarkerDirectionVector = endMarker - startMarker;

			// Inclusive tile count. Example: an end 4 tiles from the start gives 5, and the loop
			// below runs (int)(5*0.5) = 2 steps, covering tiles 0 to 3 and leaving the last tile
			// empty.
			int carsToParkAmount = (int)System.Math.Max(System.Math.Abs(parkingMarkerDirectionVector.x), System.Math.Abs(parkingMarkerDirectionVector.y)) + 1;

			Vector2Int parkingDirection = MathUtils.NormalizeDirection(parkingMarkerDirectionVector);

			// Parked cars stand crosswise to the strip, facing one way or the other.
			float firstSideRotation = MathUtils.Vector2IntToRotation(parkingDirection) + 90;
			float secondSideRotation = MathUtils.Vector2IntToRotation(parkingDirection) + 270;

			//avoid fully overlapping prefabs, which sometimes happen in 3/4th rotated orientations
			Vector2 startingPos = (Vector2)startMarker - (Vector2)parkingDirection / 6.0f;

			//each car is 2/3rd wide
			Vector2 unitPerCar = (Vector2)parkingDirection * 2.0f / 3.0f;

			for(int markerOffset = (int)(carsToParkAmount * 0.5f), lineOffset = 0; lineOffset < markerOffset; lineOffset++)
			{
				Vector2Int spawnPoint = startMarker + parkingDirection * lineOffset * 2;
				Vector2Int aboveSpawnPoint = spawnPoint + parkingDirection;

				if (!blockedTiles[spawnPoint.x, spawnPoint.y] && !blockedTiles[aboveSpawnPoint.x, aboveSpawnPoint.y])
				for(int i = 0; i < 3; i++)
				{
					if (Random.Range(0.0f, 1.0f) > 0.6f)
					{
						// 75% of cars take the first side's heading.
						float baseRotation = Random.Range(0.0f, 1.0f) < 0.75f ? firstSideRotation : secondSideRotation;
						float rotationOffset = Random.Range(-15.0f, 15.0f);
						baseRotation += rotationOffset;

						Quaternion rotation = Quaternion.Euler(0, baseRotation, 0);

						Vector3 positionOffset = new Vector3(Random.Range(-0.4f, 0.4f), 0, Random.Range(-0.4f, 0.4f));
						// Slot index i + 3*lineOffset times 2/3 tile gives three slots per
						// two-tile step. Example: lineOffset 1 and i 2 give slot 5, 10/3 tiles
						// past startingPos.
						Vector3 pos = new Vector3((startingPos.x + unitPerCar.x * (i + 3*lineOffset)) * MapGenerator.GridCellSize, 0, (startingPos.y + unitPerCar.y * (i + 3*lineOffset)) * MapGenerator.GridCellSize) + positionOffset;

						// Jitter of at most 5/3 instead of the default 5 keeps parked cars near
						// their slot.
						instantiateCar(prefabs.CarsPrefabs.GetRandomPrefab(), pos.x, pos.z, rotation, carsContainer.transform, 5.0f/3.0f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Visits interior tiles only, so neighbour lookups at ±1 stay in the grid. An unblocked tile
	/// with a road direction other than -1 gets a car with probability CarsAmount, set between it
	/// and a random matching neighbour; both tiles are then set to -1 so no later car uses them.
	/// </summary>
	private void placeCarsOnRoads(int[,] mapData, bool[,] blockedTiles, int[,] roadDirectionMap)
	{
		Vector2Int[] directions = new Vector2Int[] { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left };
		int[,] availableRoadDirectionMap = new int[roadDirectionMap.GetLength(0), roadDirectionMap.GetLength(1)];
		// Working copy, so the caller's roadDirectionMap is not changed while tiles get used up.
		System.Array.Copy(roadDirectionMap, availableRoadDirectionMap, roadDirectionMap.Length);
		
		for(int i = 1; i < mapData.GetLength(0)-1; i++)
		{
			for(int j = 1; j < mapData.GetLength(1)-1; j++)
			{
				// A draw above 1 - CarsAmount happens with about CarsAmount probability, e.g. 0.3
				// gives about 30%.
				if (availableRoadDirectionMap[i,j] != -1 && !blockedTiles[i,j] && Random.Range(0.0f, 1.0f) > 1-settings.CarsAmount)
				{
					Vector2Int neighbourRoadTile = getRandomCarNeighbourTile(mapData, blockedTiles, availableRoadDirectionMap, i, j, directions);

					if (neighbourRoadTile.x != -1)
					{
						float neighbourOffset = Random.Range(0.05f, 0.95f);
						// Linear blend between the two tiles. Example: tile (10,4), neighbour
						// (11,4) and offset 0.25 give x = 10*0.25 + 11*0.75 = 10.75 cells.
						float posX = (i * neighbourOffset + (neighbourRoadTile.x)*(1-neighbourOffset)) * MapGenerator.GridCellSize;
						float posZ = (j * neighbourOffset + (neighbourRoadTile.y)*(1-neighbourOffset)) * MapGenerator.GridCellSize;

						// The road direction value is used as a yaw in degrees, with up to 10
						// degrees of noise either way.
						Quaternion rotation = Quaternion.Euler(0, availableRoadDirectionMap[i,j] + Random.Range(-10.0f, 10.0f), 0);
						instantiateCar(prefabs.CarsPrefabs.GetRandomPrefab(), posX, posZ, rotation, carsContainer.transform);

						availableRoadDirectionMap[neighbourRoadTile.x,neighbourRoadTile.y] = -1;
						availableRoadDirectionMap[i,j] = -1;
					}
				}
			}
		}
	}

	/// <summary>
	/// A neighbour qualifies when it carries the same road direction value as (x,y) and is
	/// unblocked; (-1,-1) means none did, which the caller tests through x.
	/// </summary>
	private Vector2Int getRandomCarNeighbourTile(int[,] mapData, bool[,] blockedTiles, int[,] roadDirectionMap, int x, int y, Vector2Int[] directions)
	{
		List<Vector2Int> possibleNeigbours = new List<Vector2Int>();
		for(int i = 0; i < directions.Length; i++)
		{
			int neighbourX = x + directions[i].x;
			int neighbourY = y + directions[i].y;

			if (roadDirectionMap[neighbourX, neighbourY] != -1)
				if (roadDirectionMap[neighbourX, neighbourY] == roadDirectionMap[x, y])
				{
					if (!blockedTiles[neighbourX, neighbourY])
					{
						possibleNeigbours.Add(new Vector2Int(neighbourX, neighbourY));
					}
				}
		}

		if (possibleNeigbours.Count > 0)
		{
			return possibleNeigbours[Random.Range(0, possibleNeigbours.Count)];
		}

		return new Vector2Int(-1, -1);
	}

	/// <summary>
	/// Adds up to ±maxPosDeviation to both coordinates, then spawns only if a box of the prefab's
	/// PrefabBoundingBox size, raised so its bottom is 0.01 above y = 0, overlaps no collider. The
	/// prefab must carry a PrefabBoundingBox.
	/// </summary>
	private void instantiateCar(GameObject car, float posX, float posZ, Quaternion rotation, Transform parent, float maxPosDeviation = 5.0f)
	{
		posX += Random.Range(-maxPosDeviation, maxPosDeviation);
		posZ += Random.Range(-maxPosDeviation, maxPosDeviation);

		Vector3 size = car.GetComponent<PrefabBoundingBox>().Size;

		if (canPrefabBeSpawned(new Vector3(posX, size.y / 2 + 0.01f, posZ), size / 2, rotation))
		{
			GameObject instantiatedCar = GameObject.Instantiate(car, parent);
			instantiatedCar.transform.position = new Vector3(posX, 0, posZ);
			instantiatedCar.transform.rotation = rotation;
		}
	}

	private bool canPrefabBeSpawned(Vector3 position, Vector3 size, Quaternion rotation)
	{
		return !Physics.CheckBox(position, size, rotation);
	}
}
