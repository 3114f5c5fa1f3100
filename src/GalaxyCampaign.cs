/*
 * Holds the campaign's chapters. It turns planet numbers into chapters, first-planet numbers and
 * missions, both for the designer-defined chapters and for an endless run of generated chapters
 * after them. OnEnable flattens the defined chapters into a planet list and lookup tables, ending
 * with a sentinel entry one past the last defined chapter. Once a number leaves the defined range,
 * the numbering queries count onward in steps of five from that sentinel. Generated chapters are
 * rebuilt on each request from seeds that depend only on chapter and mission index. Player
 * progress read from GameData decides how many chapters are exposed and which planet counts as
 * current.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;

[CreateAssetMenu(fileName = "GalaxyCampaign", menuName = "Config/Galaxy/GalaxyCampaign")]
public class GalaxyCampaign : ScriptableObject
{
    /// <summary>
    /// Mission kinds for generated chapters; GetMissionType draws four distinct ones per chapter
    /// from six of them and always adds SURVIVE_2 as the fifth.
    /// </summary>
    private enum MissionType
    {
        SURVIVE_1,
        SURVIVE_2,
        ELIMINATE_ENEMIES,
        ELIMINATE_ELITES,
        DESTROY_SWARM,
        PICK_UP,
        PICK_UP_ITEMS_FROM_ENEMIES
    }
    public const bool INFINITE_CAMPAIGN = true;
    public List<Chapter> Chapters;
    public MissionsGenerator MissionsGenerator;
    public RandomNameGenerator RandomPlanetNamesGenerator;
    public List<StarsRewardChest> ChestRewards;
    public MultipliersData EasyModeMultipliers;
    public MultipliersData HardModeMultipliers;
    public AnimationCurve LiveEventLeagueExpMultiplier;
    public List<Sprite> CityMiniatures;

    [Header("Objectives for Infinite Campaign")]
    public List<ObjectiveDataAsset> surviveObjectives;
    public ObjectiveDataAsset eliminateEnemiesObjective;
    public List<ObjectiveDataAsset> eliminateEliteObjectives;
    public ObjectiveDataAsset destroySwarmObjective;
    public ObjectiveDataAsset pickUpItemsObjective;
    public ObjectiveDataAsset evacuateObjective;
    public ObjectiveDataAsset evacuateShortObjective;

    [Header("Pick Up Mission Templates for Infinite Campaign")]
    public List<Mission> pickUpMissionTemplates;

    [Header("Star Conditions for Infinite Campaign")]
    public FinishMissionStarCondition FinishMissionStarConditionScript;
    public FinishMissionStarCondition FinishMissionInGivenTimeStarConditionScript;
    public LifeMaintainStarCondition LifeMaintainStarConditionScript;
    public KillXEnemiesStarCondition KillXEnemiesStarConditionScript;

    [Header("Day Time Configs")]
    public List<DayTimeConfig> dayTimeConfigs;
    
    /// <summary>
    /// Every defined mission in chapter order; planet number n sits at index n - 1.
    /// </summary>
    List<Mission> planets;
    /// <summary>
    /// Planet number to chapter number, both 1-based, for defined missions only.
    /// </summary>
    Dictionary<int, int> missionsChapterNumbers;
    /// <summary>
    /// Missions placed on chapter city tiles, mapped to their chapter; the first tile holding a
    /// mission wins, and any later tile with the same mission only logs a warning.
    /// </summary>
    Dictionary<Mission, int> cityMissionsChapterNumbers = new Dictionary<Mission, int>();
    /// <summary>
    /// Chapter number to its first planet number, plus a sentinel key Chapters.Count + 1 whose
    /// value is one past the last defined planet.
    /// </summary>
    Dictionary<int, int> chaptersFirstMissionsNumbers;

    void OnEnable()
    {
        // fill linear mission data
        planets = new List<Mission>();
        missionsChapterNumbers = new Dictionary<int, int>();
        chaptersFirstMissionsNumbers = new Dictionary<int, int>();
        int missionNumber = 1;
        int planetNumber = 1;

        // Example: chapters with 3 and 4 missions put planets 1-3 in chapter 1 and planets 4-7 in
        // chapter 2, with first-planet entries 1→1 and 2→4 plus the sentinel 3→8.
        for(int chapter = 0; chapter < Chapters.Count; chapter++)
        {
            for (int mission = 0; mission < Chapters[chapter].Missions.Count; mission ++)
            {
                Mission missionData = Chapters[chapter].Missions[mission];
                planets.Add(missionData);
                missionsChapterNumbers.Add(planetNumber, chapter + 1);
                planetNumber ++;
            }
            
            // Null tiles and tiles without a mission are skipped.
            CityTile[,] map = Chapters[chapter].tileArray;
            for (int i = map.GetLowerBound(0); i <= map.GetUpperBound(0); i++)
                for (int j = map.GetLowerBound(1); j <= map.GetUpperBound(1); j++)
                {
                    var tile = map[i,j];
                    if (tile?.mission != null)
                    {
                        if (cityMissionsChapterNumbers.ContainsKey(tile.mission))
                        {
                            Debug.LogWarning("Mission " + tile.mission.id + " is assigned to more then 1 tile! Conflict found on " + tile.position + " in chapter " + (chapter + 1));
                        }
                        else cityMissionsChapterNumbers.Add(tile.mission, chapter + 1);
                    }
                }

            chaptersFirstMissionsNumbers.Add(chapter + 1, missionNumber);
            missionNumber += Chapters[chapter].Missions.Count;
        }
        // Added after the loop so the dictionary's Count equals the sentinel's key, which
        // GetMissionChapterNumber and GetChapterFirstPlanetNumber both read through Count.
        chaptersFirstMissionsNumbers.Add(Chapters.Count + 1, missionNumber);
    }
    
    Mission getDefinedMission(int planetNumber)
    {
        // Planet numbers are 1-based; a number outside 1..planets.Count makes the list indexer
        // throw.
        int missionIndex = planetNumber - 1;
        return planets[missionIndex];
    }

    public Mission GetFirstMission()
    {
        return getDefinedMission(1);
    }

    public int GetMissionChapterNumber(int missionNumber)
    {
        // Numbers past the defined missions count in blocks of five from the sentinel's first
        // planet. With sentinel 3→8, planets 8-12 give chapter 3 and planet 13 gives 3 + 5 / 5 =
        // 4.
        if (!missionsChapterNumbers.ContainsKey(missionNumber))
        {
            return chaptersFirstMissionsNumbers.Count + (missionNumber - chaptersFirstMissionsNumbers[chaptersFirstMissionsNumbers.Count]) / 5;
        }
        return missionsChapterNumbers[missionNumber];
    }

    public int GetMissionChapterNumber(Mission mission)
    {
        // A mission on no city tile is reported as belonging to the last defined chapter.
        if (!cityMissionsChapterNumbers.ContainsKey(mission))
            return Chapters.Count;

        return cityMissionsChapterNumbers[mission];
    }

    public int GetMissionChapterPlanetsCount(int planetNumber)
    {
        // Indexes Chapters directly, so the planet must lie in a defined chapter; a generated
        // chapter's number is past the end of the list.
        int chapter = GetMissionChapterNumber(planetNumber);
        return Chapters[chapter - 1].Missions.Count;
    }

    public int GetTotalDefinedMissions()
    {
        // The sentinel's first planet minus one is the number of defined missions: 8 - 1 = 7 in
        // the OnEnable example.
        int number = GetChapterFirstPlanetNumber(GetDefinedChaptersAmount() + 1) - 1;
        return number;
    }

    public int GetDefinedChaptersAmount()
    {
        return Chapters.Count;
    }

    public int GetChaptersAmount()
    {
        // Two above the highest completed level, the same figure GetPlayerCurrentMissionNumber
        // uses.
        int level = GameData.Instance.getHighestCompletedLevel() + 1 + 1;
        int maxPlanetsCount = GetTotalDefinedMissions();
        if (level <= maxPlanetsCount)
        {
            return GetDefinedChaptersAmount();
        }
        // Past the defined missions, the chapter holding that level plus one more is exposed. With
        // 7 defined missions and level 12, chapter 3 + 1 gives 4.
        return GetMissionChapterNumber(level) + 1;
    }

    public int GetChapterFirstPlanetNumber(int chapternumber)
    {
        // The strict upper bound sends the sentinel key to the formula below, which still yields
        // its stored value because the step count is zero.
        if (chapternumber > 0 && chapternumber < chaptersFirstMissionsNumbers.Count)
            return chaptersFirstMissionsNumbers[chapternumber];

        int chaptersCount = chaptersFirstMissionsNumbers.Count;
        // Count is the sentinel chapter, and generated chapters follow in steps of 5 from its
        // first planet. With a sentinel at 3 starting at planet 10, chapter 4 gives 10 + 1*5 =
        // 15.
        int lastPredefinedPlanetNumber = chaptersFirstMissionsNumbers[chaptersCount];

        return lastPredefinedPlanetNumber + (chapternumber - chaptersCount) * 5;
    }

    /// <summary>
    /// Builds the objective list for one generated mission, plus the dependencies between objective
    /// indices, which the caller stores on the mission.
    /// </summary>
    private List<ObjectiveData> GenerateObjectives(MissionType missionType, out List<ObjectiveDependency> objectivesDependencies)
    {
        List<ObjectiveData> objectivesData = new List<ObjectiveData>();
        objectivesDependencies = new List<ObjectiveDependency>();

        switch (missionType)
        {
            case MissionType.SURVIVE_1:
            case MissionType.SURVIVE_2:
                // SURVIVE_1 takes the first survive objective and SURVIVE_2 the second, so
                // surviveObjectives needs at least two entries.
                int index = missionType == MissionType.SURVIVE_1 ? 0 : 1;
                objectivesData.Add(new ObjectiveData(surviveObjectives[index]));
                break;
            case MissionType.ELIMINATE_ENEMIES:
                objectivesData.Add(new ObjectiveData(eliminateEnemiesObjective));
                break;
            case MissionType.ELIMINATE_ELITES:
                const int eliments_totalEliminateCount = 3;

                // Each pick is independent, so the same elite objective can appear more than once.
                for (int i = 0; i < eliments_totalEliminateCount; i ++)
                    objectivesData.Add(new ObjectiveData(eliminateEliteObjectives[Utils.random(eliminateEliteObjectives.Count)]));
                break;
            case MissionType.DESTROY_SWARM:
                const int swarm_totalSwarmsCount = 3;

                for (int i = 0; i < swarm_totalSwarmsCount; i ++)
                {
                    objectivesData.Add(new ObjectiveData(destroySwarmObjective));

                    // Each swarm objective i is paired with index 3, which is the evacuate
                    // objective appended after the loop.
                    objectivesDependencies.Add(new ObjectiveDependency(i, swarm_totalSwarmsCount));
                }
                objectivesData.Add(new ObjectiveData(evacuateShortObjective));
                break;
            case MissionType.PICK_UP:
                // The template's lists are copied into new lists, so adding to this mission's
                // lists leaves the template's lists unchanged.
                Mission selectedTemplate = pickUpMissionTemplates[Utils.random(pickUpMissionTemplates.Count)];
                objectivesData = new List<ObjectiveData>(selectedTemplate.ObjectivesData);
                objectivesDependencies = new List<ObjectiveDependency>(selectedTemplate.ObjectivesDependencies);
                break;
            case MissionType.PICK_UP_ITEMS_FROM_ENEMIES:
                const int itemsPickUp_fromEnemiesCount = 2;

                for (int i = 0; i < itemsPickUp_fromEnemiesCount; i++)
                {
                    objectivesData.Add(new ObjectiveData(pickUpItemsObjective));

                    // Pairs 0 with 1 and 1 with 2, chaining the two pick-up objectives to the
                    // evacuate objective added at index 2.
                    objectivesDependencies.Add(new ObjectiveDependency( i, i + 1 ));
                }
                objectivesData.Add(new ObjectiveData( evacuateObjective ));
                break;
        }

        return objectivesData;
    }

    /// <summary>
    /// Every list has three entries: the finish condition, one condition chosen by mission type
    /// with its value as a string, and a life-maintain condition with value 0.75.
    /// </summary>
    List<StarCondition> GenerateStarCondition(MissionType missionType)
    {
        List<StarCondition> starsConditionsList = new List<StarCondition>();
        starsConditionsList.Add(new StarCondition(FinishMissionStarConditionScript, ""));

        int randomStarCondition = 0;
        string missionCondition = "";

        switch (missionType)
        {
            case MissionType.SURVIVE_1:
                // A draw of 0 maps to 75, 1 maps to 90, and any other value maps to 120.
                randomStarCondition = Utils.random(3);
                missionCondition = randomStarCondition == 1 ? "90" :
                                randomStarCondition == 0 ? "75" :
                                "120";
                starsConditionsList.Add(new StarCondition(KillXEnemiesStarConditionScript, missionCondition));
                break;
            case MissionType.SURVIVE_2:
                missionCondition = Utils.random(2) == 0 ? "180" : "200";
                starsConditionsList.Add(new StarCondition(KillXEnemiesStarConditionScript, missionCondition));
                break;
            case MissionType.ELIMINATE_ENEMIES:
                starsConditionsList.Add(new StarCondition(FinishMissionInGivenTimeStarConditionScript, "60"));
                break;
            case MissionType.ELIMINATE_ELITES:
                starsConditionsList.Add(new StarCondition(FinishMissionInGivenTimeStarConditionScript, "120"));
                break;
            case MissionType.DESTROY_SWARM:
                starsConditionsList.Add(new StarCondition(FinishMissionInGivenTimeStarConditionScript, "180"));
                break;
            case MissionType.PICK_UP:
            case MissionType.PICK_UP_ITEMS_FROM_ENEMIES:
                // A draw of 0 gives a time condition of 120; any other draw gives a kill condition
                // of 120 or 150, picked by a second draw.
                randomStarCondition = Utils.random(2);
                if (randomStarCondition == 0)
                    starsConditionsList.Add(new StarCondition(FinishMissionInGivenTimeStarConditionScript, "120"));
                else
                {
                    missionCondition = Utils.random(2) == 0 ? "120" : "150";
                    starsConditionsList.Add(new StarCondition(KillXEnemiesStarConditionScript, missionCondition));
                }
                break;
            default:
                starsConditionsList.Add(new StarCondition(FinishMissionInGivenTimeStarConditionScript, "90"));
                break;
        }

        starsConditionsList.Add(new StarCondition(LifeMaintainStarConditionScript, "0.75"));

        return starsConditionsList;
    }

    /// <summary>
    /// Fills four weighted slots. Slot 0 is always the runner at weight 10, and slots 1-3 take
    /// types from the seven listed, each at weight 1 plus a random draw.
    /// </summary>
    WeightedEnemy[] GenerateMissionEnemies()
    {
        WeightedEnemy[] weightedEnemies = new WeightedEnemy[4] { new WeightedEnemy(), new WeightedEnemy(), new WeightedEnemy(), new WeightedEnemy() };
        List<EnemyIds> possibleEnemyTypes = new List<EnemyIds>() {
                                                               EnemyIds.ENEMY_ZOMBIE_ANARCHIST_2,
                                                               EnemyIds.ENEMY_ZOMBIE_BOMBER_2,
                                                               EnemyIds.ENEMY_ZOMBIE_FIREFIGHTER,
                                                               EnemyIds.ENEMY_ZOMBIE_FOOTBALLER,
                                                               EnemyIds.ENEMY_ZOMBIE_HOUSEWIFE_2,
                                                               EnemyIds.ENEMY_ZOMBIE_PUNK_2,
                                                               EnemyIds.ENEMY_ZOMBIE_TOXIC_2,
                                                             };

        weightedEnemies[0].EnemyId = EnemyIds.ENEMY_ZOMBIE_RUNNER;
        weightedEnemies[0].Weight = 10;

        for (int i = 1; i < 4; i++)
        {
            int id = Utils.random(possibleEnemyTypes.Count);

            weightedEnemies[i].EnemyId = possibleEnemyTypes[id];
            weightedEnemies[i].Weight = 1 + Utils.random(3);
            // Removing each pick keeps the three drawn types distinct.
            possibleEnemyTypes.RemoveAt(id);
        }

        return weightedEnemies;
    }

    
    /// <summary>
    /// Gets the type of mission missionIndex (0-4) in a chapter. It seeds only from the chapter
    /// number, so all five calls for one chapter draw the same sequence.
    /// </summary>
    MissionType GetMissionType(int chapterNumber, int missionIndex)
    {
        // store old seed 
        uint seed = Utils.getRandomSeed();

        // Example: chapter 4 seeds with 4 * 97 = 388.
        Utils.setRandomSeed((uint)(chapterNumber * 97));

        List<MissionType> allMissionTypes = new List<MissionType>()
        {
            MissionType.ELIMINATE_ELITES, MissionType.PICK_UP, MissionType.SURVIVE_1,
            MissionType.ELIMINATE_ENEMIES, MissionType.PICK_UP_ITEMS_FROM_ENEMIES, MissionType.DESTROY_SWARM
        };

        List<MissionType> missionTypes = new List<MissionType>();
        for (int i=0; i<4; i++)
        {
            MissionType type;
            while (true)
            {
                int randomIndex = Utils.random(allMissionTypes.Count);
                type = allMissionTypes[randomIndex];

                // SURVIVE_1 is redrawn for the first and fourth picks, so it can land only at
                // index 1 or 2, or not at all.
                if (type == MissionType.SURVIVE_1 && (
                        i == 0 || i == 3))
                {
                    if (allMissionTypes.Count > 0)
                        continue;
                }

                // Removing the chosen type keeps the four picks distinct.
                allMissionTypes.RemoveAt(randomIndex);
                missionTypes.Add(type);
                break;
            }
        }
        
        missionTypes.Add(MissionType.SURVIVE_2);

        // restore seed
        Utils.setRandomSeed(seed);
        
        // Index 4 is always SURVIVE_2; any index above 4 is out of range.
        return missionTypes[missionIndex];
    }

    /// <summary>
    /// Seeds from the chapter and mission index, so regenerating a mission repeats its draws. For
    /// example, chapter 3, index 0 seeds with 3 * 941 + 37 = 2860.
    /// </summary>
    Mission GenerateMission(int chapterNumber, int missionIndex)
    {
        Utils.setRandomSeed((uint)(chapterNumber * 941 + (missionIndex + 1) * 37));

        Mission mission = new Mission();
        // The generators below draw from the random stream in this order, so reordering them
        // changes what every regenerated mission gets.
        MissionType missionType = GetMissionType(chapterNumber, missionIndex);

        mission.ObjectivesData = GenerateObjectives(missionType, out mission.ObjectivesDependencies);
        mission.ObjectivesGridSpawnPoints = new Vector2Int[0];
        mission.StarsConditionsList = GenerateStarCondition(missionType);
        mission.EasyModeWeights = GenerateMissionEnemies();
        mission.DayTimeConfig = dayTimeConfigs[Utils.random(dayTimeConfigs.Count)];
        // The id is the index within the chapter, so every generated chapter reuses ids 0 to 4.
        mission.id = missionIndex.ToString();
        mission.MissionSeed = chapterNumber * missionIndex;
        
        return mission;
    }

    /// <summary>
    /// Returns a new Chapter on every call and caches nothing; repeatable content relies on the
    /// seeding in GenerateMission.
    /// </summary>
    Chapter GenerateChapter(int chapterNumber)
    {
        Chapter chapter = new Chapter();
        chapter.Missions = new List<Mission>();

        const int totalMissionsInChapterCount = 5;

        for (int i = 0; i < totalMissionsInChapterCount; i++)
        {
            Mission mission = GenerateMission(chapterNumber, i);
            chapter.Missions.Add(mission);
        }

        return chapter;
    }

    /// <summary>
    /// Chapter numbers are 1-based. Up to Chapters.Count the stored chapter is returned; above that
    /// a generated one is returned.
    /// </summary>
    public Chapter GetChapter(int chapterNumber)
    {
        if (chapterNumber <= Chapters.Count)
            return Chapters[chapterNumber - 1];

        return GenerateChapter(chapterNumber);
    }

    public string GetRandomMissionHint(int missionNumber)
    {
        // Seeding Unity's global Random with the mission number gives each mission a fixed hint.
        // It also resets that generator for any later Random calls.
        Random.InitState(missionNumber * 12345);
        return MissionsGenerator.HintsIds[Random.Range(0, MissionsGenerator.HintsIds.Count)];
    }

    public int GetChapterMissionsCount(int chapterNumber)
    {
        if (chapterNumber <= Chapters.Count)
            return Chapters[chapterNumber - 1].Missions.Count;

        // Matches the five missions GenerateChapter builds and the step of five used by the
        // numbering methods.
        return 5;
    }

    public string GetPlanetName(int planetNumber)
    {
        return RandomPlanetNamesGenerator.GetRandomName(planetNumber);
    }

    public int GetPlayerCurrentMissionNumber() {
        // Starts two above the highest completed level. If the chapter holding that level is
        // locked by rank, it steps back one planet. It then clamps to the last planet of the last
        // exposed chapter.
        int level = GameData.Instance.getHighestCompletedLevel() + 1 + 1;
        int chapterNumber = GetMissionChapterNumber(level);

        if (chapterNumber > GetChaptersAmount())
            return GetTotalDefinedMissions();

        Chapter currentChapter = GetChapter(chapterNumber);
        int currentPlayerRank = GameData.Instance.getPlayerProgressionClaimedLevelNumber();

        // The chapter counts as locked when the player's claimed rank is below its
        // RankNeededToUnlock.
        bool currentMissionAvailable = currentChapter.RankNeededToUnlock <= currentPlayerRank;
        int currentMissionIndex = level;

        if (!currentMissionAvailable)
            currentMissionIndex--;

        // Last planet of the last exposed chapter, found as the first planet of the chapter after
        // it minus one.
        int maxPlanetsCount = GetChapterFirstPlanetNumber(GetChaptersAmount() + 1) - 1;

        if (currentMissionIndex > maxPlanetsCount)
            currentMissionIndex = maxPlanetsCount;

        return currentMissionIndex;
    }

    public int GetMissionIndex(Mission mission)
    {
        // 0-based index among defined missions; List.IndexOf returns -1 for a generated mission.
        return planets.IndexOf(mission);
    }
    
    public void ReloadAssets()
    {
        foreach (Chapter chapter in Chapters)
        {
            CityTile[,] cityMap = chapter.tileArray;

            for (int i = cityMap.GetLowerBound(0); i <= cityMap.GetUpperBound(0); i++)
                for (int j = cityMap.GetLowerBound(1); j <= cityMap.GetUpperBound(1); j++)
                {
                    var tile = cityMap[i, j];
                    // Null tiles are skipped.
                    tile?.ReloadAssets();
                }
        }
    }

    public void ReleaseMemory()
    {
        foreach (Chapter chapter in Chapters)
        {
            chapter.ReleaseSerializedData();
            CityTile[,] cityMap = chapter.tileArray;

            for (int i = cityMap.GetLowerBound(0); i <= cityMap.GetUpperBound(0); i++)
                for (int j = cityMap.GetLowerBound(1); j <= cityMap.GetUpperBound(1); j++)
                {
                    var tile = cityMap[i, j];
                    tile?.ReleaseMemory();
                }
            // Sits inside the chapter loop, so a collection runs after each chapter is released.
            System.GC.Collect();
        }
    }
}
