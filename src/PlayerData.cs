/*
 * Holds one player's saved profile: identity, currencies and keys, progression, shop and offer
 * timers, purchases, settings, tutorial flags and event state. Many counters use the anti-cheat
 * library's obscured types, which keep values encoded in memory. migrateSaveData brings a loaded
 * save up to the current format: it sets defaults for version 0 or below, converts version 1 skill
 * data, fills any null collections, and stamps the version from GameData. Saving goes through
 * convertToJson or convertToJsonBytes, which copy the generic SavedLevel lists into non-generic
 * json_ mirrors before JsonUtility runs; deserializeFromJson copies them back after loading. The
 * migration helpers write through GameData.Instance, so that instance must exist when
 * migrateSaveData runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[DataContract]
[Serializable]
public class PlayerData
{
    [DataMember]
    public string playerid;

    [DataMember]
    public string playerName;

    [DataMember]
    public string playerFaceBookID;

    /// <summary>
    /// Stored as an ObscuredBool, so the flag is held in encoded form at run time;
    /// RandomizeCryptoKeys re-keys it.
    /// </summary>
    [DataMember]
    public ObscuredBool isPlayerCheat;

    /// <summary>
    /// Read at the start of migrateSaveData to pick which upgrade steps run, and overwritten at its
    /// end with GameData's current version.
    /// </summary>
    [DataMember]
    public int saveDataVersion;

    [DataMember]
    public long profileCreationTimestamp;

    /// <summary>
    /// CHARACTER_NONE means no trial is active. While a trial runs, this holds the character to
    /// return to; migrateSaveData and RestoreTrial copy it back into selectedCharacterId and reset
    /// it.
    /// </summary>
    [DataMember]
    public CharacterIds selectedCharacterIdBeforeTrial = CharacterIds.CHARACTER_NONE;

    [DataMember]
    public ObscuredInt xpRest;

    [DataMember]
    public ObscuredInt level;

    [DataMember]
    public ObscuredInt coins;

    [DataMember]
    public ObscuredInt eventTrophies;

    [DataMember]
    public ObscuredInt totalCoins;

    [DataMember]
    public ObscuredInt gems;

    [DataMember]
    public ObscuredInt totalGems;

    [DataMember]
    public ObscuredInt hunterPoints;

    [DataMember]
    public ObscuredInt currentHunterGoalIndex;

    [DataMember]
    public ObscuredInt revivesToUse;

    [DataMember]
    public ObscuredInt keysA;

    [DataMember]
    public ObscuredInt totalkeysA;

    [DataMember]
    public ObscuredInt keysB;

    [DataMember]
    public ObscuredInt totalkeysB;

    [DataMember]
    public ObscuredInt keysC;

    [DataMember]
    public ObscuredInt totalkeysC;

    [DataMember]
    public ObscuredInt liveEventChestLevel;

    [DataMember]
    public ObscuredInt progressionRankNumber;

    /// <summary>
    /// migrateSaveData raises 0 to 1, and the rank-reward migration sets it to 1, so a migrated
    /// save never keeps 0 here.
    /// </summary>
    [DataMember]
    public ObscuredInt progressionClaimedRankNumber;

    [DataMember]
    public int usedItems;

    [DataMember]
    public int totalMissionNo;

    [DataMember]
    public int totalKills;

    [DataMember]
    public int totalDeaths;

    [DataMember]
    public long shopTokenTimestamp;

    [DataMember]
    public List<string> shopAvailableTokens;

    [DataMember]
    public long shopFreeCoinsClaimTimestamp;

    [DataMember]
    public long shopFreeGemsClaimTimestamp;

    [DataMember]
    public long shopRewardedVideoCoinsTimestamp;

    [DataMember]
    public long shopRewardedVideoGemsTimestamp;

    [DataMember]
    public int shopFreeCoinsClaimedCount;

    [DataMember]
    public int shopFreeGemsClaimedCount;

    /// <summary>
    /// The generic list used at run time. JSON output goes through json_killCounts, which
    /// convertToJson fills and deserializeFromJson reads back.
    /// </summary>
    [DataMember]
    public List<SavedLevel<EnemyIds>> killCounts;

    /// <summary>
    /// Filled only while serializing, and cleared by convertToJsonBytes and deserializeFromJson. It
    /// carries the same id/value pairs as killCounts in a non-generic element type.
    /// </summary>
    [DataMember]
    [SerializeField]
    private List<SavedLevelEnemyIds> json_killCounts;

    [DataMember]
    public List<SavedLevel<string>> tokens;

    [DataMember]
    [SerializeField]
    private List<SavedLevelString> json_tokens;

    /// <summary>
    /// Pairs of skill id and stored level. For version 1 saves, weapon and passive entries are
    /// removed from this list during migration.
    /// </summary>
    [DataMember]
    public List<SavedLevel<string>> skills;

    [DataMember]
    [SerializeField]
    private List<SavedLevelString> json_skills;

    [DataMember]
    public List<byte> completedObjectives;

    [DataMember]
    public int highestCompletedLevelIndex;

    [DataMember]
    public List<byte> collectedStars;

    [DataMember]
    public int starsCount;

    /// <summary>
    /// Not persisted. migrateSaveData copies starsCount into it on every run, so it only matches
    /// starsCount after migration.
    /// </summary>
    [NonSerialized]
    public ObscuredInt encryptedStarsCount;

    public const int NUMBER_OF_SKILL_SLOTS = 6;

    /// <summary>
    /// Fixed at NUMBER_OF_SKILL_SLOTS entries by the constructor, each starting as
    /// EquipmentIds.NONE.
    /// </summary>
    [DataMember]
    public EquipmentIds[] equippedActiveSkills;

    [DataMember]
    public CharacterIds selectedCharacterId;

    public const int NUMBER_OF_PLAYER_WEAPONS = 3;

    [DataMember]
    public List<string> boughtSkillsIds;

    [DataMember]
    public List<string> boughtBeforeUnlockSkillsIds;

    [DataMember]
    public List<FreeChestData> freeChests;

    /// <summary>
    /// migrateSaveData creates a fresh profile's freeChests list with exactly this many entries.
    /// </summary>
    public const int NUMBER_OF_FREE_CHESTS = 2;

    [DataMember]
    public int totalFreeChests;

    [DataMember]
    public SubscriptionData subscriptionData;

    [DataMember]
    public bool verifiedTrialSubscription;

    [DataMember]
    public bool tutorialFirstGameplayCompleted;

    [DataMember]
    public bool tutorialMedkitGameplayCompleted;

    [DataMember]
    public bool tutorialAbilityUpgradeCompleted;

    [DataMember]
    public bool tutorialGearUpgradeCompleted;

    [DataMember]
    public bool tutorialDailyRewardsCompleted;

    [DataMember]
    public bool tutorialLiveEventsPart1Completed;

    [DataMember]
    public bool tutorialLiveEventsPart2Completed;

    [DataMember]
    public bool tutorialLiveEventsCompleted;

    [DataMember]
    public bool tutorialMinefieldEquipCompleted;

    [DataMember]
    public bool iosLocalPushNotificationsPopupApproved;

    [DataMember]
    public List<string> verifiedPurchasesIds;

    [DataMember]
    public List<float> verifiedPurchasesDollarPrices;

    [DataMember]
    public List<string> seenSpecialOfferIds;

    [DataMember]
    public List<string> seenOfferPopups;

    [DataMember]
    public int totalNumberOfPurchasedIAPS;

    [DataMember]
    public long lastIAPTimestamp;

    [DataMember]
    public long firstIAPTimestamp;

    [DataMember]
    public float totalUSDSpent;

    [DataMember]
    public string payerType;

    [DataMember]
    public bool pendingRewardForPreregistration;

    [DataMember]
    public List<string> restoredPurchasesIds;

    [DataMember]
    public bool shouldRestoreGenerateNewSpecialOffer;

    [DataMember]
    public bool shouldRestoreGenerateNewCustomOffer;

    [DataMember]
    public bool automaticRestorationProcessCompleted;

    [DataMember]
    public int DisplayedSpecialOffer_AveragePurchaseCostCents;

    [DataMember]
    public int DisplaySpecialOffer_RandomOffer;

    [DataMember]
    public bool SawWelcomeOfferPopup1;

    [DataMember]
    public bool SawWelcomeOfferPopup3;

    [DataMember]
    public bool BaseBuildingUpgradeOffer1IsAvailable;

    [DataMember]
    public bool SawBaseBuildingUpgradeOffer1;

    [DataMember]
    public bool SawRateUsPopup;

    [DataMember]
    public long specialOfferTimestamp;

    [DataMember]
    public long specialOfferNotificationTimestamp;

    [DataMember]
    public long customOfferNotificationTimestamp;

    [DataMember]
    public long customOfferTimestamp;

    [DataMember]
    public int displayedCustomOfferIndex;

    [DataMember]
    public long achievementOfferTimestamp;

    /// <summary>
    /// The initializer only applies when the object is built through its constructor.
    /// </summary>
    [DataMember]
    public int rankNotificationShownNumber = 1;

    [DataMember]
    public List<string> achievementOffersToShow;

    [DataMember]
    public string currentlyDisplayedAchievementOffer;

    [DataMember]
    public string lastSpecialOfferName;

    [DataMember]
    public string lastSpecialOfferIdSuffix;

    [DataMember]
    public List<string> lastSpecialOfferItems;

    [DataMember]
    public string currentOfferName;

    [DataMember]
    public List<string> currentOfferItems;

    [DataMember]
    public string savedCardsBundleOfferIdSuffix;

    [DataMember]
    public string savedCardsBundleOfferName;

    [DataMember]
    public List<string> savedCardsBundleOfferCards;

    [DataMember]
    public string lastDisplayedCardsBundleOffer;

    [DataMember]
    public bool soundEnabled;

    [DataMember]
    public bool musicEnabled;

    [DataMember]
    public bool FirstGooglePlayLoginAsked;

    [DataMember]
    public bool DoNotAutomaticallyAuthGooglePlay;

    [DataMember]
    public bool UserCancelledAutoAuthGooglePlay;

    [DataMember]
    public ControlsType controlsType;

    [DataMember]
    public int lastCinematicSector;

    [DataMember]
    public bool allowedNotifications;

    [DataMember]
    public bool baseUnlockedNotificationSeen;

    [DataMember]
    public long firstGameOpenTimestamp;

    [DataMember]
    public int sessionCount;

    [DataMember]
    public long applicationTotalRunningTime;

    [DataMember]
    public int lastSWIMValidAccountId;

    [DataMember]
    public string language;

    [DataMember]
    public int guarantedCompletedSectorHint;

    [DataMember]
    public List<TournamentProgress> tournamentProgress;

    [DataMember]
    public TournamentMapLayout tournamentMapLayout;

    [DataMember]
    public long tournamentEndTimestamp;

    [DataMember]
    public long liveEventEndTimestamp;

    [DataMember]
    public long liveEventNotificationTimestamp;

    /// <summary>
    /// League values per key are capped at 4 by migrateSaveData; a version 1 save has this
    /// dictionary replaced with an empty one.
    /// </summary>
    [DataMember]
    public StringIntDictionary currentLeagues;

    [DataMember]
    public float MsxVolume;

    [DataMember]
    public float SfxVolume;

    [DataMember]
    public bool PlayerBloodVisible;

    [DataMember]
    public bool swrvePopupsDisabled;

    [DataMember]
    public bool IsBuildCheater;

    [DataMember]
    public bool IsAdsCheater;

    [DataMember]
    public long TournamentEndMessageTimestamp;

    [DataMember]
    public int BoughtCardsCount;

    [DataMember]
    public int MenuEntrancesCounterOffer1;

    [DataMember]
    public int MenuEntrancesCounterOffer2;

    [DataMember]
    public int ClaimedCampaignChestsAmount;

    [DataMember]
    public SavedMissionDataDictionary missionData;

    [DataMember]
    public bool GDPRPopupWasShown;

    [DataMember]
    public bool GDPRPersonalizedAdsConsent;

    [DataMember]
    public bool GDPRAnalyticsAndSupportConsent;

    [DataMember]
    public List<string> appsFlyerClaimedRewards;

    [DataMember]
    public int RewardedVideosWatched;

    [DataMember]
    public int PotencialRewardedVideosWatches;

    [DataMember]
    public float RewardedVideoConversionRate;

    [DataMember]
    public ObscuredInt InvitedPlayersCount;

    [DataMember]
    public int specialEventCurrentStage;

    [DataMember]
    public int totalSpecialEventTickets;

    [DataMember]
    public int specialEventTickets;

    [DataMember]
    public int currentSpecialEventScore;

    [DataMember]
    public bool currentEventDoneAlreadyOnce;

    [DataMember]
    public long specialEventFreeTicketLastAdTime;

    [DataMember]
    public long lastSpecialEventEndTimestamp;

    [DataMember]
    public bool facebookChestClaimed;

    [DataMember]
    public bool facebookTicketsClaimed;

    [DataMember]
    public ObscuredLong coinsDoublerLastSectorStartTimestamp;

    [DataMember]
    public ObscuredInt coinsDoublerDoublingExtraTime;

    [DataMember]
    public ObscuredInt totalSuccessfullyInvitedFriends;

    [DataMember]
    public ObscuredInt inviteRewardsCollected;

    [DataMember]
    public ObscuredBool BattlePassVip;

    [DataMember]
    public ObscuredInt BattlePassDataIndex;

    [DataMember]
    public SavedBattlePassDataDictionary BattlePassData;

    [DataMember]
    public int consequentThreeStarsMissionsCount;

    [DataMember]
    public int consequentDailyEventWinCount;

    [DataMember]
    public long consequentDailyEventWinLastDateCheck;

    [DataMember]
    public bool userInvitedEnterRewardClaimed;

    [DataMember]
    public bool userInvitedLevelReachedRewardClaimed;

    [DataMember]
    public bool inviteFriendReminderSeen;

    [DataMember]
    public List<byte> collectedBoxes;

    [DataMember]
    public byte failuresForPopupOfferCount;

    [DataMember]
    public bool seenFailuresPopupOfferFirstTime;

    [DataMember]
    public long lastSeenInMenuTimestamp;

    [DataMember]
    public long lastsynuserdatatime;

    [DataMember]
    public int signDay;

    [DataMember]
    public int dailyChestProgress;

    [DataMember]
    public long lastSignTime;

    /// <summary>
    /// Builds the skill slot array so every slot holds NONE instead of the enum's default value.
    /// All other collections stay null until migrateSaveData fills them.
    /// </summary>
    public PlayerData()
    {
        equippedActiveSkills = new EquipmentIds[6];
        for (int i = 0; i < equippedActiveSkills.Length; i++)
        {
            equippedActiveSkills[i] = EquipmentIds.NONE;
        }
    }

    /// <summary>
    /// Gives a new profile a name and a device-based id. Unity's integer Random.Range excludes its
    /// upper bound, so names run from PLAYER100000 to PLAYER999998. migrateSaveData overwrites both
    /// fields for a save whose version is 0 or below.
    /// </summary>
    public void PostConstruct()
    {
        playerName = "PLAYER" + UnityEngine.Random.Range(100000, 999999);
        playerid = BelveDex.Utils.GetUniqueDeviceId();
    }

    /// <summary>
    /// Looks up the skill tied to the character in its specs and records it as bought and as bought
    /// before unlock. A level above 0 is then added to that skill. A level of 0 only unlocks it.
    /// For example, a weapon skill stored at level 3 becomes the character skill raised by 3.
    /// </summary>
    private void unlockCharacterSkill(CharacterIds characterId, int level)
    {
        string id = ListConfig<CharacterSpecs, CharacterIds>.getSpecs(characterId).CharacterSkill.Id;
        GameData.Instance.AddBoughtSkillId(id);
        GameData.Instance.AddBoughtBeforeUnlockSkillId(id);
        if (level > 0)
        {
            GameData.Instance.increaseSkillLevel(id, level);
        }
    }

    /// <summary>
    /// Grants a reward skill during migration. Null skills and skills already marked as bought
    /// before unlock are skipped, so a skill that is already owned is not added again.
    /// </summary>
    private void giveSlReward(Skill rewardSkill)
    {
        if (!(rewardSkill == null) && !rewardSkill.IsBoughtBeforeUnlock())
        {
            GameData.Instance.AddBoughtSkillId(rewardSkill.Id);
            GameData.Instance.AddBoughtBeforeUnlockSkillId(rewardSkill.Id);
        }
    }

    /// <summary>
    /// Turns the old rank number into skill grants. The thresholds add up: rank 13 yields
    /// Minefield, CharacterFlamethrower, OrbitalStrike, CharacterShotgun, Decoy and
    /// CharacterMachineGun, which is six skills. Rank 2 grants nothing but still resets the
    /// counters and saves. Rank 1 or lower leaves everything untouched and saves nothing.
    /// </summary>
    private void migrateOldRankRewardsToNewLevelProgress()
    {
        if (progressionRankNumber > 1)
        {
            PioneerSkills skills = GameData.Instance.getSkills();
            if (progressionRankNumber >= 3)
            {
                giveSlReward(skills.Minefield);
            }
            if (progressionRankNumber >= 4)
            {
                giveSlReward(skills.CharacterFlamethrower);
            }
            if (progressionRankNumber >= 7)
            {
                giveSlReward(skills.OrbitalStrike);
            }
            if (progressionRankNumber >= 10)
            {
                giveSlReward(skills.CharacterShotgun);
            }
            if (progressionRankNumber >= 12)
            {
                giveSlReward(skills.Decoy);
            }
            if (progressionRankNumber >= 13)
            {
                giveSlReward(skills.CharacterMachineGun);
            }
            if (progressionRankNumber >= 14)
            {
                giveSlReward(skills.Stimpack);
            }
            if (progressionRankNumber >= 20)
            {
                giveSlReward(skills.CharacterGrenadeLauncher);
            }
            // Resets the old rank state so that running this again finds progressionRankNumber at
            // 0 and skips the whole block.
            progressionRankNumber = 0;
            progressionClaimedRankNumber = 1;
            // Saves right away, inside migrateSaveData, before saveDataVersion has been updated to
            // the current version.
            GameData.Instance.savePlayerData(true);
        }
    }

    /// <summary>
    /// Rewrites version 1 skill data. Weapon skills become character skills through
    /// unlockCharacterSkill, and the listed passive skills are deleted. Both skills (id and level
    /// pairs) and boughtSkillsIds (plain ids) are processed, so both lists must be non-null.
    /// </summary>
    private void migrateWeaponAndPassiveSkillsToCharacterSkill()
    {
        // Passive skill ids in this list are dropped without replacement. Weapon ids in weaponIds are
        // turned into character skills through weaponCharacterIds, which must keep the same order and length.
        string[] passiveIds = new string[7] { "LIFE_LEECH", "HEALTH_REGENERATION", "MELEE_DAMAGE_RETURN", "FASTER_OBJECTIVE_COMPLETION", "LOW_HEALTH_DAMAGE_INCREASE", "DECREASE_ITEMS_COOLDOWN", "INCREASED_HEALTH" };
        string[] weaponIds = new string[6] { "ASSAULT_RIFLE", "SHOTGUN", "GRENADE_LAUNCHER", "FLAMETHROWER", "MACHINE_GUN", "SHOTGUN_SHERIFF" };
        CharacterIds[] weaponCharacterIds = new CharacterIds[6]
        {
            CharacterIds.CHARACTER_ASSAULT_RIFLE,
            CharacterIds.CHARACTER_SHOTGUN,
            CharacterIds.CHARACTER_GRENADE_LAUNCHER,
            CharacterIds.CHARACTER_FLAMETHROWER,
            CharacterIds.CHARACTER_MACHINE_GUN,
            CharacterIds.CHARACTER_SHOTGUN_SHERIFF
        };
        // Walk skills from the end so RemoveAt(skillIndex) leaves the indices still to be visited
        // unchanged.
        for (int skillIndex = skills.Count - 1; skillIndex >= 0; skillIndex--)
        {
            for (int i = 0; i < weaponIds.Length; i++)
            {
                if (skills[skillIndex].id == weaponIds[i])
                {
                    // A stored weapon skill level carries over as the level of the matching
                    // character skill. weaponIds and weaponCharacterIds are parallel, so index i pairs a weapon
                    // id with its character.
                    unlockCharacterSkill(weaponCharacterIds[i], skills[skillIndex].value);
                    skills.RemoveAt(skillIndex);
                    break;
                }
            }
            // If the weapon loop just removed entry skillIndex and it was the last element, skillIndex now
            // equals Count and skills[skillIndex] would throw. When an earlier entry shifts into slot
            // skillIndex, this check does not catch it, so that entry is tested against the passive list
            // in this same pass.
            if (skillIndex >= skills.Count)
            {
                continue;
            }
            for (int j = 0; j < passiveIds.Length; j++)
            {
                if (skills[skillIndex].id == passiveIds[j])
                {
                    skills.RemoveAt(skillIndex);
                    break;
                }
            }
        }
        // Same backward walk over plain bought ids. No level is stored here, so each matching
        // weapon is unlocked at level 0.
        for (int boughtIndex = boughtSkillsIds.Count - 1; boughtIndex >= 0; boughtIndex--)
        {
            for (int k = 0; k < weaponIds.Length; k++)
            {
                if (boughtSkillsIds[boughtIndex] == weaponIds[k])
                {
                    unlockCharacterSkill(weaponCharacterIds[k], 0);
                    boughtSkillsIds.RemoveAt(boughtIndex);
                    break;
                }
            }
            // Same guard as in the skills loop. It stops a read past the end after removing the
            // last element.
            if (boughtIndex >= boughtSkillsIds.Count)
            {
                continue;
            }
            for (int l = 0; l < passiveIds.Length; l++)
            {
                if (boughtSkillsIds[boughtIndex] == passiveIds[l])
                {
                    boughtSkillsIds.RemoveAt(boughtIndex);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Each version check compares against the value loaded from the save, because saveDataVersion
    /// only changes on the last line. A version 0 save therefore gets defaults but skips the
    /// version 1 and version 2 steps. A version 1 save runs the skill migrations, resets leagues
    /// and event trophies, and does not recount stars. The null checks in the middle run for every
    /// version. They let saves written before a field existed load with empty collections.
    /// </summary>
    public void migrateSaveData()
    {
        if (saveDataVersion <= 0)
        {
            // Fresh or unversioned profile: every list the rest of the class reads is created
            // here, so later code can call Count and Add on them without a null check.
            playerid = BelveDex.Utils.GetUniqueDeviceId();
            playerName = "";
            killCounts = new List<SavedLevel<EnemyIds>>();
            tokens = new List<SavedLevel<string>>();
            skills = new List<SavedLevel<string>>();
            // One entry per free chest slot, matching NUMBER_OF_FREE_CHESTS, each built with a
            // timestamp of 0.
            freeChests = new List<FreeChestData>
            {
                new FreeChestData(0L),
                new FreeChestData(0L)
            };
            subscriptionData = new SubscriptionData(0L);
            soundEnabled = true;
            musicEnabled = true;
            controlsType = ControlsType.CONTROLS_STICK_ATTACK_BUTTON;
            shopAvailableTokens = new List<string>();
            lastCinematicSector = 1;
            allowedNotifications = false;
            sessionCount = 0;
            verifiedPurchasesIds = new List<string>();
            verifiedPurchasesDollarPrices = new List<float>();
            restoredPurchasesIds = new List<string>();
            seenSpecialOfferIds = new List<string>();
            boughtSkillsIds = new List<string>();
            boughtBeforeUnlockSkillsIds = new List<string>();
            profileCreationTimestamp = Utils.getSystemTimestamp();
            collectedStars = new List<byte>();
            totalNumberOfPurchasedIAPS = 0;
            lastIAPTimestamp = 0L;
            firstIAPTimestamp = 0L;
            totalUSDSpent = 0f;
            lastSWIMValidAccountId = 0;
            lastSeenInMenuTimestamp = 0L;
            // Starts the player at level 1. highestCompletedLevelIndex below starts at -1, under
            // any valid index.
            level = 1;
            guarantedCompletedSectorHint = -1;
            // Tournament and live event end times start at -1 rather than 0, while the live event
            // notification time starts at 0.
            tournamentEndTimestamp = -1L;
            liveEventEndTimestamp = -1L;
            liveEventNotificationTimestamp = 0L;
            MsxVolume = 0.85f;
            SfxVolume = 0.85f;
            currentOfferName = "";
            // verifiedPurchasesIds is deduplicated here, on the list just created above.
            verifiedPurchasesIds = verifiedPurchasesIds.Distinct().ToList();
            completedObjectives = new List<byte>();
            highestCompletedLevelIndex = -1;
            starsCount = 0;
            encryptedStarsCount = 0;
            InvitedPlayersCount = 0;
            failuresForPopupOfferCount = 0;
            seenFailuresPopupOfferFirstTime = false;
        }
        // Skill data is converted before rank rewards are granted. The rank migration may save,
        // and by then the weapon and passive entries are already gone.
        if (saveDataVersion == 1)
        {
            migrateWeaponAndPassiveSkillsToCharacterSkill();
            migrateOldRankRewardsToNewLevelProgress();
        }
        if (boughtSkillsIds == null)
        {
            boughtSkillsIds = new List<string>();
        }
        if (boughtBeforeUnlockSkillsIds == null)
        {
            boughtBeforeUnlockSkillsIds = new List<string>();
        }
        if (seenOfferPopups == null)
        {
            seenOfferPopups = new List<string>();
        }
        if (currentOfferItems == null)
        {
            currentOfferItems = new List<string>();
        }
        if (savedCardsBundleOfferCards == null)
        {
            savedCardsBundleOfferCards = new List<string>();
        }
        if (tournamentProgress == null)
        {
            tournamentProgress = new List<TournamentProgress>();
        }
        // A version 1 save always gets an empty league dictionary, even if one was loaded. The
        // next check covers a wrapper that was loaded without its inner dictionary.
        if (currentLeagues == null || saveDataVersion == 1)
        {
            currentLeagues = new StringIntDictionary();
            currentLeagues.dictionary = new Dictionary<string, int>();
        }
        if (currentLeagues.dictionary == null)
        {
            currentLeagues.dictionary = new Dictionary<string, int>();
        }
        if (saveDataVersion == 1)
        {
            eventTrophies = 0;
        }
        if (achievementOffersToShow == null)
        {
            achievementOffersToShow = new List<string>();
        }
        // A claimed rank of 0 is raised to 1, matching what the rank-reward migration sets.
        if (progressionClaimedRankNumber == 0)
        {
            progressionClaimedRankNumber = 1;
        }
        if (missionData == null)
        {
            missionData = new SavedMissionDataDictionary();
        }
        // A save with no selected character defaults to the assault rifle character.
        if (selectedCharacterId == CharacterIds.CHARACTER_NONE)
        {
            selectedCharacterId = CharacterIds.CHARACTER_ASSAULT_RIFLE;
        }
        // A trial still active at load time is ended: the character chosen before the trial is
        // restored. This overrides the default set just above.
        if (selectedCharacterIdBeforeTrial != CharacterIds.CHARACTER_NONE)
        {
            selectedCharacterId = selectedCharacterIdBeforeTrial;
            selectedCharacterIdBeforeTrial = CharacterIds.CHARACTER_NONE;
        }

        if (firstGameOpenTimestamp == 0L)
        {
            firstGameOpenTimestamp = Utils.getSystemTimestamp();
        }
        // Caps every league value at 4. For example, a stored 6 becomes 4 and a stored 2 stays 2.
        // ElementAt takes a new pass over the dictionary on each step and only existing keys are
        // reassigned, so no key is added or removed during the loop.
        for (int i = 0; i < currentLeagues.dictionary.Count; i++)
        {
            KeyValuePair<string, int> keyValuePair = currentLeagues.dictionary.ElementAt(i);
            currentLeagues.dictionary[keyValuePair.Key] = Mathf.Min(keyValuePair.Value, 4);
        }
        // Only version 2 saves have starsCount recounted from GameData. Other versions keep the
        // stored count.
        if (saveDataVersion == 2)
        {
            starsCount = GameData.Instance.sumAllObtainedStars();
        }
        encryptedStarsCount = starsCount;
        // A save without battle pass data starts with a non-VIP pass at index 0 and an empty
        // dictionary.
        if (BattlePassData == null)
        {
            BattlePassVip = false;
            BattlePassDataIndex = 0;
            BattlePassData = new SavedBattlePassDataDictionary();
            BattlePassData.dictionary = new Dictionary<int, SavedBattlePassData>();
        }
        // Marks the save as current, so loading it again skips the version-specific steps.
        saveDataVersion = GameData.Instance.getSaveVersion();
    }

    /// <summary>
    /// Ends a character trial by restoring the character picked before it. Without an active trial
    /// it does nothing.
    /// </summary>
    public void RestoreTrial()
    {
        if (selectedCharacterIdBeforeTrial != CharacterIds.CHARACTER_NONE)
        {
            selectedCharacterId = selectedCharacterIdBeforeTrial;
            selectedCharacterIdBeforeTrial = CharacterIds.CHARACTER_NONE;
        }
    }

    /// <summary>
    /// Returns null for an unknown id and does not create an entry. It reads
    /// missionData.dictionary, which migrateSaveData makes sure exists as an object.
    /// </summary>
    public SavedMissionData GetMissionData(string id)
    {
        if (!missionData.dictionary.ContainsKey(id))
        {
            return null;
        }
        return missionData.dictionary[id];
    }

    /// <summary>
    /// For an unknown id, stores a new empty SavedMissionData under that id and returns the same
    /// instance. Changes the caller makes to the result are therefore kept in missionData.
    /// </summary>
    public SavedMissionData GetOrCreateMissionData(string id)
    {
        if (!missionData.dictionary.ContainsKey(id))
        {
            SavedMissionData savedMissionData = new SavedMissionData();
            missionData.dictionary.Add(id, savedMissionData);
            return savedMissionData;
        }
        return missionData.dictionary[id];
    }

    /// <summary>
    /// Copies killCounts, tokens and skills into the json_ mirrors, serializes the whole object
    /// with JsonUtility, and encodes the text as UTF-8. All three source lists must be non-null, or
    /// reading Count throws. The mirrors are set back to null afterwards, so they only hold data
    /// while serialization runs.
    /// </summary>
    public byte[] convertToJsonBytes()
    {
        json_killCounts = new List<SavedLevelEnemyIds>();
        for (int i = 0; i < killCounts.Count; i++)
        {
            json_killCounts.Add(new SavedLevelEnemyIds(killCounts[i].id, killCounts[i].value));
        }
        json_tokens = new List<SavedLevelString>();
        for (int j = 0; j < tokens.Count; j++)
        {
            json_tokens.Add(new SavedLevelString(tokens[j].id, tokens[j].value));
        }
        json_skills = new List<SavedLevelString>();
        for (int k = 0; k < skills.Count; k++)
        {
            json_skills.Add(new SavedLevelString(skills[k].id, skills[k].value));
        }
        string s = JsonUtility.ToJson(this);
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
        json_killCounts = null;
        json_tokens = null;
        json_skills = null;
        return bytes;
    }

    /// <summary>
    /// Builds the same mirrors and JSON text as convertToJsonBytes but returns a string. Unlike
    /// convertToJsonBytes, the json_ lists stay filled after this returns.
    /// </summary>
    public string convertToJson()
    {
        json_killCounts = new List<SavedLevelEnemyIds>();
        for (int i = 0; i < killCounts.Count; i++)
        {
            json_killCounts.Add(new SavedLevelEnemyIds(killCounts[i].id, killCounts[i].value));
        }
        json_tokens = new List<SavedLevelString>();
        for (int j = 0; j < tokens.Count; j++)
        {
            json_tokens.Add(new SavedLevelString(tokens[j].id, tokens[j].value));
        }
        json_skills = new List<SavedLevelString>();
        for (int k = 0; k < skills.Count; k++)
        {
            json_skills.Add(new SavedLevelString(skills[k].id, skills[k].value));
        }
        string result = JsonUtility.ToJson(this);
        return result;
    }

    /// <summary>
    /// Runs after JSON has been loaded into the object's fields. It rebuilds each generic list from
    /// its mirror. When a mirror is null, the list it feeds keeps its current value. Each mirror is
    /// cleared after use, so a second call leaves the rebuilt lists as they are.
    /// </summary>
    public void deserializeFromJson()
    {
        if (json_killCounts != null)
        {
            killCounts = new List<SavedLevel<EnemyIds>>();
            for (int i = 0; i < json_killCounts.Count; i++)
            {
                SavedLevel<EnemyIds> savedKillCount = new SavedLevel<EnemyIds>
                {
                    id = json_killCounts[i].id,
                    value = json_killCounts[i].value
                };
                killCounts.Add(savedKillCount);
            }
            json_killCounts = null;
        }
        if (json_tokens != null)
        {
            tokens = new List<SavedLevel<string>>();
            for (int j = 0; j < json_tokens.Count; j++)
            {
                SavedLevel<string> savedToken = new SavedLevel<string>
                {
                    id = json_tokens[j].id,
                    value = json_tokens[j].value
                };
                tokens.Add(savedToken);
            }
            json_tokens = null;
        }
        if (json_skills != null)
        {
            skills = new List<SavedLevel<string>>();
            for (int k = 0; k < json_skills.Count; k++)
            {
                SavedLevel<string> savedSkill = new SavedLevel<string>
                {
                    id = json_skills[k].id,
                    value = json_skills[k].value
                };
                skills.Add(savedSkill);
            }
            json_skills = null;
        }
    }

    /// <summary>
    /// Re-encodes only isPlayerCheat under a new random key; the other obscured fields keep their
    /// current keys.
    /// </summary>
    public void RandomizeCryptoKeys()
    {
        isPlayerCheat.RandomizeCryptoKey();
    }

    /// <summary>
    /// Removes every saved mission entry but keeps the same dictionary object, so
    /// GetOrCreateMissionData can add to it again.
    /// </summary>
    public void ClearMissionProgress()
    {
        missionData.dictionary.Clear();
    }
}
