/*
 * Static helpers that take enemies from a pool, place and configure them, and find free spawn
 * positions around a point. spawnEnemy is the single path behind every SpawnEnemy overload. It
 * counts the spawn, repositions the enemy with its NavMeshAgent briefly disabled, applies
 * mode-specific behaviour and death callbacks, and then raises EnemySpawned so listeners such as
 * star conditions can attach their own callbacks. GetAvailableSpawns samples angles around a
 * center and filters candidates through CanSpawnAtGivenPosition, which rejects overlaps with
 * colliders and, when requested, points without a complete navmesh path to the player.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public static class SpawnerUtils
{
    // Public

    public delegate void EnemySpawnedCallback(GameObject enemy);
    /// <summary>
    /// Raised after each successful spawn, once the enemy is fully configured; it is null when
    /// nothing subscribes.
    /// </summary>
    public static EnemySpawnedCallback EnemySpawned;
    /// <summary>
    /// Incremented on each successful spawn and not reset in this class.
    /// </summary>
    public static int EnemiesSpawnedCount = 0;

    // Private

    private static readonly List<Vector3> positions = new List<Vector3>();
    /// <summary>
    /// Mask of every layer except the four named ones, so sphere checks ignore colliders on those
    /// layers.
    /// </summary>
    private static readonly int spawnMask = ~((1 << LayerMask.NameToLayer("TerrainPlane")) | (1 << LayerMask.NameToLayer("Ignore Raycast")) | (1 << LayerMask.NameToLayer("ColliderTerrainOnly")) | (1 << LayerMask.NameToLayer("ColliderPlayerOnly")));
    private static readonly Object skullResource = Resources.Load("Prefabs/LevelPieces/Objectives/EliteSkullSprite");
    /// <summary>
    /// Global toggle flipped by triggerCheckNavMesh. While set, every position check also requires
    /// a navmesh path to the player.
    /// </summary>
    private static bool checkNavMesh = false;
    /// <summary>
    /// Reused by CanSpawnAtGivenPosition instead of allocating a path for each check.
    /// </summary>
    private static NavMeshPath navMeshPath = new NavMeshPath();
    /// <summary>
    /// Path target for navmesh checks; it must be assigned before any path check runs in play mode.
    /// </summary>
    public static Transform player;

    // Spawning

    public static GameObject SpawnEnemy(Vector3 spawnPosition)
    {
        return spawnEnemy(spawnPosition, EnemyIds.ENEMY_ZOMBIE_PLAIN);
    }

    public static GameObject SpawnEnemy(Vector3 spawnPosition, EnemyIds enemyId)
    {
        return spawnEnemy(spawnPosition, enemyId);
    }

    public static GameObject SpawnEnemy(Vector3 spawnPosition, EnemyMode enemyMode)
    {
        return spawnEnemy(spawnPosition, EnemyIds.ENEMY_ZOMBIE_PLAIN, enemyMode);
    }

    public static GameObject SpawnEnemy(Vector3 spawnPosition, EnemyIds enemyId, EnemyMode enemyMode)
    {
        return spawnEnemy(spawnPosition, enemyId, enemyMode);
    }

    public static GameObject SpawnEnemy(Vector3 spawnPosition, EnemyIds enemyId, EnemyMode enemyMode, bool shouldAttachSkull, bool killIfFarFromPlayer)
    {
        return spawnEnemy(spawnPosition, enemyId, enemyMode, shouldAttachSkull, killIfFarFromPlayer);
    }

    private static GameObject spawnEnemy(Vector3 position,EnemyIds enemyId = EnemyIds.ENEMY_ZOMBIE_PLAIN, EnemyMode enemyMode = EnemyMode.Normal, bool shouldAttachSkull = false, bool killIfFarFromPlayer = false)
    {
        var enemy = EnemyConfig.getFromPool(enemyId);

        // A null from the pool aborts the spawn without counting it or raising EnemySpawned.
        if (enemy == null)
        {
            return null;
        }

        EnemiesSpawnedCount += 1;
        GameData.Instance.IncreaseEnemySpawnCount();

        NavMeshAgent enemyNavMeshAgent = enemy.GetComponent<NavMeshAgent>();

        //Disable navmesh agent while repositionaning this gameobject
        if (enemyNavMeshAgent)
        {
            enemyNavMeshAgent.enabled = false;
        }

        enemy.transform.position = position;
        // The random yaw is multiplied onto the existing rotation, so a reused pooled enemy's
        // heading keeps accumulating turns.
        enemy.transform.rotation *= Quaternion.AngleAxis(Random.Range(0.0f, 359.0f), Vector3.up);

        // Enable navmesh agent once we finish repositionning
        if (enemyNavMeshAgent)
        {
            enemyNavMeshAgent.enabled = true;
        }

        // Pooled enemies may keep a SpawnedEnemyHandler from an earlier spawn, so its enabled
        // state is set explicitly on every spawn.
        SpawnedEnemyHandler spawnedEnemyHandler = enemy.GetComponent<SpawnedEnemyHandler>();
        if (killIfFarFromPlayer)
        {
            if (!spawnedEnemyHandler) { spawnedEnemyHandler = enemy.AddComponent<SpawnedEnemyHandler>(); }
            spawnedEnemyHandler.enabled = true;
        }
        else if (spawnedEnemyHandler)
        {
            // if the enemy was created before with this logic, disable the spawnedEnemyHandler.
            spawnedEnemyHandler.enabled = false;
        }

        HealthHandler healthHandler = enemy.GetComponent<HealthHandler>();
        if (healthHandler)
        {
            // Records the kill with the fatal hit's weapon and source, then disables the
            // SpawnedEnemyHandler if one was found or added above.
            healthHandler.addOnDeathCallback(go => {
				GameData.Instance.recordKill(enemyId, enemy, healthHandler.getFatalHitWeaponId(), healthHandler.getFatalHitSourceStringId());
                if(spawnedEnemyHandler != null) {
                    spawnedEnemyHandler.enabled = false;
                }
            });
        }

		
        GameObject skullSprite = null;
        // Elite adds an EliteEnemyHandler. Chase and EliteChase make the enemy aware of the player
        // immediately, and EliteChase also adds the elite handler.
        if (enemyMode == EnemyMode.Elite)
        {
            enemy.AddComponent<EliteEnemyHandler>();
        }
        else if (enemyMode == EnemyMode.Chase || enemyMode == EnemyMode.EliteChase)
        {
            // Simulate player visibility
            WanderingAIAction wanderingAIAction = enemy.GetComponent<WanderingAIAction>();
            if (wanderingAIAction)
            {
                wanderingAIAction.DetectEnemy(LevelController.Instance.player);
            }

            ChaseAIAction chaseAIAction = enemy.GetComponent<ChaseAIAction>();
            if (chaseAIAction)
            {
                chaseAIAction.SetTarget(LevelController.Instance.player);
            }

            if (enemyMode == EnemyMode.EliteChase)
            {
                enemy.AddComponent<EliteEnemyHandler>();               
            }
        }

        if (shouldAttachSkull)
        {
            // The skull is parented to the enemy and is destroyed from a death callback only when
            // the enemy has a HealthHandler.
            skullSprite = Object.Instantiate(skullResource, enemy.transform) as GameObject;
            if (skullSprite != null && healthHandler)
            {
                healthHandler.addOnDeathCallback(go => {
                    Object.Destroy(skullSprite);
                });
            }
        }

        // Raised last, after all configuration, so listeners see the finished enemy.
        if (EnemySpawned != null) { EnemySpawned(enemy); }

        return enemy;
    }

    // Checking

    public static List<Vector3> GetAvailableSpawns(Vector3 center, float radius, float enemyColliderRadius, float angleStep = 10, float startAngle = 0f, float deviation = 1f, float angleUsePercent = 1f, bool checkPathToPlayer = false)
    {
        positions.Clear();
        // Angle offsets run from 0 up to, but not including, 180 * angleUsePercent in steps of
        // angleStep.
        for (float theta = 0f; theta < 180f * angleUsePercent; theta += angleStep)
        {
            float sampleAngle = startAngle + theta;
            // Each step samples startAngle + theta and then startAngle - theta. Because the
            // condition is re-checked after the angle is reassigned, the second sample is skipped
            // only when startAngle - theta is exactly 0, as with startAngle 0 and theta 0.
            for (int i = 0; (sampleAngle == 0f && i < 1) || (sampleAngle != 0 && i < 2); ++i)
            {
                // Distance is radius * (sin(r) + 1) / 1.5, with r random in [0, deviation]. With
                // deviation 1, it ranges from about 0.67 * radius (r = 0) to about 1.23 * radius
                // (r = 1, sin 1 ≈ 0.84).
                Vector3 position = center
                                    + (Quaternion.AngleAxis(sampleAngle, Vector3.up)
                                    *  Vector3.forward
                                    *  (radius * ((Mathf.Sin(1 * Random.Range(0f, deviation))+1)/1.5f)));

                if (CanSpawnAtGivenPosition(position, enemyColliderRadius, checkPathToPlayer))
                {
                    positions.Add(position);
                }

                sampleAngle = startAngle - theta;
            }
        }
        return positions;
    }
	
    public static void triggerCheckNavMesh()
    {
        // Each call flips the flag, so calls must be paired to restore the previous state.
        checkNavMesh = !checkNavMesh;
    }

    public static bool CanSpawnAtGivenPosition(Vector3 position, float radius, bool checkPathToPlayer = false)
    {
        if (checkPathToPlayer || checkNavMesh)
        {
            // Path checks run only in play mode; outside play mode only the sphere overlap is
            // tested.
            if (Application.isPlaying)
            {
                NavMesh.CalculatePath(position, player.position, NavMesh.AllAreas, navMeshPath);
                if (navMeshPath.status != NavMeshPathStatus.PathComplete)
                {
                    return false;
                }
            }
        }

        // A position is free when no collider on the masked layers intersects a sphere of the
        // given radius.
        return !Physics.CheckSphere(position, radius, spawnMask);
    }

	public static float GetCheckRadiusForEnemy(EnemyIds enemyId)
	{
	    // Starts at 1, so the result is never below 1, even for small colliders or when the pool
	    // returns null.
	    var result = 1f;
		var enemy = EnemyConfig.getFromPool(enemyId);
        if(enemy != null) {
            var enemyCollider = enemy.GetComponent<Collider>();
            // must activate first before getting bounds size
            enemyCollider.gameObject.SetActive(true);
            // Takes half of the larger horizontal bounds size; for example, a collider 3 wide and
            // 1.5 deep gives 1.5.
            result = Mathf.Max(result, enemyCollider.bounds.size.x * 0.5f);
            result = Mathf.Max(result, enemyCollider.bounds.size.z * 0.5f);
            // The pooled object is left inactive afterward.
            enemyCollider.gameObject.SetActive(false);
        }
		return result;
	}

    public static float GetCheckRadiusForEnemySpecs(List<int> enemyIds)
    {
        var result = 1f;
        // Takes the largest radius across all ids, so one check radius fits every listed enemy
        // type; an empty list returns 1.
        foreach(var id in enemyIds) {
            var enemy = EnemyConfig.getFromPool((EnemyIds)id);
            if(enemy != null) {
                var enemyCollider = enemy.GetComponent<Collider>();
                // must activate first before getting bounds size
                enemyCollider.gameObject.SetActive(true);
                result = Mathf.Max(result, enemyCollider.bounds.size.x * 0.5f);
                result = Mathf.Max(result, enemyCollider.bounds.size.z * 0.5f);
                enemyCollider.gameObject.SetActive(false);
            }
        }
        return result;
    }
}
