/*
 * Spawns enemy waves at a fixed radius while the spawner is active, seeding the wave timer in
 * Start so the first wave waits one full WaveInterval.
 */
using UnityEngine;

public class PlayerEnemySpawner : EnemySpawner
{
    [SerializeField] private float spawnRadius;

    protected override void Start()
    {
        base.Start();
        lastWaveTimestamp = Time.time;
        distanceFromCenter = spawnRadius;
    }

    protected override void Update()
    {
        if(!isSpawnerActive) return;
        if (Time.time > lastWaveTimestamp + spawnerSettings.WaveInterval)
        {
            StartCoroutine(spawnNewWave(EnemyMode.Normal, true, false));
        }
    }
}
