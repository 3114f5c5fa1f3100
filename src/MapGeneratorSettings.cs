/*
 * Asset of map generator tuning values: map and sector size bounds, a car amount limited to 0–1,
 * wall size, and objective spawn rules.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewMapGeneratorSettings", menuName = "Config/MapGenerator/MapGeneratorSettings")]
public class MapGeneratorSettings : ScriptableObject {
  public int MinMapSize = 40;
  public int MaxMapSize = 50;
  public int MinSectorSize = 10;
  public int MaxSectorSize = 16;

  [Range(0f, 1f)]
  public float CarsAmount = 0.25f;
  public int WallSize = 4;
  public bool SpawnObjectivesOnPlazasOnly = true;
  public int ObjectivesSpawnPointsMapEdgeBounds = 9;
}
