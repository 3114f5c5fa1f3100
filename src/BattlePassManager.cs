/*
 * Tracks player progress through a battle pass made of ordered challenge slots and stores that
 * progress in GameData. One instance survives scene loads. Start clones the configured level
 * collections, and every scene load then calls Initialize, which reads the remote feature flag,
 * hooks the live-event callback once, and on the first enabled run loads, fills and saves profile
 * data. Mission and event result handlers turn session statistics into AddLevelValue calls, and
 * only the current slot advances, if its challenge type and parameters match. When every reward is
 * claimed, the pass moves to the next collection and resets; four dictionaries keyed by slot index
 * hold the per-slot state.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using DG.Tweening;
using System.Linq;
using System;

public class BattlePassManager : MonoBehaviour
{
    /// <summary>
    /// Returns the instance kept by Awake; it is null until the first Awake runs.
    /// </summary>
    public static BattlePassManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// A second copy destroys its GameObject, but Destroy is deferred, so the subscription below
    /// still runs; that copy's OnDestroy removes it again.
    /// </summary>
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        // A progress reset only clears _dataInitialized, so the next Initialize reloads, refills
        // and re-saves the data from the profile.
        GameData.Instance.OnResetPlayerProgress += ResetPlayerData;
    }

    public bool IsEnabled()
    {
        return _featureIsEnabled;
    }

    private void ResetPlayerData()
    {
        _dataInitialized = false;
    }

    private void Start()
    {
        // Reads the flag early if remote resources are already downloaded; if not, Initialize
        // retries on each call.
        SwrveDataRead();

        AllBattlePassLevels = new List<BattlePassLevels>();
        for (int i = 0; i < AllBattlePassLevelCollections.Count; i++)
        {
            // Instantiate copies the collection asset, but the clone's list still refers to the
            // same level assets, so the inner loop swaps each entry for its own copy.
            // SetInitialValues writes LockitId on these copies, which keeps the configured assets
            // unchanged.
            AllBattlePassLevels.Add(Instantiate(AllBattlePassLevelCollections[i]));
            for (int j = 0; j < AllBattlePassLevelCollections[i].AllLevels.Count; j++)
            {
                AllBattlePassLevels[i].AllLevels[j] = Instantiate(AllBattlePassLevelCollections[i].AllLevels[j]);
            }
        }

        if (RewardToOverrideLastRewardWith != null)
        {
            // Cloned for the same reason, so callers of GetRewardToOverrideLastRewardWith get a
            // copy rather than the configured asset.
            _rewardToOverrideLastRewardWith = Instantiate(RewardToOverrideLastRewardWith);
        }

        // From here on, every scene load runs Initialize; Initialize itself does real work only
        // once per profile load.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += sceneManagerOnSceneLoaded;
    }

    public BattlePassRewardOverride GetRewardToOverrideLastRewardWith()
    {
        return _rewardToOverrideLastRewardWith;
    }

    public void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= sceneManagerOnSceneLoaded;

        if (LiveEventsController.Instance != null)
        {
            LiveEventsController.Instance.onRequestTournamentMessagesCompleted -= LiveEventDataProcessing;
        }

        if (GameData.Instance != null)
        {
            GameData.Instance.OnResetPlayerProgress -= ResetPlayerData;
        }
    }

    /// <summary>
    /// Reads the flag at most once, and only after remote resources have downloaded; until then
    /// _featureIsEnabled stays false and every feature entry point returns early.
    /// </summary>
    private void SwrveDataRead()
    {
        if (!_swrveDataRead && Utils.isSwrveInitializedAndDownloadedResources())
        {
            _featureIsEnabled = SWRVE.GetResourceAttribute<bool>("Features", "BattlePassChallenges");
            _swrveDataRead = true;
        }
    }

    /// <summary>
    /// The order matters: ReadFromProfile loads the saved slots, SetInitialValues adds any slots
    /// that are missing and builds the display texts, and SaveToProfile writes the merged result
    /// back. While the feature is off, this step is skipped and tried again on the next call.
    /// </summary>
    public void Initialize()
    {
        SwrveDataRead();

        // The flag stops repeated scene loads from adding the handler more than once.
        if (LiveEventsController.Instance != null && !_liveEventsControllerConnected)
        {
            LiveEventsController.Instance.onRequestTournamentMessagesCompleted += LiveEventDataProcessing;
            _liveEventsControllerConnected = true;
        }

        if (!_dataInitialized && _featureIsEnabled)
        {
            ReadFromProfile();
            SetInitialValues();
            SaveToProfile();
            _dataInitialized = true;
        }
    }

    private void sceneManagerOnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode)
    {
        Initialize();
    }

    private static BattlePassManager instance;
    public List<BattlePassLevels> AllBattlePassLevelCollections = new List<BattlePassLevels>();
    [HideInInspector] public List<BattlePassLevels> AllBattlePassLevels = new List<BattlePassLevels>();

    public BattlePassRewardOverride RewardToOverrideLastRewardWith;

    private void CmdInfo()
    {
    }

    /// <summary>
    /// Returns the first slot that is not completed, or -1 once every slot is complete. Example:
    /// completed {0:true, 1:true, 2:false} gives 2; a slot with no entry counts as not completed.
    /// </summary>
    private int findCurrentSlotIndex()
    {
        int result = -1;
        for (int i = 0; i < AllBattlePassLevels[_currentDataIndex].AllLevels.Count; i++)
        {
            if (!_completed.ContainsKey(i) || !_completed[i])
            {
                return i;
            }
        }
        return result;
    }

    public void ReadFromProfile()
    {
        _vip = GameData.Instance.GetBattlePassVip();
        _currentDataIndex = GameData.Instance.GetBattlePassDataIndex();
        // A saved index outside the list of collections falls back to the first collection.
        if (_currentDataIndex < 0 || _currentDataIndex >= AllBattlePassLevels.Count)
        {
            _currentDataIndex = 0;
        }
        _currentLevelValues = new Dictionary<int, int>();
        _completed = new Dictionary<int, bool>();
        _claimed = new Dictionary<int, bool>();
        _claimedVip = new Dictionary<int, bool>();
        var read = GameData.Instance.GetBattlePassData().dictionary;
        if (read == null)
        {
            read = new Dictionary<int, SavedBattlePassData>();
        }
        // Expects keys 0..Count-1, which is how SaveToProfile writes them; each saved slot is
        // split back into the four parallel dictionaries.
        for (int i = 0; i < read.Count; i++)
        {
            _currentLevelValues.Add(i, read[i].CurrentLevelValue);
            _completed.Add(i, read[i].Completed);
            _claimed.Add(i, read[i].Claimed);
            _claimedVip.Add(i, read[i].ClaimedVip);
        }
        _currentSlotIndex = findCurrentSlotIndex();
    }

    /// <summary>
    /// Rewrites the whole saved set from the four dictionaries and assumes they share the same
    /// keys. When dontSaveToProfileAutomatically is true, the data is staged in GameData without
    /// calling savePlayerData, but BattlePassDataRefreshed still fires. While the feature is off,
    /// nothing is written and no event is raised.
    /// </summary>
    public void SaveToProfile(bool dontSaveToProfileAutomatically = false)
    {
        if (!_featureIsEnabled)
        {
            return;
        }

        // Cleared first so that slots from a longer earlier collection are not left behind.
        GameData.Instance.ClearBattlePassData();
        for (int i = 0; i < _currentLevelValues.Count; i++)
        {
            SavedBattlePassData _tempData = new SavedBattlePassData();
            _tempData.CurrentLevelValue = _currentLevelValues[i];
            _tempData.Completed = _completed[i];
            _tempData.Claimed = _claimed[i];
            _tempData.ClaimedVip = _claimedVip[i];
            GameData.Instance.SetBattlePassData(i, _tempData);
        }
        GameData.Instance.SetBattlePassDataIndex(_currentDataIndex);
        if (!dontSaveToProfileAutomatically)
        {
            GameData.Instance.savePlayerData(true);
        }

        if (BattlePassDataRefreshed != null)
        {
            BattlePassDataRefreshed();
        }
    }

    //CHANGES REQUIRED WHEN NEW_CHALLENGE_TYPE ADDED
    private Dictionary<EBattlePassChallengeTypes, string> _challengeLockitIds = new Dictionary<EBattlePassChallengeTypes, string> {
            {EBattlePassChallengeTypes.BPC_FINISH_MISSION_WITHOUT_USING_WEAPON , "FINISH {0} [LEVEL_TYPE](S) WITHOUT USING WEAPON"}
            ,{EBattlePassChallengeTypes.BPC_FINISH_MISSION_WITHOUT_USING_GEAR , "FINISH {0} [LEVEL_TYPE](S) WITHOUT USING GEAR"}
            ,{EBattlePassChallengeTypes.BPC_WIN_X_DAILY_TOURNAMENTS_IN_EVENTS, "WIN {0} [GAMEMODE] DAILY TOURNAMENTS IN EVENTS" }
            ,{EBattlePassChallengeTypes.BPC_REACH_LEAGUE_LEVEL_IN_EVENT, "PROMOTE TO [LEAGUE] LEAGUE IN {0} EVENTS" }
            ,{EBattlePassChallengeTypes.BPC_REACH_LEAGUE_LEVEL_IN_ALL_EVENTS, "PROMOTE TO [LEAGUE] LEAGUE IN ALL 3 EVENTS" }
            ,{EBattlePassChallengeTypes.BPC_GET_ALL_STARS_IN_X_MISSIONS_IN_A_ROW, "GET ALL STARS IN {0} MISSIONS IN A ROW" }
            ,{EBattlePassChallengeTypes.BPC_KILL_X_ENEMIES, "KILL {0} ENEMIES" }
            ,{EBattlePassChallengeTypes.BPC_KILL_X_ENEMIES_USING_GEAR, "KILL {0} ENEMIES USING ANY GEAR IN [LEVEL_TYPE]"}
            ,{EBattlePassChallengeTypes.BPC_KILL_X_ENEMIES_USING_WEAPON, "KILL {0} ENEMIES USING WEAPON IN [LEVEL_TYPE]"}
            ,{EBattlePassChallengeTypes.BPC_KILL_X_ENEMIES_USING_PARTICULAR_SKILL, "KILL {0} ENEMIES USING [SKILL_ID] IN [LEVEL_TYPE]" }
            ,{EBattlePassChallengeTypes.BPC_USE_3_TYPES_OF_GEAR_TO_KILL_X_ENEMIES_DURING_ONE_MISSION, "USE 3 TYPES OF GEAR TO KILL {0} ENEMIES" }
            ,{EBattlePassChallengeTypes.BPC_FINISH_MISSION_WITHOUT_EMPTYING_CLIP, "FINISH {0} [LEVEL_TYPE]S WITHOUT EMPTYING MAG IN A WEAPON"}
            ,{EBattlePassChallengeTypes.BPC_FINISH_MISSION_WITHOUT_GETTING_HIT, "FINISH {0} [LEVEL_TYPE] WITHOUT GETTING ANY DAMAGE"}
            ,{EBattlePassChallengeTypes.BPC_BE_FIRST_IN_3_DAILY_EVENTS_DURING_SAME_DAY, "BE FIRST IN ALL DAILY TOURNAMENTS IN EVENTS DURING SAME DAY"}
            ,{EBattlePassChallengeTypes.BPC_WIN_DAILY_EVENT_X_DAYS_IN_A_ROW, "WIN DAILY TOURNAMENT IN EVENTS {0} IN A ROW"}
    };

    /// <summary>
    /// Strips placeholders that no parameter filled. Order matters: "IN [LEVEL_TYPE]" goes first so
    /// gear and weapon texts lose the phrase completely, and only then do other [LEVEL_TYPE] spots
    /// become "MISSION". Example: "FINISH {0} [LEVEL_TYPE](S) WITHOUT USING WEAPON" becomes "FINISH
    /// {0} MISSION(S) WITHOUT USING WEAPON". The {0} placeholder is left in place.
    /// </summary>
    private string clearUnusedLockitParts(string lockitString)
    {
        lockitString = lockitString.Replace("IN [LEVEL_TYPE]", "");
        lockitString = lockitString.Replace("[LEVEL_TYPE]", "MISSION");
        lockitString = lockitString.Replace("[LEVEL_TYPE]", "");
        lockitString = lockitString.Replace("[GAMEMODE]", "");
        lockitString = lockitString.Replace("[LEAGUE] LEAGUE", "");
        lockitString = lockitString.Replace("USING [SKILL_ID]", "");
        return lockitString;
    }

    /// <summary>
    /// Builds a slot's display text from the template for its challenge type, so every type used in
    /// a level asset needs an entry in _challengeLockitIds, or the lookup throws. Example: a
    /// particular-skill slot with SKILL_ID=STATUS_EFFECT_FROZEN and LEVEL_TYPE=EVENT gives "KILL
    /// {0} ENEMIES USING FREEZING GRENADE IN EVENT".
    /// </summary>
    private string getLockitStringProcessedWithParameters(BattlePassLevel batllePassLevelData)
    {
        string finalString = _challengeLockitIds[batllePassLevelData.Challenge];
        if (batllePassLevelData.ParametersToMeet.Count == 0)
        {
            finalString = clearUnusedLockitParts(finalString);
        }
        else
        {
            for (int i = 0; i < batllePassLevelData.ParametersToMeet.Count; i++)
            {
                if (batllePassLevelData.ParametersToMeet[i].ParamName == "LEVEL_TYPE")
                {
                    finalString = finalString.Replace("[LEVEL_TYPE]", batllePassLevelData.ParametersToMeet[i].ParamValue);
                }
                if (batllePassLevelData.ParametersToMeet[i].ParamName == "GAMEMODE")
                {
                    finalString = finalString.Replace("[GAMEMODE]", batllePassLevelData.ParametersToMeet[i].ParamValue);
                }
                if (batllePassLevelData.ParametersToMeet[i].ParamName == "LEAGUE")
                {
                    finalString = finalString.Replace("[LEAGUE]", batllePassLevelData.ParametersToMeet[i].ParamValue);
                }
                if (batllePassLevelData.ParametersToMeet[i].ParamName == "SKILL_ID")
                {
                    string skillName = batllePassLevelData.ParametersToMeet[i].ParamValue;
                    skillName = skillName.Replace("STATUS_EFFECT_FROZEN", "FREEZING GRENADE");
                    finalString = finalString.Replace("[SKILL_ID]", skillName);
                }
            }
            // Runs after substitution to remove placeholders whose parameter the slot does not
            // define.
            finalString = clearUnusedLockitParts(finalString);
        }

        if (batllePassLevelData.IsSingleMissionChallenge)
        {
            // Single-mission slots get the suffix; their progress only counts when one report
            // reaches the target (see AddLevelValueAtIndex).
            finalString += " DURING SINGLE MISSION";
        }
        return finalString;
    }

    /// <summary>
    /// Without reset, it keeps existing progress and only adds zero/false entries for slots that
    /// have none, which lets Initialize merge saved data with a collection. With reset, the VIP
    /// flag goes off and every value is cleared. An override index is clamped to the last
    /// collection; for example, 5 with 3 collections gives 2.
    /// </summary>
    public void SetInitialValues(bool reset = false, int overrideDataIndexOnReset = -1)
    {
        if (reset)
        {
            _vip = false;
            _currentDataIndex = 0;
            if (overrideDataIndexOnReset > -1)
            {
                _currentDataIndex = Mathf.Min(overrideDataIndexOnReset, AllBattlePassLevels.Count - 1);
            }

            _currentLevelValues = new Dictionary<int, int>();
            _completed = new Dictionary<int, bool>();
            _claimed = new Dictionary<int, bool>();
            _claimedVip = new Dictionary<int, bool>();
        }
        for (int i = 0; i < AllBattlePassLevels[_currentDataIndex].AllLevels.Count; i++)
        {
            // Texts are rebuilt on every call because they live only on the runtime clones and are
            // not saved.
            AllBattlePassLevels[_currentDataIndex].AllLevels[i].LockitId = getLockitStringProcessedWithParameters(AllBattlePassLevels[_currentDataIndex].AllLevels[i]);
            if (!_currentLevelValues.ContainsKey(i))
            {
                _currentLevelValues.Add(i, 0);
            }
            else if (reset)
            {
                _currentLevelValues[i] = 0;
            }
            if (!_completed.ContainsKey(i))
            {
                _completed.Add(i, false);
            }
            else if (reset)
            {
                _completed[i] = false;
            }
            if (!_claimed.ContainsKey(i))
            {
                _claimed.Add(i, false);
            }
            else if (reset)
            {
                _claimed[i] = false;
            }
            if (!_claimedVip.ContainsKey(i))
            {
                _claimedVip.Add(i, false);
            }
            else if (reset)
            {
                _claimedVip[i] = false;
            }
            // Recomputed on every pass of the loop; only the value after the last slot counts,
            // because earlier passes see slots that are not filled in yet.
            _currentSlotIndex = findCurrentSlotIndex();
        }
    }

    /// <summary>
    /// Looks only at the current slot. It must have the given challenge type, must not be
    /// completed, and each of its ParametersToMeet must have a matching name/value pair in
    /// ChallengeParameters; extra passed parameters are ignored. Example: a slot that needs
    /// LEVEL_TYPE=MISSION gets 0 matches from LEVEL_TYPE=EVENT, so the call returns false. A slot
    /// with no parameters matches any call, so null ChallengeParameters only works for such slots.
    /// It returns true once a slot matches, even if the value is then ignored.
    /// </summary>
    public bool AddLevelValue(EBattlePassChallengeTypes ChallengeType, int ValueToAdd, List<BattlePassChallengeParameters> ChallengeParameters = null, bool setInsteadOfAdd = false)
    {
        int idx = -1;
        for (int i = 0; i < AllBattlePassLevels[_currentDataIndex].AllLevels.Count; i++)
        {
            if (_currentSlotIndex == i)
            {
                if (AllBattlePassLevels[_currentDataIndex].AllLevels[i].Challenge == ChallengeType)
                {
                    if (!_completed.ContainsKey(i) || (_completed.ContainsKey(i) && !_completed[i]))
                    {
                        // A slot whose ParametersToMeet is null never matches.
                        if (AllBattlePassLevels[_currentDataIndex].AllLevels[i].ParametersToMeet != null)
                        {
                            int _startedValues = 0;
                            for (int j = 0; j < AllBattlePassLevels[_currentDataIndex].AllLevels[i].ParametersToMeet.Count; j++)
                            {
                                for (int k = 0; k < ChallengeParameters.Count; k++)
                                {
                                    if (AllBattlePassLevels[_currentDataIndex].AllLevels[i].ParametersToMeet[j].ParamName == ChallengeParameters[k].ParamName &&
                                        AllBattlePassLevels[_currentDataIndex].AllLevels[i].ParametersToMeet[j].ParamValue == ChallengeParameters[k].ParamValue)
                                    {
                                        _startedValues++;
                                        break;
                                    }
                                }
                            }
                            if (_startedValues == AllBattlePassLevels[_currentDataIndex].AllLevels[i].ParametersToMeet.Count)
                            {
                                idx = i;
                                break;
                            }
                        }
                    }
                }
            }
        }

        if (idx == -1)
        {
            return false;
        }
        else
        {
            AddLevelValueAtIndex(idx, ValueToAdd, setInsteadOfAdd);
            return true;
        }
    }

    /// <summary>
    /// Adds the value to the slot's total, or replaces the total in set mode, which streak
    /// challenges use because they report a running count. It then recomputes completion against
    /// TargetValue and moves the current slot.
    /// </summary>
    private void AddLevelValueAtIndex(int idx, int valueToAdd, bool setInsteadOfAdd = false)
    {
        int alreadyCollected = -1;
        _currentLevelValues.TryGetValue(idx, out alreadyCollected);

        // Check that the value to add is not less than the single mission challenge target value
        if (AllBattlePassLevels[_currentDataIndex].AllLevels[idx].IsSingleMissionChallenge && valueToAdd < AllBattlePassLevels[_currentDataIndex].AllLevels[idx].TargetValue)
        {
            return;
        }

        if (alreadyCollected == -1)
        {
            _currentLevelValues.Add(idx, valueToAdd);
        }
        else
        {
            if (setInsteadOfAdd)
            {
                _currentLevelValues[idx] = valueToAdd;
            }
            else
            {
                _currentLevelValues[idx] += valueToAdd;
            }
        }
        bool check = _currentLevelValues[idx] >= AllBattlePassLevels[_currentDataIndex].AllLevels[idx].TargetValue;
        if (_completed.ContainsKey(idx))
        {
            _completed[idx] = check;
        }
        else
        {
            _completed.Add(idx, check);
        }

        // Moving the slot here means later AddLevelValue calls in the same processing pass aim at
        // the next challenge.
        _currentSlotIndex = findCurrentSlotIndex();
    }

    /// <summary>
    /// The standard track must be fully claimed, and for VIP players the VIP track as well. Empty
    /// dictionaries count as fully claimed. On success, the pass resets into the next collection:
    /// index 1 of 3 moves to 2, and index 2 stays at 2, which starts the last collection again with
    /// VIP turned off.
    /// </summary>
    private bool CheckForWholeBattlePassCompletion()
    {
        bool standardCheck = true;
        bool vipCheck = true;
        for (int i = 0; i < _claimed.Count; i++)
        {
            if (!_claimed[i])
            { //NOT CLAIMED
                standardCheck = false;
                break;
            }
        }
        for (int i = 0; i < _claimedVip.Count; i++)
        {
            if (!_claimedVip[i])
            { //NOT CLAIMED
                vipCheck = false;
                break;
            }
        }
        if (_vip)
        {
            if (!standardCheck || !vipCheck)
            {
                return false;
            }
        }
        else
        {
            if (!standardCheck)
            {
                return false;
            }
        }

        var overrideDataIndex = Mathf.Min(_currentDataIndex + 1, AllBattlePassLevels.Count - 1);
        SetInitialValues(true, overrideDataIndex);

        return true;
    }

    /// <summary>
    /// Subscribers receive the slot index passed to SendReadyToClaimAction.
    /// </summary>
    public event Action<int> BattlePassLevelIsReadyToClaim;

    /// <summary>
    /// Raised at the end of each SaveToProfile that runs while the feature is enabled.
    /// </summary>
    public event Action BattlePassDataRefreshed;

    /// <summary>
    /// Counts slots that are completed but not yet claimed on the chosen track. Example: completed
    /// {T,T,F} with claimed {T,F,F} gives 1.
    /// </summary>
    public int GetReadyToClaimChallengesCount(bool vip = false)
    {
        int result = 0;
        for (int i = 0; i < _completed.Count; i++)
        {
            bool claimedCheck = (vip) ? _claimedVip[i] : _claimed[i];
            if (_completed[i] && !claimedCheck)
            {
                result++;
            }
        }
        return result;
    }

    private void SendReadyToClaimAction(int index)
    {
        if (BattlePassLevelIsReadyToClaim != null)
        {
            BattlePassLevelIsReadyToClaim(index);
        }
    }

    /// <summary>
    /// Expects "amount index", so "5 2" adds 5 to slot 2. int.Parse throws on text that is not a
    /// number, and a non-positive amount or an out-of-range index is ignored.
    /// </summary>
    private void CmdProgress(string args)
    {
        string[] parsedArgs = args.Split(' '); //val index
        int amount = int.Parse(parsedArgs[0]);
        int idx = int.Parse(parsedArgs[1]);
        if (amount > 0 && idx >= 0 && idx < _currentLevelValues.Count)
        {
            AddLevelValueAtIndex(idx, amount);
            SaveToProfile();
        }
    }

    /// <summary>
    /// Writes only the stored VIP flag; _vip picks it up on the next ReadFromProfile.
    /// </summary>
    private void CmdVip(string args)
    {
        bool num = bool.Parse(args);
        GameData.Instance.SetBattlePassVip(num);
        SaveToProfile();
    }

    private void CmdComplete(string args)
    {
        int idx = int.Parse(args);
        CompleteAtIndex(idx);
        SaveToProfile();
    }

    private void CmdCompleteAll()
    {
        for (int i = 0; i < _currentLevelValues.Count; i++)
        {
            CompleteAtIndex(i);
        }
        SaveToProfile();
    }

    /// <summary>
    /// Sets the slot's value to exactly its target in set mode, so the slot completes whatever its
    /// earlier progress, and it passes the single-mission check as well. It saves on each call, so
    /// CmdCompleteAll saves once per slot and then once more.
    /// </summary>
    private void CompleteAtIndex(int idx)
    {
        if (idx >= 0 && idx < _currentLevelValues.Count)
        {
            AddLevelValueAtIndex(idx, AllBattlePassLevels[_currentDataIndex].AllLevels[idx].TargetValue, true);
            SaveToProfile();
        }
    }

    public void ClaimReward(int idx, bool isVip)
    {
        ClaimAtIndex(idx, isVip);
        SaveToProfile();
    }

    /// <summary>
    /// Only completed slots in range can be claimed. The completion check that follows may reset
    /// the whole pass to the next collection.
    /// </summary>
    private void ClaimAtIndex(int idx, bool isVip)
    {
        if (idx >= 0 && idx < _currentLevelValues.Count && _completed[idx])
        {
            if (isVip)
            {
                _claimedVip[idx] = true;
            }
            else
            {
                _claimed[idx] = true;
            }
            bool finalCheck = CheckForWholeBattlePassCompletion();
            if (finalCheck)
            {
                SaveToProfile();
            }
        }
    }

    /// <summary>
    /// Empty args restart the first collection; a number such as "2" restarts that collection,
    /// clamped to the last one.
    /// </summary>
    private void CmdReset(string args = "")
    {
        if (args == "")
        {
            SetInitialValues(true);
        }
        else
        {
            int overrideDataIndex = int.Parse(args);
            SetInitialValues(true, overrideDataIndex);
        }
        SaveToProfile();
    }

    /// <summary>
    /// Handles a normal mission result. dontSaveToProfileAutomatically lets the caller delay the
    /// player-data save while the battle pass data is still staged.
    /// </summary>
    public void MissionResultsScreenDataProcessing(bool success, bool dontSaveToProfileAutomatically = false)
    {
        if (!_featureIsEnabled)
        {
            return;
        }

        //Cascade win mission - challenge
        if (success)
        {
            int idx = (int)EBattlePassChallengeTypes.BPC_GET_ALL_STARS_IN_X_MISSIONS_IN_A_ROW;
            int threeStarsCount = GameData.Instance.GetConsequentThreeStarsMissionsCount();
            List<BattlePassChallengeParameters> challengeParameters = new List<BattlePassChallengeParameters>();
            challengeParameters.Add(new BattlePassChallengeParameters() { ParamName = "LEVEL_TYPE", ParamValue = "MISSION" });
            // Set mode, because GameData supplies the current run of three-star missions rather
            // than a new increment; for example, a count of 4 sets the slot value to 4.
            AddLevelValue((EBattlePassChallengeTypes)idx, threeStarsCount, challengeParameters, true);
        }

        MissionAndEventCommonDataProcessing("MISSION", success);

        SaveToProfile(dontSaveToProfileAutomatically);
    }

    /// <summary>
    /// The event version skips the star-streak challenge and always saves.
    /// </summary>
    public void EventMissionResultsScreenDataProcessing(bool success)
    {
        if (!_featureIsEnabled)
        {
            return;
        }
        MissionAndEventCommonDataProcessing("EVENT", success);
        SaveToProfile();
    }

    /// <summary>
    /// Sends one report for each challenge kind, tagged with levelType. Only the report that
    /// matches the current slot changes anything. Because a completion moves the slot right away, a
    /// later report in the same pass can count toward the next challenge.
    /// </summary>
    private void MissionAndEventCommonDataProcessing(string levelType, bool success)
    {
        if (!_featureIsEnabled)
        {
            return;
        }

        //Killed Enemies - challenge
        int idx = (int)EBattlePassChallengeTypes.BPC_KILL_X_ENEMIES;
        int amount = GameData.Instance.getSessionKillCount();
        List<BattlePassChallengeParameters> challengeParameters = new List<BattlePassChallengeParameters>();
        challengeParameters.Add(new BattlePassChallengeParameters() { ParamName = "LEVEL_TYPE", ParamValue = levelType });
        AddLevelValue((EBattlePassChallengeTypes)idx, amount, challengeParameters);

        //Killed Enemies grouped by skill - challenge
        foreach (var item in GameData.Instance.getSessionEnemyKillCountBySourceStringId())
        {
            idx = (int)EBattlePassChallengeTypes.BPC_KILL_X_ENEMIES_USING_PARTICULAR_SKILL;
            amount = item.Value;
            challengeParameters = new List<BattlePassChallengeParameters>();
            challengeParameters.Add(new BattlePassChallengeParameters() { ParamName = "SKILL_ID", ParamValue = item.Key });
            AddLevelValue((EBattlePassChallengeTypes)idx, amount, challengeParameters);
        }

        // The "finish without" challenges count once per successful mission, with an amount of 1.
        if (success)
        {
            if (GameData.Instance.getSessionEnemiesKilledByShootingWeapon() == 0)
            {
                //Killed Enemies Using Only Gear In Mission - challenge
                idx = (int)EBattlePassChallengeTypes.BPC_FINISH_MISSION_WITHOUT_USING_WEAPON;
                amount = 1;
                challengeParameters = new List<BattlePassChallengeParameters>();
                challengeParameters.Add(new BattlePassChallengeParameters() { ParamName = "LEVEL_TYPE", ParamValue = levelType });
                AddLevelValue((EBattlePassChallengeTypes)idx, amount, challengeParameters);
            }

            if (GameData.Instance.getSessionEnemiesKilledByGear() == 0)
            {
                //Finished Mission Without Using Gear - challenge
                idx = (int)EBattlePassChallengeTypes.BPC_FINISH_MISSION_WITHOUT_USING_GEAR;
                amount = 1;
                challengeParameters = new List<BattlePassChallengeParameters>();
                challengeParameters.Add(new BattlePassChallengeParameters() { ParamName = "LEVEL_TYPE", ParamValue = levelType });
                AddLevelValue((EBattlePassChallengeTypes)idx, amount, challengeParameters);
            }

            if (GameData.Instance.getSessionWeaponClipEmptiedCount() == 0)
            {
                //Finished Mission Without Emptying Clip - challenge
                idx = (int)EBattlePassChallengeTypes.BPC_FINISH_MISSION_WITHOUT_EMPTYING_CLIP;
                amount = 1;
                challengeParameters = new List<BattlePassChallengeParameters>();
                challengeParameters.Add(new BattlePassChallengeParameters() { ParamName = "LEVEL_TYPE", ParamValue = levelType });
                AddLevelValue((EBattlePassChallengeTypes)idx, amount, challengeParameters);
            }

            if (GameData.Instance.getSessionPlayerGotHitCount() == 0)
            {
                //Finished Mission Without Getting Hit - challenge
                idx = (int)EBattlePassChallengeTypes.BPC_FINISH_MISSION_WITHOUT_GETTING_HIT;
                amount = 1;
                challengeParameters = new List<BattlePassChallengeParameters>();
                challengeParameters.Add(new BattlePassChallengeParameters() { ParamName = "LEVEL_TYPE", ParamValue = levelType });
                AddLevelValue((EBattlePassChallengeTypes)idx, amount, challengeParameters);
            }
        }

        //If killed by three different types of gear - challenge
        Dictionary<string, int> _gearInfo = GameData.Instance.getSessionEnemyKillCountByGearBySourceStringId();
        // Counts only when exactly three gear sources got kills, so four sources do not count.
        // Example: {a:2, b:3, c:1} adds 6.
        if (_gearInfo.Count == 3)
        {
            int enemiesKilled = 0;
            foreach (var item in _gearInfo)
            {
                enemiesKilled += item.Value;
            }
            idx = (int)EBattlePassChallengeTypes.BPC_USE_3_TYPES_OF_GEAR_TO_KILL_X_ENEMIES_DURING_ONE_MISSION;
            amount = enemiesKilled;
            challengeParameters = new List<BattlePassChallengeParameters>();
            challengeParameters.Add(new BattlePassChallengeParameters() { ParamName = "LEVEL_TYPE", ParamValue = levelType });
            AddLevelValue((EBattlePassChallengeTypes)idx, amount, challengeParameters);
        }

        //Killed Enemies Using Any Weapon - challenge
        idx = (int)EBattlePassChallengeTypes.BPC_KILL_X_ENEMIES_USING_WEAPON;
        amount = GameData.Instance.getSessionEnemiesKilledByShootingWeapon();
        challengeParameters = new List<BattlePassChallengeParameters>();
        challengeParameters.Add(new BattlePassChallengeParameters() { ParamName = "LEVEL_TYPE", ParamValue = levelType });
        AddLevelValue((EBattlePassChallengeTypes)idx, amount, challengeParameters);

        //Killed Enemies Using Any Gear - challenge
        idx = (int)EBattlePassChallengeTypes.BPC_KILL_X_ENEMIES_USING_GEAR;
        amount = GameData.Instance.getSessionEnemiesKilledByGear();
        challengeParameters = new List<BattlePassChallengeParameters>();
        challengeParameters.Add(new BattlePassChallengeParameters() { ParamName = "LEVEL_TYPE", ParamValue = levelType });
        AddLevelValue((EBattlePassChallengeTypes)idx, amount, challengeParameters);
    }

    /// <summary>
    /// Runs when the live-events controller reports that tournament messages have been loaded.
    /// </summary>
    private void LiveEventDataProcessing()
    {
        if (!_featureIsEnabled)
        {
            return;
        }

        List<string> leagues = new List<string>();
        int counter = 0;

        LiveEventsController.Instance.GetTournaments(false);

        if (counter == 1 && leagues.Count == 1)
        {
            int idx = (int)EBattlePassChallengeTypes.BPC_REACH_LEAGUE_LEVEL_IN_EVENT;
            int amount = 1;
            List<BattlePassChallengeParameters> challengeParameters = new List<BattlePassChallengeParameters>();
            challengeParameters.Add(new BattlePassChallengeParameters() { ParamName = "LEAGUE", ParamValue = leagues[0].ToUpper() });
            // Saves only when a slot actually matched, which avoids a save on every callback.
            if (AddLevelValue((EBattlePassChallengeTypes)idx, amount, challengeParameters))
            {
                SaveToProfile();
            }
        }
    }

    public void LiveEventDataProcessingDuringRewardClaim(Tournament tournament, bool promoted)
    {
        if (!_featureIsEnabled)
        {
            return;
        }

        int challengesTaken = 0;

        int currentPlayerRating = 0;

        //Win Daily X Events in A Row(edge only)
        if (currentPlayerRating >= 1 && tournament.startTimestamp - GameData.Instance.GetConsequentDailyEventWinLastDateCheck() > 60)
        {
            GameData.Instance.IncreaseConsequentDailyEventWinCount();
            GameData.Instance.SetConsequentDailyEventWinLastDateCheck(tournament.startTimestamp);
            // The running streak count goes into the slot's total through an add, not a set.
            AddLevelValue(EBattlePassChallengeTypes.BPC_WIN_DAILY_EVENT_X_DAYS_IN_A_ROW, GameData.Instance.GetConsequentDailyEventWinCount());
        }
        // A rating of zero ends the streak and clears the stored check value.
        if (currentPlayerRating == 0)
        {
            GameData.Instance.ResetConsequentDailyEventWinCount();
            GameData.Instance.SetConsequentDailyEventWinLastDateCheck(0);
        }

        //Be First In Three Daily Events
        if (currentPlayerRating == 3)
        {
            int idx = (int)EBattlePassChallengeTypes.BPC_BE_FIRST_IN_3_DAILY_EVENTS_DURING_SAME_DAY;
            int amount = 1;
            if (AddLevelValue((EBattlePassChallengeTypes)idx, amount))
            {
                challengesTaken++;
            }
        }

        if (challengesTaken > 0)
        {
            SaveToProfile();
        }
    }

    public int GetCurrentSlotIndex()
    {
        return _currentSlotIndex;
    }

    /// <summary>
    /// Returns the manager's own list of cloned levels, so changes a caller makes show up here as
    /// well.
    /// </summary>
    public List<BattlePassLevel> GetChallengesData()
    {
        return AllBattlePassLevels[_currentDataIndex].AllLevels;
    }

    public int GetCurrentChallengesCount()
    {
        return AllBattlePassLevels[_currentDataIndex].AllLevels.Count;
    }

    /// <summary>
    /// slotIndex must be a key in all four dictionaries, or the lookup throws.
    /// </summary>
    public ChallengeData GetChallengeData(int slotIndex)
    {
        return new ChallengeData
        {
            Level = AllBattlePassLevels[_currentDataIndex].AllLevels[slotIndex],
            CurrentValue = _currentLevelValues[slotIndex],
            IsCompleted = _completed[slotIndex],
            IsClaimed = _claimed[slotIndex],
            IsClaimedVip = _claimedVip[slotIndex]
        };
    }

    public ChallengeData GetCurrentChallengeData()
    {
        return GetChallengeData(_currentSlotIndex);
    }

    /// <summary>
    /// Restored from the profile only in ReadFromProfile, and cleared on reset.
    /// </summary>
    bool _vip = false;
    /// <summary>
    /// Index into AllBattlePassLevels for the collection in use.
    /// </summary>
    int _currentDataIndex = 0;
    int _currentSlotIndex = 0;
    /// <summary>
    /// The four dictionaries are keyed by slot index 0..N-1 of the current collection and should
    /// always share the same keys, because SaveToProfile and GetChallengeData index all four at
    /// once.
    /// </summary>
    Dictionary<int, int> _currentLevelValues = new Dictionary<int, int>();
    Dictionary<int, bool> _completed = new Dictionary<int, bool>();
    Dictionary<int, bool> _claimed = new Dictionary<int, bool>();
    Dictionary<int, bool> _claimedVip = new Dictionary<int, bool>();

    bool _liveEventsControllerConnected = false;
    /// <summary>
    /// Cleared by a progress reset so that the next Initialize reloads the data.
    /// </summary>
    bool _dataInitialized = false;
    bool _featureIsEnabled = false;
    bool _swrveDataRead = false;

    BattlePassRewardOverride _rewardToOverrideLastRewardWith;
}
