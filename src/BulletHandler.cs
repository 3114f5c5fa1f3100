/*
 * Drives one pooled projectile. init sets speed, damage, damage type and owner and records the
 * start point, and the setTarget overloads pass a point or object to the MovementHandler,
 * optionally leading a moving target. Update retires the bullet past its range, or after maxLife
 * when range is off, fading listed renderers near the range end. collidedWith damages living
 * targets of another HealthType, may splash nearby ones, then lets the bullet pass, ricochet or
 * retire. init must run before setTarget or any collision, since it fetches the MovementHandler.
 * Static fields are shared by all bullets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(MovementHandler))]
public class BulletHandler : MonoBehaviour, IResetable
{
    /// <summary>
    /// Shader property ids are cached once for all instances; HasProperty checks below still use
    /// the string names, so the names and ids must stay in step.
    /// </summary>
    private static readonly int Alpha = Shader.PropertyToID("_Alpha");
    private static readonly int TintColor = Shader.PropertyToID("_TintColor");
    private static readonly int Color = Shader.PropertyToID("_Color");

    /// <summary>
    /// Shared by every bullet: set to the current time whenever any bullet hits a living target,
    /// and read in collidedWith to damp knockback from hits that land shortly after.
    /// </summary>
    public static float bulletForceTimeStamp = 0;

    /// <summary>
    /// Window in seconds after the last living-target hit during which a hitting bullet's force is
    /// forced to 1, e.g. last hit at 3.0 s, next at 3.3 s gives force 1, next at 3.6 s keeps its
    /// own force.
    /// </summary>
    private const float timeWithoutForce = 0.5f;
    public SoundIds hitSound;

    public bool PlayHitSoundOnEnemiesHitToo = false;

    public AudioPlayOnMode BulletHitPlayedOnMode;

    public PoolIds effectOnSetTarget = PoolIds.POOLED_UNNASSIGNED;

    public bool OverrideEffectOnSetYPosition = true;

    public PoolIds effectAfterDestroyingBullet = PoolIds.POOLED_UNNASSIGNED;

    public PoolIds EndOfRangeExplosionEffect = PoolIds.POOLED_SPIDER_XPLO;
    public SoundIds EndOfRangeExplosionSound = SoundIds.SOUND_NONE;

    private DamageType _damageType;
    private float _timestamp;
    private MovementHandler _movementHandler;
    private GameObject _owner;

    public MovementHandler MovementHandler
    {
        get { return _movementHandler; }
    }

    public event Action<GameObject> OnDestroyAction;

    public HealthType type;
    public float maxLife;

    public bool removeOnHit;

    [Tooltip("In case of RemoveOnHit = true, it will penetrate also not alive objects colided with")]
    public bool penetrateNonAliveObjects = false;

    public bool staticBullet = false;
    public ParticleSystem hitFxPrefab;
    public bool showHitFxOnDestroy;
    public bool ColorHitFxDependingOnPlanet = false;
    public float OverrideEffectOnSetYPositionValue=0f;
    public PoolIds effectAfterBulletOnGround;
    public LookConfig BulletLookConfig;
    /// <summary>
    /// Stays at -1 unless MaxRange is set; any value of zero or below disables the range check in
    /// Update and leaves only the maxLife timeout.
    /// </summary>
    private float maxRange = -1;
    public float IndirectRangeDamageRadius = 5;
    public float IndirectRangeDamagePercent = 20;
    private ParticleSystem _hitFx;
    private BulletHitReaction _hitReaction;
    /// <summary>
    /// Single list shared by every instance, reused by the ricochet search so no new list is made
    /// per hit; it is read straight after getObjectsInArea fills it.
    /// </summary>
    private static List<ObjectInfo> _enemiesInRangeList = new List<ObjectInfo>(20);
    
    public UnityEngine.ParticleSystem RootParticleSystem;

    public UnityEngine.ParticleSystem ChildParticleSystem;
    /// <summary>
    /// Held as an ObscuredFloat and cast to float when passed on to getHit.
    /// </summary>
    [HideInInspector] public ObscuredFloat damage;
    [HideInInspector] public float BulletForce;
    public bool isDamageFromGear;
    public bool noDirectDamage;

    public bool EndOfRangeExplosionEffectEnabled;
    public bool DontDestroyOnMaxRange;

    public bool IndirectRangeDamage=false;
    public HealthType[] IndirectRangeDamageTypes;

    /// <summary>
    /// Set by Start once both pools are grown; OnTriggerEnter spawns the ground effect only after
    /// this is true.
    /// </summary>
    private bool isPoolCreated = false;
    /// <summary>
    /// Lets EnableEffectOnBulletTarget grow the on-target pool only on its first call for this
    /// instance, even if no effect is assigned.
    /// </summary>
    bool isOnSetTargetPoolCreated = false;

    /// <summary>
    /// Fraction of the target's predicted travel used in setTarget(GameObject); 0 skips prediction
    /// entirely.
    /// </summary>
    [Range(0f, 1f)]
    [Tooltip("0 = shoot where target was at the time of shooting, 1 = shoot at the position where target will be if it doesn't change direction. Values between can be used to partially correct targeting (for example, if bullet is very slow)")]
    public float increasePrecision = 0f;
    /// <summary>
    /// Captured in init and used by Update as the origin for distance travelled.
    /// </summary>
    Vector3 StartPosition;

    //Static bullet properties
    [Header("For static bullet")]
    public float fireRate;

    /// <summary>
    /// Time of the last repeated damage tick for a static bullet while contact persists.
    /// </summary>
    private float lastFire;

    /// <summary>
    /// Scale at Awake, so reset can undo the elite scaling that init multiplies in.
    /// </summary>
    public UnityEngine.Vector3 startScale
    {
        get;
        private set;
    }

    [Header("End of range alpha fade out")]
    public bool FadeOutOnRangeEnd=false;

    /// <summary>
    /// Fraction of maxRange at which fading starts, e.g. maxRange 20 and 0.8 start fading at 16
    /// units, and the bullet is retired at 20.
    /// </summary>
    [Range(0f, 1f)]
    public float FadeOutStartPoint = 0.8f;
    /// <summary>
    /// Alpha removed per second, e.g. 0.5 with a 0.02 s frame takes 0.01 per frame, so a full alpha
    /// of 1 reaches 0 after about 100 frames.
    /// </summary>
    public float FadeOutSpeed = 0.5f;
    [Serializable]
    public class FadeOutComponent
    {
        public GameObject FadeOutTarget;
        public EFadeOutObjectType Type;
    }
    public List<FadeOutComponent> ComponentsToFadeOut;

    /// <summary>
    /// Remembers one fade target's starting colour or float alpha and the shader property it came
    /// from, so ResetAlphaBlendingValues can put it back.
    /// </summary>
    [Serializable]
    public class OriginalAlphaValue
    {
        public string Parameter;
        public Color Value;
        public float AlphaValue;
    }
    /// <summary>
    /// Parallel to ComponentsToFadeOut by index; entries stay null for components whose renderer or
    /// property was missing on the first fade pass.
    /// </summary>
    private OriginalAlphaValue[] OriginalAlphaValues;

    public enum EFadeOutObjectType
    {
        PARTICLE_SYSTEM,
        MESH_RENDERER,
        SKINNED_MESH_RENDERER
    }

    private WeaponIds weaponId;

    [Header("Audio")]
    public AudioSourceAndClips BulletSpawnAudioSourceAndClipsToPlay;
    /// <summary>
    /// Static ids are shared by all bullets, while the matching next ids are per instance; both are
    /// passed by reference to AudioSourceAndClips.PlaySound so it can update them.
    /// </summary>
    public static int LastBulletSpawnSoundId;
    private int nextBulletSpawnSoundId;
    
    public static int LastBulletHitSoundId;
    private int nextBulletHitSoundId;

    private void Awake()
    {
        //Create hit effect
        if (hitFxPrefab)
        {
            // The hit effect is a separate root object rather than a child, so it can keep playing
            // after destroyBullet deactivates the bullet.
            _hitFx = Instantiate(hitFxPrefab.gameObject).GetComponent<ParticleSystem>();
            _hitFx.gameObject.SetActive(false);
        }
        startScale = transform.localScale;
    }

    private void Start()
    {
        // Pools are grown once per instance; a pooled bullet re-enabled later does not grow them
        // again.
        if (isPoolCreated)
            return;

        if (effectAfterBulletOnGround != PoolIds.POOLED_UNNASSIGNED)
        {
            PoolSpecs specsToCheck =
                ListConfig<PoolSpecs, PoolIds>.getSpecs(effectAfterBulletOnGround);
            // Requests the initial pool size before growing the pool for the ground-hit effect.
            specsToCheck.poolSize = specsToCheck.initialPoolSize;
            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(specsToCheck);
        }

        if (effectAfterDestroyingBullet != PoolIds.POOLED_UNNASSIGNED)
        {
            PoolSpecs specsToCheck2 =
                ListConfig<PoolSpecs, PoolIds>.getSpecs(effectAfterDestroyingBullet);
            specsToCheck2.poolSize = specsToCheck2.initialPoolSize;
            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(specsToCheck2);
        }

        isPoolCreated = true;
    }

    /// <summary>
    /// Puts each faded renderer back to its recorded colour or alpha before the bullet goes back to
    /// the pool, so it starts opaque on its next use.
    /// </summary>
    private void ResetAlphaBlendingValues()
    {
        // Skips the restore when nothing was recorded yet or when the fade list has changed size
        // since recording, since the indexes would no longer line up.
        if(OriginalAlphaValues == null || OriginalAlphaValues.Count() != ComponentsToFadeOut.Count)
            return;

        for (int i = 0; i < ComponentsToFadeOut.Count; i++)
        {
            if(ComponentsToFadeOut[i].FadeOutTarget == null)
                continue;

            if(OriginalAlphaValues[i] == null)
                continue;

            EFadeOutObjectType type = ComponentsToFadeOut[i].Type;
            switch (type)
            {
                case EFadeOutObjectType.PARTICLE_SYSTEM:
                    ParticleSystemRenderer particleRenderer = ComponentsToFadeOut[i].FadeOutTarget.GetComponent<ParticleSystemRenderer>();
                    // This continue moves on to the next list entry, not just out of the switch.
                    if (particleRenderer == null)
                        continue;

                    particleRenderer.material.SetColor(OriginalAlphaValues[i].Parameter, OriginalAlphaValues[i].Value);
                    break;
                case EFadeOutObjectType.MESH_RENDERER:
                    MeshRenderer meshRenderer = ComponentsToFadeOut[i].FadeOutTarget.GetComponent<MeshRenderer>();
                    if(meshRenderer != null)
                    {
                        // Mirrors the capture order in Update: a material with _Alpha was recorded
                        // as a float, otherwise as a colour under the stored parameter name.
                        if (meshRenderer.material.HasProperty("_Alpha"))
                        {
                            meshRenderer.material.SetFloat(Alpha, OriginalAlphaValues[i].AlphaValue);
                        }
                        else
                        {
                            meshRenderer.material.SetColor(OriginalAlphaValues[i].Parameter, OriginalAlphaValues[i].Value);
                        }
                    }
                    break;
                // Skinned mesh renderers are neither faded nor restored.
                case EFadeOutObjectType.SKINNED_MESH_RENDERER:
                    break;
            }
        }

    }

    // Update is called once per frame
    void Update()
    {

        // Straight-line distance from the spawn point, not the path length, so a curving bullet is
        // measured by how far it is from where it started.
        float distanceWalked = Vector3.Distance(transform.position, StartPosition);
        // The timeout below only runs when this range check is off, that is maxRange at or below
        // zero or DontDestroyOnMaxRange set.
        if (maxRange > 0 && !DontDestroyOnMaxRange)
        {
            if (distanceWalked >= maxRange) 
            {
                if (EndOfRangeExplosionEffectEnabled)
                {
                    GameObject effect = ListConfig<PoolSpecs, PoolIds>.getFromPool(EndOfRangeExplosionEffect);
                    if (effect != null)
                    {
                        // Lifted 0.2 units so the explosion sits slightly above the bullet's
                        // point.
                        effect.transform.position = transform.position + Vector3.up * 0.2f; 
                    }

                    if(EndOfRangeExplosionSound != SoundIds.SOUND_NONE)
                        AudioManager.Instance.playSoundAtPosition(EndOfRangeExplosionSound, gameObject.transform.position, 7.5f,
                            40f);
                }

                destroyBullet(showHitFxOnDestroy);

            }
            else if (gameObject.activeSelf && FadeOutOnRangeEnd && distanceWalked >= FadeOutStartPoint * maxRange)
            {
                // Original values are recorded only on the pass that creates the array; later
                // frames just keep lowering alpha from the current value.
                bool firstPass = false;

                // After the first fade the array stays filled across pool reuse, so the values
                // recorded then are the ones restored every time.
                if (OriginalAlphaValues == null || OriginalAlphaValues.Count() == 0)
                {
                    OriginalAlphaValues = new OriginalAlphaValue[ComponentsToFadeOut.Count];
                    firstPass = true;
                }
                for (int i = 0; i < ComponentsToFadeOut.Count; i++)
                {
                    if (ComponentsToFadeOut[i].FadeOutTarget != null)
                    {
                        EFadeOutObjectType type = ComponentsToFadeOut[i].Type;
                        switch (type)
                        {
                            case EFadeOutObjectType.PARTICLE_SYSTEM:
                                ParticleSystemRenderer particleRenderer = ComponentsToFadeOut[i].FadeOutTarget.GetComponent<ParticleSystemRenderer>();
                                // Particle targets fade only through _TintColor; a material
                                // without it is left unchanged and its entry stays null.
                                if (particleRenderer != null && particleRenderer.material.HasProperty("_TintColor"))
                                {
                                    Color color = particleRenderer.material.GetColor(TintColor);
                                    if (firstPass)
                                    {
                                        OriginalAlphaValues[i] = new OriginalAlphaValue();
                                        OriginalAlphaValues[i].Parameter = "_TintColor";
                                        OriginalAlphaValues[i].Value = color;
                                    }
                                    color.a -= FadeOutSpeed * Time.deltaTime;
                                    particleRenderer.material.SetColor(TintColor, color);
                                }
                                break;
                            case EFadeOutObjectType.MESH_RENDERER:
                                MeshRenderer meshRenderer = ComponentsToFadeOut[i].FadeOutTarget.GetComponent<MeshRenderer>();
                                // Mesh targets try _Alpha first, then _Color, then _TintColor, and
                                // fade only the first property found.
                                if (meshRenderer != null && meshRenderer.material.HasProperty("_Alpha"))
                                {
                                    float alpha = meshRenderer.material.GetFloat(Alpha);
                                    if (firstPass)
                                    {
                                        OriginalAlphaValues[i] = new OriginalAlphaValue();
                                        OriginalAlphaValues[i].Parameter = "_Color";
                                        // For the _Alpha case only AlphaValue is meaningful; the
                                        // restore path reads the float when the material still has
                                        // _Alpha.
                                        OriginalAlphaValues[i].AlphaValue = alpha;
                                    }
                                    alpha -= FadeOutSpeed * Time.deltaTime;
                                    meshRenderer.material.SetFloat(Alpha, alpha);
                                }
                                else if(meshRenderer != null && meshRenderer.material.HasProperty("_Color"))
                                {
                                    Color _Color = meshRenderer.material.GetColor(Color);
                                    if (firstPass)
                                    {
                                        OriginalAlphaValues[i] = new OriginalAlphaValue();
                                        OriginalAlphaValues[i].Parameter = "_Color";
                                        OriginalAlphaValues[i].Value = _Color;
                                    }
                                    _Color.a -= FadeOutSpeed * Time.deltaTime;
                                    meshRenderer.material.SetColor(Color, _Color);
                                }
                                else if (meshRenderer != null && meshRenderer.material.HasProperty("_TintColor"))
                                {
                                    Color _TintColor = meshRenderer.material.GetColor(TintColor);
                                    if (firstPass)
                                    {
                                        OriginalAlphaValues[i] = new OriginalAlphaValue();
                                        OriginalAlphaValues[i].Parameter = "_TintColor";
                                        OriginalAlphaValues[i].Value = _TintColor;
                                    }
                                    _TintColor.a -= FadeOutSpeed * Time.deltaTime;
                                    meshRenderer.material.SetColor(TintColor, _TintColor);
                                }

                                break;
                            case EFadeOutObjectType.SKINNED_MESH_RENDERER:
                                break;
                        }
                    }
                }

            }
        }
        else if (Time.time - _timestamp > maxLife)
        {
            // Timeout path: with maxLife 3, a bullet enabled at 10.0 s is retired on the first
            // frame after 13.0 s.
            destroyBullet(showHitFxOnDestroy);
        }
        // Once the MovementHandler reports the target reached, the object target is cleared.
        if (_movementHandler != null && _movementHandler.hasReachedTarget())
        {
            _movementHandler.setTarget((GameObject) null);
        }
    }

    private void OnEnable()
    {
        // Restarts the lifetime clock whenever a pooled bullet is re-enabled.
        _timestamp = UnityEngine.Time.time;
        // Drops subscribers left from the previous use, so a recycled bullet only notifies
        // listeners added after it was enabled.
        OnDestroyAction = null;
    }

    public float MaxRange
    {
        set { maxRange = value; }
    }

    /// <summary>
    /// Uses _movementHandler, which is only set in init, so init must be called first.
    /// </summary>
    public void setTarget(Vector3 target)
    {
        //Set target
        _movementHandler.setTarget(target);
        //Update direction (snap bullet to target)
        transform.LookAt(target);

        // The target effect is placed at the given point, with its height replaced when
        // OverrideEffectOnSetYPosition is set.
        EnableEffectOnBulletTarget(target);
    }
    
    public void setTarget(GameObject target)
    {
        //Set target
        _movementHandler.setTarget(target);

        if (increasePrecision > 0)
        {
            Vector3 chaserPredictedPosition = target.transform.position;
            // Lead time scales the bullet's travel time by increasePrecision, e.g. 2 s to target
            // and 0.5 gives 1 s of lead.
            float travelTimeToChaser = _movementHandler.getTimeToTarget() * increasePrecision;
            MovementHandler chaserMove = target.GetComponent<MovementHandler>();
            if (chaserMove)
            {
                // Extrapolates the target in a straight line: direction (1,0,0) at speed 4 with 1
                // s of lead moves the aim point by (4,0,0). A target without a MovementHandler is
                // aimed at where it stands.
                Vector3 positionDelta = chaserMove.getDirectionVector() * chaserMove.speed *
                                                                           travelTimeToChaser;
                chaserPredictedPosition += positionDelta;
            }

            // Goes through the point overload, which resets the MovementHandler target to that
            // fixed point and turns the bullet to face it.
            setTarget(chaserPredictedPosition);
        }
        
        EnableEffectOnBulletTarget(target.transform.position);
    }

    private void EnableEffectOnBulletTarget(Vector3 target)
    {
        // The pool is grown lazily on the first targeting call rather than in Start.
        if (!isOnSetTargetPoolCreated)
        {
            if (effectOnSetTarget != PoolIds.POOLED_UNNASSIGNED)
            {
                PoolSpecs specs = ListConfig<PoolSpecs, PoolIds>.getSpecs(effectOnSetTarget);
                specs.poolSize = specs.initialPoolSize;
                ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(specs);
            }

            isOnSetTargetPoolCreated = true;
        }

        if (effectOnSetTarget != PoolIds.POOLED_UNNASSIGNED)
        {
            var effer = ListConfig<PoolSpecs, PoolIds>.getFromPool(effectOnSetTarget);
            if (effer != null)
            {
                effer.SetActive(true);
                if (OverrideEffectOnSetYPosition)
                {
                    // target is a copy, so only the effect's height changes, not the bullet's aim.
                    target.y = OverrideEffectOnSetYPositionValue;
                }
                effer.transform.position = target;
            }
        }
    }

    /// <summary>
    /// Call once per firing, before any setTarget. owner must not be null because its components
    /// are read without a check; bulletNr only reaches movement handlers that implement
    /// IBulletOfGroup.
    /// </summary>
    public void init(float speed,float bulletForce, float damage,DamageType type, GameObject owner, int bulletNr=0, WeaponIds bulletWeaponId=WeaponIds.NOT_SET, bool DoNotPlaySpawnSound=false)
    {
        // Resets the lifetime clock here too, since init may run after OnEnable in the same frame.
        _timestamp = UnityEngine.Time.time;
        _movementHandler = GetComponent<MovementHandler>();
        _movementHandler.speed = speed;
        this.damage= damage;
        BulletForce = bulletForce;
        _damageType = type;
        _owner = owner;
        //Get reaction component
        _hitReaction = GetComponent<BulletHitReaction>();

        var selfExploder = GetComponent<SelfExploder>();

        EliteEnemyHandler eliteEnemyHandler = owner.GetComponent<EliteEnemyHandler>();

        if(eliteEnemyHandler)
        {
            // Multiplies the current scale; reset restores startScale, and without it repeated
            // init calls on a pooled bullet compound the scale.
            transform.localScale *= eliteEnemyHandler.ScaleModifier;
        }

        if (selfExploder)
        {
            //Assign owner
            selfExploder.assignOwner(_owner);
        }

        // Recorded after any scaling and before the bullet moves, as the origin for range and fade
        // distances.
        StartPosition = transform.position;

        if(_movementHandler is IBulletOfGroup group)
        {
            group.SetNumber(bulletNr);
        }
        weaponId = bulletWeaponId;

        // The spawn sound is skipped when no audio source or clips are set.
        if (BulletSpawnAudioSourceAndClipsToPlay.AudioSourceRef != null &&
            BulletSpawnAudioSourceAndClipsToPlay.AudioClipsRef.Length > 0)
        {
            AudioSourceAndClips.PlaySound(BulletSpawnAudioSourceAndClipsToPlay, ref nextBulletSpawnSoundId,
                ref LastBulletSpawnSoundId);
        }
    }

    /// <summary>
    /// Restores only the scale; fade colours are restored separately in destroyBullet.
    /// </summary>
    public void reset()
    {
        transform.localScale = startScale;
    }

    public virtual DamageType getDmgType()
    {
        return _damageType;
    }

    public virtual GameObject getOwner()
    {
        return _owner;
    }

    /// <summary>
    /// Default lets the bullet pass through when removeOnHit is false; subclasses can override.
    /// </summary>
    protected virtual bool shouldPenetrate()
    {
        return !removeOnHit;
    }

    /// <summary>
    /// Default never ricochets; a subclass returning true makes a dropped bullet look for a new
    /// target instead of being retired.
    /// </summary>
    protected virtual bool shouldRicochet()
    {
        return false;
    }

    /// <summary>
    /// Multiplier on damage for a given target; results above 1.1 also turn a default hit critical
    /// in collidedWith.
    /// </summary>
    protected virtual float getDmgModifier(GameObject target)
    {
        return 1;
    }

    private void showHitFx()
    {
        if (_hitFx)
        {
            _hitFx.gameObject.transform.position = transform.position;
            // Rewinds the shared effect so a second hit replays it from the start at the new
            // position.
            _hitFx.time = 0;
            _hitFx.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Retires the bullet to its pool by deactivating it; effects are spawned afterwards at its
    /// last position.
    /// </summary>
    private void destroyBullet(bool hitFx)
    {
        // Restores faded alpha first so the reused bullet is visible next time.
        ResetAlphaBlendingValues();

        gameObject.SetActive(false);
        TrailRenderer trail = GetComponent<TrailRenderer>();
        if (trail != null)
        {
            // Clears the trail so a reused bullet does not draw a streak from its old position.
            trail.Clear();
        }

        if (effectAfterDestroyingBullet != PoolIds.POOLED_UNNASSIGNED)
        {
            var effer = ListConfig<PoolSpecs, PoolIds>.getFromPool(effectAfterDestroyingBullet);
            if (effer)
            {
                effer.transform.position = transform.position;
                effer.SetActive(true);

                // Only the burning-area effect from an elite owner gets elite modifiers; the owner
                // is null-checked because it may have been destroyed.
                if(effectAfterDestroyingBullet == PoolIds.POOLED_BURNING_AREA && _owner != null && _owner.GetComponent<EliteEnemyHandler>())
                {
                    var areaDamage = effer.GetComponent<AreaDamage>();
                    areaDamage.ApplyEliteModifiers();
                }
            }
        }

        // Listeners receive the bullet object after it is already inactive.
        if (OnDestroyAction != null)
            OnDestroyAction(gameObject);
        if (hitFx) showHitFx();
    }

    /// <summary>
    /// Resolves one contact: damage first, then whether the bullet continues, then the effect and
    /// sound. Matching HealthType counts as friendly and takes no damage.
    /// </summary>
    protected virtual void collidedWith(GameObject obj)
    {
        bool shouldPlayHitSound = true;
        //Health system
        HealthType targetType = HealthType.TYPE_NONE;
        HealthHandler healthHandler = obj.GetComponent<HealthHandler>();

        if (healthHandler)
        {
            targetType = healthHandler.type;
            if (targetType != type) //check friendly fire
            {
                //Setting movement target to null because may continue unnecessary movement (e.g. spider and her leaving shoots). But that perhaps did something else.
                _movementHandler.setTarget((GameObject)null);
                
                float dmgModifier = getDmgModifier(obj);
                // Only a default hit is promoted to critical; the field keeps the new type for
                // this bullet's later hits.
                if (dmgModifier>1.1f && _damageType == DamageType.TYPE_DEFAULT)
                {
                    _damageType = DamageType.TYPE_CRITICAL;
                }

                if (!healthHandler.isDead())
                {
                    // Force is clamped to at least 1, and the assignment stays on this bullet for
                    // later hits.
                    if (BulletForce<1)
                    {
                        BulletForce = 1;
                    }

                    // Another living-target hit by any bullet within 0.5 s also drops force to 1.
                    if (Time.time- bulletForceTimeStamp < timeWithoutForce)
                    {
                        BulletForce = 1;
                    }

                    if (!noDirectDamage)
                    {
                        // Skips the owner's own HealthHandler; an ownerless bullet can hit
                        // anything of another type.
                        if (_owner == null || healthHandler.gameObject != _owner)
                        {
                            // Knockback is the bullet's forward direction times force times 500,
                            // e.g. force 1 gives 500 units along forward; damage 10 with modifier
                            // 1.5 deals 15.
                            healthHandler.getHit(transform.forward*BulletForce*500,(float) damage*dmgModifier, _damageType, _owner==null?null:_owner.gameObject, isDamageFromGear, "", weaponId);

                            if (IndirectRangeDamage)
                            {
                                List<ObjectInfo> objectsInArea =
                                    LevelInfo.Instance.getObjectsInArea(transform.position, IndirectRangeDamageRadius, null);
                                for (int i = 0; i < objectsInArea.Count; i++)
                                {
                                    // Splash hits every listed type in the radius except the
                                    // direct target, e.g. damage 10, modifier 1.5 and 20 percent
                                    // give 3 each, always as critical, pushed away from the
                                    // bullet.
                                    if(objectsInArea[i].healthHandler && objectsInArea[i].healthHandler!= healthHandler && Utils.isInArray(objectsInArea[i].healthHandler.type, IndirectRangeDamageTypes))
                                    {
                                        Vector3 DirectionVector = (objectsInArea[i].obj.transform.position - transform.position).normalized;
                                        objectsInArea[i].healthHandler.getHit(DirectionVector * 500, damage * dmgModifier*(IndirectRangeDamagePercent/100.0f), DamageType.TYPE_CRITICAL, _owner==null?null:_owner.gameObject);
                                    }
                                }
                            }
                        }
                    }
                    // Updated for every living hit, including when noDirectDamage or the owner
                    // check skipped damage.
                    bulletForceTimeStamp = Time.time;

                    // When the target reports it plays its own bullet hit sound, the bullet's
                    // sound plays only if PlayHitSoundOnEnemiesHitToo is set.
                    if (healthHandler.playBulletHitSound())
                        shouldPlayHitSound = PlayHitSoundOnEnemiesHitToo;
                }

                //Hit reaction
                if (_hitReaction)
                {
                    if (_owner)
                    {
                        // Notifies the owner's AttackHandler on any non-friendly hit with a
                        // reaction component, dead targets included.
                        AttackHandler attackHandler = _owner.GetComponent<AttackHandler>();
                        if (attackHandler)
                        {
                            attackHandler.enemyHit();
                        }
                    }

                    _hitReaction.react(obj.gameObject);
                }
            }
        }
        else
        {
            // Objects without health still get the hit reaction, but never the owner notification.
            if (_hitReaction)
            {
                _hitReaction.react(obj.gameObject);
            }
        }

        //Determine penetration
        bool shouldHitFx = true;
        bool drop = false;

        // Other bullets and friendly targets are passed through with no hit effect.
        if (obj.CompareTag("Bullet"))
        {
            drop = false;
            shouldHitFx = false;
        }
        else if (healthHandler && targetType==type)
        {
            drop = false;
            shouldHitFx = false;
        }
        else if (shouldPenetrate())
        {
            // A penetrating bullet still stops on objects without health unless
            // penetrateNonAliveObjects is set.
            if (!healthHandler && !penetrateNonAliveObjects)
            {
                drop = true;
            }
            else
                drop = false;
        }
        else
        {
            drop = true;
        }

        //Hit fx
        if (shouldHitFx || (drop && showHitFxOnDestroy))
        {
            showHitFx();
        }
        
        if (drop)
        {
            if (shouldRicochet())
            {
                GameObject enemyNear = null;
                // Searches a fixed radius of 5 around the impact.
                LevelInfo.Instance.getObjectsInArea(transform.position, 5, _enemiesInRangeList);
                for (int i = 0; enemyNear == null && i < _enemiesInRangeList.Count; i++)
                {
                    if (_enemiesInRangeList[i].healthHandler
                        && _enemiesInRangeList[i].healthHandler.type == HealthType.TYPE_HOSTILE)
                    {
                        // Skips enemies within about 1.41 units (squared distance 2), which would
                        // include the one just hit.
                        if ((_enemiesInRangeList[i].obj.transform.position - transform.position).sqrMagnitude > 2)
                        {
                            enemyNear = _enemiesInRangeList[i].obj;
                        }
                    }
                }

                if (enemyNear)
                {
                    _movementHandler.setTarget(enemyNear);
                }
                else
                {
                    //Shoot in random direction until a new enemy is found
                    Vector3 target =  Quaternion.AngleAxis(Random.Range(-90, 90), UnityEngine.Vector3.up) * transform.forward;
                    target = transform.position + target;
                    _movementHandler.setTarget(target);           
                }        
            }
            else
            {
                destroyBullet(false);
            }

            // Hit sounds only play for contacts that stop or redirect the bullet.
            if (shouldPlayHitSound)
            {
                bool PlaySoundOnAim = false;
                switch (BulletHitPlayedOnMode)
                {
                    case AudioPlayOnMode.ALL_OBJECTS:
                        PlaySoundOnAim = true;
                        break;
                    // NON_ALIVE plays only on objects without a HealthHandler; the character modes
                    // below play only on objects with one.
                    case AudioPlayOnMode.NON_ALIVE:
                        if (healthHandler == null)
                        {
                            PlaySoundOnAim = true;
                        }

                        break;
                    case AudioPlayOnMode.PLAYER:
                        if (healthHandler != null)
                        {
                            PlaySoundOnAim = true;
                        }

                        break;
                    case AudioPlayOnMode.NPC:
                        if (healthHandler != null)
                        {
                            PlaySoundOnAim = true;
                        }

                        break;
                    case AudioPlayOnMode.ALL_CHARACTERS:
                        if (healthHandler != null)
                        {
                            PlaySoundOnAim = true;
                        }

                        break;
                    default:
                        // An unlisted mode throws here, after the bullet has already been retired
                        // or redirected.
                        throw new ArgumentOutOfRangeException();
                }

                if (PlaySoundOnAim)
                {
                    AudioManager.Instance.playSoundAtPosition(hitSound, gameObject.transform.position,
                        7.5f, 40f);
                }

            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Damage and drop handling run before the ground effect, so the ground effect can appear
        // even when the bullet was just retired.
        collidedWith(other.gameObject);

        // Ground marks are skipped for objects named with Player or tagged with Enemy or Objective
        // Indicator, matched as substrings.
        if (effectAfterBulletOnGround != PoolIds.POOLED_UNNASSIGNED&&
            !other.gameObject.name.Contains("Player")&&
            !other.gameObject.tag.Contains("Enemy")&&
            !other.gameObject.tag.Contains("Objective Indicator"))
        {
            Vector3 posOfBulletCollider = other.gameObject.transform.position;
            // The mark is placed at the hit object's position flattened to ground height, not at
            // the bullet.
            posOfBulletCollider.y = 0f;
            // Roughly a one-in-ten chance per qualifying hit, and only after Start has grown the
            // pool.
            if (Random.Range(0f, 10f) > 9f && isPoolCreated)
            {
                var INSTANTIATEDeffectAfterBulletOnGround = ListConfig<PoolSpecs, PoolIds>.getFromPool(effectAfterBulletOnGround);
                INSTANTIATEDeffectAfterBulletOnGround.SetActive(true);
                INSTANTIATEDeffectAfterBulletOnGround.transform.localPosition = posOfBulletCollider;
                // Rotated -90 degrees about X, turning the effect to lie along the ground.
                INSTANTIATEDeffectAfterBulletOnGround.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            }

        }
    }

    private void OnCollisionEnter(Collision other)
    {
        collidedWith(other.gameObject);
    }

    /// <summary>
    /// Static bullets keep damaging while contact lasts, at most once per fireRate seconds, e.g.
    /// 0.25 gives up to four hits a second.
    /// </summary>
    private void OnCollisionStay(Collision other)
    {
        if (staticBullet && lastFire < UnityEngine.Time.time - fireRate)
        {
                lastFire = UnityEngine.Time.time;
                collidedWith(other.gameObject);
        }
            
    }

    /// <summary>
    /// Same rate limit as OnCollisionStay, sharing lastFire, so trigger and collision contacts
    /// together still tick at most once per fireRate.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (staticBullet && lastFire < UnityEngine.Time.time - fireRate)
        {
            lastFire = UnityEngine.Time.time; 
            collidedWith(other.gameObject);
        }

    }
}
