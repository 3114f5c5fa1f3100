/*
 * Runs a chain of child objectives as one objective. On awake it instantiates one child per
 * configured asset under the mission controller's transform, then activates the children one at a
 * time. Each child's completion event advances currentObjectiveIndex and activates the next child.
 * Indicator visibility, destination, range and progress are taken from the current child, and
 * progress becomes 1 once the index equals the child count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MultipleObjective : Objective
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

        // The indicator flag is copied from the current child each update; after the last child it
        // keeps its previous value.
        if(currentObjectiveIndex < objectives.Length)
        {
            ShouldShowIndicator = objectives[currentObjectiveIndex].ShouldShowIndicator;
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
        // Adds one place per child to the places the base objective needs.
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

        // Progress is the share of finished children plus the current child's fraction of one
        // share; with 3 children, index 2 and child progress 0.5, this gives 0.667 + 0.167 =
        // 0.833.
        return ((float)currentObjectiveIndex / (float)objectives.Length)
            + (objectives[currentObjectiveIndex].ObjectiveProgress / (float)objectives.Length);
    }

    protected override int getTrackerState()
    {
        return 0;
    }

    protected override void updateTrackerStates(List<string> collectionToUpdate)
    {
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
            // This objective takes on the active child's name, so the name shown follows the
            // chain.
            objectiveGeneralData.ObjectiveName = objectives[currentObjectiveIndex].ObjectiveName;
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
            PassObjectiveGameObjectOnCreation(objectivesObjects[i]);

            objectives[i] = objectivesObjects[i].GetComponent<Objective>();
            Objective objective = objectives[i];
            // Unlike the area variant, children here are named from ObjectiveName rather than the
            // localized name.
            objective.name = objectives[i].ObjectiveName;
            objective.PassObjectiveGameObjectOnCreation(gameObject);
        }

        onNextObjectiveCompleted();
    }
}
