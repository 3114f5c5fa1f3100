/*
 * Counts kills toward a configured target. It hooks the static enemy-spawned event and adds a
 * death callback to each spawned enemy that has a HealthHandler. A death counts only while the
 * objective is active and not completed. Each counted death punches the top counter and rewrites
 * it as "kills/target". The top description animates in when the objective activates and out when
 * it completes; player enable and disable redo or hide it.
 */
using UnityEngine;
using DG.Tweening;

public class KillXEnemies : Objective 
{
	[SerializeField]
	int enemiesToKill = 0;
	
	int killCount;
	SpawnerUtils.EnemySpawnedCallback enemySpawnedCallback;

	public override string LocalizedObjectiveName
	{
		get { return string.Format(Localizer.Instance.getLocalizedText(ObjectiveName), enemiesToKill); }
	}

	public override bool ShouldUseTypeWriter
	{
		get
		{
			return false;
		}
	}

	protected override float updateObjectiveProgress()
	{
		// For example, 3 kills of 10 gives 0.3.
		return (float)killCount/(float)enemiesToKill;
	}

	protected override int getTrackerState()
	{
		return killCount;
	}

	protected override void updateTrackerStates(System.Collections.Generic.List<string> collectionToUpdate)
	{
		// Entries run from the target down to 1, so the entry at position k reads target minus k;
		// the tracker state is the kill count.
		for(int i = enemiesToKill; i > 0; i--)
		{
			collectionToUpdate.Add( string.Format(Localizer.Instance.getLocalizedText("OBJECTIVE_KILL_X_ENEMIES"), i));
		}
	}

	protected override void updateTopCounter()
	{
		MissionController.Instance.TopObjectiveCounter.text = getCounterString();
	}

	protected override void onPlayerDisabled()
	{
		scaleTopDescriptionOnObjectiveCompletedOrFail();
	}

	protected override void onPlayerEnabled()
	{
		updateTopCounter();
		StartCoroutine(scaleTopDescriptionOnObjectiveActive());
	}
	
	private void OnDestroy()
	{
		SpawnerUtils.EnemySpawned -= enemySpawnedCallback;
	}

	protected override void objectiveAwake()
	{
		base.objectiveAwake();

		killCount = 0;
		// The subscription to the static event is removed when this objective is destroyed.
		SpawnerUtils.EnemySpawned += enemySpawnedCallback = (enemy) => {
			HealthHandler health = enemy.GetComponent<HealthHandler>();
			if(health){
				health.addOnDeathCallback(go => {
					if(!IsObjectiveActive || IsObjectiveCompleted)
						return;

					killCount++;
					// Completing any running tween first keeps punches from stacking on a
					// half-scaled counter.
					MissionController.Instance.TopObjectiveCounter.transform.DOComplete();
					MissionController.Instance.TopObjectiveCounter.transform.DOPunchScale(Vector3.one/2f, 0.25f).SetEase(Ease.OutExpo);
					MissionController.Instance.TopObjectiveCounter.text = getCounterString();
				});
			}
		};
	
		ObjectiveActivatedEvent += () => StartCoroutine(scaleTopDescriptionOnObjectiveActive());

		ObjectiveCompletedEvent += scaleTopDescriptionOnObjectiveCompletedOrFail;
	}

	string getCounterString()
	{
		return killCount+"/"+enemiesToKill;
	}
}
