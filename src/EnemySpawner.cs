/*
 * Spawns enemies around the spawner or at scripted horde points, and tracks a count per enemy type
 * plus a list of the live spawned objects. Start builds the weight and count tables from the
 * current mission, then subscribes to player-enable and evacuation events. Each spawn registers
 * callbacks on the enemy's HealthHandler, and these later undo the counts and raise
 * EnemiesCountChangedCallback. lastWaveTimestamp is parked near float.MaxValue while a wave runs,
 * and is reset to Time.time when the wave ends or the spawner is activated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class EnemySpawner : MonoBehaviour
{
    [SerializeField] protected EnemySpawnerSettings spawnerSettings;
    [SerializeField] protected bool shouldAttachSkull;

    /// <summary>
    /// Keyed by position in the mission's EasyModeWeights array, not by enemy id. enemiesCount and
    /// getEnemyIdToSpawn use the same keys.
    /// </summary>
    public Dictionary<int, float> enemiesWeights;

    protected float lastWaveTimestamp;
    protected bool isSpawnerActive;
    protected float distanceFromCenter;
    /// <summary>
    /// Live enemies per weight index; incremented on spawn and decremented from the disable
    /// callback.
    /// </summary>
    protected Dictionary<int, int> enemiesCount;
    protected float largestCheckRadius;
    protected List<GameObject> spawnedEnemies;
    /// <summary>
    /// Live enemies from this spawner; checked against MaxEnemiesCount in the periodic wave and
    /// used as the denominator when choosing a type.
    /// </summary>
    protected int spawnedEnemiesCount;
    
    /// <summary>
    /// Shared buffer returned by both getAvailableSpawns overloads, so a returned list is only
    /// valid until the next call refills it.
    /// </summary>
    private List<Vector3> availableSpawnsList;
    private List<int> idsThatCanSpawn;
    private WeightedEnemy[] weightedEnemies;
    private float totalWeight;
    private HealthHandler.DeathCallback deathCallback;
    /// <summary>
    /// While a horde wave runs, this flag makes each removal report a countdown of tempEnemiesCount
    /// instead of the live count.
    /// </summary>
    private bool spawningEnemies;
    private int tempEnemiesCount;

    public delegate void EnemiesCountChanged(int enemiesCount);

    public event EnemiesCountChanged EnemiesCountChangedCallback;

    protected virtual void Start()
    {
        availableSpawnsList = new List<Vector3>();
        spawnedEnemies = new List<GameObject>();
        spawnedEnemiesCount = 0;
        distanceFromCenter = 1f;
        tempEnemiesCount = 0;
        spawningEnemies = false;
        // populateEnemiesInfo must run first because findLargestCheckRadius reads the keys of
        // enemiesWeights.
        populateEnemiesInfo();
        findLargestCheckRadius();
        LevelController.Instance.player.GetComponent<PlayerController>().PlayerEnabled += restartTimeOnPlayerEnabled;
        MissionController.Instance.EvacuationStartedAction += DisableOnEvacuation;
    }

    abstract protected void Update();

    protected virtual void DisableOnEvacuation() => enabled = false;

    public void AddOnDeathCallback(HealthHandler.DeathCallback callback)
    {
        deathCallback += callback;
    }

    public virtual void AttachSpawnPoints(List<Vector3> spawnPoints)
    {
    }

    public void SetSpawnerActive(bool active)
    {
        isSpawnerActive = active;
        // Activation also resets the wave timer to now.
        lastWaveTimestamp = Time.time;
    }

    public int GetMaxEnemiesCount() => spawnerSettings.MaxEnemiesCount;
    public bool IsSpawnerActive() => isSpawnerActive;

    public virtual int GetTotalEnemiesCount() => 0;

    public GameObject GetAnyEnemy() => spawnedEnemies.Count > 0 ? spawnedEnemies[0] : null;

    public virtual List<EnemySpecs> GetSpawnerEnemySpecs()
    {
        return null;
    }

    protected virtual void populateEnemiesInfo()
    {
        weightedEnemies = GameData.Instance.GetCurrentMission().EasyModeWeights;
        // Pairs each array index with its Weight; e.g. weights 3 and 1 give {0:3, 1:1},
        // enemiesCount {0:0, 1:0} and totalWeight 4.
        enemiesWeights =
            new Dictionary<int, float>
            (
            weightedEnemies
            .Select((enemy, i) => (i, enemy.Weight))
            .ToDictionary(item => item.i, item => item.Weight)
            );
        enemiesCount = new Dictionary<int, int>(weightedEnemies.Select((enemy, i) => i).ToDictionary(i => i, i => 0));
        idsThatCanSpawn = new List<int>();

        totalWeight = enemiesWeights.Sum(pair => pair.Value);
    }

    protected virtual void findLargestCheckRadius()
    {
        largestCheckRadius = SpawnerUtils.GetCheckRadiusForEnemySpecs(enemiesWeights.Keys.ToList());
    }

    protected virtual IEnumerator spawnNewWave(EnemyMode enemyMode, bool killIfFarFromPlayer, bool ignoreActive = false)
    {
        // Parks the timestamp near float.MaxValue, so time elapsed since the last wave stays
        // negative until this wave ends and stores Time.time.
        lastWaveTimestamp = float.MaxValue - spawnerSettings.WaveInterval;
        int enemiesToSpawn = spawnerSettings.EnemiesPerWaveCount;
        while (enemiesToSpawn > 0)
        {
            List<Vector3> availableSpawns = getAvailableSpawns(transform.position);
            // Each spawn point is tried at most once per pass and removed whether or not the spawn
            // succeeds; if enemies remain, a fresh set is queried after 500 ms.
            while (availableSpawns.Count > 0 && enemiesToSpawn > 0)
            {
                // While inactive (unless ignoreActive) or at the cap, this waits 100 ms and checks
                // again without using up a spawn point.
                if (
                    !isSpawnerActive && !ignoreActive
                    || spawnedEnemiesCount == spawnerSettings.MaxEnemiesCount
                    )
                {
                    yield return CoroutineUtils.General.WaitFor100Ms;
                    continue;
                }

                int randomIndex = UnityEngine.Random.Range(0, availableSpawns.Count);
                if (spawnEnemy(getEnemyIdToSpawn(), availableSpawns[randomIndex], enemyMode, killIfFarFromPlayer))
                    --enemiesToSpawn;
                availableSpawns.RemoveAt(randomIndex);
                yield return CoroutineUtils.General.WaitFor50Ms;
            }

            if (enemiesToSpawn > 0)
            {
                yield return CoroutineUtils.General.WaitFor500Ms;
            }
        }

        lastWaveTimestamp = Time.time;
    }

    protected void invokeEnemiesCountCallback(int enemies)
    {
        if (EnemiesCountChangedCallback != null)
        {
            EnemiesCountChangedCallback(enemies);
        }
    }

    protected virtual IEnumerator spawnNewWave(HordeWave hordeWave)
    {
        lastWaveTimestamp = float.MaxValue - spawnerSettings.WaveInterval;
        spawningEnemies = true;
        // The full wave size is reported up front, and each removal during the wave then counts it
        // down.
        tempEnemiesCount = hordeWave.GetEnemiesCount();
        if (EnemiesCountChangedCallback != null)
        {
            EnemiesCountChangedCallback(tempEnemiesCount);
        }

        foreach (SingleSpawn singleSpawn in hordeWave.SingleSpawns)
        {
            // Groups spawn in SingleSpawns order, each around its own SpawnOrigin within
            // EnemySpawnRange, ignoring the weight tables; a group that runs out of points
            // re-queries after 250 ms.
            for(int i = 0; i < singleSpawn.Enemies.Length; i++)
            {
                int totalEnemies = singleSpawn.Enemies[i].EnemyCount;
                while (totalEnemies > 0)
                {
                    List<Vector3> availableSpawns = getAvailableSpawns(singleSpawn.SpawnOrigin, singleSpawn.Enemies[i].EnemySpawnRange);
                    while (availableSpawns.Count > 0 && totalEnemies > 0)
                    {   
                        if (
                            spawnedEnemies.Count == spawnerSettings.MaxEnemiesCount
                            || !isSpawnerActive
                            )
                        {
                            yield return CoroutineUtils.General.WaitFor100Ms;
                            continue;
                        }

                        int randomIndex = UnityEngine.Random.Range(0, availableSpawns.Count);
                        if (spawnEnemy(singleSpawn.Enemies[i].EnemyId,
                                           availableSpawns[randomIndex],
                                           singleSpawn.Enemies[i].EnemyMode,
                                           false
                                           ))
                        {
                            --totalEnemies;
                        }
                        availableSpawns.RemoveAt(randomIndex);
                        yield return CoroutineUtils.General.WaitFor50Ms;
                    }

                    if (totalEnemies > 0)
                    {
                        yield return CoroutineUtils.General.WaitFor250Ms;
                    }
                }
            } 
        }

        spawningEnemies = false;
        lastWaveTimestamp = Time.time;
    }

    /// <summary>
    /// Passes distanceFromCenter, which Start sets to 1, where the other overload passes a horde
    /// group's range.
    /// </summary>
    private List<Vector3> getAvailableSpawns(Vector3 startVector)
    {
        availableSpawnsList.Clear();
        availableSpawnsList.AddRange(
            SpawnerUtils.GetAvailableSpawns(
                startVector,
                distanceFromCenter,
                largestCheckRadius,
                10f
                )
            );
        return availableSpawnsList;
    }

    private List<Vector3> getAvailableSpawns(Vector3 startVector, float radius)
    {
        availableSpawnsList.Clear();
        availableSpawnsList.AddRange(
            SpawnerUtils.GetAvailableSpawns(
                startVector,
                radius,
                largestCheckRadius,
                10f
                )
            );
        return availableSpawnsList;
    }

    private bool spawnEnemy(int enemyId, Vector3 spawnPosition, EnemyMode enemyMode, bool killIfFarFromPlayer)
    {
        // enemyId here is a weight index; the real enemy type comes from the WeightedEnemy entry,
        // and an Elite entry forces Elite mode over the requested one.
        WeightedEnemy weightedEnemy = weightedEnemies[enemyId];
        var enemyObject = SpawnerUtils.SpawnEnemy(
            spawnPosition,
            weightedEnemy.EnemyId,
            weightedEnemy.Elite ? EnemyMode.Elite : enemyMode,
            shouldAttachSkull,
            killIfFarFromPlayer
            );
        // A failed spawn leaves every count unchanged, so the caller moves to the next point
        // without counting it.
        if (!enemyObject)
        {
            return false;
        }

        spawnedEnemies.Add(enemyObject);
        spawnedEnemiesCount++;
        enemiesCount[enemyId]++;

        HealthHandler healthHandler = enemyObject.GetComponent<HealthHandler>();
        if (healthHandler)
        {
            if (deathCallback != null)
            {
                healthHandler.addOnDeathCallback(deathCallback);
            }
            // Cleanup hangs off disable rather than death, and the closure captures the weight
            // index so the right count is decremented.
            healthHandler.addOnDisableCallback(() => {
                removeDeadEnemy(enemyId, enemyObject);
            });
        }

        return true;
    }

    private bool spawnEnemy(EnemyIds enemyId, Vector3 spawnPosition, EnemyMode enemyMode, bool killIfFarFromPlayer)
    {
        GameObject enemyObject = SpawnerUtils.SpawnEnemy(
            spawnPosition,
            enemyId,
            enemyMode,
            shouldAttachSkull,
            killIfFarFromPlayer
            );
        if (!enemyObject)
        {
            return false;
        }

        spawnedEnemies.Add(enemyObject);
        spawnedEnemiesCount++;
        // The enum's integer value is the key, so it must match an existing weight index or the
        // increment throws KeyNotFoundException.
        enemiesCount[(int)enemyId]++;

        HealthHandler healthHandler = enemyObject.GetComponent<HealthHandler>();
        if (healthHandler)
        {
            if (deathCallback != null)
            {
                healthHandler.addOnDeathCallback(deathCallback);
            }
            healthHandler.addOnDisableCallback(() => {
                removeDeadEnemy((int)enemyId, enemyObject);
            });
        }

        return true;
    }

    private void removeDeadEnemy(int enemyId, GameObject enemy)
    {
        enemiesCount[enemyId]--;
        spawnedEnemiesCount--;
        // Also lowers the global count kept in SpawnerUtils.
        SpawnerUtils.EnemiesSpawnedCount--;
        if (EnemiesCountChangedCallback != null)
        {
            if (spawningEnemies)
            {
                EnemiesCountChangedCallback(--tempEnemiesCount);
            } else
            {
                EnemiesCountChangedCallback(spawnedEnemiesCount);
            }
        }

        // A removal reactivates an inactive ObjectiveEnemySpawner and restarts its wave timer.
        if(!isSpawnerActive && this is ObjectiveEnemySpawner) 
        {
            SetSpawnerActive(true);
        }

        spawnedEnemies.Remove(enemy);
    }

    /// <summary>
    /// Picks the weight index whose live share is furthest below its target share. Example: weights
    /// {0:3, 1:1} and counts {0:2, 1:2} give index 0 a score of 0.5 - 0.75 = -0.25 and index 1 a
    /// score of 0.5 - 0.25 = 0.25, so index 0 is picked. With nothing alive each score is minus the
    /// target share, so the heaviest weight goes first.
    /// </summary>
    private int getEnemyIdToSpawn()
    {
        float minDeviation = float.MaxValue;

        idsThatCanSpawn.Clear();
        foreach (var enemyPair in enemiesCount)
        {
            float deviation = spawnedEnemiesCount == 0
                ? 0f - enemiesWeights[enemyPair.Key] / totalWeight
                : ((float)enemyPair.Value / (float)spawnedEnemiesCount) - enemiesWeights[enemyPair.Key] / totalWeight;
            if (deviation < minDeviation)
            {
                idsThatCanSpawn.Clear();
                minDeviation = deviation;
                idsThatCanSpawn.Add(enemyPair.Key);
            }
            else if (Mathf.Abs(deviation - minDeviation) < 0.001f)
            {
                idsThatCanSpawn.Add(enemyPair.Key);
            }
        }

        // Needs at least one weight entry; with none, idsThatCanSpawn is empty and this index
        // fails.
        return idsThatCanSpawn[UnityEngine.Random.Range(0, idsThatCanSpawn.Count)];
    }

    private void restartTimeOnPlayerEnabled() => lastWaveTimestamp = Time.time;
}
