/*
 * Bullet-hit reaction that applies the configured status, duration and dps to a target that has a
 * StatusEffectHandler, crediting the owner of the BulletHandler cached in Awake.
 */
using UnityEngine;

/// <summary>
/// Causes status effect to the target.
/// </summary>
public class TargetStatusEffect : BulletHitReaction
{
	public StatusEffectIds status;
	public float duration;
	public float dps;

	private BulletHandler bulletHandler;

	public void Awake()
	{
		bulletHandler = GetComponent<BulletHandler>() as BulletHandler;
	}

	public override void react(GameObject target)
	{
		if (target && target.GetComponent<StatusEffectHandler>())
		{
			target.GetComponent<StatusEffectHandler>().applyStatusEffect(status, duration,dps, this.bulletHandler.getOwner(), false);
		}
	}
}
