/*
 * Drives the player's equipped weapon on top of ShootingHandler. equipWeapon spawns the weapon
 * model and applies skill-adjusted specs, and each shot picks its own sound, shell effect, aim
 * point and recoil push. Update decides each frame whether attacking is allowed and lets the base
 * class fire. Once firing stops, it ends the attack and stops any looped flamethrower sound. For
 * the MACHINE_GUN and BLACK_MALE_GUN ids, a warm-up bar replaces the ammo UI, and LateUpdate runs
 * a spin state machine that blocks attacks until the barrel reaches full speed and refills the
 * clip after it spins down. The low-health damage bonus, its aura and the kill-based cooldown
 * reduction come from character skill values read in Start.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(AmmoHandler))]
public class PlayerShootingHandler : ShootingHandler
{
    /// <summary>
    /// Animator parameter hashes computed once. IsFiring is set on the separate weaponAnimator,
    /// while WeaponType and IsGrounded go to the player's own Animator.
    /// </summary>
    private static readonly int IsFiring = Animator.StringToHash("isFiring");
    private static readonly int WeaponType = Animator.StringToHash("WeaponType");
    private static readonly int IsGrounded = Animator.StringToHash("isGrounded");
    /// <summary>
    /// Set from outside through setAllowAttack. When false, Update forces the base allowAttack off
    /// whatever the controls type or auto attack.
    /// </summary>
    private bool _allowAttack = true;

    /// <summary>
    /// Pitch range of the gattling loop sound. The loop starts at the point in this range that
    /// matches the current warm-up progress and tweens up to the maximum.
    /// </summary>
    private float _gattlingGunMinPitch = 0.7f;
    private float _gattlingGunMaxPitch = 1.0f;
    /// <summary>
    /// Index of the last clip picked by PlayRandomAudioClip, or -1 before any pick. One field
    /// serves every call, so shot sounds and shell sounds also avoid repeating each other's index.
    /// </summary>
    private int lastAudioClipIndex  = -1;

    [Header("PlayerShootingHandler")]
    // WEAPON INSTANTIATION
    public Transform weaponSpawnTransform;
    private GameObject _weaponModel;
    /// <summary>
    /// X component of the spawned model's local scale, read back through getWeaponGameObjectScale.
    /// </summary>
    private float _weaponModelScale;

    private HealthHandler _healthHandler;
    private PlayerController _playerController;
    private Rigidbody _playerRigidbody;
    /// <summary>
    /// When true, attacks stay allowed even under the stick-plus-attack-button control scheme.
    /// </summary>
    private bool _autoAttack;

    // AUDIO
    private bool isLongSound;
    private bool isWeaponSpawned;
    /// <summary>
    /// Set when the flamethrower start and loop sounds begin, and cleared by Update once firing
    /// stops, so the start clip plays only once per burst.
    /// </summary>
    private bool longSoundIsPlaying;

    private long lastShellDropTime = -1;

    /// <summary>
    /// Fraction of maxHealth below which the berserk bonus and aura apply; 0.3 means below 30 of
    /// 100 health.
    /// </summary>
    public float lowHealthLimit;
    public GameObject berserkAuraPrefab;
    private GameObject _berserkAura;

   
    /// <summary>
    /// Extra damage fraction at low health: the skill value divided by 100, so a value of 25
    /// becomes 0.25. Zero leaves the aura unspawned and adds no damage.
    /// </summary>
    private float passiveLowHealthDamageIncreaseValue = 0;

    private float soundPlayTimeStamp;
    private float fireTimeStamp;

    public Animator weaponAnimator;
    
    public float stackDecayTime;
    public int stackFirerateMaxStacks;

    /// <summary>
    /// Seconds to go from zero to full warm-up. MachineGunInit replaces this with a skill value and
    /// copies it into the cooldown time, so spin-up and spin-down take equally long unless
    /// reloading.
    /// </summary>
    private float _machineGunWarmUpTime = 1;
    private float _machineGunCooldownTime = 1;
    public HealthBar machineGunWarmUpBar;
    
    /// <summary>
    /// Set to 2 in Awake when the current mission prefers the selected character. It multiplies
    /// weapon damage and self-exploder damage.
    /// </summary>
    private float _weaponDamageModifier = 1;

    [Header("Audio Sources")]
    public AudioSource SingleShotAudioSourceToUse;
    public AudioSource BulletShellsAudioSourceToUse;
    public AudioSource LoopedWeaponStartEndAudioSource;
    public AudioSource LoopedWeaponLoopAudioSource;


    [Header("Machine Gun Gattling mechanism")]
    public AudioClip MachineGunGattlingLoopAudioClip;
    public AudioClip MachineGunGattlingStopAudioClip;
    public AudioSource MachineGunGattlingAudioSource;
    public AudioSource MachineGunGattlingLoopAudioSource;

    [Header("Tesla Gun mechanism audio")]
    public AudioClip TeslaWarmupAudioClip;
    public AudioClip TeslaLoopAudioClip;
    public AudioSource TeslaWarmupAudioSource;
    public AudioSource TeslaLoopAudioSource;
    private bool TeslaAudioLoopIsPlaying;

    /// <summary>
    /// Pitch tween toward _gattlingGunMaxPitch. It is cleared in its OnComplete and completed early
    /// when firing stops.
    /// </summary>
    private Tweener _gattlingGunPitchTween;
    private Tweener _gattlingGunPitchDown;
    
    private WeaponEffectHandler effectHandler;

    /// <summary>
    /// Optional particle system found under the weapon model. Each shell-ejecting shot emits one
    /// particle from it.
    /// </summary>
    private ParticleSystem shellEmmiter;
    
    /// <summary>
    /// Weapon id cast to int for the Animator, or -1 until a weapon is equipped. OnEnable uses it
    /// to restore the Animator parameters.
    /// </summary>
    private int playerAnimatorWeaponId  = -1;

    /// <summary>
    /// Filled from LevelController in Start. Each slot receives the kill reward in
    /// reduceCooldownForKilling.
    /// </summary>
    private SkillSlot[] _playerSkillSlots;
    private float _cooldownReductionForKillingTime;
    /// <summary>
    /// True when the selected character skill is locked. Bullets with a SelfExploder then get
    /// noDirectDamage cleared.
    /// </summary>
    private bool isTrial;

    private void Awake()
    {
        // Reads the active weapon id and the Animator before Start runs. The mission check
        // compares the mission's preferred character with the selected one; without a current
        // mission the modifier stays 1.
        base.Awake();
        weaponId = GameData.Instance.getActiveWeapon().id;
        animator = GetComponent<Animator>();
        
        Mission mission = GameData.Instance.GetCurrentMission();
        if (mission != null && mission.preferedCharacter == GameData.Instance.getSelectedCharacterId())
        {
            _weaponDamageModifier = 2;
        }
    }

    // Use this for initialization
    protected override void Start()
    {
        // Caches components, skill slots and skill-derived values. _healthHandler and
        // _playerController must be fetched before updateBerserkAuraStatus, which reads them.
        base.Start();
        _healthHandler = GetComponent<HealthHandler>();
        _playerController = GetComponent<PlayerController>();
        _playerRigidbody = GetComponent<Rigidbody>();
        _playerSkillSlots = LevelController.Instance.GetPlayerSkillSlots();

        PioneerSkills skills = GameData.Instance.getSkills();
        passiveLowHealthDamageIncreaseValue = GameData.Instance.getSelectedCharacterSkillValue(skills.LowHealthDamageIncreaseUpgrade) / 100f;
        if (passiveLowHealthDamageIncreaseValue > 0 && berserkAuraPrefab != null)
        {
            _berserkAura = Instantiate(berserkAuraPrefab, transform);
            updateBerserkAuraStatus();
        }

        // The kill reward is subscribed only when the skill value is positive, so without the
        // skill no handler runs on enemy deaths.
        _cooldownReductionForKillingTime = GameData.Instance.getSelectedCharacterSkillValue(skills.CooldownReductionForKillingUpgrade);
        if (_cooldownReductionForKillingTime > 0)
        {
            LevelController.Instance.onEnemyDeath += reduceCooldownForKilling;
        }

        // Both spin weapons share MachineGunInit. The BLACK_MALE_GUN path first restyles the
        // warm-up bar with the energy-weapon icon, an offset, a scale and a blue fill, which
        // MachineGunInit then caches as the colour to restore after reloading.
        if (_specs.id == WeaponIds.MACHINE_GUN)
        {
            MachineGunInit();
        }

        if (_specs.id == WeaponIds.BLACK_MALE_GUN)
        {
            machineGunWarmUpBar.SetAmmoIcon(GameData.Instance.getSkills().EnergyWeaponUpgrade.Icon);
            machineGunWarmUpBar.OffsetAmmoIcon(new Vector2(0.9f, -0.2f));
            machineGunWarmUpBar.ScaleAmmoIcon(0.8f);
            machineGunWarmUpBar.SetFillColor(new Color(0.08f, 0.55f, 0.96f));
            MachineGunInit();
        }
    }

    /// <summary>
    /// Handles LevelController.onEnemyDeath. Kills by gear, or by anything other than the level's
    /// player object, are ignored. Otherwise each skill slot gets the skill value through
    /// ChangeRegenerationValue, once per qualifying kill.
    /// </summary>
    private void reduceCooldownForKilling(GameObject enemy, GameObject attacker, string sourceId, bool isDamageFromGear)
    {
        if (isDamageFromGear || attacker != LevelController.Instance.player)
            return;

        for (int i = 0; i < _playerSkillSlots.Length; i++)
        {
            _playerSkillSlots[i].ChangeRegenerationValue(_cooldownReductionForKillingTime);
        }
    }

    private void OnEnable()
    {
        // Skipped until a weapon has been equipped. After that, re-enabling the component puts the
        // weapon type and the grounded flag back on the Animator.
        if (playerAnimatorWeaponId != -1)
        {
            animator.SetInteger(WeaponType, playerAnimatorWeaponId);
            animator.SetBool(IsGrounded, true);
        }
    }

    private void OnDisable()
    {
        // Clears the shooting target whenever the component is disabled.
        setTarget(null);
    }

    // Update is called once per frame
    protected override void Update()
    {
        // Rechecked every frame because health, death and evacuation change outside this class.
        updateBerserkAuraStatus();

        // Attacks are allowed by default, and only the stick-plus-attack-button scheme also needs
        // auto attack. A false _allowAttack then overrides both cases. This has to run before
        // base.Update, which does the firing.
        allowAttack = GameData.Instance.getControlsType() != ControlsType.CONTROLS_STICK_ATTACK_BUTTON || _autoAttack;

        if (!_allowAttack)
        {
            allowAttack = false;
        }

        base.Update();

        if(!isFiring())//stopped firing
        {
            // The base class reports no firing, so the attack is ended; attackEnded ignores this
            // when no attack was started. A playing flamethrower loop is then stopped and replaced
            // by its end clip.
            attackEnded();

            if (isLongSound && longSoundIsPlaying)
            {
                if(attackSound == SoundIds.SOUND_PLAYER_FLAMETHROWER)
                {
                    longSoundIsPlaying = false;
                    LoopedWeaponLoopAudioSource.Stop();
                    PlayAudioClip(LoopedWeaponStartEndAudioSource, SoundIds.SOUND_PLAYER_FLAMETHROWER_END, Random.Range(1.0f, 1.0f));
                }
            }

            // An empty magazine while not firing leads to playerWeaponEmptyMag, which shows its
            // message only while SentMagEmptyMessage is still false.
            if (AmmoHandler.IsMagEmpty)
            {
                playerWeaponEmptyMag();
            }
        }else if(isFiring())
        {
            // Time of the latest frame spent firing.
            fireTimeStamp = Time.time;
            // While firing with an empty magazine, attackEnded is called. It does nothing unless an
            // attack has started.
            if (AmmoHandler.IsMagEmpty)
            {
                attackEnded();
            }
        }
    }


    private void LateUpdate()
    {
        // The spin logic runs in LateUpdate, after Update and the base firing for the frame, and
        // only for the two spin weapons, using the id read in Awake.
        if (weaponId == WeaponIds.MACHINE_GUN)
        {
            MachineGunUpdate();
        }
        else if (weaponId == WeaponIds.BLACK_MALE_GUN)
        {
            TeslaGunUpdate();
        }
    }

    /// <summary>
    /// Shows the aura only while health is under maxHealth times lowHealthLimit and the player is
    /// alive and not evacuating. For example, maxHealth 200 and lowHealthLimit 0.25 turn it on
    /// below 50. SetActive is called only when the state changes, and nothing happens without the
    /// skill or a spawned aura.
    /// </summary>
    private void updateBerserkAuraStatus()
    {
        if (passiveLowHealthDamageIncreaseValue > 0 && _berserkAura != null)
        {
            if (_healthHandler && _healthHandler.getHealth() < _healthHandler.maxHealth * lowHealthLimit && !_healthHandler.isDead() && !_playerController.isEvacuating())
            {
                if (!_berserkAura.activeSelf)
                    _berserkAura.SetActive(true);
                
            }
            else
            {
                if (_berserkAura.activeSelf)
                    _berserkAura.SetActive(false);
            }
        }
    }
    
    private void MachineGunInit()
    {
        // Replaces the normal ammo UI with the warm-up bar and takes warm-up and cooldown time
        // from the weapon's skill value. Start calls this only for the two spin weapons, and
        // machineGunWarmUpBar must be assigned.
        AmmoHandler.GetRootObject().SetActive(false);
        machineGunWarmUpBar.gameObject.SetActive(true);
        isPlayerAmmoSystemAvailable = false;
        PioneerSkills skills = GameData.Instance.getSkills();
        if (_specs.id == WeaponIds.MACHINE_GUN)
        {
            _machineGunWarmUpTime = GameData.Instance.getSelectedCharacterSkillValue(skills.MachineGunUpgrade);
        }

        if (_specs.id == WeaponIds.BLACK_MALE_GUN)
        {
            _machineGunWarmUpTime = GameData.Instance.getSelectedCharacterSkillValue(skills.EnergyWeaponUpgrade);
        }
        _machineGunCooldownTime = _machineGunWarmUpTime;
        // Cached so the bar can return to this colour after showing red while reloading.
        _machineGunFillColor = machineGunWarmUpBar.GetFillColor();
    }

    public override void reset()
    {
        base.reset();
        // Clears the spin state along with the base reset so the weapon starts again from zero
        // warm-up.
        if (weaponId == WeaponIds.MACHINE_GUN || weaponId == WeaponIds.BLACK_MALE_GUN)
        {
            machineGunIsFiring = false;
            _machineGunStartTime = 0;
            _machineGunStopTime = 0;
            _machineGunWarmUpProgress = 0;
        }
    }

    /// <summary>
    /// Full barrel spin rate in degrees per second, reached at warm-up progress 1.
    /// </summary>
    private const float MACHINE_GUN_ROTATION_SPEED = 540f;

    private Transform machineGunRotator;
    /// <summary>
    /// Spin state shared by MachineGunUpdate and TeslaGunUpdate. It tracks whether the trigger is
    /// held and when spinning started and stopped, with -1 or 0 meaning none. Warm-up progress is
    /// kept in 0..1.
    /// </summary>
    private bool machineGunIsFiring = false;
    float _machineGunStartTime = 0;
    float _machineGunStopTime = 0;
    float _machineGunWarmUpProgress = 0;

    float _machineGunRotationAngle = 0;
    private Color _machineGunFillColor;

    private Animator animator;

    private void MachineGunUpdate()
    {
        // Pressing the aim joystick starts warm-up and the rising gattling loop. Releasing it,
        // reloading or dying stops the spin: attacks are blocked, _attackStamp is reset, joystick
        // firing is cancelled and the stop clip plays. While stopping, progress falls and the
        // barrel slows. While started, progress climbs and attacks unblock only at full warm-up.
        // The bar then shows progress and ammo.
        if (machineGunIsFiring)
        {
            if (!TargetAimJoystickHandler.Instance.GetIsHolding() || _isReloading || _healthHandler.isDead())
            {
                machineGunIsFiring = false;
                _machineGunStopTime = Time.time;
                preventAttacks = true;
                TargetAimJoystickHandler.Instance.CancelFiring();
                _attackStamp = -1;
                MachineGunGattlingAudioSource.PlayOneShot(MachineGunGattlingStopAudioClip);
                _gattlingGunPitchTween?.Complete();
                MachineGunGattlingLoopAudioSource.Stop();
            }
        }
        else if (!machineGunIsFiring && TargetAimJoystickHandler.Instance.GetIsHolding() && !_isReloading
                                     && !_healthHandler.isDead())
        {
            machineGunIsFiring = true;
            _machineGunStartTime = Time.time;
            _machineGunStopTime = -1;
            preventAttacks = true;
            // The loop pitch starts where current progress left off: progress 0.5 gives 0.7 + 0.3
            // × 0.5 = 0.85. It then tweens to 1.0 over the warm-up time with an ease-in curve, so
            // a quick re-press resumes near the previous pitch.
            MachineGunGattlingLoopAudioSource.pitch = _gattlingGunMinPitch + (_gattlingGunMaxPitch - _gattlingGunMinPitch) * _machineGunWarmUpProgress;
            MachineGunGattlingLoopAudioSource.clip = MachineGunGattlingLoopAudioClip;
            MachineGunGattlingLoopAudioSource.Play();
            _gattlingGunPitchTween?.Complete();
            _gattlingGunPitchTween = MachineGunGattlingLoopAudioSource.DOPitch(_gattlingGunMaxPitch, _machineGunWarmUpTime).SetEase(Ease.InQuad)
                .OnComplete(() =>
                {
                    _gattlingGunPitchTween = default;
                });
        }

        // The spin-down branch also runs while reloading or dead, even without a stop time.
        if (_machineGunStopTime > 0 || _isReloading || _healthHandler.isDead())
        {
            if (_machineGunWarmUpProgress > 0)
            {
                // The ease factor 1 − cos(p·π/2) scales spin speed. p = 1 gives the full 540°/s, p
                // = 0.5 gives about 0.29 of it (about 158°/s), and p = 0 gives none.
                var rotationSpeedByEase = 1.0f - Mathf.Cos(_machineGunWarmUpProgress * Mathf.PI * 0.5f);
                _machineGunRotationAngle -= MACHINE_GUN_ROTATION_SPEED * Time.deltaTime * rotationSpeedByEase;
                machineGunRotator.localRotation = Quaternion.Euler(
                    new Vector3(_machineGunRotationAngle, 0, 0));
                // Progress drops by deltaTime divided by the cooldown time, or by the reload time
                // while reloading. With a 2 s cooldown at 60 fps it falls about 0.0083 per frame
                // and empties in 2 s.
                _machineGunWarmUpProgress -= 1f / (_isReloading ? _reloadTime : _machineGunCooldownTime) * Time.deltaTime;
            }
            else
            {
                // Fully spun down: the timers are cleared and the clip is refilled. The text punch
                // and reload sound fire only when ammo was actually below clip size.
                _machineGunStopTime = -1;
                _machineGunStartTime = -1;
                _machineGunWarmUpProgress = 0;
                if (_ammo != _specs.clipSize)
                {
                    var titleTransform = machineGunWarmUpBar.GetTextTransform();
                    titleTransform.DOKill();
                    titleTransform.localScale = Vector3.one;
                    titleTransform.DOPunchScale(Vector3.one * 1.5f, 0.25f, 2);
                    AmmoHandler.PlayWeaponReloadAudioClip();
                }

                _ammo = _specs.clipSize;
            }
        }
        else if (_machineGunStartTime > 0)
        {
            // Warm-up branch: progress rises by deltaTime divided by the warm-up time, reaching 1
            // after the warm-up time, and the barrel accelerates along the same ease curve.
            if (_machineGunWarmUpProgress < 1)
            {
                var rotationSpeedByEase = 1.0f - Mathf.Cos(_machineGunWarmUpProgress * Mathf.PI * 0.5f);
                _machineGunRotationAngle += MACHINE_GUN_ROTATION_SPEED * Time.deltaTime * rotationSpeedByEase;
                machineGunRotator.localRotation = Quaternion.Euler(
                    new Vector3(_machineGunRotationAngle, 0, 0));
                _machineGunWarmUpProgress += 1f / _machineGunWarmUpTime * Time.deltaTime;
            }
            else
            {
                // At full speed the barrel spins at the constant rate, and preventAttacks is
                // lifted only here.
                _machineGunRotationAngle += MACHINE_GUN_ROTATION_SPEED * Time.deltaTime;
                machineGunRotator.localRotation = Quaternion.Euler(
                    new Vector3(_machineGunRotationAngle, 0, 0));
                if (_machineGunWarmUpProgress >= 1 && preventAttacks)
                {
                    preventAttacks = false;
                }
            }
        }

        // Clamping keeps progress in 0..1 after a frame step overshoots, which the branch checks
        // above rely on.
        _machineGunWarmUpProgress = Mathf.Clamp(_machineGunWarmUpProgress, 0, 1);
        // The bar is driven as a health bar out of 100, so progress 0.4 shows 40, while its text
        // shows the ammo count. Red marks reloading.
        machineGunWarmUpBar.displayedHealthValueMultiplier = 1;
        machineGunWarmUpBar.SetMaxHealth(100);
        machineGunWarmUpBar.SetActualHealth(_machineGunWarmUpProgress * 100);
        machineGunWarmUpBar.UpdateHealthText(_ammo);
        machineGunWarmUpBar.SetFillColor(_isReloading ? Color.red : _machineGunFillColor);
        machineGunWarmUpBar.SetTextColor(_isReloading ? Color.red : _machineGunFillColor);
    }

    
    private void TeslaGunUpdate()
    {
        // Runs the same spin state machine as MachineGunUpdate, but with tesla audio. A one-shot
        // warm-up clip plays on press, the looping clip starts only once full warm-up is reached,
        // and the loop stops on release, reload or death. TeslaAudioLoopIsPlaying keeps the loop
        // from restarting every frame.
        if (machineGunIsFiring)
        {
            if (!TargetAimJoystickHandler.Instance.GetIsHolding() || _isReloading || _healthHandler.isDead())
            {
                machineGunIsFiring = false;
                _machineGunStopTime = Time.time;
                preventAttacks = true;
                TargetAimJoystickHandler.Instance.CancelFiring();
                _attackStamp = -1;
                if (TeslaAudioLoopIsPlaying)
                {
                    TeslaLoopAudioSource.Stop();
                    TeslaAudioLoopIsPlaying = false;
                }
            }
        }
        else if (!machineGunIsFiring && TargetAimJoystickHandler.Instance.GetIsHolding() && !_isReloading
                                     && !_healthHandler.isDead())
        {
            machineGunIsFiring = true;
            _machineGunStartTime = Time.time;
            _machineGunStopTime = -1;
            preventAttacks = true;
            TeslaWarmupAudioSource.clip = TeslaWarmupAudioClip;
            TeslaWarmupAudioSource.loop = false;
            TeslaWarmupAudioSource.Play();
        }

        if (_machineGunStopTime > 0 || _isReloading || _healthHandler.isDead())
        {
            if (_machineGunWarmUpProgress > 0)
            {
                var rotationSpeedByEase = 1.0f - Mathf.Cos(_machineGunWarmUpProgress * Mathf.PI * 0.5f);
                _machineGunRotationAngle -= MACHINE_GUN_ROTATION_SPEED * Time.deltaTime * rotationSpeedByEase;
                machineGunRotator.localRotation = Quaternion.Euler(
                    new Vector3(_machineGunRotationAngle, 0, 0));
                _machineGunWarmUpProgress -= 1f / (_isReloading ? _reloadTime : _machineGunCooldownTime) * Time.deltaTime;
            }
            else
            {
                _machineGunStopTime = -1;
                _machineGunStartTime = -1;
                _machineGunWarmUpProgress = 0;
                if (_ammo != _specs.clipSize)
                {
                    var titleTransform = machineGunWarmUpBar.GetTextTransform();
                    titleTransform.DOKill();
                    titleTransform.localScale = Vector3.one;
                    titleTransform.DOPunchScale(Vector3.one * 1.5f, 0.25f, 2);
                    AmmoHandler.PlayWeaponReloadAudioClip();
                }

                _ammo = _specs.clipSize;
            }
        }
        else if (_machineGunStartTime > 0)
        {
            if (_machineGunWarmUpProgress < 1)
            {
                var rotationSpeedByEase = 1.0f - Mathf.Cos(_machineGunWarmUpProgress * Mathf.PI * 0.5f);
                _machineGunRotationAngle += MACHINE_GUN_ROTATION_SPEED * Time.deltaTime * rotationSpeedByEase;
                machineGunRotator.localRotation = Quaternion.Euler(
                    new Vector3(_machineGunRotationAngle, 0, 0));
                _machineGunWarmUpProgress += 1f / _machineGunWarmUpTime * Time.deltaTime;
            }
            else
            {
                // Started once per full warm-up; the flag is cleared only in the stop branch
                // above.
                if (!TeslaAudioLoopIsPlaying)
                {
                    TeslaLoopAudioSource.clip = TeslaLoopAudioClip;
                    TeslaLoopAudioSource.loop = true;
                    TeslaLoopAudioSource.Play();
                    TeslaAudioLoopIsPlaying  = true;
                }

                _machineGunRotationAngle += MACHINE_GUN_ROTATION_SPEED * Time.deltaTime;
                machineGunRotator.localRotation = Quaternion.Euler(
                    new Vector3(_machineGunRotationAngle, 0, 0));
                if (_machineGunWarmUpProgress >= 1 && preventAttacks)
                {
                    preventAttacks = false;
                }
            }
        }

        _machineGunWarmUpProgress = Mathf.Clamp(_machineGunWarmUpProgress, 0, 1);
        machineGunWarmUpBar.displayedHealthValueMultiplier = 1;
        machineGunWarmUpBar.SetMaxHealth(100);
        machineGunWarmUpBar.SetActualHealth(_machineGunWarmUpProgress * 100);
        machineGunWarmUpBar.UpdateHealthText(_ammo);
        machineGunWarmUpBar.SetFillColor(_isReloading ? Color.red : _machineGunFillColor);
        machineGunWarmUpBar.SetTextColor(_isReloading ? Color.red : _machineGunFillColor);
    }
    
    /**********************************************************************************************
   * PLAYS AUDIO CLIPS GIVEN BY "SoundIds.SoundIds id" from "SoundSpecs SoundIds.cs"
   * All available choices are in the pull down menu
   **********************************************************************************************/
   private void PlayAudioClip(AudioSource audioSource, SoundIds id, float volume = -1, float pitch = -1, bool loop = false)
   {
        // Plays the first clip of the sound spec on the given source, routed to the spec's mixer
        // group. Passing -1 for volume or pitch means randomize: volume lands in 0.7..1, and pitch
        // is the spec Pitch times a value in the spec's shift range. The -1 is written first and
        // then replaced before Play.
        SoundSpecs specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);
        audioSource.volume = volume;
        audioSource.pitch = pitch;
        audioSource.outputAudioMixerGroup = specs.audioMixerGroup;
        audioSource.loop = loop;
        audioSource.clip = specs.sounds[0];

        if (volume == -1)
        {
            audioSource.volume = Random.Range(0.7f, 1);
        }

        if (pitch == -1)
        {
            audioSource.pitch = specs.Pitch * Random.Range(specs.PitchShiftRangeFrom, specs.PitchShiftRangeTo);
        }

        audioSource.Play();
    }
    
    /**********************************************************************************************
    * PLAYS A RANDOM AUDIO CLIP GIVEN BY ItemSoundIds.SoundIds id from "SoundSpecs SoundIds.cs"
    * All available choices are in the pull down menu
    **********************************************************************************************/
    private void PlayRandomAudioClip(AudioSource audioSource, SoundIds id, float volume = -1, float pitch = -1)
    {
        // Uses the same volume and pitch rules as PlayAudioClip but picks a clip index at random
        // and plays it with PlayOneShot, so overlapping shots layer on one source. With two or
        // more clips, the index is redrawn until it differs from lastAudioClipIndex; with one clip
        // it is always 0.
        SoundSpecs specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);
        audioSource.volume = volume;
        audioSource.pitch = pitch;
        audioSource.outputAudioMixerGroup = specs.audioMixerGroup;

        if (volume == -1)
        {
            audioSource.volume = Random.Range(0.7f, 1);
        }

        if (pitch == -1)
        {
            audioSource.pitch = specs.Pitch * Random.Range(specs.PitchShiftRangeFrom, specs.PitchShiftRangeTo);
        }

      

        int idx = 0;
        if(specs.sounds.Length > 1)
        {
        
           idx = UnityEngine.Random.Range(0, specs.sounds.Length);
            
            while(idx == lastAudioClipIndex)
            {
                idx = UnityEngine.Random.Range(0, specs.sounds.Length);
            }
        }

        lastAudioClipIndex  = idx;
        audioSource.PlayOneShot(specs.sounds[idx]);
    }
    
    private void PlayShellEmitVFX()
    {
        // Emits one shell particle when the model had a ShellEmmiter child; otherwise does
        // nothing.
        if (shellEmmiter != null)
        {
            shellEmmiter.Emit(1);
        }
    }

    private void PlayShellDropSound()
    {
        // The shell sound follows the shot after a random delay of 0.2 to 0.4 s, run as a
        // coroutine.
        StartCoroutine(PlayShellDropSoundDelayed(Random.Range(0.2f, 0.4f)));
    }

    private void PlayShellDropSound(SoundIds NonStandardSoundId, float NonStandardDelay)
    {
        StartCoroutine(PlayShellDropSoundDelayed(NonStandardDelay, NonStandardSoundId));
    }

    /// <summary>
    /// SOUND_NONE as the default means the standard shell-drop id. With a dedicated shell source
    /// the clip is picked at random at volume 0.2..1. Otherwise AudioManager plays the standard
    /// shell-drop id at the player's position.
    /// </summary>
    private IEnumerator PlayShellDropSoundDelayed(float delay, SoundIds NonStandardBulletShellSoundId = SoundIds.SOUND_NONE)
    {
        yield return new WaitForSeconds(delay);

        SoundIds SoundIdToUse = SoundIds.SOUND_PLAYER_SHELL_DROP;
        if (NonStandardBulletShellSoundId != SoundIds.SOUND_NONE)
        {
            SoundIdToUse = NonStandardBulletShellSoundId;
        }

        if (BulletShellsAudioSourceToUse != null)
        {
            PlayRandomAudioClip(BulletShellsAudioSourceToUse, SoundIdToUse, Random.Range(0.2f, 1.0f));
        }
        else
        {
            AudioManager.Instance.playSoundAtPosition(SoundIds.SOUND_PLAYER_SHELL_DROP, gameObject.transform.position);
        }
    }


    protected override void playAttackSound(bool Attenuation = false, float AttenuationPercentage = 1)
    {
        // Per-shot sound hook. With ammo in the magazine, the aim joystick may first veto the
        // shot, clearing the base firing state. Otherwise the weapon's sound id goes into
        // attackSound and plays on SingleShotAudioSourceToUse or through AudioManager.
        // Shell-ejecting weapons also get a shell particle and a delayed shell sound. Recoil
        // follows for any positive recoilForce.
        if (AmmoHandler.IsMagEmpty == false)
        {
            if (TargetAimJoystickHandler.Instance.ShouldFireBeStopped())
            {
                TargetAimJoystickHandler.Instance.CancelFiring();
                _attackStamp = -1;
                _isFiring = false;
                _forceFire = false;
                return;
            }

            switch (weaponId)
            {
                case WeaponIds.ASSAULT_RIFLE:
                {
                    if (attackSound != SoundIds.SOUND_PLAYER_WEAPON)
                    {
                        attackSound = SoundIds.SOUND_PLAYER_WEAPON; 
                    }
                        isLongSound = false;

                        if (SingleShotAudioSourceToUse != null)
                        {
                            PlayRandomAudioClip(SingleShotAudioSourceToUse, attackSound, Random.Range(0.8f, 1.0f));
                        }
                        else
                        {
                            AudioManager.Instance.playSoundAtPosition(attackSound, gameObject.transform.position);
                        }

                        PlayShellEmitVFX();
                        PlayShellDropSound();

                    }

                    break;

                case WeaponIds.FLAMETHROWER:
                    {
                        if (attackSound != SoundIds.SOUND_PLAYER_FLAMETHROWER)
                        {
                            attackSound = SoundIds.SOUND_PLAYER_FLAMETHROWER; 
                        }
                        // The flamethrower starts its start clip and looping clip once. Later
                        // shots only refresh soundPlayTimeStamp until Update sees firing stop and
                        // plays the end clip.
                        isLongSound = true;

                        soundPlayTimeStamp = Time.time;

                        if (!longSoundIsPlaying)
                        {
                            longSoundIsPlaying = true;

                            if (LoopedWeaponStartEndAudioSource != null)
                            {
                                // Random.Range(1, 1) gives a volume of exactly 1.
                                PlayAudioClip(LoopedWeaponStartEndAudioSource, SoundIds.SOUND_PLAYER_FLAMETHROWER_START, Random.Range(1.0f, 1.0f));
                            }

                            if (LoopedWeaponLoopAudioSource != null)
                            {
                                PlayAudioClip(LoopedWeaponLoopAudioSource, attackSound, Random.Range(1f, 1f), -1, true);
                            }
                        }
                    }
                    break;

                case WeaponIds.SHOTGUN:
                case WeaponIds.SHOTGUN_SHERIFF:
                    {
                        if (attackSound != SoundIds.SOUND_PLAYER_SHOTGUN)
                        {
                            attackSound = SoundIds.SOUND_PLAYER_SHOTGUN; 
                        }
                        isLongSound = false;

                        if (SingleShotAudioSourceToUse != null)
                        {
                            PlayRandomAudioClip(SingleShotAudioSourceToUse, attackSound, Random.Range(0.8f, 1.0f));
                        }
                        else
                        {
                            AudioManager.Instance.playSoundAtPosition(attackSound, gameObject.transform.position);
                        }

                        PlayShellEmitVFX();
                        PlayShellDropSound();
                    }
                    break;
                case WeaponIds.GRENADE_LAUNCHER:
                    {
                        if (attackSound != SoundIds.SOUND_PLAYER_HAND_CANNON)
                        {
                            attackSound = SoundIds.SOUND_PLAYER_HAND_CANNON; 
                        }
                        isLongSound = false;

                        if (SingleShotAudioSourceToUse != null)
                        {
                            PlayRandomAudioClip(SingleShotAudioSourceToUse, attackSound, Random.Range(0.8f, 1.0f));
                        }
                        else
                        {
                            AudioManager.Instance.playSoundAtPosition(attackSound, gameObject.transform.position);
                        }

                        PlayShellEmitVFX();
                        PlayShellDropSound();

                    }
                    break;
                case WeaponIds.MACHINE_GUN:
                    {
                        if (attackSound != SoundIds.SOUND_PLAYER_MACHINEGUN)
                        {
                           attackSound = SoundIds.SOUND_PLAYER_MACHINEGUN; 
                        } 
                        isLongSound = false;

                        if (SingleShotAudioSourceToUse != null)
                        {
                            PlayRandomAudioClip(SingleShotAudioSourceToUse, attackSound, Random.Range(0.8f, 1.0f));
                        }
                        else
                        {
                            AudioManager.Instance.playSoundAtPosition(attackSound, gameObject.transform.position);
                        }

                        PlayShellEmitVFX();
                        PlayShellDropSound();

                    }
                    break;
                case WeaponIds.SANTA_GUN:
                    {
                        if (attackSound != SoundIds.SOUND_PLAYER_SANTA_GUN)
                        {
                             attackSound = SoundIds.SOUND_PLAYER_SANTA_GUN; 
                        }
                        isLongSound = false;

                        if (SingleShotAudioSourceToUse != null)
                        {
                            PlayRandomAudioClip(SingleShotAudioSourceToUse, attackSound, Random.Range(0.8f, 1.0f));
                        }
                        else
                        {
                            AudioManager.Instance.playSoundAtPosition(attackSound, gameObject.transform.position);
                        }
                    }
                    break;
                case WeaponIds.FIREWORKS_GUN:
                    {
                        if (attackSound != SoundIds.SOUND_PLAYER_FIREWORK)
                        {
                            attackSound = SoundIds.SOUND_PLAYER_FIREWORK; 
                        }
                        isLongSound = false;

                        if (SingleShotAudioSourceToUse != null)
                        {
                            PlayRandomAudioClip(SingleShotAudioSourceToUse, attackSound, Random.Range(0.8f, 1.0f));
                        }
                        else
                        {
                            AudioManager.Instance.playSoundAtPosition(attackSound, gameObject.transform.position);
                        }

                    }
                    break;
                // BLACK_MALE_GUN plays no per-shot sound; its audio comes from TeslaGunUpdate.
                case WeaponIds.BLACK_MALE_GUN:
                    break;
                default:
                    {
                        // Unlisted weapons use the generic weapon sound without shell effects or a
                        // change to isLongSound.
                        if (attackSound != SoundIds.SOUND_PLAYER_WEAPON)
                        {
                            attackSound = SoundIds.SOUND_PLAYER_WEAPON; 
                        }

                        if (SingleShotAudioSourceToUse != null)
                        {
                            PlayRandomAudioClip(SingleShotAudioSourceToUse, attackSound, Random.Range(0.8f, 1.0f));
                        }
                        else
                        {
                            AudioManager.Instance.playSoundAtPosition(attackSound, gameObject.transform.position);
                        }
                    }
                    break;
            }


            // Recoil runs as a coroutine so recoilDelay can pass before the push.
            if (_specs.recoilForce > 0)
            {
                StartCoroutine(PlayerRecoil());
            }
        }
    }

    private void playerWeaponEmptyMag()
    {
        // Shows the localized empty-magazine text with a duration argument of 2 and then ends the
        // attack. The flag makes this happen once until something clears SentMagEmptyMessage.
        if (AmmoHandler.SentMagEmptyMessage)
            return;

        gameObject.GetComponent<PlayerController>().gameObject.GetComponent<IngameTextHandler>().showText(Localizer.text("PLAYER_MAG_EMPTY"), 2f);
        AmmoHandler.SentMagEmptyMessage = true;
        attackEnded();
    }

    public override float getReloadTime()
    {
        // The console reload cheat makes reloads instant; otherwise the spec reload time applies.
        if (ConsoleManager.Instance.reloadCheat)
            return 0;

        return _specs.reloadTime;
    }
    protected override float getFirerateModifier()
    {
        // The player gets no firerate modifier.
        return 1;
    }

    protected override float getDamageModifier()
    {
        // Multiplies the base dmgModifier by 1 plus the low-health bonus when under the threshold.
        // With maxHealth 100, lowHealthLimit 0.3 and a bonus of 0.25, health 20 gives 1.25 ×
        // dmgModifier and health 40 gives 1 × dmgModifier. Unlike the aura, death and evacuation
        // are not checked here.
        float skillModifier = 1;
        if (_healthHandler && _healthHandler.getHealth() < _healthHandler.maxHealth * lowHealthLimit)
        {
            skillModifier += passiveLowHealthDamageIncreaseValue;
        }

        return skillModifier * dmgModifier;
    }

    protected override BulletHandler SpawnedEnemyHandlerBullet(float dmg, float bulletForce, GameObject bullet, DamageType type, int number = 0, WeaponIds bulletWeaponId = WeaponIds.NOT_SET)
    {
        // Counts the shot in GameData, then sets the bullet speed. With randomizeProjectileSpeed
        // and both offsets above 0, the speed is drawn between speed × min and speed × max, so 20
        // with 0.9 and 1.1 gives 18..22. Otherwise the spec speed is used.
        GameData.Instance.recordShootFromGun();
        BulletHandler bh = bullet.GetComponent<BulletHandler>();
        float projectileSpeed = _specs.projectileSpeed;
        if (_specs.randomizeProjectileSpeed)
        {
            if(_specs.randomProjectileSpeedMinimumOffset > 0 && _specs.randomProjectileSpeedMaximumOffset > 0)
            {
                projectileSpeed = Random.Range(projectileSpeed * _specs.randomProjectileSpeedMinimumOffset, projectileSpeed * _specs.randomProjectileSpeedMaximumOffset);
            }
        }
        bh.init(projectileSpeed, bulletForce, dmg, type, gameObject, number, bulletWeaponId);
        // A mission damage modifier other than 1 also reaches self-exploding bullets through their
        // own damageModifier.
        if(_weaponDamageModifier != 1)
        {
            SelfExploder selfExploder = bh.GetComponent<SelfExploder>();
            if (selfExploder)
            {
                selfExploder.damageModifier = _weaponDamageModifier;
            }
        }
        // With a locked (trial) character skill, self-exploding bullets also deal direct damage.
        if (bh.GetComponent<SelfExploder>() && isTrial)
        {
            bh.noDirectDamage = false;
        }

        return bh;
    }

    protected override void SetTargetForPlayerShoot(BulletHandler bh, int nrOfBullet, int _nrOfBullets)
    {
        // Each bullet aims at the target collider's bounds center. Flamethrower aim is flattened
        // to the muzzle height. Shotgun and machine gun add a getRotatedVectorWithSpread offset
        // with a random spread of 0.5..1.5 or −1..1 and aim 0.5 below the center height.
        // _attackTarget must have a Collider.
        Vector3 target;
        switch (weaponId)
        {
            case WeaponIds.ASSAULT_RIFLE:
                {
                    target = _attackTarget.GetComponent<Collider>().bounds.center;
                }
                break;

            case WeaponIds.FLAMETHROWER:
                {
                    target = _attackTarget.GetComponent<Collider>().bounds.center;
                    target.y = bulletSpawn.position.y;
                }
                break;

            case WeaponIds.SHOTGUN:
            case WeaponIds.SHOTGUN_SHERIFF:
                float shotgunSpread = UnityEngine.Random.Range(0.5f, 1.5f);
                target = _attackTarget.GetComponent<Collider>().bounds.center +
                         getRotatedVectorWithSpread(nrOfBullet, _nrOfBullets, shotgunSpread,
                             _attackTarget.GetComponent<Collider>().bounds.center);
                target.y = (_attackTarget.GetComponent<Collider>().bounds.center.y - 0.5f);
                break;
            case WeaponIds.MACHINE_GUN:
                    float machineGunSpread = UnityEngine.Random.Range(-1.0f, 1.0f);
                    target = _attackTarget.GetComponent<Collider>().bounds.center +
                             getRotatedVectorWithSpread(nrOfBullet, _nrOfBullets, machineGunSpread,
                                 _attackTarget.GetComponent<Collider>().bounds.center);
                    target.y = (_attackTarget.GetComponent<Collider>().bounds.center.y - 0.5f);

                break;
            default:
                target = _attackTarget.GetComponent<Collider>().bounds.center;
                break;
        }

        bh.setTarget(target);
    }

    public override void equipWeapon(WeaponSpecs weaponSpecs)
    {
        // Replaces the current model with the prefab at weaponPrefabPath under
        // weaponSpawnTransform, then finds its BulletSpawnPoint and optional ShellEmmiter. The
        // model must contain BulletSpawnPoint, and the spin weapons also need a Rotator.
        if (_weaponModel)
            Destroy(_weaponModel);

        _weaponModel = (GameObject)Instantiate(Resources.Load(weaponSpecs.weaponPrefabPath), weaponSpawnTransform);
        _weaponModelScale = _weaponModel.transform.localScale.x;
        bulletSpawn = Utils.findGameObjectRecursively(_weaponModel.transform, "BulletSpawnPoint").transform;

        var shellEmmiterObj = Utils.findGameObjectRecursively(_weaponModel.transform, "ShellEmmiter");
        if (shellEmmiterObj != null)
        {
            shellEmmiter = shellEmmiterObj.GetComponent<ParticleSystem>();
        }

        // Skill-derived damage, range and initial ammo are written to the object returned by
        // copy(), and that object is what reaches base.equipWeapon.
        WeaponSpecs specs = weaponSpecs.copy();
        PioneerSkills skills = GameData.Instance.getSkills();
        Skill s = GameData.Instance.getSelectedCharacterSkill();

        // Damage is the skill value times the mission modifier, so a skill value of 10 with
        // modifier 2 gives 20.
        specs.damage = s.GetSkillValue(skills.WeaponDamage) * _weaponDamageModifier;
        specs.range = s.GetSkillValue(skills.WeaponRange);
        
        isTrial = s.IsLocked();
        
            // Weapons with unlimited ammo keep their spec initial ammo.
            if (!specs.unlimitedAmmo)
            {
                specs.initialAmmo = (int) s.GetSkillValue(skills.WeaponInitialAmmo);
            }
        

        // A console damage value of 0 or more replaces the computed damage outright, mission
        // modifier included.
        if (ConsoleManager.Instance.playerWeaponDamage >= 0)
        {
            specs.damage = ConsoleManager.Instance.playerWeaponDamage;
        }

        // The ID that needs to be sent to the animator for the weapon position
        playerAnimatorWeaponId = (int)specs.id;

        animator.SetInteger(WeaponType, playerAnimatorWeaponId);

        if (weaponSpecs.id == WeaponIds.MACHINE_GUN || weaponSpecs.id == WeaponIds.BLACK_MALE_GUN)
        {
            // Rotator is the transform spun by MachineGunUpdate and TeslaGunUpdate.
            machineGunRotator = Utils.findGameObjectRecursively(_weaponModel.transform, "Rotator").transform;
        }

        base.equipWeapon(specs);
    }

    public GameObject getWeaponGameObject()
    {
        return _weaponModel;
    }

    public float getWeaponGameObjectScale()
    {
        return _weaponModelScale;
    }

    public void setAllowAttack(bool enable)
    {
        // Read by Update on the next frame.
        _allowAttack = enable;
    }

    public void setAutoAttack(bool enable)
    {
        // Read by Update on the next frame.
        _autoAttack = enable;
    }

    protected override void attackStarted()
    {
        // Starting an attack also sets isFiring on the weapon model's animator, if one is set.
        base.attackStarted();

        setActiveWeaponAnim(true);
    }

    protected override void attackEnded()
    {
        // Update calls this every frame while not firing, but the base end logic and the animation
        // reset run only for a started attack.
        if (_isAttackStarted)
        {
            base.attackEnded();
            setActiveWeaponAnim(false);
        }
    }

    public void setWeaponAnimator(Animator weaponAnim)
    {
        weaponAnimator = weaponAnim;
    }

    private void setActiveWeaponAnim(bool isFiring)
    {
        if (weaponAnimator)
        {
            weaponAnimator.SetBool(IsFiring, isFiring);
        }
    }

    IEnumerator PlayerRecoil()
    {
    
 
        // Waits recoilDelay, then pushes the player's rigidbody backwards along the turret's
        // forward, or along the player's forward when there is no turret, using the spec force
        // mode. A pending BigRecoilActive multiplies the force by recoilPowerShotForceMultiplier
        // once and is then cleared, so the next recoil uses the normal force.
        yield return new WaitForSeconds(_specs.recoilDelay);

         var force = _specs.recoilForce;

        if (BigRecoilActive)
        {
            force = _specs.recoilForce * _specs.recoilPowerShotForceMultiplier;
            BigRecoilActive = false;
        }

        if (turret != null)
        {
            _playerRigidbody.AddForce(turret.transform.forward * -1 * force, _specs.recoilForceMode);
        }
        else
        {
            _playerRigidbody.AddForce(gameObject.transform.forward * -1 * force, _specs.recoilForceMode);
        }
    }
}
