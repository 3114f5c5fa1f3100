/*
 * Melee attack handler that can replace the base single hit with a damage-over-time effect: while
 * dpsEffect is active and the target is close enough, Update deals one hit's worth of damage
 * spread over dpsEffectDuration.
 */
#pragma warning disable 0649
using System.Collections;
using UnityEngine;

public class MeleeHandler : AttackHandler {

    public GameObject dpsEffect;

    public float dpsEffectDuration;

    protected override void Start() { 
        base.Start();
        if (!_specs.isMeleeAttack) {
            Debug.LogError("Assigned a ranged attack for a melee attack handler!");
        }
    }

    protected override void Update() {
        base.Update();
        
        // The reach is 1.5 times the spec range plus both collider radii.
        if (dpsEffect && dpsEffect.activeSelf && _attackTarget && Vector3.Distance(_attackTarget.transform.position, transform.position) < _specs.range * 1.5f + _attackTargetColliderRadius + _selfColliderRadius) {
            // Example: damage 20, modifier 1, duration 2 gives 10 per second, or about 0.16 in a
            // 0.016-second frame.
            float dps = dpsEffectDuration != 0f ? getDamage() * dmgModifier / dpsEffectDuration : getDamage() * dmgModifier;
            _attackTarget.GetComponent<HealthHandler>().getHit(Vector3.zero, dps * Time.deltaTime, _specs.damageType, gameObject);
        }
    }

    public override IEnumerator delayedAttack() {
        if (dpsEffect == null) {
            
            // The base coroutine is started on its own, so this one finishes at once.
            StartCoroutine(base.delayedAttack());
        }
        else {
            yield return new WaitForSeconds(_contactDelay);
            // If the target is gone after the contact delay, no effect is shown and no callback
            // fires.
            if (_attackTarget) {
                dpsEffect.SetActive(true);
                yield return new WaitForSeconds(dpsEffectDuration);
                dpsEffect.SetActive(false);
                if(attackCallback != null) {
                    attackCallback();
                }
            }
        }
    }
    

    public override void reset() {
        base.reset();
        if (dpsEffect) {
            dpsEffect.SetActive(false);
        }
    }

    private void OnValidate() {
        maxAngleDelta = -1f;
    }
}
