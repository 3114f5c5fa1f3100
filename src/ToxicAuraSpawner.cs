/*
 * Keeps a pooled ToxicAuraHandler attached to this object. After a delay (1 s on enable, or the
 * time given to DisableAuraForPeriod), Update fetches an aura whenever none is active and grows it
 * in. It moves the aura to the owner's position and ties the aura's OnDeath to the owner's death.
 */
using UnityEngine;

public class ToxicAuraSpawner : MonoBehaviour
{
	// config
	public PoolIds				auraEffectPoolId = PoolIds.POOLED_TOXIC_AURA;

	// cache
	GameObject					_aura;
	HealthHandler				_healthHandler;
	ToxicAuraHandler			_auraHandler;
	
	// state
	float						_disableTime;


	void Awake()
	{
		_healthHandler = GetComponent<HealthHandler>();
		
		PoolSpecs specs = ListConfig<PoolSpecs, PoolIds>.getSpecs(auraEffectPoolId);
		if(!ListConfig<PoolSpecs, PoolIds>.PoolExists(specs))
		{
			specs.poolSize = specs.initialPoolSize;
			ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(specs);
		}
	}

	void OnDisable()
	{
		_disableTime = 0;
		// A dead owner's aura is left active so its blow-up sequence can finish.
		if(_aura && !_healthHandler.isDead())
		{
			_aura.SetActive(false);
		}
		_aura = null;
	}
	
	void OnEnable()
	{
		_disableTime = 1f;
	}
	
	void Update()
	{
		// reactivate aura after some time
		if(_disableTime > 0)
		{
			_disableTime -= Time.deltaTime;
			return;
		}

		// active aura
		if(_aura == null || !_aura.activeSelf)
		{
			if(_auraHandler)
			{
				// The previous aura's death callback is removed first, so only the current aura
				// reacts to the owner's death.
				_healthHandler.removeOnDeathCallback(_auraHandler.OnDeath);
			}
			_aura = ListConfig<PoolSpecs, PoolIds>.getFromPool(auraEffectPoolId);
			_auraHandler = _aura.GetComponent<ToxicAuraHandler>();
			_auraHandler.transform.localScale = Vector3.zero;
			_auraHandler.ExpandToBaseScale();
			
			// add aura-deactivation callback
			_healthHandler.addOnDeathCallback(_aura.GetComponent<ToxicAuraHandler>().OnDeath);
			
			applyModifierIFElite();

		}
		if(_aura)
		{
			_aura.transform.position = transform.position;
		}
		
	}

	// Public Functions
	public void DisableAuraForPeriod(float time)
	{
		_disableTime = time;
		// The reference is dropped without deactivating the current aura; a new one is fetched
		// once the period ends.
		_aura = null;
	}
	
	private void applyModifierIFElite()
	{
		if(!GetComponent<EliteEnemyHandler>())
		{
			return;
		}

		_auraHandler.SetExternalDamageMultiplier(GameData.Instance.getEliteDamageDifficultyMultiplier());
	}

	/// End of Class
}
