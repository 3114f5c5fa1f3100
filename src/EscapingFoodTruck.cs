/*
 * A truck objective that drives between random destinations and drops food pickups while its
 * circle is active, speeding up there and slowing to a stop otherwise. The food objects are
 * created inactive in objectiveAwake, one per item to collect, and are enabled one at a time at
 * the truck's spawn point every FoodSpawnInterval. Each food's CollectHandler callback raises
 * collectCount and refreshes the top counter, and progress is collected over FoodToCollectCount.
 * The indicator points to the first dropped food still active, or else to the area.
 */
using DG.Tweening;
using UnityEngine;

public class EscapingFoodTruck : AreaObjective
{
    [SerializeField] 
    private EscapeFoodSpecificData escapeFoodSpecificData;

    private Vector3 currentDestination;

    private int collectCount;

    private int spawnIndex;

    private GameObject[] foodGameObjects;

    private float nextPickupTimer;

    private float currentSpeed;

    private int terrainMask;

    private Rigidbody rigidbody;

    protected override void objectiveAwake()
    {
        base.objectiveAwake();
        
        ObjectiveActivatedEvent += () =>
        {
            ShouldShowIndicator = true;
            currentDestination = transform.position;
            // Reseeds Unity's shared random generator on each activation from the time and frame
            // count, so destination choice differs between runs.
            Random.InitState((int) Time.time + Time.renderedFrameCount);
        };
        
        // Mask of the Default and TerrainPlane layers, used by the destination sphere cast.
        terrainMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("TerrainPlane");
        collectCount = 0;
        spawnIndex = 0;
        nextPickupTimer = 0f;
        currentSpeed = 0f;
        rigidbody = GetComponent<Rigidbody>();

        initializeFoodObjects();
        ObjectiveActivatedEvent += () => StartCoroutine(scaleTopDescriptionOnObjectiveActive());
        ObjectiveCompletedEvent += Objective.scaleTopDescriptionOnObjectiveCompletedOrFail;
    }

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();
        // Once every food has been dropped, the truck stops steering, moving and spawning.
        if (spawnIndex == escapeFoodSpecificData.FoodToCollectCount) return;
        float sqrDistance = (currentDestination - transform.position).sqrMagnitude;
        // A new destination is picked whenever the truck is within about 2.83 units (8 squared) of
        // the current one, retrying until a farther one is found: a 0.4-radius sphere cast from
        // height 1 in a random horizontal direction, up to 150 units, uses the hit point at y 0,
        // and a miss uses a point 150 units times the circle sample away.
        while (sqrDistance < 8f)
        {
            Vector2 circle = Random.insideUnitCircle;
            Vector3 circleDir = new Vector3(circle.x, 0, circle.y);
            RaycastHit hit;
            if (Physics.SphereCast(new Vector3(transform.position.x, 1, transform.position.z), 0.4f, circleDir, out hit, 150f,
                terrainMask, QueryTriggerInteraction.UseGlobal))
            {
                currentDestination = new Vector3(hit.point.x, 0, hit.point.z);
            }
            else
            {
                currentDestination = transform.position + circleDir * 150;
            }
            sqrDistance = (currentDestination - transform.position).sqrMagnitude;

        }
        Quaternion toLook = Quaternion.LookRotation(currentDestination - transform.position, Vector3.up);
        
        if (isCircleActive)
        {
            nextPickupTimer += Time.deltaTime;
            // Speed ramps by TruckAcceleration per second up to MaxTruckSpeed; for example,
            // acceleration 2 with maximum 6 reaches full speed in 3 s.
            currentSpeed = Mathf.Clamp(currentSpeed + Time.deltaTime * escapeFoodSpecificData.TruckAcceleration, 0,
                escapeFoodSpecificData.MaxTruckSpeed);
            
            if (nextPickupTimer >= escapeFoodSpecificData.FoodSpawnInterval)
            {
                nextPickupTimer = 0f;
                // spawnIndex advances after each drop, and the check at the top of this method
                // keeps it within the array.
                foodGameObjects[spawnIndex].transform.position = escapeFoodSpecificData.FoodSpawnTransform.position;
                foodGameObjects[spawnIndex++].SetActive(true);
            }
        }
        else
        {
            currentSpeed = Mathf.Clamp(currentSpeed - Time.deltaTime * escapeFoodSpecificData.TruckAcceleration, 0, 
                escapeFoodSpecificData.MaxTruckSpeed);
        }

        // The truck turns first and moves only once it faces the destination within 0.3 degrees,
        // so it stands still while turning.
        if (Quaternion.Angle(transform.rotation, toLook) > 0.3f)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, toLook, Time.deltaTime * 2.5f);
        }
        else
        {
            // Moving through the Rigidbody keeps the truck in physics collisions instead of
            // setting the transform.
            rigidbody.MovePosition(rigidbody.position + (currentDestination - transform.position).normalized * Time.deltaTime * currentSpeed);
        }
    }

    private void OnDrawGizmos()
    {
        if (IsObjectiveActive)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, currentDestination);
        }
    }

    public override Vector3 GetIndicatorDestinationPosition()
    {
        // Only dropped foods are searched; a destroyed entry fails Unity's null check and an
        // inactive one is already collected, so both are skipped.
        for (int i = 0; i < spawnIndex; i++)
        {
            if (foodGameObjects[i] && foodGameObjects[i].activeSelf)
            {
                return foodGameObjects[i].transform.position;
            }
        }
        return base.GetIndicatorDestinationPosition();
    }

    protected override float updateObjectiveProgress()
    {
        // For example, 2 collected out of 5 gives 0.4.
        return (float) collectCount / escapeFoodSpecificData.FoodToCollectCount;
    }

    protected override void updateIndicatorStatus()
    {
        for (int i = 0; i < spawnIndex; i++)
        {
            if (foodGameObjects[i] && foodGameObjects[i].activeSelf)
            {
                ShouldShowIndicator = true;
                return;
            }
        }
        base.updateIndicatorStatus();
    }

    protected override void updateTopCounter()
    {
        MissionController.Instance.TopObjectiveCounter.text = getCounterString();
    }
    protected override void onPlayerDisabled()
    {
        Objective.scaleTopDescriptionOnObjectiveCompletedOrFail();
    }

    protected override void onPlayerEnabled()
    {
        updateTopCounter();
        StartCoroutine(scaleTopDescriptionOnObjectiveActive());
    }

    private void initializeFoodObjects()
    {
        foodGameObjects = new GameObject[escapeFoodSpecificData.FoodToCollectCount];
        for (int i = 0; i < escapeFoodSpecificData.FoodToCollectCount; ++i)
        {
            foodGameObjects[i] = Instantiate(
                escapeFoodSpecificData.FoodPrefabsToCollect[
                    Random.Range(0, escapeFoodSpecificData.FoodPrefabsToCollect.Length)], Vector3.zero,
                Quaternion.identity);
            foodGameObjects[i].SetActive(false);
            foodGameObjects[i].transform.parent = MissionController.Instance.transform;
            CollectHandler collectHandler = foodGameObjects[i].GetComponent<CollectHandler>();
            // This callback runs in CollectHandler.DelayedCollect, 0.5 s after the pickup.
            collectHandler.AddOnCollectCallback(() =>
            {
                collectCount++;
                // Completing the previous punch first keeps quick successive pickups from stacking
                // the counter's scale.
                MissionController.Instance.TopObjectiveCounter.transform.DOComplete();
                MissionController.Instance.TopObjectiveCounter.transform.DOPunchScale(Vector3.one / 2f, 0.25f, 1, 1f).SetEase(Ease.OutExpo);
                MissionController.Instance.TopObjectiveCounter.text = getCounterString();
            });
        }
    }

    private string getCounterString()
    {
        return collectCount + "/" + escapeFoodSpecificData.FoodToCollectCount;
    }
}
