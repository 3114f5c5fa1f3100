/*
 * Holds one enemy's id, spawned and killed flags, object, health handler and position.
 */
using UnityEngine;

public class EnemyInfo {
    public EnemyIds EnemyId;
    public float DeSpawnHealth;
    public bool EnemySpawned;
    public bool EnemyKilled;
    public GameObject GameObject;
    public HealthHandler HealthHandler;
    public Vector2 RootPosition;
}
