/*
 * Drives a unit's repeating attack against one target GameObject. Each frame, Update derives
 * firing state from time since the last attack versus the weapon's corrected fire rate. When idle
 * and the target is in range (or fire is forced), it checks the facing angle, plays the animation,
 * stamps the time and starts delayedAttack, which applies damage after the contact delay.
 * LateUpdate turns rotatedTransform toward the target. Start must run equipWeapon before Update,
 * because the range, angle and damage code all read _specs; subclasses extend the virtual hooks.
 */
using UnityEngine;

public abstract class AttackHandler : MonoBehaviour, IResetable
{
	public WeaponIds weaponId;
	/// <summary>
	/// setRange writes range straight into this object, so range changes land in whatever specs
	/// instance equipWeapon received.
	/// </summary>
	protected WeaponSpecs _specs;
	[Tooltip("How long is interval between attacks")]
	public float attackIntervalModifier = 1f;
	public float damageBase;
	public bool damageScalesWithDifficulty;
	public bool damageScalesInMultiplayer = true;
	[HideInInspector]
	[Tooltip("Used to increase damage. Mostly used to increase damage for different skills but can be also used to adjust damage values for different enemies without having to create a new weapon profile if the other stats are the same.")]
	public float dmgModifier;
	/// <summary>
	/// -1 means no burst is running; setForceFire(true) stores the start time that
	/// GetFireBurstInProgress measures from.
	/// </summary>
	float _fireBurstStartTime = -1f;
	/// <summary>
	/// Time.time of the last attack start, or -1 when none; updateIsFiringState treats a negative
	/// stamp as not firing.
	/// </summary>
	protected float _attackStamp;
	protected float _fireBurstStamp;
	protected Animation _animation;
	protected Animator _animator;
	protected GameObject _attackTarget;
	protected MovementHandler _targetMovementHandler;
	AttackTarget _targetAttackTarget;
	protected HealthHandler _targetHealthHandler;
	protected float _attackTargetColliderRadius;
	protected float _selfColliderRadius;
	
	[HideInInspector]
	public SimpleCallback attackCallback;
	[Tooltip("Optional animation to play.")]
	public AnimationClip attackAnimation;
	[Tooltip("Optional animator clip to play.")]
	public string attackAnimationTriggerName;
	public float attackAnimationSpeed = 1f;
	[Tooltip("How long should the attack animation be played until the actual attack happens")]
	[Range(0f, 1f)]
	public float attackContactDelay;
	protected Vector3 _localForward;
	protected float _attackDuration;
	protected float _contactDelay;
	[Tooltip("The object we should rotate towards the target we are attacking")]
	public Transform rotatedTransform;
	[Tooltip("If true, we'll keep ourselves rotated towards the target even if we are not attacking.")]
	public bool keepRotated;
	/// <summary>
	/// Reset to -1 every frame; isAllowedAttackAngle rejects negatives, so no attack starts unless
	/// this frame computed an angle.
	/// </summary>
	protected float _currentAttackAngle;
	[Tooltip("How much we can rotate in a second. Melee attacks should be -1 or there'll be some strange behaviour")]
	public float maxAngleDelta;
	[Tooltip("If true, we'll attempt to rotate towards the position where target will be when our attack would hit. Only for ranged attacks.")]
	public bool accountForTargetMovement;
	[Tooltip("If true, attack animation will not be reset when new attack is started.")]
	public bool attackIsLooping;
	protected bool _isAttackStarted;
	protected float currentAttackDuration;
	public bool allowAttack = true;

	Collider _collider;
	protected bool _forceFire;
	protected bool _isFiring;

	bool _isAutoAim;

	protected bool _fireBurstHasEnded = false;

	public bool preventAttacks;

	public SoundIds attackSound;
	public float attackSoundDelay;
	
	public Skill damageIncreaseSkill;

	string _attackAnimName;

	virtual protected void Awake()
    {
		// Runs before Start so dmgModifier is ready and the target cleared before the first frame.
		reset();
		_attackAnimName = attackAnimation != null ? attackAnimation.name : "";
	}

	virtual protected void Start()
	{
		_collider = GetComponent<Collider>();
		// The x half-extent of the world bounds serves as this unit's radius and is added to the
		// weapon range in both range checks; a Collider is required here.
		_selfColliderRadius = _collider.bounds.extents.x;

		_forceFire = false;

		_animation = GetComponentInChildren<Animation>();
		_animator = GetComponentInChildren<Animator>();
		if (attackAnimation != null && _animation == null)
		{
			Debug.LogWarning("Attack animation is set but cannot be played as the Animation component is missing.");
		}
		if (_animator != null)
			_animator.enabled = true;

		_attackStamp = -1f;
		equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(weaponId));
		
		if (rotatedTransform != null)
        {
			_localForward = rotatedTransform.forward;
		}

		// Melee weapons never lead a moving target, so the flag is cleared for them.
		if (accountForTargetMovement && _specs.isMeleeAttack)
		{
			accountForTargetMovement = false;
		}

		if (attackAnimation && _animation != null)
		{
			_animation[_attackAnimName].speed = attackAnimationSpeed;
			// Duration is clip length divided by speed: a 1.2 s clip at speed 2 lasts 0.6 s, and
			// attackContactDelay 0.5 puts damage 0.3 s in.
			_attackDuration = _animation[_attackAnimName].length / attackAnimationSpeed;
			_contactDelay = _attackDuration * attackContactDelay;
		}

	}

	private void initDamageModifier()
	{
		var modifier = 1f;
		// Difficulty scaling is skipped in live event sessions, leaving the modifier at 1.
		if (damageScalesWithDifficulty && !GameData.Instance.isLiveEventSession())
			modifier = GameData.Instance.getDamageDifficultyMultiplier();
		// For example damageBase 2 and multiplier 1.5 give 3, which delayedAttack multiplies with
		// getDamage().
		dmgModifier = damageBase * modifier;
	}
	
	virtual public void reset()
    {
		initDamageModifier();
		_attackStamp = -1;
		preventAttacks = false;
		setTarget(null);
	}

	public float getAttackTimestamp()
    {
		return _attackStamp;
    }

	public float getCurrentAngle()
    {
		return _currentAttackAngle;
    }

	virtual protected float getFirerateModifier()
	{
		return attackIntervalModifier;
	}

	virtual public void enemyKilled()
    {

    }

	virtual public void enemyHit()
	{
		
	}

	public Vector3 getLocalForward()
    {
		return _localForward;
    }

	virtual protected void Update()
	{
		// Refreshed first so the checks below see whether the previous fire interval has elapsed.
		updateIsFiringState();
	
		// Once a burst is flagged ended while an attack is running, firing stops and the frame
		// returns early, so no new attack starts.
		if(_fireBurstHasEnded && _isAttackStarted)
		{
			_isFiring = false;
			attackEnded();
			return;
		}

		if (_attackTarget)
		{
			// Inactive or dead targets are dropped; this relies on the target having had a
			// HealthHandler when setTarget ran.
			if (!_attackTarget.activeSelf || _targetHealthHandler.isDead())
			{
				setTarget(null);
			}
		}

		_currentAttackAngle = -1f;

		if (!preventAttacks && !_isFiring)
		{
			// Forced fire skips the range and allowAttack checks but still has to pass the angle
			// check below.
			if ((isInAttackRange() && allowAttack) || _forceFire)
			{
				// Stays 0 without a rotatedTransform or target, which always passes the angle
				// check.
				_currentAttackAngle = 0f;
				if (rotatedTransform && _attackTarget)
                {
					// Angle is measured on the XZ plane, so height differences do not affect it.
					Vector2 target = new Vector2(_attackTarget.transform.position.x - rotatedTransform.position.x, _attackTarget.transform.position.z - rotatedTransform.position.z);
					_currentAttackAngle = Vector2.Angle(target, new Vector2 (rotatedTransform.forward.x, rotatedTransform.forward.z));
				}
				if (isAllowedAttackAngle())
                {
                    if (attackAnimation && _animation != null)
                    {
                        if (!attackIsLooping)
                        {
                            // Non-looping attacks rewind the clip so each attack plays from its
                            // first frame.
                            _animation[_attackAnimName].time = 0f;
                        }
                        _animation.Play(_attackAnimName);
                    }
                    else if (_animator != null && attackAnimationTriggerName.Length > 0)
                    {
                        _animator.SetTrigger(attackAnimationTriggerName);
                    }

                    // Damage is applied later by the coroutine; the stamp is set now, so the fire
                    // interval counts from animation start.
                    StartCoroutine(delayedAttack());

                    _attackStamp = Time.time;
                    playAttackSound();
                }
			}
		}

		if(_isAttackStarted)
			currentAttackDuration += Time.deltaTime;

		// Refreshed again so _isFiring is already true this frame after a new stamp, which
		// LateUpdate's isAttacking reads.
		updateIsFiringState();
	}

	protected void updateIsFiringState()
	{
		if(_specs != null && _attackStamp >= 0)
		{
			// With stamp 10.0 and corrected rate 0.8, firing is true at 10.5 and false from 10.8.
			_isFiring = (Time.time - _attackStamp) < _specs.GetCorrectedFireRate(getFirerateModifier());
		}
		else
		{
			_isFiring = false;
		}
	}

	public bool GetFireBurstInProgress()
	{
		if(_specs != null)
		{
			// A burst is in progress for fireBurstTime seconds after setForceFire(true).
			if(_fireBurstStartTime > -1 && Time.time < _fireBurstStartTime + _specs.fireBurstTime)
			{
				return true;
			}
			return false;
		}
		return false;
	}

	public void FireBurstHasEnded()
	{
		_fireBurstHasEnded = true;
	}

	public bool HasFireBurstEnded()
	{
		return _fireBurstHasEnded;
	}

    virtual protected void attackStarted()
    {
		if(!_isAttackStarted)
		{
			_isAttackStarted = true;
		}
    }

	virtual protected void attackEnded()
    {
		_isAttackStarted = false;
    	currentAttackDuration = 0;
	}

	virtual public void setForceFire(bool state)
	{
		// true starts a burst and clears the ended flag; false marks the burst ended, which Update
		// acts on when an attack is started.
		_fireBurstHasEnded = !state;
		_fireBurstStartTime = state ? Time.time : -1;

		_forceFire = state;
	}

	virtual public bool isAllowedAttackAngle()
    {
		if(_currentAttackAngle < 0)
			return false;

		// Ranged attacks need the target within 2.5 degrees; melee accepts up to 90, so at 45
		// degrees only melee fires.
		return _currentAttackAngle < 2.5f || (_specs.isMeleeAttack && _currentAttackAngle < 90);
    }

	virtual protected void playAttackSound(bool Attenuation = false, float AttenuationPercentage = 1f)
	{
		if (attackSound != SoundIds.SOUND_NONE)
		{
			SoundSpecs specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(attackSound);

			// Without Attenuation the sound plays at this transform's position; with it, playSound
			// gets the percentage instead, both after attackSoundDelay.
			if(!Attenuation)
				StartCoroutine(PlaySoundAttenuatedDelayed(attackSoundDelay, attackSound, transform));
			else
				StartCoroutine(PlaySoundDelayed(attackSoundDelay, specs, false, AttenuationPercentage));
		}
	}

	private System.Collections.IEnumerator PlaySoundAttenuatedDelayed(float Delay, SoundIds ids, Transform target)
    {
		// The transform is read after the wait, so the sound plays where the unit is when the
		// delay ends.
		yield return new WaitForSeconds(Delay);
		AudioManager.Instance.playSoundAtPosition(ids, target.position, 7.5f, 40f);
	}

	private System.Collections.IEnumerator PlaySoundDelayed(float Delay, SoundSpecs specs, bool IsLoop, float Att)
    {
        yield return new WaitForSeconds(Delay);
        AudioManager.Instance.playSound(specs, IsLoop, Att);
    }

    void LateUpdate()
    {
		if (rotatedTransform && _attackTarget)
        {
			if(isAttacking() || keepRotated)
            {
				Vector3 target = (_attackTarget.transform.position - rotatedTransform.position).normalized;

				// A negative maxAngleDelta snaps facing at once, including pitch; otherwise the
				// direction is flattened and turned at most maxAngleDelta degrees per second, e.g.
				// 90 at a 0.02 s frame turns 1.8 degrees.
				if(maxAngleDelta < 0)
				{
					_localForward = target;
				}
				else
				{
					target.y = 0f;
					_localForward = Vector3.RotateTowards(_localForward, target, Mathf.Deg2Rad * Time.deltaTime * maxAngleDelta, 0f);
				}

				rotatedTransform.forward = _localForward;
			}
        }
    }

	virtual public void setTarget(GameObject target)
	{
		_attackTarget = target;
		if(target != null)
        {
			// The target must carry a Collider; its x half-extent pads the range checks.
			_attackTargetColliderRadius = _attackTarget.GetComponent<Collider>().bounds.extents.x;

			_targetMovementHandler = target.GetComponent<MovementHandler>();
			_targetAttackTarget = target.GetComponent<AttackTarget>();
			_targetHealthHandler = target.GetComponent<HealthHandler>();
		}

		// Facing is resynced so LateUpdate turns from where the transform points now.
		if (rotatedTransform)
        {
			_localForward = rotatedTransform.forward;
		}
	}

	public GameObject getClosestTarget()
	{
		if (LevelInfo.Instance != null && _collider != null)
		{
			// Hostile targets within weapon range of the collider center are searched first;
			// neutral ones only when none is found.
			var result = LevelInfo.Instance.findClosestPriorityAdjusted(_collider.bounds.center, true, HealthType.TYPE_HOSTILE, getRange());
			if(result == null)
				result = LevelInfo.Instance.findClosestPriorityAdjusted(_collider.bounds.center, true, HealthType.TYPE_NEUTRAL, getRange());
			return result;
		}
		return null;
	}

	public void setClosestTarget()
	{
		// Automatic targeting happens only in campaign mode.
		if (ObvaTixGameConfigs.mode == GameMode.CAMPAIGN)
		{
			setTarget(getClosestTarget());
		}
	}

	virtual public GameObject getTarget()
	{
		return _attackTarget;
	}

	public WeaponSpecs getSpecs()
	{
		// Loads specs lazily so callers before Start still get a value.
		if (_specs == null)
		{
			_specs = ListConfig<WeaponSpecs,WeaponIds>.getSpecs(weaponId);
		}

		return _specs;
	}

	virtual public void equipWeapon(WeaponSpecs specs)
	{
		weaponId = specs.id;
		_specs = specs;

		setRange(specs.range);
	}

	virtual public System.Collections.IEnumerator delayedAttack()
	{
		yield return new WaitForSeconds(_contactDelay);
		if (_attackTarget)
		{
			// Hits are allowed up to 1.5× range plus both radii, e.g. range 2 with radii 0.5 and
			// 0.5 gives 4; the callback runs whenever a target exists, hit or not.
			if(Vector3.Distance(_attackTarget.transform.position, transform.position) < ((_specs.range * 1.5f) + _attackTargetColliderRadius + _selfColliderRadius))
			{
				_attackTarget.GetComponent<HealthHandler>().getHit(Vector3.zero, getDamage() * dmgModifier, _specs.damageType, gameObject, false, "", WeaponIds.NOT_SET);	
			}
			if (attackCallback != null)
			{
				attackCallback();
			}
		}
	}
	
	virtual public bool isAttacking()
	{
		return _attackTarget && _isFiring;
	}

	public bool isFiring()
	{
		return _isFiring;
	}

	virtual public float getRange()
	{
		return _specs.range;
	}

	public void setRange(float range)
	{
		_specs.range = range;
	}

	public float getDamage()
	{
		if(!damageIncreaseSkill)
		{
			// Without a skill, damage is the spec damage times its multiplier; with one, the skill
			// value replaces the spec damage.
			return _specs.damage * _specs.damageMultiplier;
		}
		return GameData.Instance.getSkillValue(damageIncreaseSkill.Id, 0, GameData.Instance.getSkills().DamageIncreaseUpgrade) * _specs.damageMultiplier;
	}

	virtual public bool isInAttackRange()
	{
		if (_attackTarget == null)
		{
			return false;
		}

		// Center distance is compared to range plus both radii: range 3 with radii 0.5 and 0.4 is
		// in range below 3.9.
		bool isInAttackRange = 
			Vector3.Distance(transform.position, _attackTarget.transform.position) < (_specs.range + _attackTargetColliderRadius + _selfColliderRadius);

		return isInAttackRange;
    }

	virtual public bool isTargetingAllowed()
	{
		if (preventAttacks)
		{
			return false;
		}
		return true;
	}

	public bool isZeroPriority()
	{
		// A target with no AttackTarget component also counts as zero priority.
		return _targetAttackTarget == null || _targetAttackTarget.defaultPriority == 0;
	}

	void onDestroy()
	{
		StopAllCoroutines();
	}

	public WeaponSpecs GetSpecs()
	{
		return _specs;
	}

	public void SetIsAutoAim(bool autoAim)
	{
		_isAutoAim = autoAim;
	}

	public bool GetIsAutoAim()
	{
		return _isAutoAim;
	}

	public	bool GetIsFiring()
	{
		return _isFiring;
	}
}
