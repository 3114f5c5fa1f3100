/*
 * Runs the player's melee attacks on top of AttackHandler. Update drops a target that is inactive
 * or dead, starts a swing when an attack is requested and the target lies within 45 degrees of the
 * facing, and blends the FullBodyAnims animator layer in while firing, freezing movement until the
 * layer fades out again. Each swing runs delayedAttack, which waits for the weapon's contact delay
 * and then damages either every hostile in a cone or the single target in reach, with optional
 * knockback and pooled hit effects. A targeting indicator marks the current target until the
 * mission's evacuation starts, and equipWeapon swaps the weapon model under weaponSpawnTransform.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using ThirdPerson = UnityStandardAssets.Characters.ThirdPerson;
using Random = UnityEngine.Random;

public class PlayerMeleeHandler : AttackHandler
{
	public Transform weaponSpawnTransform;
	public AudioSource MeleeWeaponSwingAudioSource;
	public GameObject targetingIndicatorPrefab;

	private GameObject _meleeWeaponGameObject;
	private GameObject _targetingIndicator;


	private GameObject _previousTarget;
	private Collider _targetCollider;
	private TrailRenderer _trailRender;
	private MovementHandler _movementHandler;
	private ThirdPerson.ThirdPersonCharacter _thirdPersonCharacter;
	private PlayerController _playerController;
	private PlayerHealthHandler _playerHealthHandler;
	private int _animatorFullBodyAnimsLayerIndex;
	private bool _meleeAnimatorLayerEnabled;
	private float _meleeAnimatorLayerWeight;
	private int _animatorMeleeAttackRollHash;
	private int _meleeSoundIndexToPlay;
	private int _lastmeleeSoundIndexToPlay;

	private bool _evacuationHasStarted = false;

	private Coroutine _delayedAttackCoroutine;
		
	protected override void Awake()
	{
		base.Awake();
		_animator = GetComponent<Animator>();
		_animatorFullBodyAnimsLayerIndex = _animator.GetLayerIndex("FullBodyAnims");
		_animatorMeleeAttackRollHash = Animator.StringToHash("MeleeAttackRoll");
		MissionController.Instance.EvacuationStartedAction += OnEvacuationStartedAction;
	}
	
	protected override void Start()
	{
		_movementHandler = GetComponent<MovementHandler>();
		_thirdPersonCharacter = GetComponent<ThirdPerson.ThirdPersonCharacter>();
		_playerController = GetComponent<PlayerController>();
		_playerHealthHandler = GetComponent<PlayerHealthHandler>();

		base.Start();

		// Only logs the mismatch; the handler keeps running with those specs.
		if (!_specs.isMeleeAttack)
		{
			Debug.LogError("Assigned a ranged attack for a melee attack handler!");
		}

		if (targetingIndicatorPrefab)
		{
			_targetingIndicator = Instantiate(targetingIndicatorPrefab);
			_targetingIndicator.SetActive(false);
		}

		// Fills the hit effect pool up front when it does not exist yet, so ShowHitFx can take
		// from it during swings.
		if (_specs.meleeHitFx != PoolIds.POOLED_UNNASSIGNED)
		{
			PoolSpecs poolSpecs = PoolConfig.getSpecs(_specs.meleeHitFx);

            if (!PoolConfig.PoolExists(poolSpecs))
            {
                poolSpecs.poolSize = poolSpecs.initialPoolSize;
                PoolConfig.AddNewElementsToPool(poolSpecs);
            }
        }

		_contactDelay = _specs.meleeContactDelay;
	}

	protected virtual void playAttackSound(bool Attenuation = false, float AttenuationPercentage = 1.0f)
	{
		if (MeleeWeaponSwingAudioSource != null)
		{
			AudioSourceAndClips.PlaySound(MeleeWeaponSwingAudioSource, _specs.meleeAttackAudioClips, ref _meleeSoundIndexToPlay, ref _lastmeleeSoundIndexToPlay);
		}
	}
		
	protected override void Update()
	{
		updateIsFiringState();

		if (_attackTarget)
		{
			if (!_attackTarget.activeSelf || _targetHealthHandler.isDead())
			{
				setTarget(null);
			}
		}
			
		// -1 means no attack this frame, which isAllowedAttackAngle rejects; it becomes 0 once an
		// attack is requested.
		_currentAttackAngle = -1f;
		
		if (!preventAttacks && allowAttack && !_isFiring && _forceFire)
		{
			_currentAttackAngle = 0f;

			// Angle on the ground plane between facing and the direction to the target: straight
			// ahead gives 0 and passes, a target at the side gives 90 and blocks the swing.
			// Without a target the angle stays 0 and the swing goes ahead.
			if (_attackTarget)
			{
				Vector2 vec1 = new Vector2(_attackTarget.transform.position.x - transform.position.x, _attackTarget.transform.position.z - transform.position.z);

				_currentAttackAngle = Vector2.Angle(vec1, new Vector2(transform.forward.x, transform.forward.z));
			}

			if (isAllowedAttackAngle())
			{
				// The int overload of Random.Range excludes its upper bound, so the roll is 0, 1
				// or 2.
				_animator.SetInteger(_animatorMeleeAttackRollHash, Random.Range(0, 3));

				_playerController.FireTrigger();
				// The handle is kept so OnDisable can stop a pending hit.
				_delayedAttackCoroutine = StartCoroutine(delayedAttack());
				_attackStamp = Time.time;
				playAttackSound();
			}
		}

		// When firing begins, the player turns toward the last joystick aim point if aiming, and
		// movement stops so the swing plays in place.
		if (_isFiring && !_meleeAnimatorLayerEnabled)
		{
			_meleeAnimatorLayerEnabled = true;
			_meleeAnimatorLayerWeight = 0;

			if (TargetAimJoystickHandler.Instance.GetIsAimed())
            {
                transform.LookAt(TargetAimJoystickHandler.Instance.GetLookAtAimPosition(transform.position, 
					TargetAimJoystickHandler.Instance.GetLastAimingAngle(), 
					TargetAimJoystickHandler.Instance.GetLastAimingDistance()));	
			}
			
			_movementHandler.setTarget(null);
			_movementHandler.enabled = false;
			_thirdPersonCharacter.Stop();
		}
			
		if (_meleeAnimatorLayerEnabled)
		{
            // To prevent the weapon to become visible if the player dies while attacking.
            if (_playerHealthHandler.isDead())
            {
                _meleeAnimatorLayerWeight = 0;
            }
            else
            {
                // Weight changes by deltaTime / 0.1, so a full fade takes 0.1 s, about 6 frames at
                // 60 fps.
                if (_isFiring)
                {
                    _meleeAnimatorLayerWeight += Time.deltaTime / 0.1f;
                }
                else
                {
                    _meleeAnimatorLayerWeight -= Time.deltaTime / 0.1f;
                }
            }
			

			_meleeAnimatorLayerWeight = Mathf.Clamp(_meleeAnimatorLayerWeight, 0, 1);
			_animator.SetLayerWeight(_animatorFullBodyAnimsLayerIndex, _meleeAnimatorLayerWeight);

			// Movement returns only once the layer has fully faded out; death forces weight 0, so
			// this also runs then.
			if (_meleeAnimatorLayerWeight <= 0)
			{
				_meleeAnimatorLayerEnabled = false;
				_movementHandler.enabled = true;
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
					// A deactivated target is forgotten, so if it comes back the indicator plays
					// its pop-in again.
					if (_previousTarget && !_previousTarget.activeSelf)
						_previousTarget = null;

					_targetingIndicator.SetActive(false);
				}
			}
			else
			{
				_targetingIndicator.SetActive(false);
			}
		}
	}

	private void OnDisable()
	{
		// Leaves a disabled handler with no pending hit, the layer at 0, movement on, the trail
		// hidden and no target.
		if (_delayedAttackCoroutine != null) StopCoroutine(_delayedAttackCoroutine);
		
		if (_animator && _movementHandler)
		{
			_animator.SetLayerWeight(_animatorFullBodyAnimsLayerIndex, 0);
            _meleeAnimatorLayerEnabled = false;
            _movementHandler.enabled = true;
        }

        if (_trailRender)
        {
            _trailRender.enabled = false;
        }

        setTarget(null);
	}

	public override bool isAllowedAttackAngle()
	{
		if (_currentAttackAngle < 0)
		{
			return false;
		}

		// 45 angle is an arbitrary value.
		return _currentAttackAngle < 45;
	}

	public override void equipWeapon(WeaponSpecs weaponSpecs)
	{
		// Equipping the same specs again keeps the current weapon model.
		if (_specs == weaponSpecs)
		{
			return;
		}

		// The base handler receives a copy of the specs, while the prefab path is still read from
		// the specs passed in.
		var modifiedWeaponSpecs = weaponSpecs.copy();

		var skills = GameData.Instance.getSkills();

		base.equipWeapon(modifiedWeaponSpecs);
			
		if (_meleeWeaponGameObject)
		{
			Destroy(_meleeWeaponGameObject);
		}
			
		// The new prefab is loaded from Resources and parented to weaponSpawnTransform; its trail
		// stays off until delayedAttack turns it on.
		_meleeWeaponGameObject = (GameObject) Instantiate(Resources.Load(weaponSpecs.weaponPrefabPath),weaponSpawnTransform);
        _trailRender = _meleeWeaponGameObject.GetComponentInChildren<TrailRenderer>();
            
        if (_trailRender)
        {
            _trailRender.enabled = false;
        }
	}

	private void ShowHitFx(Vector3 targetPosition)
	{
		if (_specs.meleeHitFx != PoolIds.POOLED_UNNASSIGNED)
		{
			GameObject hitFx = PoolConfig.getFromPool(_specs.meleeHitFx);
			hitFx.transform.position = targetPosition;
		}
	}

	private IEnumerator KnockbackTarget(GameObject target, Vector3 dir, float force)
	{
		Rigidbody rb = target.GetComponent<Rigidbody>();
		bool addedBody = rb == null;
		if (rb == null)
		{
			// Targets without a body get a temporary one, removed after 1 s; one that had a body
			// already keeps it.
			rb = target.AddComponent<Rigidbody>();
		}

		rb.AddForce(dir * force, ForceMode.Impulse);
		yield return new WaitForSeconds(1f);

		// The null check covers a body destroyed elsewhere during the one second wait.
		if (addedBody && rb != null)
		{
			Destroy(rb);
		}
	}

	private void HitTarget(HealthHandler targetHealthHandler, float targetColliderRadius, bool knockback)
	{
		targetHealthHandler.getHit(Vector3.zero, getDamage(), _specs.damageType, gameObject, false, "", weaponId);
		// The hit effect is raised by the collider radius above the target's position.
		ShowHitFx(targetHealthHandler.transform.position + Vector3.up * targetColliderRadius);
		targetHealthHandler.playMeleeHitSound();
		if (knockback)
		{
			// Started on LevelController, so the knockback and its Rigidbody cleanup go on even if
			// this object is disabled and its own coroutines stop.
			LevelController.Instance.StartCoroutine(KnockbackTarget(targetHealthHandler.gameObject, transform.forward, _specs.meleeKnockbackForce));
		}
	}
	
	public override IEnumerator delayedAttack()
	{
		if (_trailRender)
		{
			_trailRender.enabled = true;
		}

		yield return new WaitForSeconds(_contactDelay);

		// A positive meleeAttackAngle hits every hostile in a cone of that full width, passed on
		// as a half angle: 90 checks 45 degrees each side. Reach is range plus both collider
		// radii, e.g. 2 + 0.5 + 0.4 = 2.9.
		if (_specs.meleeAttackAngle > 0)
		{
			float distance = _specs.range + _attackTargetColliderRadius + _selfColliderRadius;
			List<ObjectInfo> targets = LevelInfo.Instance.GetObjectsInConeWithHealthHandler(transform, _specs.meleeAttackAngle * 0.5f, distance);
			for (int i = 0; i < targets.Count; i++)
			{
				if (targets[i].healthHandler.type == HealthType.TYPE_HOSTILE)
				{
					// Knockback applies only to targets with an AI controller.
					bool isKnockback = _specs.meleeKnockbackForce > 0f && targets[i].aiController;
					HitTarget(targets[i].healthHandler, targets[i].colliderRadius, isKnockback);
				}
			}
		}
		else if (_attackTarget)
		{
			// Otherwise only the current target can be hit, with 25% more reach, compared as
			// squared distances: range 2 with radii 0.5 and 0.4 gives 3.4, so the squared distance
			// must be below 11.56.
			float distance = _specs.range * 1.25f + _attackTargetColliderRadius + _selfColliderRadius;
			if ((_attackTarget.transform.position - transform.position).sqrMagnitude < distance * distance)
			{
				bool isKnockback = _specs.meleeKnockbackForce > 0f && _attackTarget.GetComponent<AIController>();
				HitTarget(_targetHealthHandler, _attackTargetColliderRadius, isKnockback);
			}
		}

		if (attackCallback != null)
		{
			attackCallback();
		}

        // The contact wait is scaled time, this one real time; firerate 0.8 and delay 0.3 turn the
        // trail off 0.5 s after contact.
        if (_trailRender)
		{
			yield return new WaitForSecondsRealtime(_specs.firerate - _contactDelay);
			_trailRender.enabled = false;
		}
	}

	private void setTargetingIndicator(GameObject target, Collider targetCollider)
	{
		// Without a collider the indicator sits at the target's pivot at scale 0.2; with one it
		// sits at the bottom centre of the bounds, scaled by the smaller of width and height over
		// 7.5, e.g. 1.5 by 2 gives 0.2.
		float scale = 0.2f;

		_targetingIndicator.SetActive(true);
		Vector3 pos = target.transform.position;
		if (targetCollider)
		{
			pos = targetCollider.bounds.center + Vector3.down * targetCollider.bounds.extents.y;
			scale = Mathf.Min(targetCollider.bounds.size.x, targetCollider.bounds.size.y) / 7.5f;
		}

		_targetingIndicator.transform.position = pos;

		// Each new target makes the indicator start at double size and shrink to its scale over
		// 0.5 s; the same target only moves it.
		if (_previousTarget != target)
		{
			_previousTarget = target;
			_targetingIndicator.transform.localScale = Vector3.one * scale * 2;
			_targetingIndicator.transform.DOScale(scale, 0.5f).SetEase(Ease.OutExpo);
		}
	}

	public override void setTarget(GameObject target)
	{
		base.setTarget(target);

		if (target != null)
		{
			// The collider is cached for setTargetingIndicator; clearing the target also hides the
			// indicator at once.
			_targetCollider = target.GetComponent<Collider>();
		}
		else
		{
			_targetCollider = null;
			if (_targetingIndicator != null)
				_targetingIndicator.SetActive(false);
		}
	}

	public GameObject GetWeaponGameObject()
    {
		return _meleeWeaponGameObject;
	}

	private void OnValidate()
	{
		// Whenever the inspector values are validated, maxAngleDelta is forced back to -1.
		maxAngleDelta = -1;
	}

	private void OnDestroy()
	{
		// Skips unsubscribing when no MissionController instance remains.
		if (MissionController.Instance != null)
		{
			MissionController.Instance.EvacuationStartedAction -= OnEvacuationStartedAction;
		}
	}

	private void OnEvacuationStartedAction()
	{
		// Nothing in this class clears the flag, so once evacuation begins the indicator stays
		// hidden.
		_evacuationHasStarted = true;
	}
}
