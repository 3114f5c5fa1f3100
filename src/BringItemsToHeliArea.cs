/*
 * Runs a timed objective in which the player gathers items dropped by enemies and hands them in at
 * a helicopter area, one item for each full stretch of standing in the circle. On wake it builds a
 * hidden pool of item objects and subscribes to the enemy spawn event, and each enemy that
 * qualifies gets a death callback that activates the next pooled item where it died. Each progress
 * update counts the timer down, drives the hand-in fill while the player carries items, and
 * reports collected over required as progress. Completion or timeout sends the helicopter off, and
 * completion also unsubscribes from spawns and hides every item, indicator and burger object.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BringItemsToHeliArea : AreaObjective
{
    [Header("Objective References")]
    public Image ItemsCollectingProgressImageRef;
    /// <summary>
    /// Cinemachine camera object that is switched on when the timer runs out.
    /// </summary>
    public GameObject VirtualCameraFocusObjectiveFailedRef;
    public Animator HeliAnimatorRef;
    public ParticleSystem HeliDustParticlesRef;
    public BoxCollider HeliCollider;
    /// <summary>
    /// Instantiated under a marked enemy that has no CarriedItemIndicator child, so that a drop
    /// icon can be shown above it.
    /// </summary>
    public GameObject CarriedItemHandlerPrefab;

    [Header("Objective Audio")]
    public AudioSource HeliAudioSource;
    public AudioClip HeliFlyOffAudioClip;

    [Space(20)]
    [SerializeField]
    private PickupItemsFromEnemiesSpecificData pickupItemsFromEnemiesSpecificData;

    [Header("Objective Settings")]
    public int ItemsToCollectToCompleteObjective = 10;
    public float TimeToCollectSingleItem = 5.0f;
    public int ObjectiveTimeInSeconds = 600;
    /// <summary>
    /// Passed to CarriedItemsHandlerRef as its capacity when the objective starts.
    /// </summary>
    public int NumberOfItemsPlayerCanCarryAtOnce = 3;
    /// <summary>
    /// Enemies spawning within this distance of the area are never marked for a drop; the check
    /// compares squared values.
    /// </summary>
    public float MinimumDistanceOfItemsSpawning = 50;


    private int _mainObjectiveItemsToCollect;

    private int _itemsCollected;
    /// <summary>
    /// Time.time at which the timer reaches zero; SecondsLeft adds paused time on top of it.
    /// </summary>
    private float _objectiveEndTime;
    /// <summary>
    /// Last whole second sent to the panel; it starts at -1 so the first update always sends.
    /// </summary>
    private int _lastSecondsLeft = -1;

    /// <summary>
    /// True while a hand-in is running; it stays true while the fill drains after the player leaves
    /// the circle.
    /// </summary>
    private bool _collectingInProgress = false;
    /// <summary>
    /// Seconds of hand-in time accumulated, kept between 0 and TimeToCollectSingleItem.
    /// </summary>
    private float _collectingItemPassedTime = 0;

    /// <summary>
    /// Pool filled in PrepareItemsPool; each slot stays inactive until SpawnItemCallback places it
    /// at a dead enemy.
    /// </summary>
    private GameObject[] itemsGameObjects;
    /// <summary>
    /// Icon for each pool slot, taken at the same prefab index as the item; only allocated when
    /// ShowItemsIcon is set.
    /// </summary>
    private Sprite[] itemsIconSprites;
    /// <summary>
    /// Marked enemies that have neither died nor despawned; they are candidates for the direction
    /// indicator.
    /// </summary>
    private List<GameObject> enemiesThatHaveDrop;
    /// <summary>
    /// Next pool slot to activate; once it equals ItemsToCollect no further enemies are marked and
    /// no further items spawn.
    /// </summary>
    private int spawnIndex = 0;
    /// <summary>
    /// Next icon to show above a marked enemy; advances only when an icon is actually shown.
    /// </summary>
    private int _carriedItemIndex;

    private CarriedItemsHandler CarriedItemsHandlerRef;

    private int numberofSpawnedEnemies;
    /// <summary>
    /// Objects registered through AddGeneratedBurgerToList; while active they count as pickup
    /// targets, and on completion they are finished and hidden.
    /// </summary>
    private List<GameObject> listOfHamburgerAreaGeneratedObjects = new List<GameObject>();

    /// <summary>
    /// Trigger id hashed once so HeliFlyOff can set it without hashing the string each time.
    /// </summary>
    private static readonly int FlyOff = Animator.StringToHash("HelicopterFlyOff");

    private PathToObjectivesArrowsHandler _pathToObjectivesArrowsHandlerRef;

    /// <summary>
    /// The pool and the spawn subscription are set up at wake, before the objective starts, so
    /// enemies spawning before the start can already be marked for drops.
    /// </summary>
    protected override void objectiveAwake()
    {
        base.objectiveAwake();

        PrepareItemsPool();
        PrepareEnemiesDeathCallback();

        // The player must carry a CarriedItemsHandler; later calls use this reference without a
        // null check.
        CarriedItemsHandlerRef = LevelController.Instance.player.GetComponent<CarriedItemsHandler>();

        ObjectiveCompletedEvent += ObjectiveHasCompleted;

        _pathToObjectivesArrowsHandlerRef = FindObjectOfType<PathToObjectivesArrowsHandler>();
    }

    /// <summary>
    /// Completion teardown; it removes itself from ObjectiveCompletedEvent, so a second completion
    /// event does not run it again.
    /// </summary>
    private void ObjectiveHasCompleted()
    {
        _pathToObjectivesArrowsHandlerRef.ResetArrowDelay();

        StartCoroutine(HeliFlyOff());

        // Stops further enemies from being marked once the objective is done.
        SpawnerUtils.EnemySpawned -= enemySpawnedCallback;

        CarriedItemsHandlerRef.Hide();

        MissionController.Instance.HeliObjectivePanelHandlerRef.HidePanel();

        ObjectiveCompletedEvent -= ObjectiveHasCompleted;

        // A radius of float.MaxValue means every alive object in the level is checked, so icons
        // are cleared on enemies however far away they are.
        var aliveObjectsInArea = LevelInfo.Instance.getAliveObjectsInArea(this.transform.position, float.MaxValue);

        for (int index = 0; index < aliveObjectsInArea.Count; index++)
        {
            if (aliveObjectsInArea[index] != null && aliveObjectsInArea[index].obj != null)
            {
                var carriedItemIndicator = aliveObjectsInArea[index].obj.GetComponentInChildren<CarriedItemIndicator>();

                if (carriedItemIndicator != null)
                {
                    carriedItemIndicator.SetCarriedItemImageSprite(null);
                    carriedItemIndicator.Hide();
                }
            }
        }

        for (int i = 0; i < itemsGameObjects.Length; i++)
        {
            if (itemsGameObjects[i] != null)
            {
                itemsGameObjects[i].SetActive(false);
            }
        }

        for  (int i = 0; i < listOfHamburgerAreaGeneratedObjects.Count; i++)
        {
            if (listOfHamburgerAreaGeneratedObjects[i] != null)
            {
                // DOComplete(true) jumps running tweens to their end before the object is hidden,
                // so the transform rests at the tween's final values.
                listOfHamburgerAreaGeneratedObjects[i].transform.DOComplete(true);
                listOfHamburgerAreaGeneratedObjects[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resets counters and the deadline and shows the panel and carried-items UI; the circle stays
    /// hidden until the player carries an item.
    /// </summary>
    protected override void objectiveStart()
    {
        base.objectiveStart();

        // The arrow delay is set to zero for this objective; ResetArrowDelay is called again on
        // both completion and failure.
        _pathToObjectivesArrowsHandlerRef.SetArrowDelay(0);

        SetAllowObjectiveCircleToBeVisible(false);

        _mainObjectiveItemsToCollect = ItemsToCollectToCompleteObjective;
        _itemsCollected = 0;
        _carriedItemIndex = 0;
        // For example, starting at Time.time 20 with 600 seconds gives an end time of 620.
        _objectiveEndTime = Time.time + ObjectiveTimeInSeconds;

        ItemsCollectingProgressImageRef.fillAmount = 0;

        MissionController.Instance.HeliObjectivePanelHandlerRef.ShowPanel();
        MissionController.Instance.HeliObjectivePanelHandlerRef.SetProgress(_itemsCollected, _mainObjectiveItemsToCollect);

        CarriedItemsHandlerRef.SetTotalNumberOfItems(NumberOfItemsPlayerCanCarryAtOnce);
        CarriedItemsHandlerRef.UpdateText("");
        CarriedItemsHandlerRef.Show();

        // The base progress fill is hidden because the heli panel shows the item count instead.
        objectiveProgressFill.gameObject.SetActive(false);
    }

    /// <summary>
    /// The order matters: the four texts are selected by the indices 0 to 3 that getTrackerState
    /// returns.
    /// </summary>
    protected override void updateTrackerStates(List<string> collectionToUpdate)
    {
        collectionToUpdate.Add(Localizer.Instance.getLocalizedText("OBJECTIVE_BRING_ITEMS"));
        collectionToUpdate.Add(Localizer.Instance.getLocalizedText("TUTORIAL_FOLLOW_ARROW"));
        collectionToUpdate.Add(Localizer.Instance.getLocalizedText("OBJECTIVE_BRING_ITEMS_COLLECT_FIRST"));
        collectionToUpdate.Add(Localizer.Instance.getLocalizedText("OBJECTIVE_BRING_ITEMS_COLLECTING"));
    }

    /// <summary>
    /// Maps circle occupancy and carried count to a tracker text index: outside the circle with
    /// nothing carried gives 0, outside while carrying gives 1, inside with nothing gives 2, inside
    /// while carrying gives 3.
    /// </summary>
    protected override int getTrackerState()
    {
        if (isCircleActive)
        {
            if (CarriedItemsHandlerRef.GetCurrentNumberOfItems() <= 0)
            {
                return 2;
            }

            return 3;
        }

        if (CarriedItemsHandlerRef.GetCurrentNumberOfItems() <= 0)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Points the indicator at the area when the player is full or already carries enough to
    /// finish, otherwise at the nearest pickup target. Example: 10 required, 7 collected, carrying
    /// 2 of 3: 2 &lt; 3 and 2 &lt; 3 still needed, so the nearest target is chosen; carrying 3
    /// would point at the area.
    /// </summary>
    public override Vector3 GetIndicatorDestinationPosition()
    {
        if (CarriedItemsHandlerRef.GetCurrentNumberOfItems() < CarriedItemsHandlerRef.GetTotalNumberOfItems())
        {
            if (CarriedItemsHandlerRef.GetCurrentNumberOfItems() >= _mainObjectiveItemsToCollect - _itemsCollected)
            {
                return base.GetIndicatorDestinationPosition();
            }
            else
            {
                List<GameObject> listsOfActiveItemsToCollect = new List<GameObject>();

                // Uncompleted optional objectives are also treated as targets.
                var optionalObjectives = MissionController.Instance.getOptionalObjectives();

                for (int optionalObjectiveIndex = 0; optionalObjectiveIndex < optionalObjectives.Length; optionalObjectiveIndex++)
                {
                    if (optionalObjectives[optionalObjectiveIndex].IsObjectiveCompleted == false)
                    {
                        listsOfActiveItemsToCollect.Add(optionalObjectives[optionalObjectiveIndex].gameObject);
                    }
                }

                for (int enemyThatHaveDropIndex = 0; enemyThatHaveDropIndex < enemiesThatHaveDrop.Count; enemyThatHaveDropIndex++)
                {
                    if (enemiesThatHaveDrop[enemyThatHaveDropIndex] != null)
                    {
                        listsOfActiveItemsToCollect.Add(enemiesThatHaveDrop[enemyThatHaveDropIndex]);
                    }  
                }

                for (int i = 0; i < itemsGameObjects.Length; i++)
                {
                    if (itemsGameObjects[i] != null && itemsGameObjects[i].activeSelf)
                    {
                        listsOfActiveItemsToCollect.Add(itemsGameObjects[i]);
                    }
                }

                for (var i = 0; i < listOfHamburgerAreaGeneratedObjects.Count; i++)
                {
                    if (listOfHamburgerAreaGeneratedObjects[i] != null && listOfHamburgerAreaGeneratedObjects[i].activeSelf)
                    {
                        listsOfActiveItemsToCollect.Add(listOfHamburgerAreaGeneratedObjects[i]);
                    }
                }
                    
                float closestDistance = float.MaxValue;
                int closestIndex = -1;

                for (int itemsIndex = 0; itemsIndex < listsOfActiveItemsToCollect.Count; itemsIndex++)
                {
                    if (listsOfActiveItemsToCollect[itemsIndex] != null && listsOfActiveItemsToCollect[itemsIndex].activeSelf == true)
                    {
                        // Squared distance is enough to compare targets and avoids a square root.
                        float distance = (LevelController.Instance.player.transform.position - listsOfActiveItemsToCollect[itemsIndex].transform.position).sqrMagnitude;

                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            closestIndex = itemsIndex;
                        }
                    }
                }

                // closestIndex stays -1 when no active target exists, and the indicator falls back
                // to the area.
                if (closestIndex >= 0)
                {
                    Debug.DrawLine(LevelController.Instance.player.transform.position + Vector3.up, listsOfActiveItemsToCollect[closestIndex].transform.position + Vector3.up, Color.yellow, 0.25f);
                    return listsOfActiveItemsToCollect[closestIndex].transform.position;
                }

                return base.GetIndicatorDestinationPosition();
            }
        }

        else
        {
            return base.GetIndicatorDestinationPosition();
        }
    }

    /// <summary>
    /// Runs each progress update: it refreshes the timer text and the hand-in, then checks for
    /// timeout. The result is collected over required, capped at 1; for example, 4 of 10 gives 0.4.
    /// </summary>
    protected override float updateObjectiveProgress()
    {
        float secondsLeft = SecondsLeft();
        UpdateSecondsText(secondsLeft);
        CollectingItemsProgressUpdate();

        // The spawn subscription is not removed here; enemySpawnedCallback removes it the next
        // time it runs and sees IsObjectiveFailed.
        if (secondsLeft <= 0)
        {
            IsObjectiveFailed = true;

            VirtualCameraFocusObjectiveFailedRef.SetActive(true);
            VirtualCameraFocusObjectiveFailedRef.GetComponent<CinemachineVirtualCamera>().enabled = true;

            MissionController.Instance.HeliObjectivePanelHandlerRef.HidePanel();

            _pathToObjectivesArrowsHandlerRef.ResetArrowDelay();
            StartCoroutine(HeliFlyOff());

            return 0f;
        }

        return _itemsCollected >= _mainObjectiveItemsToCollect ? 1f : (float)_itemsCollected / _mainObjectiveItemsToCollect;
    }

    /// <summary>
    /// Starts dust, the fly-off animation and the optional one-shot sound, disables the helicopter
    /// collider after the first wait, and stops the dust after the second.
    /// </summary>
    private IEnumerator HeliFlyOff()
    {
        HeliDustParticlesRef.Play();
        HeliAnimatorRef.SetTrigger(FlyOff);

        if (HeliAudioSource != null && HeliFlyOffAudioClip != null)
        {
            HeliAudioSource.PlayOneShot(HeliFlyOffAudioClip);
        }
        
        yield return CoroutineUtils.General.WaitFor2000Ms;

        HeliCollider.enabled = false;

        yield return CoroutineUtils.General.WaitFor3000Ms;

        HeliDustParticlesRef.Stop();
    }

    /// <summary>
    /// Drives the hand-in fill. With nothing carried, the circle is hidden and nothing else runs.
    /// Entering the circle starts a hand-in; time inside fills it, time outside drains it, and
    /// draining to zero ends it. Example with TimeToCollectSingleItem 5: 3 s inside gives 0.6, 1 s
    /// outside drops it to 0.4, and 3 more seconds inside reach 5 and hand in one item.
    /// </summary>
    private void CollectingItemsProgressUpdate()
    {
        if (CarriedItemsHandlerRef.GetCurrentNumberOfItems() == 0)
        {
            if (GetAllowObjectiveCircleToBeVisible() == true)
            {
                SetAllowObjectiveCircleToBeVisible(false);
            }
            return;
        }

        // Shown again on each frame while items are carried, which undoes the hide in
        // CollectPlayerItem once the next item is ready.
        if (GetAllowObjectiveCircleToBeVisible() == false)
        {
            SetAllowObjectiveCircleToBeVisible(true);
        } 

        if (isCircleActive == true && _collectingInProgress == false)
        {
            SetAllowObjectiveCircleToBeVisible(true);
            _collectingInProgress = true;
            _collectingItemPassedTime = 0.0f;
        }

        if (_collectingInProgress == true)
        {
            if (isCircleActive == true)
            {
                _collectingItemPassedTime += Time.deltaTime;
                // Clamping keeps the fill at most 1 and lets the equality check below be reached
                // exactly.
                _collectingItemPassedTime = Mathf.Min(_collectingItemPassedTime, TimeToCollectSingleItem);
            }
            else
            {
                _collectingItemPassedTime -= Time.deltaTime;
                _collectingItemPassedTime = Mathf.Max(_collectingItemPassedTime, 0);
            }

            float percentage = _collectingItemPassedTime / TimeToCollectSingleItem;

            if (percentage < 0)
            {
                percentage = 0;
            }

            ItemsCollectingProgressImageRef.fillAmount = percentage;

            // One item is handed in per full fill; CollectPlayerItem resets the state, so the next
            // item needs a new full fill.
            if (_collectingItemPassedTime >= TimeToCollectSingleItem)
            {
                CollectPlayerItem();
            }

            // A fill that has drained to zero ends the hand-in; the next frame inside the circle
            // starts a fresh one.
            if (percentage == 0)
            {
                _collectingInProgress = false;
            }
        }
    }

    /// <summary>
    /// Counts one item, sends one carried item flying to this object's position with 2.0 as the
    /// second argument, updates the panel, and clears the hand-in so the next item starts from
    /// zero.
    /// </summary>
    private void CollectPlayerItem()
    {
        _itemsCollected++;

        CarriedItemsHandlerRef.RemoveSingleItemAndFlyItToTarget(gameObject.transform.position, 2.0f);
        CarriedItemsHandlerRef.UpdateText("");

        MissionController.Instance.HeliObjectivePanelHandlerRef.SetProgress(_itemsCollected, _mainObjectiveItemsToCollect);

        _collectingInProgress = false;
        _collectingItemPassedTime = 0;

        ItemsCollectingProgressImageRef.fillAmount = 0;
        SetAllowObjectiveCircleToBeVisible(false);
    }

    /// <summary>
    /// Sends to the panel only when the rounded-up second changes. The two flags are true in the
    /// last ten seconds and in the first five after the start: with 600 seconds, values 600 down to
    /// 595 and 10 down to 0 are flagged. CeilToInt shows 0.3 seconds as 1.
    /// </summary>
    private void UpdateSecondsText(float seconds)
    {
        int secondsLeft = Mathf.CeilToInt(seconds);

        if (secondsLeft != _lastSecondsLeft)
        {
            bool isVisible = secondsLeft <= 10 || secondsLeft >= ObjectiveTimeInSeconds - 5;
            MissionController.Instance.HeliObjectivePanelHandlerRef.SetTimeLeft(secondsLeft, isVisible, isVisible);
        }

        _lastSecondsLeft = secondsLeft;
    }

    /// <summary>
    /// Adds the base's paused time so pauses do not count down; for example, an end of 620 with 30
    /// seconds paused at Time.time 600 leaves 50.
    /// </summary>
    public float SecondsLeft()
    {
        return _objectiveEndTime + GetPausedTime() - Time.time;
    }

    /// <summary>
    /// Builds ItemsToCollect hidden items, each from a randomly chosen prefab, storing the icon at
    /// the same index so that each item and its icon match. Items are parented under
    /// MissionController and stay inactive until dropped.
    /// </summary>
    private void PrepareItemsPool()
    {
        itemsGameObjects = new GameObject[pickupItemsFromEnemiesSpecificData.ItemsToCollect];
        if (pickupItemsFromEnemiesSpecificData.ShowItemsIcon)
        {
            itemsIconSprites = new Sprite[pickupItemsFromEnemiesSpecificData.ItemsToCollect];
        }

        for (int i = 0; i < itemsGameObjects.Length; i++)
        {
            // The int overload of Random.Range excludes the upper bound, so index is always a
            // valid prefab index; ItemsIcon is read at the same index.
            int index = UnityEngine.Random.Range(0, pickupItemsFromEnemiesSpecificData.ItemsPrefab.Length);
            itemsGameObjects[i] = Instantiate(pickupItemsFromEnemiesSpecificData.ItemsPrefab[index]);
            if (pickupItemsFromEnemiesSpecificData.ShowItemsIcon)
            {
                itemsIconSprites[i] = pickupItemsFromEnemiesSpecificData.ItemsIcon[index];
            }
            itemsGameObjects[i].GetComponent<CollectHandler>().CheckCarriedItemsHandlerForCapacityBeforeCollecting = true;
            itemsGameObjects[i].SetActive(false);
            itemsGameObjects[i].transform.parent = MissionController.Instance.transform;
            var collectHandlerRef = itemsGameObjects[i].GetComponent<CollectHandler>();

            if (collectHandlerRef != null)
            {
                collectHandlerRef.UpdateCarriedItemsHandlerOnCollecting = true;
            }
        }
    }

    private void PrepareEnemiesDeathCallback()
    {
        enemiesThatHaveDrop = new List<GameObject>();

        // The subscription is removed on completion, or by the callback itself once the objective
        // fails or this component is destroyed.
        SpawnerUtils.EnemySpawned += enemySpawnedCallback;
    }

    private void ClearIndicatorOnEnemy(GameObject enemy)
    {
        var carriedItemIndicator = enemy.GetComponentInChildren<CarriedItemIndicator>();

        if (carriedItemIndicator != null)
        {
            carriedItemIndicator.Clear();
        }
    }

    /// <summary>
    /// Decides, for each spawned enemy, whether it will drop an item: items must still be needed,
    /// pool slots must remain, the ItemDropChance roll must succeed, the enemy must have a
    /// HealthHandler, and it must be farther than MinimumDistanceOfItemsSpawning from the area.
    /// Example: with chance 0.3, a roll of 0.25 marks the enemy and a roll of 0.3 or more skips it.
    /// </summary>
    private void enemySpawnedCallback(GameObject enemy)
    {
        // this == null uses Unity's destroyed-object check; because the event is reached through
        // the type, it keeps the delegate after this component is destroyed.
        if (this == null || IsObjectiveFailed)
        {
            SpawnerUtils.EnemySpawned -= enemySpawnedCallback;
            return;
        }

        // Any icon already on the enemy is cleared before the decision, so enemies that are not
        // marked show none.
        ClearIndicatorOnEnemy(enemy);

        if (_itemsCollected >= _mainObjectiveItemsToCollect) return;
        // spawnIndex counts items already dropped, not marked enemies, so more enemies can be
        // marked than there are free slots.
        if (spawnIndex == pickupItemsFromEnemiesSpecificData.ItemsToCollect) return;

        float random = UnityEngine.Random.value;
        if (pickupItemsFromEnemiesSpecificData.ItemDropChance <= random) return;

        var health = enemy.GetComponent<HealthHandler>();
        if (!health) return;

        // Squared comparison: with 50, any enemy within 50 units (2500 squared) is skipped.
        if ((base.transform.position - enemy.transform.position).sqrMagnitude <= MinimumDistanceOfItemsSpawning * MinimumDistanceOfItemsSpawning) return;

        numberofSpawnedEnemies++;

        enemiesThatHaveDrop.Add(enemy);
        if(pickupItemsFromEnemiesSpecificData.ShowItemsIcon)
        {
            var carriedItemIndicator = enemy.GetComponentInChildren<CarriedItemIndicator>();

            if (carriedItemIndicator == null)
            {
                if (CarriedItemHandlerPrefab != null)
                {
                    carriedItemIndicator = Instantiate(CarriedItemHandlerPrefab, enemy.transform).GetComponentInChildren<CarriedItemIndicator>();
                }
                else
                {
                    Debug.LogWarning("Bring Items to Heli objective: CarriedItemHandlerPrefab not set, ShowItemsIcon set to false!");
                    // Turning the flag off on the shared data affects later spawns and the death
                    // callbacks that read it.
                    pickupItemsFromEnemiesSpecificData.ShowItemsIcon = false;
                }
            }

            // Icons are handed out in pool order; once _carriedItemIndex reaches the array length,
            // no further icons appear.
            if (carriedItemIndicator != null && _carriedItemIndex < itemsIconSprites.Length && itemsIconSprites[_carriedItemIndex] != null)
            {
                carriedItemIndicator.SetCarriedItemImageSprite(itemsIconSprites[_carriedItemIndex]);
                carriedItemIndicator.Show(pickupItemsFromEnemiesSpecificData.ItemsIconScale);
                _carriedItemIndex++;
            }
        }

        // On death the icon is hidden, the next pooled item is dropped at the dead object, and the
        // enemy leaves the target list.
        health.addOnDeathCallback((GameObject go) =>
        {
            if (pickupItemsFromEnemiesSpecificData.ShowItemsIcon)
            {
                var carriedItemIndicator = enemy.GetComponentInChildren<CarriedItemIndicator>();

                if (carriedItemIndicator != null)
                {
                    carriedItemIndicator.Hide();
                }
            }

            SpawnItemCallback(go);

            enemiesThatHaveDrop.Remove(enemy);
        });

        var spawnedEnemyHandler = enemy.GetComponent<SpawnedEnemyHandler>();

        if (!spawnedEnemyHandler) return;

        // An enemy that despawns without dying is also removed, so the indicator stops pointing at
        // it.
        spawnedEnemyHandler.OnEnemyDespawn += (info) =>
        {
            enemiesThatHaveDrop.Remove(enemy);
        };
    }

    /// <summary>
    /// Activates the next pool item offset by 1.5 on each axis from the enemy. It does nothing once
    /// every slot is used, if the slot's object is gone, or while the objective is inactive or
    /// completed; spawnIndex advances only here, so items appear in pool order.
    /// </summary>
    private void SpawnItemCallback(GameObject enemy)
    {
        if (spawnIndex == pickupItemsFromEnemiesSpecificData.ItemsToCollect) return;

        if (!itemsGameObjects[spawnIndex]) return;

        if (IsObjectiveActive == false || IsObjectiveCompleted == true) return;

        itemsGameObjects[spawnIndex].transform.position = enemy.transform.position + Vector3.one * 1.5f;
        itemsGameObjects[spawnIndex].SetActive(true);
        spawnIndex++;
    }

    /// <summary>
    /// Registers an object as a pickup target that is also hidden on completion.
    /// </summary>
    public void AddGeneratedBurgerToList(GameObject burger)
    {
        listOfHamburgerAreaGeneratedObjects.Add(burger);
    }

    protected override void onPlayerDisabled()
    {
        MissionController.Instance.HeliObjectivePanelHandlerRef.HidePanel();
    }

    /// <summary>
    /// The panel returns only while the objective is not completed.
    /// </summary>
    protected override void onPlayerEnabled()
    {
        if (IsObjectiveCompleted == false)
        {
            MissionController.Instance.HeliObjectivePanelHandlerRef.ShowPanel();
        }
    }
}
