/*
 * Scatters burgers around the player when this capture area is completed. During objectiveAwake it
 * creates a pool of burgers sized by NumberOfBurgersToSpawn. Each burger starts inactive, is
 * parented under the mission controller, and has its collect handler set to update carried items
 * and to check capacity before collecting. When the objective completes, every burger is activated
 * and jumped from above the player to a navmesh point on a circle around them. If the current
 * objective has a BringItemsToHeliArea, each placed burger is registered with it. The area's
 * indicator stays hidden throughout.
 */
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

public class GenerateHamburgersAreaObjective : CaptureArea
{
    [Header("Burgers generation settings")]
    public GameObject BurgerPrefab      = null;
    public int NumberOfBurgersToSpawn   = 10;

    GameObject[] burgerObjects = null;

    protected override void objectiveAwake()
    {
        ObjectiveCompletedEvent += GenerateBurgersToPickup;

        base.objectiveAwake();
        // A count of zero gives an empty array, so completing the area scatters nothing.
        burgerObjects = new GameObject[NumberOfBurgersToSpawn];
        for(int i = 0; i < burgerObjects.Length; i++)
        {
            burgerObjects[i] = Instantiate(BurgerPrefab);
            burgerObjects[i].SetActive(false);

            burgerObjects[i].transform.parent = MissionController.Instance.transform;
            
            CollectHandler collectHandler               = burgerObjects[i].GetComponent<CollectHandler>();
            collectHandler.UpdateCarriedItemsHandlerOnCollecting            = true;
            collectHandler.CheckCarriedItemsHandlerForCapacityBeforeCollecting = true;
        }

        ShouldShowIndicator = false;
    }

    void GenerateBurgersToPickup()
    {
        GameObject objectiveGameObject = MissionController.Instance.getCurrentObjectiveGameObject();
        // With no current objective object, the burgers stay inactive and are never placed.
        if(!objectiveGameObject) return;

        BringItemsToHeliArea bringItemsToHeliArea = objectiveGameObject.GetComponent<BringItemsToHeliArea>();

        for(int i = 0; i < burgerObjects.Length; i++)
        {
            burgerObjects[i].SetActive(true);
            
            const int SAMPLE_POSITION_TRY_COUNT = 10;
            const float EXPLODE_SAMPLE_RADIUS   = 3.5f;
            const float SAMPLE_MAX_DISTANCE     = 1.25f;
            
            // Angle step between burgers in radians; for example, 10 burgers give 36 degrees,
            // about 0.628 rad.
            float PER_BURGERS_RAD               = 360f / NumberOfBurgersToSpawn * Mathf.Deg2Rad;

            float radians = PER_BURGERS_RAD * i;
            // Each try samples a point closer to the player along the same direction, since the
            // radius shrinks per try.
            for(int j = 0; j < SAMPLE_POSITION_TRY_COUNT; j++)
            {
                // The radius shrinks by a tenth of 3.5 on each try: 3.5 on try 0, 1.75 on try 5,
                // 0.35 on try 9.
                Vector2 pointOnCircle = new Vector2(Mathf.Cos(radians), Mathf.Sin(radians)) * (EXPLODE_SAMPLE_RADIUS * (1f - (float)j / SAMPLE_POSITION_TRY_COUNT));
                Vector3 samplePosition = LevelController.Instance.player.transform.position + Vector3.up + new Vector3(pointOnCircle.x, 0, pointOnCircle.y);
                NavMeshHit hitInfo;
                if(NavMesh.SamplePosition(samplePosition, out hitInfo, SAMPLE_MAX_DISTANCE, NavMesh.AllAreas))
                {
                    samplePosition = hitInfo.position;
                    // Height is forced to 0.5 whatever the navmesh height at the hit point.
                    samplePosition.y = 0.5f;

                    // The burger starts one unit above the player, then makes a single linear jump
                    // of power 2 over 1 second to the sampled point.
                    burgerObjects[i].transform.position = LevelController.Instance.player.transform.position + Vector3.up;

                    burgerObjects[i].transform.DOJump(samplePosition, 2f, 1, 1f).SetEase(Ease.Linear);
                    
                    if(bringItemsToHeliArea)
                        bringItemsToHeliArea.AddGeneratedBurgerToList(burgerObjects[i]);
        
                    // If all ten samples miss the navmesh, the burger is left active where it was
                    // and is not registered.
                    break;
                }
            }
        }
    }

    protected override void updateIndicatorStatus()
    {
        // Runs on each indicator update, so the indicator is never shown.
        ShouldShowIndicator = false;
    }

    void OnDestroy()
    {
        ObjectiveCompletedEvent -= GenerateBurgersToPickup;
    }
}
