/*
 * Counts kills of enemies spawned while the objective is active and resets the count to zero
 * whenever the player is hit while it is active. Progress is kills over enemiesToKill, and the top
 * counter shows them as, for example, "3/10", with a punch-scale animation on each change.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UninterruptedKills : Objective
{
    [SerializeField]
    private int enemiesToKill;
    private int killCount;
    /// <summary>
    /// Kept so OnDestroy can unsubscribe the same delegate that objectiveAwake added to the static
    /// spawn event.
    /// </summary>
    private SpawnerUtils.EnemySpawnedCallback enemySpawnedCallback;


    public override string LocalizedObjectiveName
    {
        get
        {
            return string.Format(Localizer.Instance.getLocalizedText(ObjectiveName), enemiesToKill);
        }
    }

    /// <summary>
    /// Does the objective wish the objective descritpion to use TypeWriter effect?
    /// </summary>
    /// <value><c>true</c> if should use type writer; otherwise, <c>false</c>.</value>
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

        updateTopCounter();

        this.ObjectiveActivatedEvent += () => { StartCoroutine(scaleTopDescriptionOnObjectiveActive()); };
        this.ObjectiveCompletedEvent += scaleTopDescriptionOnObjectiveCompletedOrFail;
        // Only enemies spawned while the objective is active get a kill callback; earlier spawns
        // never count. The subscription is removed when this objective is destroyed.
        SpawnerUtils.EnemySpawned += enemySpawnedCallback = (GameObject enemy) =>
        {
            HealthHandler healthHandler = enemy.GetComponent<HealthHandler>();
            if (healthHandler && this.IsObjectiveActive)
            {
                healthHandler.addOnDeathCallback((GameObject go) =>
                {
                    // Checked again at death time, since an enemy may die after the objective has
                    // ended or been completed.
                    if (!this.IsObjectiveActive || this.IsObjectiveCompleted)
                        return;

                    killCount++;

                    updateTopCounter();

                    // Completing any running tween first snaps the counter to its end scale, so
                    // quick successive punches don't stack; each one punches by 0.5 per axis over
                    // 0.25 s.
                    MissionController.Instance.TopObjectiveCounter.transform.DOComplete();
                    MissionController.Instance.TopObjectiveCounter.transform.DOPunchScale(
                        Vector3.one / 2,
                        0.25f, 1, 1f).SetEase(Ease.OutExpo);
                });
            }
        };

        if (playerHealthHandler)
            playerHealthHandler.AddOnHitCallback(onPlayerHit);
    }

    protected override void updateTopCounter()
    {
        MissionController.Instance.TopObjectiveCounter.text = getCounterString();
    }

    protected override float updateObjectiveProgress()
    {
        return (float)killCount / (float)enemiesToKill;
    }

    /// <summary>
    /// Only a single fixed tracker entry is added below, so the state is always 0.
    /// </summary>
    protected override int getTrackerState()
    {
        return 0;
    }

    protected override void updateTrackerStates(List<string> collectionToUpdate)
    {
        collectionToUpdate.Add(string.Format(Localizer.text("OBJECTIVE_UNIINTERRUPTED_KILLS"), enemiesToKill));
    }

    private string getCounterString()
    {
        return killCount + "/" + this.enemiesToKill;
    }

    private void onPlayerHit(GameObject hittingEnemy, ref float damage)
    {
        if (!this.IsObjectiveActive)
            return;

        // Any hit while the objective is active discards all progress; the damage value passed by
        // reference is not modified here.
        killCount = 0;

        updateTopCounter();

        MissionController.Instance.TopObjectiveCounter.transform.DOComplete();
        MissionController.Instance.TopObjectiveCounter.transform.DOPunchScale(
            Vector3.one / 2,
            0.25f, 1, 1f).SetEase(Ease.OutExpo);
    }
}
