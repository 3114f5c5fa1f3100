/*
 * Star condition that counts enemy deaths until a configured target is reached. init hooks the
 * spawner's EnemySpawned event, so each spawned enemy gets a death callback that increments the
 * counter. Counting stops once evacuation has started. update mirrors the ratio into the progress
 * bar and fires onSuccess once when the ratio reaches 1.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "StarConditions", menuName = "Config/StarConditions/KillXEnemies")]
public class KillXEnemiesStarCondition : StarConditionScript
{
	public int EnemiesToKill = 20;
	private int enemiesKilled;
	private bool evacuationStarted;

	public override void init(Image starIcon, Image progressFill, Text description)
	{
		base.init(starIcon, progressFill, description);
		enemiesKilled = 0;
		evacuationStarted = false;
		// Kills are counted only for enemies spawned after init, through the SpawnerUtils event;
		// any earlier subscription of this asset is removed before subscribing again.
		SpawnerUtils.EnemySpawned -= onEnemySpawnedCallback;
		SpawnerUtils.EnemySpawned += onEnemySpawnedCallback;
		MissionController.Instance.EvacuationStartedAction += onEvacuationStartedCallback;
	}

	private void onEvacuationStartedCallback()
	{
		evacuationStarted = true;
		// The handler unsubscribes itself after the first evacuation event; the flag stays set
		// until the next init.
		MissionController.Instance.EvacuationStartedAction -= onEvacuationStartedCallback;
	}

	private void onEnemySpawnedCallback(GameObject enemy)
	{
		HealthHandler healthHandler = enemy.GetComponent<HealthHandler>();
		if (healthHandler)
		{
			healthHandler.addOnDeathCallback(go => {
				// Checked at death time, so enemies spawned before evacuation but killed after it
				// are not counted.
				if (evacuationStarted) return;
				enemiesKilled++;
			});
		}
	}

	public override void update()
	{
		progressFillImage.fillAmount = getProgress();
		if (!_success && progressFillImage.fillAmount >= 1)
		{
			_success = true;
			if (onSuccess != null)
			{
				onSuccess();
			}
		}
	}

	public override float getProgress()
	{
		// Example: 5 kills against a target of 20 gives 0.25. The ratio is not clamped, so more
		// kills than the target push it above 1.
		return enemiesKilled / (float)EnemiesToKill;
	}

	public override string getDescription()
	{
		return string.Format(Localizer.text("STAR_CONDITION_KILL_X_ENEMIES"), EnemiesToKill);
	}

	public override void setStarConditionValue(string newValue)
	{
		EnemiesToKill = 0;

		// A failed parse leaves EnemiesToKill at 0.
		int.TryParse(newValue, out EnemiesToKill);
	}
}
