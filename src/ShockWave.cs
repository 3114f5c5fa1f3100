/*
 * Expanding shock wave that scales linearly to radius over time with DOTween and destroys itself
 * when the tween completes. init stores damage, force and types and sets particle speeds and
 * lifetimes to match the expansion; each trigger or collision then runs collidedWith on the
 * touched object.
 */
using DG.Tweening;
using UnityEngine;

public class ShockWave : MonoBehaviour
{
	private DamageType _damageType;
	private HealthType type;
	public ParticleSystem[] scaleableParticles;

	private float damage;
	private float BulletForce;

	private float radius;
	private float time;

	public Vector3 startScale { get; private set; }

	private void Awake()
	{
		startScale = transform.localScale;
	}

	public void OnComplete()
	{
		Destroy(gameObject);
	}

	public void init(float bulletForce, float damage, DamageType type, HealthType healthType, float radius, float time)
	{
		this.time = time;
		this.radius = radius;

		if (scaleableParticles != null)
		{
			for (int i = 0; i < scaleableParticles.Length; i++)
			{
				// Speed covers the radius over the time, 5% less per index; radius 10 and time 2
				// give 5, 4.75, 4.5.
				scaleableParticles[i].startSpeed = radius / time * (1 - (i * 0.05f));
				scaleableParticles[i].startLifetime = time;
			}
		}

		this.damage = damage;
		BulletForce = bulletForce;
		this._damageType = type;
		this.type = healthType;

		transform.localScale = startScale;
		transform.DOScale(radius, time).SetEase(Ease.Linear).OnComplete(OnComplete);
	}

	protected virtual float getDmgModifier(GameObject target)
	{
		return 1;
	}

	protected virtual void collidedWith(GameObject obj)
	{
		HealthHandler health = obj.GetComponent<HealthHandler>();
		// type is assigned in init, so only objects of a different health type take damage.
		if (health && health.type != type)
		{
			var dmgMod = getDmgModifier(obj);
			// A modifier above 1.1 turns default damage into critical, and the stored type stays
			// critical for later hits too.
			if (dmgMod > 1.1f && _damageType == DamageType.TYPE_DEFAULT)
			{
				_damageType = DamageType.TYPE_CRITICAL;
			}
			if (!health.isDead())
			{
				// Force is raised to at least 1 before being scaled by 500 along the wave's
				// forward direction.
				if (BulletForce < 1)
				{
					BulletForce = 1;
				}

				health.getHit(transform.forward * BulletForce * 500, damage * dmgMod, _damageType, null);
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		collidedWith(other.gameObject);
	}

	private void OnCollisionEnter(Collision other)
	{
		collidedWith(other.gameObject);
	}
}
