using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CMapSpawner
{
    /// <summary>
    /// Enemy spawner placed in custom maps. Once activated (see ActivationMode) it spawns its waves:
    /// EnemiesPerWave enemies picked by weight WavesCount times, or the custom waves in order, after
    /// which the loopable custom waves repeat for good. Spawn points are sampled on a circle around
    /// the player or around this object, keeping at most MaxEnemiesCount enemies alive.
    /// </summary>
    public class CustomMapSpawner : MonoBehaviour
    {
        [SerializeField] private CustomMapSpawnerData spawnerData;

        public event SimpleCallback onEnemyDiedCallback;

        private readonly List<GameObject> spawnedEnemies = new List<GameObject>();
        private bool isActivated;
        private LastPickedItem lastPickedItem = LastPickedItem.Tail;

        private void Awake()
        {
            spawnerData.isObjectiveActivationMode = spawnerData.ActivationMode == ActivationMode.ObjectiveCompleted
                                                    || spawnerData.ActivationMode == ActivationMode.ObjectiveStarted
                                                    || spawnerData.ActivationMode == ActivationMode.ObjectiveActivated;
        }

        private void Start()
        {
            MissionController.Instance.EvacuationStartedAction += stopSpawning;

            if (spawnerData.ActivationMode == ActivationMode.Instant)
            {
                activate();
            }
            else if (spawnerData.isObjectiveActivationMode)
            {
                hookToObjective(GameData.Instance.GetCurrentMission().ObjectivesData[spawnerData.ObjectiveIndex].Objective);
            }
        }

        /// <summary>
        /// An objective already past the awaited state activates the spawner at once.
        /// </summary>
        private void hookToObjective(Objective objective)
        {
            switch (spawnerData.ActivationMode)
            {
                case ActivationMode.ObjectiveCompleted:
                    if (objective.IsObjectiveCompleted) activate();
                    else objective.ObjectiveCompletedEvent += activate;
                    break;
                case ActivationMode.ObjectiveStarted:
                    if (objective.HasObjectiveStarted) activate();
                    else objective.ObjectiveStartedEvent += activate;
                    break;
                case ActivationMode.ObjectiveActivated:
                    if (objective.IsObjectiveActive) activate();
                    else objective.ObjectiveActivatedEvent += activate;
                    break;
            }
        }

        private void Update()
        {
            if (isActivated || spawnerData.ActivationMode != ActivationMode.CustomArea)
                return;

            // The activation point is an offset on the ground plane from this object.
            Vector3 activationPoint = transform.position + new Vector3(spawnerData.CustomActivationPoint.x, 0f, spawnerData.CustomActivationPoint.y);
            Vector3 playerOffset = LevelController.Instance.player.transform.position - activationPoint;
            playerOffset.y = 0f;
            if (playerOffset.sqrMagnitude <= spawnerData.ActivationRadius * spawnerData.ActivationRadius)
            {
                activate();
            }
        }

        private void activate()
        {
            if (isActivated)
                return;

            isActivated = true;
            StartCoroutine(spawnWaves());
        }

        private void stopSpawning()
        {
            StopAllCoroutines();
            enabled = false;
        }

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

        private IEnumerator spawnWaves()
        {
            if (spawnerData.EnemyChooseMode == EnemyChooseMode.CustomWaves)
            {
                foreach (CustomWave customWave in spawnerData.CustomWaves)
                {
                    yield return spawnCustomWave(customWave);
                }

                bool anyLoopable = false;
                foreach (CustomWave customWave in spawnerData.CustomWaves)
                {
                    anyLoopable |= customWave.IsLoopable;
                }

                while (anyLoopable)
                {
                    foreach (CustomWave customWave in spawnerData.CustomWaves)
                    {
                        if (customWave.IsLoopable)
                        {
                            yield return spawnCustomWave(customWave);
                        }
                    }
                }
                yield break;
            }

            WeightedEnemy[] weightedEnemies = spawnerData.EnemyChooseMode == EnemyChooseMode.LocalWeights
                ? spawnerData.LocalWeightedEnemies
                : GameData.Instance.GetCurrentMission().EasyModeWeights;
            if (weightedEnemies == null || weightedEnemies.Length == 0)
                yield break;

            for (int wave = 0; spawnerData.WavesSettings.WavesCount <= 0 || wave < spawnerData.WavesSettings.WavesCount; wave++)
            {
                for (int i = 0; i < spawnerData.WavesSettings.EnemiesPerWave; i++)
                {
                    WeightedEnemy weightedEnemy = pickWeightedEnemy(weightedEnemies);
                    yield return spawnEnemies(weightedEnemy.EnemyId, 1, weightedEnemy.Elite ? EnemyMode.Elite : EnemyMode.Normal);
                }
                yield return new WaitForSeconds(Mathf.Max(spawnerData.WavesSettings.WavesInterval, 0.1f));
            }
        }

        private IEnumerator spawnCustomWave(CustomWave customWave)
        {
            foreach (CustomWaveEnemy customWaveEnemy in customWave.CustomWaveEnemies)
            {
                yield return spawnEnemies(customWaveEnemy.EnemyId, customWaveEnemy.EnemyCount, customWaveEnemy.EnemyMode);
            }
            // A short floor keeps an endless loop of empty waves from spinning in one frame.
            yield return new WaitForSeconds(Mathf.Max(customWave.NextWaveDelay, 0.1f));
        }

        private static WeightedEnemy pickWeightedEnemy(WeightedEnemy[] weightedEnemies)
        {
            float totalWeight = 0f;
            foreach (WeightedEnemy weightedEnemy in weightedEnemies)
            {
                totalWeight += weightedEnemy.Weight;
            }

            float roll = Random.Range(0f, totalWeight);
            foreach (WeightedEnemy weightedEnemy in weightedEnemies)
            {
                if (roll < weightedEnemy.Weight)
                    return weightedEnemy;
                roll -= weightedEnemy.Weight;
            }
            return weightedEnemies[weightedEnemies.Length - 1];
        }

        private IEnumerator spawnEnemies(EnemyIds enemyId, int count, EnemyMode enemyMode)
        {
            float checkRadius = SpawnerUtils.GetCheckRadiusForEnemy(enemyId);
            while (count > 0)
            {
                if (spawnerData.MaxEnemiesCount > 0 && spawnedEnemies.Count >= spawnerData.MaxEnemiesCount)
                {
                    yield return CoroutineUtils.General.WaitFor100Ms;
                    continue;
                }

                List<Vector3> availableSpawns = getAvailableSpawns(checkRadius);
                if (availableSpawns.Count == 0)
                {
                    yield return CoroutineUtils.General.WaitFor500Ms;
                    continue;
                }

                if (spawnEnemy(enemyId, pickSpawnPosition(availableSpawns), enemyMode))
                {
                    --count;
                }
                yield return CoroutineUtils.General.WaitFor50Ms;
            }
        }

        private List<Vector3> getAvailableSpawns(float checkRadius)
        {
            Vector3 center = spawnerData.SpawnMode == SpawnMode.AroundPlayer
                ? LevelController.Instance.player.transform.position
                : transform.position + new Vector3(spawnerData.SpawningOffset.x, 0f, spawnerData.SpawningOffset.y);

            // Without a favoured angle the whole circle is sampled from a random start.
            float startAngle = spawnerData.FavourAngle ? spawnerData.FavouredAngle : Random.Range(0f, 360f);
            float angleUsePercent = spawnerData.FavourAngle ? spawnerData.AngleUsePercent : 1f;
            return SpawnerUtils.GetAvailableSpawns(center, spawnerData.Radius, checkRadius, Mathf.Max(spawnerData.AngleStep, 1f), startAngle, spawnerData.Deviation, angleUsePercent);
        }

        /// <summary>
        /// Points come ordered from the start angle outwards on alternating sides; taking them from
        /// the head and the tail in turn spreads the spawns over both ends.
        /// </summary>
        private Vector3 pickSpawnPosition(List<Vector3> availableSpawns)
        {
            lastPickedItem = lastPickedItem == LastPickedItem.Head ? LastPickedItem.Tail : LastPickedItem.Head;
            return lastPickedItem == LastPickedItem.Head ? availableSpawns[0] : availableSpawns[availableSpawns.Count - 1];
        }

        private bool spawnEnemy(EnemyIds enemyId, Vector3 position, EnemyMode enemyMode)
        {
            GameObject enemy = SpawnerUtils.SpawnEnemy(position, enemyId, enemyMode, spawnerData.shouldAttachSkull, spawnerData.killIfFarFromPlayer);
            if (!enemy)
                return false;

            spawnedEnemies.Add(enemy);
            HealthHandler healthHandler = enemy.GetComponent<HealthHandler>();
            if (healthHandler)
            {
                healthHandler.addOnDeathCallback(onEnemyDied);
                // Despawned or killed, the enemy stops counting towards MaxEnemiesCount.
                healthHandler.addOnDisableCallback(() => spawnedEnemies.Remove(enemy));
            }
            return true;
        }

        private void onEnemyDied(GameObject enemy)
        {
            spawnedEnemies.Remove(enemy);
            onEnemyDiedCallback?.Invoke();
        }
    }
}
