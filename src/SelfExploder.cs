/*
 * Explosive component that damages objects within a radius, applies a status effect to them and
 * then deactivates its GameObject. Start caches components, resets state, computes damage, radius
 * and effect values once and creates the explosion effect pool if needed. Update explodes an
 * active object when its lifetime runs out or, with explodeOnDeath, when its HealthHandler is
 * dead, and it draws growing radius circles and plays a ticking sound that speeds up. Collisions
 * can explode it, start its lifetime, point nearby chasers at the owner and start the ticking;
 * reset restores the state for reuse.
 */
using System.Collections;using System.Collections.Generic;using CodeStage.AntiCheat.ObscuredTypes;using UnityEngine;
/**
 * This component make a game object explode, simply attach this component to
 * a prefab that contains (a) collider, (b) transform. Note that the collider
 * or one of its children need to have health handler for this explosion to cause
 * any damage. (ala a health handler)
 */
public class SelfExploder : BulletHitReaction, IResetable
{
	[Tooltip("If enabled, also add a HealthHandler")]
	public bool explodeOnDeath;
	public bool explodeOnCollision;
	[Tooltip("If enabled, lifeTime will start after we collide")]
	public bool triggerOnCollision;
	public float lifeTime;
	/// <summary>
	/// Set from getDamage during init; explode multiplies it by damageModifier.
	/// </summary>
	[HideInInspector] public ObscuredFloat dmg;
	public float damageBase;
	public bool damageScalesWithDifficulty;
	public float dmgRadius;
	[Tooltip("<= 0 to disable, normal strength is ~1")]
	public float cameraShakeStrength;
	public bool drawAtTarget;
	public bool drawLifeWarning;
	public float damageModifier = 1f;
	public WeaponIds damageSourceWeaponId = WeaponIds.NOT_SET;
	public HealthType[] targetTypes;
	/// <summary>
	/// Example: a reduction of 0.75 turns 40 damage into 10 against TYPE_FRIENDLY targets.
	/// </summary>
	[Range (0, 1)]
	[Tooltip("If damage is done to TYPE_FRIENDLY, this will adjust how much damage is reduced.")]
	public float friendlyFireReduction;
	[Tooltip("If true, effect will be scaled (scale = radius x 2)")]
	public bool scaleExplodeEffect;
	public PoolIds explodeEffect;

	public SoundIds OnCollisionSoundId = SoundIds.SOUND_NONE;
	public bool CollisionSoundPlayerOnFirstCollisionOnly = true;
	
	/// <summary>
	/// Ticking starts at the first collision, and each tick divides the gap by the divider down to
	/// the minimum: start 0.5, divider 2 and minimum 0.1 give gaps 0.25, 0.125, 0.1, 0.1.
	/// </summary>
	public SoundIds PreBlowUpTickingSound = SoundIds.SOUND_NONE;
	public float PreBlowUpTickingSoundStartGapTime = 0.5f;
	public float PreBlowUpTickingSoundMinimumGapTime = 0.1f;
	[Range (1.1f, 5f)]
	public float PreBlowUpTickingSoundGapDivider = 2f;
	
	private bool OnCollisionSoundWasPlayed;
	private float NextTick;
	private float NextTickGap;
	private bool FirstCollisionTookPlace;
	
	public SoundIds soundEffect;
	public StatusEffectIds effect;
	public float effectDuration;
	[HideInInspector] public float effectDps;
	[HideInInspector] public float dpsBase;
	public bool dpsScalesWithDifficulty;

	public LineRenderer lifeLineRenderer;

	public string sourceId = "";
	/// <summary>
	/// When set, a skill replaces the matching base value with GameData's skill value;
	/// weaponDamageSkill takes precedence over damageSkill.
	/// </summary>
	public Skill damageSkill;
	public Skill weaponDamageSkill;
	public Skill radiusSkill;
	public Skill effectDurationSkill;
	public Skill effectDamageSkill;
	protected HealthHandler _healthHandler;
	protected bool _hasExploded;
	/// <summary>
	/// _lifeStart marks when the lifetime began; _isActive gates the lifetime explosion and the
	/// radius drawing in Update.
	/// </summary>
	protected float _lifeStart;
	protected bool _isActive;
    public bool isDamageFromGear = false;

    private GameObject _owner;
	private LineRenderer _lineRenderer;
	private AISoundSource _aiSoundSource;
	protected MovementHandler _movementHandler;
	private float _lineRadius;
	/// <summary>
	/// Captured once in init before skill overrides and used as fallbacks by the getters.
	/// </summary>
	private float _baseDmg;
	private float _baseDmgRadius;
	private float _baseEffectDuration;
	private float _baseEffectDps;

	/// <summary>
	/// Static list shared by all instances and refilled by every area query; each Start replaces it
	/// with a new list.
	/// </summary>
	private static List<ObjectInfo> _enemiesInRangeList = new List<ObjectInfo>(20);

	private bool _initDone = false;
	
	/// <summary>
	/// Caches components, falling back to a child LineRenderer, and gives both renderers 37
	/// positions before reset and init. MovementHandler is looked up only with drawAtTarget and a
	/// line renderer present.
	/// </summary>
	protected virtual void Start()
	{
		_enemiesInRangeList = new List<ObjectInfo>(20);
		_healthHandler = GetComponent<HealthHandler>();
		_aiSoundSource = GetComponent<AISoundSource>();
		_lineRenderer = GetComponent<LineRenderer>();

		_levelController = LevelController.Instance;

		if( _lineRenderer == null )
		{
			_lineRenderer = GetComponentInChildren<LineRenderer>();
		}

		if (_lineRenderer != false)
		{
			_lineRenderer.enabled = false;
			_lineRenderer.positionCount = 37;
			if (drawAtTarget)
			{
				_movementHandler = GetComponent<MovementHandler>();
			}
		}

		if (lifeLineRenderer != false)
		{
			lifeLineRenderer.enabled = false;
			lifeLineRenderer.positionCount = 37;
		}

		reset();
		init();
		
		// Adds the explosion effect pool at its initial size only if it does not exist yet;
		// isPoolCreated then lets explode draw from it.
		if (!isPoolCreated && explodeEffect != PoolIds.POOLED_UNNASSIGNED)
		{
			var specs = ListConfig<PoolSpecs, PoolIds>.getSpecs(explodeEffect);
			if (!ListConfig<PoolSpecs, PoolIds>.PoolExists(specs))
			{
				specs.poolSize = specs.initialPoolSize;
				ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(specs);
			}

			isPoolCreated = true;
		}
	}

	/// <summary>
	/// Runs once: stores difficulty-scaled base damage and dps plus base radius and duration, then
	/// overwrites the public fields with the getters' results. Example: damageBase 50 with
	/// multiplier 1.5 gives a base damage of 75.
	/// </summary>
	private void init()
	{
		if (_initDone)
		{
			return;
		}

		// Set before the getter calls below, which call init themselves when it has not run, so
		// they do not recurse.
		_initDone = true;
		var difficultyDamageMultiplier = damageScalesWithDifficulty ? GameData.Instance.getDamageDifficultyMultiplier() : 1;
		_baseDmg = damageBase * difficultyDamageMultiplier;
		_baseDmgRadius = dmgRadius;

		var difficultyDpsMultiplier = dpsScalesWithDifficulty ? GameData.Instance.getDamageDifficultyMultiplier() : 1;
		_baseEffectDps = dpsBase * difficultyDpsMultiplier;
		_baseEffectDuration = effectDuration;

		dmg = getDamage();
		dmgRadius = getDamageRadius();
		effectDuration = getEffectDurration();
		effectDps = getEffectDps();
	}

	/// <summary>
	/// Returns the skill value for weaponDamageSkill, else damageSkill, else the base damage; a
	/// call before init runs init first.
	/// </summary>
	public float getDamage()
	{
		if (!_initDone)
		{
			init();
		}
		
		if (weaponDamageSkill)
		{
			return GameData.Instance.getSkillValue(weaponDamageSkill.Id, 0, GameData.Instance.getSkills().WeaponDamage);
		}
		else if (damageSkill)
		{
			return GameData.Instance.getSkillValue(damageSkill.Id, 0, GameData.Instance.getSkills().DamageIncreaseUpgrade);
		}
		else
		{
			return _baseDmg;
		}
	}

	/// <summary>
	/// Skill value for radiusSkill when set, otherwise the base radius captured in init.
	/// </summary>
	public float getDamageRadius()
	{
		if (!_initDone)
		{
			init();
		}
		
		if (radiusSkill)
		{
			return GameData.Instance.getSkillValue(radiusSkill.Id, 0, GameData.Instance.getSkills().RadiusIncreaseUpgrade);
		}
		else
		{
			return _baseDmgRadius;
		}
	}

	/// <summary>
	/// A frozen status uses the freeze-duration upgrade and every other effect the general duration
	/// upgrade; either applies only when effectDurationSkill is set.
	/// </summary>
	public float getEffectDurration()
	{
		if (!_initDone)
		{
			init();
		}
		
		SkillUpgradeType skillType;
		switch (effect)
		{
			case StatusEffectIds.STATUS_FROZEN:
				skillType = GameData.Instance.getSkills().FreezeDurationUpgrade;
				break;
			default:
				skillType = GameData.Instance.getSkills().DurationIncreaseUpgrade;
				break;
		}

		if (effectDurationSkill)
		{
			return GameData.Instance.getSkillValue(effectDurationSkill.Id, 0, skillType);
		}
		else
		{
			return _baseEffectDuration;
		}
	}

	/// <summary>
	/// Unlike the other getters it does not call init, so before init the base dps is 0.
	/// </summary>
	public float getEffectDps()
	{
		if (effectDamageSkill)
		{
			return GameData.Instance.getSkillValue(effectDamageSkill.Id, 0, GameData.Instance.getSkills().StatusEffectDpsIncreaseUpgrade);
		}
		else
		{
			return _baseEffectDps;
		}
	}

	protected virtual void Update()
	{
		if (lifeLineRenderer != false && (Time.time - _lifeStart) > 0 && _isActive)
		{
			// The life circle grows linearly from 0 to dmgRadius over lifeTime; lifeTime 4 and
			// radius 6 give 3 after 2 seconds.
			var p = (Time.time - _lifeStart) / lifeTime * dmgRadius;
		    lifeLineRenderer.SetPositions(Utils.getCirclePoints(_movementHandler && _movementHandler.movementVector.HasValue ? _movementHandler.movementVector.Value : transform.position, p, 36));
			lifeLineRenderer.enabled = true;
		}

		// A negative lifeTime disables the timer; either condition explodes only while active, so
		// a triggerOnCollision exploder waits for its first collision.
		if ((lifeTime >= 0 && (Time.time - _lifeStart) > lifeTime) || (explodeOnDeath && _healthHandler != null && _healthHandler.isDead()))
		{
			if (_isActive)
			{
				explode();
			}
		}

		if (_isActive && _lineRenderer != false)
		{
			if (_lineRadius < dmgRadius)
			{
				// Grows by the full radius every half second, then stays at dmgRadius.
				_lineRadius += dmgRadius * Time.deltaTime * 2;
				_lineRadius = Mathf.Min(_lineRadius, dmgRadius);
			}
			
			_lineRenderer.SetPositions(Utils.getCirclePoints(_movementHandler && _movementHandler.movementVector.HasValue ? _movementHandler.movementVector.Value : transform.position,_lineRadius, 36));
			_lineRenderer.enabled = true;
		}
		
		// NextTick stays 0 until the first collision, so ticking does not start before one.
		if (PreBlowUpTickingSound != SoundIds.SOUND_NONE && NextTick > 0 && Time.time > NextTick)
		{
			// Overshoot past the scheduled tick is subtracted from the next one so frame timing
			// does not stretch the rhythm.
			var extra = Time.time - NextTick;
			
			// A zero gap marks the first tick; it is seeded with the start gap before being
			// divided.
			if (NextTickGap == 0)
			{
				NextTickGap = PreBlowUpTickingSoundStartGapTime;
			}

			NextTickGap /= PreBlowUpTickingSoundGapDivider;
			NextTickGap = Mathf.Max(NextTickGap, PreBlowUpTickingSoundMinimumGapTime);
			NextTick = Time.time + NextTickGap - extra;
			
			AudioManager.Instance.playSound(PreBlowUpTickingSound);
		}
	}

	/// <summary>
	/// Restarts the lifetime at the current time, shrinks the radius circle to 0 and hides both
	/// renderers; triggerOnCollision objects stay inactive until their next collision.
	/// </summary>
	public void reset()
	{
		_hasExploded = false;
		_lifeStart = Time.time;
		_lineRadius = 0;

		if (triggerOnCollision)
		{
			_isActive = false;
		}
		else
		{
			_isActive = true;
		}

		if (_lineRenderer != false)
		{
			_lineRenderer.enabled = false;
		}

		if (lifeLineRenderer != false)
		{
			lifeLineRenderer.enabled = false;
		}
	}
	
	/**
 	* This method makes the whatever has this component to explode, thus applying
 	* damage to anything around it.
	 	 */
	public void explode()
	{
		// _hasExploded blocks repeat explosions until reset; nothing happens while the level's
		// game is not running.
		if (_hasExploded)
		{
			return;
		}
		
		if (!_levelController.gameRunning)
		{
			return;
		}
		//HACK, but we cant move the sound to a script that isnt connected to the projectile
		if (_aiSoundSource != false)
		{
			_aiSoundSource.GenerateAISoundSource(transform.position);
		}

		_hasExploded = true;
		if( cameraShakeStrength > 0 )
		{
			LevelController.Instance.SetCameraShake(cameraShakeStrength * 1.65f, 7f, 0.5f );
		}

		if (explodeEffect != PoolIds.POOLED_UNNASSIGNED && isPoolCreated)
		{
			var exp = ListConfig<PoolSpecs, PoolIds>.getFromPool(explodeEffect);

			if (exp != null)
			{
				exp.transform.position = transform.position + Vector3.up * 0.2f;
				// Scaled to the diameter, e.g. radius 3 gives scale 6.
				if (scaleExplodeEffect)
				{
					exp.transform.localScale = Vector3.one * dmgRadius * 2;
				}
			}
		}
		
		
		// Fills the shared static list with objects within dmgRadius.
		LevelInfo.Instance.getObjectsInArea(transform.position, dmgRadius, _enemiesInRangeList);

		for (int i = 0; i < _enemiesInRangeList.Count; i++)
		{
			var objInfo = _enemiesInRangeList[i];
			// Objects whose HealthHandler type is not in targetTypes get neither damage nor status
			// effect; objects without a HealthHandler can still get the effect.
			bool canAffect = true;
			if (objInfo.healthHandler)
			{
				if (Utils.isHealthTypeInArray(objInfo.healthHandler.type, targetTypes))
				{
					// Knock-back points from the explosion toward the target and is scaled by 1000
					// in getHit.
					var dir = (objInfo.obj.transform.position - transform.position).normalized;
					float finDmg = (float) dmg * damageModifier;
					if (objInfo.healthHandler.type == HealthType.TYPE_FRIENDLY)
					{
						finDmg *= (1 - friendlyFireReduction);
					}

					objInfo.healthHandler.getHit(dir * 1000, finDmg, DamageType.TYPE_AOE, _owner, isDamageFromGear,
						sourceId, damageSourceWeaponId);
				}
				else
				{
					canAffect = false;
				}
			}

			if (objInfo.statusEffectHandler && canAffect)
			{
				objInfo.statusEffectHandler.applyStatusEffect(effect, effectDuration, effectDps, _owner, isDamageFromGear);
			}
		}

		if (soundEffect != SoundIds.SOUND_NONE)
		{
			AudioManager.Instance.playSoundAtPosition(
				soundEffect,
				gameObject.transform.position
				, 7.5f
				, 40f);
		}

		// This is the same clearing as in OnCollisionEnter, done here for explosions from the
		// timer, death or react.
		FirstCollisionTookPlace = false;
		OnCollisionSoundWasPlayed = false;
		NextTick = 0;
		NextTickGap = 0;
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The owner goes to getHit and to status effects, and AlertEnemies makes it the chase target.
	/// </summary>
	public void assignOwner(GameObject owner)
	{
		_owner = owner;
	}

	public override void react(GameObject target)
	{
		explode();
	}

	bool isPoolCreated;
	protected virtual void OnCollisionEnter(Collision collision)
	{
		// Collisions with Player-tagged objects are ignored entirely.
		if (collision.gameObject.CompareTag("Player"))
		{
			return;
		}

		if (explodeOnCollision)
		{
			explode();
		}

		if (triggerOnCollision && !_isActive)
		{
			_isActive = true;
			_lifeStart = Time.time;
		}
		
		// Runs on GameData's coroutine host, so it continues after explode deactivates this
		// object.
		GameData.Instance.StartCoroutine(AlertEnemies(collision.transform.position));
		
		if (OnCollisionSoundId != SoundIds.SOUND_NONE)
		{
			// With first-only on, the sound plays once until explode clears the flag; otherwise it
			// plays on every collision.
			if (!OnCollisionSoundWasPlayed || !CollisionSoundPlayerOnFirstCollisionOnly)
			{
				bool play = true;
				if (CollisionSoundPlayerOnFirstCollisionOnly && OnCollisionSoundWasPlayed )
				{
					play = false;
				}
				if (play)
				{
					AudioManager.Instance.playSound(OnCollisionSoundId);
					OnCollisionSoundWasPlayed = true;
				}
			}
		}

		if (!FirstCollisionTookPlace)
		{
			// NextTickGap is still 0 before any tick, so the first tick is due now and plays on a
			// later Update.
			NextTick = Time.time + NextTickGap;
			FirstCollisionTookPlace = true;
		}

		// If this collision exploded the object, leave the collision and tick state clear for a pooled copy.
		if (_hasExploded)
		{
			FirstCollisionTookPlace = false;
			OnCollisionSoundWasPlayed = false;
			NextTick = 0;
			NextTickGap = 0;
		}
	}

	/// <summary>
	/// After the frame ends, each object with a ChaseAIAction within twice the damage radius of the
	/// collision point is set to chase the owner; the query refills the shared list.
	/// </summary>
	private IEnumerator AlertEnemies(Vector3 origin)
	{
		yield return CoroutineUtils.General.WaitForEndOfFrame;
		LevelInfo.Instance.getObjectsInArea(origin, dmgRadius * 2f, _enemiesInRangeList);
		foreach (var vo in _enemiesInRangeList)
		{
			var chaser = vo.obj.GetComponent<ChaseAIAction>();
			if (chaser)
			{
				chaser.SetTarget(_owner);
			}
		}
	}

	private LevelController _levelController;	
	
}
