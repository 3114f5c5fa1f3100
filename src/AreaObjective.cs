/*
 * An abstract objective that players finish by standing inside a circle drawn with a LineRenderer
 * around the object. Each update it checks whether the living player, or any living ghost from
 * GhostController, is within the squared radius. When someone enters, it raises the circle with a
 * width and colour tween. In Multiple activation mode the circle drops again when the circle
 * empties. Completion shrinks the circle to zero over two seconds, and base.finishObjective runs
 * only when that tween ends. The evacuate check in objectiveStart decides whether finishing also
 * disables the player and calls the onShrinkStarted hook.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Tracker state codes returned by getTrackerState, in the same order as the three texts added by
/// updateTrackerStates.
/// </summary>
public abstract class AreaObjectiveState
{
    public const int FarFromTheCircle = 0;
    public const int NearToTheCircle = 1;
    public const int InsideTheCircle = 2;
}

public abstract class AreaObjective : Objective
{
    [Space(20)]
    [SerializeField] protected AreaSpecificData areaSpecificData;
    [SerializeField] LineRenderer lineRenderer = null;

    [Header("UI")]
    [SerializeField] GameObject objectiveProgressParent = null;
    [SerializeField] protected Image objectiveProgressFill = null;
    [SerializeField] IngameTextHandler ingameTextHandler = null;

    /// <summary>
    /// In Single activation mode this stays true once set, because nothing there calls
    /// deactivateCircle.
    /// </summary>
    protected bool isCircleActive;

    int numberOfCorners;
    /// <summary>
    /// Holds numberOfCorners + 1 points; the last point repeats the first angle, so the outline
    /// closes.
    /// </summary>
    Vector3[] lineCorners;

    /// <summary>
    /// Squared radius of the drawn circle, compared with sqrMagnitude values; it follows the circle
    /// while it shrinks.
    /// </summary>
    float currentSqrRadius;
    float currentCircleRadius;
    /// <summary>
    /// Tween progress from 0 (inactive look) to 1 (active look), kept so an interrupted tween
    /// restarts from where the previous one stopped.
    /// </summary>
    float currentLineRendererParamsValue;
    float indicatorCircleRadius;

    Color activeColor;
    Color inactiveColor;

    bool anyPlayerInCircle;

    bool allowObjectiveCircleToBeVisible = true;

    bool isEvacuateObjective;
    #region Initialization
    protected override void objectiveAwake()
    {
        base.objectiveAwake();

        isCircleActive = false;

        initializeLineRenderer();
        initializeUIComponents();

        // The indicator aims 3 units inside the edge, for example radius 10 gives 7; radius 2
        // would give -1, which clamps to 0, the centre.
        indicatorCircleRadius = Mathf.Clamp(areaSpecificData.AreaRadius - 3f, 0f, areaSpecificData.AreaRadius);
    }
    protected override void objectiveStart()
    {
        base.objectiveStart();

        isEvacuateObjective = false;

        // Only persistent (inspector-assigned) listeners are counted, and a method name containing
        // "Evacuate" or "Escape" marks the objective as an evacuation.
        for (int i = 0; i < objectiveCompletedCallback.GetPersistentEventCount(); i++)
        {
            if (objectiveCompletedCallback.GetPersistentMethodName(i).Contains("Evacuate") || objectiveCompletedCallback.GetPersistentMethodName(i).Contains("Escape"))
            {
                isEvacuateObjective = true;
                break;
            }
        }
    }
    #endregion
    #region Update related

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();

        // The progress fill is refreshed before the completion check, so it keeps updating after
        // completion.
        objectiveProgressFill.fillAmount = ObjectiveProgress;

        if(IsObjectiveCompleted)
        {
            return;
        }

        //Check player activation
        anyPlayerInCircle = isAnyPlayerInCircle();
        updateIndicatorStatus();

        if (!isCircleActive && anyPlayerInCircle)
        {
            //Player is activating

            //Circle must be raised
            activateCircle();

            if (!HasObjectiveStarted)
            {
                HasObjectiveStarted = true;
            }
        }
        else if (isCircleActive && !anyPlayerInCircle)
        {
            // Single keeps the raised circle when everyone leaves; Multiple lowers it and brings
            // the indicator back.
            switch (areaSpecificData.ActivationMode)
            {
                case ActivationMode.Single:
                    break;
                case ActivationMode.Multiple:
                    deactivateCircle();
                    break;
            }
        }

    }
    /// <summary>
    /// Draws the configured radius, not the current one, so it stays full size during the shrink.
    /// </summary>
    protected virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, areaSpecificData.AreaRadius);
    }
    #endregion
    #region Base Override
    public override void SetColor(Color color)
    {
        base.SetColor(color);

        activeColor = color;
        inactiveColor = color;
        // The inactive colour is the active colour at 40% opacity.
        inactiveColor.a = 0.4f;
        lineRenderer.startColor = lineRenderer.endColor = inactiveColor;
    }
    public float GetAreaRadius()
    {
        return areaSpecificData.AreaRadius;
    }
    public override float GetIndicatorRange()
    {
        return GetAreaRadius();
    }
    public override Vector3 GetIndicatorDestinationPosition()
    {
        // Points from the centre toward the player, at indicatorCircleRadius; a player exactly at
        // the centre gives a zero direction, so the centre itself is returned.
        return transform.position + ((playerGameObject.transform.position - transform.position).normalized * indicatorCircleRadius);
    }
    #endregion
    #region TrackableObject
    protected override int getTrackerState()
    {
        float distance = (playerGameObject.transform.position - transform.position).sqrMagnitude;

        // The 256 margin is in squared units, so with radius 10 (100) the player is far only when
        // the squared distance is above 356, about 18.9 units.
        if(distance > currentSqrRadius + 256)
        {
            return AreaObjectiveState.FarFromTheCircle;
        }
        
        if(distance > currentSqrRadius)
        {
            return AreaObjectiveState.NearToTheCircle;
        }

        return AreaObjectiveState.InsideTheCircle;
    }
    protected override void updateTrackerStates(List<string> collectionToUpdate)
    {
        collectionToUpdate.Add(Localizer.Instance.getLocalizedText("TUTORIAL_FOLLOW_ARROW"));
        collectionToUpdate.Add(Localizer.Instance.getLocalizedText("OBJECTIVE_ENTER_CIRCLE"));
        collectionToUpdate.Add(Localizer.Instance.getLocalizedText("TUTORIAL_STAY_IN"));
    }
    #endregion
    #region Pieces of Code that can be override to change the objective behaviour
    protected virtual void updateIndicatorStatus()
    {
        ShouldShowIndicator = !isCircleActive;
    }

    protected virtual void onShrinkStarted()
    {

    }

    protected virtual bool isAnyPlayerInCircle()
    {
        if (playerGameObject == null)
            return false;

        // A dead player never counts. When the player is out, each spawned ghost is checked the
        // same way, and the first living one inside is enough.
        if (!playerHealthHandler.isDead() && isPositionInCircle(playerGameObject.transform.position))
        {
            return true;
        }

        if (GhostController.Instance)
        {
            List<GameObject> ghostList = GhostController.Instance.getSpawnedGhosts();

            for (int i = 0; i < ghostList.Count; i++)
            {
                GameObject ghostGameObject = ghostList[i];

                if (!ghostGameObject.GetComponent<HealthHandler>().isDead() && isPositionInCircle(ghostGameObject.transform.position))
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion

    #region Circle logic and other pieces of code
    void initializeLineRenderer()
    {
        currentLineRendererParamsValue = 0;

        //1 corner per meter of radius plus bias
        numberOfCorners = 10 * Mathf.FloorToInt(areaSpecificData.AreaRadius) + 10;
        // Ten corners per whole unit of radius plus ten: radius 5.7 floors to 5, which gives 60
        // corners and 61 positions.
        lineCorners = new Vector3[numberOfCorners + 1];

        lineRenderer.positionCount = numberOfCorners + 1;

        // The circle is built at full size and in the inactive style, then hidden until
        // ObjectiveActivatedEvent turns the renderer on.
        updateCircleRadius(areaSpecificData.AreaRadius);
        updateLineRendererParams(0);

        lineRenderer.enabled = false;
    }
    void initializeUIComponents()
    {
        objectiveProgressParent.SetActive(false);

        // This subscription is the only place in this class that enables the line renderer and
        // shows the progress UI.
        ObjectiveActivatedEvent += () =>
        {
            objectiveProgressParent.SetActive(true);
            lineRenderer.enabled = true;

            ingameTextHandler.showText(LocalizedObjectiveName, 0f);
        };
    }
    void activateCircle()
    {
        isCircleActive = true;
        //Indicator may not be needed anymore
        ShouldShowIndicator = false;

        // Killing tweens on the transform stops a running lower tween from fighting this raise
        // tween; both use the transform as their target.
        transform.DOKill();
        DOTween.To(updateLineRendererParams, currentLineRendererParamsValue, 1, 0.5f).SetEase(Ease.OutExpo).SetTarget(transform);
    }
    void deactivateCircle()
    {
        isCircleActive = false;
        //Indicator may be needed again
        ShouldShowIndicator = true;

        transform.DOKill();
        // Starts from the current value, so lowering halfway through a raise goes back smoothly
        // from that point.
        DOTween.To(updateLineRendererParams, currentLineRendererParamsValue, 0, 0.5f).SetEase(Ease.OutExpo).SetTarget(transform);
    }
    void updateLineRendererParams(float value)
    {
        currentLineRendererParamsValue = value;
        // Width runs from 0.1 (inactive) to 0.2 (active).
        lineRenderer.startWidth = lineRenderer.endWidth = Mathf.Lerp(0.1f, 0.2f, value);
        lineRenderer.startColor = lineRenderer.endColor = Color.Lerp(inactiveColor, activeColor, value);
    }
    void updateCircleRadius(float radius)
    {
        currentCircleRadius = radius;
        currentSqrRadius = radius * radius;

        // The angle for point i is 360 * i / numberOfCorners, starting from transform.forward, so
        // i = numberOfCorners lands back on 360 degrees.
        for (int i = 0; i <= numberOfCorners; i++)
        {
            //Increase in Y just to "raise" a little the circle
            Vector3 cornerPosition = Quaternion.AngleAxis(360 * ((float)i / numberOfCorners), Vector3.up) * transform.forward * currentCircleRadius + Vector3.up * 0.25f;
            lineCorners[i] = cornerPosition;
        }

        lineRenderer.SetPositions(lineCorners);
    }

    bool isPositionInCircle(Vector3 position)
    {
        // The test is inclusive, so a position exactly on the edge counts as inside.
        return (position - transform.position).sqrMagnitude <= currentSqrRadius;
    }
    #endregion
    public void SetAllowObjectiveCircleToBeVisible(bool newValue)
    {
        allowObjectiveCircleToBeVisible = newValue;
        // This switches the renderer's GameObject, which is separate from lineRenderer.enabled
        // used by activation.
        lineRenderer.gameObject.SetActive(allowObjectiveCircleToBeVisible);
    }
    public bool GetAllowObjectiveCircleToBeVisible()
    {
        return allowObjectiveCircleToBeVisible;
    }
    /// <summary>
    /// Overrides the base completion so that it waits: base.finishObjective runs from the shrink
    /// tween's OnComplete.
    /// </summary>
    protected override void finishObjective()
    {
        shrinkCircle();

        if (isEvacuateObjective)
        {
            playerController.disablePlayer(false);

            onShrinkStarted();
        }

        checkIfShouldSetGodMode();
    }
    void shrinkCircle()
    {
        transform.DOKill();
        // Killing tweens first cancels any width or colour tween. The shrinking radius also lowers
        // currentSqrRadius, so in-circle tests and tracker states follow the shrink.
        DOTween.To(updateCircleRadius, currentCircleRadius, 0, 2f).SetEase(Ease.OutSine).SetTarget(transform).OnComplete(callCompletedEventCallback);
        objectiveProgressFill.color = ListConfig<ColorSpecs, ColorIds>.getSpecs(ColorIds.COLOR_COMPLETED).color;
        ingameTextHandler.setText(Localizer.text("OBJECTIVE_COMPLETE_1"), true);

        //Make emoj disappear
        Vector3 scale = objectiveProgressParent.transform.localScale;
        scale.y = 0f;
        // Flattens the progress UI on Y after a 3 second delay, which leaves the completion text
        // readable first.
        objectiveProgressParent.transform.DOScale(scale, 0.5f).SetEase(DOTweenModuleUtils.SpringFunction).SetDelay(3.0f);

        //Make text disappear
        scale = ingameTextHandler.textBase.transform.localScale;
        scale.y = 0f;
        ingameTextHandler.textBase.transform.DOScale(scale, 0.5f).SetEase(DOTweenModuleUtils.SpringFunction).SetDelay(3.0f);
    }
    /// <summary>
    /// The OnComplete target that finally runs the base completion once the circle has reached
    /// zero.
    /// </summary>
    void callCompletedEventCallback()
    {
        base.finishObjective();
    }

}
