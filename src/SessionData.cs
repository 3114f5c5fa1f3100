/*
 * Mutable state for one played level: which level, mission and tournament is active, plus tallies
 * of kills, rewards, button presses and hits gathered during play. reset() puts most fields back
 * to defaults and ends by way of clearCounts(), which zeroes only the tallies and swaps in fresh
 * empty kill dictionaries. clearCounts() can also run alone to restart tallies while keeping the
 * level identity such as activeLevel and levelFilePath. The two coin counts are ObscuredInt from
 * the anti-cheat library rather than plain int.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SessionData
{
	public int activeLevel;

	public string levelFilePath;

	public float levelDecoPercentage;

	public Mission mission;

	public Tournament tournament;

	public float startTimestamp;

	public float lowestPlayerHealthPercentage;

	public float finalPlayerHealthPercentage;

	public int mandatoryObjectivesXpAmount;

	public int mandatoryObjectivesCoinsAmount;

	public int optionalObjectivesXpAmount;

	public int optionalObjectivesCoinsAmount;

	public int enemySpawnCount;

	public int enemyKillCount;

	public int enemiesKilledByMeleeWeapon;

	public int enemiesKilledByShootingWeapon;

	public int enemiesKilledByGear;

	/// <summary>
	/// Both dictionaries are null until reset() or clearCounts() first runs.
	/// </summary>
	public Dictionary<string, int> enemyKillCountBySourceStringId;

	public Dictionary<string, int> enemyKillCountByGearBySourceStringId;

	public int enemyXpAmount;

	public int enemyCoinsAmount;

	public int boxCoinsAmount;

	public int boxTicketsAmount;

	public int boxCardsAmount;

	public Skill cardsSkill;

	public int attackButtonUse;

	public int skillIndex0ButtomUse;

	public int skillIndex1ButtomUse;

	public int skillIndex2ButtomUse;

	public int collectedGemCount;

	/// <summary>
	/// Assigned from int by explicit cast, as clearCounts() shows.
	/// </summary>
	public ObscuredInt collectedCoinCount;

	public ObscuredInt playTutorialCoinsCount;

	public int collectedHunterPointsCount;

	public Vector2 mapSize;

	public int failureCountInCurrentMission;

	public bool optionsPanelVisited;

	public bool shouldSkipAfterAnimation;

	public bool isPlayingPreviousCompletedLevel;

	public int weaponClipEmptiedCount;

	public int playerGotHitCount;

	public byte currentMissionBoxesObtained;

	public string goblinStatus;

	public bool startedByCityMap;

	public int difficultyLevel;

	public bool withoutShootingFromGun;

	public bool withoutRobotDeath;

	public int revives;

	public int earnedStars;

	public bool artifactCollected;

	public LevelEndState levelReturnState;

	public CustomReward specialEventCustomReward;

	/// <summary>
	/// mission, finalPlayerHealthPercentage, attackButtonUse and isPlayingPreviousCompletedLevel
	/// are not touched here and keep their previous values.
	/// </summary>
	public void reset()
	{
		optionsPanelVisited = false;
		failureCountInCurrentMission = 0;
		activeLevel = 0;
		levelFilePath = "";
		levelReturnState = LevelEndState.STATE_NONE;
		// -1 marks these two as unset, distinct from a real 0.
		levelDecoPercentage = -1f;
		startTimestamp = -1f;
		// Also zeroes revives, failureCountInCurrentMission again, and the coin, kill and reward
		// tallies.
		clearCounts();
		mapSize = new Vector2(20f, 30f);
		// The chained assignment sets all three skill button counters to 0.
		skillIndex0ButtomUse = (skillIndex1ButtomUse = (skillIndex2ButtomUse = 0));
		// Starts at 1, the top of the percentage range, so a running minimum can only fall from
		// it.
		lowestPlayerHealthPercentage = 1f;
		shouldSkipAfterAnimation = false;
		tournament = null;
		goblinStatus = "empty";
		// Both start true and stay so unless other code sets them false.
		withoutShootingFromGun = true;
		withoutRobotDeath = true;
		startedByCityMap = false;
		difficultyLevel = 0;
		specialEventCustomReward = null;
	}

	/// <summary>
	/// New dictionary instances replace the old ones, so any reference held elsewhere to an old
	/// dictionary keeps its old contents.
	/// </summary>
	public void clearCounts()
	{
		revives = 0;
		collectedGemCount = 0;
		collectedCoinCount = (ObscuredInt)0;
		playTutorialCoinsCount = (ObscuredInt)0;
		collectedHunterPointsCount = 0;
		earnedStars = 0;
		enemyKillCount = 0;
		enemiesKilledByMeleeWeapon = 0;
		enemiesKilledByShootingWeapon = 0;
		enemiesKilledByGear = 0;
		enemySpawnCount = 0;
		mandatoryObjectivesXpAmount = 0;
		mandatoryObjectivesCoinsAmount = 0;
		optionalObjectivesXpAmount = 0;
		optionalObjectivesCoinsAmount = 0;
		enemyXpAmount = 0;
		enemyCoinsAmount = 0;
		boxCoinsAmount = 0;
		boxTicketsAmount = 0;
		boxCardsAmount = 0;
		cardsSkill = null;
		failureCountInCurrentMission = 0;
		artifactCollected = false;
		enemyKillCountBySourceStringId = new Dictionary<string, int>();
		enemyKillCountByGearBySourceStringId = new Dictionary<string, int>();
		weaponClipEmptiedCount = 0;
		playerGotHitCount = 0;
		currentMissionBoxesObtained = 0;
	}
}
