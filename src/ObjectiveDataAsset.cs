/*
 * Configuration asset that names an objective prefab and whether it is optional. CreateObjective
 * instantiates the prefab under MissionController, caches the Objective found in its children and
 * names the instance after the objective's localized name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ObjectiveDataAsset", menuName = "Config/ObjectiveData")]
[System.Serializable]
public class ObjectiveDataAsset : ScriptableObject
{
    public GameObject MainPrefab;

    public bool IsOptional;

    [HideInInspector]
    public Objective Objective;

    [HideInInspector]
    public GameObject ObjectiveGameObject;

    [HideInInspector]
    public List<int> ParentObjectives;
    

    public GameObject CreateObjective()
    {
        // Each call replaces ParentObjectives with an empty list and overwrites the cached
        // instance references.
        ParentObjectives = new List<int>();
        ObjectiveGameObject = UnityEngine.Object.Instantiate(MainPrefab, MissionController.Instance.transform);
        Objective = ObjectiveGameObject.GetComponentInChildren<Objective>();
        ObjectiveGameObject.name = Objective.LocalizedObjectiveName;
        return ObjectiveGameObject;
    }
}
