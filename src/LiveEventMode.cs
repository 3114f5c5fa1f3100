/*
 * Runs the shared logic of a live-event game mode on top of Objective. At awake it either prepares
 * a zeroed reward tally and the reward indicator or, in a special tournament, reads the current
 * stage goal, and it hooks spawn-point generation to the map-generated callback. Once the map
 * exists, spawn points are sampled on the NavMesh around the enemy position and handed to every
 * EnemySpawner on the object. At the end of a run, GetRewards asks LiveEventsController for the
 * run rewards, and updateRewards turns kills, waves and time into coin and gem counts, routing
 * each entry through giveReward before passing the tally on. Subclasses supply score, kills, waves
 * and the indicator text, and drive the run timer through increaseTimer and decreaseTimer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static ZalviToServer;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public abstract class LiveEventMode : Objective {
    /// <summary>
    /// Unity does not serialize this jagged array; the Odin serializer does. processOneSetOfRewards
    /// appends liveEventRewards[rewardId] when no remote attribute is found for any league.
    /// </summary>
    [NonSerialized] [Sirenix.Serialization.OdinSerialize]
    private CustomReward[][] liveEventRewards;

    [SerializeField] private int rewardSetCount;

    [SerializeField] private string rewardSetsThresholdsString;
    [SerializeField] private GameObject rewardIndicatorToSpawn;
    /// <summary>
    /// Number of points getSpawnPoints must find; it also sets the angle between them, 360 /
    /// spawnPointsCount degrees.
    /// </summary>
    [SerializeField] private int spawnPointsCount = 1;
    protected LiveEventRewardsIndicator rewardIndicator;
    protected Tournament tournament;
    protected List<Vector3> spawnPoints;
    /// <summary>
    /// Set only in a special tournament, from GameData's current stage goal; it stays 0 otherwise.
    /// </summary>
    protected int currentSpecialEventGoal = 0;

    private int[] rewardSetsThresholds;

    private List<List<CustomReward>> customRewards;

    private Rewards rewards;
    public LiveEventRewards rewardData;
    /// <summary>
    /// Starts at 0 and only grows through changeRewardSet; isThereNextRewardsSet compares it with
    /// rewardSetCount.
    /// </summary>
    private int rewardSetIndex;

    private int maxRewardIndex;
    private int currentThresholdSum;

    private int previousThresholdSum;

    /// <summary>
    /// The timer advances one tick per 1/100 s of accumulated delta time, so getActualTime divides
    /// ticks by this to get seconds.
    /// </summary>
    private const int TIMER_UPDATE_RATE = 100;
    private const float timerUpdateRate = 1f / TIMER_UPDATE_RATE;
    private float timerUpdateTime = 0f;
    /// <summary>
    /// Tick count held only in encodeCounter form; every read goes through decodeCounter first.
    /// </summary>
    private uint timerFrameCount;
    private int rewardIndex;

    /// <summary>
    /// Subclasses supply these texts and indicator updates. updateRewardIndicatorDescription and
    /// updateRewardsIndicator are first called from objectiveAwake, before base.objectiveAwake and
    /// before the map-generated callback has set spawnPoints.
    /// </summary>
    public abstract string GetNextRewardConditionDescription();
    public abstract string GetStartDescription();
    public abstract string GetSpecialEventStartDescription();
    protected abstract void updateRewardsIndicator();
    protected abstract float getRewardProgress();
    protected abstract void updateRewardIndicatorDescription();
    protected abstract int getRewardIndex();

    protected override void objectiveAwake() {
        tournament = GameData.Instance.getSessionTournament();
        // Special tournaments skip the reward tally and indicator setup, so rewards is only
        // created on the non-special path.
        if (!tournament.isSpecialTournament) {
            rewards = new Rewards {GemsAmount = 0, CoinsAmount = 0, EventTrophiesAmount = 0};
            initializeRewards();
        } else {
            currentSpecialEventGoal = GameData.Instance.GetCurrentStageGoal();
        }

        // The counter is reset to zero ticks in encoded form; a plain 0 would decode to a
        // different value.
        timerFrameCount = encodeCounter(0);
        timerUpdateTime = 0f;
        // Spawn points depend on the generated map rect, so they are computed from the map
        // callback rather than here.
        LiveEventModeController.Instance.MapGenerator.MapGeneratedCallback += calculateSpawnerSpawnPoints;
        base.objectiveAwake();
    }

    public int GetRewardIndex() {
        return getRewardIndex();
    }

    public int GetMaxRewardIndex() {
        // Fixed value, independent of the reward sets and of getRewardIndex.
        return 4;
    }

    /// <summary>
    /// onGetRewards runs only from inside the GetRunRewards callback, after rewardData holds the
    /// server result for the current score.
    /// </summary>
    public void GetRewards(Action<Rewards> onGetRewards) {
        LiveEventsController.Instance.GetRunRewards(GetScore(), serverRewards => {
            rewardData = serverRewards;
            updateRewards(onGetRewards);
        });
    }

    /// <summary>
    /// Builds rewardData on the server's answer (its cups and keys), then routes each entry
    /// through giveReward into the rewards object that onGetRewards receives.
    /// </summary>
    void updateRewards(Action<Rewards> onGetRewards) {
        // explevel is forced to 1 whatever the server sent, and it is copied into rewardIndex and
        // into every reward's xpLevel below.
        rewardData.explevel = 1;

        ShopUnit coins = default;
        ShopUnit gems = default;
        coins.id = "coin";
        gems.id = "gem";

        // Counts use integer division, so fractions drop: in LimitedMode 37 kills give 37/2 = 18
        // coins and 37/50 = 0 gems. Modes not listed here leave both counts at their default.
        if (ObvaTixGameConfigs.mode == GameMode.LimitedMode) {
            coins.count = Mathf.Clamp((GetKilled() / 2), 0, Int32.MaxValue);
            gems.count = Mathf.Clamp((GetKilled() / 50), 0, Int32.MaxValue);
        } else if (ObvaTixGameConfigs.mode == GameMode.QuickMode) {
            // Example: 23 kills over 3 killed waves gives 23/5 = 4, times 3 = 12 coins.
            coins.count = Mathf.Clamp(GetKilled() / 5 * GetWaveKilled(), 0, Int32.MaxValue);
            // Gems are paid only when every wave is killed. kills / 20 is integer-divided, then
            // divided by the run time in minutes: 45 kills in 90 s give 2 / 1.5 = 1.33, rounded to
            // 1.
            if (GetWaveKilled() == GetWavesCount()) {
                gems.count = Mathf.Clamp(Mathf.RoundToInt(GetKilled() / 20 / (getActualTime() / 60)), 0, Int32.MaxValue);
            } else {
                gems.count = 0;
            }
        } else if (ObvaTixGameConfigs.mode == GameMode.EndlessMode) {
            coins.count = Mathf.Clamp((GetKilled() / 3), 0, Int32.MaxValue);
            gems.count = Mathf.Clamp((GetKilled() / 40), 0, Int32.MaxValue);
        } else if (ObvaTixGameConfigs.mode == GameMode.PracticeMode) {
            coins.count = Mathf.Clamp((GetKilled() / 50), 0, Int32.MaxValue);
            gems.count = 0;
        }


        // Tutorial is none of the modes above, so only the count set in the matching case below
        // differs from its default.
        if (ObvaTixGameConfigs.mode == GameMode.Tutorial) {
            Debug.LogWarning(ObvaTixGameConfigs.tutorial + " reward");
            Debug.LogWarning(SaveManager.MagneticBtn + " " + SaveManager.LiftableBtn + " " + SaveManager.ScreenPression + " " + SaveManager.VoiceControl + " " + SaveManager.MotionControl);

            // Each tutorial type pays 20 gems the first time and sets its SaveManager flag. Later
            // runs pay 50 to 100 coins, since integer Random.Range excludes the upper bound.
            switch (ObvaTixGameConfigs.tutorial) {
                case ObvaTixTutorialType.MagneticBtn:
                    if (!SaveManager.MagneticBtn) {
                        SaveManager.MagneticBtn = true;
                        gems.count = 20;
                    } else {
                        coins.count = Random.Range(50, 101);
                    }

                    break;
                case ObvaTixTutorialType.LiftableBtn:
                    if (!SaveManager.LiftableBtn) {
                        SaveManager.LiftableBtn = true;
                        gems.count = 20;
                    } else {
                        coins.count = Random.Range(50, 101);
                    }

                    break;
                case ObvaTixTutorialType.ScreenPression:
                    if (!SaveManager.ScreenPression) {
                        SaveManager.ScreenPression = true;
                        gems.count = 20;
                    } else {
                        coins.count = Random.Range(50, 101);
                    }

                    break;
                case ObvaTixTutorialType.VoiceControl:
                    if (!SaveManager.VoiceControl) {
                        SaveManager.VoiceControl = true;
                        gems.count = 20;
                    } else {
                        coins.count = Random.Range(50, 101);
                    }

                    break;
                case ObvaTixTutorialType.MotionControl:
                    if (!SaveManager.MotionControl) {
                        SaveManager.MotionControl = true;
                        gems.count = 20;
                    } else {
                        coins.count = Random.Range(50, 101);
                    }

                    break;
            }
        }


        // Coins and gems replace whatever otherreward list the server sent.
        rewardData.otherreward = new List<ShopUnit>();
        rewardData.otherreward.Add(coins);
        rewardData.otherreward.Add(gems);

        rewardIndex = rewardData.explevel;

        rewardData.otherreward.ForEach(unit => {
            CustomReward customReward = new CustomReward();
            if (unit.id == "coin") {
                customReward.rewardType = RewardType.REWARD_COINS;
            } else if (unit.id == "gem") {
                customReward.rewardType = RewardType.REWARD_GEMS;
            }

            customReward.encryptedAmount = unit.count;
            customReward.xpLevel = rewardData.explevel;
            giveReward(customReward);
        });

        // Trophies are only given for a positive cup count; otherwise the tally keeps the 0 set in
        // objectiveAwake.
        if (rewardData.cups > 0) {
            CustomReward customReward = new CustomReward();
            customReward.rewardType = RewardType.REWARD_TROPHIES;
            customReward.encryptedAmount = rewardData.cups;
            customReward.xpLevel = rewardData.explevel;
            giveReward(customReward);
        }

        // giveReward overwrites KeyAmount and KeyType on each call, so with several key entries
        // the tally ends with the last one processed.
        if (rewardData.keys != null) {
            rewardData.keys.ForEach(unit => {
                CustomReward customReward = new CustomReward();
                customReward.rewardType = RewardType.REWARD_KEYS;
                customReward.encryptedAmount = unit.count;
                // yellowkey maps to 1, greenkey to 2 and any other id to 3.
                customReward.keyType = unit.id == "yellowkey" ? 1 : unit.id == "greenkey" ? 2 : 3;
                customReward.xpLevel = rewardData.explevel;
                giveReward(customReward);
            });
        }

        onGetRewards(rewards);
    }

    protected virtual void calculateSpawnerSpawnPoints() {
        // The same list object is attached to every EnemySpawner component on this GameObject.
        spawnPoints = getSpawnPoints();
        foreach (var spawner in GetComponents<EnemySpawner>()) {
            spawner.AttachSpawnPoints(spawnPoints);
        }
    }

    protected void addGoalGameObject(GameObject prefab, TournamentGameMode tournamentGameMode) {
        // The parent is the mode canvas; SetAsFirstSibling puts the copy first in the hierarchy,
        // so UGUI draws it behind its siblings.
        prefab = Instantiate(prefab, LiveEventModeController.Instance.CanvasTransform);
        prefab.transform.SetAsFirstSibling();
        // Expects a descendant named ValueText with a Text component whose first child has a
        // SineMovement; the text shows the current stage goal formatted for the game mode.
        var valueText = prefab.transform.FindDeepChild("ValueText").GetComponent<Text>();
        valueText.text = LiveEventModeController.GetProgressRepresentation(tournamentGameMode, GameData.Instance.GetCurrentStageGoal());
        StartCoroutine(startSineMovement(valueText.transform.GetChild(0).GetComponent<SineMovement>()));
    }

    /// <summary>
    /// Enables the movement one yield of CoroutineUtils.General.WaitFor50Ms after the coroutine
    /// starts.
    /// </summary>
    protected IEnumerator startSineMovement(SineMovement sineMovement) {
        yield return CoroutineUtils.General.WaitFor50Ms;
        sineMovement.enabled = true;
    }


    /// <summary>
    /// Spreads spawnPointsCount points evenly around the enemy position, starting at a random angle
    /// and jittering each by up to an eighth of the step. Each direction is projected onto the map
    /// rect edge, and the point is placed along it at a random fraction of that distance.
    /// </summary>
    private List<Vector3> getSpawnPoints() {
        var spawnInfo = new List<Vector3>(spawnPointsCount);
        // Integer Random.Range excludes the maximum, so the start angle is a whole number from 0
        // to 358 degrees.
        float startAngle = Random.Range(0, 359);
        float angleStep = 360f / spawnPointsCount;
        var spawnerRect = LiveEventModeController.Instance.MapGenerator.GetMapRect();
        var enemyPos = MapPosManager.inst.GetEnemyPos();
        var center = new Vector2(enemyPos.position.x, enemyPos.position.z);

        // Each failed NavMesh sample raises i, which allows one more attempt, so the loop ends
        // once spawnPointsCount points have been found; extra attempts continue the angle sequence
        // past the last step.
        for (int i = 0, j = 0; j < spawnPointsCount + i; j++) {
            // With 4 points, angleStep is 90 and the jitter stays within ±11.25 degrees; the next
            // line wraps the result into [0, 360).
            float angle = startAngle + j * angleStep + Random.Range(-angleStep / 8, angleStep / 8);
            angle -= 360 * Mathf.Floor(angle / 360);
            var projection = projectToRectEdgeRad(spawnerRect, angle);
            float enemyRange = (projection - center).magnitude;
            var edgeDirection = (projection - center).normalized;

            // Distance from the centre is enemyRange divided by 1.25–1.5, plus or minus up to
            // enemyRange / 8. For enemyRange 80 that is 80/1.5 − 10 ≈ 43 up to 80/1.25 + 10 = 74.
            var point = center + edgeDirection * enemyRange / Random.Range(1.25f, 1.5f) + edgeDirection * enemyRange / 8 * Random.Range(-1f, 1f);

            NavMeshHit hit;

            // The 2D point is lifted back to the enemy's height and snapped to the nearest NavMesh
            // position within 15 units, in any area (mask -1).
            if (NavMesh.SamplePosition(new Vector3(point.x, enemyPos.position.y, point.y), out hit, 15, -1)) {
                spawnInfo.Add(hit.position);
            } else {
                i++;
            }
        }

        return spawnInfo;
    }

    /// <summary>
    /// Copies one reward into the tally: xpLevel always, then the field for its type, replacing any
    /// earlier value.
    /// </summary>
    void giveReward(CustomReward customReward) {
        rewards.xpLevel = customReward.xpLevel;

        switch (customReward.rewardType) {
            case RewardType.REWARD_GEMS:
                rewards.GemsAmount = (int) customReward.encryptedAmount;
                break;
            case RewardType.REWARD_COINS:
                rewards.CoinsAmount = (int) customReward.encryptedAmount;
                break;
            case RewardType.REWARD_TROPHIES:
                rewards.EventTrophiesAmount = (int) customReward.encryptedAmount;
                break;
            case RewardType.REWARD_KEYS:
                rewards.KeyAmount = (int) customReward.encryptedAmount;
                rewards.KeyType = customReward.keyType;
                break;
            default:
                throw new ArgumentException();
        }
    }

    /// <summary>
    /// Base implementations return 0; subclasses override these getters, which feed GetRewards and
    /// updateRewards.
    /// </summary>
    public virtual int GetScore() {
        return 0;
    }

    public virtual int GetKilled() {
        return 0;
    }

    public virtual int GetTimeToPlay() {
        return 0;
    }

    public virtual int GetWaveKilled() {
        return 0;
    }

    /// <summary>
    /// The completed event fires while IsObjectiveActive is still true; the flag is cleared only
    /// afterwards.
    /// </summary>
    public void LiveEventEndObjectiveCallback() {
        callObjectiveCompletedEvent();
        IsObjectiveActive = false;
    }

    /// <summary>
    /// True while fewer than rewardSetCount sets have been passed through changeRewardSet.
    /// </summary>
    protected bool isThereNextRewardsSet() {
        return rewardSetIndex < rewardSetCount;
    }

    protected int getRewardSetIndex() {
        return rewardSetIndex;
    }

    protected int getCurrentThresholdSum() {
        return currentThresholdSum;
    }

    protected int getCustomRewardsLength() {
        return customRewards.Count;
    }

    protected int getPreviousThresholdSum() {
        return previousThresholdSum;
    }

    protected void changeRewardSet() {
        ++rewardSetIndex;
    }

    protected override float updateObjectiveProgress() {
        return 0f;
    }

    protected override void objectiveUpdate() {
        base.objectiveUpdate();
        if (tournament.isSpecialTournament) {
            return;
        }

        if (!IsObjectiveActive) {
            return;
        }
    }

    protected void increaseTimer(float deltaTime) {
        updateTimer(deltaTime, 1);
    }

    protected void decreaseTimer(float deltaTime) {
        updateTimer(deltaTime, -1);
    }

    /// <summary>
    /// Applies one tick for every full 1/100 s accumulated and keeps the remainder: a 0.035 s delta
    /// from an empty accumulator applies three ticks and carries about 0.005 s. The decoded count
    /// is clamped at 0, so decreaseTimer stops at zero.
    /// </summary>
    void updateTimer(float deltaTime, int component) {
        timerUpdateTime += deltaTime;
        while (timerUpdateTime >= timerUpdateRate) {
            timerUpdateTime -= timerUpdateRate;
            int actualTime = Mathf.Clamp((int) decodeCounter(timerFrameCount) + component, 0, Int32.MaxValue);
            timerFrameCount = encodeCounter((uint) actualTime);
        }
    }

    /// <summary>
    /// decodeCounter undoes this. The encoded low 16 bits still determine the mask XORed into the
    /// high 16 bits, so decodeCounter(encodeCounter(x)) equals x for every x.
    /// </summary>
    static uint encodeCounter(uint x) {
        return x ^ 0xdeadbeef ^ ((x ^ 0xbeef) & 0xffffu) << 16;
    }

    static uint decodeCounter(uint x) {
        return x ^ (x & 0xffffu) << 16 ^ 0xdeadbeef;
    }

    /// <summary>
    /// Seconds of timer time: 12345 ticks give 123.45.
    /// </summary>
    protected float getActualTime() {
        return (float) decodeCounter(timerFrameCount) / TIMER_UPDATE_RATE;
    }

    void initializeRewards() {
        string tournamentId = "Tournament" + GameData.Instance.getSessionTournament().tournamentId;
        bool mustFulfillRequirement = GameData.Instance.getSessionTournament().tournamentRequirement.MustFulfillRequirement;

        // The description is refreshed before the indicator; both calls go to subclass
        // implementations.
        updateRewardIndicatorDescription();
        updateRewardsIndicator();
    }

    /// <summary>
    /// Looks up the reward string for rewardId, starting at the player's league for the session
    /// game mode and stepping down one league at a time. It stops at the first non-empty value or
    /// after league 0, so from league 2 it tries 2, 1 and 0. Expects customRewards to already hold
    /// a list at rewardId, and appends rather than replaces.
    /// </summary>
    void processOneSetOfRewards(int rewardProgress, string resourceId, int rewardId) {
        string attributeName, iconValue;

        TournamentGameMode gameMode = GameData.Instance.getSessionTournament().gameMode;
        int leagueIndex = GameData.Instance.getTournamentLeagueIndex(gameMode);
        do {
            attributeName = "GameplayRewards" + LiveEventsController.Instance.GetLeagueName(leagueIndex) + "_" + rewardId;
            iconValue = SWRVE.GetResourceAttribute(resourceId, attributeName, "");
            --leagueIndex;
        } while (leagueIndex >= 0 && String.IsNullOrEmpty(iconValue));

        // With no value for any league, the serialized liveEventRewards entry is appended instead.
        if (String.IsNullOrEmpty(iconValue)) {
            Debug.LogError("SWRVE attribute " + iconValue + " (" + attributeName + ") in " + resourceId + " resource is invalid. Defaulting to build value.");
            customRewards[rewardId].AddRange(liveEventRewards[rewardId]);
        } else {
            customRewards[rewardId].AddRange(CustomReward.ConvertToCustomRewards(iconValue));
        }
    }

    /// <summary>
    /// Maps a direction in degrees to a point on the rect edge, picking the side from the angle
    /// relative to the rect diagonal. Angle is first normalised to [-PI, PI].
    /// </summary>
    static Vector2 projectToRectEdgeRad(Rect rect, float angle) {
        angle = angle * Mathf.Deg2Rad;
        while (angle < -Mathf.PI) {
            angle += 2 * Mathf.PI;
        }

        while (angle > Mathf.PI) {
            angle -= 2 * Mathf.PI;
        }

        // Example: a 20×10 rect centred at the origin gives rectAtan ≈ 0.464 rad (26.6°). Then 0°
        // maps to (10, 0) on the right edge, 90° to about (0, 5) on the top edge and 180° to about
        // (-10, 0) on the left edge.
        float rectAtan = Mathf.Atan2(rect.height, rect.width);
        float tanTheta = Mathf.Tan(angle);

        // The branches cover the right, top and left edges in turn, and anything else falls to the
        // bottom edge. On vertical edges x is fixed and y is ±width/2 times tan; on horizontal
        // ones y is fixed and x is ±height/2 divided by tan.
        if ((angle > -rectAtan) && (angle <= rectAtan))
            return new Vector2(rect.width / 2f + rect.center.x, rect.width / 2f * tanTheta + rect.center.y);

        if ((angle > rectAtan) && (angle <= (Mathf.PI - rectAtan)))
            return new Vector2(rect.height / 2f / tanTheta + rect.center.x, rect.height / 2f + rect.center.y);

        if ((angle > (Mathf.PI - rectAtan)) || (angle <= -(Mathf.PI - rectAtan)))
            return new Vector2(-rect.width / 2f + rect.center.x, -rect.width / 2f * tanTheta + rect.center.y);

        return new Vector2(-rect.height / 2f / tanTheta + rect.center.x, -rect.height / 2f + rect.center.y);
    }

    protected override void updateTrackerStates(List<string> collectionToUpdate) { }

    protected override int getTrackerState() {
        return 0;
    }

    /// <summary>
    /// Defaults to 0, so with the base GetWaveKilled the all-waves check in updateRewards holds.
    /// </summary>
    public virtual int GetWavesCount() {
        return 0;
    }
}
