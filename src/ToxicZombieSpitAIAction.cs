/*
 * Makes a zombie spit a pooled projectile when its chase or attack target is far enough away and
 * in front of it. EvaluateAction gates the action on a cooldown, recent wandering, distance and
 * facing. ExecuteAction freezes movement and triggers the animation. Update fires the shot 0.3 s
 * later and ends the action after actionDuration or when the target is lost. StopAction restores
 * movement and hands the target back to the chase action.
 */
using UnityEngine;

[RequireComponent(typeof(WanderingAIAction))]
[RequireComponent(typeof(ChaseAIAction))]
public class ToxicZombieSpitAIAction : AIAction
{
    [SerializeField] private PoolIds bulletId;
    [SerializeField] private Transform splitTransform;
    [SerializeField] private float minDistanceToTrigger = 4;
    [SerializeField] private float cooldownDuration = 3;
    [SerializeField] private float actionDuration = 3;

    private GameObject spitTarget;
    private bool isInProgress = false;
    private float startTimestamp;
    private bool hasSpitted;
    private WanderingAIAction wanderingAIAction;
    private ChaseAIAction chaseAIAction;
    private float sqrMinDistanceToTrigger;
        
    private static readonly int Spit = Animator.StringToHash("Spit");

    protected override void InitAction()
    {
        base.InitAction();

        wanderingAIAction = GetComponent<WanderingAIAction>();
        chaseAIAction = GetComponent<ChaseAIAction>();
        sqrMinDistanceToTrigger = minDistanceToTrigger * minDistanceToTrigger;
    }

    /// <summary>
    /// Scores 999 while a spit is running, so it keeps control until Update clears isInProgress.
    /// </summary>
    public override float EvaluateAction()
    {
        if (isInProgress)
        {
            return 999;
        }

        // Example: with a start at 10 s, a duration of 3 and a cooldown of 3, the action is
        // eligible again only from 16 s.
        if (Time.time < startTimestamp + actionDuration + cooldownDuration)
        {
            return 0;
        }

        if (wanderingAIAction.HasExecutedRecently())
        {
            return 0;
        }

        spitTarget = chaseAIAction.GetTarget();
        if (!spitTarget)
        {
            spitTarget = _attackHandler.GetTarget();

            if (!spitTarget)
            {
                return 0;
            }
        }

        // Targets closer than minDistanceToTrigger (compared squared: 4 gives 16) are skipped.
        if ((spitTarget.transform.position - transform.position).sqrMagnitude < sqrMinDistanceToTrigger)
        {
            return 0;
        }

        // A dot product of 0.85 allows roughly 32 degrees off forward.
        if (Vector3.Dot(transform.forward, (spitTarget.transform.position - transform.position).normalized) < 0.85f)
        {
            return 0;
        }

        return 0.85f;
    }

    public override void ExecuteAction()
    {
        if (isInProgress)
        {
            return;
        }

        startTimestamp = Time.time;
        
        _aiController.DisableMovement();
        _aiController.DisableAnimationHandling(true);
        isInProgress = true;
        _animator.SetTrigger(Spit);
    }

    protected void OnEnable()
    {
        // Pushing the timestamp ahead by one cooldown delays the first spit after enable to
        // duration plus two cooldowns, 9 s with the defaults.
        startTimestamp = Time.time + cooldownDuration;

        hasSpitted = false;
        _healthHandler.addOnDeathCallback(go => StopAction());
    }

    protected void Update()
    {
        if (!isInProgress)
        {
            return;
        }

        if (!hasSpitted && Time.time > startTimestamp + 0.3f)
        {
            hasSpitted = true;
            var bulletGameObject = ListConfig<PoolSpecs, PoolIds>.getFromPool(bulletId);
            var bullet = bulletGameObject.GetComponent<BulletHandler>();
            bullet.transform.position = splitTransform.transform.position;
            bullet.init(10, 0, 2, DamageType.TYPE_DEFAULT, gameObject, 0);
            // The shot aims at a point 8 units straight ahead at the muzzle's height, not at the
            // target itself.
            var dir = gameObject.transform.position + gameObject.transform.forward * 8;
            dir.y = bullet.transform.position.y;

            bullet.setTarget(dir);
            bullet.MaxRange = 8;
            bullet.OnDestroyAction += leaveToxicAura;
        }

        if (Time.time > startTimestamp + actionDuration || spitTarget == null || !spitTarget.activeSelf)
        {
            isInProgress = false;
        }
    }

    private void leaveToxicAura(GameObject go)
    {
        // Leaves an aura where the projectile ended, at a fixed height of 0.5. It is skipped when
        // the pool returns nothing.
        var aura = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_TOXIC_AURA);
        if (aura)
        {
            var position = go.transform.position;
            position.y = 0.5f;
            aura.transform.position = position;
            aura.GetComponent<ToxicAuraHandler>().OnDeath(null);
            aura.SetActive(true);
        }
    }

    public override void StopAction()
    {
        base.StopAction();
        
        isInProgress = false;
        _aiController.DisableAnimationHandling(false);
        _aiController.EnableMovement();
        // Passes the spit target to the chase action so pursuit resumes on the same object.
        chaseAIAction.SetTarget(spitTarget);
        hasSpitted = false;
    }
}
