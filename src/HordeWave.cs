using System;

/// <summary>
/// One horde wave: groups of enemies, each group spawned around its own origin.
/// </summary>
[Serializable]
public class HordeWave
{
    public SingleSpawn[] SingleSpawns;

    /// <summary>
    /// Every enemy the wave spawns, summed over each entry of each group.
    /// </summary>
    public int GetEnemiesCount()
    {
        int enemiesCount = 0;
        foreach (SingleSpawn singleSpawn in SingleSpawns)
        {
            for (int i = 0; i < singleSpawn.Enemies.Length; i++)
            {
                enemiesCount += singleSpawn.Enemies[i].EnemyCount;
            }
        }
        return enemiesCount;
    }
}
