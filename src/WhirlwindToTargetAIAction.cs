/*
 * Runs a homing tornado. When a chase or attack target is at least minDistanceToTrigger away and
 * wandering has not just run, normal movement stops and the Rigidbody is driven toward the target
 * for whirlwindDuration, with a heading that turns at a limited rate. Damage comes in ticks to
 * every alive friendly object within attackRadius. isInProgress links the methods: ExecuteAction
 * sets it, Update clears it on timeout or target loss, and StopAction clears it, restores
 * movement, animation and effects, and hands the target to the chase action.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[RequireComponent(typeof(WanderingAIAction))]
[RequireComponent(typeof(ChaseAIAction))]
[RequireComponent(typeof(Rigidbody))]
public class WhirlwindToTargetAIAction : AIAction
{
    [SerializeField] private float minDistanceToTrigger = 4f;
    [SerializeField] private float cooldownDuration = 3f;
    [SerializeField] private float angularVelocity = 30f;
    [SerializeField] private float whirlwindDuration = 3f;
    [SerializeField] private float whirlwindSpeed = 5f;
    [SerializeField] private float damageFrequency = .25f;
    [SerializeField] private float singleAttackDamage = 2f;
    [SerializeField] private float attackRadius = 1.5f;
    
    [SerializeField, Required] private GameObject tornadoParticles;
    [SerializeField, Required] private AudioSource whirlwindAudioSource;

    protected GameObject whirlwindTarget;
    protected bool isInProgress;
    protected float whirlwindStartTimestamp;

    private WanderingAIAction wanderingAIAction;
    private ChaseAIAction chaseAIAction;
    private Rigidbody rigidBody;
    private Vector3 startVector;
    private List<ObjectInfo> targetsToHit;
    private float sqrMinDistanceToTrigger;
    private static readonly int Whirlwind = Animator.StringToHash("Whirlwind");
    private float radiansAngularVelocity;
    private float lastDamageTimestamp;

    protected override void InitAction()
    {
        base.InitAction();
        wanderingAIAction = GetComponent<WanderingAIAction>();
        chaseAIAction = GetComponent<ChaseAIAction>();
        rigidBody = GetComponent<Rigidbody>();
        targetsToHit = new List<ObjectInfo>(20);
        sqrMinDistanceToTrigger = minDistanceToTrigger * minDistanceToTrigger;
        radiansAngularVelocity = angularVelocity * Mathf.Deg2Rad;
    }

    public override float EvaluateAction()
    {
        if (isInProgress)
        {
            return 999f;
        }

        // The start timestamp covers both the spin and the cooldown. OnEnable sets it
        // cooldownDuration ahead, so with defaults an agent enabled at 10 s can first whirl at 19
        // s.
        if (Time.time < whirlwindStartTimestamp + whirlwindDuration + cooldownDuration)
        {
            return 0f;
        }

        // Holds back when wandering ran in the last 0.3 seconds.
        if (wanderingAIAction.HasExecutedRecently())
        {
            return 0f;
        }

        whirlwindTarget = chaseAIAction.GetTarget();
        
        if (!whirlwindTarget)
        {
            whirlwindTarget = _attackHandler.GetTarget();
            if (!whirlwindTarget)
            {
                return 0f;
            }
        }

        // Too close to trigger; sqrMinDistanceToTrigger is 16 for the default 4 units.
        if ((whirlwindTarget.transform.position - transform.position).sqrMagnitude < sqrMinDistanceToTrigger)
        {
            return 0f;
        }       

        return 0.85f;
    }

    public override void ExecuteAction()
    {
        if (isInProgress)
        {
            return;
        }
        whirlwindStartTimestamp = Time.time;
        // Update waits until Time.time passes lastDamageTimestamp plus damageFrequency, so the
        // first tick comes two intervals in, 0.5 s with defaults.
        lastDamageTimestamp = whirlwindStartTimestamp + damageFrequency;
        isInProgress = true;
        startVector = (whirlwindTarget.transform.position - transform.position).normalized;
        tornadoParticles.SetActive(true);
        whirlwindAudioSource.Play();
        whirlwindAudioSource.pitch = 0f;
        _aiController.DisableMovement();
        _aiController.DisableAnimationHandling(true);
        _animator.SetBool(Whirlwind, true);
    }

    protected virtual void OnEnable()
    {
        whirlwindStartTimestamp = Time.time + cooldownDuration;
        _healthHandler.addOnDeathCallback((go) => StopAction());
    }

    private void OnDisable()
    {
        whirlwindAudioSource.Stop();
        tornadoParticles.SetActive(false);
    }

    protected virtual void Update()
    {
        if (!isInProgress)
        {
            return;
        }

        if (whirlwindAudioSource.pitch < 1f)
        {
            // Pitch rises by 3 per second, reaching 1 in about a third of a second.
            whirlwindAudioSource.pitch = Mathf.Clamp(whirlwindAudioSource.pitch + Time.deltaTime * 3, 0, 1);
        }

        if (Time.time > lastDamageTimestamp + damageFrequency)
        {
            lastDamageTimestamp = Time.time;
            // The list is refilled in place on each tick, and every object in it takes
            // singleAttackDamage.
            LevelInfo.Instance.getAliveObjectsInArea(transform.position, attackRadius, HealthType.TYPE_FRIENDLY, targetsToHit);
            for (int i = 0; i < targetsToHit.Count; i++)
            {
                targetsToHit[i].healthHandler.getHit(Vector3.zero, singleAttackDamage, DamageType.TYPE_DEFAULT, gameObject,
                        false, "", WeaponIds.NOT_SET);
            }
        }

        if (Time.time > whirlwindStartTimestamp + whirlwindDuration || whirlwindTarget == null || !whirlwindTarget.activeSelf)
        {
            // Only the flag is cleared here; velocity, animation and particles are reset in
            // StopAction.
            isInProgress = false;
        }
    }

    public override void StopAction()
    {
        base.StopAction();
        isInProgress = false;
        rigidBody.velocity = Vector3.zero;
        _animator.SetBool(Whirlwind, false);
        _aiController.DisableAnimationHandling(false);
        _aiController.EnableMovement();
        tornadoParticles.SetActive(false);
        chaseAIAction.SetTarget(whirlwindTarget);
        whirlwindAudioSource.Stop();
    }

    private void FixedUpdate()
    {
        if (!isInProgress)
        {
            return;
        }
        
        // Velocity uses the heading from the previous step, which then turns. At 30 degrees per
        // second and a 0.02 s step it turns at most 0.6 degrees.
        rigidBody.velocity = startVector * whirlwindSpeed;
        var directionToTargetNormalized = (whirlwindTarget.transform.position - transform.position).normalized;
        startVector = Vector3.RotateTowards(startVector, directionToTargetNormalized, Time.fixedDeltaTime * radiansAngularVelocity, 0f);
    }
}
