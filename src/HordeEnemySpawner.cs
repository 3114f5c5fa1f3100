/*
 * Spawns enemies in a cycle of configured waves once the linked objective activates, and raises
 * WaveClearedCallback when a spawned wave has no enemies left. Spawn points are dealt to each
 * wave's single spawns in shuffled order, and the pool specs and enemy-count keys are built from
 * every enemy listed across all waves. After each wave finishes spawning, the wave index moves on
 * and wraps to the first wave. A global counter keeps growing and drives the difficulty
 * multipliers. Only the first wave starts by itself; later waves wait for an outside call to
 * SpawnNewWave.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HordeEnemySpawner : EnemySpawner
{
    [Header("SPAWNER SETTINGS WON'T WORK (EXCEPT OF MAX ENEMIES)")]
    [Header("SHOULDATTACHSKULL WON'T WORK")]
    [SerializeField] private HordeWave[] hordeWaves;
    /// <summary>
    /// Each curve is evaluated at globalWaveIndex, so its x-axis is the number of waves spawned so
    /// far, counting repeats of the cycle.
    /// </summary>
    [SerializeField] private WaveMultipliers waveMultipliers;
    [SerializeField] private Objective objective;

    /// <summary>
    /// currentWave indexes hordeWaves and wraps, while globalWaveIndex never does; with 3 waves,
    /// after 4 spawns currentWave is 1 and globalWaveIndex is 4.
    /// </summary>
    int currentWave = 0;
    int globalWaveIndex = 0;

    /// <summary>
    /// Becomes true after a wave has fully spawned and false once the clear callback has run, so
    /// Update only checks for a cleared wave in between.
    /// </summary>
    bool waveSpawned = false;

    public event SimpleCallback WaveClearedCallback;

    public int GetWavesCount()
    {
        return hordeWaves.Length;
    }

    public override void AttachSpawnPoints(List<Vector3> spawnPoints)
    {
        // Each wave takes spawn points in a fresh random order, and the same points can be reused
        // by other waves.
        foreach (HordeWave wave in hordeWaves)
        {
            int index = 0;
            // When there are more single spawns than points, the loop reshuffles and keeps going;
            // for example, 5 spawns over 2 points are filled in passes of 2, 2 and 1.
            do
            {
                // Ordering by Random.value keys gives a random permutation of the point indices.
                foreach (int listIndex in Enumerable.Range(0, spawnPoints.Count).OrderBy(x => Random.value))
                {
                    if (index >= wave.SingleSpawns.Length)
                    {
                        break;
                    }

                    wave.SingleSpawns[index++].SpawnOrigin = spawnPoints[listIndex];
                }
            } while (index < wave.SingleSpawns.Length);
        }
    }

    protected override void Start()
    {
        base.Start();

        waveSpawned = false;
        currentWave = 0;
        globalWaveIndex = 0;

        invokeEnemiesCountCallback(0);
        updateMultipliers();

        // The first wave starts here, and every later wave goes through SpawnNewWave.
        objective.ObjectiveActivatedEvent += delegate {
            SetSpawnerActive(true);
            StartCoroutine(spawnNewWave(hordeWaves[currentWave]));
        };

        objective.ObjectiveCompletedEvent += delegate {
            SetSpawnerActive(false);
        };
    }

    public override List<EnemySpecs> GetSpawnerEnemySpecs()
    {
        List<EnemySpecs> result = new List<EnemySpecs>();

        List<EnemyIds> usedIds = new List<EnemyIds>();

        foreach (HordeWave wave in hordeWaves)
        {
            foreach (SingleSpawn singleSpawn in wave.SingleSpawns)
            {
                for (int i = 0; i < singleSpawn.Enemies.Length; i++) 
                {
                    // This rewrites the wave data in place, so the anarchist variants are spawned
                    // as plain zombies, and the next line forces every entry into Chase mode.
                    if (singleSpawn.Enemies[i].EnemyId == EnemyIds.ENEMY_ZOMBIE_ANARCHIST || singleSpawn.Enemies[i].EnemyId == EnemyIds.ENEMY_ZOMBIE_ANARCHIST_2) {
                        singleSpawn.Enemies[i].EnemyId = EnemyIds.ENEMY_ZOMBIE_PLAIN;
                    }
                    singleSpawn.Enemies[i].EnemyMode = EnemyMode.Chase;
                    // Only one spec is added per distinct id, and its pool sizes are set to
                    // MaxEnemiesCount so any single type could fill the whole cap.
                    if (!usedIds.Contains(singleSpawn.Enemies[i].EnemyId)) {
                        usedIds.Add(singleSpawn.Enemies[i].EnemyId);

                        result.Add(ListConfig<EnemySpecs, EnemyIds>.getSpecs(singleSpawn.Enemies[i].EnemyId));
                        result[result.Count - 1].initialPoolSize = spawnerSettings.MaxEnemiesCount;
                        result[result.Count - 1].poolSize = spawnerSettings.MaxEnemiesCount;
                    } 
                }
            }
        }
        return result;
    }

    protected override void populateEnemiesInfo()
    {
        // Keys are the distinct enemy ids from all waves, each starting at a count of 0.
        enemiesCount = new Dictionary<int, int>();

        foreach (HordeWave wave in hordeWaves)
        {
            foreach (SingleSpawn singleSpawn in wave.SingleSpawns)
            {
                for (int i = 0; i < singleSpawn.Enemies.Length; i++)
                {
                    int index = (int)singleSpawn.Enemies[i].EnemyId;
                    if (!enemiesCount.ContainsKey(index))
                    {
                        enemiesCount.Add(index, 0);
                    }
                }
            }
        }
    }

    protected override void findLargestCheckRadius()
    {
        // The radius covers every enemy id that appears in any wave.
        largestCheckRadius = SpawnerUtils.GetCheckRadiusForEnemySpecs(enemiesCount.Keys.ToList());
    }

    protected override void Update()
    {
        if (!waveSpawned)
        {
            return;
        }

        if (spawnedEnemies.Count != 0)
        {
            return;
        }

        // With no subscriber, waveSpawned stays true and the same check repeats every frame until
        // one is added.
        if (WaveClearedCallback == null)
        {
            return;
        }

        WaveClearedCallback();
        waveSpawned = false;
    }

    public void SpawnNewWave()
    {
        StartCoroutine(spawnNewWave(hordeWaves[currentWave]));
    }

    protected override IEnumerator spawnNewWave(HordeWave hordeWave)
    {
        // The wave is marked as spawned only after the base coroutine finishes, so Update cannot
        // take an empty list in the middle of spawning for a cleared wave.
        yield return base.spawnNewWave(hordeWave);

        waveSpawned = true;
        // Advancing before updateMultipliers makes the new multipliers apply to the next wave.
        incrementWave();
        updateMultipliers();
    }

    void incrementWave()
    {
        currentWave++;
        globalWaveIndex++;

        if (currentWave == hordeWaves.Length)
        {
            currentWave = 0;
        }
    }

    void updateMultipliers()
    {
        // The same key, this instance's hash code, is passed on every call, so the four entries
        // belong to this spawner.
        GameData.Instance.addOrChangeDifficultyMultiplier(MultiplierType.EnemyHealth, this.GetHashCode(), waveMultipliers.HealthForWaveMultiplier.Evaluate(globalWaveIndex));
        GameData.Instance.addOrChangeDifficultyMultiplier(MultiplierType.EliteEnemyHealth, this.GetHashCode(), waveMultipliers.EliteHealthForWaveMultiplier.Evaluate(globalWaveIndex));
        GameData.Instance.addOrChangeDifficultyMultiplier(MultiplierType.EnemyDamage, this.GetHashCode(), waveMultipliers.DamageForWaveMultiplier.Evaluate(globalWaveIndex));
        GameData.Instance.addOrChangeDifficultyMultiplier(MultiplierType.EliteEnemyDamage, this.GetHashCode(), waveMultipliers.EliteDamageForWaveMultiplier.Evaluate(globalWaveIndex));
    }
}
