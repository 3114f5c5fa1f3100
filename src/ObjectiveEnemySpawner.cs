/*
 * Ties an enemy spawner to an objective. Activation spawns a first wave at once even while the
 * spawner is inactive, the objective's start arms timed chase waves, and completion stops them. An
 * area objective's radius replaces the serialized spawn radius.
 */
using System.Collections;
using UnityEngine;

public class ObjectiveEnemySpawner : EnemySpawner {

    [SerializeField] private int waves;
    [SerializeField] [Tooltip("This gets overriden when script is connected to instnace ob Area Objective")] private float respawnRadius;

    [SerializeField] private Objective objective;

    private int currentWave;
    
    public override int GetTotalEnemiesCount() {
        // For example, 5 enemies per wave over 3 waves gives 15.
        return spawnerSettings.EnemiesPerWaveCount * waves;
    }
    
    protected override void Start () {
        base.Start();

        currentWave = 1;

        if (objective is AreaObjective) {
            respawnRadius = ((AreaObjective)objective).GetAreaRadius();
            distanceFromCenter = respawnRadius;
        }

        objective.ObjectiveActivatedEvent += () => { StartCoroutine(spawnNewWave(EnemyMode.Normal, false, true)); };
        objective.ObjectiveStartedEvent += () => {
            lastWaveTimestamp = Time.time;
            SetSpawnerActive(true);
        };
        objective.ObjectiveCompletedEvent += () => {
            SetSpawnerActive(false);
        };
    }

    protected override void Update () {
        if (!isSpawnerActive)
            return;

        // currentWave starts at 1 and the activation wave also counts. With waves set to 3, timed
        // waves run at counts 2 and 3, three waves in all.
        if(currentWave <= waves && Time.time > lastWaveTimestamp + spawnerSettings.WaveInterval) {
            StartCoroutine(spawnNewWave(EnemyMode.Chase, false, false));
        }
            
    }

    protected override IEnumerator spawnNewWave(EnemyMode enemyMode,  bool killIfFarFromPlayer, bool ignoreActive = false) {
        yield return base.spawnNewWave(enemyMode, killIfFarFromPlayer, ignoreActive);

        currentWave++;
    }
}
