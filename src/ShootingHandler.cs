/*
 * Fires ranged attacks for any AttackHandler that shoots pooled bullets. equipWeapon and reset
 * copy the weapon spec into local fields. delayedAttack checks ammo and then calls createBullet,
 * which starts one createSingleBullet coroutine per bullet; each coroutine takes a pooled bullet,
 * places it, sets its damage and picks an aim point with spread. Update advances the reload timer,
 * the reload and targeting indicators, and auto-reload. isPlayerAmmoSystemAvailable switches
 * between the local _ammo counter with the animator reload flag and an AmmoHandler component.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//used for enemys and player
public class ShootingHandler : AttackHandler
{
    /// <summary>
    /// When bulletSpawns is non-empty, findBulletSpawnPosition overwrites this before each bullet.
    /// equipWeapon also parents the muzzle flash instance to it.
    /// </summary>
    [Tooltip("Optional spawn position for the bullets. By default bullets will be fired in front of the object this script is assiged to.")]
    public Transform bulletSpawn;

    /// <summary>
    /// Used only when a target exists and is closer than 3 units (see setSpawnPositionToBullet).
    /// </summary>
    [Tooltip("Optional spawn position for the bullets for short distanse. By default bullets will be fired in front of the object this script is assiged to.")]
    public Transform bulletSpawnShort;

    /// <summary>
    /// The default of -1 disables auto-reload, because Update requires a positive value. The
    /// half-clip test uses integer division: with clipSize 31 the limit is 15, so reload starts at
    /// 14 rounds or fewer.
    /// </summary>
    [Tooltip("If clip < 50% and time since last attack is longer than this, reload")]
    public float autoReloadAfterSeconds = -1;

    /// <summary>
    /// Walked round-robin by findBulletSpawnPosition, one spawn per bullet.
    /// </summary>
    [Tooltip("For multiple bullet spawns, changed with every shot.")]
    public Transform[] bulletSpawns;

    public Transform FlamethrowerViewfinder;

    /// <summary>
    /// Shows reload progress while reloading, and the fraction of the clip left otherwise.
    /// </summary>
    [Tooltip("Optional. Must be filled image")]
    public Image reloadIndicator;
    public GameObject reloadIndicatorBase;

    [Tooltip("Optional. An indicator to show under the target enemy")]
    public GameObject targetingIndicatorPrefab;

    /// <summary>
    /// Takes effect only while the current target has a Collider.
    /// </summary>
    [Tooltip("Shoot in the direction our barrel is pointing instead of setting our target as bullet target")]
    public bool shootForward;

    /// <summary>
    /// Looked up in Start only when isPlayerAmmoSystemAvailable is set, so it stays null otherwise.
    /// </summary>
    public AmmoHandler AmmoHandler { get; protected set; }
    public bool isPlayerAmmoSystemAvailable;

    public bool isDamageFromGear;

    private bool bigRecoilActive;

    /// <summary>
    /// Set true in createSingleBullet once the consecutive shot count reaches maxSegmentsAtATime.
    /// Nothing in this class sets it back to false.
    /// </summary>
    protected bool BigRecoilActive
    {
        get => bigRecoilActive;
        set => bigRecoilActive = value;
    }

    //only when _isWeaponWithMuzzleFlash == true
    private bool _isWeaponWithMuzzleFlash;
    /// <summary>
    /// Instantiated in equipWeapon, shown for _weaponMuzzleFlashTime after each shot, then hidden
    /// by hideMuzzleFlash.
    /// </summary>
    private GameObject _weaponMuzzleFlash;
    public string _weaponMuzzleFlashPath;
    public float _weaponMuzzleFlashTime;
    public Vector3 _weaponMuzzleFlashRotation;


    /// <summary>
    /// Distance bounds used by playAttackSound when EnableAudioAttenuationOnPlayerDistance is on.
    /// </summary>
    public float AttenuationVolumeRangeMin = 1f;
    public float AttenuationVolumeRangeMax = 13f;
    [Space(4)]
    [Header("Audio Attenuation on Player Distance")]
    public bool EnableAudioAttenuationOnPlayerDistance = false;

    public AudioSource clipInSoundAudioSource;
    public AudioSource reloadSoundAudioSource;

    protected bool _isReloading;
    protected int _ammo;
    private float _bulletForce;
    /// <summary>
    /// Time.time when the current reload began; reset sets it to -1.
    /// </summary>
    private float _reloadStamp;
    protected WeaponsAttributes _spreadOfFire;

    protected float _reloadTime;
    private static readonly int Fire = Animator.StringToHash("Fire");

    /// <summary>
    /// Index into bulletSpawns for the next bullet; it wraps to 0 after the last entry.
    /// </summary>
    private int _bulletSpawnIndex;
    protected int _nrOfBullets;
    private Coroutine _playClipInSoundCoroutine;
    private GameObject _targetingIndicator;
    private Collider _targetCollider;
    private GameObject _previousTarget;
    /// <summary>
    /// Vector3.zero means no position target. A point exactly at the world origin is therefore
    /// never used as an aim point.
    /// </summary>
    protected Vector3 _attackTargetPosition;
    private AISoundSource _aiSoundSource;
    /// <summary>
    /// Limits AI sound generation to once per second, however many bullets are fired.
    /// </summary>
    private float _nextSoundSourceTimeStamp;

    /// <summary>
    /// Set by the mission's evacuation event. Nothing here clears it, so the targeting indicator
    /// stays hidden from then on.
    /// </summary>
    private bool _evacuationHasStarted;
    private HealthHandler _healthHandler;

    public Transform turret;

    protected override void Start()
    {
        _aiSoundSource = GetComponent<AISoundSource>();
        _healthHandler = GetComponent<HealthHandler>();
        if (isPlayerAmmoSystemAvailable) AmmoHandler = GetComponent<AmmoHandler>();

        base.Start();

        if (_specs.isMeleeAttack)
        {
            Debug.LogError("Assigned a melee attack for a ranged attack handler!");
        }

        if (targetingIndicatorPrefab)
        {
            // The indicator is created unparented and starts hidden; Update moves it to the
            // current target and shows it.
            _targetingIndicator = Instantiate(targetingIndicatorPrefab);
            _targetingIndicator.SetActive(false);
        }
        _bulletSpawnIndex = 0;
    }

    /// <summary>
    /// Refills the clip from the current spec and cancels any reload and clip-in sound loop. When
    /// _specs is null, only the reload state is cleared.
    /// </summary>
    public override void reset()
    {
        base.reset();

        if (_specs != null)
        {
            _ammo = _specs.clipSize;
            _bulletForce = _specs.bulletForce;
            _nrOfBullets = _specs.nrOfBullets;
            _spreadOfFire = _specs.spreadOfFire;

            _isWeaponWithMuzzleFlash = _specs.isWeaponWithMuzzleFlash;
            _weaponMuzzleFlashPath = _specs.muzzleFlashPath;
            _weaponMuzzleFlashTime = _specs.muzzleFlashTime;
            _weaponMuzzleFlashRotation = _specs.muzzleFlashRotation;
        }

        if (reloadIndicator)
        {
            reloadIndicator.fillAmount = 1;
        }

        _reloadStamp = -1;
        _isReloading = false;
        if (_playClipInSoundCoroutine != null)
        {
            StopCoroutine(_playClipInSoundCoroutine);
            _playClipInSoundCoroutine = null;
        }
    }

    /// <summary>
    /// Places the indicator at the bottom centre of the target's collider and sizes it from the
    /// smaller of its x and y extents. Bounds 3 by 1.5 give 1.5 / 7.5 = 0.2, which is also the size
    /// used when there is no collider. On a new target it starts at twice that size and shrinks to
    /// it over 0.5 s.
    /// </summary>
    private void setTargetingIndicator(GameObject target, Collider targetCollider)
    {
        var scale = 0.2f;
        _targetingIndicator.SetActive(true);
        var position = target.transform.position;
        if (targetCollider)
        {
            position = targetCollider.bounds.center + Vector3.down * targetCollider.bounds.extents.y;
            scale = (Mathf.Min(targetCollider.bounds.size.x, targetCollider.bounds.size.y)) / 7.5f;
        }

        _targetingIndicator.transform.position = position;
        if (_previousTarget != target)
        {
            _previousTarget = target;
            _targetingIndicator.transform.localScale = Vector3.one * scale * 2;
            _targetingIndicator.transform.DOScale(scale, 0.5f).SetEase(Ease.OutExpo);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (_isReloading)
        {
            if (reloadIndicator)
            {
                // With a reload time of 2 s and 1 s elapsed, the fill is 0.5.
                reloadIndicator.fillAmount = Mathf.Clamp((Time.time - _reloadStamp) / _reloadTime, 0f, 1f);
            }

            if (Time.time - _reloadStamp > _reloadTime)
            {
                weaponReloaded();
            }
        }
        else
        {
            if (reloadIndicator)
            {
                // With 15 of 30 rounds left, the fill is 0.5.
                reloadIndicator.fillAmount = Mathf.Clamp((float)_ammo / _specs.clipSize, 0f, 1f);
            }
        }

        if (_targetingIndicator)
        {
            if (!_evacuationHasStarted)
            {
                if (_attackTarget != null)
                {
                    setTargetingIndicator(_attackTarget, _targetCollider);
                }
                else
                {
                    // Forgetting a deactivated target lets the pop-in animation play again if the
                    // same object becomes the target after being reactivated.
                    if (_previousTarget && !_previousTarget.activeSelf)
                    {
                        _previousTarget = null;
                    }

                    _targetingIndicator.SetActive(false);
                }
            }
            else
            {
                _targetingIndicator.SetActive(false);
            }
        }

        // This is measured from the last attack, and only once an attack has happened
        // (_attackStamp > 0).
        if (!_isReloading && autoReloadAfterSeconds > 0 && _attackStamp > 0 &&
            Time.time - _attackStamp > autoReloadAfterSeconds &&
            _ammo < _specs.clipSize / 2)
        {
            startReload();
        }
    }

    public override void setTarget(GameObject target)
    {
        // Clearing the position target lets an object target take priority in createSingleBullet.
        _attackTargetPosition = Vector3.zero;
        base.setTarget(target);
        if (target != null)
        {
            _targetCollider = target.GetComponent<Collider>();
        }
        else
        {
            _targetCollider = null;
            if (_targetingIndicator != null)
            {
                _targetingIndicator.SetActive(false);
            }
        }
    }

    public void setTarget(Vector3 target)
    {
        // Must come first: setTarget(null) also zeroes _attackTargetPosition, so the position is
        // assigned afterwards.
        setTarget(null);
        _attackTargetPosition = target;
    }

    /// <summary>
    /// The attack sound is silent during a reload. Volume is a ratio of squared distances. With max
    /// 13 and min 1, a=169 and b=1. At 5 units c=25, giving 144/169, about 0.85. Beyond 13 units
    /// the value clamps to 1/169.
    /// </summary>
    protected override void playAttackSound(bool Attenuation = false, float AttenuationPercentage = 1f)
    {
        if (_isReloading)
        {
            return;
        }

        if (EnableAudioAttenuationOnPlayerDistance)
        {
            float a = AttenuationVolumeRangeMax * AttenuationVolumeRangeMax;
            float b = AttenuationVolumeRangeMin * AttenuationVolumeRangeMin;
            float c = (transform.position - LevelController.Instance.player.transform.position).sqrMagnitude;
            float d = Mathf.Clamp(a - c, b, a) / a;
            base.playAttackSound(true, d);
            return;
        }
        base.playAttackSound();
    }

    public override void equipWeapon(WeaponSpecs specs)
    {
        base.equipWeapon(specs);

        // Creates the bullet pool for this weapon the first time it is equipped, sized from
        // initialPoolSize, so getFromPool has bullets to hand out.
        if (!ListConfig<WeaponSpecs, WeaponIds>.PoolExists(specs))
        {
            specs.poolSize = specs.initialPoolSize;
            ListConfig<WeaponSpecs, WeaponIds>.AddNewElementsToPool(specs);
        }

        _isReloading = false;
        if (_playClipInSoundCoroutine != null)
        {
            StopCoroutine(_playClipInSoundCoroutine);
            _playClipInSoundCoroutine = null;
        }

        if (reloadIndicatorBase && !isPlayerAmmoSystemAvailable)
        {
            reloadIndicatorBase.SetActive(true);
        }

        _bulletForce = specs.bulletForce;
        _spreadOfFire = specs.spreadOfFire;
        _nrOfBullets = _specs.nrOfBullets;
        _ammo = specs.clipSize;

        _isWeaponWithMuzzleFlash = _specs.isWeaponWithMuzzleFlash;

        if (_isWeaponWithMuzzleFlash)
        {
            _weaponMuzzleFlashPath = _specs.muzzleFlashPath;
            _weaponMuzzleFlashTime = _specs.muzzleFlashTime;
            _weaponMuzzleFlashRotation = _specs.muzzleFlashRotation;

            // Each equip instantiates a new flash as a child of bulletSpawn. Its local position
            // and rotation are then set from the spec.
            _weaponMuzzleFlash = Instantiate(Resources.Load(_weaponMuzzleFlashPath),
                                new Vector3(0f, 0f, 0f), Quaternion.Euler(Vector3.zero),
                                bulletSpawn) as GameObject;

            _weaponMuzzleFlash.transform.localPosition = Vector3.zero;
            _weaponMuzzleFlash.transform.localRotation = Quaternion.Euler(_weaponMuzzleFlashRotation);
        }
        if (AmmoHandler && isPlayerAmmoSystemAvailable) AmmoHandler.Initialization(specs);
    }

    public bool isReloading()
    {
        return _isReloading;
    }

    /// <summary>
    /// Only usable when AmmoHandler was found in Start.
    /// </summary>
    public bool isMagEmpty() => AmmoHandler.IsMagEmpty;

    /// <summary>
    /// startReload reads this once, so overrides change the duration of each later reload.
    /// </summary>
    public virtual float getReloadTime()
    {
        return _specs.reloadTime;
    }

    private void weaponReloaded()
    {
        _isReloading = false;
        _ammo = _specs.clipSize;
        // Backdates the last attack by one firerate interval. The auto-reload timer in Update also
        // measures from this stamp.
        _attackStamp = Time.time - _specs.firerate;

        if (reloadIndicatorBase && !isPlayerAmmoSystemAvailable)
        {
            reloadIndicatorBase.SetActive(true);
        }

        if (!isPlayerAmmoSystemAvailable)
        {
            _animator.SetBool("isReloading", false);
        }


        if (_playClipInSoundCoroutine != null)
        {
            StopCoroutine(_playClipInSoundCoroutine);
        }

        // The switch sound plays only while the owner has a HealthHandler and is alive.
        if (reloadSoundAudioSource != null && _healthHandler && !_healthHandler.isDead())
        {
            reloadSoundAudioSource.PlayOneShot(_specs.ingameSwitchToSound);
        }
    }

    /// <summary>
    /// Reports not attacking during a local reload, and during an AmmoHandler reload in player-ammo
    /// mode.
    /// </summary>
    public override bool isAttacking()
    {
        if (_isReloading)
        {
            return false;
        }

        return isPlayerAmmoSystemAvailable && AmmoHandler.IsReloading
            ? false :
            base.isAttacking();
    }

    /// <summary>
    /// Empties the clip and starts the timer that Update completes. With instantReload the stamp is
    /// backdated by the full reload time, so the reload finishes on the next frame in which time
    /// has advanced.
    /// </summary>
    public virtual void startReload(bool instantReload = false)
    {
        _ammo = 0;
        _isReloading = true;
        _reloadTime = getReloadTime();
        _reloadStamp = instantReload ? Time.time - _reloadTime : Time.time;

        if (reloadIndicatorBase && !isPlayerAmmoSystemAvailable)
        {
            reloadIndicatorBase.SetActive(true);
        }

        if (!isPlayerAmmoSystemAvailable)
        {
            _animator.SetBool("isReloading", true);
        }

        if (clipInSoundAudioSource != null)
        {
            _playClipInSoundCoroutine = StartCoroutine(playClipInSound());
        }
    }

    /// <summary>
    /// Plays the clip-in sound every perSegmentReloadTime seconds until the owner dies or the
    /// coroutine is stopped. Without a HealthHandler it ends before playing anything.
    /// </summary>
    private IEnumerator playClipInSound()
    {
        while (_healthHandler && !_healthHandler.isDead())
        {
            clipInSoundAudioSource.PlayOneShot(_specs.ingameClipInSound);
            yield return new WaitForSeconds(_specs.perSegmentReloadTime);
        }
    }

    protected virtual float getDamageModifier()
    {
        return dmgModifier;
    }

    /// <summary>
    /// All bullets of one shot share the target distance measured now. With fireWithDelay each
    /// bullet waits a random time of up to half the firerate.
    /// </summary>
    protected virtual void createBullet()
    {
        if (_aiSoundSource && _specs.soundSourceDistance > 0 && Time.time >= _nextSoundSourceTimeStamp)
        {
            _nextSoundSourceTimeStamp = Time.time + 1.0f;
            _aiSoundSource.GenerateAISoundSource(transform.position, _specs.soundSourceDistance);
        }

        for (int i = 0; i < _nrOfBullets; i++)
        {
            var delay = _specs.fireWithDelay ? Random.Range(0, _specs.firerate / 2) : 0;
            StartCoroutine(createSingleBullet(getDistanceToTarget(), i, delay));
        }
    }

    protected IEnumerator createSingleBullet(float distance, int i, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);
        // A bullet whose delay outlasts the burst is dropped before it leaves the pool.
        if (_fireBurstHasEnded)
        {
            yield break;
        }

        setForwardTargetIfNull();

        findBulletSpawnPosition();

        GameObject bullet = ListConfig<WeaponSpecs, WeaponIds>.getFromPool(_specs.id);
        setSpawnPositionToBullet(distance, bullet);
        bullet.SetActive(true);

        var dmg = getDamage();
        DamageType type = _specs.damageType;
        dmg *= getDamageModifier();
        var skills = GameData.Instance.getSkills();
        BulletHandler bh;
        if (isPlayerAmmoSystemAvailable)
        {
            int consequentShotNumber = AmmoHandler.GetConsequentShotNumber();
            // The power-shot bonus grows with the consecutive shot count. A skill value of 10 on
            // the third shot gives 0.1 × 3 = 0.3, so damage is multiplied by 1.3.
            float powerShotSkillUpgradeValue = GameData.Instance.getSelectedCharacterSkillValue(skills.PowerShotUpgrade) / 100.0f
                                               * consequentShotNumber;
            dmg *= 1.0f + powerShotSkillUpgradeValue;

            if (consequentShotNumber == _specs.maxSegmentsAtATime)
            {
                BigRecoilActive = true;
            }
        }

        bh = SpawnedEnemyHandlerBullet(dmg, _bulletForce, bullet, type, i, _specs.id);
        //Make sure bullet speed matches the firerate.
        bh.fireRate = _specs.firerate;
        if (bh.type == HealthType.TYPE_FRIENDLY && bh.MovementHandler is LinearMovementHandler)
        {
            bh.MaxRange = _specs.range;
        }

        bh.isDamageFromGear = isDamageFromGear;
        // Aim priority: forward fire at the collider's distance and height, then a position
        // target, then the object target (unless the name contains "Player"), then the player
        // hook.
        if (shootForward && _targetCollider)
        {
            var target = rotatedTransform.position + rotatedTransform.forward *
                (_targetCollider.bounds.center - rotatedTransform.position).magnitude;
            target.y = _targetCollider.bounds.center.y;
            bh.setTarget(target);
        }
        else if (_attackTargetPosition != Vector3.zero)
        {
            var position = _attackTargetPosition;
            var bulletSpread = Vector3.zero;
            // bulletSpread is the backward vector (forward × -10) turned by a random yaw within
            // ±dispersion. Subtracting it moves the aim point 10 units past the target along the
            // turned direction.
            if (_specs.dispersion > 0f)
            {
                var dispersion = Random.Range(_specs.dispersion * -1, _specs.dispersion);
                bulletSpread = Quaternion.Euler(0, dispersion, 0) * (transform.position - (transform.position + (turret != null ? turret.transform.forward : transform.forward) * 10));
            }
            if (_nrOfBullets > 1)
            {
                // Random spread for shotgun
                var rnd = _specs.id.Equals(WeaponIds.SHOTGUN) || _specs.id.Equals(WeaponIds.SHOTGUN_SHERIFF) ? Random.Range(0.75f, 1.25f) : 1;
                // Fans the pellets around the centre line. With 5 pellets, a spread value of 10
                // and rnd 1, the yaws are -20, -10, 0, 10 and 20 degrees.
                var spreadingVecTS = getRotatedVectorWithSpread(i, _nrOfBullets, rnd);

                spreadingVecTS += bulletSpread;

                position = _attackTargetPosition - spreadingVecTS;
                // The aim point keeps the target's height, so spread only moves it horizontally.
                position.y = _attackTargetPosition.y;
            }

            // Adding some spread to the Machine Gun
            else if (_specs.id.Equals(WeaponIds.MACHINE_GUN))
            {
                var machineGunOffset = Random.Range(-1.0f, 1.0f);
                // With a single bullet the yaw is the spread value times a random factor in [-1,
                // 1].
                var spreadingVecTS = getRotatedVectorWithSpread(i, _nrOfBullets, machineGunOffset);

                spreadingVecTS += bulletSpread;

                position = _attackTargetPosition - spreadingVecTS;
                position.y = _attackTargetPosition.y;
            }
            else
            {
                position = _attackTargetPosition - bulletSpread;
                position.y = _attackTargetPosition.y;
            }
            bh.setTarget(position);
        }
        else if (!name.Contains("Player"))
        {
            bh.setTarget(_attackTarget);
        }
        else
        {
            SetTargetForPlayerShoot(bh, i, _nrOfBullets);
        }

        // The local clip is charged per bullet, so a 5-pellet shot uses 5 rounds.
        if (!isPlayerAmmoSystemAvailable)
        {
            _ammo--;
        }

        if (attackCallback != null)
        {
            attackCallback();
        }

        if (_isWeaponWithMuzzleFlash)
        {
            if (_weaponMuzzleFlash != null)
            {
                if (_weaponMuzzleFlashTime > 0)
                {
                    var consequentShotNumber = AmmoHandler ? AmmoHandler.GetConsequentShotNumber() : 0;
                    if (_isWeaponWithMuzzleFlash && _specs.muzzleFlashScaleParicleStartSize)
                    {
                        // The flash grows with consecutive shots on an eased curve. With
                        // maxSegmentsAtATime 5 and shot 2, the ratio is 0.5 and the eased value is
                        // 1 - cos(π/4) ≈ 0.29. With sizes from 1 to 2 this gives about 1.29; shot
                        // 4 reaches the maximum.
                        var linearConsequentShotRatio = consequentShotNumber / (_specs.maxSegmentsAtATime - 1f);
                        var smoothStartConsequentShotRatio =
                            1 - Mathf.Cos(linearConsequentShotRatio * Mathf.PI * 0.5f);
                        var muzzleFlashParticleSizeScale = _specs.muzzleFlashMinParicleStartSize +
                                                           (_specs.muzzleFlashMaxParicleStartSize -
                                                            _specs.muzzleFlashMinParicleStartSize) *
                                                           smoothStartConsequentShotRatio;
                        turnOnMuzzleFlashShootEffect(true, muzzleFlashParticleSizeScale);
                    }
                    else
                    {
                        turnOnMuzzleFlashShootEffect();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the backward vector (turret or own forward × -10) turned by the yaw for bullet
    /// nrOfBullet. The spread is zero when no spreadOfFire is set. The parameter _nrOfBullets hides
    /// the field of the same name.
    /// </summary>
    protected Vector3 getRotatedVectorWithSpread(int nrOfBullet, int _nrOfBullets, float randomSpread = 1)
    {
        //getting rotated vector
        float spread = 0;
        if (_spreadOfFire != null)
        {
            if (_nrOfBullets > 1)
            {
                // With random option, each bullet spawns with random spread multiplier,
                // shotbun then should create half around ways, and frontal shots
                // with not pure spread should never be possible, because of the random spread.

                spread = randomSpread * nrOfBullet * _spreadOfFire.GetValue(currentAttackDuration)
                         - (((_nrOfBullets - 1) * _spreadOfFire.GetValue(currentAttackDuration)) * 0.5f);
            }
            else
            {
                spread = _spreadOfFire.GetValue(currentAttackDuration) * randomSpread;
            }
        }

        return Quaternion.Euler(0, spread, 0) * (transform.position - (transform.position + (turret != null ? turret.forward : transform.forward) * 10));
    }
    /// <summary>
    /// Same yaw calculation, but it turns the vector from this object to targetPosition instead of
    /// the fixed backward vector.
    /// </summary>
    protected Vector3 getRotatedVectorWithSpread(int nrOfBullet, int _nrOfBullets, float randomSpread, Vector3 targetPosition)
    {
        //getting rotated vector
        float spread = 0;
        if (_spreadOfFire != null)
        {
            if (_nrOfBullets > 1)
            {
                // With random option, each bullet spawns with random spread multiplier,
                // shotbun then should create half around ways, and frontal shots
                // with not pure spread should never be possible, because of the random spread.

                spread = randomSpread * nrOfBullet * _spreadOfFire.GetValue(currentAttackDuration)
                         - (((_nrOfBullets - 1) * _spreadOfFire.GetValue(currentAttackDuration)) * 0.5f);
            }
            else
            {
                spread = _spreadOfFire.GetValue(currentAttackDuration) * randomSpread;
            }
        }

        return Quaternion.Euler(0, spread, 0) * (targetPosition - transform.position);
    }

    /// <summary>
    /// Takes the next spawn in turn: with 3 spawns the order is 0, 1, 2, 0. The muzzle flash moves
    /// with the chosen spawn.
    /// </summary>
    private void findBulletSpawnPosition()
    {
        if (bulletSpawns.Length != 0)
        {
            bulletSpawn = bulletSpawns[_bulletSpawnIndex];

            if (_isWeaponWithMuzzleFlash)
            {
                _weaponMuzzleFlash.transform.position =
                    bulletSpawn.position;
            }

            // Next time use next one.
            _bulletSpawnIndex++;

            // Check if index is over array length. If yes, reset it back to 0.
            if (_bulletSpawnIndex > bulletSpawns.Length - 1)
            {
                _bulletSpawnIndex = 0;
            }
        }
    }

    /// <summary>
    /// Returns -1 when there is no target. That value sends setSpawnPositionToBullet to the normal
    /// spawn.
    /// </summary>
    protected float getDistanceToTarget()
    {
        float distance;
        if (_attackTarget)
        {
            distance = Vector3.Distance(transform.position, _attackTarget.GetComponent<Collider>().bounds.center);
        }
        else
        {
            distance = -1f;
        }

        return distance;
    }

    /// <summary>
    /// Flamethrower bullets start one unit behind bulletSpawn along the aim direction. Other
    /// bullets use the short spawn below 3 units and the normal spawn otherwise; without spawns
    /// they start one unit ahead of this object.
    /// </summary>
    private void setSpawnPositionToBullet(float distance, GameObject bullet)
    {
        if (_specs.id != WeaponIds.FLAMETHROWER)
        {
            if (distance >= 3 || bulletSpawnShort == null || distance == -1)
            {
                bullet.transform.position = bulletSpawn == null ? transform.position + (turret != null ? turret.forward : transform.forward) :
                    bulletSpawn.position;
            }
            // This option is when we are closer to our target then some treshhold defined by long/short bullets through creating two attach spawn points
            else
            {
                bullet.transform.position = bulletSpawnShort == null ? transform.position + (turret != null ? turret.forward : transform.forward) :
                    bulletSpawnShort.position;
            }
        }
        else
        {
            bullet.transform.position = bulletSpawn.position - (turret != null ? turret.forward : transform.forward);
        }

        bullet.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    /// <summary>
    /// Virtual hook that initialises the pooled bullet. Subclasses can change how bullets are set
    /// up.
    /// </summary>
    protected virtual BulletHandler SpawnedEnemyHandlerBullet(float dmg, float bulletForce, GameObject bullet, DamageType type,
        int number = 0, WeaponIds bulletWeaponId = WeaponIds.NOT_SET)
    {
        var skillBulletForce = bulletForce;
        var bhI = bullet.GetComponent<BulletHandler>();
        bhI.init(_specs.projectileSpeed, skillBulletForce, dmg, type, gameObject, number);
        return bhI;
    }
    /// <summary>
    /// Left empty here. It is reached for objects whose name contains "Player" when no position
    /// target is set.
    /// </summary>
    protected virtual void SetTargetForPlayerShoot(BulletHandler bh, int nrOfBullet, int _nrOfBullets)
    {

    }
    /// <summary>
    /// A variable scale is written as a constant particle start size. Particles that do not play on
    /// awake are started by hand. Each call starts its own hide timer.
    /// </summary>
    private void turnOnMuzzleFlashShootEffect(bool variableScale = false, float scale = 1f)
    {
        _weaponMuzzleFlash.SetActive(true);

        if (variableScale)
        {
            var scaleRatio = new ParticleSystem.MinMaxCurve
            {
                mode = ParticleSystemCurveMode.Constant,
                constant = scale
            };
            var particles = _weaponMuzzleFlash.GetComponent<ParticleSystem>();
            ParticleSystem.MainModule ma = particles.main;
            ma.startSize = scaleRatio;

            if (!ma.playOnAwake)
            {
                particles.Play();
            }
        }

        StartCoroutine(hideMuzzleFlash());
    }

    private IEnumerator hideMuzzleFlash()
    {
        yield return new WaitForSeconds(_weaponMuzzleFlashTime);

        _weaponMuzzleFlash.SetActive(false);
    }

    /// <summary>
    /// In local mode an empty clip starts a reload instead of firing. A clipSize of 0 never
    /// triggers one. In player-ammo mode an empty magazine simply skips the shot.
    /// </summary>
    public override IEnumerator delayedAttack()
    {
        yield return new WaitForSeconds(_contactDelay);
        if (!isPlayerAmmoSystemAvailable)
        {
            if (_ammo <= 0 && _specs.clipSize > 0)
            {
                if (!_isReloading)
                {
                    startReload();
                }
            }
            else
            {
                setForwardTargetIfNull();
                createBullet();
                if (!_isAttackStarted)
                {
                    attackStarted();
                }
            }
        }
        else
        {
            if (!AmmoHandler.IsMagEmpty)
            {
                setForwardTargetIfNull();
                createBullet();
                if (!_isAttackStarted)
                {
                    attackStarted();
                }
            }
        }
    }

    /// <summary>
    /// Triggers the Fire animation, and in player-ammo mode burns one ammo segment, but only when
    /// forcing fire while not reloading, with the burst still running and attacks allowed.
    /// </summary>
    public override void setForceFire(bool state)
    {
        base.setForceFire(state);
        if (state && !_fireBurstHasEnded && !preventAttacks && !_isReloading)
        {
            _animator.SetTrigger(Fire);
            if (isPlayerAmmoSystemAvailable)
            {
                AmmoHandler.BurnOneSegment();
            }
        }
    }

    protected void setForwardTargetIfNull()
    {
        if (_attackTarget == null)
        {
            // Aims at a point at full range ahead. This sets a position target, so
            // createSingleBullet takes the position branch.
            var position = transform.position + (turret != null ? turret.forward : transform.forward) * getRange();
            setTarget(position);
        }
    }

    private void Awake()
    {
        // Subscribes to the evacuation event for this object's lifetime; OnDestroy removes the
        // subscription.
        MissionController.Instance.EvacuationStartedAction += OnEvacuationStartedAction;
    }

    private void OnDestroy()
    {
        // Skips unsubscribing when the mission controller is already gone.
        if (MissionController.Instance != null)
            MissionController.Instance.EvacuationStartedAction -= OnEvacuationStartedAction;
    }

    private void OnEvacuationStartedAction()
    {
        _evacuationHasStarted = true;
    }
}
