/*
 * Collect-items objective. Awake builds an inactive pool of ItemsToCollect items, and each enemy
 * raised by SpawnerUtils.EnemySpawned rolls against ItemDropChance to become a carrier. When a
 * carrier dies while the objective is active, the next pool item appears near its body. Collecting
 * it raises collectCount, and progress is collectCount divided by ItemsToCollect. Carriers and
 * visible items also decide where the indicator points and whether it shows, and the top counter
 * shows the running count.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public abstract class PickupItemsFromEnemiesState
{
    /// <summary>
    /// Values returned by getTrackerState: 1 while any pooled item is visible, otherwise 0.
    /// </summary>
    public const int NoItemsToPickup = 0;
    public const int ItemsToPickupExist = 1;

    protected PickupItemsFromEnemiesState()
    {
    }
}

public class PickupItemsFromEnemies : Objective
{
    [SerializeField]
    private PickupItemsFromEnemiesSpecificData pickupItemsFromEnemiesSpecificData;

    private int collectCount;

    private GameObject[] itemsGameObjects;

    private List<GameObject> enemiesThatHaveDrop;

    private int spawnIndex;

    protected override void objectiveAwake()
    {
        base.objectiveAwake();
        collectCount = 0;
        // The pool is built before the counter text is written, since the text and later collect
        // callbacks depend on it.
        prepareItemsPool();
        prepareEnemiesDeathCallback();
        updateTopCounter();

        ObjectiveActivatedEvent += () => { StartCoroutine(scaleTopDescriptionOnObjectiveActive()); };
        ObjectiveCompletedEvent += scaleTopDescriptionOnObjectiveCompletedOrFail;
    }

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();
        ShouldShowIndicator = getCurrentIndicatorState();
    }

    protected override float updateObjectiveProgress()
    {
        // Progress is a plain ratio, so collecting 3 of 5 gives 0.6, and the base class completes
        // the objective when it reaches 1.
        return (float) collectCount / pickupItemsFromEnemiesSpecificData.ItemsToCollect;
    }

    protected override int getTrackerState()
    {
        for (var i = 0; i < itemsGameObjects.Length; i++)
        {
            if (itemsGameObjects[i] && itemsGameObjects[i].activeSelf)
            {
                return PickupItemsFromEnemiesState.ItemsToPickupExist;
            }
        }

        return PickupItemsFromEnemiesState.NoItemsToPickup;
    }

    protected override void updateTrackerStates(List<string> collectionToUpdate)
    {
        collectionToUpdate.Add(Localizer.Instance.getLocalizedText("KILL_TO_DROP_ITEMS"));
        collectionToUpdate.Add(Localizer.Instance.getLocalizedText("PICKUP_ITEMS"));
    }

    public override Vector3 GetIndicatorDestinationPosition()
    {
        foreach (var itemGO in itemsGameObjects)
        {
            if (itemGO != null && itemGO.activeSelf)
            {
                return itemGO.transform.position;
            }
        }

        // With no visible item, the indicator falls back to the earliest still-tracked carrier,
        // then to this objective's own position.
        if (enemiesThatHaveDrop.Count > 0)
        {
            return enemiesThatHaveDrop[0].transform.position;
        }

        return base.GetIndicatorDestinationPosition();
    }

    protected override void updateTopCounter()
    {
        MissionController.Instance.TopObjectiveCounter.text = getCounterString();
    }

    protected override void onPlayerDisabled()
    {
        scaleTopDescriptionOnObjectiveCompletedOrFail();
    }

    protected override void onPlayerEnabled()
    {
        updateTopCounter();
        StartCoroutine(scaleTopDescriptionOnObjectiveActive());
    }

    private void prepareItemsPool()
    {
        // The pool holds exactly ItemsToCollect items, so at most that many can ever be dropped.
        itemsGameObjects = new GameObject[pickupItemsFromEnemiesSpecificData.ItemsToCollect];
        for (var i = 0; i < itemsGameObjects.Length; i++)
        {
            // Each slot gets a random prefab from ItemsPrefab and starts inactive until a carrier
            // dies.
            itemsGameObjects[i] = Instantiate(pickupItemsFromEnemiesSpecificData.ItemsPrefab[Random.Range(0, pickupItemsFromEnemiesSpecificData.ItemsPrefab.Length)]);
            itemsGameObjects[i].SetActive(false);
            itemsGameObjects[i].transform.parent = MissionController.Instance.transform;

            var collectHandler = itemsGameObjects[i].GetComponent<CollectHandler>();
            if (collectHandler)
            {
                collectHandler.AddOnCollectCallback(() =>
                {
                    collectCount++;
                    updateTopCounter();
                    // Any running counter tween is completed before the new punch, so rapid
                    // pickups do not stack scale changes.
                    MissionController.Instance.TopObjectiveCounter.transform.DOComplete();
                    MissionController.Instance.TopObjectiveCounter.transform.DOPunchScale(Vector3.one / 2f, 0.25f, 1)
                        .SetEase(Ease.OutExpo);
                });
            }
        }
    }


    private void prepareEnemiesDeathCallback()
    {
        enemiesThatHaveDrop = new List<GameObject>();
        // SpawnerUtils.EnemySpawned is a static event, so OnDestroy must remove this handler to
        // stop spawns from reaching a destroyed objective.
        SpawnerUtils.EnemySpawned += enemySpawnedCallback;
    }

    private void OnDestroy()
    {
        SpawnerUtils.EnemySpawned -= enemySpawnedCallback;
    }

    private void enemySpawnedCallback(GameObject enemy)
    {
        // Once every pool item has been placed, new enemies are no longer considered as carriers.
        if (spawnIndex == pickupItemsFromEnemiesSpecificData.ItemsToCollect)
        {
            return;
        }

        var chance = Random.value;
        // Random.value lies in 0..1, so with an ItemDropChance of 0.3 a roll of 0.25 picks the
        // enemy and 0.4 skips it.
        if (chance > pickupItemsFromEnemiesSpecificData.ItemDropChance)
        {
            return;
        }

        var healthHandler = enemy.GetComponent<HealthHandler>();
        if (!healthHandler)
        {
            return;
        }

        // A carrier leaves this list when it dies, when the objective completes or when it
        // despawns, so the list holds only live carriers.
        enemiesThatHaveDrop.Add(enemy);
        healthHandler.addOnDeathCallback(go =>
        {
            spawnItemCallback(go);
            enemiesThatHaveDrop.Remove(enemy);
        });
        ObjectiveCompletedEvent += () => enemiesThatHaveDrop.Remove(enemy);

        var enemyHandler = enemy.GetComponent<SpawnedEnemyHandler>();
        if (!enemyHandler)
        {
            return;    
        }
        enemyHandler.OnEnemyDespawn += (info) => enemiesThatHaveDrop.Remove(enemy);
    }


    private void spawnItemCallback(GameObject enemy)
    {
        // The bounds check comes before the array access, and a destroyed pool item is skipped
        // without using up its slot.
        if (spawnIndex == pickupItemsFromEnemiesSpecificData.ItemsToCollect ||
            !itemsGameObjects[spawnIndex])
        {
            return;
        }

        // Deaths while the objective is inactive or complete place no item and consume no slot.
        if (!IsObjectiveActive || IsObjectiveCompleted)
            return;

        itemsGameObjects[spawnIndex].transform.position = enemy.transform.position + Vector3.one * 1.5f;
        // this fixes problem when enemy is in the air when died
        //and item fell trough the ground
        itemsGameObjects[spawnIndex].SetActive(true);
        // The slot advances only after an item is placed, so pool items are handed out once each,
        // in order.
        ++spawnIndex;
    }

    private bool getCurrentIndicatorState()
    {
        for (var i = 0; i < itemsGameObjects.Length; i++)
        {
            var tempItemGameObject = itemsGameObjects[i];
            if (tempItemGameObject && tempItemGameObject.activeSelf)
            {
                return true;
            }
        }

        // Live carriers keep the indicator shown even before any item has dropped, but not after
        // completion.
        if (enemiesThatHaveDrop.Count > 0 && !IsObjectiveCompleted)
        {
            return true;
        }

        return false;
    }

    private string getCounterString()
    {
        return collectCount + "/" + pickupItemsFromEnemiesSpecificData.ItemsToCollect;
    }
}
