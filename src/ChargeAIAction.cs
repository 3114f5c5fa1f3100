/*
 * Drives a charging attack as a timed state machine. EvaluateAction bids 0.75 once the cooldown
 * has passed and a target sits inside a ring between the minimum and maximum charge ranges with
 * line of sight, and 9999 while a charge runs; ExecuteAction only arms the charge. FixedUpdate
 * then steps from NONE to PRE (a wind-up facing the target), to CHARGE (rigidbody driven, with the
 * NavMeshAgent stopped and warped along) and to STUN, which ends in StopAction. StopAction
 * restores the agent and animator, sets the cooldown and queues ResetCoroutine, which clears
 * particles and per-charge state a frame later.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class ChargeAIAction : AIAction
{
    private enum chargeState
    {
        NONE,
        PRE,
        CHARGE,
        STUN
    }

    /// <summary>
    /// Animator parameter hashes are computed once and shared by all instances.
    /// </summary>
    private static readonly int AttackSpeed = Animator.StringToHash("AttackSpeed");

    private static readonly int PlayerInRange = Animator.StringToHash("PlayerInRange");

    private static readonly int Stunned = Animator.StringToHash("Stunned");

    private static readonly int StartStunned = Animator.StringToHash("StartStunned");

    private static readonly int Forward = Animator.StringToHash("Forward");

    private static readonly int PreChargeStart = Animator.StringToHash("PreChargeStart");

    [Header("Timing")]
    public float PreChargeTime = 0.5f;

    public float ChargeMaxTime = 1.5f;

    public float ChargeStunTime = 2f;

    public float ChargeRetargetTime = 0.2f;

    public float NextChargeDelayTime = 3f;

    [Header("SpeedAndDamage")]
    public float MinChargeSpeed = 5f;

    public float MaxChargeSpeed = 15f;

    public float ChargeAcceleration = 10f;

    public float ChargeAttackRange = 8f;

    public float ChargeMinimumAttackRange = 2f;

    public float ChargeDamage = 8f;

    public float ChargeForceAppliedToPlayer = 30f;

    public float ChargeAttackSpeedModifier = 1f;

    [Header("Particle References")]
    public GameObject PreChargePartileToEnable;

    public GameObject ChargePartileToEnable;

    public GameObject StunPartileToEnable;

    public GameObject WarnPartileToEnable;

    /// <summary>
    /// Seconds accumulated since the last retarget, not a timestamp.
    /// </summary>
    private float _nextChargeRetarget;

    private float _currentChargeSpeed;

    private GameObject _attackTarget;

    private float _attackTargetColliderRadius;

    private HealthHandler _attackTargetHealthHandler;

    private AttackTarget attackTarget;

    private Collider _selfCollider;

    private float _selfColliderRadius;

    private Rigidbody _rigidbody;

    private float _nextTargetCheckTime;

    private bool _isCharging;

    private Coroutine _chargeCoroutine;

    private chargeState _state;

    private float _progressTime;

    /// <summary>
    /// Shared deadline: the end of the wind-up in PRE, the end of the charge in CHARGE and the end
    /// of the stun in STUN.
    /// </summary>
    private float _targetTime;

    private float _forward;

    private float _cooldownTime;

    /// <summary>
    /// A unit direction from this object to the target, not a point; it sets both the charge
    /// velocity and the push given to a hit player.
    /// </summary>
    private Vector3 _chargeTargetPointNormalized;

    private float _difficultyDamageMultiplier;

    public AudioSource PreChargeAudioSource;

    public UnityEvent ChargeSoundMethodToCall;

    private Coroutine _resetCoroutine;

    protected override void InitAction()
    {
        base.InitAction();
        _selfCollider = GetComponent<Collider>();
        _rigidbody = GetComponent<Rigidbody>();
    }

    private void OnEnable()
    {
        StopResetCoroutine();
        // Run on LevelController so the reset still completes if this object is disabled before
        // the frame ends; any earlier pending reset is stopped first so only one runs.
        _resetCoroutine = LevelController.Instance.StartCoroutine(ResetCoroutine());
    }

    private IEnumerator ResetCoroutine()
    {
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        // Half the collider's world-space depth, added to both charge ranges.
        _selfColliderRadius = _selfCollider.bounds.extents.z;
        _difficultyDamageMultiplier = GameData.Instance.getDamageDifficultyMultiplier();
        if (StunPartileToEnable != null)
        {
            StunPartileToEnable.SetActive(false);
        }
        if (WarnPartileToEnable != null)
        {
            WarnPartileToEnable.SetActive(false);
        }
        if (PreChargePartileToEnable != null)
        {
            PreChargePartileToEnable.transform.SetParent(transform);
            PreChargePartileToEnable.SetActive(false);
        }
        if (ChargePartileToEnable != null)
        {
            ChargePartileToEnable.SetActive(false);
        }
        _aiController.DisableAnimationHandling(false);
        _aiController.SetNewEvaluationTime(0f);
        // A fresh enable has to wait a full NextChargeDelayTime before the first charge.
        _cooldownTime = Time.time + NextChargeDelayTime;
        _attackTargetColliderRadius = 0f;
        _nextTargetCheckTime = Time.time;
        _nextChargeRetarget = 0f;
        _isCharging = false;
        _state = chargeState.NONE;
    }

    private float GetChargeAttackRangeWithCollider(float rangeModifier = 1f)
    {
        return ChargeAttackRange * rangeModifier + _attackTargetColliderRadius + _selfColliderRadius;
    }

    private float GetMinimumChargeAttackRangeWithCollider(float rangeModifier = 1f)
    {
        return ChargeMinimumAttackRange * rangeModifier + _attackTargetColliderRadius + _selfColliderRadius;
    }

    private bool IsInChargeAttackRange(GameObject target)
    {
        if (target == null)
        {
            return false;
        }
        // Squared distances avoid a square root. Example: ChargeAttackRange 8,
        // ChargeMinimumAttackRange 2, self radius 0.5 and target radius 0 give a ring from 2.5 to
        // 8.5, so sqrMagnitude must be at least 6.25 and below 72.25.
        float sqrMagnitude = (base.transform.position - target.transform.position).sqrMagnitude;
        float maxRange = GetChargeAttackRangeWithCollider();
        float minRange = GetMinimumChargeAttackRangeWithCollider();
        return sqrMagnitude < maxRange * maxRange && sqrMagnitude >= minRange * minRange && _attackHandler.IsObjectInLineOfSight(_attackTarget, GetChargeAttackRangeWithCollider());
    }

    public void SetDifficultyDamageMultiplier(float multiplier)
    {
        _difficultyDamageMultiplier = multiplier;
    }

    public override float EvaluateAction()
    {
        if (_isCharging)
        {
            return 9999f;
        }
        // A cooldown and an ongoing normal or run attack both take precedence over charging.
        if (Time.time < _cooldownTime)
        {
            return 0f;
        }
        if (_attackHandler.IsAttacking() || _attackHandler.IsRunAttacking())
        {
            return 0f;
        }
        _attackTarget = _attackHandler.GetTarget();
        if (_attackTarget == null && Time.time >= _nextTargetCheckTime)
        {
            // With no target from the handler, the closest friendly target is searched for at most
            // every 0.5 s.
            _nextTargetCheckTime = Time.time + 0.5f;
            _attackTarget = LevelInfo.Instance.findClosestPriorityAdjusted(base.transform.position, HealthType.TYPE_FRIENDLY);
        }
        if (!IsInChargeAttackRange(_attackTarget))
        {
            return 0f;
        }
        return 0.75f;
    }

    public override void ExecuteAction()
    {
        if (!_isCharging)
        {
            // Only arms the charge; FixedUpdate does the work, starting from NONE. Repeated calls
            // during a charge change nothing.
            _state = chargeState.NONE;
            _isCharging = true;
            _attackHandler.SetTarget(null);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (_isCharging && _state == chargeState.CHARGE)
        {
            // Anything but a hostile HealthHandler ends the charge in a stun, including the
            // player, walls and other objects; hitting hostile units does not stop the charge.
            bool shouldStun = true;
            if (collision.collider.gameObject.CompareTag("Player"))
            {
                PlayerHealthHandler playerHealth = collision.collider.gameObject.GetComponent<PlayerHealthHandler>();
                if (playerHealth != null)
                {
                    playerHealth.PlayBodyHitSound();
                    // Damage scales by difficulty: ChargeDamage 8 with a multiplier of 1.5 deals
                    // 12.
                    playerHealth.getHit(Vector3.zero, ChargeDamage * _difficultyDamageMultiplier, DamageType.TYPE_DEFAULT, base.gameObject, false, "", WeaponIds.NOT_SET);
                    collision.collider.gameObject.GetComponent<Rigidbody>().AddForce(_chargeTargetPointNormalized * ChargeForceAppliedToPlayer, ForceMode.Impulse);
                    LevelController.Instance.SetCameraShake(2f, 10f, 0.35f, true);
                }
            }
            else
            {
                HealthHandler healthHandler = collision.collider.gameObject.GetComponent<HealthHandler>();
                if ((bool)healthHandler && healthHandler.type == HealthType.TYPE_HOSTILE)
                {
                    shouldStun = false;
                }
            }
            if (shouldStun)
            {
                StartStun();
            }
        }
    }

    private void StartCharge()
    {
        if (ObtainChargeTargetPointOrStopAction())
        {
            _nextTargetCheckTime = 0f;
            // Speed starts at MinChargeSpeed and is raised on each physics step in CHARGE.
            _currentChargeSpeed = MinChargeSpeed;
            _aiController.DisableAnimationHandling(true);
            _animator.SetBool(PlayerInRange, value: true);
            _animator.SetFloat(AttackSpeed, ChargeAttackSpeedModifier);
            _state = chargeState.CHARGE;
            _targetTime = Time.time - _targetTime + ChargeMaxTime + Time.time;
            if (ChargePartileToEnable != null)
            {
                ChargePartileToEnable.SetActive(true);
            }
            if (ChargeSoundMethodToCall.GetPersistentEventCount() > 0)
            {
                ChargeSoundMethodToCall.Invoke();
            }
        }
    }

    private void StartStun()
    {
        _aiController.DisableAnimationHandling(false);
        _animator.SetBool(PlayerInRange, value: false);
        _state = chargeState.STUN;
        // The stun lasts ChargeStunTime from the moment it starts.
        _targetTime = Time.time + ChargeStunTime;
        _animator.SetBool(Stunned, value: true);
        _animator.SetTrigger(StartStunned);
        // Zeroing the velocity halts the rigidbody at once; FixedUpdate no longer sets it in STUN.
        _rigidbody.velocity = Vector3.zero;
        if (ChargePartileToEnable != null)
        {
            ChargePartileToEnable.SetActive(false);
        }
    }

    public void EnableStunParticle()
    {
        if (StunPartileToEnable != null && !StunPartileToEnable.activeSelf)
        {
            StunPartileToEnable.SetActive(true);
        }
    }

    /// <summary>
    /// With onlyLineOfSightCheck true, the direction fixed earlier is kept and only visibility is
    /// tested. A failed check calls StopAction, which clears _isCharging, so FixedUpdate returns
    /// early from the next step.
    /// </summary>
    private bool ObtainChargeTargetPointOrStopAction(bool onlyLineOfSightCheck = false)
    {
        if (!onlyLineOfSightCheck)
        {
            _chargeTargetPointNormalized = (_attackTarget.transform.position - base.transform.position).normalized;
        }
        if (!_attackHandler.IsObjectInLineOfSight(_attackTarget, GetChargeAttackRangeWithCollider()))
        {
            // Returns false after StopAction, so callers don't go on.
            StopAction();
            return false;
        }
        return true;
    }

    private void FixedUpdate()
    {
        if (!_isCharging)
        {
            return;
        }
        switch (_state)
        {
            case chargeState.NONE:
                {
                    // Stopping the agent hands movement to the rigidbody; StopAction restarts it
                    // only if it is stopped.
                    _navMeshAgent.isStopped = true;
                    _state = chargeState.PRE;
                    _targetTime = Time.time + PreChargeTime;
                    // The length of the full sequence: 0.5 + 1.5 + 2 = 4 s with the defaults.
                    _aiController.SetNewEvaluationTime(PreChargeTime + ChargeMaxTime + ChargeStunTime);
                    _animator.SetBool(PlayerInRange, value: false);
                    if (WarnPartileToEnable != null)
                    {
                        WarnPartileToEnable.SetActive(true);
                    }
                    _animator.SetTrigger(PreChargeStart);
                    PreChargeAudioSource.Play();
                    break;
                }
            case chargeState.PRE:
                // Losing the target during the wind-up cancels the charge.
                if (_attackTarget == null)
                {
                    StopAction();
                }
                else if (Time.time < _targetTime)
                {
                    // Ramps the Forward blend by 2 per second, capped at 0.5: at a 0.02 s step it
                    // grows 0.04 per step and reaches the cap in about 0.25 s.
                    _forward += Time.fixedDeltaTime * 2f;
                    _forward = Mathf.Min(0.5f, _forward);
                    _animator.SetFloat(Forward, _forward);
                    // Turns at up to 270 degrees per second, converted to radians per step, which
                    // is 5.4 degrees per 0.02 s step.
                    base.transform.forward = Vector3.RotateTowards(base.transform.forward, (_attackTarget.transform.position - base.transform.position).normalized, 270f * Time.fixedDeltaTime * ((float)Math.PI / 180f), 0f);
                    ShowDirIndicator();
                }
                else if (ObtainChargeTargetPointOrStopAction(onlyLineOfSightCheck: true))
                {
                    // The first check only confirms visibility; StartCharge then recomputes the
                    // direction and checks again.
                    StartCharge();
                    base.transform.forward = Vector3.RotateTowards(base.transform.forward, _chargeTargetPointNormalized, 180f * Time.fixedDeltaTime * ((float)Math.PI / 180f), 0f);
                }
                break;
            case chargeState.CHARGE:
                if (Time.time < _targetTime)
                {
                    _nextChargeRetarget += Time.fixedDeltaTime;
                    if (_nextChargeRetarget >= ChargeRetargetTime)
                    {
                        _nextChargeRetarget = 0f;
                        // Retargeting every ChargeRetargetTime (0.2 s by default) lets the charge
                        // curve toward a moving target. The result is not checked, because a
                        // failed check has already ended the charge through StopAction.
                        ObtainChargeTargetPointOrStopAction();
                    }
                    // Forward is taken from the speed before this step's acceleration: 5 of 15
                    // gives 0.67, and from 7.5 upward it is clamped to 1. Speed rises by
                    // ChargeAcceleration per second, so at 10 per second it goes from 5 to 15 in 1
                    // s.
                    _forward = Mathf.Clamp(_currentChargeSpeed * 2f / MaxChargeSpeed, 0f, 1f);
                    _currentChargeSpeed = Mathf.Clamp(_currentChargeSpeed + Time.fixedDeltaTime * ChargeAcceleration, 0f, MaxChargeSpeed);
                    _rigidbody.velocity = _currentChargeSpeed * _chargeTargetPointNormalized;
                    // Warping the stopped agent to the rigidbody on each step keeps the agent's
                    // position in step with the body.
                    _navMeshAgent.Warp(_rigidbody.position);
                    _animator.SetFloat(Forward, _forward);
                }
                else
                {
                    StartStun();
                }
                break;
            case chargeState.STUN:
                if (Time.time >= _targetTime)
                {
                    StopAction();
                }
                break;
        }
    }

    private void ShowDirIndicator()
    {
        if (PreChargePartileToEnable != null)
        {
            // Unparented so it stays on the ground at height 0.3 instead of turning with the body;
            // ResetCoroutine parents it back.
            PreChargePartileToEnable.transform.SetParent(null);
            Vector3 position = base.transform.position;
            position.y = 0.3f;
            PreChargePartileToEnable.transform.position = position;
            // A 360 degree limit lets it face the target in one call.
            PreChargePartileToEnable.transform.forward = Vector3.RotateTowards(PreChargePartileToEnable.transform.forward, (_attackTarget.transform.position - PreChargePartileToEnable.transform.position).normalized, 360f * ((float)Math.PI / 180f), 0f);
            PreChargePartileToEnable.SetActive(true);
            // Called on every PRE step, so a hide is queued each step; each one goes off 1 s after
            // the step that queued it.
            Invoke("HideDirIndicator", 1f);
        }
    }

    private void HideDirIndicator()
    {
        PreChargePartileToEnable.SetActive(false);
    }

    public override void StopAction()
    {
        // Warped to the rigidbody first so the agent resumes from where the charge left the body.
        if (_navMeshAgent.isStopped)
        {
            _navMeshAgent.Warp(_rigidbody.position);
            _navMeshAgent.isStopped = false;
        }
        _animator.SetBool(Stunned, value: false);
        _animator.SetFloat(Forward, 0f);
        _animator.SetBool(PlayerInRange, value: true);
        if (StunPartileToEnable != null)
        {
            StunPartileToEnable.SetActive(false);
        }
        _state = chargeState.NONE;
        _isCharging = false;
        // Set here and again by ResetCoroutine a frame later, so the cooldown counts from the
        // later of the two.
        _cooldownTime = Time.time + NextChargeDelayTime;
        StopResetCoroutine();
        _resetCoroutine = LevelController.Instance.StartCoroutine(ResetCoroutine());
    }

    private void StopResetCoroutine()
    {
        if (_resetCoroutine != null)
        {
            LevelController.Instance.StopCoroutine(_resetCoroutine);
        }
    }
}
