/*
 * Drives an AI unit's melee and ranged attacks against one target GameObject. Each Update checks
 * that the target is still valid, then checks the cooldown, facing angle and range, sets animator
 * parameters, stops movement through AIController and raises the attack callbacks. The animation
 * clips must call AttackStartEvent, which deals melee damage or spawns pooled bullets, and
 * AttackEndEvent, which resumes movement and clears the attacking flags; no new attack starts
 * before AttackEndEvent runs. LateUpdate turns the unit towards the target while it attacks or is
 * in range. Awake caches components, prepares the bullet pool and calls reset.
 */
using UnityEngine;
using System;



public class AIAttackHandler : MonoBehaviour, IResetable
{
    /// <summary>
    /// MELEE_AND_RANGED enables both the melee and the ranged range checks, while NONE makes every
    /// range check false, so no attack starts.
    /// </summary>
    public enum AttackType
    {
        NONE = 0,
        MELEE = 1,
        RANGED = 2,
        MELEE_AND_RANGED = 3
    }

    public AttackType attackType = AttackType.MELEE;

    [Header("Melee Attack")]
    public float meleeAttackRange = 1f;
    public float meleeDamage = 5f;
    public float meleeAttackSpeedModifier = 1f;
    public float meleeDelayBetweenAttacks = 1f;
    public float meleeAllowedAttackAngle = 60f;
    /// <summary>
    /// Turn speed in degrees per second for melee; any negative value makes LateUpdate snap
    /// straight to the target instead.
    /// </summary>
    public float meleeRotateTowardsTargetAngleDelta = 360f;
    
    [Header("Ranged Attack")]
    public float rangedAttackRange = 6f;
    public float rangedDamage = 8f;
    public float rangedAttackSpeedModifier = 1f;
    public float rangedDelayBetweenAttacks = 1f;
    public float rangedAllowedAttackAngle = 30f;
    public float rangedRotateTowardsTargetAngleDelta = 360f;

    [Header("Bullet")]
    public PoolIds bulletPoolId = PoolIds.POOLED_UNNASSIGNED;
    public float bulletMovementSpeed = 7f;
    /// <summary>
    /// With more than one bullet they are fanned evenly across bulletsSpreadAngle degrees; a single
    /// bullet ignores the spread.
    /// </summary>
    public int numberOfBullets = 1;
    public float bulletsSpreadAngle = 30f;

    /// <summary>
    /// Selects the DoubleAttack trigger instead of Attack for an in-place melee attack.
    /// </summary>
    public bool allowDoubleAttack = false;
    /// <summary>
    /// When set, a melee attack against a recently moving Rigidbody target uses the
    /// AttackWhileRunning trigger and does not stop the agent.
    /// </summary>
    public bool allowAttackWhileRunning = false;

    /// <summary>
    /// Prediction is applied only to a bullet with spread angle exactly zero, and only when the
    /// target has a Rigidbody.
    /// </summary>
    public bool applyPredictionToTargetPoint = false;

    public Transform bulletSpawnPoint = null;

    /// <summary>
    /// With several bullets, only the first one plays its spawn sound when this is set.
    /// </summary>
    public bool playSpawnSoundOnlyOnSingleBullet = false;

    /// <summary>
    /// Invoked with true, before AttackAction, each time Update starts an attack.
    /// </summary>
    public System.Action<bool> PlayerInRangeSetAction;

    public System.Action AttackAction;

    private AIController _aiController;
    private Animator _animator;

    private Collider _selfCollider;
    private float _selfColliderRadius;
    /// <summary>
    /// Every layer except the two excluded in Awake; used by the line-of-sight sphere cast.
    /// </summary>
    private int _raycastMask;

    GameObject _targetToAttack;
    /// <summary>
    /// Horizontal half-extent of the current target's collider, cached by SetTarget so range checks
    /// need no GetComponent call each frame.
    /// </summary>
    float _targetToAttackColliderRadius;
    private HealthHandler _targetToAttackHealthHandler;
    private AttackTarget _attackTarget;
    private Rigidbody _targetRigidBody;

    private float _nextAttackTime;
    private bool _isAttacking;
    private bool _wasMeleeAttack;
    private bool _isRunAttack;
    /// <summary>
    /// Counts frames the target has stood still, capped at 100; ShouldStop treats more than 5 as
    /// standing, so the attack is then done in place.
    /// </summary>
    private int _inPlaceAttackCounter;
    /// <summary>
    /// Scales the prediction offset with bullet speed, from 1 at speed 0 up to 1.3 at speed 30 or
    /// more.
    /// </summary>
    private float _bulletMovementSpeedPredictionMultiplier;

    private float _difficultyDamageMultiplier;

    private static readonly int Attack = Animator.StringToHash("Attack");
    private static readonly int AttackSpeed = Animator.StringToHash("AttackSpeed");
    private static readonly int PlayerInRange = Animator.StringToHash("PlayerInRange");
    private static readonly int AttackWhileRunning = Animator.StringToHash("AttackWhileRunning");
    private static readonly int DoubleAttack = Animator.StringToHash("DoubleAttack");

    public void reset()
    {
        _targetToAttack = null;
        _targetToAttackColliderRadius = 0f;
        _targetToAttackHealthHandler = null;
        _attackTarget = null;
        _targetRigidBody = null;

        // Set to now, so the first attack after a reset is not delayed.
        _nextAttackTime = Time.time;
        _isAttacking = false;
        _wasMeleeAttack = false;

        _inPlaceAttackCounter = 0;

        // Lerp clamps its factor, so speed 7 gives 1 + 0.3 × 7/30 = 1.07, and any speed of 30 or
        // more gives 1.3.
        _bulletMovementSpeedPredictionMultiplier = Mathf.Lerp(1f, 1.3f, bulletMovementSpeed / 30f);

        _isRunAttack = false;
    }

    public void SetTarget(GameObject target)
    {
        _targetToAttack = target;
        if (_targetToAttack)
        {
            _targetToAttackColliderRadius = _targetToAttack.GetComponent<Collider>().bounds.extents.z;
            _targetToAttackHealthHandler = _targetToAttack.GetComponent<HealthHandler>();
            _attackTarget = _targetToAttack.GetComponent<AttackTarget>();
            _targetRigidBody = _targetToAttack.GetComponent<Rigidbody>();
            
            // A target without a Rigidbody is never seen moving, so the counter is preset to its
            // cap and every melee attack on it is done standing.
            if (!_targetRigidBody)
                _inPlaceAttackCounter = 100;
        }
        else
        {
            _targetToAttackColliderRadius = 0f;
            _targetToAttackHealthHandler = null;
            _attackTarget = null;
            _targetRigidBody = null;
        }
    }

    public GameObject GetTarget()
    {
        return _targetToAttack;
    }

    public float GetMeleeAttackRangeWithCollider(GameObject target, float rangeModifier = 1f)
    {
        // The cached radius is reused for the current target; any other target is measured now,
        // and null counts as zero.
        float colliderRadius = (target == _targetToAttack ? this._targetToAttackColliderRadius :
            (target != null ? target.GetComponent<Collider>().bounds.extents.z : 0f));

        // Adds both collider half-extents to the base range. Example: range 1, modifier 0.5,
        // target extent 0.4 and own extent 0.5 at scale 1 give 0.5 + 0.4 + 0.5 = 1.4.
        return (meleeAttackRange * rangeModifier) + colliderRadius + (_selfColliderRadius * transform.localScale.x);
    }
    
    public float GetRangedAttackRangeWithCollider(GameObject target, float rangeModifier = 1f)
    {
        float colliderRadius = (target == _targetToAttack ? this._targetToAttackColliderRadius :
            (target != null ? target.GetComponent<Collider>().bounds.extents.z : 0f));

        return (rangedAttackRange * rangeModifier) + colliderRadius + (_selfColliderRadius * transform.localScale.x);
    }

    public float GetRange()
    {
        // Any type other than MELEE, including NONE and MELEE_AND_RANGED, reports the ranged
        // range.
        if(attackType == AttackType.MELEE)
        {
            return meleeAttackRange;
        }
        else
        {
            return rangedAttackRange;
        }
    }

    public bool IsObjectInLineOfSight(GameObject obj, float maxDistance)
    {
        // Flattened to the horizontal plane, so the cast runs level from the collider centre.
        Vector3 dirToTarget = obj.transform.position - transform.position;
        dirToTarget.y = 0f;

        float sphereCastRadius = (_selfCollider.bounds.size.y / 4f) * transform.localScale.y;

        RaycastHit hit = new RaycastHit();

        // Succeeds only if the first thing hit is obj itself; any unmasked object in between, or
        // no hit within maxDistance, gives false.
        return Physics.SphereCast(_selfCollider.bounds.center, sphereCastRadius, dirToTarget, out hit, maxDistance, _raycastMask) && hit.transform.gameObject == obj;
    }

    public bool IsInMeleeRange(GameObject target)
    {
        if (target == null || (attackType != AttackType.MELEE && attackType != AttackType.MELEE_AND_RANGED))
            return false;

        float sqrDistance = (transform.position - target.transform.position).sqrMagnitude;
        // Half the melee range is used to start an attack.
        float range = GetMeleeAttackRangeWithCollider(target, 0.5f);

        return (sqrDistance < range * range);
    }

    public bool IsInRangedRange(GameObject target)
    {
        if (target == null || (attackType != AttackType.RANGED && attackType != AttackType.MELEE_AND_RANGED))
            return false;

        float sqrDistance = (transform.position - target.transform.position).sqrMagnitude;
        float range = GetRangedAttackRangeWithCollider(target);

        return (sqrDistance < range * range);
    }

    public bool IsInAttackRange(GameObject target)
    {
        // For MELEE_AND_RANGED either range is enough; for NONE both checks return false.
        if (attackType == AttackType.RANGED)
        {
            return IsInRangedRange(target);
        }
        else if (attackType == AttackType.MELEE_AND_RANGED && IsInRangedRange(target))
        {
            return true;
        }

        return IsInMeleeRange(target);
    }

    public bool IsAllowedAttackAngle(GameObject target)
    {
        if (target == null)
            return false;

        // Unsigned angle in degrees (0 to 180) between the facing and the direction to the target,
        // ignoring height.
        float targetAngle = Vector2.Angle(new Vector2(target.transform.position.x - transform.position.x, target.transform.position.z - transform.position.z), new Vector2(transform.forward.x, transform.forward.z));

        // For MELEE_AND_RANGED the ranged angle applies whenever the target is within ranged
        // range, even if it is also within melee range.
        if (attackType == AttackType.RANGED || (attackType == AttackType.MELEE_AND_RANGED && IsInRangedRange(target)))
        {
            return targetAngle < rangedAllowedAttackAngle;
        }
        else
        {
            return targetAngle < meleeAllowedAttackAngle;
        }
    }

    public bool IsAttacking()
    {
        return _isAttacking;
    }

    public bool IsRunAttacking()
    {
        return _isRunAttack;
    }

    public bool CanMakeAttack()
    {
        // A running attack also blocks new ones; both flags are cleared only by AttackEndEvent.
        return (!_isAttacking && !_isRunAttack && Time.time >= _nextAttackTime);
    }

    public void SetDifficultyDamageMultiplier(float multiplier)
    {
        this._difficultyDamageMultiplier = multiplier;
    }

    public bool WasMeleeAttack()
    {
        return _wasMeleeAttack;
    }

    void Awake()
    {
        _aiController = GetComponent<AIController>();
        _animator = GetComponentInChildren<Animator>();
        _selfCollider = GetComponent<Collider>();

        // collider - mask for sphere casting
        // we want to include all layers except : "ONLY ENEMY COLLIDER" and "ColliderPlayerOnly"
        _raycastMask = 1 << LayerMask.NameToLayer("ONLY ENEMY COLLIDER");
        _raycastMask |= (1 << LayerMask.NameToLayer("ColliderPlayerOnly"));
        _raycastMask = ~_raycastMask;

        // Makes sure the bullet pool exists, sized to its initial size, before CreateBullet draws
        // from it.
        if(bulletPoolId != PoolIds.POOLED_UNNASSIGNED)
        {
            PoolSpecs poolSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs(bulletPoolId);

            if (!ListConfig<PoolSpecs, PoolIds>.PoolExists(poolSpecs) )
            {
                poolSpecs.poolSize = poolSpecs.initialPoolSize;
                ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(poolSpecs);
            }
        }

        reset();
    }

    private void OnEnable()
    {
        // The unit's own half-extent is captured on each enable for the range helpers.
        _selfColliderRadius = _selfCollider.bounds.extents.z;
        // Each enable reloads the multiplier from GameData, replacing any value set earlier
        // through SetDifficultyDamageMultiplier.
        _difficultyDamageMultiplier = GameData.Instance.getDamageDifficultyMultiplier();
    }

    void Update()
    {
        if (_targetToAttack)
        {
            // The target is dropped once it is inactive, dead, or its AttackTarget has a negative
            // default priority.
            if (!_targetToAttack.activeSelf || _targetToAttackHealthHandler.isDead() ||
                (_attackTarget && _attackTarget.defaultPriority < 0)) // target maybe blocked
            {
                SetTarget(null);
                _inPlaceAttackCounter = 0;
            }
        }

        if (!_targetToAttack)
            return;

        // Stillness is tracked only when run attacks are allowed; a target without a Rigidbody
        // keeps the counter that SetTarget set.
        if (allowAttackWhileRunning && _targetRigidBody)
        {
            // we need to check if target is moving so we can predict might hit farther ahead
	        if (_targetRigidBody.velocity.sqrMagnitude > 0f)
	        {
	            _inPlaceAttackCounter = 0;
	        }
	        else if (_inPlaceAttackCounter < 100)
	        {
	            ++_inPlaceAttackCounter;
	        }
        }

        // if we are currently attacking then wait until attack finishes and then check conditions
        if (!CanMakeAttack())
            return;

        // Facing is checked before range; LateUpdate keeps turning the unit, so this can pass on a
        // later frame.
        if (!IsAllowedAttackAngle(_targetToAttack))
            return;
        
        // Melee is tried first, so a MELEE_AND_RANGED unit melees whenever the target is this
        // close.
        if (IsInMeleeRange(_targetToAttack))
        {
            // The cooldown is counted from the start of the attack, not from its end.
            _nextAttackTime = Time.time + meleeDelayBetweenAttacks;

            _animator.SetBool(PlayerInRange, true);
            _animator.SetFloat(AttackSpeed, meleeAttackSpeedModifier);

            _isAttacking = true;
            _wasMeleeAttack = true;

            // True unless run attacks are allowed and the target has been still for fewer than six
            // frames.
            if (ShouldStop())
            {
                _aiController.DisableMovement();

                if (allowDoubleAttack)
                {
                    _animator.SetTrigger(DoubleAttack);
                }
                else
                {
                    _animator.SetTrigger(Attack);
                }
            }
            else
            {
                _animator.SetTrigger(AttackWhileRunning);

                // A run attack leaves _isAttacking false, so LateUpdate turns the unit only while
                // the target is in range, yet CanMakeAttack still blocks until AttackEndEvent.
                _isAttacking = false;
                _isRunAttack = true;
            }

            CallActions();
        }
        else if (IsInRangedRange(_targetToAttack))
        {
            _nextAttackTime = Time.time + rangedDelayBetweenAttacks;

            _animator.SetBool(PlayerInRange, true);
            _animator.SetFloat(AttackSpeed, rangedAttackSpeedModifier);
            _animator.SetTrigger(Attack);

            _isAttacking = true;
            _wasMeleeAttack = false;

            // Ranged attacks always stop the agent; AttackEndEvent resumes it.
            _aiController.DisableMovement();

            CallActions();
        }
    }

    private void CallActions()
    {
        if (PlayerInRangeSetAction != null)
        {
            PlayerInRangeSetAction(true);
        }

        if (AttackAction != null)
        {
            AttackAction();
        }
    }

    void LateUpdate()
    {
        if (_targetToAttack != null)
        {
            //rotate always in attack or when target is in range, should be in late update so look at is there is correct
            if (_isAttacking || IsInAttackRange(_targetToAttack))
            {
                Vector3 dirToTarget = _targetToAttack.transform.position - transform.position;
                dirToTarget.y = 0;
                dirToTarget.Normalize();

                // Uses the melee turn speed unless the same ranged rule as in IsAllowedAttackAngle
                // selects the ranged one.
                float rotationAngle = meleeRotateTowardsTargetAngleDelta;

                if (attackType == AttackType.RANGED || (attackType == AttackType.MELEE_AND_RANGED && IsInRangedRange(_targetToAttack)))
                {
                    rotationAngle = rangedRotateTowardsTargetAngleDelta;
                }

                if (rotationAngle >= 0f)
                {
                    // RotateTowards takes radians, so degrees per second are converted and scaled
                    // by frame time; for example, 360 at 60 fps turns at most 6 degrees per frame.
                    transform.forward = Vector3.RotateTowards(transform.forward, dirToTarget, rotationAngle * Time.deltaTime * Mathf.Deg2Rad, 0f);
                }
                else
                {
                    transform.forward = dirToTarget;
                }
            }
        }
    } 

    /// <summary>
    /// Spawns one pooled bullet aimed at the target's height centre, led ahead of a moving target
    /// when enabled, then turned by spreadAngle degrees about the unit.
    /// </summary>
    private void CreateBullet(float spreadAngle, bool doNotPlaySpawnAudio = false)
    {
        GameObject newBullet = ListConfig<PoolSpecs, PoolIds>.getFromPool(bulletPoolId);
        // Requires bulletSpawnPoint to be set and the pooled object to carry a BulletHandler.
        newBullet.transform.position = bulletSpawnPoint.position;

        BulletHandler bulletHandler = newBullet.GetComponent<BulletHandler>();

        if (doNotPlaySpawnAudio)
        {
            bulletHandler.init(bulletMovementSpeed, 0f, rangedDamage * _difficultyDamageMultiplier, DamageType.TYPE_DEFAULT, gameObject, 0, WeaponIds.NOT_SET, doNotPlaySpawnAudio);
        }
        else
        {
            bulletHandler.init(bulletMovementSpeed, 0f, rangedDamage * _difficultyDamageMultiplier, DamageType.TYPE_DEFAULT, gameObject, 0, WeaponIds.NOT_SET, false);
        }

        bulletHandler.MaxRange = rangedAttackRange;

        Vector3 point;
        if (_targetToAttack)
        {
            point = _targetToAttack.transform.position;
            Collider targetCollider = _targetToAttack.GetComponent<Collider>();
            // Aims at the collider's vertical centre, or at spawn height when the target has no
            // Collider.
            point.y = (targetCollider) ? targetCollider.bounds.center.y : newBullet.transform.position.y;

            if (spreadAngle == 0f && applyPredictionToTargetPoint && _targetRigidBody)
            {
                // Only the direction of motion is used: after normalising and flattening, its
                // squared length is at most 1, so velocityPointPredict lies between 0.1 and 1.
                Vector3 velocity = _targetToAttack.GetComponent<Rigidbody>().velocity.normalized;
                velocity.y = 0;

                float velocityVectorMagnitude = velocity.sqrMagnitude;
                float velocityPointPredict = Mathf.Lerp(0.1f, 1f, velocityVectorMagnitude / 1f);

                float sqrDistanceFromEnemy = (transform.position - _targetToAttack.transform.position).sqrMagnitude;
                // Farther targets are led more: a squared distance of 25 gives Lerp(1, 2, 0.5) =
                // 1.5, and 50 or more gives 2.
                float distancePointPredictDistanceMultiplier = Mathf.Lerp(1f, 2f, sqrDistanceFromEnemy / 50f);

                // Example: a speed-7 bullet (1.07), a target running level (1) and a squared
                // distance of 25 (1.5) move the aim point about 1.6 units along the target's
                // heading.
                point = point + _bulletMovementSpeedPredictionMultiplier
                    * velocityPointPredict * distancePointPredictDistanceMultiplier * velocity;
            }
        }
        else
        {
            // Without a target the bullet is aimed straight ahead at full ranged range.
            point = newBullet.transform.position + transform.forward * rangedAttackRange;
        }

        if (spreadAngle != 0f)
        {
            // Rotates the aim point about the unit's position, so the spread fans out from the
            // unit rather than from the spawn point.
            point = transform.position + Quaternion.Euler(0, spreadAngle, 0) * (point - transform.position);
        }

        bulletHandler.setTarget(point);
        newBullet.transform.rotation = bulletSpawnPoint.rotation;
    }

    bool ShouldStop()
    {
        return !allowAttackWhileRunning || _inPlaceAttackCounter > 5;
    }

    // Animation event
    private void AttackStartEvent()
    {
        if (_targetToAttack)
        {
            if (attackType == AttackType.MELEE || attackType == AttackType.MELEE_AND_RANGED)
            {
                // The hit test uses 1.5 times the melee range, wider than the 0.5 used to start
                // the attack, so a target that steps back during the swing is still struck.
                float range = GetMeleeAttackRangeWithCollider(_targetToAttack, 1.5f);

                if ((transform.position - _targetToAttack.transform.position).sqrMagnitude < (range * range))
                {
                    if (_targetToAttackHealthHandler)
                    {
                        _targetToAttackHealthHandler.getHit(Vector3.zero, meleeDamage * _difficultyDamageMultiplier, DamageType.TYPE_DEFAULT, gameObject);
                    }

                    // A landed melee hit returns early, so a MELEE_AND_RANGED unit fires no
                    // bullets in that attack; when the target is out of melee reach it falls
                    // through to shooting.
                    return;
                }
            }

            if (attackType == AttackType.RANGED || attackType == AttackType.MELEE_AND_RANGED)
            {
                if (numberOfBullets > 1)
                {
                    // Example: 3 bullets over 30 degrees give a step of 15 and angles of -15, 0
                    // and 15; 2 bullets give -15 and 15.
                    float spreadBetweenEachBulet = bulletsSpreadAngle / (numberOfBullets - 1);

                    for (int i = 0; i < numberOfBullets; ++i)
                    {
                        CreateBullet((-spreadBetweenEachBulet * ((numberOfBullets - 1) / 2f)) + i * spreadBetweenEachBulet, (playSpawnSoundOnlyOnSingleBullet && i > 0));
                    }
                }
                else
                    CreateBullet(0.0f);

                
            }

        }
    }

    /// <summary>
    /// Must be raised by the attack and run-attack animations; otherwise movement stays stopped and
    /// CanMakeAttack stays false.
    /// </summary>
    void AttackEndEvent()
    {
        _aiController.EnableMovement();

        _isAttacking = false;
        _isRunAttack = false;
    }
}
