/*
 * Bullet-hit reaction that deals a scaled share of the bullet's damage to randomly picked
 * non-friendly objects around the hit target. Damage, damage type and owner come from the
 * BulletHandler on the same object, and candidates come from LevelInfo's area query.
 */
using UnityEngine;

public class DamageSplit : BulletHitReaction
{
	public float radius;
	public float maxTargets;
	[Tooltip("Percentage of the original damage left")]
	public float damagePercentage;

    public override void react(GameObject target)
    {
        var bulletHandler = this.gameObject.GetComponent<BulletHandler>();
        // damagePercentage is used as a plain multiplier: 0.5 with bullet damage 40 gives 20 per
        // target.
        var damage = bulletHandler.damage * damagePercentage;
        var dmgType = bulletHandler.getDmgType();
        var owner = bulletHandler.getOwner();

        var targets = LevelInfo.Instance.getObjectsInArea(target.transform.position, radius);

        for (int i = 0; i < maxTargets && targets.Count > 0; i++)
        {
            var r = UnityEngine.Random.Range(0, targets.Count);
            if (targets[r].healthHandler.type == HealthType.TYPE_FRIENDLY)
            {
                // Undoing the increment keeps a skipped friendly from counting toward maxTargets;
                // the loop still ends once the list is empty.
                i--;
                targets.RemoveAt(r);
                continue; // don't shoot yourself in the feet
            }
            targets[r].healthHandler.getHit(Vector3.zero, damage, dmgType, owner);
            targets.RemoveAt(r);
        }
    }
}
