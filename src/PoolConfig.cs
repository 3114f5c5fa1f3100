/// <summary>
/// Holds the PoolSpecs entries (effects, bullets, pickups) keyed by PoolIds.
/// </summary>
public class PoolConfig : ListConfig<PoolSpecs, PoolIds> {

    /// <summary>
    /// Runs after EnemyConfig.initialize and before LevelController's createPools(null): the death
    /// effects named by the HealthHandler of each pooled enemy's prefab get their initialPoolSize,
    /// so createPools makes them. A pool size already set is kept. Enemies without a prefab or a
    /// HealthHandler add nothing.
    /// </summary>
    public static void initializeEnemiesExplosions() {
        if (getInstance() == null) {
            return;
        }
        EnemySpecs[] enemies = ListConfig<EnemySpecs, EnemyIds>.getSpecsList();
        if (enemies == null) {
            return;
        }
        for (int i = 0; i < enemies.Length; i++) {
            if (enemies[i].poolSize <= 0 || string.IsNullOrEmpty(enemies[i].resourcePath)) {
                continue;
            }
            UnityEngine.GameObject prefab = ListConfig<EnemySpecs, EnemyIds>.loadPrefab(enemies[i]);
            HealthHandler healthHandler = prefab != null ? prefab.GetComponent<HealthHandler>() : null;
            if (healthHandler != null) {
                sizeExplosionPool(healthHandler.PooledZombieExplosion);
                sizeExplosionPool(healthHandler.deathEffect);
            }
        }
    }

    private static void sizeExplosionPool(PoolIds id) {
        if (id == PoolIds.POOLED_UNNASSIGNED) {
            return;
        }
        PoolSpecs poolSpecs = getSpecs(id);
        if (poolSpecs != null && poolSpecs.poolSize <= 0) {
            poolSpecs.poolSize = poolSpecs.initialPoolSize;
        }
    }
}
