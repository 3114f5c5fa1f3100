/*
 * Defines one weapon's serializable settings and the list config that stores them. WeaponSpecs
 * groups shared, melee, ranged, ammo-segment and recoil settings. copy() builds a separate
 * instance, and GetCorrectedFireRate derives an effective shot spacing from fireBurstTime.
 * WeaponConfig's OnValidate walks every entry and overwrites the fields that don't belong to its
 * attack kind with fixed values.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class WeaponSpecs : IListItem<WeaponIds> {
    public string weaponPrefabPath;
    /// <summary>
    /// GetCorrectedFireRate computes fireBurstTime / firerate as a shot count, so it uses this
    /// value as the spacing between shots, and it must be positive.
    /// </summary>
    public float firerate = 1.0f; // ignored when using ammo pools (units: 1/sec)
    public bool isMeleeAttack;
    public float autoAimimingAngle = 10f;
    [HideInInspector] public float damage;
    public float damageMultiplier = 1f;
    /// <summary>
    /// GetCorrectedFireRate snaps the shot spacing so that a whole number of shots fills this time,
    /// so it must be positive.
    /// </summary>
    [Tooltip("How long it takes for a single shot (burst) to complete")] 
    public float fireBurstTime;

    public float range;
    public float dispersion;
    public float radius;
    public DamageType damageType;

    public float FatalExplosionForce = 1f;

    public string muzzleFlashPath; // Path to prefab
    public float muzzleFlashTime; // Length of a one shot with this weapon
    public Vector3 muzzleFlashRotation;
    public bool muzzleFlashScaleParicleStartSize;
    public float muzzleFlashMinParicleStartSize;
    public float muzzleFlashMaxParicleStartSize;

    /// <summary>
    /// The Range attributes keep the maximum offset in [1,2] and the minimum offset in [0,1], so
    /// values set in the inspector can't have the minimum above the maximum.
    /// </summary>
    [Range(1, 2)]
    public float randomProjectileSpeedMaximumOffset = 1f;

    public bool isWeaponWithMuzzleFlash;
    public string aimIndicatorPrefabPath;

    public float soundSourceDistance;

    [Header("Audio")]
    public AudioClip equipSound;
    public AudioClip ingameSwitchToSound;
    public AudioClip ingameClipInSound;


    [Header("Melee Only")]
    public float meleeAttackAngle;
    public PoolIds meleeHitFx;
    public float meleeKnockbackForce; // (0,1) - multiplies 250
    public float meleeContactDelay; // For single melee contact (1 animation shot, multiple can overlap)
    public AudioSourceAndClips meleeAttackAudioClips;

    [Header("Ranged Only")]
    public float projectileSpeed;
    /// <summary>
    /// For melee entries, OnValidate overwrites both reloadTime and clipSize with -1.
    /// </summary>
    [Tooltip("Set to -1 to prevent reloading, will change to default weapon instead")] public float reloadTime;
    [Tooltip("Set to -1 for infinite ammo")] public int clipSize;
    [Tooltip("Force of bullet after enemy hit")] [Range(0f, 20f)] public float bulletForce;
    [Tooltip("Nr of bullets")] [Range(0, 10)] public int nrOfBullets;

    [Header("Projectile Speed Randomization")]
    public bool randomizeProjectileSpeed;
    [Range(0, 1)] public float randomProjectileSpeedMinimumOffset;

    [Header("Player Ammo System")]
    [Tooltip("Ammo segments number")] public int maxSegmentsAtATime = 5;
    [HideInInspector] public int initialAmmo; // for UI ammo pool initialization
    public float perSegmentReloadTime = 0.4f; // in seconds
    public float timeToStartReloading = 1f; // in seconds
    public float timeToStartReloadingOnEmptyMag = 1f; // in seconds
    public bool unlimitedAmmo = true;
    public bool immediateSegmentBurn;
    /// <summary>
    /// While immediateSegmentBurn is true, Odin's HideIf hides this ease in the inspector.
    /// </summary>
    [HideIf("immediateSegmentBurn", true)] public Ease segmentBurnEaseType = Ease.Linear;

    [Header("Additional attributes")]
    [Tooltip("If weapon has more then one bullet this is spread of fire or has 1 bullet and is machinegun")]
    public WeaponsAttributes spreadOfFire;
    [Tooltip("Range(0,1) like percents")] 
    public bool fireWithDelay;

    [Header("Player visible recoil")] 
    public float recoilForce;
    public float recoilDelay = 0.1f;
    public ForceMode recoilForceMode = ForceMode.Impulse;
    public float recoilPowerShotForceMultiplier = 1f;

    /// <summary>
    /// Builds a new WeaponSpecs with every field set from this one, including id, the pool sizes
    /// and resourcePath from the base item type. Changes to its value fields then leave the
    /// configured entry untouched. Reference fields such as the AudioClips are shared, not
    /// duplicated. A field added to WeaponSpecs but not listed here keeps its declared default in
    /// the copy.
    /// </summary>
    public WeaponSpecs copy() {
        return new WeaponSpecs() {
            id = this.id,
            poolSize = this.poolSize,
            initialPoolSize = this.initialPoolSize,
            weaponPrefabPath = this.weaponPrefabPath,
            aimIndicatorPrefabPath = this.aimIndicatorPrefabPath,
            resourcePath = this.resourcePath,
            isMeleeAttack = this.isMeleeAttack,
            damage = this.damage,
            damageMultiplier = this.damageMultiplier,
            fireBurstTime = this.fireBurstTime,
            firerate = this.firerate,
            range = this.range,
            meleeAttackAngle = this.meleeAttackAngle,
            meleeHitFx = this.meleeHitFx,
            meleeKnockbackForce = this.meleeKnockbackForce,
            meleeContactDelay = this.meleeContactDelay,
            dispersion = this.dispersion,
            radius = this.radius,
            FatalExplosionForce = this.FatalExplosionForce,
            autoAimimingAngle = this.autoAimimingAngle,
            projectileSpeed = this.projectileSpeed,
            reloadTime = this.reloadTime,
            clipSize = this.clipSize,
            bulletForce = this.bulletForce,
            nrOfBullets = this.nrOfBullets,
            spreadOfFire = this.spreadOfFire,
            damageType = this.damageType,
            muzzleFlashPath = this.muzzleFlashPath,
            muzzleFlashTime = this.muzzleFlashTime,
            muzzleFlashRotation = this.muzzleFlashRotation,
            muzzleFlashScaleParicleStartSize = this.muzzleFlashScaleParicleStartSize,
            muzzleFlashMinParicleStartSize = this.muzzleFlashMinParicleStartSize,
            muzzleFlashMaxParicleStartSize = this.muzzleFlashMaxParicleStartSize,
            fireWithDelay = this.fireWithDelay,
            isWeaponWithMuzzleFlash = this.isWeaponWithMuzzleFlash,
            randomizeProjectileSpeed = this.randomizeProjectileSpeed,
            randomProjectileSpeedMinimumOffset = this.randomProjectileSpeedMinimumOffset,
            randomProjectileSpeedMaximumOffset = this.randomProjectileSpeedMaximumOffset,
            recoilForce = this.recoilForce,
            recoilDelay = this.recoilDelay,
            recoilForceMode = this.recoilForceMode,
            recoilPowerShotForceMultiplier = recoilPowerShotForceMultiplier,
            soundSourceDistance = this.soundSourceDistance,
            maxSegmentsAtATime = this.maxSegmentsAtATime,
            perSegmentReloadTime = this.perSegmentReloadTime,
            timeToStartReloading = this.timeToStartReloading,
            timeToStartReloadingOnEmptyMag = this.timeToStartReloadingOnEmptyMag,
            initialAmmo = this.initialAmmo,
            unlimitedAmmo = this.unlimitedAmmo,
            immediateSegmentBurn = this.immediateSegmentBurn,
            segmentBurnEaseType = this.segmentBurnEaseType,
            equipSound = this.equipSound,
            ingameSwitchToSound = this.ingameSwitchToSound,
            ingameClipInSound = this.ingameClipInSound,
            meleeAttackAudioClips = this.meleeAttackAudioClips
        };
    }

    /// <summary>
    /// Refactored into a method so it's easier to:
    /// - compare a projectile's original fireRate and the actual fireRate that is used for SHOOTING mechanics 
    /// - change fireRate temporarily (e.g. if it's used as powerShot identifier)
    /// </summary>
    public float GetCorrectedFireRate(float fireRateModifier = 1f) {
        // Calculate a fireRateMultiplier that fits nicely into the fireBurstTime
        float calculatedFireRate = fireBurstTime / Mathf.CeilToInt(fireBurstTime / firerate);
        
        // fireRate can be modified
        calculatedFireRate *= fireRateModifier;
        // Recalculate a fireRateMultiplier that fits nicely into the fireBurstTime
        calculatedFireRate = fireBurstTime / Mathf.CeilToInt(fireBurstTime / calculatedFireRate);
        
        // The result is fireBurstTime divided by a whole shot count, so the shots evenly fill the
        // burst and the result never exceeds the spacing being snapped. With fireBurstTime 1 and
        // firerate 0.3: 1/0.3 = 3.33 rounds up to 4, giving 0.25. A modifier of 1.5 turns that
        // into 0.375, which no whole count fits, so the second snap gives 1/0.375 = 2.67, rounded
        // up to 3, and a result of 0.333. If fireBurstTime is below the spacing, the count is 1
        // and the result is fireBurstTime itself.
        return calculatedFireRate;
    }
}

public class WeaponConfig : ListConfig<WeaponSpecs, WeaponIds> {

    /// <summary>
    /// Forces each entry to be consistently melee or ranged, so edits to fields of the other kind
    /// are always overwritten here. Adding a melee-only or ranged-only field means adding its reset
    /// to the matching branch.
    /// </summary>
    void OnValidate() {
        foreach (WeaponSpecs specs in this.specs) {
            if (specs.isMeleeAttack) {
                specs.resourcePath = "";
                specs.projectileSpeed = -1;
                // The -1 for reloadTime and clipSize matches their tooltips, meaning no reloading
                // and infinite ammo.
                specs.reloadTime = -1;
                specs.clipSize = -1;
                specs.muzzleFlashPath = "";
                specs.muzzleFlashTime = -1;
                specs.muzzleFlashRotation = Vector3.zero;
                specs.muzzleFlashScaleParicleStartSize = false;
                specs.muzzleFlashMinParicleStartSize = 1f;
                specs.muzzleFlashMaxParicleStartSize = 1f;
                specs.isWeaponWithMuzzleFlash = false;
                specs.bulletForce = 1f;
                specs.nrOfBullets = 0;
                // Melee entries end up with a null spreadOfFire, so any code reading it for melee
                // must handle null.
                specs.spreadOfFire = null;
            }
            else {
                specs.meleeAttackAngle = 0;
                // Ranged entries drop all melee settings, and the hit effect goes back to the
                // unassigned pool id.
                specs.meleeHitFx = PoolIds.POOLED_UNNASSIGNED;
                specs.meleeKnockbackForce = 0;
                specs.meleeContactDelay = 0;
            }
        }
    }
}
