/*
 * Runs a chain of child objectives as one area objective. On awake it instantiates one child per
 * configured asset under the mission controller's transform, then activates the children one at a
 * time. Each child's completion event advances currentObjectiveIndex and activates the next child.
 * Indicator visibility, position, range and progress all follow the current child, and progress
 * reaches 1 once the index equals the child count.
 */
using UnityEngine;


public class MultipleAreaObjective : AreaObjective
{
    [SerializeField] private ObjectiveDataAsset[] objectivesDataAssets;

    private Objective[] objectives;
    private int currentObjectiveIndex = -1;

    protected override void objectiveAwake()
    {
        base.objectiveAwake();
        prepareObjectives();
    }

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();
    }

    /// <summary>
    /// The player-in-circle check becomes this objective's own active flag, so the area counts as
    /// occupied whenever the objective is active.
    /// </summary>
    protected override bool isAnyPlayerInCircle()
    {
        return IsObjectiveActive;
    }

    protected override void updateIndicatorStatus()
    {
        // While a child remains, indicator visibility mirrors that child; once the index reaches
        // the count, the base area logic decides.
        if(currentObjectiveIndex < objectives.Length)
        {
            ShouldShowIndicator = objectives[currentObjectiveIndex].ShouldShowIndicator;
        }
        else
        {
            base.updateIndicatorStatus();
        }
    }

    public override void SetColor(Color color)
    {
        base.SetColor(color);
        foreach(Objective objective in objectives)
        {
            objective.SetColor(color);
        }
    }

    public override int GetRequiredPlacesCount()
    {
        // Adds one place per child to the places the base area needs.
        return base.GetRequiredPlacesCount() + objectives.Length;
    }

    public override Vector3 GetIndicatorDestinationPosition()
    {
        return objectives[currentObjectiveIndex].GetIndicatorDestinationPosition();
    }

    public override float GetIndicatorRange()
    {
        return objectives[currentObjectiveIndex].GetIndicatorRange();
    }

    protected override float updateObjectiveProgress()
    {
        if(currentObjectiveIndex == objectives.Length)
        {
            return 1.0f;
        }

        // Finished children count as whole shares plus the current child's partial share; with 4
        // children, index 1 and child progress 0.5, this gives 0.25 + 0.125 = 0.375.
        return ((float)currentObjectiveIndex / (float)objectives.Length)
            + (objectives[currentObjectiveIndex].ObjectiveProgress / (float)objectives.Length);
    }

    private void onNextObjectiveCompleted()
    {
        // The first call, from prepareObjectives, moves the index from -1 to 0; with an empty
        // asset array that call already reaches the end and sets progress to 1.
        currentObjectiveIndex++;
        if (currentObjectiveIndex == objectives.Length)
        {
            ObjectiveProgress = 1.0f;
        }
        else
        {
            objectiveGeneralData.ObjectiveName = objectives[currentObjectiveIndex].ObjectiveName;
            // The child's completion callbacks are cleared before this handler is subscribed, so
            // completing the child re-enters this method for the next one.
            objectives[currentObjectiveIndex].RemoveCompletedCallbacks();
            objectives[currentObjectiveIndex].IsObjectiveActive = true;
            objectives[currentObjectiveIndex].ObjectiveCompletedEvent += onNextObjectiveCompleted;
        }
    }

    private void prepareObjectives()
    {
        GameObject[] objectivesObjects = new GameObject[objectivesDataAssets.Length];
        objectives = new Objective[objectivesDataAssets.Length];
        for (int i = 0; i < objectivesDataAssets.Length; i++)
        {
            objectivesObjects[i] = UnityEngine.Object.Instantiate(objectivesDataAssets[i].MainPrefab, MissionController.Instance.transform);
            // The child object is passed to this objective, and this objective's GameObject is
            // passed to the child below, linking them both ways.
            PassObjectiveGameObjectOnCreation(objectivesObjects[i]);

            objectives[i] = objectivesObjects[i].GetComponent<Objective>();
            Objective objective = objectives[i];
            objective.name = objectives[i].LocalizedObjectiveName;
            objective.PassObjectiveGameObjectOnCreation(gameObject);
        }

        onNextObjectiveCompleted();
    }
}
