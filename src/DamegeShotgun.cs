/*
 * Bullet-hit reaction that divides the bullet's damage evenly among non-friendly objects near the
 * hit target, at most maxTargets of them. Friendly entries are collected first and then removed
 * from the area list, and the first numTargets remaining entries take the hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamegeShotgun : BulletHitReaction
{
	public float radius;
	public float maxTargets;
	public override void react(GameObject target)
	{
		var bulletHandler = this.gameObject.GetComponent<BulletHandler>();
		var dmgType = bulletHandler.getDmgType();
		var owner = bulletHandler.getOwner();

		float damagePerTarget;
		int numTargets;
		var targets = LevelInfo.Instance.getObjectsInArea(target.transform.position, radius);
        {
            var friendlyTargs = new List<ObjectInfo>();
            for (var i = 0; i < targets.Count; i++)
            {
                if (targets[i].healthHandler.type == HealthType.TYPE_FRIENDLY)
                {
	                friendlyTargs.Add(targets[i]);	//don't shoot yourself in the feet
                }
            }
	        for (var i = 0; i < friendlyTargs.Count && friendlyTargs.Count > 0; i++)
	        {
		        targets.Remove(friendlyTargs[i]);  
	        }
        }

        // Example: damage 30 with 2 targets and maxTargets 5 gives 15 each; with 8 targets it
        // gives 6 each to the first five.
        if (targets.Count <= maxTargets)
        {
			damagePerTarget = bulletHandler.damage / targets.Count;
			numTargets = targets.Count;
		}
		else
		{
			damagePerTarget = bulletHandler.damage / maxTargets;
			numTargets = (int)maxTargets;
		}

        // With no targets left numTargets is 0, so nothing is hit.
        for (int i = 0; i < numTargets; i++)
        {
            targets[i].healthHandler.getHit(Vector3.forward * 10, damagePerTarget, dmgType, owner);
        }
    }
}
