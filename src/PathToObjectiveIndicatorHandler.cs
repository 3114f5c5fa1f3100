/*
 * Lays a short trail of pooled particles along the NavMesh path from the player to each shown
 * active objective, for at most three objectives. Start builds a fixed grid of particle instances
 * with one row per objective slot, then subscribes to the mission's objective-change event, which
 * rebuilds the active list and switches whole rows on or off. Update recomputes paths on a timer.
 * showPath spreads one row's particles along the path corners and starts a coroutine that emits
 * them one after another. Each CalculatePath overwrites the shared NavMeshPath, so showPath must
 * read it before the next objective is processed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;

public class PathToObjectiveIndicatorHandler : MonoBehaviour
{
    /// <summary>
    /// Template instantiated once per pool slot in Start; it must carry both a ParticleSystem and a
    /// ParticleSystemRenderer, since loadPoolArrays reads both.
    /// </summary>
    [Header("Stop the game before changing")]
    [SerializeField]
    [Tooltip("Put here foot particle")]
    private GameObject footParticle;
    
    [SerializeField]
    [Tooltip("Put here modern pioneer player object")]
    private GameObject playerGameObject;
    
    /// <summary>
    /// Sizes the pool arrays in Start and bounds the row loops later, so changing it while running
    /// would index past the arrays already built.
    /// </summary>
    [SerializeField]
    [Tooltip("Max count of particles to show")]
    private int maxParticlesCount = 10;
    
    [SerializeField]
    [Tooltip("Distance between single particles")]
    private float distanceBetweenParticles = 1.75f;
    
    [SerializeField]
    [Tooltip("How far above the ground should particles be spawned")]
    private float particleYOffset = 0.1f;
    
    [SerializeField]
    [Tooltip("Start delay between particles")]
    private float delayBetweenParticles = 0.1f;

    [SerializeField]
    [Tooltip("Base size of particle")]
    private float baseSize = 1.25f;
    /// <summary>
    /// With the defaults, particle 0 starts at size 1.25 and particle 9 at 2.15, so the trail grows
    /// toward the objective end.
    /// </summary>
    [SerializeField]
    [Tooltip("Size modifier for particles (formula is: baseSize + modifier * particleIndex)")]
    private float sizeModifier = 0.1f;

    //Current timer of refreshing
    private float refreshTimer;
    //Current time of refreshing
    private float refreshTime;
    
    //Mission objectives data list
    private List<ObjectiveData> currentObjectives;
    //NavMeshPath needs to be reused
    private NavMeshPath navMeshPath;
    /// <summary>
    /// Fixed number of objective rows in the pool; only the first three active objectives get a
    /// trail in objectivesStatusChanged and showPath.
    /// </summary>
    private int poolContainersCount = 3;
    /// <summary>
    /// Parallel grids indexed as [objective row, particle index]; the same pair addresses a
    /// GameObject, its ParticleSystem, main module and renderer, all filled together by
    /// loadPoolArrays.
    /// </summary>
    private GameObject[,] particlesPool;
    private ParticleSystem[,] particleSystems;
    private ParticleSystem.MainModule[,] mainModules;
    private ParticleSystemRenderer[,] particleSystemRenderers;

    /// <summary>
    /// When the Gameplay/ArrowIndicating lookup returns true the object disables itself, so Start
    /// never runs and no pool or subscription is made; PathToObjectivesArrowsHandler uses the
    /// opposite test.
    /// </summary>
    private void Awake ()
    {
        if (SWRVE.GetResourceAttribute("Gameplay", "ArrowIndicating", true))
        {
            gameObject.SetActive(false);
        }
    }

    private void Start ()
    {
        navMeshPath = new NavMeshPath();
        currentObjectives = new List<ObjectiveData>();
        // The first refresh waits two seconds; after that, the interval comes from showPath.
        refreshTime = 2.0f;

        particlesPool = new GameObject[poolContainersCount, maxParticlesCount];
        particleSystems = new ParticleSystem[poolContainersCount, maxParticlesCount];
        mainModules = new ParticleSystem.MainModule[poolContainersCount, maxParticlesCount];
        particleSystemRenderers = new ParticleSystemRenderer[poolContainersCount, maxParticlesCount];

        for (int poolIndex = 0; poolIndex < poolContainersCount; poolIndex++)
        {
            for (int particleIndex = 0; particleIndex < maxParticlesCount; particleIndex++)
            {
                loadPoolArrays(poolIndex, particleIndex);
            }
        }
        
        // The direct call sets the rows for objectives already active at start, without waiting
        // for a status change.
        MissionController.Instance.ObjectivesStatusChanged += objectivesStatusChanged;
        objectivesStatusChanged();
    }

    private void loadPoolArrays(int poolIndex, int particleIndex)
    {
        particlesPool[poolIndex, particleIndex] = Instantiate(footParticle, transform);
        particleSystems[poolIndex, particleIndex] = particlesPool[poolIndex, particleIndex].GetComponent<ParticleSystem>();
        mainModules[poolIndex, particleIndex] = particleSystems[poolIndex, particleIndex].main;
        particleSystemRenderers[poolIndex, particleIndex] = particlesPool[poolIndex, particleIndex].GetComponent<ParticleSystemRenderer>();

        // MainModule is a struct that forwards writes to its ParticleSystem, so setting it through
        // the array element changes that instance. Delay and size grow with the index: index 3
        // gets a 0.3 s start delay and size 1.55 with the defaults.
        mainModules[poolIndex, particleIndex].startDelay = delayBetweenParticles * particleIndex;
        mainModules[poolIndex, particleIndex].startSize = baseSize + sizeModifier * particleIndex;
    }

    private void Update ()
    {
        refreshTimer += Time.deltaTime;
        
        if (refreshTimer < refreshTime) return;
        // Dropping refreshTime to zero leaves the next interval to showPath; if no path is shown
        // in this pass, the next frame refreshes again.
        refreshTime = 0.0f;
        refreshTimer = 0.0f;
        if (currentObjectives == null) return;
        
        // Row index is the objective's position in currentObjectives, so only the first three
        // active objectives, in mission order, are checked.
        for (int count = 0; count < Mathf.Min(currentObjectives.Count, poolContainersCount); count++)
        {
            if (currentObjectives[count].Objective.ShouldShowIndicator)
            {
                var playerPosition = playerGameObject.transform.position;
                
                // Snaps the objective's indicator point to the nearest NavMesh position within 5
                // units, so the path has a NavMesh end point.
                NavMesh.SamplePosition(currentObjectives[count].Objective.GetIndicatorDestinationPosition(), out var closestPoint,
                    5.0f,
                    NavMesh.AllAreas);

                NavMesh.CalculatePath(playerPosition, closestPoint.position, NavMesh.AllAreas,  navMeshPath);
                // Partial paths also get a trail, ending at the closest reachable point; for other
                // statuses no particle of that row is moved or emitted.
                if (navMeshPath.status == NavMeshPathStatus.PathComplete || navMeshPath.status == NavMeshPathStatus.PathPartial)
                {
                    showPath(count);
                }
            }
        }
    }

    private void objectivesStatusChanged ()
    {
        updateCurrentActiveObjectives();

        // Rows for the first min(count, 3) active objectives are enabled and the rest are
        // disabled; with five active objectives the second loop does not run and all three rows
        // stay on.
        for (int currentObjectiveIndex = 0; currentObjectiveIndex < Mathf.Min(currentObjectives.Count, poolContainersCount); ++currentObjectiveIndex)
        {
            for (int i = 0; i < maxParticlesCount; ++i)
            {
                particlesPool[currentObjectiveIndex, i].SetActive(true);
            }
        }

        for (int currentObjectiveIndex = currentObjectives.Count; currentObjectiveIndex < poolContainersCount; ++currentObjectiveIndex)
        {
            for (int i = 0; i < maxParticlesCount; ++i)
            {
                particlesPool[currentObjectiveIndex, i].SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Walks the path segment by segment, placing a particle every distanceBetweenParticles until
    /// the row is used up. Leftover length at the end of a segment is dropped, and the next segment
    /// starts again at its own corner. For example, a 4-unit segment with spacing 1.75 gets
    /// particles at 1.75 and 3.5, and the last 0.5 units are skipped.
    /// </summary>
    private void showPath(int objectiveId)
    {
        int particlesCount = 0;
        for (var i = 0; i < navMeshPath.corners.Length - 1 && particlesCount < maxParticlesCount; i++)
        {
            //get a destination and start position (at particle height)
            var destination = navMeshPath.corners[i] + Vector3.up * particleYOffset;
            // Direction runs from corners[i] toward corners[i + 1], which is from the player side
            // toward the objective.
            var start = navMeshPath.corners[i + 1] + Vector3.up * particleYOffset;

            //get a direction
            var particleDirection = (start - destination).normalized;
            //look rotation quaternion (for particles flipping and placing onto NavMesh)
            var lookRotation = Quaternion.LookRotation(particleDirection) *
                               Quaternion.AngleAxis(90f, Vector3.right);

            //helper variable for a new position
            var position = destination;
            //initialize destination distance and distance between particles
            float destinationDistance = (start - destination).magnitude;
            float distance = distanceBetweenParticles;
            
            //place particles on the path loop
            while (destinationDistance >= distance && particlesCount < maxParticlesCount)
            {
                //place a particle
                //calculate new position based on destination
                particlesPool[objectiveId, particlesCount].transform.position = position + particleDirection * distanceBetweenParticles;
                particlesPool[objectiveId, particlesCount].transform.rotation = lookRotation;
                // Every other particle is mirrored on X, so neighbours alternate.
                particleSystemRenderers[objectiveId, particlesCount].flip = particlesCount % 2 == 0
                    ? Vector3.zero
                    : Vector3.right;
                
                //set previous position to match new position
                position = particlesPool[objectiveId, particlesCount].transform.position;
                
                //decrease distance by particle distance, so next ones are placed relatively 
                destinationDistance -= distanceBetweenParticles;
                particlesCount++;
            }
        }
        
        // Only slots filled in this call are emitted; later slots keep their old position.
        StartCoroutine(EmitPathParticles(particlesCount, objectiveId));

        //prevent to show path on the player's position
        refreshTime = Mathf.Max(delayBetweenParticles * (particlesCount - 1) +
                                mainModules[objectiveId, 0].startLifetime.constant + 0.1f, refreshTime);
    }

    /// <summary>
    /// Waits delayBetweenParticles before each emit, so the trail appears in path order from the
    /// player outward.
    /// </summary>
    private IEnumerator EmitPathParticles(int count, int objectiveId)
    {
        for (int i = 0; i < count; i++)
        {
            yield return new WaitForSeconds(delayBetweenParticles);
            particleSystems[objectiveId, i].Emit(1);
        }
    }
    
    /// <summary>
    /// Clearing first drops objectives that are no longer active; the rebuilt list keeps mission
    /// order.
    /// </summary>
    private void updateCurrentActiveObjectives()
    {
        var allObjectives = GameData.Instance.GetCurrentMission().ObjectivesData;
        
        currentObjectives.Clear();
        for (int counter = 0; counter < allObjectives.Count; ++counter)
        {
            if (allObjectives[counter].Objective.IsObjectiveActive)
            {
                currentObjectives.Add(allObjectives[counter]);
            }
        }
    }
}
