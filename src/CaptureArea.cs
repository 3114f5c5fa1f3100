/*
 * Completes an area objective by time spent in its circle: objectiveUpdate adds seconds while the
 * circle is active and, if the data allows, drains them while it is not, and
 * updateObjectiveProgress turns the total into a fraction of CaptureTime.
 */
using UnityEngine;

public class CaptureArea : AreaObjective
{
    [Space(20)]
    [SerializeField]
    private CaptureAreaSpecificData captureAreaSpecificData;

    private float captureTimer;

    protected override void objectiveStart()
    {
        base.objectiveStart();

        captureTimer = 0;
    }

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();

        if(IsObjectiveCompleted)
        {
            return;
        }

        if(isCircleActive)
        {
            captureTimer += Time.deltaTime;
        }
        else if(captureAreaSpecificData.DecreaseCaptureTimeWhenCircleIsInactive)
        {
            captureTimer = Mathf.Max(0, captureTimer - Time.deltaTime);
        }
    }

    protected override float updateObjectiveProgress()
    {
        // Lerp clamps the fraction, so 12 seconds with a CaptureTime of 10 reports 1.
        return Mathf.Lerp(0f, 1f, captureTimer / captureAreaSpecificData.CaptureTime);
    }
}
