/*
 * A kill-the-swarm objective tied to an ObjectiveEnemySpawner. On start it reads the spawner's
 * total enemy count, turns the spawner on when the started event fires, and counts each death
 * reported by the spawner; progress is kills over total. The indicator points at any living
 * spawner enemy and otherwise falls back to the base area. The tracker picks one of two localized
 * hints depending on whether the player is within 16 units of the objective.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class DestroySwarmState
{
    /// <summary>
    /// These values are indexes into the list built by updateTrackerStates: 0 is the follow-arrow
    /// hint, 1 the kill-marked-enemies hint.
    /// </summary>
    public const int FarmFromSwarm = 0;
    public const int CloseToSwarm = 1;
}

public class DestroySwarm : AreaObjective
{

    [SerializeField]
    private ObjectiveEnemySpawner spawner;

    private int killCount;

    private int enemiesCount;

    private bool killedAnyEnemy;

    protected override void objectiveStart()
    {
        base.objectiveStart();
        killCount = 0;
        enemiesCount = spawner.GetTotalEnemiesCount();
        killedAnyEnemy = false;
        // Both subscriptions are added on every objectiveStart call, so a repeated start adds
        // another handler to each.
        ObjectiveStartedEvent += () => spawner.SetSpawnerActive(true);
        spawner.AddOnDeathCallback((go) =>
        {
            killCount++;
            killedAnyEnemy = true;
        });
    }

    public override Vector3 GetIndicatorDestinationPosition()
    {
        GameObject enemy = spawner.GetAnyEnemy();
        if(enemy)
        {
            return enemy.transform.position;
        }
        return base.GetIndicatorDestinationPosition();
    }

    protected override void updateIndicatorStatus()
    {
        // While any enemy exists the indicator is forced on; the base rule applies only when none
        // is left.
        if(spawner.GetAnyEnemy())
        {
            ShouldShowIndicator = true;
        }
        else
        {
            base.updateIndicatorStatus();
        }
    }

    protected override void updateTrackerStates(List<string> collectionToUpdate)
    {
        collectionToUpdate.Add(Localizer.Instance.getLocalizedText("TUTORIAL_FOLLOW_ARROW"));
        collectionToUpdate.Add(Localizer.Instance.getLocalizedText("KILL_MARKED_ENEMIES"));
    }

    protected override int getTrackerState()
    {
        // 256 is 16 units squared, measured from the player to this objective's position.
        if((playerGameObject.transform.position - transform.position).sqrMagnitude <= 256)
        {
            return DestroySwarmState.CloseToSwarm;
        }
        return DestroySwarmState.FarmFromSwarm;
    }

    protected override float updateObjectiveProgress()
    {
        // For example, 3 kills out of 12 enemies gives 0.25.
        return (float)killCount / (float)enemiesCount;
    }

    protected override bool isAnyPlayerInCircle()
    {
        // The area counts as occupied once any enemy has died, regardless of where the player
        // stands.
        return killedAnyEnemy;
    }
}
