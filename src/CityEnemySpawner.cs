/*
 * Scatters enemy spawn points over the generated city map at Start, then spawns each one only
 * while the player is near it. Start splits the map rect into a step-by-step grid and places
 * perAreaMonsterCount NavMesh points per cell. Each point gets an enemy id chosen so the running
 * mix follows the mission's easy-mode weights. Update walks the shared enemiesInfo list every
 * frame, and the death and despawn callbacks update its flags and saved health, so an enemy that
 * despawned alive comes back with the health it left with.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class CityEnemySpawner : MonoBehaviour
{
    /// <summary>
    /// Matches the number of points markEnemiesPositions places: at the default factor 0.2,
    /// ceil(1/0.2) is 5, so 5 × 5 cells × 3 per cell gives 75.
    /// </summary>
    public int GetMaxEnemiesCount()
    {
        return Mathf.CeilToInt(1 / mapDivisionFactor) * Mathf.CeilToInt(1 / mapDivisionFactor) * perAreaMonsterCount;
    }
    [SerializeField, Range(0.2f, 1f), Tooltip("1 must be divisible by this number")]
    private float mapDivisionFactor = 0.2f;

    [SerializeField] private int perAreaMonsterCount = 3;
    
    [SerializeField] private float distanceWhereWeActivateEnemy = 30;
    [SerializeField] private MapGenerator mapGenerator;

    private GameObject player;
    private List<EnemyInfo> enemiesInfo;
    private Dictionary<int, int> enemiesCount;
    private Dictionary<int, float> enemiesWeights;
    private List<int> idsThatCanSpawn;
    private int spawnedEnemiesCount;
    private float totalWeight;
    private float sqrDistanceToActivateEnemy;
    /// <summary>
    /// Disabling before Start has run means Start and Update never run, so no points are placed for
    /// live-event missions or before any level is completed.
    /// </summary>
    private void Awake()
    {
        if (GameData.Instance.GetCurrentMission().MissionType == MissionType.LiveEvent || GameData.Instance.getHighestCompletedLevel() < 0)
        {
            enabled = false;
        }
        enemiesInfo = new List<EnemyInfo>();
        player = LevelController.Instance.player;
    }

    /// <summary>
    /// Each enemy id may appear only once in EasyModeWeights, since Dictionary.Add throws on a
    /// repeated key.
    /// </summary>
    private void initializeEnemiesInfo()
    {
        enemiesWeights = new Dictionary<int, float>();
        enemiesCount = new Dictionary<int, int>();
        idsThatCanSpawn = new List<int>();
        spawnedEnemiesCount = 0;
        var currentMission = GameData.Instance.GetCurrentMission();
        totalWeight = 0;
        for (int i = 0; i < currentMission.EasyModeWeights.Length; i++)
        {
            enemiesWeights.Add((int)currentMission.EasyModeWeights[i].EnemyId, currentMission.EasyModeWeights[i].Weight);
            enemiesCount.Add((int)currentMission.EasyModeWeights[i].EnemyId, 0);
            totalWeight += currentMission.EasyModeWeights[i].Weight;
        }
    }

    /// <summary>
    /// The squared radius is cached for sqrMagnitude checks, and the weights must be set up first
    /// because every placed point draws its enemy id.
    /// </summary>
    private void Start()
    {
        sqrDistanceToActivateEnemy = distanceWhereWeActivateEnemy * distanceWhereWeActivateEnemy;
        initializeEnemiesInfo();
        
        getMapRectData(out Rect mapRect, out int width, out int height, out int step);
        markEnemiesPositions(step, mapRect, width, height);
    }

    private void getMapRectData(out Rect mapRect, out int width, out int height, out int step)
    {
        mapRect = mapGenerator.GetMapRect();
        // width and height are one grid cell, not the whole map: a 100 × 80 map at factor 0.2
        // gives 20 × 16 cells, with step 5 per axis.
        width = (int) (mapRect.width * mapDivisionFactor);
        height = (int) (mapRect.height * mapDivisionFactor);
        step = Mathf.CeilToInt(1 / mapDivisionFactor);
    }

    private void markEnemiesPositions(int step, Rect mapRect, int width, int height)
    {
        for (int i = 0; i < step; i++)
        {
            for (int j = 0; j < step; j++)
            {
                // Cell (i, j) is offset from the map corner by i cell widths and j cell heights,
                // and tempList holds only this cell's points, so spacing is checked within one
                // cell.
                Rect newRect = new Rect(mapRect.position.x + width * i, mapRect.position.y + height * j, width, height);
                List<Vector3> tempList = new List<Vector3>();
                for (int k = 0; k < perAreaMonsterCount; k++)
                {
                    findNewPosition(newRect, width, height, tempList, ref k);
                }
            }
        }
    }

    /// <summary>
    /// Places one point for slot k, or steps k back so the caller's loop retries the slot.
    /// </summary>
    private void findNewPosition(Rect newRect, int width, int height, List<Vector3> tempList, ref int k)
    {
        Vector3 safeSpawnPosition;
        // Rolls a point in the middle 70% of the cell (a 15% margin on each side; the Rect's y
        // maps to world z) until it is clear of every earlier point in the same cell.
        do
        {
            safeSpawnPosition = new Vector3(0, 0, 0)
            {
                x = Random.Range(newRect.position.x + width * 0.15f, newRect.position.x + width - width * 0.15f),
                z = Random.Range(newRect.position.y + height * 0.15f, newRect.position.y + height - height * 0.15f)
            };
        } while (listContainsClosePosition(tempList, safeSpawnPosition));
        // Searches every NavMesh area (mask -1) within the mean cell size; on failure, k-- cancels
        // the caller's k++ so the same slot is rolled again.
        if (!NavMesh.SamplePosition(safeSpawnPosition, out NavMeshHit navMeshHit, (width + height) / 2f, -1))
        {
            k--;
            return;
        }
        Vector2 surfacePosition = new Vector2(navMeshHit.position.x, navMeshHit.position.z);
        enemiesInfo.Add(new EnemyInfo{EnemyId = getEnemyIdToSpawn(), RootPosition = surfacePosition});
        tempList.Add(new Vector3(navMeshHit.position.x, 0, navMeshHit.position.z));
    }
    

    /// <summary>
    /// True when any stored point lies within √6 ≈ 2.45 units, compared through the squared length.
    /// </summary>
    private static bool listContainsClosePosition(List<Vector3> positions, Vector3 currentPosition)
    {
        foreach (var position in positions)
        {
            if((currentPosition - position).sqrMagnitude < 6)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the id whose spawned share falls furthest below its target share weight/totalWeight,
    /// picking at random among ids within 0.001 of the best. E.g. weights A=2, B=1: first A scores
    /// −0.67 and B −0.33, so A wins; next A 1−0.67=0.33 and B 0−0.33=−0.33, so B wins; then A
    /// 0.5−0.67=−0.17 beats B 0.17.
    /// </summary>
    private EnemyIds getEnemyIdToSpawn()
    {
        float distance = float.MaxValue;
        idsThatCanSpawn.Clear();
        foreach (var enemyCount in enemiesCount)
        {
            float currentIdDistance;
            // Before anything is counted the share is zero, and this branch avoids dividing by
            // zero.
            if (spawnedEnemiesCount == 0)
            {
                currentIdDistance = -enemiesWeights[enemyCount.Key] / totalWeight;
            }
            else
            {
                currentIdDistance = (float) enemyCount.Value / spawnedEnemiesCount - enemiesWeights[enemyCount.Key] / totalWeight;
            }
            if (currentIdDistance < distance)
            {
                idsThatCanSpawn.Clear();
                distance = currentIdDistance;
                idsThatCanSpawn.Add(enemyCount.Key);
            }
            else if (Mathf.Abs(currentIdDistance - distance) < 0.001f)
            {
                idsThatCanSpawn.Add(enemyCount.Key);
            }
        }

        // The counters change as soon as an id is assigned to a point, not when the enemy is
        // actually spawned.
        spawnedEnemiesCount++;
        var enemyToSpawn = (EnemyIds) idsThatCanSpawn[Random.Range(0, idsThatCanSpawn.Count)];
        enemiesCount[(int) enemyToSpawn]++;
        return enemyToSpawn;
    }

    /// <summary>
    /// A point that is near but fails to spawn is simply tried again on the next frame.
    /// </summary>
    private void Update()
    {
        Vector3 trasformPosition = player.transform.position;
        Vector2 playerSurfacePosition = new Vector2(trasformPosition.x,
            trasformPosition.z);
        for (int i = 0; i < enemiesInfo.Count; i++)
        {
            var enemyInfo = enemiesInfo[i];
            if (!enemyInfo.EnemySpawned && !enemyInfo.EnemyKilled && !isEnemyFarFromThePlayer(enemyInfo, playerSurfacePosition)
                && tryToSpawnEnemy(new Vector3(enemyInfo.RootPosition.x, 0, enemyInfo.RootPosition.y), enemyInfo))
            {
                markSpawnedEnemy(enemyInfo);
            }
        }
    }

    /// <summary>
    /// The per-axis check rejects most distant points before the squared-distance test is needed.
    /// </summary>
    private bool isEnemyFarFromThePlayer(EnemyInfo enemyInfo, Vector2 playerSurfacePosition)
    {
        if (Mathf.Abs(enemyInfo.RootPosition.x - playerSurfacePosition.x) > distanceWhereWeActivateEnemy ||
            Mathf.Abs(enemyInfo.RootPosition.y - playerSurfacePosition.y) > distanceWhereWeActivateEnemy)
        {
            return true;
        }
        return (playerSurfacePosition - enemyInfo.RootPosition).sqrMagnitude > sqrDistanceToActivateEnemy;
    }

    /// <summary>
    /// Uses the first spawn SpawnerUtils reports; with none available the point stays unspawned.
    /// </summary>
    private static bool tryToSpawnEnemy(Vector3 position, EnemyInfo enemyInfo)
    {
        var availableSpawns = SpawnerUtils.GetAvailableSpawns(position, 3, 2, 10, 0, 1, 1, false);
        if (availableSpawns.Count <= 0)
        {
            return false;
        }
        enemyInfo.GameObject = SpawnerUtils.SpawnEnemy(availableSpawns[0], enemyInfo.EnemyId, EnemyMode.Normal, false, true);
        return true;
    }

    /// <summary>
    /// A DeSpawnHealth of 0 means no health was saved; the despawn handler gets a link back to this
    /// entry.
    /// </summary>
    private void markSpawnedEnemy(EnemyInfo enemyInfo)
    {
        enemyInfo.EnemySpawned = true;
        enemyInfo.HealthHandler = enemyInfo.GameObject.GetComponent<HealthHandler>();
        if (enemyInfo.DeSpawnHealth > 0)
        {
            enemyInfo.HealthHandler.setHealth(enemyInfo.DeSpawnHealth);
        }
        var spawnedEnemyHandler = enemyInfo.GameObject.GetComponent<SpawnedEnemyHandler>();
        spawnedEnemyHandler.enemyInfo = enemyInfo;
        spawnedEnemyHandler.OnEnemyDespawn += onEnemyDeSpawn;
        enemyInfo.HealthHandler.addOnDeathCallback(onEnemyDeath);
    }

    /// <summary>
    /// Marking the matching entry killed stops Update from ever spawning it again.
    /// </summary>
    private void onEnemyDeath(GameObject go)
    {
        for (int i = 0; i < enemiesInfo.Count; i++)
        {
            if (enemiesInfo[i].GameObject != go) continue;
            enemiesInfo[i].EnemyKilled = true;
            return;
        }
    }

    /// <summary>
    /// A live enemy is marked unspawned so Update can respawn it, and its current health is kept
    /// for markSpawnedEnemy.
    /// </summary>
    private static void onEnemyDeSpawn(EnemyInfo enemyInfo)
    {
        if(enemyInfo.HealthHandler.isDead())
            return;

        enemyInfo.EnemySpawned = false;
        enemyInfo.DeSpawnHealth = enemyInfo.HealthHandler.getHealth();
    }
}
