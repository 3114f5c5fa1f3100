/*
 * Runs timed status effects on a character. Awake gives each effect entry a hidden visual.
 * applyStatusEffect starts an effect, and for the frozen effect it also stops animation, motion
 * and AI. While an effect is active, Update deals its damage per second scaled by frame time. When
 * an effect is no longer active and is flagged shouldFinish, Update hides its visual and
 * effectEnded undoes the freeze side effects. Every effect's damage uses the attacker, gear flag
 * and source id from the latest applyStatusEffect call. reset ends all effects and undoes their
 * side effects.
 */
using UnityEngine;

public class StatusEffectHandler : MonoBehaviour, IResetable
{
    public StatusEffect[]   effects;

    private HealthHandler   _healthHandler;
    private AIController    _aiController;
    private AIAttackHandler _aiAttackHandler;
    /// <summary>
    /// Overwritten on every applyStatusEffect call, even one that then returns early. It is used as
    /// the source of damage for all active effects.
    /// </summary>
    private GameObject      _attacker;
    /// <summary>
    /// Only the frozen effect sets this, and it is null until then. Other effects deal damage under
    /// whatever id was last set.
    /// </summary>
    private string          _dpsSourceId;
    private bool            _isDamageFromGear;

    private void Start()
    {
        _healthHandler = GetComponent<HealthHandler>();
        _aiController = GetComponent<AIController>();
        _aiAttackHandler = GetComponent<AIAttackHandler>();
    }
    
    private void Awake ()
    {
        foreach (StatusEffect effect in effects)
        {
            if (effect.effectPrefab)
            {
                // The frozen visual is sized to the body mesh. For example, extents (1,2,1) become
                // (1.2,2.4,1.2), and y is halved again, so a unit prefab ends up (1.2,1.2,1.2)
                // before the effect's own scale is applied.
                if (effect.id == StatusEffectIds.STATUS_FROZEN)
                {
                    effect.effect = Instantiate(effect.effectPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero));
                    SkinnedMeshRenderer bodyMeshRenderer = transform.GetComponentInChildren<SkinnedMeshRenderer>();
                    if (bodyMeshRenderer)
                    {
                        Vector3 scale = effect.effect.transform.localScale;
                        Vector3 extends = bodyMeshRenderer.bounds.extents * 1.2f;
                        effect.effect.transform.localScale = new Vector3(scale.x * extends.x, scale.y * extends.y * 0.5f, scale.z * extends.z);
                    }
                }
                else
                { 
                    // Other visuals are turned so their forward axis points up.
                    effect.effect = Instantiate(effect.effectPrefab, Vector3.zero, Quaternion.LookRotation(Vector3.up));
                }
                // Parenting with worldPositionStays false keeps the local values, so the offset
                // and scale set next are relative to this object.
                effect.effect.transform.SetParent(transform, false);
                effect.effect.transform.localPosition = effect.offset;
                // Multiplies each axis by the effect's scale, on top of any mesh-based sizing done
                // above.
                effect.effect.transform.localScale = new Vector3(effect.effect.transform.localScale.x * effect.scale.x, effect.effect.transform.localScale.y * effect.scale.y, effect.effect.transform.localScale.z * effect.scale.z);
                effect.effect.SetActive(false);
            }
        }
    }
	
	/// <summary>
	/// Returns the first entry with a matching id, or null. Callers treat null as "no such effect"
	/// and do nothing.
	/// </summary>
	public StatusEffect getEffect (StatusEffectIds id)
    {
        foreach (StatusEffect effect in effects)
        {
            if (effect.id == id)
            {
                return effect;
            }
        }
        return null;
    }
	
	public void applyStatusEffect (StatusEffectIds id, float duration, float dps, GameObject attacker = null, bool isDamageFromGear = false)
    {
        _attacker = attacker;
        _isDamageFromGear = isDamageFromGear;

        // Dead targets and ids with no matching entry are ignored, but the attacker and gear flag
        // above are still replaced.
        if (_healthHandler && _healthHandler.isDead())
        {
            return;
        }
        StatusEffect effect = getEffect(id);
        if (effect == null)
        {
            return;
        }
        if (effect.effect)
        {
            effect.effect.SetActive(true);
        }
        effect.start(duration, dps);
        // Only the frozen id has side effects here; other effects just start.
        switch(effect.id)
        {
            case StatusEffectIds.STATUS_FROZEN:
                _dpsSourceId = "STATUS_EFFECT_FROZEN";
                Animator animator = GetComponent<Animator>();
                if (animator)
                {
                    animator.enabled = false;
                }
                Rigidbody rigidBody = GetComponent<Rigidbody>();
                if (rigidBody)
                {
                    // Velocities are cleared so the body doesn't keep drifting while its animator
                    // is off.
                    rigidBody.velocity = Vector3.zero;
                    rigidBody.angularVelocity = Vector3.zero;
                }
                if (_aiController)
                {
                    _aiController.DisableAI();
                }
                if (_aiAttackHandler)
                {
                    _aiAttackHandler.enabled = false;
                }
                break;
        }
    }
	
	public bool isEffectActive (StatusEffectIds id)
    {
        StatusEffect effect = getEffect(id);
        if (effect == null)
        {
            return false;
        }
        return effect.isActive();	
    }
	
	public bool hasActiveEffect ()
    {
        foreach (StatusEffect effect in effects)
        {
            if (effect.isActive())
            {
                return true;
            }
        }
        return false;
    }
	
	/// <summary>
	/// Called by Update and reset. It reverses only what freezing changed and does nothing for
	/// other ids.
	/// </summary>
	public void effectEnded (StatusEffectIds effect)
    {
        switch (effect)
        {
            case StatusEffectIds.STATUS_FROZEN:
                Animator animator = GetComponent<Animator>();
                if (animator)
                {
                    animator.enabled = true;
                }
                if (_aiController)
                {
                    _aiController.EnableAI();
                }
                if (_aiAttackHandler)
                {
                    _aiAttackHandler.enabled = true;
                }
                break;
        }
    }
	
	private void Update ()
    {
		foreach (StatusEffect effect in effects)
        {
            // Once the owner is dead, every effect is ended on each frame before the activity
            // check.
            if (_healthHandler && _healthHandler.isDead())
            {
                effect.end();
            }
            if (effect.isActive())
            {
                float dps = effect.getTotalDps();
                if (_healthHandler && dps > 0)
                {
                    // Damage is spread across frames. For example, 10 dps at a deltaTime of 0.02 s
                    // deals 0.2 per frame; a total of zero or less deals nothing.
                    _healthHandler.getHit(Vector3.zero, dps * Time.deltaTime, effect.damageType, _attacker, _isDamageFromGear, _dpsSourceId, WeaponIds.NOT_SET);
                }
            }
            else if (effect.shouldFinish)
            {
                // Clearing the flag first means the visual is hidden and effectEnded runs once per
                // ending, not on every later inactive frame.
                effect.shouldFinish = false;
                if (effect.effect)
                {
                    effect.effect.SetActive(false);
                }
                effectEnded(effect.id);
            }
        }
	}

    /// <summary>
    /// Ends every effect and calls effectEnded for each one, so the freeze undo runs even for
    /// effects that were never applied.
    /// </summary>
    public void reset() 
    {
        foreach (var effect in effects) 
        {
	        effect.end();
            effect.shouldFinish = false;
            if (effect.effect)
            {
                effect.effect.SetActive(false);
            }
            effectEnded(effect.id);
        }
    }
}
