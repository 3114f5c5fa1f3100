/*
 * Runs a bomb projectile. Touching a Player-tagged object explodes it at once; landing on a
 * collider in ColliderLayerName starts a LifeTime fuse, during which Update pulses color and scale
 * every 0.5 s with a tick sound and shakes the mesh in the last tenth. Explode shakes the camera,
 * spawns a pooled effect, damages and affects objects in range, plays a sound and deactivates the
 * object. OnEnable and OnDisable restore the visuals, so instances can be reused, and init fixes
 * damage values once, lazily.
 */
using System.Collections.Generic;
using UnityEngine;
public class BomberBombExploder : BulletHitReaction, IResetable
{
	public float LifeTime;
	public string ColliderLayerName;
	public float cameraShakeStrength;
	public float ScaleMultiplier = 2f;
	public bool scaleExplodeEffect = false;
	private bool _isActive = false;
	private bool _isTicking = false;
	private bool _hasExploded = false;
	private float _startLifeTime = 0;

	public PoolIds explodeEffect;

	public HealthType[] targetTypes;
	[HideInInspector]
	public float dmg;
	public float damageBase;
	public bool damageScalesWithDifficulty;
	public float dmgRadius;
	public StatusEffectIds effect;
	public float effectDuration;
	[HideInInspector]
	public float effectDps;
	public float dpsBase;
	public bool dpsScalesWithDifficulty;
	public string sourceId = "";
	public Skill damageSkill;
	public Skill radiusSkill;

	public MeshRenderer MeshRendererRef;
	public Material MaterialAssetRef;
	public TrailRenderer TrailRendererRef;
	public GameObject ShadowBlobRef;

	public AudioClip TickingAudioClip;
	public AudioSource TickingAudioSource;

	public Color StartColor;
	public Color EndColor;
	public SoundIds soundEffect;

	[Range(0,1)]
	[Tooltip("If damage is done to TYPE_FRIENDLY, this will adjust how much damage is reduced.")]
	public float friendlyFireReduction = 0;

	Vector3 originalScale;
	Vector3 shadowOriginalScale;
	Material material;

	private DG.Tweening.DOTween ColorTween;
	private DG.Tweening.DOTween ScaleTween;

	/// <summary>
	/// Reused buffer that getObjectsInArea fills on each explosion.
	/// </summary>
	private List<ObjectInfo> _enemiesInRangeList = new List<ObjectInfo>(20);

	public bool isDamageFromGear = false;

	private bool _initDone = false;

	private bool isPoolCreated = false;

	private GameObject _owner;

	protected HealthHandler _healthHandler;
	protected MovementHandler _movementHandler;

	private float _baseDmg;
	private float _baseDmgRadius;
	private float _baseEffectDuration;

	public override void react(GameObject target)
	{

	}

	protected virtual void OnCollisionEnter(Collision collision)
	{
		// Player contact explodes immediately, whether or not the fuse is running.
		if (collision.gameObject.CompareTag("Player"))
		{
			Explode();
			return;
		}

		// Only the first contact with the named layer starts the fuse; later contacts are ignored
		// while ticking.
		if (!_isTicking && LayerMask.LayerToName(collision.collider.gameObject.layer).Equals(ColliderLayerName))
		{
			TrailRendererRef.emitting = false;
			_isTicking = true;
			_startLifeTime = Time.time;
			tick = 0;
			
		}
	}

	Rigidbody rigidbody;
	private void Awake()
	{
		originalScale = MeshRendererRef.gameObject.transform.localScale;
		shadowOriginalScale = ShadowBlobRef.transform.localScale;
		rigidbody = GetComponent<Rigidbody>();
	}

	private void Start()
	{
		_healthHandler = GetComponent<HealthHandler>();
		// A per-instance material copy, so color changes do not alter the shared asset.
		material = new Material(MaterialAssetRef);
		MeshRendererRef.material = material;
		init();

		// The explosion effect pool is created once per instance, sized to initialPoolSize if it
		// does not exist yet.
		if (!isPoolCreated)
		{
			if (explodeEffect != PoolIds.POOLED_UNNASSIGNED)
			{
				PoolSpecs explodeEffectSpec = ListConfig<PoolSpecs, PoolIds>.getSpecs(explodeEffect);
				if (!ListConfig<PoolSpecs, PoolIds>.PoolExists(explodeEffectSpec))
				{
					explodeEffectSpec.poolSize = explodeEffectSpec.initialPoolSize;
					ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(explodeEffectSpec);
				}
				isPoolCreated = true;
			}
		}
	}

	private void init()
	{
		// Runs once; the getters also call it, so values are valid even if read before Start.
		if (_initDone)
			return;

		_initDone = true;
		// For example damageBase 50 with multiplier 1.2 stores 60.
		var dmgModifier = damageScalesWithDifficulty ? GameData.Instance.getDamageDifficultyMultiplier() : 1f;
		_baseDmg = damageBase * dmgModifier;
		_baseDmgRadius = dmgRadius;
		
		var effectDpsMod = dpsScalesWithDifficulty ? GameData.Instance.getDamageDifficultyMultiplier() : 1f;
		effectDps = dpsBase * effectDpsMod;
		_baseEffectDuration = effectDuration;

		// Public fields are overwritten with skill-adjusted values while the base values stay in
		// private fields for the getters.
		dmg = getDamage();
		dmgRadius = getDamageRadius();
		effectDuration = getEffectDurration();
	}

	public void reset()
	{
		_isActive = false;
		_isTicking = false;
		_hasExploded = false;
	}

	private void OnEnable()
	{
		_isActive = true;
		MeshRendererRef.material.color = StartColor;
		MeshRendererRef.gameObject.transform.localScale = originalScale;
		ShadowBlobRef.transform.localScale = shadowOriginalScale;
		shake = 0;
		TrailRendererRef.emitting = true;
	}
	
	private void OnDisable()
	{
		_isActive = false;
		_isTicking = false;
		MeshRendererRef.material.color = StartColor;
		MeshRendererRef.gameObject.transform.localScale = originalScale;
		ShadowBlobRef.transform.localScale = shadowOriginalScale;
		TrailRendererRef.Clear();
		TrailRendererRef.emitting = false;
	}

	public void Explode()
	{
		// Collision, fuse and death can all call this, so the flag limits it to one explosion.
		if (_hasExploded)
			return;

		_hasExploded = true;

		if (cameraShakeStrength > 0)
			LevelController.Instance.SetCameraShake(cameraShakeStrength * 1.65f, 7.0f, 0.5f, true);

		if (explodeEffect != PoolIds.POOLED_UNNASSIGNED)
		{
			if (isPoolCreated)
			{
				var effectObj = ListConfig<PoolSpecs, PoolIds>.getFromPool(explodeEffect);
				if (effectObj != null)
				{
					effectObj.transform.position = transform.position + Vector3.up * 0.2f;
					if (scaleExplodeEffect)
					{
						// Effect scale is the damage diameter: radius 3 gives scale 6.
						effectObj.transform.localScale = Vector3.one * dmgRadius * 2;
					}
				}
			}
		}

		LevelInfo.Instance.getObjectsInArea(transform.position, dmgRadius, _enemiesInRangeList);

		foreach (var currentEnemy in _enemiesInRangeList)
		{
			bool applyEffect = true;
			if (currentEnemy.healthHandler)
			{
				// An object with a HealthHandler whose type is not in targetTypes gets neither
				// damage nor the effect; an object without one still gets the effect.
				if (Utils.isHealthTypeInArray(currentEnemy.healthHandler.type, targetTypes))
				{
					var direction = (currentEnemy.obj.transform.position - transform.position).normalized;
					var damage = dmg;
					if (currentEnemy.healthHandler.type == HealthType.TYPE_FRIENDLY)
						damage *= (1 - friendlyFireReduction);
					currentEnemy.healthHandler.getHit(direction * 1000, damage, DamageType.TYPE_DEFAULT, _owner, isDamageFromGear, sourceId, WeaponIds.NOT_SET);
				}
				else
				{
					applyEffect = false;
				}
			}

			// The effect is applied only when the object has a status handler and was not filtered
			// out above.
			if (currentEnemy.statusEffectHandler & applyEffect)
			{
				currentEnemy.statusEffectHandler.applyStatusEffect(effect, effectDuration, effectDps, _owner);
			}
		}

		if(soundEffect != SoundIds.SOUND_NONE)
		{
			AudioManager.Instance.playSoundAtPosition(soundEffect, gameObject.transform.position);
		}

		// Deactivation triggers OnDisable, which restores color, scale and trail.
		gameObject.SetActive(false);
	}

	float tick = 0;
	float shake = 0;
	private void Update()
	{
		if (_isTicking)
		{
			float elapsedlifeTime = Time.time - _startLifeTime;
			if (elapsedlifeTime >= LifeTime && !_hasExploded)
			{
				Explode();
			}
			else
			{
				// currentTick runs 0 to 1 over each 0.5 s tick; sin(π·t) swells scale and returns
				// it, peaking at ScaleMultiplier when t is 0.5.
				var currentTick = tick / 0.5f;

				// In the last 10% of LifeTime the pulse grows by 1.5×, the color heads to white
				// and a jitter grows with time.
				if (elapsedlifeTime < LifeTime * 0.9f)
				{
					MeshRendererRef.material.color = Color.Lerp(StartColor, EndColor, currentTick);
					MeshRendererRef.gameObject.transform.localScale = Vector3.Lerp(originalScale, originalScale * ScaleMultiplier, Mathf.Sin(180f * currentTick * Mathf.PI / 180f));
				}
				else
				{
					MeshRendererRef.gameObject.transform.localScale = Vector3.Lerp(originalScale, originalScale * ScaleMultiplier * 1.5f, Mathf.Sin(180f * currentTick * Mathf.PI / 180f));
					MeshRendererRef.material.color = Color.Lerp(StartColor, Color.white, currentTick);
					shake += Time.deltaTime;
					var x = UnityEngine.Random.Range(-1f, 1f) * shake * 0.6f;
					var y = UnityEngine.Random.Range(-1f, 1f) * shake * 0.6f;
					MeshRendererRef.transform.localPosition = Vector3.zero + new Vector3(x, y, 0);
				}

				tick += Time.deltaTime;
				// Every 0.5 s a tick sound plays and the counter wraps by 0.5.
				if (tick >= 0.5f)
				{
					TickingAudioSource.PlayOneShot(TickingAudioClip);
					tick = tick -= 0.5f;
				}
			}
		}

		//safeguard to issure that if bomb is killed by other externals factors it still explodes and deals damage
		if (!_hasExploded && _healthHandler && _healthHandler.isDead())
			Explode();

		if (!_hasExploded)
		{
			// The shadow stays on the ground at y 0.05 and shrinks with height, reaching 35% at y
			// 5.
			ShadowBlobRef.transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);
			ShadowBlobRef.transform.rotation = Quaternion.Euler(90.0f, 0, 0);
			ShadowBlobRef.transform.localScale = Vector3.Lerp(shadowOriginalScale, shadowOriginalScale * 0.35f, transform.position.y / 5f);
		}
	}

	public float getDamage()
	{
		if (!_initDone)
			init();
		
		if(!damageSkill)
			return _baseDmg;
		
		// With a skill, its value replaces the base damage entirely.
		return GameData.Instance.getSkillValue(damageSkill.Id, 0, GameData.Instance.getSkills().DamageIncreaseUpgrade);
	}

	public float getDamageRadius()
	{
		if (!_initDone)
			init();
		
		if(!radiusSkill)
			return _baseDmgRadius;
		
		return GameData.Instance.getSkillValue(radiusSkill.Id, 0, GameData.Instance.getSkills().RadiusIncreaseUpgrade);
	}

	public float getEffectDurration()
	{
		if (!_initDone)
			init();

		return _baseEffectDuration;
	}
}
