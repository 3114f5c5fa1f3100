/*
 * Heals the owner over time. activate attaches the object 1.25 units above the owner's
 * HealthHandler. It then sets the total heal as a fraction of max health and the healing time,
 * both read from the health pack skill's upgrade values. Update applies the heal in per-frame
 * slices until the healing time passes, then tops up any remainder in one call. Progress lives in
 * _howMuchAlreadyHealed, which activate resets, so reactivating restarts the heal.
 */
using UnityEngine;

public class SkillHealthPack : Activatable
{
	public override Vector3[] getSpawnPosition( Vector3 spawnPosition, Vector3 manualTargetPosition )
	{
		// activate parents the object to the owner, so the returned point does not decide its
		// placement.
		return new[] { Vector3.zero };
	}

	public float getHealthIncreasePercentage()
	{
		string healthPackId = GameData.Instance.getSkills().HealthPack.Id;
		// The stored value is a percentage, so 25 becomes 0.25 of max health.
		return GameData.Instance.getSkillValue( healthPackId, 0, GameData.Instance.getSkills().HealIncreaseUpgrade ) / 100f;
	}

	public float getActualHealingTime()
	{
		string healthPackId = GameData.Instance.getSkills().HealthPack.Id;
		return GameData.Instance.getSkillValue( healthPackId, 0, GameData.Instance.getSkills().FasterHealingUpgrade );
	}

	public override void activate( float end )
	{
		if( _owner == null )
		{
			_owner = LevelController.Instance.player;
		}

		_healthHandler = _owner.GetComponent<HealthHandler>();
		transform.SetParent( _healthHandler.gameObject.transform );
		transform.localPosition = Vector3.zero + new Vector3( 0, 1.25f, 0 );

		_actualHealAmount = _healthHandler.getMaxHealth() * getHealthIncreasePercentage();
		_actualHealingTime = getActualHealingTime();
		// The caller's end is discarded: the base receives the current time plus the healing time
		// plus one second.
		end = Time.time + _actualHealingTime + 1f; ;
		base.activate( end );

		if( _effect )
		{
			ParticleSystem effectParticleSystem = _effect.GetComponent<ParticleSystem>();
			ParticleSystem.MainModule mainModule = effectParticleSystem.main;
			// A particle system's duration can be changed only while stopped, so the effect is
			// stopped, set to the healing time and restarted.
			effectParticleSystem.Stop();
			mainModule.duration = _actualHealingTime;
			effectParticleSystem.Play();
		}

		_howMuchAlreadyHealed = 0f;
		_startHealingTime = Time.time;
	}

	protected override void Update()
	{
		base.Update();

		// Within the healing window, each frame heals amount ÷ time × deltaTime, sent as negative
		// TYPE_HEAL damage. For example, 50 over 5 s at 0.02 s per frame heals 0.2 per frame.
		// After the window, any shortfall from frame timing is healed once.
		if( _actualHealingTime > ( Time.time - _startHealingTime ) )
		{
			float healThisFrame = ( _actualHealAmount / _actualHealingTime ) * Time.deltaTime;
			_howMuchAlreadyHealed += healThisFrame;
			_healthHandler.getHit( Vector3.zero, -healThisFrame, DamageType.TYPE_HEAL, null, false, "", WeaponIds.NOT_SET );
		}
		else if( ( _actualHealAmount - _howMuchAlreadyHealed ) > 0 )
		{
			_healthHandler.getHit( Vector3.zero, -( _actualHealAmount - _howMuchAlreadyHealed ), DamageType.TYPE_HEAL, null, false, "", WeaponIds.NOT_SET );
			_howMuchAlreadyHealed = _actualHealAmount;
		}
	}

	public override void deactivate()
	{
		gameObject.SetActive( false );
	}

	public float baseHealthIncreasePercentage;
	private HealthHandler _healthHandler;
	public float baseHealingTime;
	private float _actualHealAmount;
	private float _actualHealingTime;
	private float _startHealingTime;
	private float _howMuchAlreadyHealed;
	private GameObject _robotFriend;
}
