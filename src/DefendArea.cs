/*
 * An area objective whose progress is the time spent defending, counted only after the objective
 * has started and while it has not failed, over the configured DefendTime. When it finishes, the
 * health bars of the listed HealthHandlers are stretched vertically with a spring ease after a
 * delay.
 */
using DG.Tweening;
using UnityEngine;

public class DefendArea : AreaObjective
{
    [SerializeField]
    private DefendAreaSpeicifcData defendAreaSpecificData;

    [SerializeField] [Tooltip("Put here all health handlers that should fail objective")]
    private HealthHandler[] healthHandlers;

    private float defendTimer;

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();
        if (HasObjectiveStarted && !IsObjectiveFailed)
        {
            defendTimer += Time.deltaTime;
        }
    }

    protected override float updateObjectiveProgress()
    {
        // Lerp clamps the ratio to 0..1; for example, 15 s defended with DefendTime 30 gives 0.5,
        // and anything past 30 s gives 1.
        return Mathf.Lerp(0, 1, defendTimer / defendAreaSpecificData.DefendTime);
    }

    protected override void finishObjective()
    {
        base.finishObjective();
        foreach (HealthHandler healthHandler in healthHandlers)
        {
            // Each bar waits 3 s, then scales Y to 2 over 0.5 s.
            healthHandler.healthBarRoot.transform.DOScaleY(2, 0.5f).SetEase(DOTweenModuleUtils.SpringFunction).SetDelay(3);
        }
    }
}
