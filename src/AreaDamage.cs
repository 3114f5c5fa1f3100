/*
 * Deals repeated damage, for a set time after each enable, to friendly health handlers inside a
 * radius, and scales its visual to match that radius. Damage is scaled by difficulty once in Awake
 * and kept as the base value that elite boosts and the reset on disable both start from.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AreaDamage : MonoBehaviour {

    public float Radius = 2;
    public float Duration = 3;
    public float Damage = 10;
    private bool wasElite = false;
    private float baseDamage;

    private float defaultScaleForDefaultRadius = 0.5f;
    private float defaultRadius = 2f;


    void Awake() {
        // This runs once per object rather than per enable, so repeated enables don't stack the
        // multiplier.
        Damage *= GameData.Instance.getDamageDifficultyMultiplier();
        baseDamage = Damage;
    }

    private void OnDisable() {
        // Puts back the base value so that a boost from ApplyEliteModifiers doesn't carry into the
        // next enable.
        Damage = baseDamage;
    }

    private void OnEnable() {
        // for some reason static VFX like the burn dmg fire can not handle custom radius the same way dynamic SFXs can,
        // so they are different prefabs with different size defaults
        ScaleEffectOnRadius();

        StartCoroutine(ApplyDamageRoutine());
    }

    private void ScaleEffectOnRadius() {
        // Scale grows linearly with radius: Radius 2 gives 0.5 and Radius 4 gives 1.0.
        float scaleOnX = defaultScaleForDefaultRadius * (Radius / defaultRadius);
        transform.localScale = new Vector3(scaleOnX, scaleOnX, scaleOnX);
    }

    private IEnumerator ApplyDamageRoutine() {
        float interval = 0.5f;
        float start = Time.time;
        WaitForSeconds WFS = new WaitForSeconds(interval);

        do {
            foreach (ObjectInfo c in LevelInfo.Instance.getObjectsInArea(transform.position, Radius)) {
                if (c.healthHandler && c.healthHandler.type == HealthType.TYPE_FRIENDLY) {
                    Vector3 normalizedVector = (c.obj.transform.position - transform.position).normalized;

                    float forceMagnitude = 1000.0f;
                    // Damage is a per-second rate, so with Damage 10 each half-second tick deals
                    // 5. The push points away from the centre.
                    c.healthHandler.getHit(normalizedVector * forceMagnitude, Damage * interval, DamageType.TYPE_DEFAULT, gameObject);
                }
            }
            yield return WFS;
        }
        while (Time.time - start <= Duration);
    }

    public void ApplyEliteModifiers() {
        Damage = baseDamage * GameData.Instance.getEliteDamageDifficultyMultiplier();
    }
}
