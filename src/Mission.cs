using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.Serialization;
using Sirenix.OdinInspector;
using Random = UnityEngine.Random;
#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
public class ObjectiveData
{
    public ObjectiveDataAsset ObjectiveDataAsset;

    [HideInInspector]
    public Objective Objective;
    [HideInInspector]
    public GameObject ObjectiveGameObject;
    [HideInInspector]
    public List<int> ParentObjectives;

    public ObjectiveData() { }
    public ObjectiveData(ObjectiveDataAsset objectiveAsset)
    {
        ObjectiveDataAsset = objectiveAsset;
    }


    public void CreateObjective(GameObject objectiveObject = null)
    {
        ParentObjectives = new List<int>();

        if (objectiveObject == null)
        {
            Mission currentMission = GameData.Instance.GetCurrentMission();

            if (currentMission.MissionType == MissionType.Campaign)
            {
                ObjectiveGameObject = UnityEngine.Object.Instantiate(ObjectiveDataAsset.MainPrefab, MissionController.Instance.transform);
            }
            else if (currentMission.MissionType == MissionType.LiveEvent)
            {
                ObjectiveGameObject = UnityEngine.Object.Instantiate(ObjectiveDataAsset.MainPrefab, LiveEventModeController.Instance.transform);
            }
        }
        else
        {
            ObjectiveGameObject = objectiveObject;
        }
        
        Objective = ObjectiveGameObject.GetComponent<Objective>();
        ObjectiveGameObject.name = Objective.LocalizedObjectiveName;
        Objective.PassObjectiveGameObjectOnCreation(ObjectiveGameObject);
        
        ActivateObjectOnTrigger aObject = Objective.gameObject.GetComponentInChildren<ActivateObjectOnTrigger>();
        if(aObject)
        {
            aObject.AdditionalOnTriggerEnterEvent.AddListener(LevelController.Instance.ScalableMaterialsOnTriggerEnter);
            aObject.AdditionalOnTriggerExitEvent.AddListener(LevelController.Instance.ScalableMaterialsOnTriggerExit);
            aObject.AdditionOnDisableEvent.AddListener(LevelController.Instance.RestartScalableMaterialsScale);
        }
    }
}


[System.Serializable]
public struct ObjectiveDependency
{
    public int ParentIndex;
    public int ChildIndex;

    public ObjectiveDependency(int parentIndex, int childIndex)
    {
        ParentIndex = parentIndex;
        ChildIndex = childIndex;
    }
}


[Serializable]
public class StarCondition
{
    public StarConditionScript StarConditionScript;
    public string StarConditionParam;
    
    public StarCondition() {}
    public StarCondition(StarConditionScript script, string param)
    {
        this.StarConditionScript = script;
        this.StarConditionParam = param;
    }
    
    public void SetStarConditionValue()
    {
        StarConditionScript.setStarConditionValue(StarConditionParam);
    }
}

[Serializable]
[CreateAssetMenu(fileName = "NewMission", menuName = "Config/Mission")]
public class Mission : ScriptableObject
{
    [NonSerialized]
    public int MissionSeed;
    
    public string id;
    public string HintId;

    public List<ObjectiveData> ObjectivesData;
    public List<ObjectiveDependency> ObjectivesDependencies;
    public List<StarCondition> StarsConditionsList;

    public WeightedEnemy[] EasyModeWeights;
    public WeightedEnemy[] HardModeWeights;

    public MissionType MissionType;

    public Vector2Int PlayerGridSpawnPoint;
    public Vector2Int[] ObjectivesGridSpawnPoints;

    public int hunterPoints;
    [NonSerialized] public float JoystickMoveAngle = -45;

    [HideIf("RandomDayTime")]
    public DayTimeConfig DayTimeConfig;
    
    public bool RandomDayTime;
    
    [ShowIf("RandomDayTime")]
    public DayTimeConfig[] DayTimeConfigsToChooseFrom;
    
    [HideInInspector]
    public DayTimeConfig DayTimeConfigToPick;
    
    [NonSerialized]
    public int NewCampaignDropBoxes;
    public int CampaignDropBoxes => MissionType == MissionType.LiveEvent? 0 : (NewCampaignDropBoxes > 0? NewCampaignDropBoxes : randomDropBoxesCount());

    public CharacterIds preferedCharacter = CharacterIds.CHARACTER_NONE;

    public Mission()
    {
        ObjectivesData = new List<ObjectiveData>();
        ObjectivesDependencies = new List<ObjectiveDependency>();
        StarsConditionsList = new List<StarCondition>();
    }

    public int GetRequiredSpawnPoints()
    {
        int result = 0;
        for (int i = 0; i < ObjectivesData.Count; i++)
        {
            result += ObjectivesData[i].Objective.GetRequiredPlacesCount();
        }
        return result;
    }
    
    private int randomDropBoxesCount()
    {
        Random.InitState(MissionSeed);
        int fiveChestsWeight = SWRVE.GetResourceAttribute<int>("CampaignDropBoxes", "FiveChestsWeight", 10);
        int fourChestsWeight = SWRVE.GetResourceAttribute<int>("CampaignDropBoxes", "FourChestsWeight", 15);
        int threeChestsWeight = SWRVE.GetResourceAttribute<int>("CampaignDropBoxes", "ThreeChestsWeight", 35);
        int twoChestsWeight = SWRVE.GetResourceAttribute<int>("CampaignDropBoxes", "TwoChestsWeight", 40);
        int sumWeights = fiveChestsWeight + fourChestsWeight + threeChestsWeight + twoChestsWeight;
        int randomValue = Random.Range(0, sumWeights);

        if (randomValue <= fiveChestsWeight) return 5;
        if (randomValue <= fourChestsWeight + fiveChestsWeight) return 4;
        if (randomValue <= threeChestsWeight + fourChestsWeight + fiveChestsWeight) return 3;
        return 2;
    }
}


public class MissionController : MonoBehaviour
{
    private Mission currentMission;

    // --------------------------------------------
    // CLASS FIELDS
    // --------------------------------------------
    private static MissionController _instance;

    public List<Color> MandatoryObjectivesColors;
    public Color OptionalObjectivesColor;

    public int minCoinsSpawnCount = 9;
    public int maxCoinsSpawnCount = 12;

    public event Action ObjectivesStatusChanged;
    public event Action EvacuationStartedAction;
    public event Action WeaponSwitchAction;

    public Text TopObjectiveCounter;
    public RectTransform TopObjectiveCounterBackground;
    public GameObject ObjectivePopupComplete;
    public HeliObjectivePanelHandler HeliObjectivePanelHandlerRef;
    public GameObject BossHealthUI;
    public Image BossHealthBar;

    private float objectiveExpMultiplier;

    private ObjectivePopup objectivePopup;

    public static MissionController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MissionController>();
            }
            return _instance;
        }
    }

    protected void Start()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        if (BossHealthUI != null)
        {
            BossHealthUI.SetActive(false);
        }

        currentMission = GameData.Instance.GetCurrentMission();
        if (currentMission.MissionType != MissionType.Campaign)
        {
            gameObject.SetActive(false);
            return;
        }

        GalaxyCampaign currentCampaign = GameData.Instance.getCampaign();
        if (!GameData.Instance.IsSessionStartedByCityMap())
        {
            objectiveExpMultiplier = currentCampaign.EasyModeMultipliers.ObjectiveExpMultiplier.Evaluate(GameData.Instance.getSessionLevel());
        }
        else
        {
            objectiveExpMultiplier = currentCampaign.EasyModeMultipliers.ObjectiveExpMultiplier.Evaluate(GameData.Instance.GetCompleteMissionCount());
        }

        for (int i = 0; i < currentMission.ObjectivesDependencies.Count; i++)
        {
            int parentIndex = currentMission.ObjectivesDependencies[i].ParentIndex;
            int childIndex = currentMission.ObjectivesDependencies[i].ChildIndex;
            currentMission.ObjectivesData[childIndex].ParentObjectives.Add(parentIndex);
        }
        StartCoroutine(firstMissionUpdate());

        objectivePopup = ObjectivePopupComplete.GetComponent<ObjectivePopup>();
    }

    private System.Collections.IEnumerator firstMissionUpdate()
    {
        yield return CoroutineUtils.General.WaitForEndOfFrame;
        updateMissionsStatus();
    }

    private int getObjectiveSettingsIndex(UnityEngine.Object objectiveHandler)
    {
        for (int i = 0; i < currentMission.ObjectivesData.Count; i++)
        {
            if(currentMission.ObjectivesData[i].Objective == objectiveHandler)
            {
                return i;
            }
        }
        return -1;
    }

    public void NoticeStatusChanges()
    {
        if (ObjectivesStatusChanged != null)
        {
            ObjectivesStatusChanged.Invoke();
        }
    }

    public void NoticeEvacuationStarted()
    {
        if (EvacuationStartedAction != null)
        {
            EvacuationStartedAction.Invoke();
        }
    }

    public void NoticeWeaponSwitch()
    {
        if (WeaponSwitchAction != null)
        {
            WeaponSwitchAction.Invoke();
        }
    }

    public GameObject getCurrentObjectiveGameObject()
    {
        foreach (ObjectiveData objectiveData in currentMission.ObjectivesData)
        {
            if (objectiveData.Objective.IsObjectiveActive && !objectiveData.Objective.IsObjectiveCompleted)
            {
                return objectiveData.ObjectiveGameObject;
            }
        }
        return null;
    }

    public GameObject getCurrentObjectiveGameObjectIncludeOptionals()
    {
        foreach (ObjectiveData objectiveData in new List<ObjectiveData>(currentMission.ObjectivesData))
        {
            if (objectiveData.Objective.IsObjectiveActive && !objectiveData.Objective.IsObjectiveCompleted)
            {
                return objectiveData.ObjectiveGameObject;
            }
        }
        return null;
    }

    public float getCurrentObjectiveProgress()
    {
        float result = 0.0f;
        int objectivesCount = 0;

        foreach (ObjectiveData objectiveData in currentMission.ObjectivesData)
        {
            if (objectiveData.Objective.IsObjectiveActive && !objectiveData.Objective.IsObjectiveCompleted)
            {
                result += objectiveData.Objective.ObjectiveProgress;
                objectivesCount++;
            }
        }

        return (objectivesCount > 0) ? (result / objectivesCount) : (0.0f);
    }

    public string getCurrentObjectiveName()
    {
        foreach (ObjectiveData objectiveData in currentMission.ObjectivesData)
        {
            if (objectiveData.Objective.IsObjectiveActive && !objectiveData.Objective.IsObjectiveCompleted)
            {
                return objectiveData.Objective.LocalizedObjectiveName;
            }
        }
        return "";
    }

    private void removeCompletedDependencies(int completedObjectiveIndex)
    {
        foreach (ObjectiveData objectiveData in currentMission.ObjectivesData)
        {
            List<int> parentObjectives = objectiveData.ParentObjectives;
            if (parentObjectives.Contains(completedObjectiveIndex))
            {
                parentObjectives.Remove(completedObjectiveIndex);
            }
        }
    }


    public virtual void ObjectiveCompleted(Objective objective, bool spawnCoins = false, bool showObjectivePopupComplete = true)
    {
        int objectiveKey = getObjectiveSettingsIndex(objective);
        if (objectiveKey < 0)
        {
            return;
        }
        
        removeCompletedDependencies(objectiveKey);
        updateMissionsStatus();

        bool isOptionalObjective = currentMission.ObjectivesData[objectiveKey].ObjectiveDataAsset.IsOptional;

        SWRVE.EventBuilder eventParams = new SWRVE.EventBuilder();
        eventParams.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        eventParams.AddParam("objective name", currentMission.ObjectivesData[objectiveKey].Objective.ObjectiveName);
        eventParams.AddParam("missionId", GameData.Instance.getTotalMissionNo());

        int calculatedExp = (int)(objective.BaseObjectiveExp * objectiveExpMultiplier);

        if (isOptionalObjective)
        {
            SWRVE.SendEvent("mission.objSecondary", eventParams);
            SWRVE.SendUserAttributes(false);

            GameObject objectiveGameObject = currentMission.ObjectivesData[objectiveKey].ObjectiveGameObject;
            int optionalObjectiveIndex = getOptionalObjectiveIndex(objectiveGameObject);
            GameData.Instance.recordObjectiveComplete(calculatedExp, optionalObjectiveIndex);
        }
        else
        {
            StartCoroutine(SendDataToSWRVE(eventParams));
            GameData.Instance.recordObjectiveComplete(calculatedExp, -1);
        }

        if(!AreAllMandatoryObjectivesCompleted())
        {
            if (showObjectivePopupComplete)
            {
                SpawnObjectivePopupComplete(objective);
            }
            
            if(spawnCoins)
            {
                MissionController.spawnCoins(objective.gameObject, isOptionalObjective? CoinsSources.SOURCE_BONUS_OBJECTIVE : CoinsSources.SOURCE_MANDATORY_OBJECTIVE);
            }
        }
        else
        {
            giveCoins(objective.gameObject, isOptionalObjective ? CoinsSources.SOURCE_BONUS_OBJECTIVE: CoinsSources.SOURCE_MANDATORY_OBJECTIVE);
        }
    }

    public int getOptionalObjectiveIndex(GameObject objectiveGameObject)
    {
        int optionalObjectiveIndex = 0;
        foreach (ObjectiveData objectiveData in currentMission.ObjectivesData)
        {
            if (objectiveData.ObjectiveDataAsset.IsOptional)
            {
                if (objectiveData.ObjectiveGameObject == objectiveGameObject)
                {
                    return optionalObjectiveIndex;
                }
                optionalObjectiveIndex++;
            }
        }

        return -1;
    }

    private void SpawnObjectivePopupComplete(Objective objectiveHandler)
    {
        int objectiveId = getObjectiveSettingsIndex(objectiveHandler);
        ObjectivePopupComplete.SetActive(true);
        ObjectivePopupComplete.transform.localRotation = Quaternion.identity;
        string objectiveName = currentMission.ObjectivesData[objectiveId].Objective.LocalizedObjectiveName;
        objectivePopup.objectiveName.text = objectiveName;
    }

    private static System.Collections.IEnumerator SendDataToSWRVE(SWRVE.EventBuilder eventParams)
    {
        yield return CoroutineUtils.Realtime.WaitFor500Ms;

        SWRVE.SendEvent("mission.objMainEnd", eventParams);
        SWRVE.SendUserAttributes(false);
    }


    public void ObjectiveFailed()
    {
        LevelController.Instance.player.GetComponent<IngameTextHandler>().showText(Localizer.text("PLAYER_OBJ_FAILED"), 3.0f);
        LevelController.Instance.player.GetComponent<PlayerController>().disablePlayer(false);
        LevelController.Instance.endGame(2);

        if (ObjectivesStatusChanged != null)
        {
            ObjectivesStatusChanged.Invoke();
        }
    }

    public bool AreAllMandatoryObjectivesCompleted()
    {
        if (currentMission.ObjectivesData.Count == 0)
        {
            return false;
        }

        for (int i = (currentMission.ObjectivesData.Count - 1); i >= 0; i--)
        {
            if (!currentMission.ObjectivesData[i].ObjectiveDataAsset.IsOptional
                && !currentMission.ObjectivesData[i].Objective.IsObjectiveCompleted)
            {
                return false;
            }
        }
        return true;
    }

    public Objective[] getOptionalObjectives()
    {
        List<Objective> result = new List<Objective>();

        foreach (ObjectiveData objectiveData in currentMission.ObjectivesData)
        {
            if (objectiveData.ObjectiveDataAsset.IsOptional)
            {
                result.Add(objectiveData.Objective);
            }
        }

        return result.ToArray();
    }

    protected virtual void updateMissionsStatus()
    {
        foreach (ObjectiveData objectiveData in currentMission.ObjectivesData)
        {
            if (!objectiveData.Objective.IsObjectiveCompleted && !objectiveData.Objective.IsObjectiveActive)
            {
                if (objectiveData.ParentObjectives.Count == 0)
                {

                    if (objectiveData.ObjectiveDataAsset.IsOptional)
                    {
                        objectiveData.Objective.SetColor(OptionalObjectivesColor);
                    }
                    else
                    {
                        objectiveData.Objective.SetColor(getObjectiveColor());
                    }

                    objectiveData.Objective.IsObjectiveActive = true;

                    if (!objectiveData.ObjectiveDataAsset.IsOptional)
                    {
                        SWRVE.EventBuilder eventParams = new SWRVE.EventBuilder();
                        eventParams.AddParam("objName", objectiveData.Objective.ObjectiveName);
                        eventParams.AddParam("missionId", GameData.Instance.getTotalMissionNo());
                        SWRVE.SendEvent("mission.objMainStart", eventParams);
                    }
                }
            }
        }

        if (AreAllMandatoryObjectivesCompleted())
        {
            LevelController.Instance.AllObjectivesCompleted();
            LevelController.Instance.endGame(0.5f);
        }

        if (ObjectivesStatusChanged != null)
        {
            ObjectivesStatusChanged.Invoke();
        }

    }

    private Color getObjectiveColor()
    {
        if (MandatoryObjectivesColors.Count < 1)
        {
            return Color.yellow;
        }
        int colorIndex = Random.Range(0, MandatoryObjectivesColors.Count);
        Color result = MandatoryObjectivesColors[colorIndex];
        MandatoryObjectivesColors.RemoveAt(colorIndex);

        return result;
    }

    protected virtual void OnDestroy()
    {
        ObjectivesStatusChanged = null;
    }

    public void CompleteObjectives()
    {
        foreach (ObjectiveData objectiveData in currentMission.ObjectivesData)
        {
            objectiveData.Objective.DebugFinish();
        }
    }

    private static void spawnCoins(GameObject objectiveObject, CoinsSources coinSource)
    {
        CollectibleSource collectibleSource = objectiveObject.AddComponent<CollectibleSource>();
        collectibleSource.minSpawnCount = Instance.minCoinsSpawnCount;
        collectibleSource.maxSpawnCount = Instance.maxCoinsSpawnCount;
        collectibleSource.dropChance = 1.0f;
        collectibleSource.currencyType = GameCurrency.COINS;
        collectibleSource.coinSource = coinSource;
        collectibleSource.spawnCollectibles(LevelController.Instance.player.transform.parent, LevelController.Instance.player.transform.position + Vector3.up);

        UnityEngine.Object.Destroy(collectibleSource);
    }

    private static void giveCoins(GameObject objectiveObject, CoinsSources coinSource)
    {
        CollectibleSource collectibleSource = objectiveObject.AddComponent<CollectibleSource>();
        collectibleSource.minSpawnCount = Instance.minCoinsSpawnCount;
        collectibleSource.maxSpawnCount = Instance.maxCoinsSpawnCount;
        collectibleSource.dropChance = 1.0f;
        collectibleSource.currencyType = GameCurrency.COINS;
        collectibleSource.coinSource = coinSource;
        collectibleSource.collectCollectiblesImmidietaly();

        UnityEngine.Object.Destroy(collectibleSource);
    }

    public float GetSquaredDistanceToObjective(int objectiveIndex)
    {
        if(objectiveIndex < 0 || objectiveIndex >= currentMission.ObjectivesData.Count)
        {
            return 99999.9f;
        }

        Vector3 playerPosition = LevelController.Instance.player.transform.position;
        Vector3 objectivePosition = GetObjectivePosition(objectiveIndex);
        return (playerPosition - objectivePosition).sqrMagnitude;
    }

    public Vector3 GetObjectivePosition(int objectiveIndex)
    {
        if (objectiveIndex < 0 || objectiveIndex >= currentMission.ObjectivesData.Count)
        {
            return Vector3.zero;
        }

        return currentMission.ObjectivesData[objectiveIndex].Objective.GetIndicatorDestinationPosition();
    }
}
