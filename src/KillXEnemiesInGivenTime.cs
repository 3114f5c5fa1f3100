/*
 * Counts kills toward a target within a time limit, using the same spawned-enemy hook as a plain
 * kill counter. Activation records the start time and animates the top description in. Each update
 * fails the objective once elapsed time, excluding paused time, reaches the limit; until then it
 * rewrites the counter with kills and whole seconds left.
 */
using UnityEngine;
using DG.Tweening;

public class KillXEnemiesInGivenTime : Objective 
{
	[SerializeField]
	int enemiesToKill = 0;
	
	[SerializeField,
	Tooltip("Given time in seconds")]
	float givenTime;

	int killCount;
	SpawnerUtils.EnemySpawnedCallback enemySpawnedCallback;
	/// <summary>
	/// Set from Time.time when the objective activates.
	/// </summary>
	float startTimeStamp;

	public override string LocalizedObjectiveName
	{
		get { return string.Format(Localizer.Instance.getLocalizedText(ObjectiveName), enemiesToKill, givenTime); }
	}

	public override bool ShouldUseTypeWriter
	{
		get
		{
			return false;
		}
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
					MissionController.Instance.TopObjectiveCounter.transform.DOComplete();
					MissionController.Instance.TopObjectiveCounter.transform.DOPunchScale(Vector3.one/2f, 0.25f).SetEase(Ease.OutExpo);
				});
			}
		};
	
		ObjectiveActivatedEvent += () => startTimeStamp = Time.time;

		// Runs before activation, so the seconds shown are computed from a zero start time.
		updateTopCounter();
		
		ObjectiveActivatedEvent += () => StartCoroutine(scaleTopDescriptionOnObjectiveActive());

		ObjectiveCompletedEvent += scaleTopDescriptionOnObjectiveCompletedOrFail;
	}

	protected override void objectiveUpdate()
	{
		// For example, a start at 20 s, a limit of 30 s and 4 s paused make the objective fail
		// once Time.time reaches 54.
		if(!IsObjectiveCompleted && Time.time - GetPausedTime() >= startTimeStamp + givenTime)
		{
			IsObjectiveFailed = true;
		}
		else
		{
			MissionController.Instance.TopObjectiveCounter.text = getCounterString();
		}
	}

	protected override float updateObjectiveProgress()
	{
		return (float)killCount/(float)enemiesToKill;
	}

	protected override int getTrackerState()
	{
		return killCount;
	}

	protected override void updateTrackerStates(System.Collections.Generic.List<string> collectionToUpdate)
	{
		for(int i = enemiesToKill; i > 0; i--)
		{
			collectionToUpdate.Add( string.Format(Localizer.Instance.getLocalizedText("OBJECTIVE_KILL_X_ENEMIES_IN_GIVEN_TIME"), i, givenTime));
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

	string getCounterString()
	{
		// Remaining seconds are truncated toward zero; with the numbers above at Time.time 41.3,
		// it shows 12s.
		return killCount + "/" + enemiesToKill + "  " + (int)(startTimeStamp + givenTime - Time.time + GetPausedTime()) + "s";
	}
}
