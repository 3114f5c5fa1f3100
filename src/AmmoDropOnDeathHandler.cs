/*
 * Subscribes to the spawner's enemy-spawned event in Start and hooks a death callback onto each
 * spawned enemy that has a HealthHandler. On each death it rolls against a chance chosen by
 * session type and may place a pooled ammo pickup at the enemy's position.
 */
using UnityEngine;

public class AmmoDropOnDeathHandler : MonoBehaviour {

	public float CampaignDropChance = 0.5f;
	public float LiveEventsDropChance = 0.5f;

	/// <summary>
	/// Chance of ammo dropping on kill
	/// </summary>
	float dropChance;

	bool isLiveEventSession;

	void Start()
	{
		// find spawner that spawns enemies and get the enemy spawned callback
		SpawnerUtils.EnemySpawned += onEnemySpawned;

		isLiveEventSession = GameData.Instance.isLiveEventSession();

		if(isLiveEventSession)
		{
			dropChance = LiveEventsDropChance; 
		}
		else
		{
			dropChance = CampaignDropChance;
		}
	}

	void onEnemySpawned(GameObject enemy)
	{
		HealthHandler hh = enemy.GetComponent<HealthHandler>();
		if (hh)
			hh.addOnDeathCallback(enemyKilled);
	}

	void OnDestroy()
	{
		SpawnerUtils.EnemySpawned -= onEnemySpawned;
	}

	void enemyKilled(GameObject gameObject)
	{
        // For example, with dropChance 0.5 a roll of 0.3 places a pickup and a roll of 0.7 does
        // not.
        if(UnityEngine.Random.Range(0f, 1f) <= dropChance)
        {
			ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_AMMO_PICKUP).transform.position = gameObject.transform.position;
		}
	}
}
