/*
 * Picks and runs one AIAction at a time for an enemy and drives its NavMeshAgent and movement
 * animation. Awake collects every AIAction on the object. Each Update, once the spawn animation
 * has ended and the AI is not disabled, the actions are rescored every evaluateActionsDelay
 * seconds and the winner is executed again every executeActionDelay seconds; on a switch, the
 * previously run action is stopped. AIAttackHandler calls DisableMovement and EnableMovement to
 * stop and resume the agent, and the object registers itself with the minimap while enabled.
 */
using UnityEngine;
using UnityEngine.AI;

public class AIController : MonoBehaviour, IResetable
{
    public EnemyIds enemyId = EnemyIds.ENEMY_NONE;

    public float evaluateActionsDelay = 0.25f;
    public float executeActionDelay = 0.25f;
    
    public float moveAnimationSpeed = 1f;
    private AIAction[] _actions;

    private float _evaluateActionsTime = 0;
    private float _executeActionTime = 0;

    private float _animatorSpeedValue = 0f;

    private AIAction _bestAction = null;
    private AIAction _lastExecutedAction = null;

    private NavMeshAgent _navMeshAgent;

    private Animator _animator;

    private bool _isDisabled;

    private bool _spawned = false;

    private bool _animationHandlingDisabled = false;

    private static readonly int Forward = Animator.StringToHash("Forward");
    private static readonly int PlayerInRange = Animator.StringToHash("PlayerInRange");
    private static readonly int Attack = Animator.StringToHash("Attack");

    public void reset()
    {
        _isDisabled = false;

        _evaluateActionsTime = Time.time;
        _executeActionTime = Time.time;

        _bestAction = null;
        _lastExecutedAction = null;

        _spawned = false;
        // Clears the animator's attack state and speed, so a reset enemy starts idle.
        _animator.SetBool(PlayerInRange, false);
        _animator.SetFloat(Forward, 0f);
        _animatorSpeedValue = 0f;

        _animator.ResetTrigger(Attack);

        // Warp places the agent at the transform's current position.
        _navMeshAgent.Warp(transform.position);
    }

    public void SetDestination(Vector3 destination)
    {
        // Skips the call when the destination is unchanged, which avoids a new path request, and
        // skips it on inactive objects.
        if (destination == _navMeshAgent.destination || !gameObject.activeSelf)
            return;

        _navMeshAgent.SetDestination(destination);
    }

    public void DisableMovement()
    {
        if(gameObject.activeSelf)
        {
            _animator.SetFloat(Forward, 0f);
            _animatorSpeedValue = 0f;
            _navMeshAgent.isStopped = true;
        }
    }

    public void EnableMovement()
    {
        if (gameObject.activeSelf && _navMeshAgent.enabled)
        {
            _navMeshAgent.isStopped = false;
        }
    }

    void OnEnable()
    {
        MiniMap.inst.AddEnemy(transform);
    }

    public void DisableAI()
    {
        if (_lastExecutedAction)
        {
            _lastExecutedAction.StopAction();

            _lastExecutedAction = null;
        }

        DisableMovement();

        _isDisabled = true;
    }

    void OnDisable()
    {
        MiniMap.inst.RemoveEnemy(transform);
    }

    public void EnableAI()
    {
        EnableMovement();

        _isDisabled = false;
    }

    public bool HasReachedDestination()
    {
        // Uses the straight-line squared distance to the destination, not the remaining path
        // length.
        return ((_navMeshAgent.destination - transform.position).sqrMagnitude <= _navMeshAgent.stoppingDistance * _navMeshAgent.stoppingDistance);
    }

    void Awake()
    {
        _actions = GetComponents<AIAction>();
        _navMeshAgent = GetComponent<NavMeshAgent>();
        _animator = GetComponentInChildren<Animator>();
    }

    // Use this for initialization
    void Start()
    {
        reset();
    }

    // Update is called once per frame
    void Update()
    {
        if (_spawned && !_isDisabled)
        {
            EvaluateActions();
            ExecuteBestAction();
        }

        if (!_animationHandlingDisabled)
        {
            HandleAnimation();
        }
    }

    void EvaluateActions()
    {
        if (Time.time >= _evaluateActionsTime)
        {
            _evaluateActionsTime = Time.time + evaluateActionsDelay;

            _bestAction = null;
            float maxEval = 0f;

            for (int i = 0; i < _actions.Length; i++)
            {
                float eval = _actions[i].EvaluateAction();

                // Only positive scores count, and >= lets a later component win a tie.
                if (eval > 0f && eval >= maxEval)
                {
                    maxEval = eval;
                    _bestAction = _actions[i];
                }
            }

            if(_bestAction != null && _bestAction != _lastExecutedAction)
            {
                // A newly chosen action is executed at once instead of waiting out
                // executeActionDelay.
                _executeActionTime = Time.time;
            }
        }
    }

    void ExecuteBestAction()
    {
        if (_bestAction != null && Time.time >= _executeActionTime)
        {
            _executeActionTime = Time.time + executeActionDelay;

            if(_lastExecutedAction && _lastExecutedAction != _bestAction)
            {
                // The previous action is stopped only on a switch; the same action is simply
                // executed again at each interval.
                _lastExecutedAction.StopAction();
            }

            _bestAction.ExecuteAction();

            _lastExecutedAction = _bestAction;
        }
    }

    void HandleAnimation()
    {
        if(!_spawned)
        {
            // Layer 0 leaving the spawn state marks the enemy as spawned; until then the agent is
            // held stopped and no actions run.
            _spawned = !_animator.GetCurrentAnimatorStateInfo(0).IsName("spawn");
            _navMeshAgent.isStopped = !_spawned;

            return;
        }

        if(!_navMeshAgent.isStopped)
        {
            // Agent speed as a fraction of its maximum, so 1 means full speed.
            float velocity = _navMeshAgent.velocity.magnitude / _navMeshAgent.speed;

            // Changes smaller than three times the frame time are ignored; at 60 fps that is a
            // dead zone of 0.05.
            if (Mathf.Abs(velocity - _animatorSpeedValue) < Time.deltaTime * 3f)
                return;

            // The blend value rises at 2 per second and falls at 3 per second, and is kept within
            // 0 to 1.
            if (velocity > _animatorSpeedValue)
            {
                // accelerate
                _animatorSpeedValue = Mathf.Clamp(_animatorSpeedValue + Time.deltaTime * 2f, 0f, 1f);
            }
            else {
                // stop
                _animatorSpeedValue = Mathf.Clamp(_animatorSpeedValue - Time.deltaTime * 3f, 0f, 1f);
            }

            _animator.SetFloat(Forward, _animatorSpeedValue * moveAnimationSpeed);
        }
    }

    public void ResetAllActions()
    {
        for(int i = 0; i < _actions.Length; ++i)
        {
            _actions[i].StopAction();
        }
    }

    /// <summary>
    /// Pushes the next rescoring to evaluateActionDelay seconds from now.
    /// </summary>
    public void SetNewEvaluationTime(float evaluateActionDelay)
    {
        _evaluateActionsTime = Time.time + evaluateActionDelay;
    }

    public void DisableAnimationHandling(bool state)
    {
        _animationHandlingDisabled = state;
    }
}
