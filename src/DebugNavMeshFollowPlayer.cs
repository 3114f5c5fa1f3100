/*
 * Drives a NavMesh agent that chases the level's player and attacks at close range, feeding agent
 * speed to the Animator. Three coroutines share the agent's isStopped flag. One refreshes the
 * destination every 0.2–0.5 s while the agent is moving. One triggers an attack and stops the
 * agent when it is within 3 units of the player. One clears the stop after a delay. restart starts
 * them from Start and again on each later OnEnable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class DebugNavMeshFollowPlayer : MonoBehaviour
{
    public GameObject target;
    private static readonly int PlayerInRange = Animator.StringToHash("PlayerInRange");
    private static readonly int Attack = Animator.StringToHash("Attack");
    private static readonly int Forward = Animator.StringToHash("Forward");

    private Animator animator;
    private NavMeshAgent navMeshAgent;

    /// <summary>
    /// OnEnable runs before Start on first activation; this flag keeps that first call from running
    /// restart twice.
    /// </summary>
    private bool startCalled = false;

    void Awake()
    {
        target = LevelController.Instance.player;
        navMeshAgent = GetComponent<NavMeshAgent>();
        animator = GetComponentInChildren<Animator>();

        // Each agent gets its own speed between 5 and 8.
        navMeshAgent.speed = Random.Range(5f, 8f);
    }

    void Start()
    {
        startCalled = true;
        restart();
    }

    void OnEnable()
    {
        if (startCalled) restart();
    }

    void restart()
    {
        animator.SetBool(PlayerInRange, true);
        animator.ResetTrigger(Attack);
        StartCoroutine(navnav());
        StartCoroutine(attack());
        StartCoroutine(resumeRunning(1));
        // Snaps the agent to the transform and holds it stopped until resumeRunning(1) clears the
        // flag a second later.
        navMeshAgent.Warp(this.transform.position);
        navMeshAgent.isStopped = true;
    }

    void Update()
    {
        // 0 when idle, 1 at full speed: velocity 3 with speed 6 gives 0.5.
        float normalizedSpeed = navMeshAgent.velocity.magnitude / navMeshAgent.speed;
        animator.SetFloat(Forward, normalizedSpeed);

        if ((LevelController.Instance.player.transform.position - transform.position).magnitude < 3f)
            transform.LookAt(LevelController.Instance.player.transform);
    }

    IEnumerator navnav()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(0.2f, 0.5f));
            if (target)
                if (!navMeshAgent.isStopped)
                    navMeshAgent.SetDestination(target.transform.position);
        }
    }

    IEnumerator attack()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(1f,1.5f));
            if ((LevelController.Instance.player.transform.position - transform.position).magnitude < 3f)
            {
                animator.SetTrigger(Attack);
                navMeshAgent.isStopped = true;
                StartCoroutine(resumeRunning(1));
            }
        }
    }

    IEnumerator resumeRunning(float delay)
    {
        yield return new WaitForSeconds(delay);
        navMeshAgent.isStopped = false;
    }
}
