/*
 * Timed stimpack effect. activate scales the owner's TapToMove speed modifier, turns on god mode
 * and the particle emission, and deactivate reverses the speed and god mode. The static _instance
 * lets only one effect run at a time, and a second activation just passes its end time to the
 * running one. Emission stops once the end time is within 0.5 s, or when all mandatory mission
 * objectives are completed.
 */
using UnityEngine;

public class StimpackSkill : Activatable
{
	public ParticleSystem stimpackFx;

	private HealthHandler _healthHandler;
	private TapToMove _movementHandler;
	private float _speedModifier;

	private static StimpackSkill _instance;

	private float getDurationTime()
	{
		string stimpackId = GameData.Instance.getSkills().Stimpack.Id;
		return GameData.Instance.getSkillValue( stimpackId, 0, GameData.Instance.getSkills().DurationIncreaseUpgrade );
	}

	private float getSpeedModifier()
	{
		string stimpackId = GameData.Instance.getSkills().Stimpack.Id;
		// A stored 30 means +30%, giving a factor of 1.3.
		return 1f + ( GameData.Instance.getSkillValue( stimpackId, 0, GameData.Instance.getSkills().SpeedIncreaseUpgrade ) / 100f );
	}

	public override void activate( float end )
	{
		if( _instance != null )
		{
			// The running instance gets the caller's end time unchanged; only the first activation
			// derives its end from the duration upgrade.
			_instance.setEndTime( end );
			return;
		}
		_instance = this;

		if( _owner == null )
		{
			_owner = LevelController.Instance.player;
		}

		end = Time.time + getDurationTime();
		_healthHandler = _owner.GetComponent<HealthHandler>();
		_movementHandler = _owner.GetComponent<TapToMove>();

		transform.SetParent( _healthHandler.gameObject.transform );
		transform.localPosition = Vector3.zero;

		float originalMovementSpeed = _movementHandler.getMovementSpeedModifier();
		_speedModifier = getSpeedModifier();
		// The current modifier is multiplied rather than replaced, and deactivate divides by the
		// same factor, so 1.0 becomes 1.3 and then returns to 1.0.
		_movementHandler.setMovementSpeedModifier( originalMovementSpeed * _speedModifier );
		var stimpackFxEmission = stimpackFx.emission;
		stimpackFxEmission.enabled = true;
		// The same "StimpackSkill" key is passed when deactivate turns god mode off.
		_healthHandler.SetGodMode( true, "StimpackSkill", -1f );
		base.activate( end );
	}

	public override void deactivate()
	{
		// Cleared first so the next activation starts a new effect instead of extending this one.
		_instance = null;
		float originalMovementSpeed = _movementHandler.getMovementSpeedModifier();
		_movementHandler.setMovementSpeedModifier( originalMovementSpeed / _speedModifier );
		_healthHandler.SetGodMode( false, "StimpackSkill", -1f );
		gameObject.SetActive( false );
	}

	protected override void Awake()
	{
		base.Awake();
		// The handler unsubscribes itself once all mandatory objectives are complete.
		MissionController.Instance.ObjectivesStatusChanged += checkIfShouldDeactivate;
	}

	private void checkIfShouldDeactivate()
	{
		if( MissionController.Instance.AreAllMandatoryObjectivesCompleted() )
		{
			ParticleSystem.EmissionModule stimpackFxEmission = stimpackFx.emission;
			stimpackFxEmission.enabled = false;
			MissionController.Instance.ObjectivesStatusChanged -= checkIfShouldDeactivate;
		}
	}

	protected override void Update()
	{
		base.Update();
		if( Time.time < _endTime )
		{
			if( stimpackFx.emission.enabled )
			{
				// Emission is switched off once the end time is 0.5 s away or closer.
				if( ( Time.time + 0.5f ) >= _endTime )
				{
					ParticleSystem.EmissionModule stimpackFxEmission = stimpackFx.emission;
					stimpackFxEmission.enabled = false;
				}
			}
		}
	}

	public override Vector3[] getSpawnPosition( Vector3 spawnPosition, Vector3 manualTargetPosition )
	{
		return new[] { Vector3.zero };
	}
}
