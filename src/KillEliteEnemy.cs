/*
 * Spawns an elite enemy with packs of escorts and completes when the elite dies. objectiveStart
 * totals the pack sizes and ensures each enemy pool exists. It also hooks activation to a
 * coroutine that spawns the elite at this object's position, then places pack enemies on random
 * spawn points. Spawning retries every 5 seconds until every pack is out. The elite's death
 * callback sets the flag that drives progress, and the tracker state depends on the player's
 * distance to the elite. The specific data is serialized through Odin's binary format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// These values serve both as tracker states and, cast to float, as progress values.
/// </summary>
public abstract class KillEliteEnemyState
{
	/// <summary>
	/// Elite is more than 11 units away from the player
	/// </summary>
	public const int FarFromElite = 0;

	/// <summary>
	/// Elite is not more than 11 units away from the player
	/// </summary>
	public const int NearToElite = 1;
}

public class KillEliteEnemy : Objective, IEntity
{

	[SerializeField]
	KillEliteEnemySpecificData killEliteEnemySpecificData;

	bool killedElite;
	int enemiesCount;
	GameObject elite;

	protected override void objectiveStart()
	{
		base.objectiveStart();
		for(int i = 0; i < killEliteEnemySpecificData.packEnemies.Length; i++)
		{
			// Accumulates the pack sizes; the coroutine later counts this total down as enemies
			// spawn.
			enemiesCount += killEliteEnemySpecificData.packEnemies[i].Count;
			ensureThatPoolExist(killEliteEnemySpecificData.packEnemies[i].EnemyId, killEliteEnemySpecificData.packEnemies[i].Count);
		}
		ensureThatPoolExist(killEliteEnemySpecificData.EliteId, 1);

		// Spawning starts only when the objective is activated, not at start.
		ObjectiveActivatedEvent += () => StartCoroutine(spawnEnemies());
	}

	public override Vector3 GetIndicatorDestinationPosition()
	{
		if(!elite)
			return base.GetIndicatorDestinationPosition();

		return elite.transform.position;
	}

	protected override float updateObjectiveProgress()
	{
		// Progress is 0 until the elite's death callback fires, then 1.
		if(!killedElite)
			return KillEliteEnemyState.FarFromElite;
		return KillEliteEnemyState.NearToElite;
	}

	protected override int getTrackerState()
	{
		// 121 is 11 squared, so comparing the squared distance tests for more than 11 units
		// without a square root.
		if((elite.transform.position - playerGameObject.transform.position).sqrMagnitude > 121f)
			return KillEliteEnemyState.FarFromElite;
		
		return KillEliteEnemyState.NearToElite;
	}

	protected override void updateTrackerStates(List<string> collectionToUpdate)
	{
		// Both tracker lines are added regardless of distance; getTrackerState selects between
		// them.
		collectionToUpdate.Add(Localizer.Instance.getLocalizedText("TUTORIAL_FOLLOW_ARROW"));
		collectionToUpdate.Add(Localizer.Instance.getLocalizedText("OBJECTIVE_KILL_ELITE"));
	}

	/// <summary>
	/// The pool is created at the given size only if it is absent; an existing pool is left as is
	/// and not resized.
	/// </summary>
	static void ensureThatPoolExist(EnemyIds enemyId, int poolSize)
	{
		var specifics = ListConfig<EnemySpecs,EnemyIds>.getSpecs(enemyId);
		if(ListConfig<EnemySpecs,EnemyIds>.PoolExists(specifics))
			return;

		specifics.poolSize = poolSize;
		ListConfig<EnemySpecs,EnemyIds>.AddNewElementsToPool(specifics);
	}

	IEnumerator spawnEnemies()
	{
		ShouldShowIndicator = true;
		elite = SpawnerUtils.SpawnEnemy(transform.position,
			killEliteEnemySpecificData.EliteId, EnemyMode.Elite, true, false);
		if(elite)
		{
			elite.GetComponent<HealthHandler>().addOnDeathCallback(
				(go) => killedElite = true);
		}
		else
		{
			// Without an elite, killedElite can never become true, so progress stays at 0.
			Debug.LogError("Could not spawn Elite in KillEliteEnemy Objective. Unable to finish mission. Check why.");
		}

		var enemiesLeftToSpawn = enemiesCount;
		// Remaining count per pack, decremented only on successful spawns.
		var packLeftToSpawn = new int[killEliteEnemySpecificData.packEnemies.Length];
		for(int i = 0; i < packLeftToSpawn.Length; i++)
			packLeftToSpawn[i] = killEliteEnemySpecificData.packEnemies[i].Count;
		while(enemiesLeftToSpawn > 0)
		{
			var availableSpawns = SpawnerUtils.GetAvailableSpawns(
				transform.position, 3f, 1.5f, 10f);

			for(int i = 0; i < killEliteEnemySpecificData.packEnemies.Length; i++)
			{
				// Attempts are capped by the pack's remaining count and by the available spawns;
				// for example, 4 left with 3 spawn points gives 3 attempts, and the rest wait for
				// the next pass.
				for(int j = packLeftToSpawn[i]; j > 0; j--)
				{
					if(availableSpawns.Count == 0)
						break;
					var random = UnityEngine.Random.Range(0, availableSpawns.Count);
					if(SpawnerUtils.SpawnEnemy(
						availableSpawns[random],
						killEliteEnemySpecificData.packEnemies[i].EnemyId) != null)
					{
						enemiesLeftToSpawn--;
						packLeftToSpawn[i]--;
					}
					// The point is dropped whether or not the spawn succeeded, so each point is
					// tried once per pass.
					availableSpawns.RemoveAt(random);
					// Spawns are spaced 50 ms apart.
					yield return CoroutineUtils.General.WaitFor50Ms;
				}
			}

			if(enemiesLeftToSpawn > 0)
			{
				// Failed spawns are retried after 5 seconds with a fresh set of spawn points,
				// rerunning only the pack enemies not yet spawned.
				yield return CoroutineUtils.General.WaitFor5000Ms;
			}
		}

	}

    public byte[] SerializeEntityObject() 
	{
        // Only the specific data is serialized, not the runtime spawn state.
        return SerializationUtility.SerializeValue(killEliteEnemySpecificData, DataFormat.Binary);
	}

    public void DeserializeEntityObject(byte[] serializedData) 
	{
        killEliteEnemySpecificData = SerializationUtility.DeserializeValue<KillEliteEnemySpecificData>(serializedData, DataFormat.Binary);
	}
}
