/*
 * Runs a single gameplay level. At startup it hides the player, fills the skill slots, builds the
 * object pools once, starts the session and applies the mission's lighting and weather. After that
 * it serves other components with pause and resume, popups, UI element factories, camera shake and
 * material-scale tweens. Ending goes through endGame, which, for campaign missions only, freezes
 * the player and after a delay calls displayEndResults. That method either shows the results or
 * opens the revive popup, at most once per run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using CodeStage.AdvancedFPSCounter;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Scripting;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;

public class LevelController : MonoBehaviour {
    public ResultsScreenHandler     resultsScreen;
    public FailureScreenHandler     revivePopup;
    public RewardProgressBar        rewardProgressbar;
    public PopupHandler             popupScreen;
    public GameObject               tutorialMessageBox;
    public Camera                   uiCamera;
    public Camera                   mainCamera;
    public GameObject               actionShotCamera; 
    public WeaponSwitchHandler      weaponSwitchHandler;
    [HideInInspector] public bool   gameRunning     = false;
    public GameObject               player;

    public PauseScreenHandler       pauseScreen;
    public GameObject               skillSlotsBase;
    /// <summary>
    /// Filled by populatePlayerSkills from Start, so getSlot, SetAllSkillsInteractable and
    /// GetPlayerSkillSlots see null until then.
    /// </summary>
    private SkillSlot[]             _skillSlots;

    public HealthBarElement         healthBarPrefab;
    public DurationElement          durationElement;
    public CurrencyGameplayHandler  hcCounter;
    public CurrencyGameplayHandler  usableRevivesCounter;
    public CurrencyGameplayHandler  ticketsCounter;
    public Material[]               uiScalableMaterials;
    /// <summary>
    /// The "_Scale" property id is looked up once and shared by every material tween and reset
    /// below.
    /// </summary>
    private static readonly int shaderScaleId = Shader.PropertyToID("_Scale");

    public CityEnemySpawner         cityEnemySpawner;
    [Required]
    public GameObject               directionalLightObject;
    [Required]
    public GameObject               spotLightObject;
    [Required]
    public GameObject               rainGameObject;
    [Required]
    public GameObject               heavyRainGameObject;
    [Required]
    public GameObject               snowGameObject;

    private readonly Vector3 _meshRendererShadowDirection = new Vector3(0, -1, 1);

    private const float _meshRendererAttenuate              = 180.0f;
    private const float _meshRendererRadius                 = 225.0f;

    protected HealthHandler _playerHealthHandler;
    private bool _playerGodModePreviousState                = false;
    
    private List<GameObject>    _players                   = new List<GameObject>();
    
    private EnemySpawner            enemySpawner;
    private bool                    _initDone               = false;
    private List<Vector3>           _playerSpawns;

    private static LevelController _instance;

    /// <summary>
    /// Looked up lazily with FindObjectOfType and cached. With no controller in the scene the
    /// result is null and the search repeats on the next access, and Unity's overloaded null check
    /// also triggers a new search once the cached one is destroyed.
    /// </summary>
    public static LevelController Instance {
        get {
            if (_instance == null)
                _instance = FindObjectOfType<LevelController>();
            return _instance;
        }
    }

    /// <summary>
    /// Guards endGame so only one delayed results coroutine starts. delayedEndResults clears it
    /// just before displayEndResults, so a later endGame can schedule results again.
    /// </summary>
    private bool EndResultsAlreadyActivated = false;

    public delegate void AIKill();
    public AIKill AIKillCallback;

    public delegate void EnemyDeathDelegate(GameObject enemy, GameObject attacker, string sourceId,
        bool isDamageFromGear);
    public EnemyDeathDelegate onEnemyDeath;

    private TargetAimJoystickHandler _targetAimJoystickHandler;

    private void Awake()
    { 
        SpawnerUtils.player = player.transform;
        
        // GetComponent on the next line still finds components on the now inactive player.
        player.SetActive(false);
        _playerHealthHandler    = player.GetComponent<HealthHandler>();
        // GameObject.Find only returns active objects, so the joystick element must be active when
        // Awake runs, or GetComponent is called on null and throws.
        _targetAimJoystickHandler = GameObject.Find("TargetAimJoystickActiveElement").GetComponent<TargetAimJoystickHandler>();
    }

    private void toggleSpawner(string obj) {
        if (enemySpawner) {
            enemySpawner.SetSpawnerActive(!enemySpawner.IsSpawnerActive());
        }
    }

    /// <summary>
    /// The order matters: the skill slots and the spawner are set up first, the pools and the
    /// session only on the first run, then the day-time config is chosen, and only after that is
    /// the lighting applied from it.
    /// </summary>
    public virtual void Start() {
        Input.multiTouchEnabled = true;
        tutorialMessageBox.SetActive(false);
        
        populatePlayerSkills();
        
        enemySpawner        = player.GetComponent<EnemySpawner>();

        // The spawner starts active only once the player has completed any level (highest
        // completed index 0 or more) or the basic tutorial may be skipped.
        enemySpawner.SetSpawnerActive(GameData.Instance.getHighestCompletedLevel() >= 0 || GameData.swrveSkipBasicTutorial); 

        GameData.Instance.ClearAllMultipliersBesidesFirstOne();
        
        RestartScalableMaterialsScale();
        
        // Start is public and virtual, so this flag keeps pool creation and StartGame from running
        // twice on the same controller.
        if (!_initDone) {
            _initDone   = true;
            
            // The enemy config is set from the current mission before any pool is built. Only the
            // equipment pools receive a list, the active skills; the other three get null.
            EnemyConfig.initialize(GameData.Instance.GetCurrentMission());
            
            PoolConfig.initializeEnemiesExplosions();
            ListConfig<EnemySpecs, EnemyIds>.createPools(null);
            ListConfig<WeaponSpecs, WeaponIds>.createPools(null);
            ListConfig<PoolSpecs, PoolIds>.createPools(null);
            ListConfig<EquipmentSpecs, EquipmentIds>.createPools(GameData.Instance.getActiveSkills());

            if (resultsScreen != null) {
                resultsScreen.gameObject.SetActive(false);
            }

            if (rewardProgressbar != null) {
                rewardProgressbar.gameObject.SetActive(false);
            }
            
            StartGame();
            
            GameData.Instance.sessionStarted();
            if (!GameData.Instance.isLiveEventSession()) {
                GameData.Instance.sessionStarted();
            }
        }

        GameData.Instance.FadeInGlobalVolume();

        Mission mission = GameData.Instance.GetCurrentMission();
        
        if (mission.MissionType == MissionType.LiveEvent) {
            // Seeding with the session's level seed makes the random day-time pick below repeat
            // for the same seed in live events.
            UnityEngine.Random.InitState(GameData.Instance.getSessionLevelSeed());
        }
        
        if (mission.RandomDayTime) {
            // Random.Range with int arguments excludes the maximum, so with three configs the
            // index is 0, 1 or 2. An empty array makes the index access throw.
            mission.DayTimeConfigToPick =
                mission.DayTimeConfigsToChooseFrom[UnityEngine.Random.Range(0, mission.DayTimeConfigsToChooseFrom.Length)];
        } else {
            mission.DayTimeConfigToPick = mission.DayTimeConfig;
        }
        
        adjustMissionLightning();
    }

    /// <summary>
    /// Clears isRevived as well, so each new run may offer the revive popup again.
    /// </summary>
    private void StartGame() {
        gameRunning     = true;
        Time.timeScale  = 1f;
        isRevived       = false;
    }

    /// <summary>
    /// Acts only in the scene named "Game". It pauses the game and replaces any open popup. The
    /// confirm action is empty and the other button quits, so timeScale stays at 0 unless something
    /// else resumes the game.
    /// </summary>
    private void CheckInFromAnotherDeviceDelegate() {
        if (SceneManager.GetActiveScene().name == "Game") {
            pauseGame();

            if (popupScreen.IsOpened()) {
                popupScreen.ClosePopup();
            }
            
            popupScreen.ShowPopup(Localizer.text("OTHER_ACCOUNT_LOGIN"), 
                Localizer.text("OTHER_ACCOUNT_LOGIN_POPUP"),
                "OTHER_ACCOUNT_LOGGEDIN",
                Localizer.text("RECONNECT"), 
                Localizer.text("EXIT"),
                null, 
                null, 
                false, 
                false,
                false,
                () => {}, 
                Utils.ForceQuit, 
                null);
        }
    }

    /// <summary>
    /// Outside the "Game" scene nothing happens and onRetry is never called. Retry runs onRetry and
    /// then closes the popup but does not resume, so play stays frozen unless onRetry calls
    /// resumeGame.
    /// </summary>
    public void ShowNoInternetPopup(Action onRetry) {
        if (SceneManager.GetActiveScene().name == "Game") {
            pauseGame();

            if (popupScreen.IsOpened()) {
                popupScreen.ClosePopup();
            }

            popupScreen.ShowPopup(Localizer.text("SYS_NO_CONNECTION_TITLE"),
                Localizer.text("SYS_NO_CONNECTION_MESSAGE"),
                "InternetConnectionCheckPopup",
                Localizer.text("RECONNECT"),
                "NoInternet",
                null,
                null,
                false,
                false,
                false,
                () => {
                    onRetry();
                    popupScreen.ClosePopup();
                },
                Utils.ForceQuit, 
                null);
        }
    }

    private void AfterRestart() {
        GameData.Instance.Player.RestoreTrial();
        TransitionManager.Instance.transitionTo("MainMenu");
    }

    public static void increaseMeshBounds(GameObject go, float meshBoundIncrease) {
    }

    /// <summary>
    /// Kills any running scale tween on each material, then tweens linearly from 1.0 to 1.25 over 2
    /// seconds. It always starts at 1.0, so a material still easing back from an exit jumps to 1.0
    /// first.
    /// </summary>
    public void ScalableMaterialsOnTriggerEnter() {
        foreach (var scalableMaterial in uiScalableMaterials) {
            DOTween.Kill(scalableMaterial);
            DOTween.To(value => scalableMaterial.SetFloat(shaderScaleId, value),
                    1.0f, 1.25f, 2.0f)
                .SetEase(Ease.Linear)
                .SetTarget(scalableMaterial);
        }
    }

    public void ScalableMaterialsOnTriggerExit() {
        foreach (var scalableMaterial in uiScalableMaterials) {
            DOTween.Kill(scalableMaterial);
            // Starts from the material's current value, so leaving halfway through the enter tween
            // (about 1.125) eases back from there to 1.0.
            DOTween.To(
                    value => scalableMaterial.SetFloat(shaderScaleId, value),
                    scalableMaterial.GetFloat(shaderScaleId), 1.0f, 2.0f)
                .SetEase(Ease.Linear)
                .SetTarget(scalableMaterial);
        }
    }

    /// <summary>
    /// Start calls this so each shared material begins the level at 1.0, whatever value an earlier
    /// tween left on it.
    /// </summary>
    public void RestartScalableMaterialsScale() {
        foreach (var scalableMaterial in uiScalableMaterials) {
            scalableMaterial.SetFloat(shaderScaleId, 1.0f);
        }
    }

    /// <summary>
    /// Each call clones the prefab and places the clone under the prefab's own parent. Passing
    /// false keeps the prefab's local position, rotation and scale. The caller owns the new object.
    /// </summary>
    public HealthBarElement requestHealthElement() {
        HealthBarElement healthElement = Instantiate(healthBarPrefab).GetComponent<HealthBarElement>();
        healthElement.transform.SetParent(healthBarPrefab.transform.parent, false);

        return healthElement;
    }

    public DurationElement RequestDurationElement() {
        DurationElement durationElement = Instantiate(this.durationElement).GetComponent<DurationElement>();
        durationElement.transform.SetParent(this.durationElement.transform.parent, false);

        return durationElement;
    }

    protected virtual void OnApplicationPause(bool pause) {
        if (pause != pauseScreen.isPaused() && gameRunning) {
        }
    }

    /// <summary>
    /// There is no range check. An index outside the slots found by populatePlayerSkills throws,
    /// and a call before that method has run dereferences null.
    /// </summary>
    public SkillSlot getSlot(int index) {
        return _skillSlots[index];
    }

    public void stopPlayer() {
        player.GetComponent<MovementHandler>().setTarget(null);
        player.GetComponent<ThirdPersonCharacter>().Stop();
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so a paused game holds the activation. A destroyed object
    /// is skipped, and the callback then runs as a nested coroutine that this one waits for.
    /// </summary>
    private IEnumerator activateObjectCoroutine(GameObject go, float delay, IEnumerator doneCallback) {
        yield return new WaitForSeconds(delay);

        if (go) {
            go.SetActive(true);
        }

        if (doneCallback != null) {
            yield return StartCoroutine(doneCallback);
        }
    }

    public void activateObject(GameObject go, float delay, IEnumerator doneCallback) {
        StartCoroutine(activateObjectCoroutine(go, delay, doneCallback));
    }

    public void SetAllSkillsInteractable(bool active) {
        for (var i = 0; i < 3; i++) {
            getSlot(i).setButtonInteractable(active);
        }
    }

    public SkillSlot[] GetPlayerSkillSlots()
    {
        return _skillSlots;
    }

    public void populatePlayerSkills() {
        // Without includeInactive, GetComponentsInChildren returns only slots on active objects.
        // Slots hidden by an earlier call are therefore not found again if this runs a second
        // time.
        _skillSlots = skillSlotsBase.GetComponentsInChildren<SkillSlot>();
        foreach (var skillSlot in _skillSlots) {
            // skillIndex maps into the active skills array. With two active skills, slots 0 and 1
            // get their specs and the player, while slot 2 is cleared with nulls and hidden, as is
            // any slot whose id is NONE.
            if (skillSlot.skillIndex < GameData.Instance.getActiveSkills().Length) {
                var slotId = GameData.Instance.getActiveSkills()[skillSlot.skillIndex];
                if (slotId != EquipmentIds.NONE) {
                    EquipmentSpecs equipmentSpec = ListConfig<EquipmentSpecs, EquipmentIds>.getSpecs(slotId);
                    skillSlot.init(equipmentSpec, player);
                    skillSlot.gameObject.SetActive(true);
                } else {
                    skillSlot.init(null, null);
                    skillSlot.gameObject.SetActive(false);
                }
            } else {
                skillSlot.init(null, null);
                skillSlot.gameObject.SetActive(false);
            }
        }
    }

    public void pauseGame() {
        gameRunning = false;
        GameData.Instance.FadeOutGlobalVolume();
        // A zero time scale also freezes the WaitForSeconds in the end-game and evacuation
        // coroutines until resumeGame.
        Time.timeScale = 0f;
    }
    public void stopGame() {
        gameRunning = false;
    }

    public void resumeGame() {
        Time.timeScale = 1f;
        gameRunning = true;
        GameData.Instance.FadeInGlobalVolume();
    }

    public void completeMission() {
        MissionController.Instance.CompleteObjectives();
        endGame(0f);
    }

    public void AllObjectivesCompleted() {
        player.GetComponent<IngameTextHandler>().showText(Localizer.text("PLAYER_ALL_COMPLETE"), 5f);
        updateTutorialStatus();
    }

    /// <summary>
    /// Session levels 0, 1 and 2 each set their own tutorial flags, and level 2 sets two. Any other
    /// level changes nothing.
    /// </summary>
    private void updateTutorialStatus () {
        var level = GameData.Instance.getSessionLevel();
        if (level == 0) {
            GameData.Instance.tutorialFirstGameplayCompleted = true;
        } else if (level == 1) {
            GameData.Instance.tutorialAbilityUpgradeCompleted = true;
        } else if (level == 2) {
            GameData.Instance.tutorialGearUpgradeCompleted = true;
            GameData.Instance.tutorialMedkitGameplayCompleted = true;
        }
    }

    public void evacuateEndGame() {
        StartCoroutine(evacuateCoroutine());
    }

    /// <summary>
    /// Disables the player and turns on god mode tagged with the objective source. It adds the
    /// helicopter animation after 0.75 s and completes the mission 8.5 s later, 9.25 s of scaled
    /// time in all.
    /// </summary>
    private IEnumerator evacuateCoroutine() {
        var playerController = player.GetComponent<PlayerController>();
        var healthHandler = player.GetComponent<HealthHandler>();

        playerController.disablePlayer();
        healthHandler.SetGodMode(true, "Objective.CaptureAreaEvacuate");

        yield return new WaitForSeconds(.75f);

        player.AddComponent<HelicopterEvacuationAnimationHandler>();

        yield return new WaitForSeconds(8.5f);

        debugEndGame(true);
    }

    /// <summary>
    /// The failure path only sets health to 0 and does not call endGame itself.
    /// </summary>
    public void debugEndGame(bool completed) {
        if (completed) {
            completeMission();
        } else {
            player.GetComponent<HealthHandler>().setHealth(0.0f);
        }
    }

    private IEnumerator delayedEndResults(float delay)
    {
        yield return new WaitForSeconds(delay);

        EndResultsAlreadyActivated = false;
        displayEndResults();
    }

    /// <summary>
    /// success needs a living player with every mandatory objective done, and a dead player only
    /// records the death. Results are shown at once on success, after an earlier revive, or without
    /// a ready revive ad. Otherwise, for example on the first death with an ad ready, the revive
    /// popup opens and its cancel shows the failure results.
    /// </summary>
    public virtual void displayEndResults() {
        gameRunning = false;
        bool success = false;

        if (_playerHealthHandler.isDead()) {
            GameData.Instance.recordDeath();
        } else if (MissionController.Instance.AreAllMandatoryObjectivesCompleted()) {
            success = true;
        }

        if (success) {
            resultsScreen.showResults(success);
            return;
        }

        if (isRevived) {
            resultsScreen.showResults(success);
            return;
        }

        if (!AdsManager.inst.IsAdsReady(AdsPos.Revive)) {
            resultsScreen.showResults(success);
            return;
        }
        
        // Set before the popup opens, so a second failure in the same run goes straight to the
        // results.
        isRevived = true;
        
        revivePopup.SetCancel(() => {
            resultsScreen.showResults(success);
        });
        revivePopup.gameObject.SetActive(true);
    }

    /// <summary>
    /// Progress is saved only when the player is alive and every mandatory objective is done.
    /// City-map sessions are stored by mission and other sessions by level index, along with each
    /// completed optional objective's index. The health percentage and the LevelInfo cleanup happen
    /// in every case.
    /// </summary>
    public void endGameEvents()
    {
        if (AFPSCounter.Instance != null)
            AFPSCounter.Instance.CountFPSMedian();

        GameData.Instance.SetPlayerHealthAtTheEndOfMission(player.GetComponent<HealthHandler>().getHealthPercentage());

        if (!_playerHealthHandler.isDead()) {
            if (MissionController.Instance.AreAllMandatoryObjectivesCompleted()) {
                if (!GameData.Instance.IsSessionStartedByCityMap()) { 
                    GameData.Instance.setLevelAsCompleted(GameData.Instance.getSessionLevel());
                }
                else {
                    GameData.Instance.SetLevelAsCompleted(GameData.Instance.GetCurrentMission());
                }
                var completedObjectives = MissionController.Instance.getOptionalObjectives();
                for (int i = 0; i < completedObjectives.Length; ++i) {
                    if (completedObjectives[i].IsObjectiveCompleted) {
                        var optionalObjectiveIndex = MissionController.Instance.getOptionalObjectiveIndex(completedObjectives[i].gameObject);
                        if (!GameData.Instance.IsSessionStartedByCityMap()) {
                            GameData.Instance.setOptionalObjectiveOnMissionAsCompleted(GameData.Instance.getSessionLevel(), optionalObjectiveIndex);
                        }
                        else {
                            GameData.Instance.setOptionalObjectiveOnMissionAsCompleted(GameData.Instance.GetCurrentMission(), optionalObjectiveIndex);
                        }
                    }
                }

                var progress = GameData.Instance.getSessionLevel() + 1;
                var eventParameters = new Dictionary<string, string>();
                eventParameters.Add("planet", progress.ToString());
                
                GameData.Instance.levelCompleted();
            } else {
                var notCompletedObjectives = MissionController.Instance.AreAllMandatoryObjectivesCompleted();
            }
        }
        
        LevelInfo.Instance.cleanup();
    }

    /// <summary>
    /// Any mission type other than Campaign returns right away. Otherwise the guard flag
    /// makes repeated calls start only one results coroutine.
    /// </summary>
    public virtual void endGame(float delay) {
        if (GameData.Instance.GetCurrentMission().MissionType != MissionType.Campaign) {
            return;
        }

        if (!EndResultsAlreadyActivated) {
            // On the first call the player is disabled, its AttackTarget priority drops to -1 and
            // its health handler is switched off before the results coroutine starts. The delay is
            // in scaled seconds.
            gameRunning = false;
            player.GetComponent<PlayerController>().disablePlayer();
            Instance.player.GetComponent<AttackTarget>().defaultPriority = -1;
            _playerHealthHandler.enabled = false;
            StartCoroutine(delayedEndResults(delay));
            EndResultsAlreadyActivated = true;
        }
    }

    private void debugEndGameCmd(string success) {
        // Only the exact, case-sensitive string "true" completes the mission. Any other text kills
        // the player, and null throws.
        debugEndGame(success.Equals("true"));
    }

    public void setPlayerGodMode(bool godModeState, float duration) {
        _playerHealthHandler.SetGodMode(godModeState, "LevelController.setPlayerGodMode", duration);
    }

    public void registerPlayer(GameObject player) {
        if(_players.Contains(player))
            return;
        
        _players.Add(player);
    }

    public List<GameObject> getPlayers() {
        return _players;
    }
    
    public void SetCameraShake(float amplitude, float freq, float time = -1.0f, bool fading = false)
    {
        // Reaches the VirtualCameraShake on whichever Cinemachine virtual camera is live at call
        // time. With no live camera or no such component, the chain throws NullReferenceException.
        mainCamera
            .GetComponent<CinemachineBrain>()
            .ActiveVirtualCamera
            .VirtualCameraGameObject
            .GetComponent<VirtualCameraShake>()
            .SetCameraShake(amplitude, freq, time, fading);
    }

    public void StopCameraShake()
    {
        mainCamera
            .GetComponent<CinemachineBrain>()
            .ActiveVirtualCamera
            .VirtualCameraGameObject
            .GetComponent<VirtualCameraShake>()
            .StopCameraShake();
    }

    public TargetAimJoystickHandler GetTargetAimJoystickHandler()
    {
        return _targetAimJoystickHandler;
    }

    /// <summary>
    /// Set when the revive popup is offered and cleared only by StartGame.
    /// </summary>
    private bool isRevived;
    
    private void adjustMissionLightning() {
        DayTimeConfig currentDayTimeConfig = GameData.Instance.GetCurrentMission().DayTimeConfigToPick;

        RenderSettings.ambientSkyColor = Color.white;
        RenderSettings.ambientEquatorColor = currentDayTimeConfig.EquatorColor;
        RenderSettings.ambientGroundColor = currentDayTimeConfig.GroundColor;

        // Exactly one of the two lights is active, and only the directional one gets the config's
        // Euler rotation.
        bool directionalLight = currentDayTimeConfig.LightType == LightType.DirectionalLight;

        directionalLightObject.SetActive(directionalLight);
        spotLightObject.SetActive(!directionalLight);

        if (directionalLight) {
            directionalLightObject.transform.rotation = Quaternion.Euler(currentDayTimeConfig.Rotation);
            var directionalLightComponent = directionalLightObject.GetComponent<Light>();
        } else {
            var spotLightComponent = spotLightObject.GetComponent<Light>();
        }

        // Snow replaces rain only when the LiveEventSnowParticles attribute (default false) is on
        // and the session is a live event. Normal and Heavy rain each switch on one object, and
        // other rain types leave both off. Nothing here switches weather objects off again.
        bool snowParticles = SWRVE.GetResourceAttribute("Features", "LiveEventSnowParticles", false) && GameData.Instance.isLiveEventSession();

        if (!snowParticles) {
            if (currentDayTimeConfig.RainType == RainType.Normal) {
                rainGameObject.SetActive(true);
            } else if (currentDayTimeConfig.RainType == RainType.Heavy) {
                heavyRainGameObject.SetActive(true);
            }
        }
        else {
            snowGameObject.SetActive(true);
        }
    }
}
