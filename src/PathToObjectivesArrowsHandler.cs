/*
 * Keeps one arrow indicator per mission objective and shows an arrow only when the NavMesh path
 * from the player ends near its objective. Start sizes the arrow and path pools from the current
 * mission's objective count, cloning the serialized arrow for every slot after the first. Each
 * arrow gets its own NavMeshPath. Objective changes enable and colour one arrow per active
 * objective and disable the rest, while Update recalculates paths on a short timer. The delay
 * methods act on the pool, so they need Start to have run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class PathToObjectivesArrowsHandler : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Put here modern pioneer player object")]
    private GameObject playerGameObject;
    
    [SerializeField] 
    private IndicatePosition indicatePositionArrow;
    
    //Current timer of refreshing
    private float refreshTimer;
    //Current time of refreshing
    private float refreshTime;
    
    //Mission objectives data list
    private List<ObjectiveData> currentObjectives;
    private NavMeshPath[] navMeshPathPool;
    private IndicatePosition[] indicateArrowsPool;

    /// <summary>
    /// Runs only when the Gameplay/ArrowIndicating lookup returns true, the opposite of the
    /// particle trail handler.
    /// </summary>
    private void Awake ()
    {
        if (!SWRVE.GetResourceAttribute("Gameplay", "ArrowIndicating", true))
        {
            gameObject.SetActive(false);
        }
    }
    
    private void Start()
    {
        currentObjectives = new List<ObjectiveData>();
        refreshTime = 0.2f;

        preparePools();

        MissionController.Instance.ObjectivesStatusChanged += objectivesStatusChanged;
        objectivesStatusChanged();
    }

    private void preparePools()
    {
        // Sized by all objectives of the mission rather than just the active ones, so every active
        // subset has a slot.
        indicateArrowsPool = new IndicatePosition [GameData.Instance.GetCurrentMission().ObjectivesData.Count];

        // The serialized arrow fills slot 0 and is the template for every clone.
        indicateArrowsPool[0] = indicatePositionArrow;

        navMeshPathPool = 
            Enumerable.Range(0, indicateArrowsPool.Length)
                .Select(_ => new NavMeshPath())
                .ToArray();
        
        indicateArrowsPool[0].SetNavMeshPath(navMeshPathPool[0]);
        
        for (int i = 1; i < indicateArrowsPool.Length; i++)
        {
            indicateArrowsPool[i] = Instantiate(indicateArrowsPool[0], transform);
            // Arrow and path share an index, so the path Update recalculates for entry i is the
            // one arrow i received.
            indicateArrowsPool[i].SetNavMeshPath(navMeshPathPool[i]);
        }
    }

    private void Update()
    {
        refreshTimer += Time.deltaTime;
        for (int i = 0; i < currentObjectives.Count; i++)
        {
            if (!currentObjectives[i].Objective.ShouldShowIndicator)
            {
                indicateArrowsPool[i].SetShouldIndicate(false);
            }
            else
            {
                // Until 0.2 s have passed, the first objective that should show an indicator ends
                // the whole Update, leaving the timer running and later entries unprocessed.
                // Hidden objectives before it are still switched off every frame. Once the
                // interval passes, all entries are handled in one pass and the timer resets.
                if (refreshTimer < refreshTime || currentObjectives == null || currentObjectives.Count < 1) return;

                var playerPosition = playerGameObject.transform.position;

                var indicatorDestinationPosition = currentObjectives[i].Objective.GetIndicatorDestinationPosition();
                NavMesh.SamplePosition(indicatorDestinationPosition, out var closestPoint,
                    5.0f,
                    NavMesh.AllAreas);

                NavMesh.CalculatePath(playerPosition, closestPoint.position, NavMesh.AllAreas, navMeshPathPool[i]);

                //if path is empty there is no possibility to reach the point
                if (navMeshPathPool[i].corners.Length == 0)
                {
                    indicateArrowsPool[i].SetShouldIndicate(false);
                    continue;
                }
                
                // The last corner is where the path really ends; for a partial path it can lie far
                // from the objective.
                var position = navMeshPathPool[i].corners[navMeshPathPool[i].corners.Length - 1];
                
                var difference = position - indicatorDestinationPosition;
                var squareDistance = difference.sqrMagnitude;

                // Shows the arrow only when the path ends within about 3.16 units of the indicator
                // point: 3 units gives 9 and shows, 4 gives 16 and hides.
                indicateArrowsPool[i].SetShouldIndicate(squareDistance < 10.0f);
            }
        }
        refreshTimer = 0.0f;
    }

    private void objectivesStatusChanged ()
    {
        updateCurrentActiveObjectives();
        
        // Arrow index follows the position in currentObjectives, so an arrow can switch objective
        // and colour when the active list changes.
        for (int currentObjectiveIndex = 0; currentObjectiveIndex < currentObjectives.Count; ++currentObjectiveIndex)
        {
            indicateArrowsPool[currentObjectiveIndex].gameObject.SetActive(true);
            indicateArrowsPool[currentObjectiveIndex].SetArrowColor(currentObjectives[currentObjectiveIndex].Objective.ObjectiveColor);
        }

        for (int currentObjectiveIndex = currentObjectives.Count; currentObjectiveIndex < indicateArrowsPool.Length; ++currentObjectiveIndex)
        {
            indicateArrowsPool[currentObjectiveIndex].gameObject.SetActive(false);
        }
    }

    private void updateCurrentActiveObjectives()
    {
        currentObjectives.Clear();
        var allObjectives = GameData.Instance.GetCurrentMission().ObjectivesData;
        
        for (int counter = 0; counter < allObjectives.Count; ++counter)
        {
            if (allObjectives[counter].Objective.IsObjectiveActive)
            {
                currentObjectives.Add(allObjectives[counter]);
            }
        }
    }

    /// <summary>
    /// Reaches every pooled arrow, active or not, so arrows enabled later already carry the delay.
    /// </summary>
    public void SetArrowDelay(float delay)
    {
        for (int i = 0; i < indicateArrowsPool.Length; i++)
        {
            indicateArrowsPool[i].SetIndicatorDelay(delay);
        }
    }

    public void ResetArrowDelay()
    {
        for (int i = 0; i < indicateArrowsPool.Length; i++)
        {
            indicateArrowsPool[i].ResetIndicatorDelay();
        }
    }
}
