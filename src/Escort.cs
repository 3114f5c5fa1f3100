/*
 * An escorted person who walks with a NavMeshAgent to the first entry of objectiveGameObjects.
 * After the start, the agent accelerates only while the circle is active and it is outside the
 * target's indicator range, and slows down otherwise; the animator's Forward value follows its
 * speed. Progress compares the squared distance left with the squared start distance, and coming
 * to a stop inside the range completes the objective and plays a helicopter evacuation. The
 * person's death marks the objective failed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class Escort : AreaObjective
{
    [SerializeField] 
    private AudioSource helicopterAudioSource;

    private NavMeshAgent navMeshAgent;

    private Animator personAnimator;

    private float startingSpeed;

    private float startDistance;

    private float sqrAreaRadius;

    private float currentDistance;

    private HealthHandler healthHandler;

    private AttackTarget attackTarget;

    /// <summary>
    /// The parameter name is hashed once and shared by all instances.
    /// </summary>
    private static readonly int Forward = Animator.StringToHash("Forward");

    protected override void objectiveAwake()
    {
        base.objectiveAwake();
        navMeshAgent = GetComponent<NavMeshAgent>();
        personAnimator = GetComponentInChildren<Animator>();
        healthHandler = GetComponentInChildren<HealthHandler>();
        attackTarget = GetComponentInChildren<AttackTarget>();
        startingSpeed = navMeshAgent.speed;
        ObjectiveActivatedEvent += () => navMeshAgent.enabled = true;
        ObjectiveStartedEvent += () =>
        {
            // Priority 8 makes the person a target; it is set to -1 while the player is disabled
            // and after evacuation.
            attackTarget.defaultPriority = 8;
            if (navMeshAgent.enabled && navMeshAgent.destination != objectiveGameObjects[0].transform.position)
            {
                navMeshAgent.destination = objectiveGameObjects[0].transform.position;
            }

            Objective objective = objectiveGameObjects[0].GetComponent<Objective>();

            // Squared, so it compares directly with squared distances.
            sqrAreaRadius = objective.GetIndicatorRange() * objective.GetIndicatorRange();
            // Squared start distance minus the squared range divided by 1.2; for example, 20 units
            // away with range 5 gives 400 - 25/1.2, about 379.2.
            startDistance = (objectiveGameObjects[0].transform.transform.position - transform.position).sqrMagnitude - sqrAreaRadius / 1.2f;
            currentDistance = sqrAreaRadius;
        };
        healthHandler.addOnDeathCallback(onEscortedPersonDeath);

    }

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();
        // The animated child is pinned to the agent's position each frame.
        personAnimator.gameObject.transform.position = transform.position;
        if (HasObjectiveStarted)
        {
            currentDistance = (objectiveGameObjects[0].transform.position - transform.position).sqrMagnitude;
            if(isCircleActive && currentDistance > sqrAreaRadius)
            {
                // Speed changes by 8 per second, clamped between 0 and the agent's original speed.
                navMeshAgent.speed = Mathf.Clamp(navMeshAgent.speed + Time.deltaTime * 8, 0, startingSpeed);
            }
            else
            {
                navMeshAgent.speed = Mathf.Clamp(navMeshAgent.speed - Time.deltaTime * 8, 0, startingSpeed);
            }

            // Forward goes from 0 when stopped to 3.7 at full original speed.
            personAnimator.SetFloat(Forward, Mathf.Lerp(0, 3.7f, navMeshAgent.speed / startingSpeed));
        }
    }

    protected override float updateObjectiveProgress()
    {
        if(HasObjectiveStarted)
        {
            // Speed reaches 0 only through the slowing branch, which runs once the person is
            // inside the range or the circle is inactive, so completion needs both being in range
            // and being fully stopped.
            if(currentDistance < sqrAreaRadius && navMeshAgent.speed == 0)
            {
                attackTarget.defaultPriority = -1;
                // The death callback is removed so damage after completion can no longer fail the
                // objective.
                healthHandler.removeOnDeathCallback(onEscortedPersonDeath);
                healthHandler.healthBarRoot.SetActive(false);
                StartCoroutine(evacuateCoroutine());
                return 1;
            }
            // Lerp clamps to 0..1; with the example start of about 379.2, a current squared
            // distance of 100 gives about 0.74.
            return Mathf.Lerp(0, 1f, (startDistance - currentDistance) / startDistance);
        }
        return 0;
    }

    protected override void onPlayerDisabled()
    {
        // God mode is set and cleared under the same key as in onPlayerEnabled.
        healthHandler.SetGodMode(true, "Mission.Escort");
        attackTarget.defaultPriority = -1;
    }

    protected override void onPlayerEnabled()
    {
        healthHandler.SetGodMode(false, "Mission.Escort");
        attackTarget.defaultPriority = 8;
    }

    private IEnumerator evacuateCoroutine()
    {
        // The sequence lasts 14.25 s: after 0.75 s the evacuation animation handler is added,
        // after 1.25 s more the pitch drops over 2 s, after 3.75 s it rises back, after 1.5 s the
        // sound fades out over 4.5 s, and after 7 s the person is hidden.
        playerController.disablePlayer(false);
        playerHealthHandler.SetGodMode(true, "Mission.Escort");
        if (helicopterAudioSource != null)
        {
            helicopterAudioSource.Play();
            StartCoroutine(CaptureAreaEvacuate.HelicopterAudioFade(true, 2.75f, helicopterAudioSource));
        }

        yield return new WaitForSeconds(0.75f);
        personAnimator.gameObject.AddComponent<HelicopterEvacuationAnimationHandler>();
        yield return new WaitForSeconds(1.25f);
        StartCoroutine(CaptureAreaEvacuate.HelicopterPitchFade(1f, 0.85f, 2f, helicopterAudioSource));
        yield return new WaitForSeconds(3.75f);
        StartCoroutine(CaptureAreaEvacuate.HelicopterPitchFade(0.85f, 1f, 2f, helicopterAudioSource));
        yield return new WaitForSeconds(1.5f);
        if (helicopterAudioSource != null)
        {
            StartCoroutine(CaptureAreaEvacuate.HelicopterAudioFade(false, 4.5f, helicopterAudioSource));
        }

        yield return new WaitForSeconds(7f);
        personAnimator.gameObject.SetActive(false);
    }

    private void onEscortedPersonDeath(GameObject go)
    {
        // Setting speed to 0 stops the agent at once instead of letting it slow down.
        IsObjectiveFailed = true;
        navMeshAgent.speed = 0;
    }
}
