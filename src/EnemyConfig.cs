using UnityEngine;

/// <summary>
/// Holds the EnemySpecs entries keyed by EnemyIds and sizes their pools for the mission being
/// played.
/// </summary>
public class EnemyConfig : ListConfig<EnemySpecs, EnemyIds> {

    /// <summary>
    /// Runs before LevelController's createPools(null), which makes a pool for every spec with a
    /// poolSize above 0. Enemies in the mission's weights get their initialPoolSize, enemies of the
    /// scene's spawners get the sizes those spawners set, every other enemy gets 0 and no pool
    /// (KillEliteEnemy adds one on demand). A null mission leaves the sizes as they are.
    /// </summary>
    public static void initialize(Mission mission) {
        ListConfig<EnemySpecs, EnemyIds> config = getInstance();
        if (config == null || mission == null) {
            return;
        }

        for (int i = 0; i < config.specs.Length; i++) {
            config.specs[i].poolSize = 0;
        }
        sizePools(mission.EasyModeWeights);
        sizePools(mission.HardModeWeights);

        // Spawners such as the horde one size the pools of their own enemies in GetSpawnerEnemySpecs.
        foreach (EnemySpawner spawner in FindObjectsOfType<EnemySpawner>()) {
            spawner.GetSpawnerEnemySpecs();
        }
    }

    private static void sizePools(WeightedEnemy[] weightedEnemies) {
        if (weightedEnemies == null) {
            return;
        }
        for (int i = 0; i < weightedEnemies.Length; i++) {
            EnemySpecs enemySpecs = getSpecs(weightedEnemies[i].EnemyId);
            if (enemySpecs != null) {
                enemySpecs.poolSize = enemySpecs.initialPoolSize;
            }
        }
    }

    /// <summary>
    /// The pooled enemy with the scale and box collider of a fresh one. The first enemy handed out
    /// for an id records those values in its specs; later ones are set back to them, undoing what
    /// an earlier life (e.g. an elite enlargement) left behind.
    /// </summary>
    public new static GameObject getFromPool(EnemyIds id) {
        GameObject enemy = ListConfig<EnemySpecs, EnemyIds>.getFromPool(id);
        EnemySpecs enemySpecs = getSpecs(id);
        if (enemy == null || enemySpecs == null) {
            return enemy;
        }

        BoxCollider boxCollider = enemy.GetComponent<BoxCollider>();
        if (!enemySpecs.initialized) {
            enemySpecs.initialized = true;
            enemySpecs.initialScale = enemy.transform.localScale;
            if (boxCollider) {
                enemySpecs.initialColliderSize = boxCollider.size;
                enemySpecs.initialColliderCenter = boxCollider.center;
            }
        } else {
            enemy.transform.localScale = enemySpecs.initialScale;
            if (boxCollider) {
                boxCollider.size = enemySpecs.initialColliderSize;
                boxCollider.center = enemySpecs.initialColliderCenter;
            }
        }
        return enemy;
    }
}
