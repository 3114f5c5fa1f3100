/*
 * Adds shooting to the targeted whirlwind: while the spin is in progress, a pooled projectile is
 * fired at the whirlwind target every shootFrequency seconds. Setting lastShotTimestamp to
 * float.MaxValue means no shot, since Time.time never exceeds it. ExecuteAction sets it to now
 * just before the base starts the spin, so the first shot comes one interval later.
 */
using UnityEngine;

public class WhirlwindAndShootToTargetAIAction : WhirlwindToTargetAIAction
{
    [Header("Shoot settings")]
    [SerializeField] private PoolIds projectileId;
    [SerializeField] private float shootFrequency = 1f;
    [SerializeField] private float projectileSpeed = 9f;
    [SerializeField] private float projectileMaxRange = 15f;
    [SerializeField] private float projectileDamage = 3f;

    private float lastShotTimestamp;

    public override void ExecuteAction()
    {
        if (!isInProgress)
        {
            lastShotTimestamp = Time.time;
        }
        
        base.ExecuteAction();
    }

    public override void StopAction()
    {
        base.StopAction();
        lastShotTimestamp = float.MaxValue;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        lastShotTimestamp = float.MaxValue;
    }

    protected override void Update()
    {
        base.Update();

        // Base Update may have just ended the spin, in which case nothing is fired.
        if (!isInProgress)
        {
            return;
        }
        
        if (Time.time > lastShotTimestamp + shootFrequency)
        {
            lastShotTimestamp = Time.time;
            var bulletHandler = ListConfig<PoolSpecs, PoolIds>.getFromPool(projectileId).GetComponent<BulletHandler>();
            Vector3 spawnPosition = transform.position;
            Vector3 targetPosition = whirlwindTarget.transform.position;
            // Spawn and aim points are flattened to height 0.5. The bullet starts one unit toward
            // the target and is aimed at a point 15 units along that line.
            spawnPosition.y = .5f;
            targetPosition.y = .5f;
            
            bulletHandler.transform.position = spawnPosition + (targetPosition - spawnPosition).normalized;
            bulletHandler.transform.forward = (targetPosition - spawnPosition).normalized;
            
            bulletHandler.init(projectileSpeed, 0.0f, projectileDamage, DamageType.TYPE_DEFAULT, gameObject, 0, WeaponIds.NOT_SET);
            bulletHandler.MaxRange = projectileMaxRange;
            bulletHandler.setTarget(spawnPosition + (targetPosition - spawnPosition).normalized * 15f);
        }
    }

}
