/*
 * Builds generated chapters and missions from prefab pools and remotely configured star
 * conditions. Before each draw it reseeds Unity's global random generator from a chapter or
 * mission number, so the same number gives the same result while the pools and config stay the
 * same. A chapter holds seven regular missions and one boss mission. Each mission draws distinct
 * objectives, links the mandatory ones with random dependencies and appends an end objective that
 * waits on every mandatory one. It then adds up to three star conditions. Candidates come from
 * UpdateVariables, which rebuilds GeneratedConditions from SWRVE attributes on every active-scene
 * change, and condition names are resolved through a lookup built on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using CodeStage.AntiCheat.ObscuredTypes;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

[Serializable]
public class GeneratedStarConditionsHelper
{
    public List<GeneratedStarConditions> conditions;
}

[Serializable]
public class GeneratedStarConditions
{
    public string conditionType;
    public string conditionArgs;
    public GeneratedStarConditionsType type;

    public GeneratedStarConditions(string inConditionType, string inConditionArgs, GeneratedStarConditionsType inType)
    {
        this.conditionType = inConditionType;
        this.conditionArgs = inConditionArgs;
        this.type = inType;
    }
}

[CreateAssetMenu(fileName = "NewMissionsGenerator", menuName = "Config/Galaxy/MissionsGenerator")]
[Serializable]
public class MissionsGenerator : ScriptableObject
{
    public List<GameObject> MandatoryObjectives;
    public List<GameObject> OptionalObjectives;
    public List<string> HintsIds;
    public GameObject EndObjective;
    public GameObject BossObjective;
    public List<Material> RandomChapterBackgroundMaterials;
    public List<Texture> RandomChapterBackgroundPalettes;

    /// <summary>
    /// Seven random missions plus one boss mission; with firstMissionNumber 17, the random missions
    /// use 17 to 23 and the boss uses 24.
    /// </summary>
    public const int GeneratedChaptersMissionsCount = 8;
    public List<StarConditionScript> StarConditionList;
    /// <summary>
    /// This private dictionary field is not serialized by Unity, so it starts null after a load and
    /// is built by the first GetConditionScript call.
    /// </summary>
    private Dictionary<string, StarConditionScript> StarConditionDict;

    /// <summary>
    /// Indexed by star slot; AddStarConditions reads slots 0 to 2, and any slot may be null or
    /// missing.
    /// </summary>
    public GeneratedStarConditionsHelper[] GeneratedConditions;
    public int GeneratedChaptersStarsRequirement = 12;

    public Chapter GenerateRandomChapter(int chapterNumber, int firstMissionNumber)
    {
        UnityEngine.Random.InitState(chapterNumber);

        Chapter generatedChapter = CreateInstance(typeof(Chapter)) as Chapter;
        generatedChapter.Missions = new List<Mission>();

        // Each GenerateRandomMission call reseeds from its own mission number, so the missions
        // depend only on their numbers and not on chapterNumber.
        for (int i = 0; i < GeneratedChaptersMissionsCount - 1; i++)
            generatedChapter.Missions.Add(GenerateRandomMission(firstMissionNumber + i));

        generatedChapter.Missions.Add(GenerateBossMission(firstMissionNumber + GeneratedChaptersMissionsCount - 1));

        return generatedChapter;
    }

    public Mission GenerateRandomMission(int missionNumber)
    {
        UnityEngine.Random.InitState(missionNumber);

        Mission generatedMission = CreateInstance(typeof(Mission)) as Mission;

        // The int Range excludes its upper bound, so there are 2 or 3 mandatory objectives and 0
        // or 1 optional.
        int mandatoryObjectivesCount = UnityEngine.Random.Range(2, 4);
        int optionalObjectivesCount = UnityEngine.Random.Range(0, 2);

        // Mandatory objectives must take indices 0 to count-1 because the dependency and
        // end-objective indices assume it; optional ones are appended after them. The pool must
        // hold at least three prefabs.
        generatedMission.ObjectivesData = generateRandomObjectives(MandatoryObjectives, mandatoryObjectivesCount);
        List<ObjectiveData> optionalObjectives = generateRandomObjectives(OptionalObjectives, optionalObjectivesCount);
        for (int i = 0; i < optionalObjectives.Count; i++)
            optionalObjectives[i].ObjectiveDataAsset.IsOptional = true;
        generatedMission.ObjectivesData.AddRange(optionalObjectives);

        // Dependencies only link mandatory objectives; optional objectives never become a parent
        // or a child.
        generatedMission.ObjectivesDependencies = generateDependencies(mandatoryObjectivesCount);

        addEndObjective(generatedMission, EndObjective, mandatoryObjectivesCount);

        AddStarConditions(generatedMission);

        return generatedMission;
    }

    public Mission GenerateBossMission(int missionNumber)
    {
        UnityEngine.Random.InitState(missionNumber);

        Mission generatedMission = CreateInstance(typeof(Mission)) as Mission;

        // The boss sits at index 0 and the end objective at index 1, waiting on it.
        generatedMission.ObjectivesData = generateRandomObjectives(new List<GameObject>() {BossObjective}, 1);

        addEndObjective(generatedMission, EndObjective, 1);

        AddStarConditions(generatedMission, true);

        return generatedMission;
    }

    /// <summary>
    /// Puts the end objective last and makes it the child of each of the first
    /// mandatoryObjectivesCount objectives. For example, 3 mandatory plus 1 optional put the end
    /// objective at index 4, with parents 0, 1 and 2 but not the optional one at 3.
    /// </summary>
    private void addEndObjective(Mission mission, GameObject endObjective, int mandatoryObjectivesCount)
    {
        ObjectiveData endObjectiveData = new ObjectiveData();
        endObjectiveData.ObjectiveDataAsset.MainPrefab = endObjective;

        mission.ObjectivesData.Add(endObjectiveData);

        List<ObjectiveDependency> dependenciesOnEnd = new List<ObjectiveDependency>();

        for (int i = 0; i < mandatoryObjectivesCount; i++)
            dependenciesOnEnd.Add(new ObjectiveDependency()
                {ChildIndex = mission.ObjectivesData.Count - 1, ParentIndex = i});

        mission.ObjectivesDependencies.AddRange(dependenciesOnEnd);
    }

    private List<ObjectiveData> generateRandomObjectives(List<GameObject> randomObjectives, int objectivesCount)
    {
        // Draws without replacement from a copy, so the caller's list is untouched and no entry is
        // picked twice in one call. objectivesCount must not exceed the list size, or the index
        // fails.
        List<GameObject> objectivesAssets = new List<GameObject>(randomObjectives);
        List<ObjectiveData> generatedObjectives = new List<ObjectiveData>();

        for (int i = 0; i < objectivesCount; i++)
        {
            ObjectiveData newObjective = new ObjectiveData();
            int randomIndex = Random.Range(0, objectivesAssets.Count);

            newObjective.ObjectiveDataAsset.MainPrefab = objectivesAssets[randomIndex];
            objectivesAssets.RemoveAt(randomIndex);

            generatedObjectives.Add(newObjective);
        }

        return generatedObjectives;
    }

    private List<ObjectiveDependency> generateDependencies(int mandatoryObjectivesCount)
    {
        List<ObjectiveDependency> possibleDependecies = new List<ObjectiveDependency>();

        List<ObjectiveDependency> generatedDependencies = new List<ObjectiveDependency>();

        // Only pairs where the child index is higher than the parent are candidates, so
        // dependencies cannot form a cycle.
        for (int i = 1; i < mandatoryObjectivesCount; i++)
            for (int j = 0; j < i; j++)
                possibleDependecies.Add(new ObjectiveDependency() {ChildIndex = i, ParentIndex = j});

        // The exclusive bound means not every candidate is chosen. With 3 mandatory objectives
        // there are 3 pairs and 0 to 2 get picked. With 2 there is one pair, the count is always
        // 0, and no dependency is made.
        int dependenciesCount = UnityEngine.Random.Range(0, possibleDependecies.Count);

        for (int i = 0; i < dependenciesCount; i++)
        {
            int randomIndex = UnityEngine.Random.Range(0, possibleDependecies.Count);
            generatedDependencies.Add(possibleDependecies[randomIndex]);
            possibleDependecies.RemoveAt(randomIndex);
        }

        return generatedDependencies;
    }

    public Texture GetRandomChapterBackgroundPalette(int chapterNumber)
    {
        // Reseeding makes the same chapter number return the same palette while the list is
        // unchanged; an empty list makes the index fail.
        UnityEngine.Random.InitState(chapterNumber);

        return RandomChapterBackgroundPalettes[
            UnityEngine.Random.Range(0, RandomChapterBackgroundPalettes.Count)];
    }

    public Material GetRandomChapterBackgroundMaterial(int chapterNumber)
    {
        UnityEngine.Random.InitState(chapterNumber);

        return RandomChapterBackgroundMaterials[
            UnityEngine.Random.Range(0, RandomChapterBackgroundMaterials.Count)];
    }

    public StarConditionScript GetConditionScript(string inStarConditionString)
    {
        // Builds the lookup on the first call only, so changes to StarConditionList after that are
        // not seen.
        if (StarConditionDict == null)
        {
            FillStarConditionDictionary();
        }

        if (StarConditionDict.ContainsKey(inStarConditionString))
        {
            return StarConditionDict[inStarConditionString];
        }
        
        // An unknown name logs an error and returns null, which makes GenerateStarCondition drop
        // that slot.
        Debug.LogError("Wrong inStarConditionString: '" + inStarConditionString + "'");
        return null;
    }

#region GeneratedStarConditions

    private void AddStarConditions(Mission generatedMission, bool bIsBoss = false)
    {
        // Slot i draws only from GeneratedConditions[i]. A slot that yields nothing logs an error
        // and is skipped, so a mission can end up with fewer than three conditions.
        for (int i = 0; i < 3; i++)
        {        
            StarCondition generateStarCondition = GenerateStarCondition(i, bIsBoss);
            if (generateStarCondition != null)
            {
                generatedMission.StarsConditionsList.Add(generateStarCondition);
            }
            else
            {
                Debug.LogError("starCondition == null");
            }
        }
    }

    private StarCondition GenerateStarCondition(int inPlace, bool bIsBoss = false)
    {
        // Returns null when the slot index is past the array, the slot is null or has no entries,
        // no entry fits the mission kind, or the condition name does not resolve.
        if (GeneratedConditions.Length > inPlace && GeneratedConditions[inPlace] != null && GeneratedConditions[inPlace].conditions.Count > 0)
        {
            int Index = Random.Range(0, GeneratedConditions[inPlace].conditions.Count);
            GeneratedStarConditions conditionItem = GeneratedConditions[inPlace].conditions[Index];

            // A random pick of the wrong kind is replaced by scanning forward from that pick and
            // wrapping around, taking the first entry that fits.
            if ((bIsBoss && conditionItem.type == GeneratedStarConditionsType.NOT_FOR_BOSS) || (!bIsBoss && conditionItem.type == GeneratedStarConditionsType.ONLY_FOR_BOSS))
            {
                conditionItem = null;
                for (int i = 0; i < GeneratedConditions[inPlace].conditions.Count; i++)
                {
                    // Wraps past the end. With 4 entries and Index 2, the order checked is 2, 3,
                    // 0, 1.
                    int newIndex = (i + Index);
                    if (newIndex >= GeneratedConditions[inPlace].conditions.Count)
                    {
                        newIndex -= GeneratedConditions[inPlace].conditions.Count;
                    }

                    // For a boss any entry except NOT_FOR_BOSS qualifies; for a regular mission
                    // only ONLY_FOR_BOSS is excluded.
                    if ((bIsBoss && GeneratedConditions[inPlace].conditions[newIndex].type != GeneratedStarConditionsType.NOT_FOR_BOSS) ||
                        (!bIsBoss && GeneratedConditions[inPlace].conditions[newIndex].type != GeneratedStarConditionsType.ONLY_FOR_BOSS))
                    {
                        conditionItem = GeneratedConditions[inPlace].conditions[newIndex];
                        break;
                    }
                }
            }

            if (conditionItem != null)
            {
                StarCondition oStarCondition = new StarCondition();
                oStarCondition.StarConditionParam = conditionItem.conditionArgs;
                // The name had its spaces removed in UpdateVariables; it must match a SWRVE_ID
                // exactly.
                oStarCondition.StarConditionScript = GetConditionScript(conditionItem.conditionType);
                if (oStarCondition.StarConditionScript != null)
                {
                    return oStarCondition;
                }
            }
        }
        return null;
    }
#endregion GeneratedStarConditions

    private void OnEnable()
    {
        // UpdateVariables runs only on later scene changes, not here, so until then
        // GeneratedConditions keeps the asset's serialized values.
        SceneManager.activeSceneChanged += ActiveSceneChanged;
    }

    void ActiveSceneChanged(Scene a, Scene b)
    {
        UpdateVariables();
    }

    public void UpdateVariables()
    {
        int countLevelInfo = SWRVE.GetResourceAttribute("GenerateStarConditions", "Count", 0);
        // MaxSlots is the highest slot index, hence the +1: MaxSlots 2 gives an array of 3 slots.
        int Slot = SWRVE.GetResourceAttribute("GenerateStarConditions", "MaxSlots", 0) + 1;
        // The stars requirement is read before the Count check, so it updates even when no
        // conditions are configured.
        GeneratedChaptersStarsRequirement = SWRVE.GetResourceAttribute("GenerateStarConditions", "GeneratedChaptersStarsRequirement", GeneratedChaptersStarsRequirement);

        if (countLevelInfo == 0)
        {
            // With Count 0 the previous GeneratedConditions are kept rather than cleared.
            return;
        }

        // Replaces the whole array, so conditions from an earlier call are dropped; slots with no
        // valid entry stay null.
        GeneratedConditions = new GeneratedStarConditionsHelper[Slot];

        for (int i = 0; i < countLevelInfo; i++)
        {
            // Each entry has the form slot, condition name, condition arguments, type number.
            // Entries with fewer than four parts, a slot out of range, or a non-numeric slot or
            // type are skipped.
            string[] condition = SWRVE.GetResourceAttributeArray<string>("GenerateStarConditions", "StarCondition_" + i);
            if (condition.Length >= 4)
            {
                int Place = 0;
                if (int.TryParse(condition[0], out Place) && Place >= 0 && Place < GeneratedConditions.Length)
                {
                    if (GeneratedConditions[Place] == null)
                    {
                        GeneratedConditions[Place] = new GeneratedStarConditionsHelper();
                        GeneratedConditions[Place].conditions = new List<GeneratedStarConditions>();
                    }

                    int type = 0;
                    if (int.TryParse(condition[3], out type))
                    {
                        // The type number is cast without range checks. A value matching neither
                        // NOT_FOR_BOSS nor ONLY_FOR_BOSS passes both filters in
                        // GenerateStarCondition.
                        GeneratedConditions[Place].conditions.Add(new GeneratedStarConditions(condition[1].Replace(" ", ""), condition[2], (GeneratedStarConditionsType)type));
                    }
                }
            }
        }
    }

    private void FillStarConditionDictionary()
    {
        if (StarConditionDict == null)
        {
            StarConditionDict = new Dictionary<string, StarConditionScript>();
            for (int i = 0; i < StarConditionList.Count; i++)
            {
                // Entries with an empty SWRVE_ID are left out and can never be looked up.
                if (StarConditionList[i].SWRVE_ID.Length > 0)
                {
                    // Dictionary.Add throws on a duplicate SWRVE_ID. That leaves the dictionary
                    // non-null but partly filled, and later lookups use only that partial map.
                    StarConditionDict.Add(StarConditionList[i].SWRVE_ID, StarConditionList[i]);
                }
            }
        }
    }
}
