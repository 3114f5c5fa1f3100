/*
 * Drives the player character's animation, death, respawn, aiming indicators and evacuation, and
 * switches its attack, movement and status handlers on and off. Start caches the sibling
 * components, registers the player with LevelController, subscribes to the evacuation event and
 * loads one aim indicator for the main weapon and one for the melee weapon. Each frame, Update
 * copies the firing state into the animator, keeps the look target current and, the first time
 * health reports death, disables the player, turns on the ragdoll and schedules the end of the
 * game. respawnPlayer undoes that death state, and disablePlayer and enablePlayer share
 * _preventAttacksPreviousState so that a pair of calls restores the attack flag that was set
 * before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using Random = UnityEngine.Random;

[RequireComponent(typeof(HealthHandler))]
[RequireComponent(typeof(ShootingHandler))]
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Parameter hashes are computed once so that each animator call skips a string lookup;
    /// restoreAnimator and groundPlayer-style calls that pass plain strings do not use these.
    /// </summary>
    private static readonly int IsShooting = Animator.StringToHash("IsShooting");
    private static readonly int ShootContinous = Animator.StringToHash("ShootContinous");
    private static readonly int Fire = Animator.StringToHash("Fire");
    private static readonly int FireShotgun = Animator.StringToHash("Fire_shotgun");
    private static readonly int Forward = Animator.StringToHash("Forward");
    private static readonly int Turn = Animator.StringToHash("Turn");
    private static readonly int IsReloading = Animator.StringToHash("IsReloading");
    private static readonly int HelicopterPickupPartTwo = Animator.StringToHash("HelicopterPickupPartTwo");

    public GameObject respawnEffect;
    public SimpleCallback PlayerEnabled;
    public SimpleCallback PlayerDisabled;

    [SerializeField] private Rigidbody[] _ragdollBodyParts;

    // Components
    private AttackHandler _attackHandler;
    private MovementHandler _movementHandler;
    private ThirdPersonCharacter _character;
    private StatusEffectHandler _statusHandler;
    private HealthHandler _healthHandler;

    public AimIndicator AimIndicatorSkill;
    public PlayerShootingHandler PlayerShootingHandler;
    public PlayerMeleeHandler PlayerMeleeHandler;
    public Transform PlayerBackTransform;
    public PlayerBackWeaponTransform[] PlayerBackWeaponTransforms;
    
    /// <summary>
    /// Slot 0 holds the main weapon indicator and slot 1 the melee indicator; SetAiming picks the
    /// slot by whether a melee weapon is equipped.
    /// </summary>
    private AimIndicator[] _aimIndicators = new AimIndicator[2];

    // Scene references
    public LevelController levelController;

    // Sounds
    private SoundSpecs _footsteps;

    // Motion detection
    private Collider _collider;

    // Player disabled state
    private bool _isDisabled;
    private bool _isDead;

    /// <summary>
    /// Starts true, so the death sequence ends the game unless setShowingEndResults(false) is
    /// called first.
    /// </summary>
    private bool _showEndResults = true;

    public GameObject standaloneGun;
    public GameObject heldGun;

    // Joystick
    public GameObject joystick;

    // Name billboard
	public GameObject playerNameBillboarder;
	public Text playerNameText;

    private bool _autoTargeting;

    private float _lastLookTargetTime;

    private bool _preventAttacksPreviousState;

    // Target changing
    public float minDisToChangeTarget = 0.5f;
    private float _lastChangeTargetTime;

    /// <summary>
    /// Weapon type read from the animator just before it is disabled for the ragdoll, so
    /// restoreAnimator can put it back after a respawn; it stays 0 if the player never died.
    /// </summary>
    private int _animatorWeaponType;

    private bool isShootingSet;

    private Mission currentMission;
    
    /// <summary>
    /// A non-null value marks the player as evacuating and is needed by WeaponUnequippedEvent.
    /// </summary>
    private Animator _heliAnimator;

	void Start()
    {
        // Cache components
        _attackHandler = GetComponent<AttackHandler>();
        _movementHandler = GetComponent<MovementHandler>();
        _character = GetComponent<ThirdPersonCharacter>();
        _statusHandler = GetComponent<StatusEffectHandler>();
        _healthHandler = GetComponent<HealthHandler>();
        _footsteps = GameData.Instance.footstepsSoundId.getSpecs();
        _collider = GetComponent<Collider>();
        _isDisabled = false;

        // Starts in the animated state: animator on, root collider on, body parts kinematic.
        setRagdoll(false);

        _healthHandler.SetGodMode(ConsoleManager.Instance.godMode, "PlayerController.Start", -1f);
        _healthHandler.displayDamage = ConsoleManager.Instance.showPlayerDamage;
        _healthHandler.displayDamageYOffset = 1.25f;


        // Register with LevelController
        LevelController.Instance.registerPlayer(gameObject);
        MissionController.Instance.EvacuationStartedAction += OnEvacuationStartedAction;
		
        currentMission = GameData.Instance.GetCurrentMission();

        // Instantiate Aim Indicators
        var mainWeaponSpecs = GameData.Instance.getActiveWeapon().id.getSpecs();
        var meleeWeaponSpecs = GameData.Instance.getActiveMeleeWeapon().id.getSpecs();
        
        // Instantiate Main Weapon Aim Indicator
        var path = mainWeaponSpecs.aimIndicatorPrefabPath;
        // Paths of three characters or fewer are not loaded, which leaves the slot null and makes
        // the next line log an error.
        if (path.Length > 3) _aimIndicators[0] = ((GameObject) Instantiate(Resources.Load(path), gameObject.transform)).GetComponent<AimIndicator>();
        if (_aimIndicators[0] == null) Debug.LogError($"AimIndicator for main weapon not Instantiated for Weapon {GameData.Instance.getActiveWeapon().id}, WeaponSpecs PrefabPath used: '{path}'");
        
        // Instantiate Melee weapon Aim Indicator
        path = meleeWeaponSpecs.aimIndicatorPrefabPath;
        if (path.Length > 3) _aimIndicators[1] = ((GameObject) Instantiate(Resources.Load(path), gameObject.transform)).GetComponent<AimIndicator>();
        if (_aimIndicators[1] == null) Debug.LogError($"AimIndicator for melee not Instantiated for Weapon {GameData.Instance.getActiveMeleeWeapon().id}, WeaponSpecs PrefabPath used: '{path}'");
	}
	
	void Update()
	{
		if (_attackHandler.isFiring())
        {
            // IsShooting changes only when firing starts or stops, while ShootContinous is written
            // every frame.
            if (!isShootingSet)
            {
                _character.m_Animator.SetBool(IsShooting, true);
                isShootingSet = true;
            }
            _character.m_Animator.SetBool(ShootContinous, true);
        }
		else
        {
            if (isShootingSet)
            {
                _character.m_Animator.SetBool(IsShooting, false);
                isShootingSet = false;
            }
            _character.m_Animator.SetBool(ShootContinous, false);
        }
		
		// The firing state above is still mirrored while disabled, but look targeting and death
		// detection below run only while enabled.
		if(_isDisabled) return;

        // Look of look target if set
		if(_attackHandler.getTarget() != null)
        {
            // Records the last frame that had a target; while a target exists this keeps the check
            // below from clearing the look target.
            _lastLookTargetTime = Time.time;
            _character.setLookTarget(_attackHandler.getTarget());
        }

        if (!_attackHandler.enabled || _attackHandler.preventAttacks || _attackHandler.getTarget() == null)
        {
            // Clears the look target only after 0.2 s without a target: a target lost at t = 10.0
            // keeps the look target until t >= 10.2.
            if (Time.time >= _lastLookTargetTime + 0.2F)
                _character.setLookTarget(null);
        }

        // Handle respawn
        if (_healthHandler.isDead() && !_isDead)
        {
            // The flag makes this block run once per death; respawnPlayer clears it.
            _isDead = true;
            disablePlayer();
            setRagdoll(true);
            // Pushes the first ragdoll part backwards with a 50-unit impulse, so _ragdollBodyParts
            // must have at least one entry.
            _ragdollBodyParts[0].AddForce(-transform.forward * 50f, ForceMode.Impulse);

            if(_showEndResults)
                StartCoroutine(callEndGame());

            AudioManager.Instance.playSound(SoundIds.SOUND_PLAYER_DEATH);
        }
	}

    /// <summary>
    /// The character always receives the aim, even when the indicator for the equipped weapon type
    /// failed to load.
    /// </summary>
    public void SetAiming(bool state, float angle, float distance, bool canShoot = false)
    {
        var weaponTypeIndex = 0;
        if(WeaponSwitchHandler.IsMeleeWeaponEquiped()) weaponTypeIndex = 1;
        
        _character.SetAiming(state, angle, distance);

        if(_aimIndicators[weaponTypeIndex] == null)
            return;
        
        if (state)
        {
            // The indicator range comes from the current attack handler's weapon specs.
            _aimIndicators[weaponTypeIndex].SetWeaponRange(_attackHandler.GetSpecs().range);
            _aimIndicators[weaponTypeIndex].SetCanShoot(canShoot);
            _aimIndicators[weaponTypeIndex].SetDistance(distance);
            _aimIndicators[weaponTypeIndex].Show();
        }
        else
            _aimIndicators[weaponTypeIndex].Hide();
    }

    public void SetSkillAiming(bool state, Vector2 direction, float placementRange, bool canShoot)
    {
        if(AimIndicatorSkill == null)
            return;

        if (state)
        {
            AimIndicatorSkill.SetWeaponRange(placementRange);
            AimIndicatorSkill.SetCanShoot(canShoot);
            AimIndicatorSkill.SetDirection(direction);
            AimIndicatorSkill.Show();
        }
        else
            AimIndicatorSkill.Hide();
    }

    private IEnumerator respawnPlayer(float delay, Vector3 spawnPosition)
	{
		yield return new WaitForSeconds(delay);
		respawnPlayer(spawnPosition);
	}

	/// <summary>
	/// Resets health and attacks, returns to the animated state, moves the player to spawnPosition
	/// and enables it. When a respawn effect is set, the player is hidden and reactivation is
	/// handed to LevelController.activateObject.
	/// </summary>
	public void respawnPlayer(Vector3 spawnPosition)
	{
		_isDead = false;
		_healthHandler.enabled = true;
		_healthHandler.reset();
		_healthHandler.healthBarRoot.SetActive(true);
		_attackHandler.reset();
		setRagdoll(false);
		// Run on LevelController because this object may be deactivated a few lines below, and a
		// coroutine on an inactive object would stop.
		LevelController.Instance.StartCoroutine(restoreAnimator());
		transform.position = spawnPosition;
		enablePlayer();
		if (respawnEffect)
		{
			GameObject effect = (GameObject) Instantiate(respawnEffect);
			effect.transform.position = spawnPosition;
			LevelController.Instance.activateObject(gameObject, 1f, null);
			this.gameObject.SetActive(false);
		}
	}

    private IEnumerator restoreAnimator()
    {
        // Waits at least one frame, then for as long as the object is inactive, before restoring
        // the animator.
        yield return null;
        while (!gameObject.activeSelf)
            yield return null;

		_character.m_Animator.SetBool("isGrounded", true);
        // Restores the weapon type saved by setRagdoll(true) and fires ChangeWeapon so the
        // animator picks up the matching pose.
        _character.m_Animator.SetInteger("WeaponType", _animatorWeaponType);
        _character.m_Animator.SetFloat("WeaponTypeFloat", _animatorWeaponType);
        _character.m_Animator.SetTrigger("ChangeWeapon");
    }

    /// <summary>
    /// Switches between two exclusive states: animated, where the animator, root collider and
    /// non-kinematic root rigidbody are in use, and ragdoll, where only the body-part rigidbodies
    /// simulate and collide.
    /// </summary>
    private void setRagdoll(bool setAsRagdoll)
    {
        // Disable root rigidbody
        if (setAsRagdoll)
        {
            // Read before the animator is disabled, because restoreAnimator writes it back after a
            // respawn.
            _animatorWeaponType = _character.m_Animator.GetInteger("WeaponType");
            _character.m_Animator.enabled = false;
        }
        else
            _character.m_Animator.enabled = true;

        // Collider
        _collider.enabled = !setAsRagdoll;

        GetComponent<Rigidbody>().isKinematic = setAsRagdoll;

        // Ragdoll body parts
        for (int i = 0; i < _ragdollBodyParts.Length; i++)
        {
            _ragdollBodyParts[i].GetComponent<Collider>().enabled = setAsRagdoll;
            _ragdollBodyParts[i].detectCollisions = setAsRagdoll;
            _ragdollBodyParts[i].isKinematic = !setAsRagdoll;
        }
    }

    // Called from animation event
	public void playerTookStep(AnimationEvent evt) {
		// Only a clip that carries more than half of the blend weight plays a footstep, so blended
		// clips do not each play one.
		if(evt.animatorClipInfo.weight > 0.5f)
			AudioManager.Instance.playSound(_footsteps);
	}

	public void disablePlayer(bool isTutorial = false)
	{
		if (_attackHandler)
		{
			_attackHandler.setTarget(null);
            // Saves the flag only on the first disable, so a second disable does not store the
            // forced true. Example: false before, disable, disable, enable, and the flag is false
            // again.
            _preventAttacksPreviousState = _isDisabled ? _preventAttacksPreviousState : _attackHandler.preventAttacks;
			_attackHandler.preventAttacks = true;
		}

		if (_movementHandler)
		{
			_movementHandler.enabled = false;
			_movementHandler.setTarget(null);
		}

		if (_statusHandler)
		{
			_statusHandler.enabled = false;
		}

		if (_character)
		{
			_character.Stop();
			// Tutorial disables leave the animator parameters as they are.
			if (!isTutorial)
			{
				_character.m_Animator.SetBool(IsShooting, false);
				_character.m_Animator.SetFloat(FireShotgun, 0);
				_character.m_Animator.SetBool(ShootContinous, false);
				_character.m_Animator.SetFloat(Forward, 0);
				_character.m_Animator.SetFloat(Turn, 0);
				_character.m_Animator.SetBool(IsReloading, false);
			}
		}

		_isDisabled = true;

        if (PlayerDisabled != null)
        {
            PlayerDisabled();
        }
	}

    IEnumerator callEndGame()
    {
        // Waits on the shared 3.5 s wait instruction, so the ragdoll can fall before the game
        // ends.
        yield return CoroutineUtils.General.WaitFor3500Ms;

        // Campaign missions end the level; every other mission type reports the death to the
        // live event mode.
        if (currentMission.MissionType == MissionType.Campaign)
            levelController.endGame(0f);
        else
            LiveEventModeController.Instance.PlayerDied();
    }

	public void enablePlayer()
	{
		_attackHandler.enabled = true;
        // Restores the saved flag only when the player was disabled; otherwise the current value
        // stays.
        _attackHandler.preventAttacks = _isDisabled ? _preventAttacksPreviousState : _attackHandler.preventAttacks;
		_movementHandler.enabled = true;
		_statusHandler.enabled = true;
		// Resets the value that the evacuation sequence sets to -1.
		GetComponent<AttackTarget>().defaultPriority = 8;

		_isDisabled = false;

        if (PlayerEnabled != null)
        {
            PlayerEnabled();
        }
	}

    private GameObject findTarget()
    {
        // Returns the closest hostile inside attack range, measured from the collider's center and
        // adjusted by priority.
        return LevelInfo.Instance.findClosestPriorityAdjusted(
            _collider.bounds.center,
            true,
            HealthType.TYPE_HOSTILE,
            _attackHandler.getRange()
        );
    }

#region Dev stuff
    private void switchControls()
    {
        // Cycles TAP, STICK_ATTACK_BUTTON, STICK_AUTO_ATTACK, then TAP again; any other value is
        // left unchanged.
        switch (GameData.Instance.getControlsType())
        {
            case ControlsType.CONTROLS_TAP:
                GameData.Instance.setControlsType(ControlsType.CONTROLS_STICK_ATTACK_BUTTON);
                break;

            case ControlsType.CONTROLS_STICK_ATTACK_BUTTON:
                GameData.Instance.setControlsType(ControlsType.CONTROLS_STICK_AUTO_ATTACK);
                break;

            case ControlsType.CONTROLS_STICK_AUTO_ATTACK:
                GameData.Instance.setControlsType(ControlsType.CONTROLS_TAP);
                break;
        }
    }

    private void switchControlsToType(string type)
    {
        // type is a one-based index into the enum's declaration order, so "1" picks the first
        // value; non-numeric text throws FormatException and an index outside the enum throws
        // IndexOutOfRangeException.
        GameData.Instance.setControlsType(
            (ControlsType) Enum.GetValues(typeof(ControlsType)).GetValue(int.Parse(type) - 1)
        );
    }
#endregion

#region Public methods

    public void RecordCollectible(GameCurrency currency, int amount, CoinsSources coinSource)
    {
        GameData.Instance.recordCollectible(currency, amount, coinSource);
    }

    public void setAutoTargeting(bool enabled)
    {
        _autoTargeting = enabled;
    }

    public void setShowingEndResults(bool enabled)
    {
        _showEndResults = enabled;
    }

    public void setPlayerName(string name)
    {
        // An empty name hides the billboard.
        playerNameBillboarder.SetActive(name != "");
        playerNameText.text = name;
    }

    public void setAttackHandler(AttackHandler attackHandler)
    {
        // Start assigns the component found on this object, so a handler set before Start is
        // replaced.
        _attackHandler = attackHandler;
    }

    public void OnDrawGizmosSelected()
    {
        if (_attackHandler != null)
        {
            Gizmos.DrawWireSphere(transform.position, _attackHandler.getSpecs().range);
        }
    }

#endregion

#region Evacuation
    private void OnEvacuationStartedAction()
    {
        // Locks the skills and hides the health bar as soon as evacuation starts; after 4.5 s the
        // priority drops and the shadow then shrinks after a further 1.2 s, over 1 s.
        LevelController.Instance.SetAllSkillsInteractable(false);
        GetComponent<HealthHandler>().healthBarRoot.SetActive(false);
        StartCoroutine(delayedAttackHandlerDefaultPrioritySwitch(4.5f));
    }

    private IEnumerator delayedAttackHandlerDefaultPrioritySwitch(float delay)
    {
        yield return new WaitForSeconds(delay);
        GetComponent<AttackTarget>().defaultPriority = -1;
        GetComponent<ShadowBlobHandler>().ScaleOut(1.2f, 1);
    }

    private void OnDestroy()
    {
        // The controller may already be destroyed during teardown, so the unsubscribe is guarded.
        if (MissionController.Instance != null)
            MissionController.Instance.EvacuationStartedAction -= OnEvacuationStartedAction;
    }
#endregion
    
    //This event is for use of animator on Melee attack.
    public void FireTrigger()
    {
        _character.m_Animator.SetTrigger(Fire);
    }

    public void PassHelicopterAnimator(Animator animator)
    {
        _heliAnimator = animator;
    }

    public bool isEvacuating()
    {
        // True once PassHelicopterAnimator has supplied an animator.
        return _heliAnimator != null;
    }

    public void WeaponUnequippedEvent()
    {
        Transform _weaponObject;
        WeaponIds _weaponId;
        
        if (WeaponSwitchHandler.IsMeleeWeaponEquiped())
        {
            _weaponObject = PlayerMeleeHandler.GetWeaponGameObject().transform;
            _weaponId = GameData.Instance.getActiveMeleeWeapon().id;
        }
        else
        {
            _weaponObject = PlayerShootingHandler.getWeaponGameObject().transform;
            _weaponId = GameData.Instance.getActiveWeapon().id;   
        }
        // SetParent keeps the world pose, and each offset entry whose weapon id matches is then
        // tweened over 0.1 s; with no match the weapon stays where it was.
        _weaponObject.SetParent(PlayerBackTransform);
        for (var i = 0; i < PlayerBackWeaponTransforms.Length; i++)
        {
            var offset = PlayerBackWeaponTransforms[i];
            if (offset.WeaponId == _weaponId)
            {
                _weaponObject.DOLocalMove(offset.Position, 0.1F);
                _weaponObject.DOLocalRotate(offset.Rotation, 0.1F);
            }        
        }
        
        _character.m_Animator.SetTrigger(HelicopterPickupPartTwo);
        // _heliAnimator must be set through PassHelicopterAnimator before this event fires, or
        // this line throws.
        _heliAnimator.SetTrigger(HelicopterPickupPartTwo);
    }
}
