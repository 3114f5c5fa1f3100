/*
 * Runs a challenge to collect a set number of dropped items. At awake it builds a pool of inactive
 * item copies, one per required pickup, and subscribes to every spawned enemy's death. A death
 * while the challenge runs may activate a pooled item at that spot. Each collection raises
 * progress to picked / itemsToPickup and completes the challenge once all items are picked.
 */
using System;
using UnityEngine;

[Serializable]
public class PickupItemsChallenge : SingleChallenge {
    [SerializeField] int itemsToPickup;
    [SerializeField] int percentageDropChance;
    [SerializeField] bool isDroppingOnlyFromElite;
    [SerializeField] GameObject droppableItemGameObject;

    GameObject[] droppableItemsPool;
    /// <summary>
    /// spawnedItems caps drops at itemsToPickup, the pool size; ResetChallenge clears both counts.
    /// </summary>
    int pickedItems, spawnedItems;

    protected override void AwakeChallenge() {
        base.AwakeChallenge();
        createDroppableItemsPool();

        // The subscription is made each time AwakeChallenge runs and applies to every enemy
        // spawned afterwards.
        SpawnerUtils.EnemySpawned += enemy => enemy.GetComponent<HealthHandler>().addOnDeathCallback(go => {
            if (!started || completed) {
                return;
            }

            if (spawnedItems == itemsToPickup) {
                return;
            }

            if (isDroppingOnlyFromElite && !enemy.GetComponent<EliteEnemyHandler>()) {
                return;
            }

            // Integer Random.Range returns 1 to 99, so an item drops for rolls up to
            // percentageDropChance: 25 drops on 25 of 99 rolls, and 99 or more always drops.
            if (UnityEngine.Random.Range(1, 100) > percentageDropChance) {
                return;
            }

            spawnDroppableItem(enemy.transform.position);
            ++spawnedItems;
        });
    }

    public override void ResetChallenge() {
        base.ResetChallenge();
        pickedItems = 0;
        spawnedItems = 0;
    }

    protected override string getChallengeTranslatedText() {
        return string.Format(Localizer.Instance.getLocalizedText("PICKUP_X_ITEMS"), itemsToPickup);
    }

    void createDroppableItemsPool() {
        droppableItemsPool = new GameObject[itemsToPickup];
        for (var i = 0; i < itemsToPickup; i++) {
            droppableItemsPool[i] = UnityEngine.Object.Instantiate(droppableItemGameObject, LiveEventModeController.Instance.transform);
            var collectHandler = droppableItemsPool[i].GetComponent<CollectHandler>();

            collectHandler.AddOnCollectCallback(() => {
                if (!started || completed) {
                    return;
                }

                ++pickedItems;
                // Example: 3 of 5 items picked gives 0.6.
                progress = Mathf.Clamp((float) pickedItems / (itemsToPickup), 0f, 1f);
                if (progress >= 1f) {
                    completeChallenge();
                }
            });

            // Items are kept rather than destroyed on collect, so the pool entries stay valid.
            collectHandler.ShouldDestroyOnCollect = false;

            droppableItemsPool[i].SetActive(false);
        }
    }


    void spawnDroppableItem(Vector3 position) {
        foreach (var droppableItem in droppableItemsPool) {
            if (!droppableItem.activeSelf) {
                droppableItem.SetActive(true);
                // Height is fixed at 1 whatever the enemy's height.
                position.y = 1f;
                droppableItem.transform.position = position;
                break;
            }
        }
    }
}
