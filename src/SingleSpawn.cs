using System;
using UnityEngine;

/// <summary>
/// A group of a horde wave: its enemy entries spawn around SpawnOrigin, each within its own
/// EnemySpawnRange.
/// </summary>
[Serializable]
public class SingleSpawn
{
    public Enemy[] Enemies;

    /// <summary>
    /// Not authored: HordeEnemySpawner.AttachSpawnPoints sets it from the map's spawn points.
    /// </summary>
    [HideInInspector]
    public Vector3 SpawnOrigin;
}
