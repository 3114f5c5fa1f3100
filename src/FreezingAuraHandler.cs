/*
 * Gives the player a chance to freeze melee attackers. Start reads the skill levels and removes
 * this component if the chance is zero or less; otherwise it hooks the player health handler's hit
 * callback. On a successful roll against a melee attacker that has a status-effect handler, the
 * hit's damage is cancelled, a hit effect is placed in front of the attacker, and the frozen
 * status is applied 200 ms later.
 */
using System.Collections;
using UnityEngine;

public class FreezingAuraHandler : MonoBehaviour
{
    public float freezingDuration = 3f;
    
    private float _freezingAuraChancePercentage;
    private float _freezingAuraDps;

    void Start()
    {
        var playerSkills = GameData.Instance.getSkills();
        // The skill value is a percentage, so 25 becomes 0.25.
        _freezingAuraChancePercentage = GameData.Instance.getSelectedCharacterSkillValue(playerSkills.FreezeAuraUpgrade) / 100f;

        if (_freezingAuraChancePercentage <= 0)
        {
            Destroy(this);
            return;
        }
        _freezingAuraDps = GameData.Instance.getSelectedCharacterSkillValue(playerSkills.StatusEffectDpsIncreaseUpgrade);
        GetComponent<PlayerHealthHandler>().onHitAction += freezingAuraEffect;
    }

    private IEnumerator applyFreezingAuraEffect(StatusEffectHandler statusEffectHandler)
    {
        yield return CoroutineUtils.General.WaitFor200Ms;
        statusEffectHandler.applyStatusEffect(StatusEffectIds.STATUS_FROZEN, freezingDuration, _freezingAuraDps, gameObject);
    }
    
    private void freezingAuraEffect(GameObject attacker, ref float damage)
    {
        // Rolls 1 to 10000 inclusive; with 0.25 the threshold is 2500, which is a 25% chance.
        if (attacker && Random.Range(1, 10001) <= _freezingAuraChancePercentage*10000)
        {
            var attackingAI = attacker.GetComponent<AIAttackHandler>();
            if (attackingAI && attackingAI.WasMeleeAttack())
            {
                var statusEffectHandler = attacker.GetComponent<StatusEffectHandler>();
                if (statusEffectHandler)
                {
                    // damage is passed by ref, so zeroing it cancels the hit for the health
                    // handler.
                    damage = 0;

                    var effectObject = PoolConfig.getFromPool(PoolIds.POOLED_FREEZING_AURA_HIT_EFFECT);
                    effectObject.transform.position = attacker.transform.position + attacker.transform.forward * 0.75f + Vector3.up ;
                    StartCoroutine(applyFreezingAuraEffect(statusEffectHandler));
                }
            }
        }
    }
}
