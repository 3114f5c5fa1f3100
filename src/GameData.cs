/*
 * Keeps one persistent GameData object that owns the player's saved profile (_playerData) and the
 * per-mission scratch state (_sessionData), and offers get, set, add and spend wrappers over them
 * that raise change events. Saves are batched: callers flag one with savePlayerData, and
 * LateUpdate flushes it once per frame through finalSavePlayerData, which produces JSON, LZ-packs
 * it, applies a byte transform, stores Base64 in PlayerPrefs and optionally uploads. Starting a
 * mission resets the session and rebuilds four multiplier dictionaries whose products the
 * difficulty getters return. XP tables, curves and special-event settings come from SWRVE remote
 * attributes with built-in defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using peltavik;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GameData;
using Task = System.Threading.Tasks.Task;
using Random = UnityEngine.Random;
using Application = UnityEngine.Application;

/// <summary>
/// Reached through the static Instance property. Most members assume _playerData is non-null, which
/// Awake guarantees for the surviving object by loading or creating a profile before anything else
/// runs.
/// </summary>
public class GameData : MonoBehaviour
{
    private const string StoreGameURL = "https://play.google.com/store/apps/details?id=com.zalvito.modernpioneer";

    /// <summary>
    /// Created in Awake only for the instance that survives as the singleton; duplicates never set
    /// it.
    /// </summary>
    public OneGameSession GameSession;
    public bool hideInHierarchy = true;

    /// <summary>
    /// Per-mission counters and settings that are never written to the save; clearSessionData and
    /// sessionStarted reset parts of it at mission start.
    /// </summary>
    private SessionData _sessionData = new SessionData();
    /// <summary>
    /// Replaced as a whole by loadPlayerData, createPlayerData, ApplyPlayerData and
    /// resetPlayerProgress, so callers should not keep the PlayerData reference across those calls.
    /// </summary>
    private PlayerData _playerData;
    public ZalviToServer server;
    /// <summary>
    /// Read by dumpProfileToXML, which decodes and dumps it only when it is non-empty.
    /// </summary>
    private string _profileStringCache;

    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy; later copies of this component destroy
    /// themselves.
    /// </summary>
    private static GameData instance = null;

    [HideInInspector] public int LastMissionNumberPlayedThisSession = -1;
    private static int statsErrorCount = 0;
    private static int statsWarnCount = 0;
    private static int statsInfoCount = 0;

    public static GameData Instance
    {
        get { return instance; }
    }

    public PlayerData Player
    {
        get { return _playerData; }
        set { _playerData = value; }
    }

    public event Action<string> PlayerNameChanged;
    private NamesFetcher _namesFetcher;

    public List<string> appsFlyerRewardsToCheck = new List<string>(4);
    /// <summary>
    /// Growth factor for XP costs past the end of the XP table; each extra level costs the previous
    /// one times this, truncated to an int. updateXpVariable may replace it from remote config.
    /// </summary>
    private float _playerInfiniteExpAddon = 1.05f;
    public event Action PlayerLevelChanged;
    public event Action PlayerXpChanged;
    public event Action TokensAdded;
    public event Action<int> CoinsAmountChanged;
    public event Action<int> EventTrophiesAmountChanged;
    public event Action<int> GemsAmountChanged;
    public event Action<int> RevivesAmountChanged;
    public event Action<int> NotEnoughCoins;
    public event Action<int> NotEnoughGems;
    public event Action<int> KeysAAmountChanged;
    public event Action<int> KeysBAmountChanged;
    public event Action<int> KeysCAmountChanged;
    public event Action<int> MissionStarsAmountChanged;
    public event Action<int> SpecialEventTicketsAmountChanged;
    public event Action<int, int, int> NotEnoughKeys;
    public event Action SkillUpgraded;
    public event Action TutorialCompleted;
    public event Action<int> MissionCompleted;
    public event Action<int> CoinCollectibleRecorded;
    public event Action<int> GemCollectibleRecorded;
    public event Action<int> TicketCollectibleRecorded;
    public event Action<int> CardCollectibleRecorded;
    public event Action<int> onHunterPointsGoalChanged;
    public event Action<CharacterIds> SelectedCharacterChanged;
    public event Action NotEnoughCurrencyPopupClosedWithAcceptAction;
    public event Action NotEnoughCurrencyPopupClosedWithCancelAction;
    public event Action<int> TournamentLeagueReached;
    public event Action PlayerRevived;
    public event Action OnResetPlayerProgress;
    /// <summary>
    /// PlayerPrefs key that holds the Base64 profile string written by finalSavePlayerData and read
    /// by loadPlayerData.
    /// </summary>
    private const string profileKey = "profile";

    [Header("Game Configuration")] [SerializeField]
    private GalaxyCampaign _galaxyCampaign;
    public CampaignConfig campaignConfig;

    [SerializeField] private PioneerSkills _pioneerSkills;
    [SerializeField] private PioneerLevels _pioneerLevels;
    [SerializeField] private PioneerLevels _pioneerLevelsInfinite;
    [SerializeField] private PioneerLevels _pioneerLevelsInfiniteOverride;
    [SerializeField] private PioneerChests _pioneerChests;
    /// <summary>
    /// XP cost table indexed from 0, where entry 0 is the cost to go from level 1 to level 2. Use
    /// _PlayerExperience instead, which fills it on first read.
    /// </summary>
    private int[] _playerExperience;

    [SerializeField] public TextAsset playerNamesFile;
    public Dictionary<string, int> SkillUpgradeDroppedPrice = new Dictionary<string, int>();

    [Header("Game Audio Configuration")] 
    public AudioMixer AudioMixerRef;
    
    public AudioClip inGameMusic;
    public AudioClip inGameCustomMusic;
    public AudioClip combatMusic;
    public SoundIds footstepsSoundId;
    [HideInInspector] public bool GlobalFadeOutVolumeDisabled;

    /// <summary>
    /// Target level for GlobalVolumeOn when fading the mixer back in.
    /// </summary>
    private float DefaultAudioMixerGlobalVolume;
    /// <summary>
    /// Handle of the running fade, so a new fade can stop it first and the two coroutines do not
    /// write GlobalVolume against each other.
    /// </summary>
    private Coroutine AudioVolumeCoroutine;

    [HideInInspector] public float playerXPBoost = 0;
    [HideInInspector] public float playerHPBoost = 0;
    [HideInInspector] public float CoinsDropRateBoost = 0;
    private string advertisingID = null;
    [HideInInspector] public bool getLocalTime = false;
    [HideInInspector] public bool CompletedCurrentLevelFirstTime = false;
    [HideInInspector] public int LastMissionStarsObtained = 0;
    /// <summary>
    /// Read by getCoinsValueFrequencies, which stops at the first entry whose PlayerLevel is above
    /// the player's, so the list must be sorted by ascending PlayerLevel.
    /// </summary>
    [SerializeField] private List<CoinsValueAtPlayerLevel> coinsValueAtPlayerLevels;

    /// <summary>
    /// Used only in development
    /// </summary>
    [Header("Debug")] public bool DEBUG_ResetEverySession = false;

    /// <summary>
    /// Handler run by executeAndroidBackButtonAction; null means the back press is not handled
    /// here.
    /// </summary>
    private Action _androidBackButtonAction;

    public SpecialLiveEventStagesLookupHelper SpecialLiveEventStagesLookupHelper;
    public List<SpecialLiveEventScheme> specialLiveEventSchemes;

    private bool _unlockAllActiveSkills = false;

    public const int SAVE_VERSION = 3;

    /// <summary>
    /// Created only for the surviving instance in Awake; the push, pop and peek methods rely on
    /// that.
    /// </summary>
    private Stack<GameObject> currentWindowStack = null;
    private TopBarHandler _topBar;

    /// <summary>
    /// Each dictionary maps a contributor's hash code to a factor; updateMultiplier multiplies all
    /// factors of one dictionary into the matching cached float below.
    /// </summary>
    private Dictionary<int, float> _enemyHealthMultipliers;
    private Dictionary<int, float> _enemyDamageMultipliers;
    private Dictionary<int, float> _eliteEnemyHealthMultipliers;
    private Dictionary<int, float> _eliteEnemyDamageMultipliers;

    /// <summary>
    /// Cached products read by the difficulty getters. They stay 0 until updateMultiplier first
    /// runs for that type, and clearSessionData does not recompute them.
    /// </summary>
    private float _enemyHealthMultiplier;
    private float _enemyDamageMultiplier;
    private float _eliteEnemyHealthMultiplier;
    private float _eliteEnemyDamageMultiplier;

    private bool _shouldShowCutscenes = false;

    public float FirstLiveEventsEntryTimeInThisSession = -1f;

    /// <summary>
    /// Lazily fills the XP table through updateXpVariable on first use, so level math works even
    /// before any scene change has run updateVariables.
    /// </summary>
    private int[] _PlayerExperience
    {
        get
        {
            if (_playerExperience == null)
                updateXpVariable();
            return _playerExperience;
        }
    }

    /// <summary>
    /// Seven offsets cycled by byte position (index mod 7) in encryptData and decryptData; changing
    /// them makes every stored profile unreadable.
    /// </summary>
    static readonly int[] profilePrimes = new int[] {3, 11, 7, 13, 17, 1, 5};
    /// <summary>
    /// Set by savePlayerData and consumed by LateUpdate, so any number of save requests in one
    /// frame produce one write.
    /// </summary>
    private bool _savePlayerDataOnEndOfFrame;
    private bool _syncPlayerDataOnEndOfFrame;
    /// <summary>
    /// Becomes true once a download reply arrives; SyncSave checks it before uploading.
    /// </summary>
    private bool _cloudProfileAnswered;
    /// <summary>
    /// Static, so the load-end event is sent once per process even if GameData objects are
    /// recreated.
    /// </summary>
    private static bool sendEventLoadEnd = true;

    public float finalPlayerHealthPercentage { get; set; }
    /// <summary>
    /// Seconds played since the last save that have not yet been folded into the profile total;
    /// finalSavePlayerData moves the whole seconds and keeps the fraction here.
    /// </summary>
    private float _applicationRunningTime = 0;

    /// <summary>
    /// Singleton setup: the first instance keeps itself across scene loads, loads or creates the
    /// profile and prepares session state; later instances destroy their own GameObject.
    /// </summary>
    private void Awake()
    {
        // These are built before the singleton test, so even a duplicate that is about to be
        // destroyed gets them.
        _enemyHealthMultipliers = new Dictionary<int, float>(5);
        _enemyDamageMultipliers = new Dictionary<int, float>(5);
        _eliteEnemyHealthMultipliers = new Dictionary<int, float>(5);
        _eliteEnemyDamageMultipliers = new Dictionary<int, float>(5);

        // Unity's implicit bool on the Object reference: false when no instance exists or the
        // previous one has been destroyed.
        if (!instance)
        {
            _applicationRunningTime = 0;
            currentWindowStack = new Stack<GameObject>();
            instance = this;
            DontDestroyOnLoad(gameObject);
            if (hideInHierarchy)
                gameObject.hideFlags = HideFlags.HideInHierarchy;
            GameSession = new OneGameSession();

            _sessionData.reset();
            // A stored profile is loaded unless DEBUG_ResetEverySession is set; with no profile or
            // the debug flag, a fresh one is made and gets the remote blood-visibility default.
            if (!String.IsNullOrEmpty(PlayerPrefs.GetString(profileKey)) && !DEBUG_ResetEverySession)
                loadPlayerData();
            else
            {
                createPlayerData();
                LoadPlayerBloodDefaultVisibility();
                // Only flags the save; the actual PlayerPrefs write happens in LateUpdate at the
                // end of the frame.
                savePlayerData();
            }

            // Built from the playerNamesFile asset and later read by getPlayerNames.
            _namesFetcher = new NamesFetcher(playerNamesFile);
        }
        else
        {
            // A second GameData, for example from a scene that also contains the prefab, removes
            // itself so the first one stays the only owner of the profile.
            Destroy(gameObject);
        }

        // Requested on every Awake, duplicates included; the callback stores the id on
        // GameData.Instance rather than on this object, so the surviving singleton always receives
        // it.
        Application.RequestAdvertisingIdentifierAsync(
            delegate(string advertisingId, bool trackingEnabled, string error)
            {
                GameData.Instance.advertisingID = advertisingId;
            });
    }

    /// <summary>
    /// 从服务器同步玩家数据
    /// </summary>
    void SyncLoad()
    {
        // Downloads the server profile; on a reply with code 0 SyncDataFromServer has already
        // applied it before onSuccess runs.
        SyncDataFromServer(() =>
            {
                Debug.LogWarning("SyncLoad Success");
                // Runs after the downloaded profile is applied, so the remote default for blood
                // visibility overwrites the value that came from the server.
                LoadPlayerBloodDefaultVisibility();
                savePlayerData();
            },
            (reason) =>
            {
                Debug.LogWarning("SyncLoad Failed");
                // Same fallback test as Awake: a local profile is loaded when one is stored and
                // the debug reset is off, otherwise a fresh profile is created.
                if (!String.IsNullOrEmpty(PlayerPrefs.GetString(profileKey)) && !DEBUG_ResetEverySession)
                    loadPlayerData();
                else
                {
                    Debug.LogWarning("No found local save!");
                    createPlayerData();
                    LoadPlayerBloodDefaultVisibility();
                    savePlayerData();
                }
            }, () =>
            {
                // On a transport error a retry popup is shown by whichever of the two UI
                // singletons exists; its action calls SyncLoad again, so retries can repeat
                // without limit.
                if (GiftNaviBar.inst != null)
                {
                    GiftNaviBar.inst.ShowRetryPopup(() => { SyncLoad(); });
                }
                else if (LoadSceneChange.inst != null)
                {
                    LoadSceneChange.inst.ShowRetryPopup(SyncLoad);
                }
                else
                {
                    Debug.LogError("SyncLoad error!");
                }
            });
    }

    /// <summary>
    /// 清空本地私有目录中的玩家进度（.data文件）
    /// 该接口供沙盒测试使用
    /// </summary>
    public void ClearPlayerData()
    {
        // Deletes saved data through SaveManager, then rebuilds a default profile and flags it for
        // saving at the end of the frame.
        SaveManager.ClearSaveData();
        createPlayerData();
        LoadPlayerBloodDefaultVisibility();
        savePlayerData();
    }
    
    /// <summary>
    /// Sends the load-end app event on the first loaded scene named MainMenu, Game or Intro, then
    /// clears the static flag so no later scene sends it again.
    /// </summary>
    private void SceneManagerOnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        //LOADEND埋点上传至显示LobbyPage的中间的任意场景，该场景由原厂筛选或制定。

        if (sendEventLoadEnd)
        {
            if (scene.name == "MainMenu" || scene.name == "Game" || scene.name == "Intro")
            {
                QUASUSDK.AddAppEvent(AppEventType.EVENT_LOAD_END, 0, "App Event Load End");
                sendEventLoadEnd = false;
            }
        }
    }

    /// <summary>
    /// Reads the app's signing certificates through JNI, hashes each one and returns true on the
    /// first whose Base64 digest equals the fixed expected string.
    /// </summary>
    private bool AndroidSpecificSignatureCheck()
    {
        try
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
            AndroidJavaObject pm = currentActivity.Call<AndroidJavaObject>("getPackageManager");

            AndroidJavaObject[] signatures = pm.Call<AndroidJavaObject>("getPackageInfo",
                context.Call<string>("getPackageName"), 0x40).Get<AndroidJavaObject[]>("signatures");

            foreach (AndroidJavaObject signature in signatures)
            {
                byte[] signatureBytes = signature.Call<byte[]>("toByteArray");

                // A fresh MessageDigest is made for each signature, so one certificate's bytes
                // never mix into the next one's hash.
                AndroidJavaObject md = new AndroidJavaClass("java.security.MessageDigest").CallStatic<AndroidJavaObject>("getInstance", "SHA");

                md.Call("update", signatureBytes);
                string signatureHash = System.Convert.ToBase64String(md.Call<byte[]>("digest"));

                if ("m8fhzCrmZNdoPQpCdYUNCxKlKH4=" == signatureHash)
                {
                    return true;
                }
            }
        }
        catch (AndroidJavaException ex)
        {
            Debug.LogWarning("Signature check exception");
            Debug.LogException(ex);
        }

        // Reached when no certificate matched or an AndroidJavaException was caught and logged.
        return false;
    }

    /// <summary>
    /// If Utils.IsAndroidActivityAlive returns false for any one of the listed activity class
    /// names, the profile's ads flag is set through SetInfoAboutIsAdsCheater.
    /// </summary>
    void CheckIfAdsBlocked()
    {
        if (!Utils.IsAndroidActivityAlive("com.adcolony.sdk.AdColonyInterstitialActivity")
            || !Utils.IsAndroidActivityAlive("com.adcolony.sdk.AdColonyAdViewActivity")
            || !Utils.IsAndroidActivityAlive("com.tapjoy.mraid.view.ActionHandler")
            || !Utils.IsAndroidActivityAlive("com.tapjoy.mraid.view.Browser")
            || !Utils.IsAndroidActivityAlive("com.tapjoy.TJContentActivity")
            || !Utils.IsAndroidActivityAlive("com.unity3d.ads.adunit.AdUnitActivity")
            || !Utils.IsAndroidActivityAlive("com.unity3d.ads.adunit.AdUnitTransparentActivity")
            || !Utils.IsAndroidActivityAlive("com.unity3d.ads.adunit.AdUnitTransparentSoftwareActivity")
            || !Utils.IsAndroidActivityAlive("com.unity3d.ads.adunit.AdUnitSoftwareActivity"))
        {
            Debug.LogWarning("User perform ad-blocking!");
            SetInfoAboutIsAdsCheater(true);
        }
    }

    /// <summary>
    /// Subscribes three scene callbacks each time the component is enabled.
    /// </summary>
    void OnEnable()
    {
        SceneManager.activeSceneChanged += updateVariables;
        SceneManager.activeSceneChanged += SceneManagerOnActiveSceneChanged;
        SceneManager.sceneLoaded += SceneManagerOnSceneLoaded;
    }

    /// <summary>
    /// Recomputes the payer segment on every active-scene switch and leaves a Crashlytics
    /// breadcrumb plus the current scene key.
    /// </summary>
    private void SceneManagerOnActiveSceneChanged(Scene prev, Scene next)
    {
        updatePayerType();
        CrashlyticsHelper.Log("Transition from " + prev.name + " to " + next.name);
        CrashlyticsHelper.SetKeyValue("Active_Scene", next.name);
    }

    /// <summary>
    /// On each active-scene change, reloads the XP table and reloads the three PioneerLevels assets
    /// from Resources.
    /// </summary>
    private void updateVariables(Scene a, Scene b)
    {
        updateXpVariable();
        // With the default variant "B" the path becomes
        // Config/PlayerLevels/VariantB/AllPioneerLevelsB.
        string configVariant = SWRVE.GetResourceAttribute<string>("Ranks", "ConfigVariant", "B");
        string pioneerLevelPath = $"Config/PlayerLevels/Variant{configVariant}/AllPioneerLevels{configVariant}";
        // Resources.Load returns null when no asset exists at the path, which leaves the field
        // null.
        _pioneerLevels = Resources.Load<PioneerLevels>(pioneerLevelPath);
        _pioneerLevelsInfinite = Resources.Load<PioneerLevels>("Config/PlayerLevels/VariantInf/AllPioneerInfiniteLevels");
        _pioneerLevelsInfiniteOverride =
            Resources.Load<PioneerLevels>("Config/PlayerLevels/InfiniteOverride/InfiniteOverrideLevels");
    }

    /// <summary>
    /// Fills the XP table from remote config, falling back to a 30-entry built-in table, and reads
    /// the growth factor used past the table's end.
    /// </summary>
    private void updateXpVariable()
    {
        _playerExperience = SWRVE.GetResourceAttributeArray("Player", "Experience",
            new int[]
            {
                3500, 4000, 4900, 6300, 7700, 9100, 10500, 11900, 13300, 14700, 16100, 17500, 18900, 20300, 21700, 23100,
                24500, 25900, 27300, 28700, 30100, 31500, 32900, 34300, 35700, 37100, 38500, 39900, 41300, 42700
            });
        _playerInfiniteExpAddon = SWRVE.GetResourceAttribute<float>("Player", "InfiniteExpAddon", 1.05f);
    }

    /// <summary>
    /// Builds a blank profile. The version is set to 0 before migrateSaveData so migration starts
    /// from the lowest version; PostConstruct then runs on the result.
    /// </summary>
    private void createPlayerData()
    {
        _playerData = new PlayerData();
        _playerData.saveDataVersion = 0;
        _playerData.migrateSaveData();
        _playerData.PostConstruct();
    }

    /// <summary>
    /// Called to obtain necessary data to send to the cloud.
    /// Returns a Dictionary filled with necessary data. This dictionary will be JSONized and sent to the server. 
    /// </summary>
    /// <returns>The player data as dictionary.</returns>
    public Dictionary<string, string> getPlayerDataAsDictionary()
    {
        // Serializes the whole PlayerData with BinaryFormatter and stores its Base64 under the
        // single key "data".
        var dictionary = new Dictionary<string, string>();
        using (var memoryStream = new MemoryStream())
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(memoryStream, _playerData);
            var profileString = System.Convert.ToBase64String(memoryStream.ToArray());
            dictionary.Add("data", profileString);
        }

        return dictionary;
    }

    /// <summary>
    /// Merges cloud entries into the local list by id: a shared id keeps the larger value, a
    /// cloud-only id is appended. Local {A:3} with cloud {A:5, B:2} becomes {A:5, B:2}.
    /// </summary>
    private void mergeLists<T>(List<SavedLevel<T>> localList, List<SavedLevel<T>> cloudList)
    {
        for (int i = 0; i < cloudList.Count; ++i)
        {
            var localItem = getPlayerLevelItem(localList, cloudList[i].id);
            if (localItem != null)
                localItem.value = Mathf.Max((int) localItem.value, (int) cloudList[i].value);
            else
                addPlayerLevelItem(localList, cloudList[i].id, cloudList[i].value);
        }
    }

    /// <summary>
    /// Appends a new id/value entry; when the list is null the entry is dropped without an error.
    /// </summary>
    private void addPlayerLevelItem<T>(List<SavedLevel<T>> list, T id, int value)
    {
        SavedLevel<T> savedLevel = new SavedLevel<T>();
        savedLevel.id = id;
        savedLevel.value = value;
        if (list != null)
            list.Add(savedLevel);
    }

    /// <summary>
    /// Linear search comparing ids with Equals; returns the first match, or null when the id is
    /// absent or the list is null.
    /// </summary>
    private SavedLevel<T> getPlayerLevelItem<T>(List<SavedLevel<T>> list, T id)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; ++i)
                if (list[i].id.Equals(id))
                    return list[i];
            return null;
        }

        return null;
    }

    /// <summary>
    /// Value for an id, 0 when absent or when the list is null.
    /// </summary>
    private int getPlayerLevelItemValue<T>(List<SavedLevel<T>> list, T id)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; ++i)
                if (list[i].id.Equals(id))
                {
                    // A stored negative value is clamped to 0 in the list itself, not only in the
                    // returned number.
                    if (list[i].value < 0)
                        list[i].value = 0;
                    return list[i].value;
                }

            return 0;
        }

        return 0;
    }

    /// <summary>
    /// Adds amount to an existing entry, or creates the entry with amount as its starting value.
    /// </summary>
    private void increasePlayerLevelItemValue<T>(List<SavedLevel<T>> list, T id, int amount)
    {
        SavedLevel<T> savedLevel = getPlayerLevelItem(list, id);
        if (savedLevel != null)
        {
            savedLevel.value += amount;
            return;
        }

        addPlayerLevelItem(list, id, amount);
    }

    /// <summary>
    /// Clears the stored profile string when one exists, then replaces the in-memory profile with a
    /// new one and notifies listeners.
    /// </summary>
    public void resetPlayerProgress()
    {
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(profileKey)))
        {
            PlayerPrefs.SetString(profileKey, null);
            PlayerPrefs.Save();
        }

        // The new profile is not flagged for saving here; it reaches PlayerPrefs only when
        // something later calls savePlayerData or the app quits.
        createPlayerData();
        Utils.repeatAutoRestore();
        OnResetPlayerProgress?.Invoke();
    }

    /// <summary>
    /// Reverses encryptData in place. Needs at least two bytes because the second byte is checked
    /// first.
    /// </summary>
    private void decryptData(byte[] data)
    {
        // When the second byte equals 120 the buffer is returned untouched and no transform is
        // undone.
        if ((int) data[1] == 120)
        {
            return;
        }

        for (int i = 0; i < data.Length; i++)
        {
            // Undoes the transform byte by byte with the same position-based offset; byte 242 at
            // position 0 gives (242 xor 255) − 3 = 13 − 3 = 10, and the byte cast wraps any
            // negative result.
            data[i] = (byte) ((int) (data[i] ^ 255) - profilePrimes[i % profilePrimes.Length]);
        }
    }

    /// <summary>
    /// Adds the position's offset and flips all bits, keeping the low 8 bits. Value 10 at position
    /// 0 becomes (10 + 3) xor 255 = 242; value 254 at position 4 becomes (271 xor 255) truncated to
    /// 240, and decryptData maps both back.
    /// </summary>
    private void encryptData(byte[] data)
    {
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = (byte) ((int) (data[i] + profilePrimes[i % profilePrimes.Length]) ^ 255);
        }
    }

    /// <summary>
    /// Writes the current profile to PlayerPrefs immediately; LateUpdate calls it when a save was
    /// flagged and OnApplicationQuit calls it unconditionally.
    /// </summary>
    public void finalSavePlayerData()
    {
        // Only whole seconds are moved into the stored total: 12.7 seconds adds 12 and leaves 0.7
        // in _applicationRunningTime for the next save.
        _playerData.applicationTotalRunningTime += (long)_applicationRunningTime;
        _applicationRunningTime -= (long)_applicationRunningTime;

        var data = _playerData.convertToJsonBytes();
        byte[] result;
        // LZPacker returns the count of valid packed bytes; the output buffer may be longer, which
        // is why only the first cbOut bytes are Base64-encoded below.
        int cbOut = LZPacker.Encode(data, data.Length, out result);
        // The transform depends only on each byte's position and value, so running it over the
        // whole buffer leaves the first cbOut bytes the same as transforming only those.
        encryptData(result);
        var profileString = Convert.ToBase64String(result.Take(cbOut).ToArray());
        PlayerPrefs.SetString(profileKey, profileString);
        PlayerPrefs.Save();
        // Runs after the bytes have been written, so the stored string is produced before the keys
        // change.
        _playerData.RandomizeCryptoKeys();
        _savePlayerDataOnEndOfFrame = false;

        // Uploads only when online and a sync was requested. The sync flag is cleared even when
        // SyncSave declines because no download has been answered yet, so that request is dropped.
        if (ModeSetting.inst.isOnline && _syncPlayerDataOnEndOfFrame)
        {
            SyncSave();
            _syncPlayerDataOnEndOfFrame = false;
        }
    }

    public void SyncSave()
    {
        // Nothing goes up before the server has answered for its copy, so a fresh install's blank profile overwrites none.
        if (_cloudProfileAnswered)
            SyncDataToServer(() => { }, reason => Debug.LogWarning("SyncSave failed " + reason));
    }

    /// <summary>
    /// Requests a save at the end of this frame. Pass false to write locally without an upload;
    /// repeated calls within the same frame still cause one write.
    /// </summary>
    public void savePlayerData(bool isSync = true)
    {
        _savePlayerDataOnEndOfFrame = true;
        if (isSync)
            _syncPlayerDataOnEndOfFrame = true;
    }

    public long getProfileCreationTimestamp()
    {
        return _playerData.profileCreationTimestamp;
    }

    /// <summary>
    /// Inverse of finalSavePlayerData: Base64, undo the transform, LZ-unpack, parse JSON.
    /// </summary>
    private void loadPlayerData(bool createPlayerDataIfLoadFail = true)
    {
        // Base64 decoding happens before the try below, so a malformed stored string makes this
        // method throw.
        var data = System.Convert.FromBase64String(PlayerPrefs.GetString(profileKey));
        decryptData(data);
        byte[] deData;
        // A decoded size of 0 or 1 is treated as no usable profile.
        int cbIn = LZPacker.Decode(data, data.Length, out deData);
        if (cbIn > 1)
        {
            bool loadFailed = false;
            try
            {
                var dataStr = Encoding.UTF8.GetString(deData);
                // A parse exception leaves loadFailed set, and the profile is rebuilt below even
                // when createPlayerDataIfLoadFail is false.
                _playerData = JsonUtility.FromJson<PlayerData>(dataStr);
                _playerData.deserializeFromJson();
            }
            catch (System.Exception)
            {
                loadFailed = true;
            }

            Debug.LogWarning("loadFailed " + loadFailed);
            if (loadFailed)
            {
                createPlayerData();
            }
            else
            {
                _playerData.migrateSaveData();
                // Each successful load counts as one session, the number getSessionCount reports.
                _playerData.sessionCount++;
            }
        }
        else if (createPlayerDataIfLoadFail)
        {
            createPlayerData();
        }

        Debug.LogWarning("loadPlayerData " + createPlayerDataIfLoadFail + " saveSize " + cbIn);
    }

    #region Core Methods

    /// <summary>
    /// Waits exactly one frame before running the callback.
    /// </summary>
    IEnumerator Wait(System.Action onWaitEnd)
    {
        yield return null;
        onWaitEnd.Invoke();
    }

    //从服务器同步数据，并应用在本地playerdata上
    public void SyncDataFromServer(Action onSuccess, Action<string> onFail, Action onError)
    {
        //旧代码以GameData对象的server字段进行服务器接口的调用，由于prefab与scene中物体重复导致server引用报错或为空，
        //重构代码使用了ZalviToServer.inst
        //同时做了一个过度判定，以防以server字段调用
        if (ZalviToServer.inst == null && server != null)
            ZalviToServer.inst = server;
        else if (ZalviToServer.inst != null)
            server = ZalviToServer.inst;
        else if (ZalviToServer.inst == null)
            Debug.LogError("SyncDataFromServer error！ ZalviToServer.inst == null");

        // The reply decides the outcome: code 0 applies the downloaded profile then calls
        // onSuccess, any other code passes the message to onFail, and the error callback runs
        // onError.
        ZalviToServer.inst.DownloadSyncData((ret) =>
        {
            // Set for any reply, including a failure code, but not on the error callback; this is
            // what allows SyncSave to upload afterwards.
            _cloudProfileAnswered = true;
            if (ret.ret == 0)
            {
                ApplyPlayerData(ret.data);
                onSuccess.Invoke();
            }
            else
                onFail.Invoke(ret.msg);
        }, () => { onError.Invoke(); });
    }


    /// <summary>
    /// Replaces the in-memory profile with the downloaded object rather than copying fields into
    /// it.
    /// </summary>
    public void ApplyPlayerData(PlayerData data)
    {
        //自己遍历赋值比较难看，暂时用直接赋值的方式应用
        _playerData = data;
        // Same post-load steps as loadPlayerData: rebuild from JSON fields, migrate, and count a
        // session.
        _playerData.deserializeFromJson();
        _playerData.migrateSaveData();
        _playerData.sessionCount++;
        // Requests a save with sync, so when online the just-downloaded profile is uploaded back
        // at the end of the frame.
        savePlayerData();
    }

    //本地playerdata上传数据至服务器同步
    public void SyncDataToServer(Action onSuccess, Action<string> onFail)
    {
        // Stamps the device id into the profile before it is sent.
        Instance.setPlayerId();

        // Code 0 calls onSuccess; another code passes the server message to onFail, and a
        // transport error calls onFail with an empty string.
        ZalviToServer.inst.UploadSyncData(Instance.Player, uploadRet =>
        {
            if (uploadRet.ret == 0)
            {
                onSuccess();
            }
            else
            {
                onFail(uploadRet.msg);
            }
        }, () => { onFail(""); });
    }

    #endregion


    /// <summary>
    /// savePlayerData only flags a save, so the string returned is whatever the last end-of-frame
    /// save wrote; changes made earlier in this frame are not in it yet.
    /// </summary>
    public string getPlayerDataAsBase64()
    {
        savePlayerData();
        return PlayerPrefs.GetString(profileKey);
    }


    /// <summary>
    /// Stores the given string as the profile and loads it at once; a string that decodes to almost
    /// nothing leaves the current profile in place.
    /// </summary>
    public void setPlayerDataFromBase64(string profileString)
    {
        PlayerPrefs.SetString(profileKey, profileString);
        PlayerPrefs.Save();
        loadPlayerData(false);
    }

    public string getPlayerName()
    {
        return _playerData.playerName;
    }


    /// <summary>
    /// An identical name does nothing. Otherwise the name goes to Crashlytics and the profile, then
    /// PlayerNameChanged fires; no save is flagged here.
    /// </summary>
    public void setPlayerName(string newPlayerName)
    {
        if (string.Equals(_playerData.playerName, newPlayerName))
            return;
        CrashlyticsHelper.SetUserName(newPlayerName);
        _playerData.playerName = newPlayerName;
        if (PlayerNameChanged != null)
            PlayerNameChanged(newPlayerName);
    }

    /// <summary>
    /// Overwrites the profile's id with the device's unique id each time it is called.
    /// </summary>
    public void setPlayerId()
    {
        _playerData.playerid = BelveDex.Utils.GetUniqueDeviceId();
    }


    /// <summary>
    /// Lifetime kills for one enemy type; 0 if never killed.
    /// </summary>
    public int getEnemyKillCount(EnemyIds id)
    {
        return getPlayerLevelItemValue(_playerData.killCounts, id);
    }

    public int getSaveVersion()
    {
        return SAVE_VERSION;
    }

    /// <summary>
    /// Clears the static reference only when the destroyed object is the singleton, so destroying a
    /// duplicate leaves the real instance registered.
    /// </summary>
    private void OnDestroy()
    {
        if (instance.gameObject == gameObject)
            instance = null;
    }

    public LevelEndState getReturningFromLevelState()
    {
        return _sessionData.levelReturnState;
    }

    #region Tutorial completion

    /// <summary>
    /// Remote switches read by startFirstLevel to mark tutorial parts as done for new players; both
    /// default to false.
    /// </summary>
    public static bool swrveSkipBasicTutorial =>
        SWRVE.GetResourceAttribute<bool>(tutorialSkipResource, basicTutorialSkipAttribute, false);

    static bool swrveSkipExtraTutorial =>
        SWRVE.GetResourceAttribute<bool>(tutorialSkipResource, extraTutorialSkipAttribute, false);

    /// <summary>
    /// Kill source id that recordKill ignores entirely.
    /// </summary>
    const string airStrikeVisual = "AIRSTRIKE_VISUAL";

    const string tutorialSkipResource = "SkipTutorial";
    const string basicTutorialSkipAttribute = "SkipBasicTutorial";
    const string extraTutorialSkipAttribute = "SkipExtraTutorial";

    /// <summary>
    /// These tutorial properties read and write the profile directly; none of them flags a save.
    /// </summary>
    public bool tutorialFirstGameplayCompleted
    {
        get => _playerData.tutorialFirstGameplayCompleted;
        set => _playerData.tutorialFirstGameplayCompleted = value;
    }

    public bool tutorialMedkitGameplayCompleted
    {
        get => _playerData.tutorialMedkitGameplayCompleted;
        set => _playerData.tutorialMedkitGameplayCompleted = value;
    }

    public bool tutorialAbilityUpgradeCompleted
    {
        get => _playerData.tutorialAbilityUpgradeCompleted;
        set => _playerData.tutorialAbilityUpgradeCompleted = value;
    }

    public bool tutorialGearUpgradeCompleted
    {
        get => _playerData.tutorialGearUpgradeCompleted;
        set => _playerData.tutorialGearUpgradeCompleted = value;
    }

    public bool tutorialMinefieldEquipCompleted
    {
        get => _playerData.tutorialMinefieldEquipCompleted;
        set => _playerData.tutorialMinefieldEquipCompleted = value;
    }

    public bool tutorialDailyRewardsCompleted
    {
        get => _playerData.tutorialDailyRewardsCompleted;
        set => _playerData.tutorialDailyRewardsCompleted = value;
    }

    public bool tutorialLiveEventsCompleted
    {
        get => _playerData.tutorialLiveEventsCompleted;
        set => _playerData.tutorialLiveEventsCompleted = value;
    }

    public bool tutorialLiveEventsPart1Completed
    {
        get => _playerData.tutorialLiveEventsPart1Completed;
        set => _playerData.tutorialLiveEventsPart1Completed = value;
    }

    public bool tutorialLiveEventsPart2Completed
    {
        get => _playerData.tutorialLiveEventsPart2Completed;
        set => _playerData.tutorialLiveEventsPart2Completed = value;
    }

    public bool iosLocalPushNotificationsPopupApproved
    {
        get => _playerData.iosLocalPushNotificationsPopupApproved;
        set => _playerData.iosLocalPushNotificationsPopupApproved = value;
    }

    /// <summary>
    /// Only the five basic tutorial flags count; the minefield and live-event flags do not affect
    /// this result.
    /// </summary>
    public bool isTutorialCompleted()
    {
        return tutorialAbilityUpgradeCompleted && tutorialGearUpgradeCompleted &&
               tutorialFirstGameplayCompleted && tutorialMedkitGameplayCompleted &&
               tutorialDailyRewardsCompleted;
    }

    /// <summary>
    /// Marks the basic tutorial complete, restores the trial and goes to MainMenu without raising
    /// TutorialCompleted.
    /// </summary>
    public void completeTutorialWithReload()
    {
        Instance.allowedNotifications = true;

        completeTutorialWithoutUltraBossAnimation();
        
        Instance.Player.RestoreTrial();
        TransitionManager.Instance.transitionTo("MainMenu");
    }

    /// <summary>
    /// Marks the basic tutorial complete and raises TutorialCompleted for listeners.
    /// </summary>
    public void completeTutorial()
    {
        completeTutorialWithoutUltraBossAnimation();

        if (TutorialCompleted != null)
        {
            TutorialCompleted.Invoke();
        }
    }

    /// <summary>
    /// Sets the five basic tutorial flags, fills the six active slots, records the six gear skills
    /// as bought, flags a save and updates push-notification state.
    /// </summary>
    void completeTutorialWithoutUltraBossAnimation()
    {
        tutorialFirstGameplayCompleted = true;
        tutorialMedkitGameplayCompleted = true;
        tutorialAbilityUpgradeCompleted = true;
        tutorialGearUpgradeCompleted = true;
        tutorialDailyRewardsCompleted = true;
        // Writes slots 0 to 5, so the equipped-skills array must hold at least six entries.
        setActiveSkill(0, EquipmentIds.GRENADE);
        setActiveSkill(1, EquipmentIds.TURRET);
        setActiveSkill(2, EquipmentIds.HEALTH_PACK);
        setActiveSkill(3, EquipmentIds.MINEFIELD);
        setActiveSkill(4, EquipmentIds.ORBITAL_STRIKE);
        setActiveSkill(5, EquipmentIds.STIMPACK);

        Instance.AddBoughtSkillId(getSkills().Grenade.Id);
        Instance.AddBoughtSkillId(getSkills().HealthPack.Id);
        Instance.AddBoughtSkillId(getSkills().Turret.Id);
        Instance.AddBoughtSkillId(getSkills().Minefield.Id);
        Instance.AddBoughtSkillId(getSkills().OrbitalStrike.Id);
        Instance.AddBoughtSkillId(getSkills().Stimpack.Id);

        savePlayerData();

        SWRVE.SetPushNotificationsEnabledState();
    }

    /// <summary>
    /// These Google Play flags pass straight through to the profile and do not save on their own.
    /// </summary>
    public bool GetFirstGooglePlayLoginAsked()
    {
        return _playerData.FirstGooglePlayLoginAsked;
    }

    public void SetFirstGooglePlayLoginAsked(bool arg)
    {
        _playerData.FirstGooglePlayLoginAsked = arg;
    }

    public bool GetDoNotAutomaticallyAuthGooglePlay()
    {
        return _playerData.DoNotAutomaticallyAuthGooglePlay;
    }

    public void SetDoNotAutomaticallyAuthGooglePlay(bool arg)
    {
        _playerData.DoNotAutomaticallyAuthGooglePlay = arg;
    }

    public void SetUserCancelledAutoAuthGooglePlay(bool arg)
    {
        _playerData.UserCancelledAutoAuthGooglePlay = arg;
    }

    public bool GetUserCancelledAutoAuthGooglePlay()
    {
        return _playerData.UserCancelledAutoAuthGooglePlay;
    }

    #endregion

    #region Live Event Chests

    /// <summary>
    /// Counter for the live-event chest, raised by one per call and reset to 0.
    /// </summary>
    public int getLiveEventChestLevel()
    {
        return _playerData.liveEventChestLevel;
    }

    public void increaseLiveEventChestLevel()
    {
        _playerData.liveEventChestLevel += 1;
    }

    public void resetLiveEventChestLevel()
    {
        _playerData.liveEventChestLevel = 0;
    }

    #endregion

    #region Currency

    /// <summary>
    /// Returns the balance of one key type; any other currency throws ArgumentOutOfRangeException.
    /// </summary>
    public int getKeys(GameCurrency keysType)
    {
        int keysValue = -1;
        switch (keysType)
        {
            case GameCurrency.KEYS_A:
                keysValue = _playerData.keysA;
                break;
            case GameCurrency.KEYS_B:
                keysValue = _playerData.keysB;
                break;
            case GameCurrency.KEYS_C:
                keysValue = _playerData.keysC;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(keysType), keysType,
                    "Only Key Types Allowed");
        }

        return keysValue;
    }

    public int getCoins()
    {
        return _playerData.coins;
    }

    public int getGems()
    {
        return _playerData.gems;
    }

    /// <summary>
    /// Battle pass state is kept in the profile's serializable dictionary wrapper keyed by int
    /// index.
    /// </summary>
    public SavedBattlePassDataDictionary GetBattlePassData()
    {
        return _playerData.BattlePassData;
    }

    public int GetBattlePassDataIndex()
    {
        return _playerData.BattlePassDataIndex;
    }

    public void SetBattlePassDataIndex(int newIndex)
    {
        _playerData.BattlePassDataIndex = newIndex;
    }

    public bool GetBattlePassVip()
    {
        return _playerData.BattlePassVip;
    }

    public void SetBattlePassVip(bool newValue)
    {
        _playerData.BattlePassVip = newValue;
    }

    /// <summary>
    /// Streak counters for three-star missions and daily-event wins; increment adds one and reset
    /// sets 0.
    /// </summary>
    public int GetConsequentThreeStarsMissionsCount()
    {
        return _playerData.consequentThreeStarsMissionsCount;
    }

    public void IncreaseConsequentThreeStarsMissionsCount()
    {
        _playerData.consequentThreeStarsMissionsCount += 1;
    }

    public void ResetConsequentThreeStarsMissionsCount()
    {
        _playerData.consequentThreeStarsMissionsCount = 0;
    }

    public int GetConsequentDailyEventWinCount()
    {
        return _playerData.consequentDailyEventWinCount;
    }

    public void IncreaseConsequentDailyEventWinCount()
    {
        _playerData.consequentDailyEventWinCount += 1;
    }

    public void ResetConsequentDailyEventWinCount()
    {
        _playerData.consequentDailyEventWinCount = 0;
    }

    public long GetConsequentDailyEventWinLastDateCheck()
    {
        return _playerData.consequentDailyEventWinLastDateCheck;
    }

    /// <summary>
    /// Stores the timestamp and returns the same value it stored.
    /// </summary>
    public long SetConsequentDailyEventWinLastDateCheck(long valueToSet)
    {
        return _playerData.consequentDailyEventWinLastDateCheck = valueToSet;
    }

    /// <summary>
    /// Inserts or replaces the entry for idx.
    /// </summary>
    public void SetBattlePassData(int idx, SavedBattlePassData battlePassDataToSave)
    {
        if (_playerData.BattlePassData.dictionary.ContainsKey(idx))
        {
            _playerData.BattlePassData.dictionary[idx] = battlePassDataToSave;
        }
        else
        {
            _playerData.BattlePassData.dictionary.Add(idx, battlePassDataToSave);
        }
    }

    public void ClearBattlePassData()
    {
        _playerData.BattlePassData.dictionary.Clear();
    }

    /// <summary>
    /// Coins-doubler timing values are stored as given; interpretation happens in the callers.
    /// </summary>
    public long GetCoinsDoublerLastSectorStartTimestamp()
    {
        return _playerData.coinsDoublerLastSectorStartTimestamp;
    }

    public void SetCoinsDoublerLastSectorStartTimestamp(long newTimestamp)
    {
        _playerData.coinsDoublerLastSectorStartTimestamp = newTimestamp;
    }

    public int GetCoinsDoublerDoublingExtraTime()
    {
        return _playerData.coinsDoublerDoublingExtraTime;
    }

    public void SetCoinsDoublerDoublingExtraTime(int seconds)
    {
        _playerData.coinsDoublerDoublingExtraTime = seconds;
    }

    public int getUsableRevives()
    {
        return _playerData.revivesToUse;
    }
    
    public int GetHunterPoints()
    {
        return _playerData.hunterPoints;
    }

    public int GetCurrentHunterGoalIndex()
    {
        return _playerData.currentHunterGoalIndex;
    }

    /// <summary>
    /// Stores the goal index and always raises onHunterPointsGoalChanged with it, even when the
    /// value did not change.
    /// </summary>
    public void SetCurrentHunterGoalIndex(int value)
    {
        _playerData.currentHunterGoalIndex = value;
        onHunterPointsGoalChanged?.Invoke(value);
    }

    public List<FreeChestData> GetFreeChests()
    {
        return _playerData.freeChests;
    }

    public SubscriptionData GetClaimSubscriptionData()
    {
        return _playerData.subscriptionData;
    }

    public void SetSubscriptionData(SubscriptionData newSubscriptionData)
    {
        _playerData.subscriptionData = newSubscriptionData;
    }

    public int GetEventTrophies()
    {
        return _playerData.eventTrophies;
    }

    /// <summary>
    /// True when at least one chest is unopened and its remaining time has reached 0 or below.
    /// </summary>
    public bool IsFreeChestAvailable()
    {
        return GetFreeChests().Any(fc => !fc.isOpened && fc.GetRemainingTime() <= 0);
    }

    /// <summary>
    /// Smallest positive remaining time among unopened chests, or 0 when none is waiting. Remaining
    /// times 300, 0 and 120 give 120; a chest with 0 left is ready and ignored here.
    /// </summary>
    public int GetClosestFreeChestInSeconds()
    {
        int timeSeconds = 0;
        foreach (FreeChestData fc in GetFreeChests())
        {
            long remainingTimeSeconds = fc.GetRemainingTime();
            if (!fc.isOpened && remainingTimeSeconds > 0)
            {
                if (remainingTimeSeconds < timeSeconds || timeSeconds <= 0)
                {
                    timeSeconds = (int)remainingTimeSeconds;
                }
            }
        }

        return timeSeconds;
    }
    
    public int GetTotalFreeChests()
    {
        return _playerData.totalFreeChests;
    }
    
    public void IncreaseTotalFreeChests()
    {
        _playerData.totalFreeChests += 1;
    }
    
    public void ResetTotalFreeChests()
    {
        _playerData.totalFreeChests = 0;
    }
    #endregion
    

    #region Skills

    /// <summary>
    /// Returns the profile's own array, so writes into it change the saved loadout.
    /// </summary>
    public EquipmentIds[] getActiveSkills()
    {
        return _playerData.equippedActiveSkills;
    }

    public void setActiveSkill(int index, EquipmentIds id)
    {
        _playerData.equippedActiveSkills[index] = id;
    }

    public CharacterIds getSelectedCharacterId()
    {
        return _playerData.selectedCharacterId;
    }

    /// <summary>
    /// Raises SelectedCharacterChanged only when the character actually changes.
    /// </summary>
    public void setSelectedCharacterId(CharacterIds characterId)
    {
        if (_playerData.selectedCharacterId != characterId)
        {
            _playerData.selectedCharacterId = characterId;
            if (SelectedCharacterChanged != null)
            {
                SelectedCharacterChanged(characterId);
            }
        }

        // Runs on every call: when the character's skill reports IsLocked, its id is added to the
        // bought list.
        Skill characterSkill = ListConfig<CharacterSpecs, CharacterIds>.getSpecs(characterId).CharacterSkill;
        if (characterSkill.IsLocked())
        {
            AddBoughtSkillId(characterSkill.Id);
        }
    }

    public Skill getSelectedCharacterSkill()
    {
        return ListConfig<CharacterSpecs, CharacterIds>.getSpecs(_playerData.selectedCharacterId).CharacterSkill;
    }

    #endregion

    /// <summary>
    /// Stores the flags, pushes both volumes and both mute states to the mixer, notifies
    /// AudioManager and flags a save.
    /// </summary>
    public void setSoundOptions(bool sound, bool music)
    {
        _playerData.soundEnabled = sound;
        _playerData.musicEnabled = music;
        AudioMixerRef.SetFloat("SfxVolume", AudioManager.Instance.FloatToDb(GetSfxVolume(), 20));
        AudioMixerRef.SetFloat("MsxVolume", AudioManager.Instance.FloatToDb(GetMsxVolume(), 30));
        AudioMixerRef.SetFloat("MuteMsx", AudioManager.Instance.FloatToDb(_playerData.musicEnabled ? 1 : 0, 30));
        AudioMixerRef.SetFloat("MuteSfx", AudioManager.Instance.FloatToDb(_playerData.soundEnabled ? 1 : 0, 30));
        AudioManager.Instance.settingsChanged();
        savePlayerData();
    }

    public bool isSoundEnabled()
    {
        return _playerData.soundEnabled;
    }

    public bool isMusicEnabled()
    {
        return _playerData.musicEnabled;
    }

    public ControlsType getControlsType()
    {
        return _playerData.controlsType;
    }

    /// <summary>
    /// Saves the choice and, when an IngameActionPanel object exists in the scene, refreshes its
    /// layout at once.
    /// </summary>
    public void setControlsType(ControlsType controlsType)
    {
        _playerData.controlsType = controlsType;
        savePlayerData();
        var ingameActionPanel = GameObject.Find("IngameActionPanel");
        if (ingameActionPanel)
        {
            ingameActionPanel.GetComponent<IngameActionPanel>().updateLayout();
        }
    }

    /// <summary>
    /// Adds cards to a token bucket by name, creating it if absent, then raises TokensAdded.
    /// </summary>
    public void addTokens(string name, int count = 1)
    {
        increasePlayerLevelItemValue(_playerData.tokens, name, count);

        if (TokensAdded != null)
            TokensAdded();
    }

    /// <summary>
    /// Sends one analytics event mapping each skill id to "empty" when locked, otherwise
    /// "upgradable" or "non_upgradable", plus the next mission number as topMission.
    /// </summary>
    public void SendSkillStatusEvent()
    {
        SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
        foreach (KeyValuePair<string, Skill> skill in _pioneerSkills.SkillsDictionary)
        {
            Skill s = skill.Value;
            string description = "empty";
            if (!s.IsLocked())
            {
                description = s.CanSkillBeUpgraded() ? "upgradable" : "non_upgradable";
            }

            eventBuilder.AddParam(s.Id, description);
        }

        eventBuilder.AddParam("topMission", getHighestCompletedLevel() + 1);
        SWRVE.SendEvent("cards.current", eventBuilder);
    }

    public int getTokenCount(string name)
    {
        return getPlayerLevelItemValue(_playerData.tokens, name);
    }

    /// <summary>
    /// Returns the COMMON rarity price list for every token name.
    /// </summary>
    public RaritySpecs getPriceListForToken(string name)
    {
        return ListConfig<RaritySpecs, RarityIds>.getSpecs(RarityIds.COMMON);
    }

    /// <summary>
    /// First level whose required token total exceeds the player's count. With requirements 0, 10,
    /// 30 and 15 tokens the result is 2; having enough for all levels returns the table length.
    /// </summary>
    public int getAllowedItemLevel(string name)
    {
        var priceList = Instance.getPriceListForToken(name);
        var tokenCount = getTokenCount(name);
        for (var i = 0; i < priceList.CardsRequiredForLevel.Length; ++i)
            if (tokenCount < priceList.getRequiredTokensAtLevel(i))
                return i;
        return priceList.CardsRequiredForLevel.Length;
    }

    /// <summary>
    /// Player level the cached coin frequencies were computed for; -1 forces the first computation.
    /// </summary>
    int getCoinsValueFrequencies_cachedPlayerLevel = -1;

    /// <summary>
    /// Picks the last entry whose PlayerLevel is at or below the player's level. Entries at 1, 5
    /// and 10 give the level-5 entry for a level-7 player; below the first entry a default instance
    /// is returned.
    /// </summary>
    public CoinsValueAtPlayerLevel getCoinsValueFrequencies()
    {
        int playerLevel = getPlayerLevel();
        // Recomputed only when the player level changes, so edits to coinsValueAtPlayerLevels are
        // seen after the next level change.
        if (playerLevel == getCoinsValueFrequencies_cachedPlayerLevel)
            return getCoinsValueFrequencies_cachedValue;

        CoinsValueAtPlayerLevel result = new CoinsValueAtPlayerLevel();
        for (int i = 0; i < coinsValueAtPlayerLevels.Count; i++)
        {
            if (playerLevel < coinsValueAtPlayerLevels[i].PlayerLevel)
                break;
            result = coinsValueAtPlayerLevels[i];
        }

        getCoinsValueFrequencies_cachedPlayerLevel = playerLevel;
        getCoinsValueFrequencies_cachedValue = result;
        return result;
    }

    /// <summary>
    /// Value returned while the cached player level still matches.
    /// </summary>
    private CoinsValueAtPlayerLevel getCoinsValueFrequencies_cachedValue;

    public void countAttackButtonUse()
    {
        _sessionData.attackButtonUse += 1;
    }

    public int getAttackButtonUse()
    {
        return _sessionData.attackButtonUse;
    }

    /// <summary>
    /// Replaces the session's mission without resetting other session state.
    /// </summary>
    public void SetCustomMission(Mission mission)
    {
        _sessionData.mission = mission;
    }

    /// <summary>
    /// Mission-based setup used by the city map: seeds Random from the mission id, resets the
    /// session and installs difficulty multipliers for this mission.
    /// </summary>
    public void setSessionDataForLevel(Mission mission, Tournament tournament = null)
    {
        // Hashing the mission id makes every run of the same mission use the same random sequence.
        Random.InitState(Animator.StringToHash(mission.id));
        // Clears all multiplier dictionaries, so the four adds below leave one entry each, keyed
        // by this component's hash code.
        clearSessionData();
        _sessionData.levelReturnState = LevelEndState.STATE_FAILED;
        _sessionData.mission = mission;

        // The count of completed missions is the difficulty input: each curve is evaluated at it
        // and it is also stored as the session difficulty.
        int missionCount = Instance.GetCompleteMissionCount();
        switch (mission.MissionType)
        {
            case MissionType.Campaign:
                ObvaTixGameConfigs.mode = GameMode.CAMPAIGN;
                addOrChangeDifficultyMultiplier(MultiplierType.EnemyHealth, GetHashCode(),
                    _galaxyCampaign.EasyModeMultipliers.EnemyHealthMultiplier.Evaluate(
                        missionCount));
                addOrChangeDifficultyMultiplier(MultiplierType.EliteEnemyHealth, GetHashCode(),
                    _galaxyCampaign.EasyModeMultipliers.EliteEnemyHealthMultiplier
                        .Evaluate(missionCount));
                addOrChangeDifficultyMultiplier(MultiplierType.EnemyDamage, GetHashCode(),
                    _galaxyCampaign.EasyModeMultipliers.EnemyDamageMultiplier.Evaluate(missionCount));
                addOrChangeDifficultyMultiplier(MultiplierType.EliteEnemyDamage, GetHashCode(),
                    _galaxyCampaign.EasyModeMultipliers.EliteEnemyDamageMultiplier
                        .Evaluate(missionCount));
                break;
            case MissionType.LiveEvent:
                setMultipliersForLiveEvent(tournament);
                break;
            default:
                // Any mission type other than Campaign or LiveEvent throws.
                throw new ArgumentOutOfRangeException();
        }

        _sessionData.difficultyLevel = missionCount;
        // This flag steers mission-based branches elsewhere, for example in getSessionLevelSeed,
        // recordObjectiveComplete and getCurrentChapterNumber.
        _sessionData.startedByCityMap = true;
    }

    /// <summary>
    /// Level-index setup: seeds Random from the index, resets the session and scales the campaign
    /// curves by remote factors and two remote curves.
    /// </summary>
    public void setSessionDataForLevel(int levelIndex, Mission mission, Tournament tournament = null)
    {
        Random.InitState(levelIndex);
        clearSessionData();
        _sessionData.activeLevel = levelIndex;
        _sessionData.levelReturnState = LevelEndState.STATE_FAILED;
        _sessionData.mission = mission;

        // The default strings describe flat curves of 1 from index 0 to 10000, so without remote
        // values the curves change nothing.
        string healthCurveString =
            SWRVE.GetResourceAttribute<string>("Campaign", "HealthCurve", "[0-1][10000-1]");
        string damageCurveString =
            SWRVE.GetResourceAttribute<string>("Campaign", "DamageCurve", "[0-1][10000-1]");

        AnimationCurve healthCurve = getAnimationCurveFromSwrveString(healthCurveString);
        AnimationCurve damageCurve = getAnimationCurveFromSwrveString(damageCurveString);


        // getSessionLevel returns the levelIndex stored above, so both curves are evaluated at
        // this level.
        float healthCurveEval = healthCurve.Evaluate(getSessionLevel());
        float damageCurveEval = damageCurve.Evaluate(getSessionLevel());

        switch (mission.MissionType)
        {
            case MissionType.Campaign:
                ObvaTixGameConfigs.mode = GameMode.CAMPAIGN;

                // Normal enemies multiply three factors, for example 1.2 × 1 × 1 = 1.2; the elite
                // versions below skip the health and damage curves.
                float enemyHealthMultiplier =
                    _galaxyCampaign.EasyModeMultipliers.EnemyHealthMultiplier.Evaluate(getSessionLevel()) *
                    SWRVE.GetResourceAttribute<float>("Campaign", "EnemyHealthMultiplier", 1) * healthCurveEval;
                float eliteEnemyHealthMultiplier =
                    _galaxyCampaign.EasyModeMultipliers.EliteEnemyHealthMultiplier.Evaluate(getSessionLevel()) *
                    SWRVE.GetResourceAttribute<float>("Campaign", "EliteEnemyHealthMultiplier", 1);
                float enemyDamageMultiplier =
                    _galaxyCampaign.EasyModeMultipliers.EnemyDamageMultiplier.Evaluate(getSessionLevel()) *
                    SWRVE.GetResourceAttribute<float>("Campaign", "EnemyDamageMultiplier", 1) * damageCurveEval;
                float eliteEnemyDamageMultiplier =
                    _galaxyCampaign.EasyModeMultipliers.EliteEnemyDamageMultiplier.Evaluate(getSessionLevel()) *
                    SWRVE.GetResourceAttribute<float>("Campaign", "EliteEnemyDamageMultiplier", 1);

                addOrChangeDifficultyMultiplier(MultiplierType.EnemyHealth, GetHashCode(), enemyHealthMultiplier);
                addOrChangeDifficultyMultiplier(MultiplierType.EliteEnemyHealth, GetHashCode(),
                    eliteEnemyHealthMultiplier);
                addOrChangeDifficultyMultiplier(MultiplierType.EnemyDamage, GetHashCode(), enemyDamageMultiplier);
                addOrChangeDifficultyMultiplier(MultiplierType.EliteEnemyDamage, GetHashCode(),
                    eliteEnemyDamageMultiplier);
                break;
            case MissionType.LiveEvent:
                setMultipliersForLiveEvent(tournament);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // For this path the difficulty is the level index rather than a completed-mission count.
        _sessionData.difficultyLevel = levelIndex;
    }

    /// <summary>
    /// Parses "[index-ratio]" pairs into curve keys: "[0-1][10000-1]" is stripped to
    /// "0-1]10000-1]", split on ']' into "0-1", "10000-1" and an empty tail, which yields keys
    /// (0,1) and (10000,1).
    /// </summary>
    private AnimationCurve getAnimationCurveFromSwrveString(string swrveString)
    {
        AnimationCurve animationCurve = new AnimationCurve();

        string[] indexRatioCurveString = swrveString.Trim().Replace(" ", "").Replace("[", "").Split(']');

        for (int curveIndex = 0; curveIndex < indexRatioCurveString.Length; curveIndex++)
        {
            if (!string.IsNullOrEmpty(indexRatioCurveString[curveIndex]))
            {
                // Splitting on '-' means a pair cannot hold a negative number, and a non-empty
                // segment without a dash throws on indexRatio[1].
                string[] indexRatio = indexRatioCurveString[curveIndex].Split('-');

                int index;
                bool indexOperationSucceed = int.TryParse(indexRatio[0], out index);

                float ratio;
                // Invariant culture lets "1.5" parse the same way whatever the device locale is.
                bool ratioOperationSucceed = float.TryParse(indexRatio[1], NumberStyles.Float, CultureInfo.InvariantCulture, out ratio);

                // A pair whose index or ratio fails to parse is skipped instead of adding a key.
                if (indexOperationSucceed && ratioOperationSucceed)
                {
                    animationCurve.AddKey(index, ratio);
                }
            }
        }

        return animationCurve;
    }

    /// <summary>
    /// Allows to start given campaign mission. Used in sector map (city tile) view and debug menu.
    /// </summary>
    /// <param name="config">Mission configuration to start</param>
    /// <param name="missionIndex">Local, not showed globally, unique index of the mission</param>
    public void setCampaignSession(CampaignMissionConfig config, int missionIndex)
    {
        // Builds a campaign Mission from a config and starts a level-index session with it.
        Mission mission = new Mission();
        mission.MissionType = MissionType.Campaign;
        // The star conditions are copied into a new list, so edits to the mission's list do not
        // reach the shared config.
        mission.StarsConditionsList = config.starConditions != null
            ? new List<StarCondition>(config.starConditions)
            : new List<StarCondition>();
        mission.EasyModeWeights = new WeightedEnemy[1];
        mission.EasyModeWeights[0].EnemyId = EnemyIds.ENEMY_ZOMBIE_PLAIN;
        mission.EasyModeWeights[0].Weight = 1;
        mission.NewCampaignDropBoxes = config.CampaignDropBoxes;
        mission.JoystickMoveAngle = config.JoystickMoveAngle;

        // The level file path is set after this call because setSessionDataForLevel resets the
        // session data and would clear it.
        setSessionDataForLevel(missionIndex, mission);
        _sessionData.levelFilePath = config.levelFilename;
    }

    public string getSessionLevelFilePath()
    {
        return _sessionData.levelFilePath;
    }

    public void setTournamentEndTimestamp(long timestamp)
    {
        _playerData.tournamentEndTimestamp = timestamp;
    }

    public void setLiveEventEndTimestamp(long timestamp)
    {
        _playerData.liveEventEndTimestamp = timestamp;
    }

    public long getLiveEventEndTimestamp()
    {
        return _playerData.liveEventEndTimestamp;
    }

    /// <summary>
    /// Updates the progress of the record with this tournament id, or appends a new record when
    /// none exists.
    /// </summary>
    public void setTournamentProgress(int tournamentId, int progress)
    {
        for (int i = 0; i < _playerData.tournamentProgress.Count; i++)
        {
            if (_playerData.tournamentProgress[i].tournamentId == tournamentId)
            {
                _playerData.tournamentProgress[i].progress = progress;
                return;
            }
        }

        _playerData.tournamentProgress.Add(new TournamentProgress(tournamentId, progress, 0, -1));
    }

    /// <summary>
    /// Returns -1 when no record exists for the id.
    /// </summary>
    public int getTournamentProgress(int tournamentId)
    {
        for (int i = 0; i < _playerData.tournamentProgress.Count; i++)
        {
            if (_playerData.tournamentProgress[i].tournamentId == tournamentId)
            {
                return _playerData.tournamentProgress[i].progress;
            }
        }

        return -1;
    }

    public void setTournamentMapLayout(TournamentMapLayout mapLayout)
    {
        _playerData.tournamentMapLayout = mapLayout;
    }

    public TournamentMapLayout getTournamentMapLayout()
    {
        return _playerData.tournamentMapLayout;
    }

    /// <summary>
    /// The score slot depends on the current game mode: Endless writes highscore2, Practice writes
    /// highscore3, and any other mode writes highscore. A missing record is appended.
    /// </summary>
    public void setTournamentHighScore(int tournamentId, int highscore)
    {
        foreach (TournamentProgress tournamentProgress in _playerData.tournamentProgress)
        {
            if (tournamentProgress.tournamentId == tournamentId)
            {
                if (ObvaTixGameConfigs.mode == GameMode.EndlessMode)
                {
                    tournamentProgress.highscore2 = highscore;
                }
                else if (ObvaTixGameConfigs.mode == GameMode.PracticeMode)
                {
                    tournamentProgress.highscore3 = highscore;
                }
                else
                {
                    tournamentProgress.highscore = highscore;
                }

                return;
            }
        }

        _playerData.tournamentProgress.Add(new TournamentProgress(tournamentId, 0, highscore, -1));
    }

    /// <summary>
    /// Reads the same mode-dependent slot as the setter, so both must run under the same
    /// ObvaTixGameConfigs.mode; -1 when no record exists.
    /// </summary>
    public int getTournamentHighScore(int tournamentId)
    {
        foreach (TournamentProgress tournamentProgress in _playerData.tournamentProgress)
        {
            if (tournamentProgress.tournamentId == tournamentId)
            {
                if (ObvaTixGameConfigs.mode == GameMode.EndlessMode)
                {
                    return tournamentProgress.highscore2;
                }

                if (ObvaTixGameConfigs.mode == GameMode.PracticeMode)
                {
                    return tournamentProgress.highscore3;
                }

                return tournamentProgress.highscore;
            }
        }

        return -1;
    }

    /// <summary>
    /// Updates the leaderboard position of an existing record or appends a new record holding it.
    /// </summary>
    public void setTournamentLeaderboardPosition(int tournamentId, int leaderboardPosition)
    {
        for (int i = 0; i < _playerData.tournamentProgress.Count; i++)
        {
            if (_playerData.tournamentProgress[i].tournamentId == tournamentId)
            {
                _playerData.tournamentProgress[i].leaderboardPosition = leaderboardPosition;
                return;
            }
        }

        _playerData.tournamentProgress.Add(new TournamentProgress(tournamentId, 0, 0, leaderboardPosition));

    }

    public int getTournamentLeaderboardPosition(int tournamentId)
    {
        for (int i = 0; i < _playerData.tournamentProgress.Count; i++)
        {
            if (_playerData.tournamentProgress[i].tournamentId == tournamentId)
            {
                return _playerData.tournamentProgress[i].leaderboardPosition;
            }
        }

        return -1;
    }

    public void clearTournamentsProgress()
    {
        _playerData.tournamentProgress.Clear();
    }

    public long getTournamentEndTimestamp()
    {
        return _playerData.tournamentEndTimestamp;
    }

    public long getLiveEventNotificationTimestamp()
    {
        return _playerData.liveEventNotificationTimestamp;
    }

    public void setLiveEventNotificationTimestamp(long notificationTimestamp)
    {
        _playerData.liveEventNotificationTimestamp = notificationTimestamp;
    }

    /// <summary>
    /// Leagues are keyed by the game mode's enum name; a mode never stored counts as league 0.
    /// </summary>
    public int getTournamentLeagueIndex(TournamentGameMode gameMode)
    {
        string gameModeString = gameMode.ToString();
        if (_playerData.currentLeagues.dictionary.ContainsKey(gameModeString))
        {
            return _playerData.currentLeagues.dictionary[gameModeString];
        }

        return 0;
    }

    /// <summary>
    /// Highest league over all modes, 0 when nothing is stored.
    /// </summary>
    public int getHighestTournamentLeagueIndex()
    {
        int index = 0;
        foreach (KeyValuePair<string, int> entry in _playerData.currentLeagues.dictionary)
        {
            if (entry.Value > index)
            {
                index = entry.Value;
            }
        }

        return index;
    }

    /// <summary>
    /// Inserts or updates the league, then raises TournamentLeagueReached on every call, even when
    /// the index did not change.
    /// </summary>
    public void setTournamentLeagueIndex(TournamentGameMode gameMode, int leagueIndex)
    {
        string gameModeString = gameMode.ToString();
        if (!_playerData.currentLeagues.dictionary.ContainsKey(gameModeString))
        {
            _playerData.currentLeagues.dictionary.Add(gameModeString, leagueIndex);
        }
        else
        {
            _playerData.currentLeagues.dictionary[gameModeString] = leagueIndex;
        }

        if (TournamentLeagueReached != null)
        {
            TournamentLeagueReached(leagueIndex);
        }
    }

    #region Live Event

    /// <summary>
    /// A session counts as a live event whenever a tournament object has been set on it.
    /// </summary>
    public bool isLiveEventSession()
    {
        return _sessionData.tournament != null;
    }

    public Tournament getSessionTournament()
    {
        return _sessionData.tournament;
    }

    public void setSessionLiveEvent(Tournament tournament)
    {
        _sessionData.tournament = tournament;
    }

    #endregion

    /// <summary>
    /// Sets up the very first mission, gives the default loadout, applies the remote tutorial
    /// skips, flags a save and switches to the Game scene.
    /// </summary>
    public void startFirstLevel()
    {
        // The remote NewCampaignOn flag, default true, picks the first mission of the first zone;
        // otherwise the older campaign's first mission starts at index 0.
        if (SWRVE.GetResourceAttribute<bool>("Features", "NewCampaignOn", true))
        {
            setCampaignSession(campaignConfig.zones[0].missions[0], 0);
        }
        else
        {
            setSessionDataForLevel(0, getCampaign().GetFirstMission());
        }

        setActiveSkill(0, EquipmentIds.GRENADE);
        setActiveSkill(1, EquipmentIds.TURRET);
        setActiveSkill(2, EquipmentIds.HEALTH_PACK);
        setActiveSkill(3, EquipmentIds.MINEFIELD);
        setActiveSkill(4, EquipmentIds.ORBITAL_STRIKE);
        setActiveSkill(5, EquipmentIds.STIMPACK);
        // Seven skills are recorded as bought: the six gear skills plus the assault rifle.
        Instance.AddBoughtSkillId(getSkills().CharacterAssaultRifle.Id);
        Instance.AddBoughtSkillId(getSkills().Grenade.Id);
        Instance.AddBoughtSkillId(getSkills().HealthPack.Id);
        Instance.AddBoughtSkillId(getSkills().Turret.Id);
        Instance.AddBoughtSkillId(getSkills().Minefield.Id);
        Instance.AddBoughtSkillId(getSkills().OrbitalStrike.Id);
        Instance.AddBoughtSkillId(getSkills().Stimpack.Id);

        if (swrveSkipBasicTutorial)
        {
            setActiveSkill(2, EquipmentIds.HEALTH_PACK);
            skipBasicTutorial();
        }

        if (swrveSkipExtraTutorial)
        {
            skipExtraTutorial();
        }

        // Flagged before the transition call; the write itself happens in LateUpdate.
        savePlayerData();

        TransitionManager.Instance.transitionTo("Game");
    }

    void skipBasicTutorial()
    {
        tutorialFirstGameplayCompleted = true;
        tutorialMedkitGameplayCompleted = true;
        tutorialAbilityUpgradeCompleted = true;
        tutorialGearUpgradeCompleted = true;
        tutorialDailyRewardsCompleted = true;
    }

    private void skipExtraTutorial()
    {
        tutorialMinefieldEquipCompleted = true;
        tutorialLiveEventsCompleted = true;
        tutorialLiveEventsPart1Completed = true;
        tutorialLiveEventsPart2Completed = true;
    }

    /// <summary>
    /// "Game" is chosen only when no level has been completed and the basic tutorial is unfinished;
    /// any other player starts at "MainMenu".
    /// </summary>
    public string getStartingSceneName()
    {
        if (Instance.getHighestCompletedLevel() < 0 && !Instance.isTutorialCompleted())
        {
            return "Game";
        }
        else
        {
            return "MainMenu";
        }
    }

    public Vector2 getSessionMapSize()
    {
        return _sessionData.mapSize;
    }

    /// <summary>
    /// Every use raises the lifetime counter, but only slots 0 to 2 have per-session counters;
    /// other indices change no session count.
    /// </summary>
    public void recordItemUsed(int skillIndex)
    {
        _playerData.usedItems++;
        switch (skillIndex)
        {
            case 0:
                _sessionData.skillIndex0ButtomUse++;
                break;

            case 1:
                _sessionData.skillIndex1ButtomUse++;
                break;

            case 2:
                _sessionData.skillIndex2ButtomUse++;
                break;
        }
    }

    /// <summary>
    /// Session uses of slots 0 to 2; any other index returns 0.
    /// </summary>
    public int getItemUsed(int skillIndex)
    {
        switch (skillIndex)
        {
            case 0:
                return _sessionData.skillIndex0ButtomUse;
            case 1:
                return _sessionData.skillIndex1ButtomUse;
            case 2:
                return _sessionData.skillIndex2ButtomUse;
        }

        return 0;
    }

    /// <summary>
    /// One-way flag: after the first robot death in a session, isWithoutRobotDeath stays false
    /// until the session is reset.
    /// </summary>
    public void recordRobotDeath()
    {
        if (_sessionData.withoutRobotDeath)
            _sessionData.withoutRobotDeath = false;
    }

    public bool isWithoutRobotDeath()
    {
        return _sessionData.withoutRobotDeath;
    }

    /// <summary>
    /// Counts the revive for this session and raises PlayerRevived.
    /// </summary>
    public void recordRevive()
    {
        _sessionData.revives++;
        if (PlayerRevived != null)
        {
            PlayerRevived();
        }
    }

    public int getRevives()
    {
        return _sessionData.revives;
    }

    /// <summary>
    /// One-way flag for the session, cleared on the first gun shot.
    /// </summary>
    public void recordShootFromGun()
    {
        if (_sessionData.withoutShootingFromGun)
            _sessionData.withoutShootingFromGun = false;
    }

    public bool isWithoutShootingFromGun()
    {
        return _sessionData.withoutShootingFromGun;
    }

    public void recordDeath()
    {
        _playerData.totalDeaths++;
    }

    public int getTotalDeaths()
    {
        return _playerData.totalDeaths;
    }
    
    public void NotEnoughCurrencyPopupClosedWithAccept()
    {
        if (NotEnoughCurrencyPopupClosedWithAcceptAction != null)
        {
            NotEnoughCurrencyPopupClosedWithAcceptAction.Invoke();
        }
    }

    public void NotEnoughCurrencyPopupClosedWithCancel()
    {
        if (NotEnoughCurrencyPopupClosedWithCancelAction != null)
        {
            NotEnoughCurrencyPopupClosedWithCancelAction.Invoke();
        }
    }

    /// <summary>
    /// Adds or removes gems. Positive amounts also raise the lifetime total and may send an
    /// analytics event; the change event can be held back until a condition is met.
    /// </summary>
    public void addGems(int amount, string sourceWhere, bool sendCurrencyGivenEvent = true,
        Func<bool> actionFuncCondition = null, bool saveProfileAutomatically = true)
    {
        // Overflow guard: 2147483640 gems plus 10 would wrap below the current value, so the call
        // returns without changing anything or firing events.
        if (amount > 0 && _playerData.gems + amount < _playerData.gems)
        {
            return;
        }
        _playerData.gems += amount;
        // Negative amounts only lower the balance; they do not touch the lifetime total or send
        // analytics.
        if (amount > 0)
        {
            _playerData.totalGems += amount;
            if (sendCurrencyGivenEvent)
            {
                SWRVE.SendCurrencyGiven("HC",
                    amount,
                    sourceWhere,
                    getHighestCompletedLevel() + 1);
            }
        }

        // With a condition, the event is raised by a coroutine that waits until the condition
        // returns true; otherwise it is raised at once.
        if (GemsAmountChanged != null)
        {
            if (actionFuncCondition != null)
            {
                StartCoroutine(actionInvokeCoroutine(actionFuncCondition, GemsAmountChanged, amount));
            }
            else
            {
                GemsAmountChanged(amount);
            }
        }

        // Pass false to batch several grants and save once afterwards.
        if (saveProfileAutomatically)
        {
            savePlayerData();
        }
    }

    /// <summary>
    /// Checks the condition before each frame's wait; if it is already true when the coroutine
    /// starts, the action runs at once inside StartCoroutine. It stops if this component is
    /// destroyed.
    /// </summary>
    private static IEnumerator actionInvokeCoroutine<T>(Func<bool> actionFuncCondition, Action<T> actionToInvoke,
        T actionParam)
    {
        while (!actionFuncCondition())
        {
            yield return null;
        }

        actionToInvoke(actionParam);
    }

    /// <summary>
    /// The balance is clamped to 0..MaxRevives, remote default 5. With 4 revives, adding 3 stores
    /// 5, yet the event and analytics report the requested 3.
    /// </summary>
    public void AddUsableRevives(int amountToAdd)
    {
        if (amountToAdd > 0 && _playerData.revivesToUse + amountToAdd < _playerData.revivesToUse)
        {
            return;
        }

        int maxRevives = SWRVE.GetResourceAttribute("Subscription", "MaxRevives", 5);
        _playerData.revivesToUse = Mathf.Clamp(_playerData.revivesToUse + amountToAdd, 0, maxRevives);

        if (RevivesAmountChanged != null)
        {
            RevivesAmountChanged(amountToAdd);
        }

        SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
        eventBuilder.AddParam("amount", amountToAdd);
        eventBuilder.AddParam("current", _playerData.revivesToUse);
        SWRVE.SendEvent("revives.given", eventBuilder);
    }

    /// <summary>
    /// Never goes below 0, but the event reports -1 and analytics are sent even when the balance
    /// was already 0.
    /// </summary>
    public void SpendUsableRevive()
    {
        _playerData.revivesToUse = Mathf.Max(_playerData.revivesToUse - 1, 0);

        SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
        eventBuilder.AddParam("current", _playerData.revivesToUse);
        SWRVE.SendEvent("revives.use", eventBuilder);

        if (RevivesAmountChanged != null)
        {
            RevivesAmountChanged(-1);
        }
    }


    public void SetPlayerBloodVisible(bool state)
    {
        _playerData.PlayerBloodVisible = state;
    }

    public bool GetPlayerBloodVisible()
    {
        return _playerData.PlayerBloodVisible;
    }

    /// <summary>
    /// Stores a value clamped to 0..1; the mixer is only updated when setSoundOptions runs.
    /// </summary>
    public void SetMsxVolume(float amount)
    {
        _playerData.MsxVolume = Mathf.Clamp01(amount);
    }

    public float GetMsxVolume()
    {
        return _playerData.MsxVolume;
    }

    public void SetSfxVolume(float amount)
    {
        _playerData.SfxVolume = Mathf.Clamp01(amount);
    }

    public float GetSfxVolume()
    {
        return _playerData.SfxVolume;
    }

    /// <summary>
    /// Same rules as addGems, plus the amount is added to the session coin count and logged.
    /// </summary>
    public void addCoins(int amount, string sourceWhere, bool sendCurrencyGivenEvent = true,
        Func<bool> actionFuncCondition = null, bool saveProfileAutomatically = true)
    {
        if (amount > 0 && _playerData.coins + amount < _playerData.coins)
        {
            return;
        }

        Debug.LogWarning("addCoins " + amount);
        _playerData.coins += amount;
        if (amount > 0)
        {
            _playerData.totalCoins += amount;
            if (sendCurrencyGivenEvent)
            {
                SWRVE.SendCurrencyGiven("SC",
                    amount,
                    sourceWhere,
                    getHighestCompletedLevel() + 1);
            }
        }

        // Every call changes the session count, including negative amounts and grants made outside
        // a mission.
        _sessionData.collectedCoinCount += amount;
        if (CoinsAmountChanged != null)
        {
            if (actionFuncCondition != null)
            {
                StartCoroutine(actionInvokeCoroutine(actionFuncCondition, CoinsAmountChanged, amount));
            }
            else
            {
                CoinsAmountChanged(amount);
            }
        }

        if (saveProfileAutomatically)
        {
            savePlayerData();
        }
    }

    /// <summary>
    /// This guard has no amount &gt; 0 test, so a negative amount is rejected just like an
    /// overflowing one.
    /// </summary>
    public void addEventTrophies(int amount)
    {
        if (_playerData.eventTrophies + amount < _playerData.eventTrophies)
        {
            return;
        }

        _playerData.eventTrophies += amount;
        if (EventTrophiesAmountChanged != null)
        {
            EventTrophiesAmountChanged(amount);
        }
    }

    /// <summary>
    /// Shared body of addKeys: the key fields and the event field are passed by ref so one helper
    /// can update whichever key type was chosen and raise that type's own event.
    /// </summary>
    private void addKeysRefHelper(int amount, string sourceWhere, bool sendCurrencyGivenEvent, ref ObscuredInt keyVar,
        ref ObscuredInt totalKeyVar, ref Action<int> ActionVar,
        string SwrveCurrencyId, string SwrveItemId)
    {
        if (amount > 0 && keyVar + amount < keyVar)
        {
            return;
        }

        keyVar += amount;
        if (amount > 0)
        {
            totalKeyVar += amount;
            if (sendCurrencyGivenEvent)
            {
                SWRVE.SendCurrencyGiven(SwrveCurrencyId,
                    amount,
                    sourceWhere,
                    getHighestCompletedLevel() + 1);
            }
        }

        if (ActionVar != null)
        {
            ActionVar(amount);
        }
    }

    /// <summary>
    /// A currency that is not a key type does nothing here, whereas getKeys throws for it.
    /// </summary>
    public void addKeys(GameCurrency keyType, int amount, string sourceWhere, bool sendCurrencyGivenEvent = true)
    {
        switch (keyType)
        {
            case GameCurrency.KEYS_A:
                addKeysRefHelper(amount, sourceWhere, sendCurrencyGivenEvent, ref _playerData.keysA,
                    ref _playerData.totalkeysA, ref KeysAAmountChanged, "KEYSA", "KEYSA");
                break;
            case GameCurrency.KEYS_B:
                addKeysRefHelper(amount, sourceWhere, sendCurrencyGivenEvent, ref _playerData.keysB,
                    ref _playerData.totalkeysB, ref KeysBAmountChanged, "KEYSB", "KEYSB");
                break;
            case GameCurrency.KEYS_C:
                addKeysRefHelper(amount, sourceWhere, sendCurrencyGivenEvent, ref _playerData.keysC,
                    ref _playerData.totalkeysC, ref KeysCAmountChanged, "KEYSC", "KEYSC");
                break;
        }
    }

    /// <summary>
    /// Silently does nothing when no profile exists yet; unlike coins and gems, no save is flagged.
    /// </summary>
    public void addSpecialEventTickets(int amount, string sourceWhere, bool sendCurrencyGivenEvent = true,
        Func<bool> actionFuncCondition = null)
    {
        if (_playerData == null)
            return;

        if (amount > 0 && _playerData.specialEventTickets + amount < _playerData.specialEventTickets)
        {
            return;
        }

        _playerData.specialEventTickets += amount;
        if (amount > 0)
        {
            _playerData.totalSpecialEventTickets += amount;
            if (sendCurrencyGivenEvent)
            {
                SWRVE.SendCurrencyGiven("SPECIAL_EVENT_TICKETS",
                    amount,
                    sourceWhere,
                    getHighestCompletedLevel() + 1);
            }
        }

        if (SpecialEventTicketsAmountChanged != null)
        {
            if (actionFuncCondition != null)
            {
                StartCoroutine(actionInvokeCoroutine(actionFuncCondition, SpecialEventTicketsAmountChanged, amount));
            }
            else
            {
                SpecialEventTicketsAmountChanged(amount);
            }
        }
    }


    /// <summary>
    /// Subtracts unconditionally and reports -amount to listeners; no save is flagged here.
    /// </summary>
    public void spendGems(int amount)
    {
        _playerData.gems -= amount;
        if (GemsAmountChanged != null)
        {
            GemsAmountChanged(-amount);
        }
    }

    /// <summary>
    /// The event receives the positive amount spent, unlike spendGems and spendCoins, which pass
    /// -amount.
    /// </summary>
    public void spendSpecialEventTickets(int amount, Func<bool> actionFuncCondition = null)
    {
        _playerData.specialEventTickets -= amount;
        if (SpecialEventTicketsAmountChanged != null)
        {
            if (actionFuncCondition != null)
            {
                StartCoroutine(actionInvokeCoroutine(actionFuncCondition, SpecialEventTicketsAmountChanged, amount));
            }
            else
            {
                SpecialEventTicketsAmountChanged(amount);
            }
        }
    }

    /// <summary>
    /// Subtracts from the chosen key field and reports -amount through the matching event.
    /// </summary>
    private void spendKeysRefHelper(int amount, ref ObscuredInt keyVar, ref Action<int> ActionVar, string SwrveItemId)
    {
        keyVar -= amount;
        if (ActionVar != null)
        {
            ActionVar(-amount);
        }
    }

    public void spendKeys(GameCurrency keyType, int amount)
    {
        switch (keyType)
        {
            case GameCurrency.KEYS_A:
                spendKeysRefHelper(amount, ref _playerData.keysA, ref KeysAAmountChanged, "KEYSA");
                break;
            case GameCurrency.KEYS_B:
                spendKeysRefHelper(amount, ref _playerData.keysB, ref KeysBAmountChanged, "KEYSB");
                break;
            case GameCurrency.KEYS_C:
                spendKeysRefHelper(amount, ref _playerData.keysC, ref KeysCAmountChanged, "KEYSC");
                break;
        }
    }

    public void spendCoins(int amount)
    {
        _playerData.coins -= amount;
        if (CoinsAmountChanged != null)
        {
            CoinsAmountChanged(-amount);
        }
    }

    /// <summary>
    /// Only forwards the three shortfalls to the NotEnoughKeys listeners.
    /// </summary>
    public void NotEnoughKeysForUse(int lackOfKeysA, int lackOfKeysB, int lackOfKeysC)
    {
        if (NotEnoughKeys != null)
        {
            NotEnoughKeys(lackOfKeysA, lackOfKeysB, lackOfKeysC);
        }
    }

    public void notEnoughCoinsForPurchase(int lackOfCoins)
    {
        if (NotEnoughCoins != null)
        {
            NotEnoughCoins(lackOfCoins);
        }
    }

    public void notEnoughGemsForPurchase(int lackOfGems)
    {
        if (NotEnoughGems != null)
        {
            NotEnoughGems(lackOfGems);
        }
    }

    /// <summary>
    /// Gems spent over the profile's life: lifetime gains minus current balance, so 500 earned with
    /// 120 left gives 380.
    /// </summary>
    public int getSpendGems()
    {
        return _playerData.totalGems - _playerData.gems;
    }

    public int getSpendCoins()
    {
        return _playerData.totalCoins - _playerData.coins;
    }

    public int getSpendKeys(GameCurrency keyType)
    {
        int keyAmountValue = -1;
        switch (keyType)
        {
            case GameCurrency.KEYS_A:
                keyAmountValue = _playerData.totalkeysA - _playerData.keysA;
                break;
            case GameCurrency.KEYS_B:
                keyAmountValue = _playerData.totalkeysB - _playerData.keysB;
                break;
            case GameCurrency.KEYS_C:
                keyAmountValue = _playerData.totalkeysC - _playerData.keysC;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(keyType), keyType,
                    "Only Key Types Allowed");
        }

        return keyAmountValue;
    }

    public long getSpecialEventFreeTicketLastAdTime()
    {
        return _playerData.specialEventFreeTicketLastAdTime;
    }

    /// <summary>
    /// Stores the current system timestamp and returns it.
    /// </summary>
    public long noteSpecialEventFreeTicketLastAdTime()
    {
        return _playerData.specialEventFreeTicketLastAdTime = Utils.getSystemTimestamp();
    }

    public int getSpendSpecialEventTickets()
    {
        return _playerData.totalSpecialEventTickets - _playerData.specialEventTickets;
    }

    /// <summary>
    /// Returns 0 when no profile exists yet.
    /// </summary>
    public int getSpecialEventTickets()
    {
        if (_playerData != null)
        {
            return _playerData.specialEventTickets;
        }

        return 0;
    }

    /// <summary>
    /// Adds to the stored total and the session total; no event fires and no save is flagged.
    /// </summary>
    public void AddHunterPoints(int hunterPoints, string sourceWhere)
    {
        if (hunterPoints > 0 && _playerData.hunterPoints + hunterPoints < _playerData.hunterPoints)
        {
            return;
        }

        _playerData.hunterPoints += hunterPoints;

        _sessionData.collectedHunterPointsCount += hunterPoints;
    }

    public void increaseEarnedStars()
    {
        _sessionData.earnedStars += 1;
    }

    public int getEarnedStars()
    {
        return _sessionData.earnedStars;
    }

    /// <summary>
    /// Adds XP and levels up as many times as the total allows. From level 1 with 0 XP, adding 8000
    /// pays 3500 for level 2 and 4000 for level 3, leaving level 3 with 500 XP under the default
    /// table.
    /// </summary>
    public void addXp(int xp)
    {
        int oldLevel = getPlayerLevel();
        int nextLevelXP = GetExperienceToLevel(oldLevel + 1);
        int xpAfterAdd = _playerData.xpRest + xp;

        // Each level cost must be positive, otherwise this loop cannot finish.
        while (xpAfterAdd >= nextLevelXP)
        {
            _playerData.level += 1;
            xpAfterAdd -= nextLevelXP;
            nextLevelXP = GetExperienceToLevel(_playerData.level + 1);
            // The social manager is told about every level gained, one call per level.
            SocialManager.Instance.PlayerLevelUp(_playerData.level);
        }
        
        _playerData.xpRest = xpAfterAdd;
        // PlayerLevelChanged fires once, after all level-ups; PlayerXpChanged fires on every call.
        if (oldLevel != _playerData.level && PlayerLevelChanged != null)
        {
            PlayerLevelChanged();
        }

        if (PlayerXpChanged != null)
        {
            PlayerXpChanged();
        }
    }

    /// <summary>
    /// Sets the level directly with zero leftover XP; both events fire only if the level actually
    /// changed.
    /// </summary>
    public void setPlayerLevelDebug(int targetLevel)
    {
        int oldLevel = Instance.getPlayerLevel();

        _playerData.xpRest = 0;
        _playerData.level = targetLevel;

        if (oldLevel != targetLevel)

        {
            if (PlayerLevelChanged != null)
            {
                PlayerLevelChanged();
            }

            if (PlayerXpChanged != null)
            {
                PlayerXpChanged();
            }
        }
    }

    //返回存储时用的xp（返回值为0.5等）
    public float GetCurrentRankProgress()
    {
        // Fraction of the current level's cost already earned; level 3 with 500 XP gives 500 /
        // 4900 ≈ 0.10 under the default table.
        int oldLevel = getPlayerLevel();
        int nextLevelXP = GetExperienceToLevel(oldLevel + 1);

        return (float) getPlayerXp() / (float) nextLevelXP;
    }

    /// <summary>
    /// Cost of the level the player already holds, 0 for level 1.
    /// </summary>
    public int GetCurrentRankStartProgress()
    {
        int oldLevel = getPlayerLevel();
        return GetExperienceToLevel(oldLevel, -1);
    }

    /// <summary>
    /// Cost of the next level, the amount the current leftover XP is measured against.
    /// </summary>
    public int GetCurrentRankTargetProgress()
    {
        return GetExperienceToLevel(getPlayerLevel() + 1, -1);
    }
    /// <summary>
    /// Total XP earned: leftover XP plus the cost of every level already passed. Level 3 with 500
    /// leftover gives 500 + 3500 + 4000 = 8000.
    /// </summary>
    public int GetExperience()
    {
        int playerLevel = Instance.getPlayerLevel();
        int value = _playerData.xpRest;
        int lastExp = 0;
        if (playerLevel > 1)
        {
            for (int i = 0; i <= playerLevel - 2; i++)
            {
                if (i < _PlayerExperience.Length)
                {
                    value += _PlayerExperience[i];
                    lastExp = _PlayerExperience[i];
                }
                else
                {
                    lastExp = (int) (lastExp * _playerInfiniteExpAddon);
                    value += lastExp;
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Cost of reaching level from the level before it, as a difference of cumulative totals: level
    /// 3 gives 7500 − 3500 = 4000. Levels below 2 cost 0.
    /// </summary>
    public int GetExperienceToLevel(int level, int fromLevel = -1)
    {
        if (level < 2)
            return 0;

        int prevExp = GetExperienceOnLevel(level + fromLevel);
        int includePrevExp = GetExperienceOnLevel(level);

        return includePrevExp - prevExp;
    }

    /// <summary>
    /// Cumulative XP needed to reach level from level 1: level 2 is 3500, level 3 is 7500. Level 1
    /// or below runs no loop and gives 0.
    /// </summary>
    public int GetExperienceOnLevel(int level)
    {
        int minimalLevel = 2;
        int index = level - minimalLevel;
        int exp = 0;
        int lastExp = 0;
        for (int i = 0; i <= index; i++)
        {
            if (i < _PlayerExperience.Length)
            {
                exp += _PlayerExperience[i];
                lastExp = _PlayerExperience[i];
            }
            else
            {
                // Past the table, each level costs the previous cost times the growth factor,
                // truncated: after 42700 comes (int)(42700 × 1.05), about 44835.
                int inf = (int) (lastExp * _playerInfiniteExpAddon);
                exp += inf;
                lastExp = inf;
            }
        }

        return exp;
    }

    public int getPlayerProgressionClaimedLevelNumber()
    {
        return _playerData.progressionClaimedRankNumber;
    }

    public void increasePlayerProgressionClaimedLevelNumber()
    {
        _playerData.progressionClaimedRankNumber += 1;
    }

    public void setPlayerProgressionClaimedLevelNumber(int progressionRankNumber)
    {
        _playerData.progressionClaimedRankNumber = progressionRankNumber;
    }

    /// <summary>
    /// Remote setting with default 7; AreEventsUnlocked compares the player's level against it.
    /// </summary>
    public int GetMinimumLevelForEvents()
    {
        return SWRVE.GetResourceAttribute("Player", "minimumPlayerLevelForEvents", 7);
    }

    public bool AreEventsUnlocked()
    {
        return getPlayerLevel() >= GetMinimumLevelForEvents();
    }

    /// <summary>
    /// Shop properties pass straight through to the profile and do not save on their own.
    /// </summary>
    public long ShopTokenTimestamp
    {
        get => _playerData.shopTokenTimestamp;
        set => _playerData.shopTokenTimestamp = value;
    }

    public List<String> ShopAvailableTokens
    {
        get => _playerData.shopAvailableTokens;
        set => _playerData.shopAvailableTokens = value;
    }

    public long ShopFreeCoinsClaimTimestamp
    {
        get => _playerData.shopFreeCoinsClaimTimestamp;
        set => _playerData.shopFreeCoinsClaimTimestamp = value;
    }

    public long ShopFreeGemsClaimTimestamp
    {
        get => _playerData.shopFreeGemsClaimTimestamp;
        set => _playerData.shopFreeGemsClaimTimestamp = value;
    }

    public long ShopRewardedVideoCoinsTimestamp
    {
        get => _playerData.shopRewardedVideoCoinsTimestamp;
        set => _playerData.shopRewardedVideoCoinsTimestamp = value;
    }

    public long ShopRewardedVideoGemsTimestamp
    {
        get => _playerData.shopRewardedVideoGemsTimestamp;
        set => _playerData.shopRewardedVideoGemsTimestamp = value;
    }

    public int ShopFreeCoinsClaimedCount
    {
        get => _playerData.shopFreeCoinsClaimedCount;
        set => _playerData.shopFreeCoinsClaimedCount = value;
    }

    public int ShopFreeGemsClaimedCount
    {
        get => _playerData.shopFreeGemsClaimedCount;
        set => _playerData.shopFreeGemsClaimedCount = value;
    }

    public int getTotalCollectedCoins()
    {
        return _playerData.totalCoins;
    }

    /// <summary>
    /// XP still missing for the next level; level 3 with 500 XP needs 4900 − 500 = 4400.
    /// </summary>
    public int getRemainingXpToLevelUp()
    {
        return (GetExperienceToLevel(getPlayerLevel() + 1) - _playerData.xpRest);
    }

    public float getPlayerLevelProgress()
    {
        int playerLevel = getPlayerLevel();
        return (float) _playerData.xpRest / (float) GetExperienceToLevel(playerLevel + 1);
    }

    /// <summary>
    /// Progress fraction after a hypothetical gain, without changing the profile: from level 1 with
    /// 0 XP, 8000 XP gives level 3 and 500 / 4900.
    /// </summary>
    public float getPlayerLevelProgressAfterAdd(int xp, int startLevel, int startRestXp)
    {
        int levelAfter = getPlayerLevelAfterAdd(xp, startLevel, startRestXp);
        return (float) getPlayerRestXPAfterAdd(xp, startLevel, startRestXp) /
               (float) GetExperienceToLevel(levelAfter + 1);
    }

    public int getPlayerXp()
    {
        return _playerData.xpRest;
    }

    public int getPlayerLevel()
    {
        return _playerData.level;
    }

    /// <summary>
    /// Same loop as addXp but on passed-in values, so the two must be changed together; this one
    /// returns the resulting level.
    /// </summary>
    public int getPlayerLevelAfterAdd(int xp, int startLevel, int prevXPRest)
    {
        int oldLevel = startLevel;
        int nextLevelXP = GetExperienceToLevel(startLevel + 1);
        int xpAfterAdd = prevXPRest + xp;
        while (xpAfterAdd >= nextLevelXP)
        {
            oldLevel++;
            xpAfterAdd -= nextLevelXP;
            nextLevelXP = GetExperienceToLevel(oldLevel + 1);
        }

        return oldLevel;
    }

    /// <summary>
    /// Same loop again, returning the leftover XP instead of the level.
    /// </summary>
    public int getPlayerRestXPAfterAdd(int xp, int startLevel, int prevXPRest)
    {
        int oldLevel = startLevel;
        int nextLevelXP = GetExperienceToLevel(startLevel + 1);
        int xpAfterAdd = prevXPRest + xp;
        while (xpAfterAdd >= nextLevelXP)
        {
            oldLevel++;
            xpAfterAdd -= nextLevelXP;
            nextLevelXP = GetExperienceToLevel(oldLevel + 1);
        }

        return xpAfterAdd;
    }

    public void unlockAllActiveSkills()
    {
        _unlockAllActiveSkills = true;
    }

    /// <summary>
    /// Upgrade level stored for a skill, 0 if it was never upgraded.
    /// </summary>
    public int getSkillLevel(string skillId)
    {
        return getPlayerLevelItemValue(_playerData.skills, skillId);
    }

    public PioneerSkills getSkills()
    {
        return _pioneerSkills;
    }

    public PioneerChests getChests()
    {
        return _pioneerChests;
    }

    public PioneerLevels getPioneerLevels()
    {
        return _pioneerLevels;
    }

    public PioneerLevels getPioneerLevelsInfinite()
    {
        return _pioneerLevelsInfinite;
    }

    public PioneerLevels getPioneerLevelsInfiniteOverride()
    {
        return _pioneerLevelsInfiniteOverride;
    }

    public GalaxyCampaign getCampaign()
    {
        return _galaxyCampaign;
    }

    /// <summary>
    /// Adds levels to the stored skill entry, creating it if absent, then raises SkillUpgraded.
    /// </summary>
    public void increaseSkillLevel(string skillId, int addedLevelsAmount = 1)
    {
        increasePlayerLevelItemValue(_playerData.skills, skillId, addedLevelsAmount);

        if (SkillUpgraded != null)
        {
            SkillUpgraded();
        }
    }

    public Skill GetSkill(string skillId)
    {
        return _pioneerSkills.SkillsDictionary[skillId];
    }

    /// <summary>
    /// 0 for a locked skill. Without an upgrade type, the first entry of the skill's SkillUpgrades
    /// is used; levelOffset lets callers preview a level above the current one.
    /// </summary>
    public float getSkillValue(string skillId, int levelOffset = 0, SkillUpgradeType upgradeType = null)
    {
        Skill skill = _pioneerSkills.SkillsDictionary[skillId];
        if (skill.IsLocked())
        {
            return 0f;
        }

        if (upgradeType == null)
        {
            upgradeType = skill.SkillUpgrades.First().Key;
        }

        return skill.GetSkillValue(upgradeType, getSkillLevel(skillId) + levelOffset);
    }

    /// <summary>
    /// 0 when the selected character's skill has no upgrade of that type.
    /// </summary>
    public float getSelectedCharacterSkillValue(SkillUpgradeType upgradeType)
    {
        Skill characterSkill = getSelectedCharacterSkill();
        if (characterSkill.HasUpgradeType(upgradeType))
        {
            return characterSkill.GetSkillValue(upgradeType);
        }

        return 0f;
    }

    #region Stats And Analytics

    /// <summary>
    /// Returns 0 when no profile has been created yet.
    /// </summary>
    public int getHighestCompletedLevel()
    {
        if (_playerData != null)
        {
            return _playerData.highestCompletedLevelIndex;
        }

        return 0;
    }

    public int getUsedItemsCount()
    {
        return _playerData.usedItems;
    }

    public int getTotalKillCount()
    {
        return _playerData.totalKills;
    }

    public int getTotalMissionNo()
    {
        return _playerData.totalMissionNo;
    }

    public void setTotalMissionNo()
    {
        _playerData.totalMissionNo += 1;
    }

    public int getSessionLevel()
    {
        return _sessionData.activeLevel;
    }

    /// <summary>
    /// Seed for level generation. Regular tournaments add the start timestamp and the id, so all
    /// players get the same seed; special tournaments use the current time; campaign uses the level
    /// index or the mission id's hash.
    /// </summary>
    public int getSessionLevelSeed()
    {
        if (_sessionData.mission.MissionType != MissionType.Campaign)
        {
            if (!_sessionData.tournament.isSpecialTournament)
            {
                // The long sum is cast to int, keeping only its low 32 bits.
                return (int) (_sessionData.tournament.startTimestamp + _sessionData.tournament.tournamentId);
            }
            else
            {
                return (int) Utils.getSystemTimestamp();
            }
        }
        else
        {
            // Level-index sessions seed from the index, city-map sessions from the same hash
            // setSessionDataForLevel gave Random.
            if (!IsSessionStartedByCityMap())
            {
                return getSessionLevel();
            }
            else
            {
                return Animator.StringToHash(GetCurrentMission().id);
            }
        }
    }

    public float getSessionLevelDecoPercentage()
    {
        return _sessionData.levelDecoPercentage;
    }

    /// <summary>
    /// Seconds since sessionStarted, in scaled game time from Time.time.
    /// </summary>
    public float getSessionLength()
    {
        return Time.time - _sessionData.startTimestamp;
    }

    public int getSessionKillCount()
    {
        return _sessionData.enemyKillCount;
    }

    public int getSessionEnemiesKilledByMeleeWeapon()
    {
        return _sessionData.enemiesKilledByMeleeWeapon;
    }

    public int getSessionEnemiesKilledByShootingWeapon()
    {
        return _sessionData.enemiesKilledByShootingWeapon;
    }

    public int getSessionEnemiesKilledByGear()
    {
        return _sessionData.enemiesKilledByGear;
    }

    /// <summary>
    /// Session counter moved up and down by the callers; it is not clamped at 0.
    /// </summary>
    public void IncreaseEnemySpawnCount()
    {
        _sessionData.enemySpawnCount++;
    }

    public void DecreaseEnemySpawnCount()
    {
        _sessionData.enemySpawnCount--;
    }

    public int GetSessionEnemySpawnCount()
    {
        return _sessionData.enemySpawnCount;
    }

    public int getSessionCoinCount()
    {
        return _sessionData.collectedCoinCount;
    }

    public int getSessionGemCount()
    {
        return _sessionData.collectedGemCount;
    }

    public bool getSessionArtifactCollected()
    {
        return _sessionData.artifactCollected;
    }

    public void setSessionArtifactCollected()
    {
        _sessionData.artifactCollected = true;
    }

    public int getSessionEnemyXp()
    {
        return _sessionData.enemyXpAmount;
    }

    public int getSessionEnemyCoins()
    {
        return _sessionData.enemyCoinsAmount;
    }

    public int getSessionBoxCoins()
    {
        return _sessionData.boxCoinsAmount;
    }

    public int getSessionBoxTickets()
    {
        return _sessionData.boxTicketsAmount;
    }

    public int getSessionBoxCards()
    {
        return _sessionData.boxCardsAmount;
    }

    public Skill getSessionCardsSkill()
    {
        return _sessionData.cardsSkill;
    }

    public void setSessionCardsSkill(Skill skill)
    {
        _sessionData.cardsSkill = skill;
    }

    public int getSessionWeaponClipEmptiedCount()
    {
        return _sessionData.weaponClipEmptiedCount;
    }

    public void increaseSessionWeaponClipEmptiedCount()
    {
        _sessionData.weaponClipEmptiedCount += 1;
    }

    public int getSessionPlayerGotHitCount()
    {
        return _sessionData.playerGotHitCount;
    }

    public void increaseSessionPlayerGotHitCount()
    {
        _sessionData.playerGotHitCount += 1;
    }

    public int getSessionPlayTutorialCoins()
    {
        return _sessionData.playTutorialCoinsCount;
    }

    public int getSessionMandatoryObjectivesXp()
    {
        return _sessionData.mandatoryObjectivesXpAmount;
    }

    public string getSessionGoblinStatus()
    {
        return _sessionData.goblinStatus;
    }

    public int getSessionMandatoryObjectivesCoins()
    {
        return _sessionData.mandatoryObjectivesCoinsAmount;
    }

    public int getSessionOptionalObjectivesXp()
    {
        return _sessionData.optionalObjectivesXpAmount;
    }

    public int getSessionOptionalObjectivesCoins()
    {
        return _sessionData.optionalObjectivesCoinsAmount;
    }

    public Dictionary<string, int> getSessionEnemyKillCountBySourceStringId()
    {
        return _sessionData.enemyKillCountBySourceStringId;
    }

    public Dictionary<string, int> getSessionEnemyKillCountByGearBySourceStringId()
    {
        return _sessionData.enemyKillCountByGearBySourceStringId;
    }

    #endregion

    /// <summary>
    /// Registers or replaces one factor for a contributor. Replacing an existing key recomputes the
    /// product at once and starts no timer.
    /// </summary>
    public void addOrChangeDifficultyMultiplier(MultiplierType multiplierType, int hashCode, float multiplier,
        float duration = 0)
    {
        IDictionary<int, float> multiplierCollection;
        switch (multiplierType)
        {
            case MultiplierType.EnemyHealth:
                multiplierCollection = _enemyHealthMultipliers;
                break;
            case MultiplierType.EliteEnemyHealth:
                multiplierCollection = _eliteEnemyHealthMultipliers;
                break;
            case MultiplierType.EnemyDamage:
                multiplierCollection = _enemyDamageMultipliers;
                break;
            case MultiplierType.EliteEnemyDamage:
                multiplierCollection = _eliteEnemyDamageMultipliers;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(multiplierType), multiplierType, null);
        }

        // An existing key is overwritten in place, so the same contributor never adds two factors.
        if (multiplierCollection.ContainsKey(hashCode))
        {
            multiplierCollection[hashCode] = multiplier;
            updateMultiplier(multiplierCollection, multiplierType);
            return;
        }

        multiplierCollection.Add(hashCode, multiplier);
        // A new entry without a duration is applied at once. With a positive duration it is added
        // without recomputing here, and the coroutine removes it after that many seconds and
        // recomputes.
        if (duration <= 0)
        {
            updateMultiplier(multiplierCollection, multiplierType);
        }
        else
        {
            StartCoroutine(removeMultiplierCoroutine(multiplierCollection, hashCode, duration, multiplierType));
        }
    }

    /// <summary>
    /// Drops every factor except the first in each of the four dictionaries, then recomputes all
    /// four products.
    /// </summary>
    public void ClearAllMultipliersBesidesFirstOne()
    {
        clearSingleDictionaryBesideFirstElement(_enemyHealthMultipliers);
        clearSingleDictionaryBesideFirstElement(_enemyDamageMultipliers);
        clearSingleDictionaryBesideFirstElement(_eliteEnemyHealthMultipliers);
        clearSingleDictionaryBesideFirstElement(_eliteEnemyDamageMultipliers);

        updateMultiplier(_enemyHealthMultipliers, MultiplierType.EnemyHealth);
        updateMultiplier(_enemyDamageMultipliers, MultiplierType.EnemyDamage);
        updateMultiplier(_eliteEnemyHealthMultipliers, MultiplierType.EliteEnemyHealth);
        updateMultiplier(_eliteEnemyDamageMultipliers, MultiplierType.EliteEnemyDamage);
    }

    /// <summary>
    /// Keeps only the first key the dictionary enumerates and removes the rest.
    /// </summary>
    protected virtual void clearSingleDictionaryBesideFirstElement(IDictionary<int, float> dictionary)
    {
        bool firstElementStepped = false;
        // The keys are copied first because a dictionary cannot have entries removed while it is
        // being enumerated.
        List<int> keys = new List<int>(dictionary.Keys);
        foreach (int key in keys)
        {
            if (!firstElementStepped)
            {
                firstElementStepped = true;
            }
            else
            {
                dictionary.Remove(key);
            }
        }
    }

    /// <summary>
    /// Waits in scaled time, then removes the timed factor and recomputes the product.
    /// </summary>
    private IEnumerator removeMultiplierCoroutine(IDictionary<int, float> multiplierCollection, int hashCode,
        float duration, MultiplierType multiplierType)
    {
        yield return new WaitForSeconds(duration);
        multiplierCollection.Remove(hashCode);
        updateMultiplier(multiplierCollection, multiplierType);
    }

    /// <summary>
    /// Multiplies all factors, starting from 1: factors 1.2 and 0.5 give 0.6, and an empty
    /// dictionary gives 1.
    /// </summary>
    private void updateMultiplier(IDictionary<int, float> dictionaryToUpdate, MultiplierType multiplierType)
    {
        float multplier = 1;
        foreach (var entry in dictionaryToUpdate)
        {
            multplier *= entry.Value;
        }

        switch (multiplierType)
        {
            case MultiplierType.EnemyHealth:
                _enemyHealthMultiplier = multplier;
                break;
            case MultiplierType.EliteEnemyHealth:
                _eliteEnemyHealthMultiplier = multplier;
                break;
            case MultiplierType.EnemyDamage:
                _enemyDamageMultiplier = multplier;
                break;
            case MultiplierType.EliteEnemyDamage:
                _eliteEnemyDamageMultiplier = multplier;
                break;
        }
    }

    public float getDamageDifficultyMultiplier()
    {
        return _enemyDamageMultiplier;
    }

    public float getEliteDamageDifficultyMultiplier()
    {
        return _eliteEnemyDamageMultiplier;
    }

    public float getHealthDifficultyMultiplier()
    {
        return _enemyHealthMultiplier;
    }

    public float getEliteHealthDifficultyMultiplier()
    {
        return _eliteEnemyHealthMultiplier;
    }

    /// <summary>
    /// Stores the given value as is; callers decide whether it is lower than the previous one.
    /// </summary>
    public void setLowestHealthPercentage(float currentHealth)
    {
        _sessionData.lowestPlayerHealthPercentage = currentHealth;
    }

    public float getLowestHealthPercentage()
    {
        return _sessionData.lowestPlayerHealthPercentage;
    }

    public void SetPlayerHealthAtTheEndOfMission(float finalHealth)
    {
        finalPlayerHealthPercentage = finalHealth;
    }

    public float GetPlayerHealthPercentage()
    {
        return finalPlayerHealthPercentage;
    }

    /// <summary>
    /// Resolves the selected character's configured weapon id to its specs.
    /// </summary>
    public WeaponSpecs getActiveWeapon()
    {
        return ListConfig<WeaponSpecs, WeaponIds>.getSpecs(
            ListConfig<CharacterSpecs, CharacterIds>.getSpecs(_playerData.selectedCharacterId).WeaponIds);
    }

    public WeaponSpecs getActiveMeleeWeapon()
    {
        return ListConfig<WeaponSpecs, WeaponIds>.getSpecs(
            ListConfig<CharacterSpecs, CharacterIds>.getSpecs(_playerData.selectedCharacterId).WeaponIds);
    }

    /// <summary>
    /// Records one kill for session stats, XP and lifetime totals. ENEMY_NONE is ignored.
    /// </summary>
    public void recordKill(EnemyIds id, GameObject enemyObject, WeaponIds fatalHitWeaponId,
        string killSourceStringId = "")
    {
        if (id != EnemyIds.ENEMY_NONE)
        {
            // Kills credited to the air-strike visual are skipped before anything is counted.
            if (killSourceStringId.Equals(airStrikeVisual))
            {
                return;
            }

            // XP is granted for non-elite enemies, and for every enemy in a live-event session.
            if (!enemyObject.GetComponent<EliteEnemyHandler>() || Instance.isLiveEventSession())
            {
                float enemyXpMultiplier =
                    Instance._galaxyCampaign.EasyModeMultipliers.EnemyExpMultiplier.Evaluate(_sessionData
                        .difficultyLevel) * SWRVE.GetResourceAttribute<float>("Campaign", "EnemyXpMultiplier", 1);

                if (Instance.isLiveEventSession())
                {
                    int leagueIndex = Instance.getTournamentLeagueIndex(Instance.getSessionTournament().gameMode);
                    enemyXpMultiplier =
                        Instance._galaxyCampaign.LiveEventLeagueExpMultiplier.Evaluate(leagueIndex) *
                        SWRVE.GetResourceAttribute<float>("Campaign", "LiveEventsEnemyXpMultiplier", 1);
                }

                // Enemy XP times the multiplier, rounded: 10 × 1.25 = 12.5 becomes 12, because
                // Mathf.RoundToInt rounds halves to the even number.
                _sessionData.enemyXpAmount +=
                    Mathf.RoundToInt(ListConfig<EnemySpecs, EnemyIds>.getSpecs(id).xp * enemyXpMultiplier);
            }

            if (fatalHitWeaponId != WeaponIds.NOT_SET)
            {
                // Weapon ids of 100 and above count as melee, lower ids as shooting, and NOT_SET
                // as gear.
                if ((int) fatalHitWeaponId >= 100)
                {
                    _sessionData.enemiesKilledByMeleeWeapon += 1;
                }
                else
                {
                    _sessionData.enemiesKilledByShootingWeapon += 1;
                }
            }
            else
            {
                _sessionData.enemiesKilledByGear += 1;
            }

            _sessionData.enemyKillCount += 1;

            // Per-source tallies keyed by killSourceStringId; the default empty string collects
            // kills without a source.
            if (_sessionData.enemyKillCountBySourceStringId.ContainsKey(killSourceStringId))
                _sessionData.enemyKillCountBySourceStringId[killSourceStringId] += 1;
            else
                _sessionData.enemyKillCountBySourceStringId.Add(killSourceStringId, 1);

            if (fatalHitWeaponId == WeaponIds.NOT_SET)
            {
                if (_sessionData.enemyKillCountByGearBySourceStringId.ContainsKey(killSourceStringId))
                    _sessionData.enemyKillCountByGearBySourceStringId[killSourceStringId] += 1;
                else
                    _sessionData.enemyKillCountByGearBySourceStringId.Add(killSourceStringId, 1);
            }


            // Lifetime totals are updated for every counted kill, elite or not.
            _playerData.totalKills += 1;
            increasePlayerLevelItemValue(_playerData.killCounts, id, 1);
        }
    }

    /// <summary>
    /// Adds XP directly, without enemy specs or multipliers.
    /// </summary>
    public void recordGoblinKill(int exp = 0)
    {
        _sessionData.enemyXpAmount += exp;
    }

    public void setGoblinStatus(string status = "empty")
    {
        _sessionData.goblinStatus = status;
    }

    /// <summary>
    /// Credits objective XP to the mandatory or optional session total and returns true when
    /// credited; false means the objective was already completed earlier.
    /// </summary>
    public bool recordObjectiveComplete(int exp, int optionalObjectiveIndex = -1)
    {
        if ((optionalObjectiveIndex < 0 && (_sessionData.startedByCityMap &&
                                            !IsMissionComplete(_sessionData.mission))) ||
            (!_sessionData.startedByCityMap && !isLevelCompleted(_sessionData.activeLevel)))
        {
            _sessionData.mandatoryObjectivesXpAmount += exp;
            return true;
        }
        else if ((optionalObjectiveIndex >= 0 &&
                  !_sessionData.startedByCityMap &&
                  !isOptionalObjectiveOnMissionCompleted(_sessionData.activeLevel,
                      optionalObjectiveIndex)) ||
                 (optionalObjectiveIndex >= 0 && _sessionData.startedByCityMap &&
                  !isOptionalObjectiveOnMissionCompleted(_sessionData.mission,
                     optionalObjectiveIndex)))
        {
            _sessionData.optionalObjectivesXpAmount += exp;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds collectible amounts to session buckets by currency and coin source, then raises the
    /// matching event.
    /// </summary>
    public void recordCollectible(GameCurrency currency, int amount, CoinsSources coinSource)
    {
        switch (currency)
        {
            case GameCurrency.COINS:
                if (coinSource == CoinsSources.SOURCE_MANDATORY_OBJECTIVE)
                {
                    _sessionData.mandatoryObjectivesCoinsAmount += amount;
                }
                else if (coinSource == CoinsSources.SOURCE_BONUS_OBJECTIVE)
                {
                    _sessionData.optionalObjectivesCoinsAmount += amount;
                }
                else if (coinSource == CoinsSources.SOURCE_ENEMY)
                {
                    _sessionData.enemyCoinsAmount += amount;
                }
                else if (coinSource == CoinsSources.TUTORIAL_CONTINUE)
                {
                    _sessionData.playTutorialCoinsCount += amount;
                }
                else if (coinSource == CoinsSources.BOX)
                {
                    _sessionData.boxCoinsAmount += amount;
                }

                // Raised for coins from any source, including sources with no session bucket
                // above.
                CoinCollectibleRecorded?.Invoke(amount);
                break;
            case GameCurrency.GEMS:
                _sessionData.collectedGemCount += amount;
                GemCollectibleRecorded?.Invoke(amount);
                break;
            case GameCurrency.EVENT_TICKETS:
                _sessionData.boxTicketsAmount += amount;
                TicketCollectibleRecorded?.Invoke(amount);
                break;
            case GameCurrency.CARDS:
                _sessionData.boxCardsAmount += amount;
                CardCollectibleRecorded?.Invoke(amount);
                break;
        }
    }

    public int GetPotencialRewardedVideosWatches()
    {
        return _playerData.PotencialRewardedVideosWatches;
    }

    /// <summary>
    /// Counts an offered video and recomputes the conversion rate, which also flags a save.
    /// </summary>
    public void RecordPotencialRewardedVideo()
    {
        _playerData.PotencialRewardedVideosWatches++;
        CalculateRewardedVideoConversionRate();
    }

    public int GetRewardedVideoWatched()
    {
        return _playerData.RewardedVideosWatched;
    }

    public void RecordRewardedVideoWatch()
    {
        _playerData.RewardedVideosWatched++;
        CalculateRewardedVideoConversionRate();
    }

    public float GetRewardedVideoConversionRate()
    {
        return _playerData.RewardedVideoConversionRate;
    }

    /// <summary>
    /// Watched divided by offered as a float: 3 of 12 gives 0.25. With no offers recorded the float
    /// division yields Infinity or NaN instead of throwing.
    /// </summary>
    private void CalculateRewardedVideoConversionRate()
    {
        _playerData.RewardedVideoConversionRate = _playerData.RewardedVideosWatched /
                                                  (float) _playerData.PotencialRewardedVideosWatches;
        savePlayerData();
    }

    /// <summary>
    /// Starts the session clock and clears the session counters.
    /// </summary>
    public void sessionStarted()
    {
        _sessionData.startTimestamp = Time.time;
        _sessionData.clearCounts();
    }

    public Mission GetCurrentMission()
    {
        return _sessionData.mission;
    }

    /// <summary>
    /// Never returns less than 1, even when the stored value is 0.
    /// </summary>
    public int GetLastCinematicSector()
    {
        return Mathf.Max(1, _playerData.lastCinematicSector);
    }

    public void SetLastCinematicSector(int sectorIndex)
    {
        _playerData.lastCinematicSector = sectorIndex;
    }

    /// <summary>
    /// Marks the level as won for the return screen and flags a save.
    /// </summary>
    public void levelCompleted()
    {
        _sessionData.levelReturnState = LevelEndState.STATE_SUCCESS;

        savePlayerData();
    }

    /// <summary>
    /// Marks levels 0 to count − 1 as completed, raising MissionCompleted for each, then flags one
    /// save.
    /// </summary>
    public void setCompletedLevels(int count)
    {
        for (int i = 0; i < count; i++)
            setLevelAsCompleted(i);
        savePlayerData();
    }

    /// <summary>
    /// Resets session state, clears the object pools of four config lists and empties the four
    /// multiplier dictionaries.
    /// </summary>
    public void clearSessionData()
    {
        CompletedCurrentLevelFirstTime = false;
        _sessionData.reset();

        // Cleanup session pools
        ListConfig<EnemySpecs, EnemyIds>.clearPools();
        ListConfig<WeaponSpecs, WeaponIds>.clearPools();
        ListConfig<PoolSpecs, PoolIds>.clearPools();
        ListConfig<EquipmentSpecs, EquipmentIds>.clearPools();

        // The cached products are not recomputed here, so they keep their old values until the
        // next add or update.
        _enemyHealthMultipliers.Clear();
        _enemyDamageMultipliers.Clear();
        _eliteEnemyHealthMultipliers.Clear();
        _eliteEnemyDamageMultipliers.Clear();
    }

    /// <summary>
    /// Slot index holding the skill, or -1 when it is not equipped.
    /// </summary>
    public int isSkillActive(EquipmentIds id)
    {
        for (int i = 0; i < _playerData.equippedActiveSkills.Length; i++)
        {
            if (_playerData.equippedActiveSkills[i] == id)
                return i;
        }

        return -1;
    }

    public bool isLevelCompleted(int levelIndex)
    {
        return _playerData.highestCompletedLevelIndex >= levelIndex;
    }
    
    /// <summary>
    /// Levels up to one below the campaign's current mission number are available: current number 5
    /// makes indices 0 to 4 available.
    /// </summary>
    public bool isLevelAvailable(int levelIndex)
    {
        int available = _galaxyCampaign.GetPlayerCurrentMissionNumber() - 1;
        
        return levelIndex <= available;
    }
    
    /// <summary>
    /// Index-based completion: raises the highest completed index when this level is beyond it,
    /// which sets CompletedCurrentLevelFirstTime.
    /// </summary>
    public void setLevelAsCompleted(int levelIndex)
    {
        CompletedCurrentLevelFirstTime = false;

        if (levelIndex > getHighestCompletedLevel())
        {
            _playerData.highestCompletedLevelIndex = levelIndex;
            CompletedCurrentLevelFirstTime = true;
        }

        // Pads the objective list with zero bytes so it has an entry for this level.
        while (levelIndex >= _playerData.completedObjectives.Count)
        {
            _playerData.completedObjectives.Add(0);
        }

        if (MissionCompleted != null)
        {
            // Listeners receive the one-based mission number.
            MissionCompleted(levelIndex + 1);
        }
    }

    /// <summary>
    /// Mission-based completion: first-time status comes from the saved isFinished flag, and
    /// listeners receive 0 instead of a mission number.
    /// </summary>
    public void SetLevelAsCompleted(Mission mission)
    {
        SavedMissionData data = _playerData.GetOrCreateMissionData(mission.id);

        CompletedCurrentLevelFirstTime = !data.isFinished;
        data.isFinished = true;
        data.completedObjectives = 0; // Discards existing objectives data.

        if (MissionCompleted != null)
        {
            MissionCompleted(0);
        }
    }

    /// <summary>
    /// Each level has one byte with one bit per optional objective; missing levels count as not
    /// completed.
    /// </summary>
    public bool isOptionalObjectiveOnMissionCompleted(int missionIndex, int objectiveIndex)
    {
        if (_playerData.completedObjectives.Count <= missionIndex)
        {
            return false;
        }

        return (_playerData.completedObjectives[missionIndex] & (1 << objectiveIndex)) == (1 << objectiveIndex);
    }

    public bool isOptionalObjectiveOnMissionCompleted(Mission mission, int objectiveIndex)
    {
        SavedMissionData data = _playerData.GetMissionData(mission.id);
        if (data == null)
        {
            return false;
        }

        return (data.completedObjectives & (1 << objectiveIndex)) == (1 << objectiveIndex);
    }

    /// <summary>
    /// Pads the list as needed and sets the objective's bit; the byte cast keeps objective indices
    /// 0 to 7 usable.
    /// </summary>
    public void setOptionalObjectiveOnMissionAsCompleted(int missionIndex, int objectiveIndex)
    {
        while (missionIndex >= _playerData.completedObjectives.Count)
        {
            _playerData.completedObjectives.Add(0);
        }

        _playerData.completedObjectives[missionIndex] = (byte) (_playerData.completedObjectives[missionIndex] |
                                                                (1 << objectiveIndex));
    }

    /// <summary>
    /// Mission-based version storing the same byte of objective bits in the mission's saved record.
    /// </summary>
    public void setOptionalObjectiveOnMissionAsCompleted(Mission mission, int objectiveIndex)
    {
        SavedMissionData data = _playerData.GetOrCreateMissionData(mission.id);
        data.completedObjectives = (byte) (data.completedObjectives | (1 << objectiveIndex));
    }

    public void setAndroidBackButtonAction(Action action)
    {
        _androidBackButtonAction = action;
    }

    /// <summary>
    /// An empty handler rather than null, so executeAndroidBackButtonAction still returns true and
    /// the back press counts as handled.
    /// </summary>
    public void disableAndroidBackButton()
    {
        setAndroidBackButtonAction(() => { });
    }

    public Action getAndroidBackButton()
    {
        return _androidBackButtonAction;
    }

    /// <summary>
    /// Returns false when no handler is set, letting the caller handle the back press itself.
    /// </summary>
    public bool executeAndroidBackButtonAction()
    {
        if (_androidBackButtonAction != null)
        {
            _androidBackButtonAction();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Marks the level as cancelled, restores the trial and goes back to MainMenu.
    /// </summary>
    public void exitToMenu()
    {
        _sessionData.levelReturnState = LevelEndState.STATE_CANCELLED;
        Player.RestoreTrial();
        TransitionManager.Instance.transitionTo("MainMenu");
    }

    public List<string> getPlayerNames()
    {
        return _namesFetcher.getList();
    }

    /// <summary>
    /// Empties the stack and makes the given window its only entry.
    /// </summary>
    public void setRootWindowOnStack(GameObject go)
    {
        while (currentWindowStack.Count > 0)
        {
            currentWindowStack.Pop();
        }

        currentWindowStack.Push(go);
    }

    public void pushWindowOnStack(GameObject go)
    {
        currentWindowStack.Push(go);
    }

    public void popLastWindowFromStack()
    {
        currentWindowStack.Pop();
    }

    /// <summary>
    /// Stack.Peek throws when the stack is empty, so a window must have been pushed first.
    /// </summary>
    public string getCurrentScreenName()
    {
        return currentWindowStack.Peek().ToString();
    }

    /// <summary>
    /// Looks up the top bar if not cached; when one exists, shows the upgrade fill only for
    /// positive values and passes the value on.
    /// </summary>
    public void setTopBarUpgradedXp(int upgradedXpValue)
    {
        if (_topBar == null)
        {
            _topBar = getTopBar();
        }

        if (_topBar)
        {
            _topBar.SetUpgradeFillActive(upgradedXpValue > 0);
            _topBar.setUpgradedXpValue(upgradedXpValue);
        }
    }

    public void setTopBarAfterClosedUpgrade()
    {
        if (_topBar == null)
        {
            _topBar = getTopBar();
        }

        if (_topBar)
        {
            _topBar.RevertToPreviousAfterUpgradeClose();
        }
    }

    /// <summary>
    /// Finds the "TopBar" object once and caches its handler; Unity's null check retries the lookup
    /// after the cached object is destroyed.
    /// </summary>
    public TopBarHandler getTopBar()
    {
        if (_topBar == null)
        {
            GameObject topBarGO = GameObject.Find("TopBar");
            if (topBarGO != null)
            {
                _topBar = topBarGO.GetComponent<TopBarHandler>();
            }
        }

        return _topBar;
    }

    public bool allowedNotifications
    {
        get { return _playerData.allowedNotifications; }
        set { _playerData.allowedNotifications = value; }
    }

    public int getSessionCount()
    {
        return _playerData.sessionCount;
    }

    public void setPreregistartionRewardPending(bool pending)
    {
        _playerData.pendingRewardForPreregistration = pending;
    }

    public bool getPreregistrationRewardPending()
    {
        return _playerData.pendingRewardForPreregistration;
    }

    /// <summary>
    /// Ids and prices live in parallel lists; an already-known id adds nothing, yet a save is
    /// flagged either way.
    /// </summary>
    public void AddVerifiedPurchase(string purchaseId, float purchaseDollarsPrice)
    {
        if (!_playerData.verifiedPurchasesIds.Contains(purchaseId))
        {
            _playerData.verifiedPurchasesIds.Add(purchaseId);
            _playerData.verifiedPurchasesDollarPrices.Add(purchaseDollarsPrice);
        }

        savePlayerData();
    }

    public List<string> GetVerifiedPurchasesIds()
    {
        return _playerData.verifiedPurchasesIds;
    }

    public void RemoveVerifiedPurchaseIds(string purchaseID)
    {
        if (_playerData.verifiedPurchasesIds.Contains(purchaseID))
        {
            _playerData.verifiedPurchasesIds.Remove(purchaseID);
        }
    }

    /// <summary>
    /// Creates the list when missing and appends without checking for duplicates.
    /// </summary>
    public void AddRestoredPurchase(string restoredId)
    {
        if (_playerData.restoredPurchasesIds == null)
        {
            _playerData.restoredPurchasesIds = new List<string>();
        }

        _playerData.restoredPurchasesIds.Add(restoredId);
        savePlayerData();
    }

    /// <summary>
    /// Clears one of the two restore flags, custom or special offer, then flags a save.
    /// </summary>
    public void TurnOffNewOfferForRestore(bool fromCustomOffer = false)
    {
        if (fromCustomOffer)
        {
            _playerData.shouldRestoreGenerateNewCustomOffer = false;
        }
        else
        {
            _playerData.shouldRestoreGenerateNewSpecialOffer = false;
        }

        savePlayerData();
    }

    public bool ShouldMakeNewCustomOfferForRestore()
    {
        bool result = _playerData.shouldRestoreGenerateNewCustomOffer;
        return result;
    }

    public bool ShouldMakeNewSpecialOfferForRestore()
    {
        bool result = _playerData.shouldRestoreGenerateNewSpecialOffer;
        return result;
    }

    public void TurnOnNewOfferForRestore()
    {
        _playerData.shouldRestoreGenerateNewCustomOffer = true;
        _playerData.shouldRestoreGenerateNewSpecialOffer = true;
        savePlayerData();
    }

    public List<string> GetRestoredPurchasesIds()
    {
        if (_playerData.restoredPurchasesIds == null)
        {
            _playerData.restoredPurchasesIds = new List<string>();
        }

        return _playerData.restoredPurchasesIds;
    }

    /// <summary>
    /// Any verified purchase id makes the player count as paying.
    /// </summary>
    public bool IsPayingUser()
    {
        return _playerData.verifiedPurchasesIds.Count > 0;
    }

    public bool wasVerifiedTrialSubscription()
    {
        return _playerData.verifiedTrialSubscription;
    }

    public void setVerifiedTrialSubscription()
    {
        _playerData.verifiedTrialSubscription = true;
    }

    public List<float> GetVerifiedPurchasesDollarsPrices()
    {
        return _playerData.verifiedPurchasesDollarPrices;
    }

    public List<string> GetSeenOfferPopups()
    {
        return _playerData.seenOfferPopups;
    }

    public void AddSeenOfferPopup(string offerPopupIdSuffix)
    {
        if (!_playerData.seenOfferPopups.Contains(offerPopupIdSuffix))
        {
            _playerData.seenOfferPopups.Add(offerPopupIdSuffix);
        }
    }

    public List<string> GetSeenSpecialOfferIds()
    {
        return _playerData.seenSpecialOfferIds;
    }

    public void AddSeenSpecialOfferId(string specialOfferIdSuffix)
    {
        if (!_playerData.seenSpecialOfferIds.Contains(specialOfferIdSuffix))
        {
            _playerData.seenSpecialOfferIds.Add(specialOfferIdSuffix);
        }
    }

    public int DisplayedSpecialOffer_AveragePurchaseCostCents =>
        _playerData.DisplayedSpecialOffer_AveragePurchaseCostCents;

    public int DisplayedSpecialOffer_RandomOffer => _playerData.DisplaySpecialOffer_RandomOffer;

    public void SaveDisplayedSpecialOffer(int averagePurchaseCostCents, int randomOffer)
    {
        _playerData.DisplayedSpecialOffer_AveragePurchaseCostCents = averagePurchaseCostCents;
        _playerData.DisplaySpecialOffer_RandomOffer = randomOffer;
        savePlayerData();
    }

    public bool SawWelcomeOfferPopup1
    {
        get => _playerData.SawWelcomeOfferPopup1;
        set => _playerData.SawWelcomeOfferPopup1 = value;
    }

    public bool SawWelcomeOfferPopup3
    {
        get => _playerData.SawWelcomeOfferPopup3;
        set => _playerData.SawWelcomeOfferPopup3 = value;
    }

    public bool BaseBuildingUpgradeOffer1IsAvailable
    {
        get => _playerData.BaseBuildingUpgradeOffer1IsAvailable;
        set => _playerData.BaseBuildingUpgradeOffer1IsAvailable = value;
    }

    public bool SawBaseBuildingUpgradeOffer1
    {
        get => _playerData.SawBaseBuildingUpgradeOffer1;
        set => _playerData.SawBaseBuildingUpgradeOffer1 = value;
    }

    public bool SawRateUsPopup
    {
        get => _playerData.SawRateUsPopup;
        set => _playerData.SawRateUsPopup = value;
    }

    public long SpecialOfferTimestamp
    {
        get => _playerData.specialOfferTimestamp;
        set => _playerData.specialOfferTimestamp = value;
    }

    public long SpecialOfferNotificationTimestamp
    {
        get => _playerData.specialOfferNotificationTimestamp;
        set => _playerData.specialOfferNotificationTimestamp = value;
    }

    public long CustomOfferNotificationTimestamp
    {
        get => _playerData.customOfferNotificationTimestamp;
        set => _playerData.customOfferNotificationTimestamp = value;
    }

    public long CustomOfferTimestamp
    {
        get => _playerData.customOfferTimestamp;
        set => _playerData.customOfferTimestamp = value;
    }

    public long AchievementOfferTimestamp
    {
        get => _playerData.achievementOfferTimestamp;
        set => _playerData.achievementOfferTimestamp = value;
    }

    public List<string> AchievementOffersToShow
    {
        get => _playerData.achievementOffersToShow;
        set => _playerData.achievementOffersToShow = value;
    }

    public string CurrentlyDisplayedAchievementOffer
    {
        get => _playerData.currentlyDisplayedAchievementOffer;
        set => _playerData.currentlyDisplayedAchievementOffer = value;
    }

    /// <summary>
    /// Queues an achievement offer only when it is not seen, not already queued and not the one
    /// currently displayed.
    /// </summary>
    public void RegisterAchievementForOffer(string achievementName)
    {
        if (!_playerData.seenOfferPopups.Contains(achievementName) &&
            !AchievementOffersToShow.Contains(achievementName) &&
            !achievementName.Equals(CurrentlyDisplayedAchievementOffer))
        {
            AchievementOffersToShow.Add(achievementName);
        }
    }

    public int DisplayedCustomOfferIndex
    {
        get => _playerData.displayedCustomOfferIndex;
        set => _playerData.displayedCustomOfferIndex = value;
    }

    public List<string> CurrentOfferItems
    {
        get => _playerData.currentOfferItems;
        set => _playerData.currentOfferItems = value;
    }

    public string SavedCardsBundleOfferIdSuffix
    {
        get => _playerData.savedCardsBundleOfferIdSuffix;
        set => _playerData.savedCardsBundleOfferIdSuffix = value;
    }

    public string SavedCardsBundleOfferName
    {
        get => _playerData.savedCardsBundleOfferName;
        set => _playerData.savedCardsBundleOfferName = value;
    }

    public List<string> SavedCardsBundleOfferCards
    {
        get => _playerData.savedCardsBundleOfferCards;
        set => _playerData.savedCardsBundleOfferCards = value;
    }

    public string LastDisplayedCardsBundleOffer
    {
        get => _playerData.lastDisplayedCardsBundleOffer;
        set => _playerData.lastDisplayedCardsBundleOffer = value;
    }

    public int RankNotificationShownNumber
    {
        get => _playerData.rankNotificationShownNumber;
        set => _playerData.rankNotificationShownNumber = value;
    }

    public string CurrentOfferName
    {
        get => _playerData.currentOfferName;
        set => _playerData.currentOfferName = value;
    }

    public string SpecialOfferName
    {
        get => _playerData.lastSpecialOfferName;
        set => _playerData.lastSpecialOfferName = value;
    }

    public string SpecialOfferIdSuffix
    {
        get => _playerData.lastSpecialOfferIdSuffix;
        set => _playerData.lastSpecialOfferIdSuffix = value;
    }

    public List<string> SpecialOfferItems
    {
        get => _playerData.lastSpecialOfferItems;
        set => _playerData.lastSpecialOfferItems = value;
    }

    /// <summary>
    /// Stored as an ObscuredBool in the profile; the setter does not save.
    /// </summary>
    public ObscuredBool GetInfoAboutIsCheatingPlayer()
    {
        return _playerData.isPlayerCheat;
    }

    public void SetInfoAboutIsCheatingPlayer(bool isCheater)
    {
        _playerData.isPlayerCheat = isCheater;
    }

    public List<string> GetBoughtSkillsIds()
    {
        return _playerData.boughtSkillsIds;
    }

    /// <summary>
    /// Adds the id only if it is absent, so the list holds no duplicates.
    /// </summary>
    public void AddBoughtSkillId(string skillId)
    {
        if (!_playerData.boughtSkillsIds.Contains(skillId))
        {
            _playerData.boughtSkillsIds.Add(skillId);
        }
    }

    public void RemoveBoughtSkillId(string skillId)
    {
        if (_playerData.boughtSkillsIds.Contains(skillId))
        {
            _playerData.boughtSkillsIds.Remove(skillId);
        }
    }

    public List<string> GetBoughtBeforeUnlockSkillsIds()
    {
        return _playerData.boughtBeforeUnlockSkillsIds;
    }

    public void AddBoughtBeforeUnlockSkillId(string skillId)
    {
        if (!_playerData.boughtBeforeUnlockSkillsIds.Contains(skillId))
        {
            _playerData.boughtBeforeUnlockSkillsIds.Add(skillId);
        }
    }
    
    public string GetPlayerFaceBookID()
    {
        return _playerData.playerFaceBookID;
    }

    public void SetPlayerFaceBookID(string newFaceBookID)
    {
        _playerData.playerFaceBookID = newFaceBookID;
        savePlayerData();
    }
    
    /// <summary>
    /// Session counter of failures in the current mission; it is not saved.
    /// </summary>
    public int GetFailureCountInCurrentMission()
    {
        return _sessionData.failureCountInCurrentMission;
    }

    public void IncrementFailureCountInCurrentMission()
    {
        _sessionData.failureCountInCurrentMission++;
    }

    public void ResetFailureCountInCurrentMission()
    {
        _sessionData.failureCountInCurrentMission = 0;
    }

    public bool getBaseUnlockedNotificationSeen()
    {
        return _playerData.baseUnlockedNotificationSeen;
    }

    public void setBaseUnlockedNotificationSeen(bool seen)
    {
        _playerData.baseUnlockedNotificationSeen = seen;
    }
    
    public void SetOptionsPanelVisited()
    {
        _sessionData.optionsPanelVisited = true;
    }

    public bool IsOptionsPanelVisited()
    {
        return _sessionData.optionsPanelVisited;
    }
    

    public int getTotalNumberOfPurchasedIAPS()
    {
        return _playerData.totalNumberOfPurchasedIAPS;
    }

    public void increaseTotalNumberOfPurchasedIAPS()
    {
        _playerData.totalNumberOfPurchasedIAPS += 1;
    }


    public long getLastIAPTimestamp()
    {
        return _playerData.lastIAPTimestamp;
    }

    public void setLastIAPTimestamp(long timestamp)
    {
        _playerData.lastIAPTimestamp = timestamp;
    }

    public long getFirstIAPTimestamp()
    {
        return _playerData.firstIAPTimestamp;
    }

    public void setFirstIAPTimestamp(long timestamp)
    {
        _playerData.firstIAPTimestamp = timestamp;
    }

    public float getTotalUSDSpent()
    {
        return _playerData.totalUSDSpent;
    }

    public void setTotalUSDSpent(float totalUSDSpent)
    {
        _playerData.totalUSDSpent = totalUSDSpent;
        updatePayerType();
    }

    /// <summary>
    /// Finds the highest remote USD threshold the player's total reaches and takes the name at the
    /// same index. Thresholds 0, 10, 100 with 25 spent pick index 1.
    /// </summary>
    void updatePayerType()
    {
        float[] payersSegmentationUSDThresholdsArray = SWRVE.GetResourceAttributeArray<float>("Player",
            "PayersSegmentationUSDThresholds", new float[0]);
        // Without remote thresholds the stored payer type is left unchanged.
        if (payersSegmentationUSDThresholdsArray.Length == 0)
        {
            return;
        }

        int i;
        for (i = payersSegmentationUSDThresholdsArray.Length - 1; i >= 0; i--)
        {
            if (_playerData.totalUSDSpent >= payersSegmentationUSDThresholdsArray[i])
            {
                break;
            }
        }

        // When the total is below every threshold, or the names list is shorter than the index,
        // the payer type is left unchanged.
        if (i >= 0)
        {
            string[] payersTypesNamesArray = SWRVE.GetResourceAttributeArray<string>("Player",
                "PayersSegmentationNames", new string[0]);
            if (i < payersTypesNamesArray.Length)
            {
                _playerData.payerType = payersTypesNamesArray[i].Trim();
            }
        }
    }

    public string getPayerType()
    {
        return _playerData.payerType;
    }

    /// <summary>
    /// Stores a star bit and keeps the star count in step with the bits actually set.
    /// </summary>
    public void setMissionStar(int missionIndex, int starIndex)
    {
        int storageByte = missionIndex >> 1;
        if (storageByte >= _playerData.collectedStars.Count)
        {
            for (int i = _playerData.collectedStars.Count; i <= storageByte; ++i)
            {
                _playerData.collectedStars.Add(0);
            }
        }

        int old = _playerData.collectedStars[storageByte];
        // Two missions share a byte with three bits each: mission 5, star 2 lands in byte 2 at bit
        // 2 + 3 = 5.
        int targetBitIndex = starIndex + ((missionIndex & 1) * 3);

        _playerData.collectedStars[storageByte] =
            (byte) (_playerData.collectedStars[storageByte] | (1 << targetBitIndex));

        // The counter rises only when the bit was newly set, so repeated calls for the same star
        // do not inflate it; the event fires either way.
        if (_playerData.collectedStars[storageByte] != old)
        {
            _playerData.encryptedStarsCount += 1;
            _playerData.starsCount = _playerData.encryptedStarsCount;
        }

        if (MissionStarsAmountChanged != null)
        {
            MissionStarsAmountChanged(_playerData.encryptedStarsCount);
        }
    }

    /// <summary>
    /// Uses the same byte and bit layout as setMissionStar; missions beyond the stored bytes have
    /// no stars.
    /// </summary>
    public bool isMissionStarObtained(int missionIndex, int starIndex)
    {
        int storageByte = missionIndex >> 1;
        if (storageByte >= _playerData.collectedStars.Count)
            return false;

        int targetBitIndex = starIndex + ((missionIndex & 1) * 3);

        return ((_playerData.collectedStars[storageByte] & (1 << targetBitIndex)) > 0) ? true : false;
    }

    /// <summary>
    /// Counts the low six set bits of every byte, two missions with three stars each.
    /// </summary>
    public int sumAllObtainedStars()
    {
        return _playerData.collectedStars.Select(x =>
        {
            int obtainedStars = 0;
            for (int i = 0; i < 6; ++i)
            {
                obtainedStars += (x & 1);
                x >>= 1;
            }

            return obtainedStars;
        }).Sum();
    }

    /// <summary>
    /// Counts missions from index 0 through the highest completed one that hold all three stars.
    /// </summary>
    public int getNumberOfMissionsWithThreeStars()
    {
        int currentMissionIndex = Instance.getHighestCompletedLevel();
        int numberOfMissionsWithThreeStars = 0;

        for (int i = 0; i <= currentMissionIndex; ++i)
        {
            if (isMissionStarObtained(i, 0) && isMissionStarObtained(i, 1) && isMissionStarObtained(i, 2))
                numberOfMissionsWithThreeStars++;
        }

        return numberOfMissionsWithThreeStars;
    }

    /// <summary>
    /// Walks completed missions in order and stops at the first without three stars. A chapter is
    /// recorded when a mission's number is one less than the value GetChapterFirstPlanetNumber
    /// gives for the following chapter.
    /// </summary>
    public int getHighestNumberOfChapterWithAllMisionsHavingThreeStars()
    {
        GalaxyCampaign campaign = Instance.getCampaign();
        int chapterWithThreeStars = 0;
        for (int i = 0; i <= Instance.getHighestCompletedLevel(); ++i)
        {
            int missionChapter = campaign.GetMissionChapterNumber(i + 1);
            int chapterFirstPlanet = campaign.GetChapterFirstPlanetNumber(missionChapter + 1);
            bool canStop = chapterFirstPlanet - 1 == i + 1;
            if (!isMissionStarObtained(i, 0) || !isMissionStarObtained(i, 1) || !isMissionStarObtained(i, 2))
            {
                return chapterWithThreeStars;
            }

            if (missionChapter != chapterWithThreeStars && canStop)
            {
                chapterWithThreeStars = missionChapter;
            }
        }

        return chapterWithThreeStars;
    }

    /// <summary>
    /// Uses the level index for level-index sessions and the session mission for city-map sessions.
    /// </summary>
    public int getCurrentChapterNumber()
    {
        if (!IsSessionStartedByCityMap())
        {
            return _galaxyCampaign.GetMissionChapterNumber(getSessionLevel() + 1);
        }

        return _galaxyCampaign.GetMissionChapterNumber(_sessionData.mission);
    }

    public int getStarsCount()
    {
        return _playerData.encryptedStarsCount;
    }

    public int GetLastValidSWIMAccountID()
    {
        return _playerData.lastSWIMValidAccountId;
    }

    /// <summary>
    /// Ignores ids of 0 or below; valid ids are stored and sent to Crashlytics.
    /// </summary>
    public void SetLastSWIMAccountID(int accountId)
    {
        if (accountId > 0)
        {
            _playerData.lastSWIMValidAccountId = accountId;
            CrashlyticsHelper.SetKeyValue<int>("SWIM_Account_ID", accountId);
        }
    }

    public bool ShouldSkipAfterAnimation()
    {
        return _sessionData.shouldSkipAfterAnimation;
    }

    public void SetShouldSkipAfterAnimation(bool should)
    {
        _sessionData.shouldSkipAfterAnimation = should;
    }

    public bool shouldShowCutscene()
    {
        return _shouldShowCutscenes;
    }

    public void enableCutscenes(bool enabled)
    {
        _shouldShowCutscenes = enabled;
    }

    public void setIsPlayingPreviousCompletedLevel(bool state)
    {
        _sessionData.isPlayingPreviousCompletedLevel = state;
    }

    public bool isPlayingPreviousCompletedLevel()
    {
        return _sessionData.isPlayingPreviousCompletedLevel;
    }

    /// <summary>
    /// Stores the language in the profile and in CryptoPrefs, so it can still be read when no
    /// profile is loaded, then flags a save.
    /// </summary>
    public void SetPlayerLanguage(string language)
    {
        if (_playerData != null)
        {
            _playerData.language = language;
            CryptoPrefs.SetString("PlayerLanguage", language);
            savePlayerData();
        }
    }

    /// <summary>
    /// Prefers the profile's language; falls back to the CryptoPrefs value, or "zhCN" when none is
    /// stored.
    /// </summary>
    public string GetPlayerLanguage()
    {
        if (_playerData != null && !string.IsNullOrEmpty(_playerData.language))
        {
            return _playerData.language;
        }

        return CryptoPrefs.GetString("PlayerLanguage", "zhCN");
    }
    

    public int GetGuarantedCompletedSectorHint()
    {
        return _playerData.guarantedCompletedSectorHint;
    }

    public void SetGuarantedCompletedSectorHint(int sector)
    {
        _playerData.guarantedCompletedSectorHint = sector;
    }
    
    //测试dataModel的序列信息用，调ID10+3开启
    private void dumpProfileToXML(string args)
    {
        // Writes the live profile as XML and appends the transformed Base64 profile to a text file
        // in the persistent data path.
        FileStream writer = File.Create(Application.persistentDataPath + "/current_profile.xml");
        var serializer = new DataContractSerializer(typeof(PlayerData));
        serializer.WriteObject(writer, _playerData);
        writer.Close();

        var data = _playerData.convertToJsonBytes();
        byte[] result;
        int cbOut = LZPacker.Encode(data, data.Length, out result);
        encryptData(result);
        var profileString = Convert.ToBase64String(result.Take(cbOut).ToArray());
        // Opened in append mode, so each dump adds another Base64 string to the same file.
        StreamWriter debugProfile =
            new StreamWriter(Application.persistentDataPath + "/current_profile-base64.txt", true);
        debugProfile.Write(profileString);
        debugProfile.Close();


        // When a cached string is present it is decoded the same way as a load and dumped as a
        // second XML file.
        if (_profileStringCache != null && _profileStringCache != "")
        {
            data = System.Convert.FromBase64String(_profileStringCache);
            decryptData(data);

            byte[] deData;
            int cbIn = LZPacker.Decode(data, data.Length, out deData);

            MemoryStream memoryReader = new MemoryStream();
            memoryReader.Write(deData, 0, cbIn);
            DataContractSerializer debugSerializer = new DataContractSerializer(typeof(PlayerData));
            memoryReader.Seek(0, SeekOrigin.Begin);
            var cachedPlayerData = (PlayerData) debugSerializer.ReadObject(memoryReader);
            writer = File.Create(Application.persistentDataPath + "/cached_profile.xml");
            serializer = new DataContractSerializer(typeof(PlayerData));
            serializer.WriteObject(writer, cachedPlayerData);
            writer.Close();
        }
    }

    /// <summary>
    /// Sets blood visibility to the remote default, false if none; used whenever a profile is
    /// created or synced.
    /// </summary>
    void LoadPlayerBloodDefaultVisibility()
    {
        var Default = SWRVE.GetResourceAttribute<bool>("Player", "PlayerBloodDefaultVisibility", false);
        _playerData.PlayerBloodVisible = Default;
    }
    
    public bool swrvePopupsDisabled
    {
        get { return _playerData.swrvePopupsDisabled;}
        set { _playerData.swrvePopupsDisabled = value;}
    }

    public static string GetStoreGameURL()
    {
        return StoreGameURL;
    }
    
    public bool GetInfoAboutIsAdsCheater()
    {
        return _playerData.IsAdsCheater;
    }

    public void SetInfoAboutIsAdsCheater(bool isCheater)
    {
        _playerData.IsAdsCheater = isCheater;
    }

    public bool GetInfoAboutIsBuildCheater()
    {
        return _playerData.IsBuildCheater;
    }

    public void SetInfoAboutIsBuildCheater(bool isCheater)
    {
        _playerData.IsBuildCheater = isCheater;
    }

    /// <summary>
    /// Stored whole seconds plus the unsaved seconds of this run.
    /// </summary>
    public long GetApplicationRunningTime()
    {
        return (long) (_playerData.applicationTotalRunningTime + _applicationRunningTime);
    }
    
    void ApplicationRunningTimeCmd()
    {
        GetApplicationRunningTime();
    }

    /// <summary>
    /// Saves on quit whether or not a save was flagged.
    /// </summary>
    void OnApplicationQuit()
    {
        if (_playerData != null)
        {
            finalSavePlayerData();
        }
    }

    /// <summary>
    /// Accumulates play time every frame and performs at most one flagged save per frame, after the
    /// frame's Update calls.
    /// </summary>
    void LateUpdate()
    {
        _applicationRunningTime += Time.deltaTime;

        if (_savePlayerDataOnEndOfFrame)
        {
            finalSavePlayerData();
        }
    }

    public int GetBoughtCardsCount()
    {
        return _playerData.BoughtCardsCount;
    }

    public void SetBoughtCardsCount(int boughtCardsCount)
    {
        _playerData.BoughtCardsCount = boughtCardsCount;
    }

    public void AddBoughtCardsCount(int boughtCardsCount)
    {
        _playerData.BoughtCardsCount += boughtCardsCount;
    }

    /// <summary>
    /// Returns 0 when no profile exists yet.
    /// </summary>
    public int GetMenuEntrancesCounterOffer1()
    {
        return _playerData != null ? _playerData.MenuEntrancesCounterOffer1 : 0;
    }

    public void SetMenuEntrancesCounterOffer1(int amount)
    {
        _playerData.MenuEntrancesCounterOffer1 = amount;
    }

    public int GetMenuEntrancesCounterOffer2()
    {
        return _playerData.MenuEntrancesCounterOffer2;
    }

    public void SetMenuEntrancesCounterOffer2(int amount)
    {
        _playerData.MenuEntrancesCounterOffer2 = amount;
    }

    public string GetAdvertisingIdentifier()
    {
        return advertisingID;
    }

    public void SetClaimedCampaignChestsAmount(int amount)
    {
        _playerData.ClaimedCampaignChestsAmount = amount;
    }

    public int GetClaimedCampaignChestsAmount()
    {
        return _playerData.ClaimedCampaignChestsAmount;
    }

    /// <summary>
    /// Stops a running fade, then starts fading out unless fading out has been disabled.
    /// </summary>
    public void FadeOutGlobalVolume()
    {
        if (AudioVolumeCoroutine != null)
        {
            StopCoroutine(AudioVolumeCoroutine);
        }

        if (!GlobalFadeOutVolumeDisabled)
        {
            AudioVolumeCoroutine = StartCoroutine(GlobalVolumeOff());
        }
    }

    /// <summary>
    /// Stops a running fade, starts fading in and clears the disable flag for the next fade-out.
    /// </summary>
    public void FadeInGlobalVolume()
    {
        if (AudioVolumeCoroutine != null)
        {
            StopCoroutine(AudioVolumeCoroutine);
        }

        AudioVolumeCoroutine = StartCoroutine(GlobalVolumeOn());
        GlobalFadeOutVolumeDisabled = false;
    }

    /// <summary>
    /// Raises GlobalVolume by 20 per step, clamped to the default volume: starting at -60 with a
    /// default of 0 it takes three steps.
    /// </summary>
    IEnumerator GlobalVolumeOn()
    {
        float currentVolume;
        AudioMixerRef.GetFloat("GlobalVolume", out currentVolume);
        while (currentVolume < Instance.DefaultAudioMixerGlobalVolume)
        {
            currentVolume += 20f;
            AudioMixerRef.SetFloat("GlobalVolume", Mathf.Min(currentVolume, Instance.DefaultAudioMixerGlobalVolume));
            yield return CoroutineUtils.Realtime.WaitFor100Ms;
        }
    }

    public bool GetGDPRPopupWasShown()
    {
        return _playerData.GDPRPopupWasShown;
    }

    public void SetGetGDPRPopupWasShown(bool value)
    {
        _playerData.GDPRPopupWasShown = value;
    }

    public bool GetGDPRPersonalizedAds()
    {
        return _playerData.GDPRPersonalizedAdsConsent;
    }

    public void SetGDPRPersonalizedAds(bool value)
    {
        _playerData.GDPRPersonalizedAdsConsent = value;
    }

    public bool GetGDPRAnalyticsAndSupport()
    {
        return _playerData.GDPRAnalyticsAndSupportConsent;
    }

    public void SetGDPRAnalyticsAndSupport(bool value)
    {
        _playerData.GDPRAnalyticsAndSupportConsent = value;
    }

    /// <summary>
    /// Lowers GlobalVolume by 5 per step until it reaches -60: starting at 0 that is 12 steps of
    /// about 50 ms.
    /// </summary>
    IEnumerator GlobalVolumeOff()
    {
        float currentVolume;
        AudioMixerRef.GetFloat("GlobalVolume", out currentVolume);
        while (currentVolume > -60f)
        {
            currentVolume -= 5f;
            AudioMixerRef.SetFloat("GlobalVolume", currentVolume);
            yield return CoroutineUtils.Realtime.WaitFor50Ms;
        }
    }

    /// <summary>
    /// Picks the current stage's factor from a comma list, so stage 1 uses the first entry. A stage
    /// of 0 or past the list's end throws, and an unparsable entry leaves the factor unchanged.
    /// </summary>
    void processSpecialEventMultiplier(string multiplierAttribute, ref float multiplierToChange)
    {
        string[] multipliersString =
            SWRVE.GetPlatformSpecificResourceAttribute<string>("SpecialEvent", multiplierAttribute,
                "1.0, 1.0, 1.0, 1.0, 1.0").Split(',');
        float parsedMultiplier;
        if (float.TryParse(multipliersString[GetSpecialEventCurrentStage() - 1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsedMultiplier))
        {
            multiplierToChange = parsedMultiplier;
        }
    }

    /// <summary>
    /// Special tournaments take stage-specific factors; all other live events use 1 for all four
    /// multipliers.
    /// </summary>
    void setMultipliersForLiveEvent(Tournament tournament)
    {
        float enemyHealthMultiplier = 1;
        float eliteEnemyHealthMultiplier = 1;
        float enemyDamageMultiplier = 1;
        float eliteEnemyDamageMultiplier = 1;

        if (tournament.isSpecialTournament)
        {
            processSpecialEventMultiplier("EnemyHealthMultiplier", ref enemyHealthMultiplier);
            processSpecialEventMultiplier("EliteEnemyHealthMultiplier", ref eliteEnemyHealthMultiplier);
            processSpecialEventMultiplier("EnemyDamageMultiplier", ref enemyDamageMultiplier);
            processSpecialEventMultiplier("EliteEnemyDamageMultiplier", ref eliteEnemyDamageMultiplier);
        }

        addOrChangeDifficultyMultiplier(MultiplierType.EnemyHealth, GetHashCode(),
            enemyHealthMultiplier);
        addOrChangeDifficultyMultiplier(MultiplierType.EliteEnemyHealth, GetHashCode(),
            eliteEnemyHealthMultiplier);
        addOrChangeDifficultyMultiplier(MultiplierType.EnemyDamage, GetHashCode(),
            enemyDamageMultiplier);
        addOrChangeDifficultyMultiplier(MultiplierType.EliteEnemyDamage, GetHashCode(),
            eliteEnemyDamageMultiplier);
    }

    /// <summary>
    /// First chapter that still has an unfinished mission; when all are complete the last chapter
    /// is returned.
    /// </summary>
    public Chapter GetCurrentChapter()
    {
        List<Chapter> chapters = getCampaign().Chapters;
        foreach (Chapter chapter in chapters)
        {
            if (!IsChapterComplete(chapter))
            {
                return chapter;
            }
        }

        return chapters[chapters.Count - 1];
    }

    /// <summary>
    /// Null after the last chapter. A chapter not found in the list gives IndexOf -1, so the first
    /// chapter is returned.
    /// </summary>
    public Chapter GetNextChapter(Chapter chapter)
    {
        GalaxyCampaign campaign = getCampaign();
        int conterIndex = campaign.Chapters.IndexOf(chapter);
        if (conterIndex + 1 >= campaign.Chapters.Count)
        {
            return null;
        }

        return campaign.Chapters[conterIndex + 1];
    }

    /// <summary>
    /// A chapter with no missions counts as complete.
    /// </summary>
    public bool IsChapterComplete(Chapter chapter)
    {
        List<Mission> chapterMissions = chapter.GetAllMissions();
        foreach (Mission mission in chapterMissions)
        {
            if (!IsMissionComplete(mission))
            {
                return false;
            }
        }

        return true;
    }

    public List<Mission> GetUncompletedMissions(Chapter chapter)
    {
        List<Mission> chapterMissions = chapter.GetAllMissions();
        List<Mission> toCompleteLevels = new List<Mission>();
        foreach (Mission mission in chapterMissions)
        {
            if (!IsMissionComplete(mission))
            {
                toCompleteLevels.Add(mission);
            }
        }

        return toCompleteLevels;
    }

    /// <summary>
    /// A mission counts as complete only when it has a saved record with isFinished set.
    /// </summary>
    public bool IsMissionComplete(Mission mission)
    {
        SavedMissionData data = _playerData.GetMissionData(mission.id);
        return data != null && data.isFinished;
    }

    /// <summary>
    /// Counts finished missions over every chapter; setSessionDataForLevel and
    /// GetMissionHunterPointsReward use the result as a difficulty value.
    /// </summary>
    public int GetCompleteMissionCount()
    {
        List<Chapter> chapters = getCampaign().Chapters;
        int completeMissionsCount = 0;
        foreach (Chapter chapter in chapters)
        {
            foreach (Mission mission in chapter.GetAllMissions())
            {
                if (IsMissionComplete(mission))
                {
                    completeMissionsCount++;
                }
            }
        }

        return completeMissionsCount;
    }

    public bool IsSessionStartedByCityMap()
    {
        return _sessionData.startedByCityMap;
    }

    public int GetMissionHunterPointsReward(Mission mission)
    {
        return GetMissionHunterPointsReward(mission, GetCompleteMissionCount());
    }

    /// <summary>
    /// Base points times the curve at this difficulty, rounded: 50 × 1.3 gives 65.
    /// </summary>
    public int GetMissionHunterPointsReward(Mission mission, int difficulty)
    {
        return Mathf.RoundToInt(mission.hunterPoints *
                                getCampaign().EasyModeMultipliers.HunterPointsMultiplier.Evaluate(difficulty));
    }

    public int GetSessionDifficulty()
    {
        return _sessionData.difficultyLevel;
    }

    void ClearMissionProgress()
    {
        _playerData.ClearMissionProgress();
    }

    /// <summary>
    /// Searches every chapter's tile grid for the mission id and completes the first match; an
    /// unknown id only logs an error.
    /// </summary>
    void FinishMission(string missionId)
    {
        List<Chapter> chapters = getCampaign().Chapters;
        foreach (Chapter chapter in chapters)
        {
            CityTile[,] tileArray = chapter.tileArray;
            // Bounds are read from the array itself, so grids that do not start at index 0 are
            // scanned correctly.
            int rowMax = tileArray.GetUpperBound(0);
            int rowMin = tileArray.GetLowerBound(0);
            int columnMax = tileArray.GetUpperBound(1);
            int columnMin = tileArray.GetLowerBound(1);
            for (int row = rowMin; row <= rowMax; row++)
            {
                for (int column = columnMin; column <= columnMax; column++)
                {
                    CityTile tile = tileArray[row, column];
                    // Empty tiles and tiles without a mission are skipped by the null-conditional
                    // chain.
                    if (tile?.mission?.id == missionId)
                    {
                        SetLevelAsCompleted(tile.mission);
                        return;
                    }
                }
            }
        }

        Debug.LogError("Mission " + missionId + " not found!");
    }

    /// <summary>
    /// Resets points and goal index without raising onHunterPointsGoalChanged.
    /// </summary>
    void ResetHunterPoints()
    {
        _playerData.hunterPoints = 0;
        _playerData.currentHunterGoalIndex = 0;
    }
    
    /// <summary>
    /// One-based chapter number, returned boxed; a chapter not in the list gives 0.
    /// </summary>
    public object GetChapterNumber(Chapter chapter)
    {
        return getCampaign().Chapters.IndexOf(chapter) + 1;
    }

    /// <summary>
    /// A cost setting of 0 never disables the video. Otherwise it is disabled only for players with
    /// purchases when the remote GemsAlwaysForPayers flag is set.
    /// </summary>
    public bool IsRewardedVideoDisabledForGems(int currentGemsCostSetting = -1)
    {
        if (currentGemsCostSetting == 0)
        {
            return false;
        }

        bool gemsDisabled = SWRVE.GetPlatformSpecificResourceAttribute<bool>
            ("AdsRewardedVideos", "GemsAlwaysForPayers", false);
        if (getTotalNumberOfPurchasedIAPS() > 0)
        {
            if (gemsDisabled)
            {
                return true;
            }
        }

        return false;
    }

    public long GetFirstGameOpenTimestamp()
    {
        return _playerData.firstGameOpenTimestamp;
    }

    /// <summary>
    /// Creates the list on first access so callers never receive null.
    /// </summary>
    public List<string> GetClaimedAppsFlyerRewards()
    {
        if (_playerData.appsFlyerClaimedRewards == null)
        {
            _playerData.appsFlyerClaimedRewards = new List<string>();
        }

        return _playerData.appsFlyerClaimedRewards;
    }

    public void AddClaimedAppsFlyerReward(string rewardHash)
    {
        if (_playerData.appsFlyerClaimedRewards == null)
        {
            _playerData.appsFlyerClaimedRewards = new List<string>();
        }

        _playerData.appsFlyerClaimedRewards.Add(rewardHash);
    }

    /// <summary>
    /// With LocalTimestamps (default true) the event starts at midnight on the first day of the
    /// current month; otherwise a remote "year-month-day-hour-minute-second" string is parsed.
    /// </summary>
    public long GetSpecialEventStartTimestamp()
    {
        if (SWRVE.GetPlatformSpecificResourceAttribute<bool>("SpecialEvent", "LocalTimestamps", true))
        {
            DateTime toBase;
            if (getLocalTime)
            {
                toBase = Utils.getDateTimeFromTimestamp(Utils.getLocalTimestamp());
            }
            else
            {
                toBase = Utils.getServerToLocalDateTime();
            }

            // A base date of 17 March gives 1 March 00:00.
            return Utils.getTimestampFromDatetime(new DateTime(toBase.Year, toBase.Month, 1, 0, 0, 0));
        }
        else
        {
            string[] attribute =
                SWRVE.GetPlatformSpecificResourceAttribute<string>("SpecialEvent", "StartTimestamp",
                    "2019-12-12-0-0-0").Split('-');
            // int.Parse throws when a part of the remote string is not a number or fewer than six
            // parts exist.
            int year = int.Parse(attribute[0]);
            int month = int.Parse(attribute[1]);
            int day = int.Parse(attribute[2]);
            int hour = int.Parse(attribute[3]);
            int minute = int.Parse(attribute[4]);
            int second = int.Parse(attribute[5]);
            return Utils.getTimestampFromDatetime(new DateTime(year, month, day, hour, minute, second,
                DateTimeKind.Local));
        }
    }

    /// <summary>
    /// With LocalTimestamps the event ends on the last day of the current month; otherwise a remote
    /// six-part string is parsed like the start.
    /// </summary>
    public long GetSpecialEventEndTimestamp()
    {
        if (SWRVE.GetPlatformSpecificResourceAttribute<bool>("SpecialEvent", "LocalTimestamps", true))
        {
            DateTime toBase;
            if (getLocalTime)
            {
                toBase = Utils.getDateTimeFromTimestamp(Utils.getLocalTimestamp());
            }
            else
            {
                toBase = Utils.getServerToLocalDateTime();
            }

            DateTime localEnd = new DateTime(toBase.Year, toBase.Month, 1, 0, 0, 0);
            localEnd = localEnd.AddMonths(1);
            // The first of next month minus one day at 00:00: for March this is 31 March 00:00,
            // the start of that day rather than its end.
            return Utils.getTimestampFromDatetime(localEnd.AddDays(-1));
        }
        else
        {
            string[] attribute =
                SWRVE.GetPlatformSpecificResourceAttribute<string>("SpecialEvent", "EndTimestamp",
                    "2019-12-31-23-59-59").Split('-');
            int year = int.Parse(attribute[0]);
            int month = int.Parse(attribute[1]);
            int day = int.Parse(attribute[2]);
            int hour = int.Parse(attribute[3]);
            int minute = int.Parse(attribute[4]);
            int second = int.Parse(attribute[5]);
            return Utils.getTimestampFromDatetime(new DateTime(year, month, day, hour, minute, second,
                DateTimeKind.Local));
        }
    }

    /// <summary>
    /// Stages count from 1; 0 means no stage is active, which isSpecialEventInTimeScope rejects.
    /// </summary>
    public int GetSpecialEventCurrentStage()
    {
        return _playerData.specialEventCurrentStage;
    }

    public void SetSpecialEventCurrentStage(int stage)
    {
        if (_playerData != null)
            _playerData.specialEventCurrentStage = stage;
    }

    public bool SpecialEventDoneAlreadyOnce()
    {
        return _playerData.currentEventDoneAlreadyOnce;
    }

    public void SetSpecialEventDoneAlreadyOnce(bool state)
    {
        if (_playerData != null)
            _playerData.currentEventDoneAlreadyOnce = state;
    }

    /// <summary>
    /// Number of comma-separated entries in the remote stage list; the default list has five.
    /// </summary>
    public int GetSpecialEventStagesCount()
    {
        return SWRVE.GetPlatformSpecificResourceAttribute<string>("SpecialEvent", "Stages", "3, 0, 1, 2, 3").Split(',')
            .Length;
    }

    /// <summary>
    /// Entry at stage − 1 of the goals list; int.Parse accepts the spaces left around each entry by
    /// the split.
    /// </summary>
    public int GetCurrentStageGoal()
    {
        return int.Parse(SWRVE.GetPlatformSpecificResourceAttribute<string>("SpecialEvent", "StagesGoals",
            "10, 100, 100, 20, 10").Split(',')[GetSpecialEventCurrentStage() - 1]);
    }

    /// <summary>
    /// Mode number of the current stage, read from the same list GetSpecialEventStagesCount counts.
    /// </summary>
    public int GetSpecialEventCurrentStageModeNumber()
    {
        return int.Parse(
            SWRVE.GetPlatformSpecificResourceAttribute<string>("SpecialEvent", "Stages", "3, 0, 1, 2, 3").Split(',')[
                GetSpecialEventCurrentStage() - 1]);
    }

    /// <summary>
    /// All four checks must pass: time window, a matching panel scheme, every stage mode found and
    /// every skill reward known.
    /// </summary>
    public bool IsSpecialEventInProgress()
    {
        return isSpecialEventInTimeScope() && isSpecialEventSwrvePanelSchemeAvailable() &&
               areAllSpecialEventSwrveStagesAvailable() && areAllSpecialEventSwrveRewardsAvailable();
    }

    /// <summary>
    /// The stage must lie between 1 and the stage count, and the current time must fall within the
    /// start and end timestamps inclusive.
    /// </summary>
    private bool isSpecialEventInTimeScope()
    {
        long startTimestamp = Instance.GetSpecialEventStartTimestamp();
        long endTimestamp = Instance.GetSpecialEventEndTimestamp();
        long currentTimestamp = Utils.getServerToLocalTimestamp();
        if (getLocalTime)
        {
            currentTimestamp = Utils.getLocalTimestamp();
        }
        return _playerData.specialEventCurrentStage > 0 &&
               _playerData.specialEventCurrentStage <= GetSpecialEventStagesCount() &&
               currentTimestamp >= startTimestamp && currentTimestamp <= endTimestamp;
    }
    
    /// <summary>
    /// True when any configured scheme's name equals the remote PanelScheme value.
    /// </summary>
    private static bool isSpecialEventSwrvePanelSchemeAvailable()
    {
        string panelScheme =
            SWRVE.GetPlatformSpecificResourceAttribute<string>("SpecialEvent", "PanelScheme", "Default");
        return instance.specialLiveEventSchemes.Any(x => x.SwrveSchemeName.Equals(panelScheme));
    }

    /// <summary>
    /// Reads the stages as a remote int array; an empty array passes, and any mode without a
    /// matching stage fails.
    /// </summary>
    private static bool areAllSpecialEventSwrveStagesAvailable()
    {
        int[] stagesModes = SWRVE.GetResourceAttributeArray<int>("SpecialEvent", "Stages", new int[0]);
        for (int i = 0; i < stagesModes.Length; ++i)
        {
            if (instance.SpecialLiveEventStagesLookupHelper.GetSpecialEventStage(stagesModes[i]) == null)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Checks main and alternative rewards together; each skill reward must name a skill present in
    /// the skills dictionary.
    /// </summary>
    private static bool areAllSpecialEventSwrveRewardsAvailable()
    {
        List<CustomReward> allRewards = instance.GetSpecialEventMainRewards();
        allRewards.AddRange(instance.GetSpecialEventAlternativeRewards());
        for (int i = 0; i < allRewards.Count; ++i)
        {
            CustomReward reward = allRewards[i];
            if (reward.rewardType == RewardType.REWARD_SKILL && reward.rewardType != RewardType.REWARD_COINS)
            {
                // "SKILL_TURRET" becomes "TURRET" before the lookup.
                string skillType = reward.rewardName.Replace("SKILL_", string.Empty);
                if (!instance.getSkills().SkillsDictionary.ContainsKey(skillType))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public int GetSpecialEventCurrentHighscore()
    {
        return _playerData.currentSpecialEventScore;
    }

    public void SetSpecialEventCurrentHighscore(int score)
    {
        _playerData.currentSpecialEventScore = score;
    }

    public SpecialEventStage GetCurrentSpecialEventStage()
    {
        return SpecialLiveEventStagesLookupHelper.GetSpecialEventStage(GetSpecialEventCurrentStageModeNumber());
    }

    public void SetSpecialEventCustomReward(CustomReward customReward)
    {
        _sessionData.specialEventCustomReward = customReward;
    }

    public CustomReward GetSpecialEventCustomReward()
    {
        return _sessionData.specialEventCustomReward;
    }

    /// <summary>
    /// Entry for the current stage, falling back to 1 when the stage is out of range or the entry
    /// does not parse.
    /// </summary>
    public int GetCurrentStageEnterCost()
    {
        string[] result = SWRVE.GetPlatformSpecificResourceAttribute<string>("SpecialEvent", "EnterCost",
            "1, 1, 1, 1, 1").Split(',');
        int index = Instance.GetSpecialEventCurrentStage() - 1;
        if (index < 0 || index >= result.Length)
        {
            return 1;
        }

        int resultValue;
        if (int.TryParse(result[index], out resultValue))
        {
            return resultValue;
        }

        return 1;
    }

    /// <summary>
    /// One CustomReward per comma-separated entry of the remote list.
    /// </summary>
    public List<CustomReward> GetSpecialEventMainRewards()
    {
        string[] result =
            SWRVE.GetPlatformSpecificResourceAttribute<string>("SpecialEvent", "Rewards",
                "100 COINS, 100 COINS, 100 COINS, 100 COINS, 100 COINS").Split(',');
        List<CustomReward> rewards = new List<CustomReward>(result.Length);
        for (int i = 0; i < result.Length; ++i)
        {
            rewards.Add(new CustomReward(result[i]));
        }

        return rewards;
    }

    public List<CustomReward> GetSpecialEventAlternativeRewards()
    {
        string[] result =
            SWRVE.GetPlatformSpecificResourceAttribute<string>("SpecialEvent", "AlternativeRewards",
                "100 COINS, 100 COINS, 100 COINS, 100 COINS, 100 COINS").Split(',');
        List<CustomReward> rewards = new List<CustomReward>(result.Length);
        for (int i = 0; i < result.Length; ++i)
        {
            rewards.Add(new CustomReward(result[i]));
        }

        return rewards;
    }

    /// <summary>
    /// After the event has been completed once, the alternative list replaces the main list.
    /// </summary>
    public List<CustomReward> GetSpecialEventCurrentRewards()
    {
        if (SpecialEventDoneAlreadyOnce())
        {
            return GetSpecialEventAlternativeRewards();
        }
        else
        {
            return GetSpecialEventMainRewards();
        }
    }

    /// <summary>
    /// Returns 0 when no profile exists yet.
    /// </summary>
    public long GetLastSpecialEventEndTimestamp()
    {
        if (_playerData != null)
        {
            return _playerData.lastSpecialEventEndTimestamp;
        }

        return 0;
    }

    public void SetLastSpecialEventEndTimestamp(long timestamp)
    {
        if (_playerData != null)
        {
            _playerData.lastSpecialEventEndTimestamp = timestamp;
        }
    }

    public bool isFacebookChestClaimed()
    {
        return _playerData.facebookChestClaimed;
    }

    public bool isFacebookTicketsClaimed()
    {
        return _playerData.facebookTicketsClaimed;
    }

    public void setFacebookChestClaimed(bool claimed)
    {
        _playerData.facebookChestClaimed = claimed;
    }

    public void setFacebookTicketsClaimed(bool claimed)
    {
        _playerData.facebookTicketsClaimed = claimed;
    }
    
    /// <summary>
    /// Subtracts spent invites from the stored count of successful invites.
    /// </summary>
    public void spendSuccessfulInvites(int invites)
    {
        _playerData.totalSuccessfullyInvitedFriends -= invites;
    }

    public int getInviteRewardsCollected()
    {
        return _playerData.inviteRewardsCollected;
    }

    public void incrementInviteRewardsCollected()
    {
        _playerData.inviteRewardsCollected += 1;
    }
	
    public int getSuccessfulInvitesCount()
    {
        return _playerData.totalSuccessfullyInvitedFriends;
    }


    public bool hasUserInvitedEnterRewardClaimed()
    {
        return _playerData.userInvitedEnterRewardClaimed;
    }

    public void setUserInvitedEnterRewardClaimed()
    {
        _playerData.userInvitedEnterRewardClaimed = true;
    }

    public bool hasUserInvitedLevelReachedRewardClaimed()
    {
        return _playerData.userInvitedLevelReachedRewardClaimed;
    }

    public void setUserInvitedLevelReachedRewardClaimed()
    {
        _playerData.userInvitedLevelReachedRewardClaimed = true;
    }
    
    public bool hasPlayerSeenInviteFriendReminder()
    {
		return _playerData.inviteFriendReminderSeen;
	}

    /// <summary>
    /// Shown only when the feature is on remotely, the reminder is unseen, and the next mission
    /// number reaches the remote threshold, default 1000.
    /// </summary>
    public bool shouldPlayerSeeInviteFriendReminder()
    {
		return SWRVE.GetResourceAttribute("Features", "InviteFriend", false) && !hasPlayerSeenInviteFriendReminder() && ((getHighestCompletedLevel() + 1) >= SWRVE.GetResourceAttribute("Features", "InviteFriendReminderMap", 1000));
	}

    public void setPlayerSeenInviteFriendReminder()
    {
        _playerData.inviteFriendReminderSeen = true;
    }

    /// <summary>
    /// Makes sure the box byte list exists and has an entry for level, reporting through
    /// shouldSaveData whether it had to change.
    /// </summary>
    void fillBoxListIfNeccessary(int level, out bool shouldSaveData, bool saveProfileAutomatically = true)
    {
        shouldSaveData = false;

        if (_playerData.collectedBoxes == null)
        {
            _playerData.collectedBoxes = new List<byte>();
            shouldSaveData = true;
        }

        if (_playerData.collectedBoxes.Count <= level)
        {
            // Appends level + 1 zero bytes, which leaves at least level + 1 entries: a list of 3
            // entries asked for level 5 grows to 9.
            for (int i = 0; i <= level; ++i)
            {
                _playerData.collectedBoxes.Add(0);
            }

            shouldSaveData = true;
        }
    }

    /// <summary>
    /// May grow the box list first and, if it did and saving is allowed, flags a save before
    /// reading the bit.
    /// </summary>
    public bool isBoxObtained(int level, int boxIndex, bool saveProfileAutomatically = true)
    {
        fillBoxListIfNeccessary(level, out bool shouldSaveData);
        if (shouldSaveData && saveProfileAutomatically)
        {
            savePlayerData();
        }

        return ((_playerData.collectedBoxes[level] >> boxIndex) & 1) == 1;
    }

    /// <summary>
    /// Grows the list if needed, then sets the box's bit; no save is flagged here.
    /// </summary>
    public void setBoxObtained(int level, int boxIndex, bool saveProfileAutomatically = true)
    {
        fillBoxListIfNeccessary(level, out bool shouldSaveData, saveProfileAutomatically);

        _playerData.collectedBoxes[level] |= (byte) (1 << boxIndex);
    }

    /// <summary>
    /// Counts set bits in the level's byte: 0b101 gives 2. Returns 0 for a level with no entry.
    /// </summary>
    public int getBoxesObtainedCount(int level)
    {
        if (_playerData.collectedBoxes == null || _playerData.collectedBoxes.Count <= level)
        {
            return 0;
        }

        int boxObtained = 0;
        for (byte val = _playerData.collectedBoxes[level]; val != 0; val >>= 1)
        {
            boxObtained += val & 1;
        }

        return boxObtained;
    }

    /// <summary>
    /// Counts the set bits of the session's box byte.
    /// </summary>
    public int getSessionBoxesObtainedCount(int level)
    {
        int boxObtained = 0;
        for (byte val = _sessionData.currentMissionBoxesObtained; val != 0; val >>= 1)
        {
            boxObtained += val & 1;
        }

        return boxObtained;
    }

    public bool isSessionBoxObtained(int boxIndex)
    {
        return ((_sessionData.currentMissionBoxesObtained >> boxIndex) & 1) == 1;
    }

    /// <summary>
    /// The byte holds eight box bits, so box indices 0 to 7 can be recorded.
    /// </summary>
    public void setSessionBoxObtained(int boxIndex)
    {
        _sessionData.currentMissionBoxesObtained |= (byte) (1 << boxIndex);
    }
    
    /// <summary>
    /// Counts only while the remote FailuresToPopupOffer setting is above 0; the byte counter wraps
    /// to 0 after 255.
    /// </summary>
    public void incrementFailuresForPopupOfferCount()
    {
        if (SWRVE.GetResourceAttribute<int>("Shop", "FailuresToPopupOffer", 3) <= 0)
        {
            return;
        }
		
        ++_playerData.failuresForPopupOfferCount;
    }

    public void setFailuresForPopupOfferCount(byte count)
    {
        _playerData.failuresForPopupOfferCount = count;
    }

    public byte getFailuresForPopupOfferCount()
    {
        return _playerData.failuresForPopupOfferCount;
    }

    public bool seenFailuresPopupOfferFirstTime()
    {
        return _playerData.seenFailuresPopupOfferFirstTime;
    }

    public void setSeenFailuresPopupOfferFirstTime()
    {
        _playerData.seenFailuresPopupOfferFirstTime = true;
    }
    
    
    /// <summary>
    /// Stored as given; the timestamp format is up to the callers.
    /// </summary>
    public void setLastSeenInMenuTimestamp(long timestamp)
    {
        _playerData.lastSeenInMenuTimestamp = timestamp;
    }

    public long getLastSeenInMenuTimestamp()
    {
        return _playerData.lastSeenInMenuTimestamp;
    }
}
