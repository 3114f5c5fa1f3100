/*
 * Runs a spinning dash: once a friendly-type target stands in a ring-shaped range and is in line
 * of sight, the agent leaves navmesh control and its Rigidbody carries it toward the target for
 * WhirlwindTime seconds with a sine wobble. Trigger contact with the player deals damage during
 * the spin. EvaluateAction gates on cooldown and range, ExecuteAction starts the spin, and
 * LateUpdate moves the agent and ends the spin through StopAction, whose Reset restores state and
 * restarts the cooldown. _isWhirling keeps evaluation at 999, enables trigger damage and decides
 * whether the delayed VFX appears.
 */
using UnityEngine;

public class WhirlwindAIAction : AIAction
{
    
    private static readonly int Whirlwind = Animator.StringToHash("Whirlwind");
    private static readonly int PlayerInRange = Animator.StringToHash("PlayerInRange");

    public GameObject RotationVFX;
    public float ForceAppliedToPlayer = 50.0f;
    public float WhirlRetargetTime = 1.0f;

    public float WhirlwindMinimumAttackRange;
    public float WhirlwindAttackRange;
    public float WhirlwindTime;
    public float WhirlwindSpeed;
    public float WhirlwindSpeedAccelleration;
    public float WhirlwindFreq;
    public float WhirlwindAmplitude;
    [Tooltip("Damage Per Second of contact with the whirlwind")]
    public float WhirlwindDamage;
    public float WhirlwindCooldownTime;

    private float _cooldownTime;
    private float _currentSpeed;
    private float _currentRotationSpeed;
    private bool _isWhirling = false;
    private float _targetTime;
    private Vector3 _targetPointNormalized;
    private float _difficultyDamageMultiplier;

    private float _nextTargetCheckTime;
    private GameObject _attackTarget;
    private float _attackTargetColliderRadius;
    private HealthHandler _attackTargetHealthHandler;
    private AttackTarget attackTarget;
    private Collider _selfCollider;
    private float _selfColliderRadius;
    private Rigidbody _rigidbody;
    private Quaternion _startRotation;
    private float _wave;

    private Vector3 lastMoveVector;
    private float _nextRetarget;
    private float _timeStarted;
    public AudioSource WhirlwindAudioSourceRef;
    private float _targetpitch= 1;
    
    protected override void InitAction()
    {
        base.InitAction();
        _selfCollider = GetComponent<Collider>();
        _rigidbody = GetComponent<Rigidbody>();
    }
    
    private void OnEnable()
    {
        // Only the z extent of the bounds serves as this agent's radius.
        _selfColliderRadius = _selfCollider.bounds.extents.z;
        _difficultyDamageMultiplier = GameData.Instance.getDamageDifficultyMultiplier();
        // Because Reset runs here, the cooldown also starts counting from each enable.
        Reset();
    }

    private void OnDisable()
    {
        RotationVFX.SetActive(false);
        WhirlwindAudioSourceRef.Stop();
    }

    void Reset()
    {
        _aiController.DisableAnimationHandling(false);
        _isWhirling = false;
        _aiController.SetNewEvaluationTime(0f);
        _cooldownTime = Time.time + WhirlwindCooldownTime;
        RotationVFX.SetActive(false);
    }

    public void SetDifficultyDamageMultiplier(float multiplier)
    {
        _difficultyDamageMultiplier = multiplier;
    }

    public override float EvaluateAction()
    {
        if (Time.time < _cooldownTime)
        {
            return 0;
        }
        // 999 keeps this action selected for the whole spin.
        if (_isWhirling)
        {
            return 999f;
        }

        if (_attackHandler.IsAttacking() || _attackHandler.IsRunAttacking())
        {
            return 0;
        }
        
        _attackTarget = _attackHandler.GetTarget();
        
        // Without an attack-handler target, a search runs at most every 0.5 seconds.
        if (_attackTarget == null && Time.time >= _nextTargetCheckTime)
        {
            _nextTargetCheckTime = Time.time + 0.5f;
            _attackTarget = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, HealthType.TYPE_FRIENDLY);
        }

        if (IsInWhirlAttackRange(_attackTarget))
        {
            return 0.75f;
        }
        else
        {
            return 0f;
        }
    }

    public override void ExecuteAction()
    {
        if (!_isWhirling && ObtainTargetPoint())
        {
            StartWhirling();
        }
    }

    /// <summary>
    /// Ranges are measured between centres, so both collider radii are added; for example range 5
    /// with radii 0.5 and 0.5 gives 6.
    /// </summary>
    private float GetWhirlwindAttackRangeWithCollider(float rangeModifier = 1f)
    {
        return WhirlwindAttackRange * rangeModifier + _attackTargetColliderRadius + _selfColliderRadius;
    }

    private float GetMinimumWhirlwindAttackRangeWithCollider(float rangeModifier = 1f)
    {
        return WhirlwindMinimumAttackRange * rangeModifier + _attackTargetColliderRadius + _selfColliderRadius;
    }

    private bool IsInWhirlAttackRange(GameObject target)
    {
        if (target == null)
        {
            return false;
        }

        var squaredDistance = (transform.position - target.transform.position).sqrMagnitude;
        var predefinedDistance = GetWhirlwindAttackRangeWithCollider();
        var minDistanceRequired = GetMinimumWhirlwindAttackRangeWithCollider();
        
        // Squared distances avoid a square root. The target must be inside the outer range and not
        // inside the inner one; for example min 2 and max 5 plus 1 of radii gives distances from 3
        // up to 6.
        return squaredDistance < predefinedDistance * predefinedDistance && squaredDistance >= minDistanceRequired * minDistanceRequired && _attackHandler.IsObjectInLineOfSight(_attackTarget, GetWhirlwindAttackRangeWithCollider());
    }

    bool ObtainTargetPoint()
    {
        // The direction is updated even when the sight check fails, and LateUpdate keeps moving
        // along it.
        _targetPointNormalized = (_attackTarget.transform.position - transform.position).normalized;
        return _attackHandler.IsObjectInLineOfSight(_attackTarget, GetWhirlwindAttackRangeWithCollider());
    }

    private void StartWhirling()
    {
        _aiController.DisableAnimationHandling(true);
        _targetTime = Time.time + WhirlwindTime;
        _isWhirling = true;
        _currentRotationSpeed = 0;
        _currentSpeed = 0;
        // The VFX appears half a second later. ActivateVFX checks the flag, so a spin that ended
        // in that time leaves it off.
        Invoke("ActivateVFX", 0.5f);
        _navMeshAgent.isStopped = true;
        _animator.SetBool(Whirlwind, true);
        _animator.SetBool(PlayerInRange, true);
        _targetpitch = Random.Range(0.9f, 1.15f);
        // Pitch starts at 0 and LateUpdate raises it with speed toward the random target pitch.
        WhirlwindAudioSourceRef.pitch = 0f;
        WhirlwindAudioSourceRef.Play();
    }

    void ActivateVFX()
    {
        if (_isWhirling)
            RotationVFX.SetActive(true);
        else
            RotationVFX.SetActive(false);
    }

    void MovementSpeedCalculation()
    {
        // Adds the acceleration per second until WhirlwindSpeed is reached, then clamps to it.
        if (_currentSpeed < WhirlwindSpeed)
            _currentSpeed += WhirlwindSpeedAccelleration * Time.deltaTime;
        if (_currentSpeed > WhirlwindSpeed)
            _currentSpeed = WhirlwindSpeed;
    }

    private void LateUpdate()
    {
        if (_isWhirling)
        {
            if (Time.time < _targetTime)
            {
                _wave+= Time.deltaTime;
                _nextRetarget += Time.deltaTime;

                // The retarget timer adds up game time, and every WhirlRetargetTime seconds the
                // direction is recomputed.
                if (_nextRetarget >= WhirlRetargetTime)
                {
                    _nextRetarget = 0;
                    ObtainTargetPoint();
                }

                MovementSpeedCalculation();
                var newPos = _targetPointNormalized * _currentSpeed * Time.deltaTime;
                float mul = Mathf.Sin(_wave * WhirlwindFreq) * WhirlwindAmplitude;
                // The wobble swaps the step's x and z and scales them by the sine; when moving
                // along +x the offset falls on z, so the path snakes sideways.
                Vector3 wave = new Vector3(newPos.z* mul, newPos.y, newPos.x * mul);
                newPos += wave;
                lastMoveVector = newPos;
                _rigidbody.MovePosition(transform.position + newPos);
                // Pitch follows the speed fraction; for example half speed with target pitch 1.1
                // gives 0.55.
                float multiplier = _currentSpeed / WhirlwindSpeed;
                WhirlwindAudioSourceRef.pitch = _targetpitch * multiplier;
            }
            else
            {
                StopAction();
            }
        }
    }

    public override void StopAction()
    {
        WhirlwindAudioSourceRef.Stop();
        _wave = 0;
        _animator.SetBool("PlayerInRange", true);
        _animator.SetBool("Whirlwind", false);
        // The Rigidbody moved the agent outside the nav agent, so Warp syncs the agent to its
        // current position before movement resumes.
        _navMeshAgent.Warp(transform.position);
        _navMeshAgent.isStopped = false;
        Reset();
        
    }

    void CollisionWithTriggerCheck(Collider other, bool triggerSound)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            PlayerHealthHandler playerHealthHandler = other.gameObject.GetComponent<PlayerHealthHandler>();

            if (playerHealthHandler != null)
            {
                // Damage is per second times the difficulty multiplier times the frame time.
                // Inside physics callbacks Time.deltaTime reports the fixed step, so 10 DPS,
                // multiplier 1.5 and 0.02 s give 0.3 per contact call.
                playerHealthHandler.getHit(Vector3.zero, WhirlwindDamage*_difficultyDamageMultiplier*Time.deltaTime, DamageType.TYPE_DEFAULT, gameObject, false, "", WeaponIds.NOT_SET);

                if (triggerSound == true)
                    playerHealthHandler.PlayBodyHitSound();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!_isWhirling)
        {
            return;
        }

        // Only entry plays the body hit sound; stay calls deal damage silently.
        CollisionWithTriggerCheck(other, true);
    }

    private void OnTriggerStay(Collider other)
    {
        if (!_isWhirling)
        {
            return;
        }

        CollisionWithTriggerCheck(other, false);
    }
}
