/*
 * Tracks how many enemies a custom map spawner reports as dead against a target count. The target
 * comes from the spawner's total spawn count, or from OverrideWithValue when auto-read is off. The
 * death callback is subscribed in objectiveAwake and removed in finishObjective. The indicator
 * points at any enemy the spawner returns, or falls back to the base position.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class KillAllEnemiesToActivate : Objective 
{
	[Header("Enemies To Kill Settings")]
	public bool AutoReadFromSpawner = true;

	[HideIf("AutoReadFromSpawner", true)]
	[Tooltip("Override Value used if Spawner Auto Read is not checked")]
	public int OverrideWithValue;

	/// <summary>
	/// Stays -1 until objectiveStart sets it.
	/// </summary>
	int _enemiesToKill = -1;

	int _killCount;

	[SerializeField]
	CMapSpawner.CustomMapSpawner _customMapSpawner;

	protected override float updateObjectiveProgress()
	{
		// A target of zero or less, whether unset, -1 from the spawner, or a bad override, reports
		// the objective as fully done.
		if(_enemiesToKill <= 0) return 1f;

		// For example, 3 kills of 12 gives 0.25.
		return (float)_killCount / (float)_enemiesToKill;
	}

	protected override int getTrackerState()
	{
		return 0;
	}

	protected override void updateTrackerStates(System.Collections.Generic.List<string> collectionToUpdate)
	{
		// kill all enemies to activate doesn't have any tracker specific updates
	}

	public override Vector3 GetIndicatorDestinationPosition()
	{
		var randomEnemy = _customMapSpawner.GetAnyEnemy();
		if(randomEnemy)
		{
			return randomEnemy.transform.position;
		}

		return base.GetIndicatorDestinationPosition();
	}

	protected override void objectiveStart()
	{
		base.objectiveStart();

		ShouldShowIndicator = true;

		if(AutoReadFromSpawner)
		{
			 _enemiesToKill = _customMapSpawner.GetTotalNumberOfEnemiesToSpawn();
			// The spawner returns -1 when its waves never end; because of the check above, the
			// progress then reads as 1.
			if(_enemiesToKill == -1)
			{
				Debug.LogError("OBJECTIVE ERROR: Kill All Enemies To Activate - WRONG Custom Map Spawner Enemy Wave Settings - Infitine Enemies LOOP Detected");
			}
		}
		else
		{
			_enemiesToKill = OverrideWithValue;
			if(_enemiesToKill < 1)
			{
				Debug.LogError("OBJECTIVE ERROR: Kill All Enemies To Activate - Wrong Override with value setting");
			}
		}
	}

	protected override void objectiveAwake()
	{
		base.objectiveAwake();

		_killCount = 0;

		_customMapSpawner.onEnemyDiedCallback += EnemyKilled;
	}

	protected override void finishObjective()
	{
		base.finishObjective();
		
		_customMapSpawner.onEnemyDiedCallback -= EnemyKilled;
	}

	void EnemyKilled()
	{
		_killCount++;
	}
}
