/*
 * Declares shared value types with no behaviour of their own. These are identifier enums for
 * pooled objects, sounds, weapons, skills, rewards and purchase suffixes, small structs that Unity
 * can serialize into the inspector, and the delegates and interfaces that other code implements or
 * invokes. In the CMapSpawner namespace, the EnemyChooseMode and ActivationMode values decide
 * which spawner fields the Odin inspector shows. Several enums pin explicit integers, so their
 * numbers matter wherever values are stored or compared as integers, not just their names. Nothing
 * here holds state or needs a call order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// POOLED_UNNASSIGNED is -1, so POOLED_GROUND_EXPLOSION gets 0 and each later entry counts up by
/// one, ending at 73 for POOLED_FREEZING_AURA_HIT_EFFECT. A zeroed field reads as
/// POOLED_GROUND_EXPLOSION, not unassigned. Inserting an entry mid-list renumbers every entry after
/// it.
/// </summary>
public enum PoolIds
{
    POOLED_UNNASSIGNED = -1,
    POOLED_GROUND_EXPLOSION,
    POOLED_ARCTIC_SPAWN,
    POOLED_BIG_MECH_BOMB,
    POOLED_CANVAS_FLOATER_TEXT,
    POOLED_SPIDER_XPLO,
    POOLED_FRAG_MINE,
    POOLED_TICKET,
    POOLED_WARP_IN,
    POOLED_TIMED_GRENADE,
    POOLED_POISON_CLOUD,
    POOLED_MECH_PILOT,
    POOLED_JUNGLE_SPAWN,
    POOLED_DESERT_SPAWN,
    POOLED_ITEM_BEACON,
    POOLED_ORBITAL_EFFECT,
    POOLED_BOSS_DESERT_BULLET,
    POOLED_BOSS_ICE_BULLET,
    POOLED_BOSS_JUNGLE_BULLET,
    POOLED_SMOKE_CLOUD,
    POOLED_HEALTH_PARTICLES,
    POOLED_SCALEABLE_EXPLOSION,
    POOLED_ROBOT_EXPLOSION,
    POOLED_GLACIALIS_ENEMY_XPLO,
    POOLED_JUNGLE_BIG_ENEMY,
    POOLED_GLACIALIS_SMALL_ENEMY_XPLO,
    POOLED_GROUND_FLAME,
    POOLED_HOMING_BULLET,
    POOLED_AURA_BULLET,
    POOLED_SINE_BULLET,
    POOLED_FREEZING_BULLET,
    POOLED_TESLA_BEAM,
    POOLED_ELECTRICITY_EFFECT,
    POOLED_HOOK,
    POOLED_SPLIT_BULLET,
    POOLED_SMALL_BULLET,
    POOLED_EYE_BULLET,
    POOLED_BOSS_PISTOL,
    POOLED_BOSS_FRAG_BULLET,
    POOLED_BOSS_SMALL_FRAG_BULLET,
    POOLED_BOSS_LASER_HEAT_BULLET,
    POOLED_FREEZING_EXPLOSION,
    POOLED_ELECTRIC_BULLET,
    POOLED_SHOCK_WAVE,
    POOLED_BOSS_BOMB,
    POOLED_COLLECTIBLE_COIN_SMALL,
    POOLED_COLLECTIBLE_COIN_MEDIUM,
    POOLED_COLLECTIBLE_COIN_LARGE,
    POOLED_COLLECTIBLE_GEM,
    POOLED_LAVA_SPAWN,
    POOLED_BRICK_BULLET,
    POOLED_HOUSEWIFE_KNIFE_BULLET,
    POOLED_BRICK_BULLET_FRACTURED,
    POOLED_TOXIC_AURA,
    POOLED_HELICOPTER_EVACUATE,
    POOLED_BOMBER_BOMB,
    POOLED_MOLOTOV_BOTTLE,
    POOLED_BURNING_AREA,
    POOLED_BURNING_TARGET,
    POOLED_BLOOD_FX_GREEN,
    POOLED_FLOATING_TEXT_DISPLAYER,
    POOLED_PLAIN_ZOMBIE_EXPLOSION,
    POOLED_ANARCHIST_ZOMBIE_EXPLOSION,
    POOLED_BOMBER_ZOMBIE_EXPLOSION,
    POOLED_FIREFIGHTER_ZOMBIE_EXPLOSION,
    POOLED_FOOTBALLER_ZOMBIE_EXPLOSION,
    POOLED_HOUSEWIFE_ZOMBIE_EXPLOSION,
    POOLED_PUNK_ZOMBIE_EXPLOSION,
    POOLED_AMMO_PICKUP,
    POOLED_HOUSEWIFE_KNIFE_BULLET_2,
    POOLED_FIREFIGHTER_AXEBULLET,
    POOLED_TOXIC_BULLET,
    POOLED_THUNDERBOLT,
    POOLED_ICE_EXPLOSION,
    POOLED_FREEZING_AURA_HIT_EFFECT
}
/// <summary>
/// Implicit values run from COMMON at 0 to GALACTIC at 3.
/// </summary>
public enum RarityIds
{
    COMMON,
    RARE,
    EPIC,
    GALACTIC
}
/// <summary>
/// REWARD_NONE is 0, so a zeroed RewardType field, such as the one in a default RewardWithAmount,
/// reads as no reward.
/// </summary>
[Serializable]
public enum RewardType
{
    REWARD_NONE,
    REWARD_CHEST,
    REWARD_GEMS,
    REWARD_SKILL,
    REWARD_COINS,
    REWARD_TROPHIES,
    REWARD_KEYS
}
/// <summary>
/// Internal, so only code in the same assembly can use this pairing of a reward kind and a count.
/// </summary>
internal struct RewardWithAmount
{
    public RewardType RewardType;
    public int Amount;
}
/// <summary>
/// All fields are plain ints, so a default Rewards reports zero of everything.
/// </summary>
public struct Rewards
{
    public int EventTrophiesAmount;
    public int CoinsAmount;
    public int GemsAmount;
    public int KeyAmount;
    public int KeyType;
    public int xpLevel;
}
[Serializable]
public enum SkillType
{
    NONE,
    GRENADE,
    HEALTH_PACK,
    TURRET,
    MINEFIELD,
    FREEZING_GRENADE,
    ORBITAL_STRIKE,
    STIMPACK,
    DECOY
}
/// <summary>
/// Parameterless, void-returning delegate that any no-argument method can be assigned to.
/// </summary>
public delegate void SimpleCallback();
[Serializable]
public enum RainType
{
    None,
    Normal,
    Heavy
}
/// <summary>
/// Serializable so that arrays of it, such as CustomMapSpawnerData.LocalWeightedEnemies, can be
/// edited in the Unity inspector.
/// </summary>
[Serializable]
public struct WeightedEnemy
{
    public EnemyIds EnemyId;
    public float Weight;
    public bool Elite;
}
[Serializable]
public struct Shop3DOfferElement
{
    public string Name;
    public string PrefabPath;
    public float Scale;
}
/// <summary>
/// BandagesToPick is a byte, so it can only hold 0 to 255.
/// </summary>
[Serializable]
public struct ToiToiSpecificData
{
    public GameObject ToiToi;
    public GameObject BandagePrefab;
    public Transform SpawnTransform;
    public byte BandagesToPick;
}
/// <summary>
/// Unlike SurviveGivenTimeSpecificData below, this struct carries no Serializable attribute, so
/// Unity does not save fields of this type with a scene or asset.
/// </summary>
public struct SurviveGivenTimePoisonedSpecificData
{
    public float PoisonDamagePerSecond;
    public float HealPerKill;
}
[Serializable]
public struct SurviveGivenTimeSpecificData
{
    public float SurviveTime;
}
public enum SkillGroupIds
{
    GROUP_GRENADES,
    GROUP_WEAPONS,
    GROUP_TURRETS,
    GROUP_SUPERS
}
public enum StatusEffectIds
{
    STATUS_NONE,
    STATUS_FROZEN
}
/// <summary>
/// DontCare is 0, so a zeroed TileRule means DontCare.
/// </summary>
[Serializable]
public enum TileRule
{
    DontCare,
    Match,
    DontMatch
}
/// <summary>
/// SOUND_NONE is -1, so a zeroed field means SOUND_BUTTONS (0), not no sound. Entries after an
/// explicit value continue counting from it: SOUND_PLAYER_BULLET_HIT is 7, MUSIC_VICTORY_JINGLE
/// jumps to 12 and MUSIC_FAIL_JINGLE follows at 13.
/// </summary>
public enum SoundIds
{
    SOUND_NONE = -1,
    SOUND_BUTTONS,
    SOUND_PLAYER_WEAPON,
    SOUND_PLAYER_SHELL_DROP,
    SOUND_ZOMBIE_BODY_BLOWUP,
    SOUND_TOXICZOMBIE_ADDITIONAL_BODY_BLOWUP,
    SOUND_TURRET_WEAPON,
    SOUND_EXPLOSION,
    SOUND_PLAYER_BULLET_HIT,
    MUSIC_VICTORY_JINGLE = 12,
    MUSIC_FAIL_JINGLE,
    SOUND_TURRET_ACTIVATE = 41,
    SOUND_MINE_THROW = 43,
    SOUND_STIMPACK_USE,
    SOUND_TOURNAMENT_CHEST_OPEN,
    SOUND_KEY_CHEST_OPEN,
    SOUND_ITEM_COLLECT,
    SOUND_PLAYER_DEATH = 50,
    SOUND_VOICE_DEPLOYING = 55,
    SOUND_VOICE_LOW_HP = 58,
    SOUND_PLAYER_FLAMETHROWER_START,
    /// <summary>
    /// Counting resumes here, running from SOUND_LEVEL_UP at 74 to SOUND_PLAYER_HAND_CANNON at 83.
    /// Appending three entries after that would reach 86 and silently share a value with
    /// SOUND_NOT_ENOUGH_CURRENCY, which C# allows without warning.
    /// </summary>
    SOUND_LEVEL_UP = 74,
    SOUND_EXP_LOOP,
    SOUND_EXP_LOOP_END,
    SOUND_COLLECT_COIN,
    SOUND_PLAYER_FLAMETHROWER,
    SOUND_PLAYER_FLAMETHROWER_END,
    SOUND_PLAYER_OVERHEAT,
    SOUND_ORBITAL_STRIKE_EXPLOSION,
    SOUND_PLAYER_SHOTGUN,
    SOUND_PLAYER_HAND_CANNON,
    SOUND_NOT_ENOUGH_CURRENCY = 86,
    SOUND_BOSS_CHEST_OPEN = 88,
    SOUND_OBJECTIVE_COMPLETED = 91,
    SOUND_VICTORY_PANEL,
    SOUND_MECHANICAL_BLOWUP = 97,
    SOUND_ORGANIC_BLOWUP,
    SOUND_ULTRA_BOSS_INTRO_TYPER,
    SOUND_ALARM = 103,
    /// <summary>
    /// Runs from SOUND_RESULTS_PANEL_SHOW at 109 to SOUND_SHOW_TOKEN_EPIC at 123.
    /// SOUND_ORBITAL_STRIKE_INCOMING then restarts at 125.
    /// </summary>
    SOUND_RESULTS_PANEL_SHOW = 109,
    SOUND_RESULTS_PANEL_STAR_1,
    SOUND_RESULTS_PANEL_STAR_2,
    SOUND_RESULTS_PANEL_STAR_3,
    SOUND_CHEST_SHOW,
    SOUND_FREE_CHEST_OPEN,
    SOUND_HORDE_COUNTER,
    SOUND_PLAYER_MACHINEGUN,
    SOUND_TYPEWRITER,
    SOUND_EPIC_CHEST_OPEN,
    SOUND_GALACTIC_CHEST_OPEN,
    SOUND_UI_SKILL_OR_WEAPON_UPG,
    SOUND_SHOW_TOKEN_COMMON,
    SOUND_SHOW_TOKEN_GOLD,
    SOUND_SHOW_TOKEN_EPIC,
    SOUND_ORBITAL_STRIKE_INCOMING = 125,
    SOUND_POPUP_ENABLE,
    SOUND_POPUP_DISABLE,
    SOUND_HORDE_COUNT_3,
    SOUND_HORDE_COUNT_2,
    SOUND_HORDE_COUNT_1,
    SOUND_HORDE_CAPSULE_DROP,
    SOUND_HORDE_CAPSULE_TAKEOFF,
    SOUND_TROPHY_SHOW_NOTIFICATION = 144,
    SOUND_GALAXY_MISSION_CHEST_OPEN = 165,
    SOUND_TUTORIAL_XELDAR_PRE_POPUP = 178,
    SOUND_TUTORIAL_XELDAR_POPUP,
    /// <summary>
    /// Counts on from 184 to FINISH_REWARD_INFLATED at 191.
    /// </summary>
    SOUND_GALAXYMAP_CHEST_STARS = 184,
    SOUND_PLAYER_SANTA_GUN,
    SOUND_PLAYER_BULLET_HIT_SNOW,
    SOUND_EXPLOSION_FREEZING,
    SOUND_PLAYER_FIREWORK,
    SOUND_PLAYER_BULLET_HIT_FIREWORK,
    REWARD_INFLATED,
    FINISH_REWARD_INFLATED
}
/// <summary>
/// Implicit values run 0 to 37 in declaration order. Reordering changes the numbers, while renaming
/// changes the text that ToString returns.
/// </summary>
public enum TransactionIDSuffix
{
    welcome_offers_d1,
    small_hc_1,
    medium_hc,
    large_hc,
    huge_hc,
    collosal_hc,
    spe_off_s_d1,
    spe_off_m_d1,
    spe_off_l_d1,
    spe_off_xl_d1,
    spe_off_xxl_d1,
    spe_off_xxxl_d1,
    welcome_offer_big_d1,
    cheap_ofer,
    preregistration_rewards,
    subscription,
    live_offer_1_d1,
    welcome_offer_1_d1,
    welcome_offer_2_d1,
    welcome_offer_big_1_d1,
    welcome_offer_big_2_d1,
    welcome_offer_rick_d1,
    welcome_offer_rick_1_d1,
    welcome_offer_rick_2_d1,
    live_event_1_d1,
    live_event_2_d1,
    character_ling_d1,
    character_bill,
    character_rick,
    character_karen,
    character_vanessa,
    character_javier,
    character_santa,
    battle_pass,
    character_black_male,
    subscription_vip_m,
    welcome_offer_rick_special,
    welcome_offer_big_special
}
public enum TournamentGameMode
{
    NONE,
    HORDE,
    KILLING_FEAST,
    CHALLENGE_RUSH,
    GATHER_PRESENTS,
    GATHER_LANTERNS
}
/// <summary>
/// NOT_SET is -1, so a zeroed field means ASSAULT_RIFLE (0), not unset. The implicit run ends with
/// BLACK_MALE_GUN at 9; SCRAP_SWORD restarts at 100 and BASEBALL_BAT is 101.
/// </summary>
public enum WeaponIds
{
    NOT_SET = -1,
    ASSAULT_RIFLE,
    FLAMETHROWER,
    SHOTGUN,
    GRENADE_LAUNCHER,
    MACHINE_GUN,
    SHOTGUN_SHERIFF,
    SANTA_GUN,
    FIREWORKS_GUN,
    WEAPON_TURRET_BASIC,
    BLACK_MALE_GUN,
    SCRAP_SWORD = 100,
    BASEBALL_BAT
}
public enum SWRVE_version
{
    SWRVE_DEV,
    SWRVE_PRODUCTION_SL,
    SWRVE_PRODUCTION_HL
}
public struct PositionDirection
{
    public Vector2Int Position;
    public Vector2Int Direction;
}
public enum Publisher
{
    None,
    Rein,
    Zaltenor,
    ZalviTo
}
public enum Region
{
    CN,
    US,
    IN,
    ID,
    TW,
    VN,
    TH,
    PH,
    MY,
    KE,
    NG,
    EG,
    UG,
    ET,
    IR
}
[Serializable]
public struct RewardPack
{
    public DailyRewardType category;
    public int type;
    public int count;
}
/// <summary>
/// The list lives inside a struct, so a default RewardRet holds a null rewards list rather than an
/// empty one.
/// </summary>
[Serializable]
public struct RewardRet
{
    public List<RewardPack> rewards;
}
namespace CMapSpawner
{
    /// <summary>
    /// Odin's BoxGroup attributes gather these fields into Enemies, Spawning Options and Activation
    /// boxes in the inspector. ShowIf and HideIf only change what is drawn; a hidden field keeps
    /// whatever value was last serialized.
    /// </summary>
    [Serializable]
    public struct CustomMapSpawnerData
    {
        [Sirenix.OdinInspector.LabelWidth(150f)]
        public int MaxEnemiesCount;
        public bool shouldAttachSkull;
        public bool killIfFarFromPlayer;
        [Sirenix.OdinInspector.BoxGroup("Enemies")]
        [Sirenix.OdinInspector.LabelText("Choose Mode")]
        public EnemyChooseMode EnemyChooseMode;
        /// <summary>
        /// Hidden only in CustomWaves mode, so it is shown for both GlobalWeights and LocalWeights.
        /// </summary>
        [Sirenix.OdinInspector.BoxGroup("Enemies")]
        [Sirenix.OdinInspector.HideIf("EnemyChooseMode", EnemyChooseMode.CustomWaves)]
        public WavesSettings WavesSettings;
        /// <summary>
        /// Drawn only when EnemyChooseMode is LocalWeights, while CustomWaves below is drawn only
        /// in CustomWaves mode. With the default GlobalWeights, neither array shows.
        /// </summary>
        [Sirenix.OdinInspector.BoxGroup("Enemies")]
        [Sirenix.OdinInspector.ShowIf("EnemyChooseMode", EnemyChooseMode.LocalWeights)]
        [Sirenix.OdinInspector.LabelText("Weighted Enemies")]
        public WeightedEnemy[] LocalWeightedEnemies;
        [Sirenix.OdinInspector.BoxGroup("Enemies")]
        [Sirenix.OdinInspector.ShowIf("EnemyChooseMode", EnemyChooseMode.CustomWaves)]
        public CustomWave[] CustomWaves;
        [Sirenix.OdinInspector.BoxGroup("Spawning Options")]
        public SpawnMode SpawnMode;
        /// <summary>
        /// Unity's Range limits only the inspector slider to 1 through 30. A value assigned from
        /// code is not clamped.
        /// </summary>
        [Sirenix.OdinInspector.BoxGroup("Spawning Options")]
        [Range(1f, 30f)]
        public float Radius;
        [Sirenix.OdinInspector.BoxGroup("Spawning Options")]
        public Vector2 SpawningOffset;
        [Sirenix.OdinInspector.BoxGroup("Spawning Options")]
        [Range(0f, 5f)]
        public float Deviation;
        [Sirenix.OdinInspector.BoxGroup("Spawning Options")]
        public bool FavourAngle;
        /// <summary>
        /// Shown only while FavourAngle is true. The slider runs 0 to 359, and AngleUsePercent
        /// below is limited to 0 through 1.
        /// </summary>
        [Sirenix.OdinInspector.BoxGroup("Spawning Options")]
        [Sirenix.OdinInspector.ShowIf("FavourAngle", true)]
        [Range(0f, 359f)]
        public float FavouredAngle;
        [Sirenix.OdinInspector.BoxGroup("Spawning Options")]
        [Sirenix.OdinInspector.ShowIf("FavourAngle", true)]
        [Range(0f, 1f)]
        public float AngleUsePercent;
        /// <summary>
        /// The inspector keeps this step between 1 and 359, so a zero step cannot be entered there.
        /// </summary>
        [Sirenix.OdinInspector.BoxGroup("Spawning Options")]
        [Range(1f, 359f)]
        public float AngleStep;
        [Sirenix.OdinInspector.BoxGroup("Activation")]
        public ActivationMode ActivationMode;
        /// <summary>
        /// Shown only for ActivationMode.CustomArea. CustomArea is 0, so a default struct shows
        /// this field and CustomActivationPoint.
        /// </summary>
        [Sirenix.OdinInspector.BoxGroup("Activation")]
        [Sirenix.OdinInspector.ShowIf("ActivationMode", ActivationMode.CustomArea)]
        [Range(1f, 30f)]
        public float ActivationRadius;
        [Sirenix.OdinInspector.BoxGroup("Activation")]
        [Sirenix.OdinInspector.LabelText("ActivationPoint")]
        [Sirenix.OdinInspector.ShowIf("ActivationMode", ActivationMode.CustomArea)]
        public Vector2 CustomActivationPoint;
        /// <summary>
        /// The ShowIf condition looks up isObjectiveActivationMode by name, so renaming that field
        /// breaks the condition. The title tells editors that the index is zero-based.
        /// </summary>
        [Sirenix.OdinInspector.BoxGroup("Activation")]
        [Sirenix.OdinInspector.ShowIf("isObjectiveActivationMode")]
        [Sirenix.OdinInspector.Title("Remember to start indexing from 0", null, Sirenix.OdinInspector.TitleAlignments.Centered, false, false)]
        public int ObjectiveIndex;
        /// <summary>
        /// NonSerialized means it is never saved and starts false after each load. ObjectiveIndex
        /// therefore stays hidden until this field is set to true.
        /// </summary>
        [NonSerialized]
        public bool isObjectiveActivationMode;
    }
    /// <summary>
    /// Each wave lists its enemy entries, the delay before the next wave and whether it may loop.
    /// </summary>
    [Serializable]
    public struct CustomWave
    {
        public CustomWaveEnemy[] CustomWaveEnemies;
        public float NextWaveDelay;
        public bool IsLoopable;
    }
    [Serializable]
    public struct CustomWaveEnemy
    {
        public EnemyIds EnemyId;
        public int EnemyCount;
        public EnemyMode EnemyMode;
    }
    /// <summary>
    /// GlobalWeights is 0 and so is the mode of a freshly created CustomMapSpawnerData.
    /// </summary>
    public enum EnemyChooseMode
    {
        GlobalWeights,
        LocalWeights,
        CustomWaves
    }
    /// <summary>
    /// AroundPlayer is 0, the default spawn mode.
    /// </summary>
    public enum SpawnMode
    {
        AroundPlayer,
        AroundPoint
    }
    [Serializable]
    public struct WavesSettings
    {
        public int EnemiesPerWave;
        public int WavesCount;
        public float WavesInterval;
    }
    /// <summary>
    /// Tail is 0 and Head is 1.
    /// </summary>
    public enum LastPickedItem
    {
        Tail,
        Head
    }
    public enum ActivationMode
    {
        CustomArea,
        Instant,
        ObjectiveCompleted,
        ObjectiveStarted,
        ObjectiveActivated
    }
}
namespace AndroidWrapper
{
    /// <summary>
    /// Numbering starts at 1, so a zeroed LifeCycle matches no named member.
    /// </summary>
    public enum LifeCycle
    {
        Start = 1,
        GetFocus,
        LoseFocus,
        OnDestroy
    }
}
namespace BelveDex
{
    public enum TimeUnit
    {
        Millisecond,
        Second,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Season,
        Year,
        Decade,
        Centry
    }
}
namespace Unity.IO.Compression
{
    /// <summary>
    /// Decompress is 0, so a zeroed CompressionMode means Decompress.
    /// </summary>
    public enum CompressionMode
    {
        Decompress,
        Compress
    }
    internal enum BlockType
    {
        Uncompressed,
        Static,
        Dynamic
    }
}
namespace peltavik
{
    /// <summary>
    /// Explicit values run 1 to 5 with no zero member, so a default AppEventType is unnamed.
    /// </summary>
    public enum AppEventType
    {
        EVENT_LOAD_END = 1,
        EVENT_START = 2,
        EVENT_STOP = 3,
        EVENT_CUSTOM = 4,
        EVENT_SDK = 5
    }
    /// <summary>
    /// Result is passed by ref, so the handler writes straight into the caller's variable instead
    /// of returning a value.
    /// </summary>
    public delegate void ExecCommandCallback(string Command, ref ExecCommandResult Result);
    /// <summary>
    /// SUCCESS is 0 and most errors are negative, but ERROR_SCREEN_INFO_FAILED_BY_GAME (90041) and
    /// ERROR_SCREEN_INFO_ERROR (90042) are positive, so a "negative means error" test would miss
    /// them. The internal constants are usable only inside this assembly.
    /// </summary>
    public static class ResponseCodes
    {
        public const int SUCCESS = 0;
        public const int ERROR_UNKNOWN = -1;
        public const int ERROR_EXEC_COMMAND_NOT_ENABLED = -10;
        internal const int ERROR_EXEC_COMMAND_NOT_SUPPORTED = -12;
        public const int ERROR_EXEC_COMMAND_PARAMETERS = -13;
        internal const int ERROR_SCREEN_INFO_NOT_ENABLED = -40;
        internal const int ERROR_SCREEN_INFO_NOT_COLLECTED = -42;
        internal const int ERROR_SCREEN_INFO_FAILED_BY_GAME = 90041;
        internal const int ERROR_SCREEN_INFO_ERROR = 90042;
        internal const int ERROR_SCREENSHOT_NOT_COLLECTED = -52;
        internal const int ERROR_SCREENSHOT_BAD_FORMAT = -53;
        internal const int ERROR_SCREENSHOT_BAD_COMPRESSION = -54;
        internal const int ERROR_SCREENSHOT_BAD_SCALE = -55;
        internal const int ERROR_PLAYER_PROFILE_NOT_ENABLED = -80;
        internal const int ERROR_PLAYER_PROFILE_NOT_COLLECTED = -82;
    }
    public enum ScreenshotType
    {
        InternalCapture,
        UnityAPI
    }
    public delegate void GetScreenInfoCallback(ScreenInfo ScreenInfo);
    /// <summary>
    /// Numbered from 1 for LOGGER_TRACE up to 5 for LOGGER_ERROR, with no zero member.
    /// </summary>
    public enum LogLevel
    {
        LOGGER_TRACE = 1,
        LOGGER_DEBUG = 2,
        LOGGER_INFO = 3,
        LOGGER_WARN = 4,
        LOGGER_ERROR = 5
    }
    /// <summary>
    /// OutProfile is passed by ref, so the handler can replace the caller's string.
    /// </summary>
    public delegate void GetPlayerProfileCallback(ref string OutProfile);
}
namespace peltavik.helper
{
    public interface ILocalizationIDProvider
    {
        string GetTextID();
    }
}
namespace DrasaTix.VGCustomerSupport
{
    /// <summary>
    /// GooglePlayStore is set to 1 explicitly, which matches its implicit value. AppleStore follows
    /// at 2 and SamsungStore at 3, leaving FakeStore at 0 as the default.
    /// </summary>
    public enum VGCSStoreID
    {
        FakeStore,
        GooglePlayStore = 1,
        AppleStore,
        SamsungStore
    }
}
namespace DrasaTix.ZennoTix.Ads
{
    /// <summary>
    /// The optional placement arguments default to an empty string. C# takes these defaults from
    /// the declared type at the call site, so calls through this interface use these values
    /// whatever an implementation declares.
    /// </summary>
    public interface IAdsController
    {
        bool Initialize(VGAds vgAds);
        void ShowBanner();
        void LoadBanner(VGAds.BannerSize size, VGAds.BannerPosition position, string placementName = "");
        bool IsBannerLoaded();
        void CloseBanner();
        void LoadInterstitial(string placement = "");
        bool IsInterstitialLoaded();
        void ShowInterstitial();
        void LoadRewardedVideo();
        void ShowRewardedVideo();
        void CloseRewardedVideo();
        bool IsRewardedVideoAvailable();
        void ApplicationPause(bool isPaused);
        void SetPersonalizedAdsConsent(bool consent);
        void SetUserId(string userId);
        void SetRewardedVideoPlacement(string placement);
    }
}
namespace DrasaTix.ZennoTix.AdsImplementations
{
    /// <summary>
    /// Interstitial and rewarded-video availability arrive as bools, but CallOfferwallAvailable
    /// takes a string. CallRewardedVideoAdRewarded has int and double overloads, so an int argument
    /// binds to the int version.
    /// </summary>
    public interface IAdsCallbacks
    {
        void CallAdInitialized(string result);
        void CallAdInitializeFailed(string error);
        void CallInterstitialAdReady(bool isAdAvailable);
        void CallInterstitialAdStarted();
        void CallInterstitialAdFailed(string error);
        void CallInterstitialAdClose();
        void CallBannerAdShowed();
        void CallBannerAdLoaded(string size, string position);
        void CallBannerAdLoadFailed(string error);
        void CallBannerAdClose();
        void CallBannerAdClicked();
        void CallOfferwallCreditsFailedEvent(string getDescription);
        void CallOfferwallAdCredit(Dictionary<string, object> dict);
        void CallOfferwallClosed();
        void CallOfferwallOpened();
        void CallOfferwallShowFailed(string error);
        void CallOfferwallAvailable(string isAdAvailable);
        void CallRewardedVideoAdFailedToLoad(string error);
        void CallRewardedVideoAdStarted();
        void CallRewardedVideoAdShowFailed(string error);
        void CallRewardedVideoAdClose();
        void CallIsRewardedVideoAdAvailable(bool isAdAvailable);
        void CallRewardedVideoAdRewarded(int rewardedAmount, string rewardedName);
        void CallRewardedVideoAdRewarded(double rewardedAmount, string rewardedName);
        void CallRewardedVideoAdOpened();
        void CallRewardedVideoAdEnded();
        void DebugError(string errorMessage);
        void DebugLog(string debugMessage);
    }
}
namespace Assets.SimpleAndroidNotifications
{
    /// <summary>
    /// Inexact is 0 and is the default execute mode.
    /// </summary>
    public enum NotificationExecuteMode
    {
        Inexact,
        Exact,
        ExactAndAllowWhileIdle
    }
    /// <summary>
    /// Implicit values run from Bell at 0 to SpacePioneer at 20 in declaration order.
    /// </summary>
    public enum NotificationIcon
    {
        Bell,
        Biohazard,
        Clock,
        Cloud,
        Coin,
        Crown,
        Diamond,
        Dollar,
        Event,
        Gear,
        Heart,
        Message,
        Power,
        Return,
        Save,
        Search,
        Skull,
        Star,
        Sync,
        Wrench,
        SpacePioneer
    }
}
