/*
 * Keeps an enemy spawner on the player's position. Once its objective activates, it spawns chase
 * waves with killIfFarFromPlayer set, and it stops when the objective completes. The spawn radius
 * comes from the serialized field.
 */
using System.Collections;
using UnityEngine;

public class ObjectivePlayerEnemySpawner : EnemySpawner {
    [SerializeField] private int waves;
    [SerializeField] [Tooltip("This gets overriden when script is connected to instance ob Area Objective")] private float respawnRadius;
    [SerializeField] private Objective objective;

    private Transform playerTransform;
    
    private int currentWave;
    
    protected override void Start () {
        base.Start();
        currentWave = 0;

        distanceFromCenter = respawnRadius;
        playerTransform = LevelController.Instance.player.transform;
        // Moved onto the player at start, and again on every active frame in Update, so waves form
        // around the player's current position.
        transform.position = playerTransform.position;

        objective.ObjectiveActivatedEvent += () => {
            StartCoroutine(spawnNewWave(EnemyMode.Chase, true, true));
            SetSpawnerActive(true);
        };
        objective.ObjectiveCompletedEvent += () => {
            SetSpawnerActive(false);
        };
    }

    protected override void Update () {
        if (!isSpawnerActive)
            return;

        transform.position = playerTransform.position;
        // currentWave starts at 0 and is checked with <. With waves set to 3, the activation wave
        // and two timed ones make three.
        if(currentWave < waves && Time.time > lastWaveTimestamp + spawnerSettings.WaveInterval) {
            StartCoroutine(spawnNewWave(EnemyMode.Chase, true, false));
        }

    }

    protected override IEnumerator spawnNewWave(EnemyMode enemyMode, bool killIfFarFromPlayer, bool ignoreActive) {
        yield return base.spawnNewWave(enemyMode, killIfFarFromPlayer, ignoreActive);
        
        currentWave++;
    }
}
