/*
 * Chases a target object on the nav mesh. EvaluateAction drops dead, inactive, deprioritised or
 * too-distant targets and searches for a new one every 0.5 s, scoring 0 without a target and 0.5
 * or 1 with one. ExecuteAction then steers toward the target. Far from the target it heads for a
 * randomised lead point, which is cached and reused for a random number of calls before a new one
 * is drawn. OnEnable picks the normal or elite tuning and a random speed factor, and StopAction
 * restores the base speed.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Each tuning field below has an Elite twin, and InitChaseRandomParameters copies one set into the
/// private fields at enable time.
/// </summary>
public class ChaseAIAction : AIAction
{
    public bool ChaseOverWanderingPriority = false;
    [Header("Target position Randomizing")]
    public bool TargetPositionRadomizingEnabled = false;
    [Header("Elite Enemy Target position Randomizing")]
    public bool EliteTargetPositionRadomizingEnabled = false;
    public float fovAngle = 60f;
    private float chaseSearchDistance = 50f;
    public float chaseSearchCloseDistance = 4.5f;
    private float chaseMaxDistance = 100f;
    public float distanceFromTargetToReach = 1f;
    [Header("Chase Speed randomization (1.0 - no change)")]
    public float MovementMinSpeedDeviation = 1f;
    public float MovementMaxSpeedDeviation = 1f;
    [TooltipAttribute("Minimum of Random value of times target change is skipped when retargetting")]
    public int RetargetMaxIterationsRandomMin = 1;
    [TooltipAttribute("Maximum of Random value of times target change is skipped when retargetting")]
    public int RetargetMaxIterationsRandomMax = 10;
    public float ForwardVectorMinimumRandomVariation = 1f;
    public float ForwardVectorMaximumRandomVariation = 5f;
    [Range(0f, 180f)]
    public float ForwardAngleVariation = 180f;
    [Header("Elite Enemy Speed randomization (1.0 - no change)")]
    public float EliteMovementMinSpeedDeviation = 1f;
    public float EliteMovementMaxSpeedDeviation = 1f;
    [TooltipAttribute("Minimum of Random value of times target change is skipped when retargetting")]
    public int EliteRetargetMaxIterationsRandomMin = 1;
    [TooltipAttribute("Maximum of Random value of times target change is skipped when retargetting")]
    public int EliteRetargetMaxIterationsRandomMax = 10;
    public float EliteForwardVectorMinimumRandomVariation = 1f;
    public float EliteForwardVectorMaximumRandomVariation = 5f;
    [Range(0f, 180f)]
    public float EliteForwardAngleVariation = 180f;
    public AIStatusDisplayer aiStatus;

    private GameObject _chaseTarget;
    private HealthHandler _chaseTargetHealthHandler;
    private AttackTarget _attackTarget;
    private Rigidbody _chaseTargetRigidbody;
    private float _nextTargetCheckTime;
    private float _sqrDistanceFromTargetToReach;
    private bool _chaseIndicatorShown;
    private Vector3? _chaseTargetRandomPosition;
    private int _currentNumberOfCancellations;
    /// <summary>
    /// Redrawn from the retarget min/max range whenever a new target is searched for or a cached
    /// lead point expires.
    /// </summary>
    private int _maxNumberOfCancellations = 6;

    private bool _isEliteEnemy;
    private bool _targetPositionRandomizingEnabled;
    private int _retargetMaxIterationsRandomMin;
    private int _retargetMaxIterationsRandomMax;
    private float _forwardVectorMinimumRandomVariation;
    private float _forwardVectorMaximumRandomVariation;
    private float _forwardAngleVariation;
    private float _movementMinSpeedDeviation;
    private float _movementMaxSpeedDeviation;
    /// <summary>
    /// Nav agent speed captured in InitAction, before any random factor is applied; the speed is
    /// always set as this times a factor, so factors never compound.
    /// </summary>
    private float _baseNavMeshSpeed;

    public Action<bool> PlayerInRangeSetAction;

    private static readonly int PlayerInRange = Animator.StringToHash("PlayerInRange");

    /// <summary>
    /// Returns 0 with no target, otherwise 0.5, or 1 when ChaseOverWanderingPriority is set.
    /// </summary>
    public override float EvaluateAction()
    {
        if (_chaseTarget)
        {
            // A target whose AttackTarget has a negative default priority is released just like a
            // dead or inactive one.
            if (!_chaseTarget.activeSelf ||
                (_chaseTargetHealthHandler && _chaseTargetHealthHandler.isDead()) ||
                (_attackTarget && _attackTarget.defaultPriority < 0))
            {
                SetTarget(null);
            }
        }
        //Check every 0.5 seconds to see if there is a better choice for a target than the one we have
        if (Time.time >= _nextTargetCheckTime)
        {
            _nextTargetCheckTime = Time.time + 0.5f;
            // While a target is held, the periodic check only releases it past chaseMaxDistance
            // (100, compared squared as 10000); it does not compare it with other candidates.
            if (_chaseTarget)
            {
                //If our current target is too far away then remove it to start looking for a new one
                if ((_chaseTarget.transform.position - transform.position).sqrMagnitude >= chaseMaxDistance * chaseMaxDistance)
                {
                    SetTarget(null);
                }
            }
            else
            { 
                //Search for a target to chase from the best position that is close enough, is in FOV and if there
                //are multiple candidate targets with the same priority, the one with the smallest angle to our forward direction
                GameObject newTarget = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, true, HealthType.TYPE_FRIENDLY,
                                                                                        chaseSearchDistance, transform.forward, 0.5f * fovAngle);
                SetTarget(newTarget);
                // Int Random.Range excludes its upper bound, hence the +1: min 1 and max 10 give a
                // value from 1 to 10.
                _maxNumberOfCancellations = UnityEngine.Random.Range(_retargetMaxIterationsRandomMin, _retargetMaxIterationsRandomMax + 1);
            }
        }

        if (!_chaseTarget)
        {
            return 0f;
        }
        if (!ChaseOverWanderingPriority)
        {
            return 0.5f;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// With randomising off, the target position comes back unchanged. Otherwise the offset is the
    /// lead vector plus that vector rotated about the up axis. Example: a lead of (3,0,0) and an
    /// angle of 90 give (3,0,0) + (0,0,-3), so the result is the target plus (3,0,-3).
    /// </summary>
    private Vector3 nextRandomTargetPosition(Vector3 chaseTargetPosition)
    {
        if (!_targetPositionRandomizingEnabled) 
            return chaseTargetPosition;

        float forwardVectorRandomMultiplier = UnityEngine.Random.Range(_forwardVectorMinimumRandomVariation, _forwardVectorMaximumRandomVariation);

        // If player is standing still we don't want the shift the future positions too much from the enemies.
        if (_chaseTarget == LevelController.Instance.player &&
            LevelController.Instance.player.GetComponent<Rigidbody>().velocity == Vector3.zero ||
            _chaseTarget != LevelController.Instance.player)
        {
            forwardVectorRandomMultiplier = 1;
        }

        Vector3 forwardVector = (_chaseTarget == LevelController.Instance.player) ?
              _chaseTarget.GetComponent<ThirdPersonCharacter>().GetCurrentMovement().normalized * forwardVectorRandomMultiplier :
              _chaseTarget.transform.forward * forwardVectorRandomMultiplier;

        // The target position cancels out, so this is the same vector as forwardVector.
        Vector3 forwardVectorDirection = (chaseTargetPosition + forwardVector - chaseTargetPosition);

        float randomAngleAround = UnityEngine.Random.Range(
               -(_forwardAngleVariation / 2.0f),
               (_forwardAngleVariation / 2.0f));

        return chaseTargetPosition + forwardVector +
                Quaternion.AngleAxis(randomAngleAround, Vector3.up) *
                forwardVectorDirection;
    }

    /// <summary>
    /// Sets the PlayerInRange animator flag and fires the callback on every call, even with no
    /// target. With no target, or inside distanceFromTargetToReach, the agent's destination is its
    /// own position, which holds it in place.
    /// </summary>
    public override void ExecuteAction()
    {
        ShowHealthBar(true);

        //Make sure to set the attack target also
        if (_attackHandler && _attackHandler.GetTarget() != _chaseTarget)
        {
            _attackHandler.SetTarget(_chaseTarget);
        }

        _animator.SetBool(PlayerInRange, true);
        PlayerInRangeSetAction?.Invoke(true);

        if (!_chaseTarget)
        {
            _aiController.SetDestination(transform.position);
            return;
        }

        float sqrDistanceFromTargetToReachPosition = (_chaseTarget.transform.position - transform.position).sqrMagnitude;

        //Only change destination if the position is outside of the maximum ditance found for reaching to it
        if (sqrDistanceFromTargetToReachPosition > _sqrDistanceFromTargetToReach)
        {
            Vector3 updatedtargetPos = _chaseTarget.transform.position;

            if (_chaseTargetRigidbody != null)
            {
                // Adds a one-unit lead along the target's velocity. The far branch below replaces
                // the value, so this lead only reaches the destination at close range.
                updatedtargetPos += _chaseTargetRigidbody.velocity.normalized;
            }

            // Get a random position if the enemy is far away
            if (sqrDistanceFromTargetToReachPosition >= chaseSearchCloseDistance * chaseSearchCloseDistance)
            {
                updatedtargetPos = nextRandomTargetPosition(_chaseTarget.transform.position);

                // The first far call stores the lead point. Each later call counts a reuse, and
                // the point is replaced once the count reaches the limit or the enemy is within 1
                // unit of it.
                if (_chaseTargetRandomPosition == null)
                {
                    _chaseTargetRandomPosition = updatedtargetPos;

                }
                // Dont' calculate a new random position for the TargetPosition before it is reached or 
                // it has been invalidated for some number of iterations
                else
                {
                    float distanceTargetPositionToReach = (_chaseTargetRandomPosition.Value - transform.position).sqrMagnitude;
                    _currentNumberOfCancellations++;
                    updatedtargetPos = _chaseTargetRandomPosition.Value;

                    if (_currentNumberOfCancellations >= _maxNumberOfCancellations || distanceTargetPositionToReach < (1 * 1))
                    {
                        // After a reset this call goes to a fresh point that is not stored, so the
                        // next far call caches yet another one.
                        _chaseTargetRandomPosition = null;
                        _currentNumberOfCancellations = 0;
                        _maxNumberOfCancellations = UnityEngine.Random.Range(_retargetMaxIterationsRandomMin, _retargetMaxIterationsRandomMax + 1);

                        updatedtargetPos = nextRandomTargetPosition(_chaseTarget.transform.position);
                    }
                }

                Debug.DrawLine(transform.position + Vector3.up * 0.5f, updatedtargetPos + Vector3.up * 0.5f, Color.red, 0.5f);
            }
            else
            {
                Debug.DrawLine(transform.position + Vector3.up * 0.5f, updatedtargetPos + Vector3.up * 0.5f, Color.green, 0.5f);
                // Coming within chaseSearchCloseDistance discards the cached lead point, so a
                // fresh one is chosen if the target pulls away again.
                _chaseTargetRandomPosition = null;
            }
            _aiController.SetDestination(updatedtargetPos);
        }
        else
        {
            _aiController.SetDestination(transform.position);
        }
    }

    /// <summary>
    /// Resets speed and animation speed to their base values. The random factor is applied again
    /// only on the next OnEnable.
    /// </summary>
    public override void StopAction()
    {
        _aiController.SetDestination(transform.position);
        SetTarget(null);
        _navMeshAgent.speed = _baseNavMeshSpeed;
        _aiController.moveAnimationSpeed = 1f;
    }

    private void InitChaseRandomParameters()
    {
        _isEliteEnemy = gameObject.GetComponent<EliteEnemyHandler>() != null;

        _targetPositionRandomizingEnabled = _isEliteEnemy
            ? EliteTargetPositionRadomizingEnabled
            : TargetPositionRadomizingEnabled;

        _retargetMaxIterationsRandomMin = _isEliteEnemy
            ? EliteRetargetMaxIterationsRandomMin
            : RetargetMaxIterationsRandomMin;

        _retargetMaxIterationsRandomMax = _isEliteEnemy
            ? EliteRetargetMaxIterationsRandomMax
            : RetargetMaxIterationsRandomMax;

        _forwardVectorMinimumRandomVariation = _isEliteEnemy
            ? EliteForwardVectorMinimumRandomVariation
            : ForwardVectorMinimumRandomVariation;

        _forwardVectorMaximumRandomVariation = _isEliteEnemy
            ? EliteForwardVectorMaximumRandomVariation
            : ForwardVectorMaximumRandomVariation;

        _forwardAngleVariation = _isEliteEnemy
            ? EliteForwardAngleVariation
            : ForwardAngleVariation;

        _movementMinSpeedDeviation = _isEliteEnemy
            ? EliteMovementMinSpeedDeviation
            : MovementMinSpeedDeviation;

        _movementMaxSpeedDeviation = _isEliteEnemy
            ? EliteMovementMaxSpeedDeviation
            : MovementMaxSpeedDeviation;

        // Example: a base speed of 3.5 and a factor of 1.2 give an agent speed of 4.2 and an
        // animation speed of 1.2. The default bounds of 1 and 1 leave both unchanged.
        float movementSpeedValue = UnityEngine.Random.Range(_movementMinSpeedDeviation, _movementMaxSpeedDeviation);

        _navMeshAgent.speed = _baseNavMeshSpeed * movementSpeedValue;

        _aiController.moveAnimationSpeed = movementSpeedValue;
    }

    protected override void InitAction()
    {
        _healthHandler.attackedCallback += this.WasAttacked;

        // The agent speed is scaled by the Gameplay EnemiesSpeedMultiplier value read through
        // SWRVE, passing 1 as the default.
        _baseNavMeshSpeed = _navMeshAgent.speed * SWRVE.GetResourceAttribute("Gameplay", "EnemiesSpeedMultiplier", 1f);
    }

    public void SetTarget(GameObject target) 
    {
        // Component lookups run only when the target actually changes, so repeated calls with the
        // same object are cheap.
        if(target != _chaseTarget)
        {
            _chaseTarget = target;
            if (_chaseTarget)
            {
                _chaseTargetHealthHandler = _chaseTarget.GetComponent<HealthHandler>();
                _attackTarget = _chaseTarget.GetComponent<AttackTarget>();
                _chaseTargetRigidbody = _chaseTarget.GetComponent<Rigidbody>();
            }
            else
            {
                _chaseTargetHealthHandler = null;
                _attackTarget = null;
            }
        }   
    }

    public GameObject GetTarget() { 
        return _chaseTarget; 
    }

    private void ShowHealthBar(bool showHealthBar) 
    {
        // Toggles the bar only when its state differs, and skips when there is no health handler
        // or no health bar.
        if (_healthHandler && _healthHandler.healthBar && _healthHandler.healthBar.gameObject.activeSelf != showHealthBar)
        {
            _healthHandler.healthBar.gameObject.SetActive(showHealthBar);
        }
    }

    void OnEnable()
    {
        InitChaseRandomParameters();

        _nextTargetCheckTime = Time.time;
        _chaseIndicatorShown = false;
        // Stored squared, so ExecuteAction can compare against sqrMagnitude without a square root.
        _sqrDistanceFromTargetToReach = distanceFromTargetToReach * distanceFromTargetToReach;
        SetTarget(null);
    }
 
    private void WasAttacked(GameObject attacker)
    {
        // Being hit makes the attacker the chase target at once, bypassing the FOV search.
        this.SetTarget(attacker);
    }
}
