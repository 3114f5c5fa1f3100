using UnityEngine;

/// <summary>
/// Enemy spawner of one Challenge Rush challenge: while its challenge runs (the event switches it
/// with SetSpawnerActive) it sends a wave of enemies every WaveInterval.
/// </summary>
public class ChallengeEnemySpawner : EnemySpawner
{
    [SerializeField] private float spawnRadius = 10f;
    [SerializeField] private EnemyMode enemyMode = EnemyMode.Chase;

    protected override void Start()
    {
        base.Start();
        // The first wave comes one full WaveInterval after the spawner is switched on.
        lastWaveTimestamp = Time.time;
        distanceFromCenter = spawnRadius;
    }

    protected override void Update()
    {
        if (!isSpawnerActive)
            return;

        // spawnNewWave moves lastWaveTimestamp while a wave runs, so only one wave starts.
        if (Time.time > lastWaveTimestamp + spawnerSettings.WaveInterval)
        {
            StartCoroutine(spawnNewWave(enemyMode, false, false));
        }
    }
}
