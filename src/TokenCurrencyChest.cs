/*
 * Holds the configuration of a chest that is bought with gems or coins: token rarity frequencies,
 * prices, and a list of reward steps chosen by progress. When the remote resources are ready at
 * enable, and again after every active scene change, updateVariables overwrites these fields with
 * attributes keyed by the asset name. The reward properties find the current step through
 * getScallingIndex, which caches the index chosen for each planet number or player level. Coin and
 * token amounts are scaled by a runtime multiplier.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "NewTokenCurrencyChest", menuName = "Config/TokenCurrencyChest")]
public class TokenCurrencyChest : ScriptableObject
{
	public string ChestName;

	public float CommonTokenFrequency;
	public float RareTokenFrequency;
	public float EpicTokenFrequency;
	public float GalacticTokenFrequency;

	public int GemsCost;
	public int CoinsCost;

	public Texture RenderTexture;
	public string RenderTexturePath;

	public SoundIds ChestShowSound;
	public SoundIds ChestOpenSound;

	public List<ChestRewardScalling> RewardsScalling;
	public Sprite ChestIcon;
	public bool IsNotShowingChest;
	public string LocationLockitId;
	public EGoToLocation GoToLocation;

	[Header("Sale Badges settings")] public int MoreCardsBadge;

	private void OnEnable()
	{
		if (Utils.isSwrveInitializedAndDownloadedResources())
			updateVariables();
		// This subscription is made whether or not the resources are ready, so an asset enabled
		// early picks up remote values at the next scene change.
		SceneManager.activeSceneChanged += updateVariables;
	}

	private void updateVariables()
	{
		cachedPlayerLevel = -1;
		cachedPlanetNumber = -1;
		int[] pioneerLevels = SWRVE.GetResourceAttributeArray<int>("Chest_" + name, "PioneerLevel", new int[0]);
		int[] planetNumbers = SWRVE.GetResourceAttributeArray<int>("Chest_" + name, "PlanetNumber", new int[0]);
		int[] displayedCardsAmount = SWRVE.GetResourceAttributeArray<int>("Chest_" + name, "DisplayedCardsAmount", new int[0]);
		int[] coinsAmount = SWRVE.GetResourceAttributeArray<int>("Chest_" + name, "CoinsAmount", new int[0]);
		int[] totalTokenAmount = SWRVE.GetResourceAttributeArray<int>("Chest_" + name, "TotalTokenAmount", new int[0]);

		// Despite its name, this takes the longer of the two threshold arrays.
		int minimumStepsCount = pioneerLevels.Length >= planetNumbers.Length
			? pioneerLevels.Length
			: planetNumbers.Length;

		// The steps are rebuilt only when there is at least one threshold and all three amount
		// arrays have exactly that length; otherwise the serialized list is kept. For example, 3
		// pioneer levels, no planet numbers and 3 entries in each amount array give 3 steps with
		// PlanetNumber -1, which sends lookups to the player-level branch.
		if (minimumStepsCount != 0 && displayedCardsAmount.Length == minimumStepsCount
			                           && coinsAmount.Length == minimumStepsCount && totalTokenAmount.Length == minimumStepsCount)
		{
			RewardsScalling = new List<ChestRewardScalling>();
			for (int i = 0; i < minimumStepsCount; i++)
			{
				RewardsScalling.Add(new ChestRewardScalling());
				RewardsScalling[i].PioneerLevel = i < pioneerLevels.Length ? pioneerLevels[i] : -1;
				RewardsScalling[i].PlanetNumber = i < planetNumbers.Length ? planetNumbers[i] : -1;
				RewardsScalling[i].DisplayedCardsAmount = displayedCardsAmount[i];
				RewardsScalling[i].CoinsAmount = coinsAmount[i];
				RewardsScalling[i].TotalTokenAmount = totalTokenAmount[i];
			}
		}
		// The current value is passed as the default, so a missing attribute leaves the field
		// unchanged.
		CommonTokenFrequency = SWRVE.GetResourceAttribute("Chest_" + name, "CommonTokenFrequency", CommonTokenFrequency);
		RareTokenFrequency = SWRVE.GetResourceAttribute("Chest_" + name, "RareTokenFrequency", RareTokenFrequency);
		EpicTokenFrequency = SWRVE.GetResourceAttribute("Chest_" + name, "EpicTokenFrequency", EpicTokenFrequency);
		GalacticTokenFrequency = SWRVE.GetResourceAttribute("Chest_" + name, "GalacticTokenFrequency",GalacticTokenFrequency);
		GemsCost = SWRVE.GetPlatformSpecificResourceAttribute("ShopItems", "GemsCost"+name, GemsCost);
		CoinsCost = SWRVE.GetPlatformSpecificResourceAttribute("ShopItems", "CoinsCost"+name, CoinsCost);
	}

	private void updateVariables(Scene a, Scene b)
	{
		updateVariables();
	}

	private float _rewardsMultiplier = 1;

	public void ResetRewardsMultiplier()
	{
		SetRewardsMultiplier(1);
	}

	public void SetRewardsMultiplier(float value)
	{
		// Values below 1 are raised to 1, so the multiplier can only increase rewards.
		_rewardsMultiplier = Mathf.Max(1, value);
	}

	public float GetRewardsMultiplier()
	{
		return _rewardsMultiplier;
	}

	public int DisplayedCardsAmount
	{
		get
		{
			return RewardsScalling[getScallingIndex()].DisplayedCardsAmount;
		}
	}

	public int CoinsAmount
	{
		get
		{
			// The product is truncated: 15 coins with a multiplier of 1.5 give 22.
			return (int)(RewardsScalling[getScallingIndex()].CoinsAmount * _rewardsMultiplier);
		}
		set
		{
			// This writes the unscaled stored value, so after setting 10 with a multiplier of 2
			// the getter returns 20.
			RewardsScalling[getScallingIndex()].CoinsAmount = value;
		}
	}

	public int TotalTokenAmount
	{
		get
		{
			return (int)(RewardsScalling[getScallingIndex()].TotalTokenAmount * _rewardsMultiplier);
		}
	}

	private int cachedPlayerLevel;
	private int cachedRewardScallingIndexForPlayerLevel = 0;

	private int cachedPlanetNumber;
	private int cachedRewardScallingIndexForPlanetNumber = 0;

	/// <summary>
	/// Steps are matched by planet number when a LevelController exists and the first step has a
	/// positive PlanetNumber, and by player level otherwise. In both branches the result is the
	/// last step whose threshold is at or below the value. The scan stops at the first higher
	/// threshold, so thresholds are expected in ascending order. For example, thresholds 1, 5 and
	/// 10 with a value of 7 count two steps, which gives index 1.
	/// </summary>
	private int getScallingIndex()
	{
		if (LevelController.Instance && RewardsScalling.Count > 0 && RewardsScalling[0].PlanetNumber > 0)
		{
			// City-map sessions measure progress by completed missions, and other sessions by the
			// session level plus one.
			var planetNumber = GameData.Instance.IsSessionStartedByCityMap() ? GameData.Instance.GetCompleteMissionCount() : GameData.Instance.getSessionLevel() + 1;
			if (planetNumber == cachedPlanetNumber)
				return cachedRewardScallingIndexForPlanetNumber;

			int index = 0;
			for (int i = 0; i < RewardsScalling.Count; i++)
			{
				if (RewardsScalling[i].PlanetNumber <= planetNumber)
					index++;
				else
					break;
			}

			cachedPlanetNumber = planetNumber;
			// If the first threshold is above the current value the first step is used.
			cachedRewardScallingIndexForPlanetNumber = Mathf.Max(0, index - 1);
			return cachedRewardScallingIndexForPlanetNumber;
		}

		var playerLevel = GameData.Instance.getPlayerLevel();
		if (playerLevel == cachedPlayerLevel)
			return cachedRewardScallingIndexForPlayerLevel;

		int scallingPosition = 0;
		for (int i = 0; i < RewardsScalling.Count; i++)
		{
			if (RewardsScalling[i].PioneerLevel <= playerLevel)
				scallingPosition++;
			else
				break;
		}

		cachedPlayerLevel = playerLevel;
		cachedRewardScallingIndexForPlayerLevel = Mathf.Max(0, scallingPosition - 1);
		return cachedRewardScallingIndexForPlayerLevel;
	}
}
