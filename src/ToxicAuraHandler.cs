/*
 * Damage aura that, every 0.1 s or more, poisons objects of targetHealthType inside a radius that
 * follows its scale, weighting damage by distance. ExpandToBaseScale grows it in and then arms the
 * particle and timeout checks. OnDeath, guarded by isDead to run once, blows the aura up and deals
 * a one-off burst. It then shrinks the aura to nothing over auraDurationTime and deactivates it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


public class ToxicAuraHandler : MonoBehaviour
{
    /// <summary>
    /// Static, so this results buffer is shared by the area queries of every aura.
    /// </summary>
    private static readonly List<ObjectInfo> 		enemiesInRangeList = new List<ObjectInfo>(20);
    
	// config
	public float			auraDurationTime = 20f;
	public float			blowUpScale = 2.5f;
	public float			blowUpDamage = 25f;
	public float			toxicAuraRadius = 2.5f;
	public HealthType		targetHealthType = HealthType.TYPE_FRIENDLY;
	public InitAndLoopAudioHandler InitAndLoopAudioHandlerRef;
	public float					damagePerSecond = 15f;

	// cache
	ParticleSystem					_particleSystem;
	Vector3							_auraInitialScale;
	float							_damageCheckTime;
	bool							shouldPauseParticleSystem;
	float							externalDamageMultiplier;
	bool							isDead;
	float							_startTime;
	
	
	void Awake()
	{
		_particleSystem = GetComponent<ParticleSystem>();
		_auraInitialScale = transform.localScale;

		// Applied in Awake, so the difficulty multiplier is folded into damagePerSecond once per
		// instance.
		damagePerSecond *= GameData.Instance.getDamageDifficultyMultiplier();
	}

	void OnEnable()
	{
		transform.DOKill();
		_damageCheckTime = Time.time;
		_startTime = Time.time;
		_particleSystem.Play();
		shouldPauseParticleSystem = false;
		externalDamageMultiplier = 1f;
		isDead = false;
	}
	
	void OnDisable()
	{
		_particleSystem.Stop();
	}


    void Update()
    {
        // apply damage & check for death of character
        if(Time.time > _damageCheckTime + 0.1f)
        {
            // Damage scales with the real time since the last tick: 15 dps with multiplier 1 after
            // 0.12 s gives 1.8 before falloff.
            float damage = damagePerSecond * externalDamageMultiplier * (Time.time - _damageCheckTime);
            _damageCheckTime = Time.time;

            // Radius follows the aura's scale relative to its initial scale; at 2.5 times that
            // scale, the default radius of 2.5 becomes 6.25.
            float currentAuraRadius = toxicAuraRadius * (transform.localScale.x / _auraInitialScale.x);

            LevelInfo.Instance.getObjectsInArea(transform.position, currentAuraRadius, enemiesInRangeList);
            for (int i = 0; i < enemiesInRangeList.Count; i++)
            {
                if(enemiesInRangeList[i].healthHandler.type == targetHealthType)
                {
                    Vector2 posPlane = new Vector2(transform.position.x, transform.position.z);
                    Vector2 enemyPosPlane = new Vector2(enemiesInRangeList[i].obj.transform.position.x, enemiesInRangeList[i].obj.transform.position.z);
                    float x = (posPlane - enemyPosPlane).magnitude;
                    // Falloff uses horizontal distance only: factor 1 at the center, about 0.71
                    // halfway out, 0 at the edge.
                    float y = Mathf.Sqrt(1f - Mathf.Clamp(x / currentAuraRadius, 0, 1));
                    
                    enemiesInRangeList[i].healthHandler.getHit(Vector3.zero, damage * y, DamageType.TYPE_POISON, gameObject, false, "", WeaponIds.NOT_SET);   
                }
            }
        }
        
        if(shouldPauseParticleSystem)
        {
	        // Runs only after ExpandToBaseScale has finished: once no tween is running and more
	        // than 10 s have passed since enable, the aura ends itself.
	        if(!DOTween.IsTweening(transform))
			{
				if(Time.time - _startTime > 10)
				{
					// Call OnDeath of ToxicAuraHandler
					OnDeath(null);
				}
			}
	        
	        // Particles stop once the aura has shrunk to 70% of its initial scale.
	        if(transform.localScale.x <= _auraInitialScale.x * 0.7f)
			{
				if(!_particleSystem.isStopped)
				{
					_particleSystem.Stop();
				}
			}
        }
    }

    public void SetExternalDamageMultiplier(float damageMultiplier)
    {
	    externalDamageMultiplier = damageMultiplier;
    }
    
	public void OnDeath(GameObject go)
	{
		if(!isDead)
		{
			isDead = true;
			Sequence mySequence = DOTween.Sequence();
			// A 0.25 s blow-up, then a linear shrink; the completion callback belongs to the whole
			// sequence.
			mySequence.Append(transform.DOScale(_auraInitialScale * blowUpScale, 0.25f).SetEase(Ease.OutSine));
			mySequence.Append(transform.DOScale(0f, auraDurationTime).SetEase(Ease.Linear)).OnComplete(() => {
				gameObject.SetActive(false);
			});
			
			InitAndLoopAudioHandlerRef.ManualEnable();
			
			// Do AoE explosion damage
			var enemiesInRangeList = LevelInfo.Instance.getObjectsInArea(transform.position, toxicAuraRadius * blowUpScale * 0.75f, ToxicAuraHandler.enemiesInRangeList);
			for (int i = 0; i < enemiesInRangeList.Count; i++)
			{
				if(enemiesInRangeList[i].healthHandler.type == targetHealthType)
				{
					enemiesInRangeList[i].healthHandler.getHit(Vector3.zero, blowUpDamage, DamageType.TYPE_POISON, gameObject, false, "", WeaponIds.NOT_SET);   
				}
			}
		}
	}
	
	public void ExpandToBaseScale()
	{
		transform.DOScale(_auraInitialScale, 0.35f).SetEase(Ease.OutSine).OnComplete(() => { 
			shouldPauseParticleSystem = true;
		});
	}
}
