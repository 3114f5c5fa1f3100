/*
 * Drives an idle enemy that wanders around the spot where it first began wandering, and watches
 * for friendly-type targets with a view cone and a shorter all-around radius. EvaluateAction
 * searches for a target at most every half second and returns a score that is weighed against
 * other actions. ExecuteAction either holds position while alert or walks at reduced speed to
 * random reachable points. Detection state lives in _attentionTarget and _detectEnemyProgress,
 * which can also be written from outside through DetectEnemy, SetAttention and the attacked
 * callback. A player death starts a coroutine that waits for respawn and then briefly forces this
 * action to win evaluation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class WanderingAIAction : AIAction
{

    public GameObject fieldOfViewImage;
    private static readonly int PlayerInRange = Animator.StringToHash("PlayerInRange");
    /// <summary>
    /// Fraction by which OnEnable may lower or raise this instance's walking speed.
    /// </summary>
    public float movementSpeedDeviation = 0.15f;
    public float maxDistanceFromSpawnPosition = 8;
    public float fovAngle = 60f;
    public float fovDistance = 9f;
    public float detectWithoutFovDistance = 4f;
    public float minDetectEnemyTime = 1f;
    public float maxDetectEnemyTime = 2f;
    /// <summary>
    /// Window in seconds used by HasExecutedRecently, which lets other actions hold back while this
    /// one has just run.
    /// </summary>
    private float _executedRecentlyTimeCondition = 0.3f;
    public AIStatusDisplayer aiStatus;
    public Image attentionIndicatorFill;
    public Action<bool> PlayerInRangeSetAction;

    private float _baseNavMeshSpeed;
    private float _navMeshSpeed;
    private float _findNextDestinationTime;
    private Vector3? _destination;
    private float _nextTargetCheckTime;
    private float _playerRespawnTime;
    private Vector3? _spawnPosition;
    /// <summary>
    /// At 1 or more the attention target counts as fully detected. SetAttentionTarget sets it to 1
    /// or 0, and SetAttention sets it to any given value.
    /// </summary>
    private float _detectEnemyProgress;
    private float _detectEnemyCooldownDuration;
    private GameObject _attentionTarget;
    private HealthHandler _attentionTargetHealthHandler;
    private AttackTarget _attentionTargetAttackPriority;
    private bool _attentionIndicator;
    private Vector3? _rotateTowardsOrigin;
    private float _rotateTowardsTime;
    private float _lastExecutionTimestamp;
    private ListenAIAction _listenAIAction;
    private PlayerHealthHandler _playerHealthHandler;

    /// <summary>
    /// Once _rotateTowardsTime is reached, turns toward _rotateTowardsOrigin at 270 degrees per
    /// second and clears it within 2 degrees, which re-enables the all-around search in
    /// EvaluateAction.
    /// </summary>
    private void Update()
    {
        if (_rotateTowardsOrigin != null && Time.time >= _rotateTowardsTime)
        {
            var direction = (_rotateTowardsOrigin.Value - transform.position).normalized;
            transform.forward = Vector3.RotateTowards(transform.forward, direction, 270 * Time.deltaTime * Mathf
                .Deg2Rad, 0f);
            if (Vector3.Angle(transform.forward, direction) < 2f)
            {
                _rotateTowardsOrigin = null;
            }
        }
    }

    private void OnEnable()
    {
        // Random.Range with int arguments excludes the upper bound, so the factor is -1, 0 or 1;
        // with deviation 0.15 the speed becomes 0.85, 1 or 1.15 times the base speed.
        _navMeshSpeed = _baseNavMeshSpeed * (1 + Random.Range(-1, 2) * movementSpeedDeviation);
        // StopAction restores full agent speed and hides the view cone and alert UI before the
        // state below is reset.
        StopAction();
        ShowHealthBar(false);
        _findNextDestinationTime = Time.time;
        _nextTargetCheckTime = Time.time;
        _detectEnemyProgress = 0;
        _detectEnemyCooldownDuration = 0;
        _playerRespawnTime = 0;
        _spawnPosition = null;
        _destination = null;
        _attentionTarget = null;
        _attentionIndicator = false;
        _rotateTowardsOrigin = null;
        // Removed again in OnDisable, so a disabled agent does not react to player deaths.
        _playerHealthHandler.addOnDeathCallback(PlayerOnDeath);
    }

    private void OnDisable()
    {
        _playerHealthHandler.removeOnDeathCallback(PlayerOnDeath);
    }

    public override float EvaluateAction()
    {
        if (_attackHandler)
        {
            // While an attack runs, its target is taken as fully detected and this action scores
            // 0.
            if (_attackHandler.IsAttacking() || _attackHandler.IsRunAttacking())
            {
                DetectEnemy(_attackHandler.GetTarget());
                return 0;
            }
        }
        
        if (_listenAIAction && _listenAIAction.HasHeardSound())
        {
            // A heard sound lowers the score to 0.25 without changing attention state.
            return 0.25f;
        }

        if (_attentionTarget)
        {
            // Drops a target that was deactivated, died or has a priority of zero or less;
            // clearing it also resets detection progress to 0.
            if (!_attentionTarget.activeSelf || 
                _attentionTargetHealthHandler && _attentionTargetHealthHandler.isDead() ||
                _attentionTargetAttackPriority && _attentionTargetAttackPriority.defaultPriority <= 0)
                SetAttentionTarget(null);
        }

        // For 3 seconds after the player respawns, 9999 makes this action win over any other
        // score.
        if (_playerRespawnTime > 0 && Time.time < _playerRespawnTime + 3f)
        {
            return 9999f;
        }

        // && binds tighter than ||, so this reads (target and fully detected) or no fill image.
        // Because SetAttentionTarget sets progress to 1 for any target, the evaluation after a
        // target is found takes this branch.
        if (_attentionTarget && _detectEnemyProgress >= 1 || attentionIndicatorFill == null)
        {
            return 0.25f;
        }

        // With no target the search runs at most every 0.5 seconds. With a target it would run on
        // each call, but the branch above returns first unless SetAttention has set progress below
        // 1.
        if (_attentionTarget || Time.time >= _nextTargetCheckTime)
        {
            _nextTargetCheckTime = Time.time + 0.5f;
            // Cone search up to fovDistance, passing the forward direction and half the FOV angle.
            var target = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, true,
                HealthType.TYPE_FRIENDLY,
                fovDistance, transform.forward, fovAngle * 0.5f);
            // Fallback all-around search at the shorter detectWithoutFovDistance, skipped while a
            // turn toward a point is pending.
            if (target == null && _rotateTowardsOrigin == null)
            {
                var target2 = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, true,
                    HealthType.TYPE_FRIENDLY,
                    detectWithoutFovDistance, null, 180f);
                if (target2)
                {
                    target = target2;
                }
            }

            if (target)
            {
                if (target != _attentionTarget)
                {
                    SetAttentionTarget(target);
                }
            }
            else
            {
                SetAttentionTarget(null);
            }
        }

        // 0.9 is the regular wandering score.
        return 0.9f;
    }

    public override void ExecuteAction()
    {
        _lastExecutionTimestamp = Time.time;
        // Any detection progress, target or pending turn counts as aggro; this drives the animator
        // flag and the PlayerInRangeSetAction listeners.
        var hasAggro = _detectEnemyProgress > 0 || _attentionTarget || _rotateTowardsOrigin != null;
        _animator.SetBool(PlayerInRange, hasAggro);
        PlayerInRangeSetAction?.Invoke(hasAggro);
        
        if (hasAggro)
        {
            // With a fully detected target the agent stands still and clears the target, so the
            // next evaluation searches again. The cone is hidden, which shows the health bar.
            if (_detectEnemyProgress >= 1 && _attentionTarget)
            {
                _aiController.SetDestination(transform.position);
                _attentionTarget = null;
                HideAttentionIndicator();
                HideFov();
            }
            else
            {
                // With only partial detection the agent stands still and keeps the cone visible.
                _aiController.SetDestination(transform.position);
                ShowAttentionIndicator();
                ShowFov();
            }
        }
        else
        {
            HideAttentionIndicator();
            ShowFov();
            
            // Wandering uses half animation speed and a third of this instance's speed; StopAction
            // restores both.
            _aiController.moveAnimationSpeed = 0.5f;
            _navMeshAgent.speed = _navMeshSpeed * 0.33f;

            if (_destination != null)
            {
                // On arrival, the next wander point is picked after a random pause of 1 to 2
                // seconds.
                if (_aiController.HasReachedDestination())
                {
                    _destination = null;
                    _findNextDestinationTime = Time.time + Random.Range(1f, 2f);
                }
            }

            if (_destination == null && Time.time >= _findNextDestinationTime)
            {
                // OnEnable clears the anchor, so it becomes the position at the first wander after
                // each enable.
                if (_spawnPosition == null)
                {
                    _spawnPosition = transform.position;
                }

                var newDestination = FindWanderingSpot(transform.position, ((Vector3) _spawnPosition),
                    maxDistanceFromSpawnPosition);
                if (newDestination != null)
                {
                    // A point is used only when the agent has a complete path to it. Otherwise
                    // _destination stays null and another point is tried on the next execution.
                    var path = new NavMeshPath();
                    _navMeshAgent.CalculatePath(newDestination.Value, path);
                    if (path.status == NavMeshPathStatus.PathComplete)
                    {
                        _destination = newDestination;
                        _aiController.SetDestination((Vector3) _destination);
                    }
                }
            }
        }
    }

    public override void StopAction()
    {
        HideFov();
        HideAttentionIndicator();
        _navMeshAgent.speed = _navMeshSpeed;
        _aiController.moveAnimationSpeed = 1f;
        _rotateTowardsOrigin = null;
    }

    /// <summary>
    /// Polls every 100 ms of real time until the player is alive, then records the respawn time
    /// read by EvaluateAction and registers for the next death.
    /// </summary>
    IEnumerator CheckForPlayerRespawn()
    {
        while (_playerHealthHandler.isDead())
        {
            yield return CoroutineUtils.Realtime.WaitFor100Ms;
        }
        _playerRespawnTime = Time.time;
        _playerHealthHandler.addOnDeathCallback(PlayerOnDeath);
    }

    void PlayerOnDeath(GameObject player)
    {
        StartCoroutine(CheckForPlayerRespawn());
    }

    /// <summary>
    /// True when ExecuteAction ran within the last 0.3 seconds of game time.
    /// </summary>
    public bool HasExecutedRecently()
    {
        return Time.time - _lastExecutionTimestamp <= _executedRecentlyTimeCondition;
    }
    
    
    protected override void InitAction()
    {
        GetComponent<HealthHandler>().attackedCallback += WasAttacked;
        _listenAIAction = GetComponent<ListenAIAction>();
        _playerHealthHandler = LevelController.Instance.player.GetComponent<PlayerHealthHandler>();
        // The unscaled agent speed is kept here, so OnEnable's random factor is applied to it and
        // not to an already scaled value.
        _baseNavMeshSpeed = _navMeshAgent.speed;
        InitFovSize();
    }
    
    /// <summary>
    /// When the agent is farther than the radius from the anchor, it returns a point at a random
    /// angle and a distance up to the radius around the anchor, for example with radius 8 and the
    /// agent 10 away. Otherwise it tries up to 10 samples in a 24 by 24 square around the agent and
    /// returns the first one inside the radius, or null if none is.
    /// </summary>
    private Vector3? FindWanderingSpot(Vector3 origin, Vector3 destination, float maxDistanceFromDestination)
    {
        if ((origin - destination).sqrMagnitude > maxDistanceFromDestination * maxDistanceFromDestination)
        {
            return destination + Quaternion.Euler(0, Random.Range(0f, 360f), 0) * new Vector3(Random.Range(0, maxDistanceFromDestination), 0, 0);
        }
        for (int i = 0; i < 10; i++)
        {
            var pos = transform.position + new Vector3(Random.Range(-12f, 12f), 0, Random.Range(-12f, 12f));
            if ((pos - destination).sqrMagnitude < maxDistanceFromDestination * maxDistanceFromDestination)
            {
                return pos;
            }
        }

        return null;
    }

    void InitFovSize()
    {
        if (fieldOfViewImage)
        {
            var rt = fieldOfViewImage.GetComponent<RectTransform>();
            // Width is fovDistance times the tangent of half the angle widened by 10%. With 9 and
            // 60 degrees: tan(33°) ≈ 0.649, so width ≈ 5.84.
            var width = fovDistance * Mathf.Tan(Mathf.Deg2Rad * (0.5f * (fovAngle * 1.1f)));
            rt.sizeDelta = new Vector2(width, fovDistance);
            // Offsetting by half the view distance along z places the image's centre midway along
            // the cone.
            rt.localPosition = new Vector3(0, rt.localPosition.y, fovDistance * 0.5f);
        }
    }

    void ShowHealthBar(bool showHealthBar)
    {
        if (_healthHandler && _healthHandler.healthBar)
        {
            if (_healthHandler.healthBar.gameObject.activeSelf != showHealthBar)
            {
                _healthHandler.healthBar.gameObject.SetActive(showHealthBar);
            }
        }
    }

    /// <summary>
    /// The cone and the health bar alternate, so the bar shows only while the cone is hidden.
    /// </summary>
    void HideFov()
    {
        if (fieldOfViewImage && fieldOfViewImage.activeSelf)
        {
            fieldOfViewImage.SetActive(false);
        }

        ShowHealthBar(true);
    }

    void ShowFov()
    {
        if (fieldOfViewImage && !fieldOfViewImage.activeSelf)
        {
            fieldOfViewImage.SetActive(true);
        }

        ShowHealthBar(false);
    }

    void ShowAttentionIndicator()
    {
    }

    void HideAttentionIndicator()
    {
    }

    void WasAttacked(GameObject attacker)
    {   
        DetectEnemy(attacker);
    }
    
    /// <summary>
    /// Any non-null target counts as fully detected at once, while null clears progress. The cached
    /// handlers feed the validity checks in EvaluateAction and keep their previous values when the
    /// target is cleared.
    /// </summary>
    void SetAttentionTarget(GameObject target)
    {
        _attentionTarget = target;
        if (target == null)
        {
            _detectEnemyProgress = 0;
        }
        else
        {
            _attentionTargetHealthHandler = _attentionTarget.GetComponent<HealthHandler>();
            _attentionTargetAttackPriority = _attentionTarget.GetComponent<AttackTarget>();
            _detectEnemyProgress = 1;
        }
    }

    public void DetectEnemy(GameObject enemy)
    {
        _detectEnemyProgress = 1;
        SetAttentionTarget(enemy);

    }

    /// <summary>
    /// Sets partial detection from outside. The cooldown duration is interpolated between the min
    /// and max times; for example 1 and 2 seconds with progress 0.5 give 1.5.
    /// </summary>
    public void SetAttention(float attentionProgress)
    {
        ShowAttentionIndicator();  
        _detectEnemyProgress = attentionProgress;
        _detectEnemyCooldownDuration = minDetectEnemyTime + (maxDetectEnemyTime - minDetectEnemyTime) * attentionProgress;
    }
}
