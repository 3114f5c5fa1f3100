/*
 * Shared enums, bit-flag and string constants, delegate signatures, small interfaces and plain
 * data structs used across the game; none of the code here runs logic of its own. Most enums
 * number their members from 0 in declaration order, so inserting or reordering a member changes
 * the integer of every later one. Enums marked [Serializable] and fields inside [Serializable]
 * structs are the kinds Unity can store as numbers. Some enums pin explicit values instead:
 * negative NONE sentinels, CellTypes bits, EnemyIds starting at 23, FrameRate and AdsPos.
 */
using System;
using Sirenix.Serialization;
using UnityEngine;

public enum ControlsType
{
    CONTROLS_TAP,
    CONTROLS_STICK_ATTACK_BUTTON,
    CONTROLS_STICK_AUTO_ATTACK,
}

/// <summary>
/// STATE_NONE is 0, so default(LevelEndState) and any field never assigned read as STATE_NONE
/// rather than a real outcome.
/// </summary>
public enum LevelEndState
{
    STATE_NONE,
    STATE_FAILED,
    STATE_CANCELLED,
    STATE_SUCCESS,
}

/// <summary>
/// Any void method that takes a single GameObject fits this signature; the argument is the object
/// that did the attacking.
/// </summary>
public delegate void AttackedCallback(GameObject attacker);

public delegate void DiscardOffer();

/// <summary>
/// Each constant is a distinct single bit, so they can be combined with | and tested with &amp;.
/// For example, Road | Bridge is 0b1100 = 12; 12 &amp; Bridge is 8, which is non-zero, and 12 &amp;
/// Water is 0.
/// </summary>
public static class CellTypes
{
    public const int Sidewalk = 0b0001;
    public const int Water = 0b0010;
    public const int Road = 0b0100;
    public const int Bridge = 0b1000;
    public const int Wall = 0b10000;
}

public enum CoinsSources
{
    SOURCE_MANDATORY_OBJECTIVE,
    SOURCE_BONUS_OBJECTIVE,
    SOURCE_ENEMY,

    TUTORIAL_CONTINUE,
    BOX
}

/// <summary>
/// CHARACTER_NONE is -1 and the real ids run 0 to 8. Because the type is [Serializable], stored
/// fields keep these numbers, so appending members is the only change that leaves existing data
/// pointing at the same character.
/// </summary>
[System.Serializable]
public enum CharacterIds
{
    CHARACTER_NONE = -1,
    CHARACTER_ASSAULT_RIFLE = 0,
    CHARACTER_FLAMETHROWER,
    CHARACTER_SHOTGUN,
    CHARACTER_GRENADE_LAUNCHER,
    CHARACTER_MACHINE_GUN,
    CHARACTER_SHOTGUN_SHERIFF,
    CHARACTER_SANTA,
    CHARACTER_CHINESE,
    CHARACTER_BLACK_MALE,
}

public enum ColorIds
{
    COLOR_COMMON = 0,
    COLOR_RARE,
    COLOR_EPIC,
    COLOR_GALACTIC,
    COLOR_DEFAULT,
    COLOR_FULL,

    COLOR_ERROR,

    COLOR_EQUIP,
    COLOR_UNEQUIP,

    COLOR_PRICE,

    COLOR_COMPLETED,
}

public enum ObvaTixTutorialType
{
    Close,
    MagneticBtn,
    LiftableBtn,
    ScreenPression,
    VoiceControl,
    MotionControl,
    Interrupt,
}

/// <summary>
/// NONE is -1, so real equipment runs from GRENADE = 0 to FREEZING_GRENADE = 7, and the default
/// value 0 means GRENADE, not NONE.
/// </summary>
public enum EquipmentIds
{
    NONE = -1,
    GRENADE,
    TURRET,
    HEALTH_PACK,
    MINEFIELD,
    ORBITAL_STRIKE,
    STIMPACK,
    DECOY,
    FREEZING_GRENADE
}

public enum EBattlePassChallengeTypes
{
    BPC_KILL_X_ENEMIES,
    BPC_KILL_X_ENEMIES_USING_PARTICULAR_SKILL,
    BPC_FINISH_MISSION_WITHOUT_USING_WEAPON,
    BPC_FINISH_MISSION_WITHOUT_USING_GEAR,
    BPC_USE_3_TYPES_OF_GEAR_TO_KILL_X_ENEMIES_DURING_ONE_MISSION,
    BPC_FINISH_MISSION_WITHOUT_EMPTYING_CLIP,
    BPC_FINISH_MISSION_WITHOUT_GETTING_HIT,
    BPC_GET_ALL_STARS_IN_X_MISSIONS_IN_A_ROW,
    BPC_WIN_X_DAILY_TOURNAMENTS_IN_EVENTS,
    BPC_BE_FIRST_IN_3_DAILY_EVENTS_DURING_SAME_DAY,
    BPC_REACH_LEAGUE_LEVEL_IN_EVENT,
    BPC_REACH_LEAGUE_LEVEL_IN_ALL_EVENTS,
    BPC_WIN_DAILY_EVENT_X_DAYS_IN_A_ROW,
    BPC_KILL_X_ENEMIES_USING_WEAPON,
    BPC_KILL_X_ENEMIES_USING_GEAR,
}

public enum ExampleIds
{
    ID_NONE = 0,
    ID_FIRST,
    ID_SECOND
}

public enum EAimMode
{
    AIM_MODE_BOTH,
    AIM_MODE_SHOT_ONLY,
    AIM_MODE_AIM_ONLY,
    AIM_MODE_NO_ACTION
}

public enum AIStatus
{
    NONE = 0,
    ATTENTION,
    CHASE,
    ALERT
}

public enum CityTileType
{
    UNSET,
    HQ,
    HOUSE,
    SCHOOL,
    HOSPITAL
}

/// <summary>
/// Values are pinned so that default(ChestType) is None and a cast from 1 to 3 gives the sizes
/// small to large.
/// </summary>
public enum ChestType
{
    None = 0, small = 1, medium = 2, large = 3
}

/// <summary>
/// Values are pinned the same way, so (CardLevel)0 is None and Epic is 3.
/// </summary>
public enum CardLevel
{
    None = 0, Normal = 1, Rare = 2, Epic = 3
}

public enum GameLogLevel
{
    NoLog, Error, Base, Messages, Main, All
}

[System.Serializable]
public enum LocalPushNotificationIds
{
    NOTIFY_TEST,
    NOTIFY_CHEST,
    NOTIFY_BASE_ATTACK,
    NOTIFY_BASE_UPGRADECOMPLETE,
    NOTIFY_EVENTS,
    NOTIFY_EVENTS_END,
    NOTIFY_BASE_UNLOCKED,
    NOTIFY_COINS_DOUBLER_STARTED,

    NOTIFY_ONEDAY_ABSENCE,
    NOTIFY_THREEDAYS_ABSENCE,
    NOTIFY_FIVEDAYS_ABSENCE,
    NOTIFY_TWODAYS_EVENTSABSENCE,
    NOTIFY_THREEDAYS_EVENTSABSENCE,
    NOTIFY_EIGHTHOURS_GLOBALEVENTEND,
    NOTIFY_LONG_ABSENCE
}

/// <summary>
/// KEYS_A is 2 here but 0 in CurrencyKeyDropdown, so the two enums share names but not numbers, and
/// an integer cast between them picks a different member.
/// </summary>
public enum GameCurrency
{
    COINS, GEMS,
    KEYS_A, KEYS_B, KEYS_C,
    EVENT_TICKETS, CARDS
}

/// <summary>
/// KEYS_ALL is 3, one past the three single key kinds, and has no counterpart in GameCurrency.
/// </summary>
public enum CurrencyKeyDropdown { KEYS_A, KEYS_B, KEYS_C, KEYS_ALL };

public enum GameVersion
{
    None, Formal, Dev, Debug, Free, Factory, AutoTest
}

public enum GameSaveType
{
    Console,
    Version,
    Channel,
    GameMode,
    Language,
    Played,
    SoundVolume,
    CurrentUserId, UserList, UserInfo,
    UpdateState,
    VersionCode,
    LogLevel,
    FrameRate,
    UnlockedObjs,
    LastLotteryTime,
    UpdatePage,
    OrderList,
    LocalSavedAnalysisIndex, LocalUploadedAnalysisIndex,
    SignDay,
    LastSignTime,
    DailyChestProgress,
    DailyItems,
    DailyItemCounts,
    MagneticBtn,
    LiftableBtn,
    ScreenPression,
    VoiceControl,
    MotionControl
}

public enum GameConsole
{
    None,
    Mobile,
    Web,
    TV,
    PC
}


public enum GameMode
{
    Tutorial,
    LimitedMode,
    QuickMode,
    EndlessMode,
    PracticeMode,
    // Modes older code compares against; a campaign mission's session sets CAMPAIGN, nothing sets the others.
    Normal,
    STANDARD,
    Challenge,
    CAMPAIGN,
    Horde,
}

public enum Channel
{
    None,
    Steam,
    Google,
    AppstoreChina,
    Huawei,
    MiGlobal,
    Oppo,
    Samsung,
    Transsian,
    CafeBazaar,
    AppstoreGlobal,
    CPS,
    Game4399,
    HYKB,
    YXW,
    TapTap,
    YYB,
    YYH,
    ObvaTix,
}

/// <summary>
/// const strings are copied into every caller at compile time, so changing one here only takes
/// effect in code that is recompiled.
/// </summary>
public static class GPGSIds
{
    public const string achievement_champion = "ACHIEVEMENT_CHAMPION_ID";
    public const string achievement_learner = "ACHIEVEMENT_LEARNER_ID";
    public const string achievement_veteran = "ACHIEVEMENT_VETERAN_ID";
    public const string achievement_rookie = "ACHIEVEMENT_ROOKIE_ID";
    public const string leaderboard_player_level = "LEADERBOARD_PLAYER_LEVEL_ID";
    public const string achievement_soldier = "ACHIEVEMENT_SOLDIER_ID";
}

/// <summary>
/// Explicit values make (int)FPS60 equal 60, so the member can be used directly as a frame count.
/// Auto is -1 and Default is 0, both outside the real rates. Declaration order (60, 45, 30, 90)
/// does not affect the numbers.
/// </summary>
public enum FrameRate
{
    Auto = -1,
    Default = 0, FPS60 = 60, FPS45 = 45, FPS30 = 30, FPS90 = 90,
}

/// <summary>
/// Every member has an explicit number, so reordering members never changes what (int)member
/// returns, while editing a literal does.
/// </summary>
public enum AdsPos
{
    FreeChest = 945059449,
    FreeCard = 945299164,
    FreeCoin = 945076483,
    FreeGem = 945076484,
    ExtraChest = 945076485,
    Pause = 945076491,
    DoubleReward = 945076489,
    Ticket = 945076491,
    Revive = 945076493,
    Trial = 945299165,
}

public enum AdsType
{
    Any, RewardedVideo, Interstitial, Banner, Splash, Native,
}

/// <summary>
/// Members run 0 to 4 before COUNT.
/// </summary>
public enum PieceConnection
{
    NONE,
    OPEN,
    MIDDLE_LEFT,
    MIDDLE_RIGHT,
    CLOSED,
    /// <summary>
    /// COUNT is 5, the number of members above it, and stays equal to that count only while new
    /// members are added above this line.
    /// </summary>
    COUNT
}

public enum AudioPlayOnMode
{
    ALL_OBJECTS,
    NON_ALIVE,
    PLAYER,
    NPC,
    ALL_CHARACTERS
}

public interface IBrowsableElement
{
    void SetActive(bool active);
    void SetBrowsable(bool enabled);
    bool IsBrowsable();
    void SetLabel(string text);

    string CustomTag { get; }
}

/// <summary>
/// The two methods form a pair: bytes produced by SerializeEntityObject are meant to be fed back
/// into DeserializeEntityObject on an object of the same kind.
/// </summary>
public interface IEntity
{
    byte[] SerializeEntityObject();
    void DeserializeEntityObject(byte[] serializedData);
}

public interface IInitializable
{
    void Init();
}

public interface OnListener
{
    void onKeyDown(string button);
    void onGameOver();
}

public interface IBulletOfGroup
{
    void SetNumber(int number);
}

public interface ITouchableItem
{
    bool touched();
}

public enum Currency
{
    CNR, USD,
    INR, IDR, TWD, VND, THB, PHP, MYR,
    KES, NGN, UGX, ETB, IRR,
}

[System.Serializable]
public enum MissionType
{
    Campaign,
    LiveEvent
}

public enum LocalLanguage
{
   Auto, English, Chinese, ChineseSimplified, ChineseTraditional, Russian,
}

public enum DropBoxItemType
{
    Coin, Gem, EventTicket, RandomCard
}

public enum DailyRewardType
{
    None, Coin, Gem, Card, Chest, Skill, Character
}

public enum EComparisonOperator
{
    Equal,
    Greater,
    Less,
    GreaterOrEqual,
    LessOrEqual
}

[System.Serializable]
public enum HunterPointsRewardType
{
    Unset,
    Coins,
    Gems,
    Chest,
    Card
}

[Serializable]
public enum LightType { DirectionalLight, SpotLight };

/// <summary>
/// Not marked [Serializable], so Unity will not store it as a field. RulePattern is a
/// reference-type 2D array, so copying the struct copies the reference and both copies share the
/// same pattern.
/// </summary>
public struct MapGeneratorRuleRotation
{
    public int Rotation;
    public TileRule[,] RulePattern;
    public WeightedFrequencyPrefabsContainer Prefabs;
    public bool RandomRotation;
}

public interface IResetable
{
    void reset();
}

/// <summary>
/// EnemyId takes EnemyIds values, so a stored real enemy holds a number from 23 upward, and
/// ENEMY_NONE is stored as -1.
/// </summary>
[System.Serializable]
public struct Enemy
{
    // 敌人Id
    public EnemyIds EnemyId;
    // 敌人总数
    public int EnemyCount;
    // 敌人补出范围
    public float EnemySpawnRange;
    // 敌人模式
    public EnemyMode EnemyMode;
}

[System.Serializable]
public struct LookConfig
{
    [Tooltip("This is a gradient used for root particle system of a bullet")]
    public Gradient RootGradient;

    [Tooltip("This is a gradient used for child particle system of a bullet if there is one")]
    public Gradient ChildGradient;

    [Tooltip("If there is a bullet hit particle system, it's color will be changed with given value")]
    public Color HitFxColor;
}

[System.Serializable]
public struct CaptureAreaSpecificData
{
    public float CaptureTime;
    public bool DecreaseCaptureTimeWhenCircleIsInactive;
}

[System.Serializable]
public struct PackEnemy
{
    public EnemyIds EnemyId;

    public int Count;
}

[System.Serializable]
public struct KillingFeastLiveEventConfiguration
{
    public float TimeToKillEnemies;
    public float HourGlassTimeRestoreAmount;
    public float TimeWhenHourglassStartsDisappearing;
    public float DisappearTime;
}

[System.Serializable]
public struct GatherItemsLiveEventConfiguration
{
    public float TimeToGatherItems;
    public float TimeWhenItemStartsDisappearing;
    public float DisappearTime;
}

[System.Serializable]
public struct DropBoxItem
{
    public DropBoxItemType DropBoxItemType;
    public int ItemCount;
}

[Serializable]
public struct EscapeFromMapData
{
    public float EscapeAngle;
    public float AreaRadius;
    public Vector3 CameraPosition;
    public Vector3 CameraRotation;
    public float CameraFieldOfView;
    public float CameraNearClipPlane;
    public float CameraFarClipPlane;
}

public enum EGoToLocation
{
    NONE,
    SHOP,
    LIVE_EVENTS,
    MISSIONS
}

[Serializable]
public struct PickupItemsFromEnemiesSpecificData
{
    public int ItemsToCollect;
    public GameObject[] ItemsPrefab;
    public Sprite[] ItemsIcon;
    public float ItemDropChance;
    public bool ShowItemsIcon;
    public float ItemsIconScale;
}

/// <summary>
/// Each packEnemies entry pairs an EnemyIds value with a Count. EliteId is a single id kept
/// separately from that list.
/// </summary>
[Serializable]
public struct KillEliteEnemySpecificData
{
    public PackEnemy[] packEnemies;
    public EnemyIds EliteId;
}

[Serializable]
public struct DefendAreaSpeicifcData
{
    public float DefendTime;
}

[Serializable]
public struct GatherHordeSpecificData
{
    public int EnemiesToGather;
    public GameObject Bomb;
}

[Serializable]
public struct EscapeFoodSpecificData
{
    public GameObject[] FoodPrefabsToCollect;
    public Transform FoodSpawnTransform;
    public int FoodToCollectCount;
    public float MaxTruckSpeed;
    public float TruckAcceleration;
    public float FoodSpawnInterval;
}

[Serializable]
public struct EnemySpawnerSettings
{
    // 敌人总数
    public int MaxEnemiesCount;
    // 单轮敌人数
    public int EnemiesPerWaveCount;
    // 生产时间间隔
    public float WaveInterval;
}

[Serializable]
public struct PlayerBackWeaponTransform
{
    public WeaponIds WeaponId;
    public Vector3 Position;
    public Vector3 Rotation;
}

[Serializable]
public struct ObjectiveGeneralData
{
    public string ObjectiveName;
    public string ObjectiveCompletedText;
    public int BaseObjectiveExp;
    public bool CanSpawnAnywhere;
    public bool SuppressCoinsSpawnOnCompletion;
    public bool SuppressObjectivePopupComplete;
    public bool TurnOffPlayerEnemySpawnerWhenActive;
}

[Serializable]
public struct AreaSpecificData
{
    public float AreaRadius;
    [Tooltip("Determines whether circle should deactivate when player leaves it")]
    public ActivationMode ActivationMode;
}

public enum ActivationMode
{
    Multiple,
    Single
}

/// <summary>
/// ENEMY_NONE is -1, and the real ids run consecutively from ENEMY_ZOMBIE_PLAIN = 23 up to
/// ENEMY_ZOMBIE_CHINESE = 42. The default value 0 therefore matches no member.
/// </summary>
[Serializable]
public enum EnemyIds
{
    ENEMY_NONE = -1,
    ENEMY_ZOMBIE_PLAIN = 23,
    ENEMY_ZOMBIE_ANARCHIST,
    ENEMY_ZOMBIE_HOUSEWIFE,
    ENEMY_ZOMBIE_TOXIC,
    ENEMY_ZOMBIE_FIREFIGHTER,
    ENEMY_ZOMBIE_BOMBER,
    ENEMY_ZOMBIE_PUNK,
    ENEMY_ZOMBIE_FOOTBALLER,
    ENEMY_ZOMBIE_RUNNER,
    ENEMY_ZOMBIE_PLAIN_2,
    ENEMY_ZOMBIE_ANARCHIST_2,
    ENEMY_ZOMBIE_HOUSEWIFE_2,
    ENEMY_ZOMBIE_TOXIC_2,
    ENEMY_ZOMBIE_FIREFIGHTER_2,
    ENEMY_ZOMBIE_BOMBER_2,
    ENEMY_ZOMBIE_PUNK_2,
    ENEMY_ZOMBIE_FOOTBALLER_2,
    ENEMY_ZOMBIE_RUNNER_2,
    ENEMY_ZOMBIE_XMAS,
    ENEMY_ZOMBIE_CHINESE
}

public enum EnemyMode
{
    Normal,
    Elite,
    Chase,
    EliteChase
}

/// <summary>
/// Both fields are plain strings, so a numeric ParamValue stays text until a caller converts it.
/// The struct is not [Serializable].
/// </summary>
public struct BattlePassChallengeParameters
{
    public string ParamName;
    public string ParamValue;
}

[Serializable]
public enum GeneratedStarConditionsType
{
    ALL,
    NOT_FOR_BOSS,
    ONLY_FOR_BOSS
}

public enum MultiplierType
{
    EnemyHealth,
    EliteEnemyHealth,
    EnemyDamage,
    EliteEnemyDamage
}

/// <summary>
/// The values behave as bits: HasSymbolAndMatch is 3, which equals HasSymbol | HasMatch (1 | 2).
/// </summary>
internal enum MatchState
{
    HasSymbol = 1,
    HasMatch = 2,
    HasSymbolAndMatch = 3
}

/// <summary>
/// Numbering and order differ from CharacterIds: here NONE is 0 and CHARACTER_SHOTGUN is 2, whereas
/// CharacterIds.CHARACTER_SHOTGUN is 2 but CharacterIds value 1 is the flamethrower. A plain
/// integer cast between the two enums therefore maps most members to the wrong character.
/// </summary>
public enum CharacterType
{
    NONE, CHARACTER_ASSAULT_RIFLE, CHARACTER_SHOTGUN,
    CHARACTER_GRENADE_LAUNCHER, CHARACTER_FLAMETHROWER,
    CHARACTER_MACHINE_GUN, CHARACTER_SHOTGUN_SHERIFF, CHARACTER_SANTA, CHARACTER_CHINESE, CHARACTER_BLACK_MALE
}

public enum Gender
{
    UNKNOW, MALE, FEMALE
}

/// <summary>
/// TYPE_DEFAULT is 0, so a DamageType that is never assigned reads as the default type.
/// </summary>
public enum DamageType
{
    TYPE_DEFAULT,
    TYPE_CRITICAL,
    TYPE_FIRE,
    TYPE_ELECTRIC,
    TYPE_POISON,
    TYPE_HEAL,
    TYPE_CHARGE,
    TYPE_AOE
}

/// <summary>
/// TYPE_NONE is 0, so an unset HealthType means none of hostile, neutral or friendly.
/// </summary>
public enum HealthType
{
    TYPE_NONE,
    TYPE_HOSTILE,
    TYPE_NEUTRAL,
    TYPE_FRIENDLY
}
