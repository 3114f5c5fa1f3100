/*
 * A gather-the-horde objective that counts enemies inside the area radius, capped at
 * EnemiesToGather; when the count changes the top counter is refreshed with a punch tween, and
 * progress is the count over the target. The circle is reported as occupied whenever the objective
 * is active, and the indicator is forced on while the player is outside the area. ExplosionFinish
 * launches the bomb, places a pooled explosion and kills enemies in a slightly larger radius.
 */
using DG.Tweening;
using UnityEngine;

public class GatherHorde : AreaObjective
{
    [SerializeField]
    private GatherHordeSpecificData gatherHordeSpecificData;

    private int enemiesInRange;

    /// <summary>
    /// The localized name is a format string filled with the number of enemies to gather.
    /// </summary>
    public override string LocalizedObjectiveName => string.Format(Localizer.Instance.getLocalizedText(ObjectiveName), gatherHordeSpecificData.EnemiesToGather);

    protected override void objectiveAwake()
    {
        base.objectiveAwake();
        enemiesInRange = 0;
        ObjectiveActivatedEvent += () => StartCoroutine(scaleTopDescriptionOnObjectiveActive());
        ObjectiveCompletedEvent += Objective.scaleTopDescriptionOnObjectiveCompletedOrFail;
    }
    
    public void ExplosionFinish()
    {
        Rigidbody rigidbody = gatherHordeSpecificData.Bomb.GetComponent<Rigidbody>();
        rigidbody.isKinematic = false;
        // The bomb becomes physical, gets a fixed impulse up and sideways, and is destroyed 2 s
        // later.
        rigidbody.AddForce(new Vector3(10, 15, 10), ForceMode.Impulse);
        Invoke(nameof(destroyBomb), 2f);
        GameObject explosion = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_SCALEABLE_EXPLOSION);
        if(explosion)
        {
            explosion.transform.position = transform.position;
        }
        // Two units are added to the area radius so enemies at the edge are also killed.
        LevelInfo.Instance.KillAllEnemiesInRangeByObjectiveExplosion(transform.position, GetAreaRadius() + 2);
    }

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();
        // After completion the count stops updating, so the counter keeps its final value.
        if(IsObjectiveCompleted)
        {
            return;
        }
        // The clamp keeps the counter at the target; for example, 14 enemies with a target of 10
        // show 10/10.
        int currentCount = Mathf.Clamp(LevelInfo.Instance.GetEnemiesCountInRange(transform.position, GetAreaRadius())
            ,0 ,gatherHordeSpecificData.EnemiesToGather);
        // The UI is touched only when the count changes, so the punch tween does not restart every
        // frame.
        if(currentCount == enemiesInRange)
        {
            return;
        }
        enemiesInRange = currentCount;
        MissionController.Instance.TopObjectiveCounter.transform.DOComplete();
        MissionController.Instance.TopObjectiveCounter.transform.DOPunchScale(Vector3.one / 2f, 0.25f, 1, 1f).SetEase(Ease.OutExpo);
        MissionController.Instance.TopObjectiveCounter.text = getCounterString();
    }

    protected override void updateIndicatorStatus()
    {
        // The base check reflects where the player actually is, unlike this class's own override.
        if(!base.isAnyPlayerInCircle())
        {
            ShouldShowIndicator = true;
        }
        else
        {
            base.updateIndicatorStatus();
        }
    }

    protected override void updateTopCounter()
    {
        MissionController.Instance.TopObjectiveCounter.text = getCounterString();
    }
    protected override void onPlayerDisabled()
    {
        Objective.scaleTopDescriptionOnObjectiveCompletedOrFail();
    }

    protected override void onPlayerEnabled()
    {
        updateTopCounter();
        StartCoroutine(scaleTopDescriptionOnObjectiveActive());
    }

    protected override bool isAnyPlayerInCircle()
    {
        // The circle is reported as occupied whenever the objective is active, independent of the
        // player's position.
        return IsObjectiveActive;
    }

    protected override float updateObjectiveProgress()
    {
        // For example, 7 enemies gathered with a target of 10 gives 0.7.
        return (float)enemiesInRange / gatherHordeSpecificData.EnemiesToGather;
    }

    private void destroyBomb()
    {
        Destroy(gatherHordeSpecificData.Bomb);
    }

    private string getCounterString()
    {
        return enemiesInRange+ "/" + gatherHordeSpecificData.EnemiesToGather;
    }
}
