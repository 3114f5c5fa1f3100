/*
 * Places and drives an object spawned for the player, such as a helper. getSpawnPosition picks
 * where the object appears and stores the target, facing and manual point it used. activate reads
 * those stored values back when it sets the MovementHandler target, so they reflect the most
 * recent getSpawnPosition call. deactivate has two paths. With AnimationControlledDeactivation
 * set, it plays an animation and sound and then disables the object after a delay. Otherwise it
 * ends the object through its HealthHandler or SelfExploder. _player comes from setOwner, or from
 * LevelController's player as a fallback in activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class PlayerSpawned : Activatable
{
	/// <summary>
	/// Vector3.zero for spawnPosition means no point was requested. In that case, if the player has
	/// a ShootingHandler, one point one unit beyond bulletSpawn is returned. It is aimed by
	/// auto-targeting, then setTarget, then a non-zero manual target, in that order of priority. If
	/// none of these applies, the ring search below runs around the player, or around spawnPosition
	/// when one was given. _player must already be set here.
	/// </summary>
	public override Vector3[] getSpawnPosition( Vector3 spawnPosition, Vector3 manualTargetPosition )
	{
		// Stored for activate, which steers the object to this point when manualTargeting is set.
		_manualTargetPosition = manualTargetPosition;
		if( spawnPosition == Vector3.zero )
		{
			if( autoTargeting )
			{
				ShootingHandler shootingHandler = _player.GetComponent<ShootingHandler>();
				if( shootingHandler != null )
				{
					_target = shootingHandler.getClosestTarget();
					// _target and _playerForward are also read by activate, so this choice decides
					// both where the object appears and what it later moves toward.
					if( _target )
					{
						_playerForward = _target.transform.position - _player.transform.position;
						// Dropping y keeps the offset horizontal, so a target above or below the
						// player does not tilt the spawn point up or down.
						_playerForward = new Vector3( _playerForward.x, 0f, _playerForward.z );
					}
					else
					{
						_playerForward = _player.transform.forward;
					}
					_playerForward.Normalize();
					return new[] { shootingHandler.bulletSpawn.position + _playerForward };
				}
			}

			if( setTarget )
			{
				ShootingHandler shootingHandler = _player.GetComponent<ShootingHandler>();
				if( shootingHandler != null )
				{
					return new[] { shootingHandler.bulletSpawn.position + _player.transform.forward };
				}
			}

			if( manualTargetPosition != Vector3.zero )
			{
				ShootingHandler shootingHandler = _player.GetComponent<ShootingHandler>();
				if( shootingHandler != null )
				{
					// With maxRadiansDelta of 2π and maxMagnitudeDelta of 0, this returns a unit
					// vector pointing in the direction from the player to manualTargetPosition.
					Vector3 adjustedPos = shootingHandler.bulletSpawn.position + Vector3.RotateTowards( _player.transform.forward, manualTargetPosition - _player.transform.position, Mathf.PI * 2f, 0f );
					return new[] { adjustedPos };
				}
			}
		}

		// Ring search with up to 5 rings of 8 candidates. The radius starts at 1.5 and grows by
		// 1.5 per ring (1.5, 3, 4.5, 6, 7.5). Candidates sit at 67.5°, 112.5° and so on up to
		// 382.5° (that is, 22.5°) around the up axis from the player's forward.
		List<Vector3> spawnPositions = new List<Vector3>();
		Vector3 playerPosition = _player.transform.position;
		if( spawnPosition != Vector3.zero )
		{
			// A requested point goes in first, so if it survives the checks it is the first
			// element returned.
			spawnPositions.Add( spawnPosition );
		}
		float raySizeMin = 1.5f;
		float raySizeMax = 1.5f;
		for( int r = 0; r < 5; r++ )
		{
			for( int i = 0; i < 8; i++ )
			{
				if( spawnPosition != Vector3.zero )
				{
					spawnPositions.Add( Quaternion.AngleAxis( 45.0f * ( i + 1.5f ), Vector3.up ) * _player.transform.forward * ( raySizeMin + raySizeMax * r ) + spawnPosition );
				}
				else
				{
					spawnPositions.Add( Quaternion.AngleAxis( 45.0f * ( i + 1.5f ), Vector3.up ) * _player.transform.forward * ( raySizeMin + raySizeMax * r ) + _player.transform.position );
				}
			}

			// Iterating backwards lets RemoveAt drop a candidate without shifting indexes still to
			// be checked. Earlier rings are always empty by now, so each pass tests only the
			// current ring and any requested point.
			for( int i = spawnPositions.Count - 1; i >= 0; i-- )
			{
				// Casts a sphere of radius 0.5 downward for 2 units, starting one unit above the
				// candidate. Any hit on a layer other than TerrainPlane rejects the point as
				// blocked.
				RaycastHit[] hits = Physics.SphereCastAll( new Ray( spawnPositions[i] + Vector3.up, Vector3.down ), 0.5f, 2 );
				int terrainPlaneLayerIndex = LayerMask.NameToLayer( "TerrainPlane" );
				for( int j = 0; j < hits.Length; j++ )
				{
					if( hits[j].collider.gameObject.layer != terrainPlaneLayerIndex )
					{
						spawnPositions.RemoveAt( i );
						break;
					}
					else
					{
						// Terrain hits must also lie within 0.5 of the NavMesh so the helper can
						// move. A point with no hits at all must lie within 0.5 of the NavMesh too.
						if( !NavMesh.SamplePosition( spawnPositions[i], out NavMeshHit navMeshHit, 0.5f, NavMesh.AllAreas ) )
						{
							spawnPositions.RemoveAt( i );
							break;
						}
					}
				}
				// hits.Length == 0 is tested first, so a point already removed in the loop above
				// is never indexed again.
				if( hits.Length == 0 && !NavMesh.SamplePosition( spawnPositions[i], out NavMeshHit emptyHit, 0.5f, NavMesh.AllAreas ) )
				{
					spawnPositions.RemoveAt( i );
				}
			}

			// The first ring that yields any valid point ends the search. If all five rings fail,
			// an empty array is returned.
			if( spawnPositions.Count > 0 )
			{
				break;
			}
		}

		return spawnPositions.ToArray();
	}

	/// <summary>
	/// Resolves the owner and passes it to optional SelfExploder and SpawnItems components. It then
	/// sets a movement target when any targeting flag is on and both handlers exist.
	/// </summary>
	public override void activate( float end )
	{
		base.activate( end );
		if( _player == null )
		{
			_player = LevelController.Instance.player;
		}
		if( GetComponent<SelfExploder>() )
		{
			GetComponent<SelfExploder>().assignOwner( _player );
		}
		if( GetComponent<SpawnItems>() )
		{
			GetComponent<SpawnItems>().activate( _player );
		}

		if( AnimationControlledDeactivation )
		{
			// Cached here because the animated path of deactivate uses currentAnimator.
			currentAnimator = GetComponentInChildren<Animator>();
		}

		if( setTarget || autoTargeting || manualTargeting )
		{
			ShootingHandler shootingHandler = _player.GetComponent<ShootingHandler>();
			if( shootingHandler != null )
			{
				MovementHandler movementHandler = GetComponent<MovementHandler>();
				if( movementHandler != null )
				{
					// Manual targeting takes priority and uses the point stored by the last
					// getSpawnPosition call.
					if( manualTargeting )
					{
						movementHandler.setTarget( _manualTargetPosition );
						return;
					}

					// With no current shooter target, the object heads for the target found in
					// getSpawnPosition and the player is turned to face it. Without such a target,
					// it heads for a point 10 units ahead of the player. Otherwise it follows the
					// shooter's target.
					if( shootingHandler.getTarget() == null )
					{
						if( _target )
						{
							_player.transform.forward = _playerForward;
							movementHandler.setTarget( _target );
							return;
						}
						else
						{
							movementHandler.setTarget( _player.transform.position + ( _player.transform.forward * 10 ) );
							return;
						}
					}
					else
					{
						movementHandler.setTarget( shootingHandler.getTarget() );
					}
				}
			}
		}
	}

	/// <summary>
	/// Seconds between starting the deactivation animation and disabling the object; used only on
	/// the animated path.
	/// </summary>
	public float ObjectDeactivationDelayTime = 1f;
	/// <summary>
	/// setTarget and autoTargeting affect both getSpawnPosition and activate. manualTargeting is
	/// read only in activate; spawn placement depends on the manual point being non-zero instead.
	/// </summary>
	public bool setTarget = false;
	public bool autoTargeting = false;
	public bool manualTargeting = false;
	private GameObject _player = null;
	private GameObject _target;
	private Vector3 _playerForward;
	private Vector3 _manualTargetPosition;

	[Header( "Animated Deactivation" )]
	public bool AnimationControlledDeactivation;
	public string DeactivationAnimatorTriggerName;
	public AudioSource DeactivationSoundAudioSourceToUse;
	public SoundIds DeactivationSound;
	public bool CallMethodOnDeactivation;
	public UnityEvent MethodOnDeactivation;

	private Animator currentAnimator;

	/// <summary>
	/// The animated path blocks further attacks, fires the animator trigger and optional sound,
	/// then disables the object after ObjectDeactivationDelayTime. Otherwise health is set to 0,
	/// or, without a HealthHandler, the SelfExploder explodes.
	/// </summary>
	public override void deactivate()
	{
		if( AnimationControlledDeactivation )
		{
			AttackHandler shootingHandler = GetComponent<AttackHandler>();
			if( shootingHandler != null )
			{
				shootingHandler.preventAttacks = true;
			}

			// Requires activate to have run with AnimationControlledDeactivation set, since that
			// is where currentAnimator is assigned.
			currentAnimator.enabled = true;
			currentAnimator.SetTrigger( DeactivationAnimatorTriggerName );
			if( DeactivationSound != SoundIds.SOUND_NONE )
			{
				if( DeactivationSoundAudioSourceToUse != null )
				{
					// A dedicated AudioSource plays the first clip of the sound's spec. Without
					// one, AudioManager plays the sound at this object's position.
					DeactivationSoundAudioSourceToUse.PlayOneShot( ListConfig<SoundSpecs, SoundIds>.getSpecs( DeactivationSound ).sounds[0] );
				}
				else
				{
					AudioManager.Instance.playSoundAtPosition( DeactivationSound, gameObject.transform.position, 7.5f, 40f );
				}
			}

			StartCoroutine( delayedDeactivation( ObjectDeactivationDelayTime ) );
		}
		else
		{
			HealthHandler healthHandler = GetComponent<HealthHandler>();
			SelfExploder selfExploder = GetComponent<SelfExploder>();
			if( healthHandler )
			{
				healthHandler.setHealth( 0 );
			}
			else if( selfExploder )
			{
				selfExploder.explode();
			}
		}
	}

	private IEnumerator delayedDeactivation( float delay )
	{
		yield return new WaitForSeconds( delay );

		// The deactivation event fires just before the object is disabled.
		if( CallMethodOnDeactivation )
		{
			MethodOnDeactivation.Invoke();
		}

		gameObject.SetActive( false );
	}

	/// <summary>
	/// When this was never called, activate falls back to LevelController's player.
	/// </summary>
	public override void setOwner( GameObject owner )
	{
		_player = owner;
	}
}
