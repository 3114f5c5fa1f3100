/*
 * Drives one AI unit each frame. Update first handles falling out of the level and grounding.
 * While the unit is alive and unlocked, it switches MovementHandler and AttackHandler on or off
 * and retargets at most every 0.5 s; once health reports death, it calls kill while the collider
 * is still enabled. It also plays the spawn sequence and picks idle or run animations. Animation
 * runs through a legacy Animation component or, when isAnimationControllerActive is set, through
 * an Animator driven by hashed parameters. HealthHandler callbacks link death to kill recording
 * and the star condition, and its attacked callback feeds attackedBy, which may override the
 * target findTarget picked.
 */
using UnityEngine;


public class AIHandler : MonoBehaviour, IResetable
{
	// animations
	public bool				isAnimationControllerActive;

	public AnimationClip	run;
	public AnimationClip	idle;
	public AnimationClip	spawn;
	public string			spawnAnimatorTriggerName;

	public float			runAnimationSpeed = 1f;

	// config
	public PoolIds			spawnEffect;
	public SoundIds			SpawnSoundEffect = SoundIds.SOUND_NONE;
	[Range(0f, 1f)]public float			SpawnSoundEffectProbability = 1f;
	
	public float			BossModeScaler = 2.5f; 

	public EnemyIds			enemyId;

	public bool				recordKillFlag = true;

		// enemy or player ai
	public bool				isPlayerOwned = false;

		// targeting
	protected int 			_targetPriority = 0;

	// cache
	protected HealthHandler				_healthHandler;
	protected AttackHandler				_attackHandler;
	protected MovementHandler			_movementHandler;
	protected StatusEffectHandler		_statusHandler;
	protected Animation					_animation;
	protected Collider					_collider;
	protected Rigidbody					_rigidBody;
	protected float						_groundedY;

	public SoundIds						deathSound;

	// state
	protected bool						_spawnPlayed = false;
	protected bool						_spawnFinished = false;

	protected float						_lastTargetCheckStamp;
	protected bool						_lockInternalState;	// no spawn or activity or someting is happening; e.g. used by wobbling effect
	private Animator 					currentAnimator;
	Coroutine							_stateRoutine;
	private bool isPoolCreated;
	
	/// <summary>
	/// Parameter names are hashed once so the per-frame SetBool calls skip string lookups.
	/// </summary>
	static readonly int					IsStopped = Animator.StringToHash("IsStopped");
	static readonly int					IsDeath = Animator.StringToHash("IsDeath");
	static readonly int					IsWalking = Animator.StringToHash("IsWalking");

	protected virtual void Awake()
	{
		_rigidBody = GetComponent<Rigidbody>();
		
		// The Animator is looked up in both modes; in legacy mode it is switched off so it does
		// not fight the Animation component.
		if(isAnimationControllerActive)
		{
			currentAnimator = GetComponentInChildren<Animator>();
		}
		else
		{
			currentAnimator = GetComponentInChildren<Animator>();
			if(currentAnimator)
			{
				currentAnimator.enabled = false;
			}
		}
		
	}


	protected virtual void OnEnable()
	{
		// Turn on gravity for Blind cowboys
		if(_rigidBody != null)
		{
			// Y is released on enable so the body can fall under gravity; Update freezes it again
			// once isGrounded holds.
			_rigidBody.constraints &= ~RigidbodyConstraints.FreezePositionY;
		}
		
		// Height at which the box's bottom face sits at y = 0, in unscaled units: half the box
		// height minus its center offset. Example: size.y 2 and center.y 0 give 1, so with
		// localScale.y 1.5 isGrounded expects y = 1.5.
		_groundedY = GetComponent<BoxCollider>().size.y * 0.5f - GetComponent<BoxCollider>().center.y;

		_healthHandler = GetComponent<HealthHandler>();
		if(_healthHandler)
		{
			// Registered here and removed in OnDisable, so each enable and disable cycle adds and
			// removes the same pair.
			_healthHandler.addOnDeathCallback(recordKillEvent);
			_healthHandler.addOnDeathCallback(CheckStarCondition);
		}
	}
	
	protected virtual void OnDisable()
	{
		if(_healthHandler)
		{
			_healthHandler.removeOnDeathCallback(recordKillEvent);
			_healthHandler.removeOnDeathCallback(CheckStarCondition);
		}
	}


	protected virtual void Start()
	{
		if(_healthHandler)
		{
			// Assigned rather than added, so this replaces any earlier attacked callback on the
			// HealthHandler.
			_healthHandler.attackedCallback = attackedBy;
		}

		_attackHandler = GetComponent<AttackHandler>();
		_movementHandler = GetComponent<MovementHandler>();
		_statusHandler = GetComponent<StatusEffectHandler>();
		_animation = GetComponentInChildren<Animation>();
		_collider = GetComponent<Collider>();
		if(_movementHandler && run && !isAnimationControllerActive)
		{
				// Run clip speed is set only in legacy mode; the Animator path ignores
				// runAnimationSpeed.
				_animation[run.name].speed = runAnimationSpeed;
		}
		_lockInternalState = false;
		_lastTargetCheckStamp = 0;
		
		// The spawn-effect pool is filled once per instance; Update pulls a spawn effect only when
		// this ran, so an unassigned id never reaches the pool.
		if(!isPoolCreated)
		{
			if(spawnEffect != PoolIds.POOLED_UNNASSIGNED)
			{
				PoolSpecs specs = ListConfig<PoolSpecs, PoolIds>.getSpecs(spawnEffect);
				specs.poolSize = specs.initialPoolSize;
				ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(specs);		
				isPoolCreated = true;
			}
		}
	}
	
	bool isGrounded()
	{
		// The tolerance is 0.0001 world units, so a body resting even slightly above the computed
		// height counts as airborne and keeps Y unfrozen.
		return Mathf.Abs(transform.position.y - _groundedY * transform.localScale.y) < 0.0001f;		// y pos = 0 if grounded
	}

	/// <summary>
	/// update routine
	/// </summary>
	protected virtual void Update()
	{
		// kill if fallen off level
		if(Mathf.Abs(transform.position.y) > 1000)
		{
			// More than 1000 units above or below the origin counts as fallen out; units with
			// health get zero health, others are just deactivated.
			if(_healthHandler)
			{
				_healthHandler.setHealth(0);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		
		// Turn on the y-axis position constraint for Blind cowboys
		if(_rigidBody != null && (_rigidBody.constraints & RigidbodyConstraints.FreezePositionY) == 0 && isGrounded())
		{
			_rigidBody.constraints |= RigidbodyConstraints.FreezePositionY;
		}

		// life handling
		if(!_healthHandler || !_healthHandler.isDead())
		{
			// behaviour handling
			if(!_lockInternalState)
			{
					// enable movement
					if(_movementHandler && _movementHandler.movementVector != null)
					{
						// Movement takes precedence when a movement vector is set; the attack
						// handler is switched on in this step only when there is none.
						_movementHandler.enabled = true;
					}
					else if(_attackHandler)
					{
						_attackHandler.enabled = true;
					}
	
					if(_attackHandler && _attackHandler.isAttacking())
					{
						// stop movement while attack
						if(_movementHandler)
						{
							// Attacking freezes movement, but zero-priority attacks re-enable it
							// just below, so the unit keeps walking while it throws and keeps
							// looking for a better target.
							_movementHandler.enabled = false;
						}
	
						// handle zero priority attacks like throwing knives
						if(_attackHandler.isZeroPriority())
						{
							if(_movementHandler)
							{
								_movementHandler.enabled = true;
							}
	
							// look for other targets when standing around
							if(Time.time - _lastTargetCheckStamp > 0.5f)
							{
								// Retargeting is throttled by the stamp that findTarget writes, so
								// a search runs at most once every 0.5 s.
								findTarget();
							}
						}
					}
					else
					{
						if(_movementHandler)
						{
							_movementHandler.enabled = true;
						}
	
						// look for other targets when standing around
						if((
					            _movementHandler != null && 
					            _movementHandler.enabled && 
					            _movementHandler.movementVector == null && 
					            !_movementHandler.hasTarget()) || 
					            (_attackHandler != null &&
					            _attackHandler.enabled && (
					                    _attackHandler.getTarget() == null ||
					                    !_attackHandler.getTarget().activeSelf ||
					                    !_attackHandler.getTarget().GetComponent<HealthHandler>().enabled ||
					                    _attackHandler.getTarget().GetComponent<HealthHandler>().getHealth() <= 0)))
						{
							// Reached when movement is idle with neither vector nor target, or
							// when the attack target is gone, inactive, has a disabled
							// HealthHandler, or has health at or below zero.
							if(Time.time - _lastTargetCheckStamp > 0.5f)
							{
								findTarget();
							}
						}
					}
			}
		}
		// dead state: killed once (the kill turns the collider off), not again each frame while a burner burns the body away
		else if (_collider.enabled)
		{
			kill();
		}


		// spawn effect
		if(!_spawnPlayed)
		{
			// The spawn step needs a legacy spawn clip or, in Animator mode, a non-empty trigger
			// name; without either it still emits the effect and sound and marks spawn as played.
			if((spawn != null && _animation != null) || (isAnimationControllerActive && spawnAnimatorTriggerName.Length > 0))
			{
				if(spawn != null && _animation != null && _animation.GetClip(spawn.name) != null)
				{
					_animation.Play(spawn.name);
				}
				if(isAnimationControllerActive)
				{
					currentAnimator.enabled = true;
					currentAnimator.SetTrigger(spawnAnimatorTriggerName);
				}
				
				// Locking plus disabling both handlers keeps the unit still during spawn; the
				// block below releases all three once the legacy animation stops.
				_lockInternalState = true;
				if(_movementHandler)
				{
					_movementHandler.enabled = false;
				}
				if(_attackHandler)
				{
					_attackHandler.enabled = false;
				}
			}

			if(spawnEffect != PoolIds.POOLED_UNNASSIGNED && isPoolCreated)
			{
				GameObject spawnEffectGo = ListConfig<PoolSpecs, PoolIds>.getFromPool(spawnEffect);
				spawnEffectGo.transform.position = transform.position;
			}

			// The sound plays with chance SpawnSoundEffectProbability; the default of 1 plays it
			// on every spawn.
			if(SpawnSoundEffect != SoundIds.SOUND_NONE && Random.Range(0f, 1f) <= SpawnSoundEffectProbability)
			{
				AudioManager.Instance.playSoundAtPosition(SpawnSoundEffect, gameObject.transform.position, 7.5f, 40);
			}

			_spawnPlayed = true;
		}
		if(_spawnPlayed && !_spawnFinished)
		{
			// When _animation is null, spawn counts as finished in the same frame it started, so
			// Animator spawn triggers are not waited on.
			if(_animation == null || (_animation != null && !_animation.isPlaying))
			{
				_spawnFinished = true;
				if(_movementHandler)
				{
					_movementHandler.enabled = true;
				}
				if(_attackHandler)
				{
					_attackHandler.enabled = true;
				}

				_lockInternalState = false;
			}
		}
		// idle animation handling
		else
		{
			// Because this is the else of the spawn-wait check, idle and run are chosen only after
			// spawn has finished, not in the frame it completes.
			if(_movementHandler && _movementHandler.enabled)
			{
				if(_movementHandler.hasReachedTarget() || !_movementHandler.hasTarget())
				{
					if(idle != null && !isAnimationControllerActive)
					{
						_animation.Play(idle.name);
					}
					else if(isAnimationControllerActive)
					{
						currentAnimator.SetBool(IsWalking, false);
					}
				}
				else
				{
					if(run != null && !isAnimationControllerActive)
					{
						_animation.Play(run.name);	
					}
					else if(isAnimationControllerActive)
					{
						currentAnimator.SetBool(IsWalking, true);
					}
				}
			}
			else if(_attackHandler && !_attackHandler.isAttacking())
			{
				if(idle != null && !isAnimationControllerActive)
				{
					_animation.Play(idle.name);	
				}
			}
		}
	}

	public void stopAnimation()
	{
		if(_animation != null && !isAnimationControllerActive)
		{
			_animation.Stop();
		}
		else if(isAnimationControllerActive)
		{
			// In Animator mode the Animator is disabled too, so startAnimation must be called to
			// resume; legacy clips resume when Update next plays idle or run.
			currentAnimator.SetBool(IsStopped, true);
			currentAnimator.enabled = false;
		}
	}

	public void startAnimation()
	{
		if(isAnimationControllerActive)
		{
			currentAnimator.SetBool(IsStopped, false);
			currentAnimator.enabled = true;
		}
	}

	/// <summary>
	/// lock agent state handling for some amount of time; used by wobbling effect
	/// </summary>
	/// <param name="time">Time.</param>
	public void lockInternalState(float time)
	{
		// Each call restarts the timer, so the last call decides the unlock time: lock(2) at t=0
		// followed by lock(0.5) at t=1 unlocks at t=1.5.
		_lockInternalState = true;
		if(_stateRoutine != null)
		{
			StopCoroutine(_stateRoutine);
		}
		_stateRoutine = StartCoroutine(unlockState(time));
	}

	System.Collections.IEnumerator unlockState(float delay)
	{
		yield return new WaitForSeconds(delay);

		_stateRoutine = null;
		_lockInternalState = false;
	}


	/// <summary>
	/// get center of enemy
	/// </summary>
	/// <returns></returns>
	protected Vector3 getCenter()
	{
		if(_collider)
		{
			// Collider bounds center is used when present, so distance checks measure from the
			// body's middle rather than its pivot.
			return _collider.bounds.center;
		}
		return transform.position;
	}

	/// <summary>
	/// look for other targets if empty
	/// </summary>
	protected virtual void findTarget()
	{
		// The stamp is set even when nothing is found, so failed searches are throttled to one per
		// 0.5 s as well.
		_lastTargetCheckStamp = Time.time;

		GameObject target = LevelInfo.Instance.findClosestPriorityAdjusted(getCenter(), HealthType.TYPE_FRIENDLY);
		if(target != null)
		{
			AttackTarget targetStats = target.GetComponent<AttackTarget>();

			// Targets without AttackTarget count as priority 0, which any positive attacker
			// priority in attackedBy overrides.
			_targetPriority = (targetStats == null) ? 0 : targetStats.defaultPriority;

			if(_attackHandler)
			{
				_attackHandler.setTarget(target);
			}
			if(_movementHandler)
			{
				_movementHandler.setTarget(target);
			}
			return;
		}
	}
	
	private void recordKillEvent(GameObject go)
	{
		if(recordKillFlag)
		{
			GameData.Instance.recordKill(enemyId, gameObject, WeaponIds.NOT_SET, "");
		}
	}

	/// <summary>
	/// kill
	/// </summary>
	protected virtual void kill()
	{
		kill(true, true);
	}
	
	public virtual void kill(bool playDeathSound, bool recordDeath)
	{
		if(!recordDeath)
		{
			// Removing the callback before _healthHandler.kill below means recordKillEvent is not
			// registered when that kill runs; the spawn count is reduced instead.
			_healthHandler.removeOnDeathCallback(recordKillEvent);
			GameData.Instance.DecreaseEnemySpawnCount();
		}

		if(isAnimationControllerActive)
		{
			currentAnimator.SetBool(IsDeath, true);
		}
		if(playDeathSound && deathSound != SoundIds.SOUND_NONE)
		{
			AudioManager.Instance.playSoundAtPosition(deathSound, gameObject.transform.position, 7.5f, 40);
		}
		if(_movementHandler)
		{
			_movementHandler.enabled = false;
			_movementHandler.setTarget((GameObject)null);
		}
		if(_attackHandler)
		{
			_attackHandler.enabled = false;
			_attackHandler.StopAllCoroutines();
			_attackHandler.setTarget(null);
		}
		if(_healthHandler)
		{
			_healthHandler.kill();
		}
		else
		{
			gameObject.SetActive(false);
		}
		if(_stateRoutine != null)
		{
			StopCoroutine(_stateRoutine);
			_stateRoutine = null;
		}
	}

	/// <summary>
	/// target finding when attacked
	/// </summary>
	/// <param name="attacker"></param>
	protected virtual void attackedBy(GameObject attacker)
	{
		if(attacker == null)
		{
			return;
		}
		AttackTarget attackerTarget = attacker.GetComponent<AttackTarget>();

		int attackerPriority = (attackerTarget == null) ? 0 : attackerTarget.attackerPriority;

		// Only a strictly higher priority switches targets, and never mid-attack: at priority 0 an
		// attacker of priority 2 takes over, and a second attacker also at 2 does not.
		if(_targetPriority < attackerPriority)
		{
			if(_attackHandler == null || !_attackHandler.isAttacking())
			{
				_targetPriority = attackerPriority;
				if(_attackHandler)
				{
					_attackHandler.setTarget(attacker);
				}
				if(_movementHandler)
				{
					_movementHandler.setTarget(attacker);
				}
			}
		}
	}



	// =============================================================
	// interface implementation
	// =============================================================

	/// <summary>
	/// reset
	/// </summary>
	public virtual void reset()
	{
		// Clearing both flags makes the next Update run the spawn block again, relocking and
		// disabling the handlers until the animation finishes.
		_spawnPlayed = false;
		_spawnFinished = false;

		// play spawn animation
		if(_animation != null)
		{
			_animation.Stop();
			if(spawn != null && _animation.GetClip(spawn.name) != null)
			{
				_animation.Play(spawn.name);
			}
		}

		if(_stateRoutine != null)
		{
			StopCoroutine(_stateRoutine);
		}
		_stateRoutine = null;

		if(_rigidBody != null)
		{
			// Zeroed so velocity from before the reset does not carry over.
			_rigidBody.velocity = Vector3.zero;
		}
	}
	
	
	/// <summary>
	/// check whether kill should increment star condition
	/// </summary>
	/// <param name="go"></param>
	private void CheckStarCondition(GameObject go)
	{
		// Only kills whose last damage came from the player count toward the star condition, and
		// only when a LevelController with a callback exists.
		if (_healthHandler.isLastDamageFromPlayer && LevelController.Instance && LevelController.Instance.AIKillCallback != null)
		{
			LevelController.Instance.AIKillCallback();	// for star condition
		}
	}
}
