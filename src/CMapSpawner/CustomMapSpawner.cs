using System.Collections.Generic;
using UnityEngine;

namespace CMapSpawner
{
    /// <summary>
    /// Enemy spawner placed in custom maps: what the kill objective reads of it, the total its
    /// wave settings spawn and the enemies it has spawned.
    /// </summary>
    public class CustomMapSpawner : MonoBehaviour
    {
        [SerializeField] private CustomMapSpawnerData spawnerData;

        public event SimpleCallback onEnemyDiedCallback;

        private readonly List<GameObject> spawnedEnemies = new List<GameObject>();

        public GameObject GetAnyEnemy()
        {
            return spawnedEnemies.Count > 0 ? spawnedEnemies[0] : null;
        }

        /// <summary>
        /// -1 when the waves never end: a WavesCount of 0 or less, or any loopable custom wave.
        /// </summary>
        public int GetTotalNumberOfEnemiesToSpawn()
        {
            if (spawnerData.EnemyChooseMode != EnemyChooseMode.CustomWaves)
            {
                if (spawnerData.WavesSettings.WavesCount <= 0)
                    return -1;
                return spawnerData.WavesSettings.EnemiesPerWave * spawnerData.WavesSettings.WavesCount;
            }

            int total = 0;
            foreach (CustomWave customWave in spawnerData.CustomWaves)
            {
                if (customWave.IsLoopable)
                    return -1;
                foreach (CustomWaveEnemy customWaveEnemy in customWave.CustomWaveEnemies)
                {
                    total += customWaveEnemy.EnemyCount;
                }
            }
            return total;
        }
    }
}
