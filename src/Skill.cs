/*
 * Skill definition asset holding per-level values for each upgrade type. Values are kept in a
 * serialized list and mirrored into a dictionary keyed by SkillUpgradeType. Id is derived from the
 * asset name and used for saved progress and localization keys. On every active scene change,
 * values, price and unlock flags are reloaded through SWRVE under the category prefix plus asset
 * name. Token and level queries combine the RaritySpecs chosen by UpgradePrices with the level and
 * token count GameData holds for Id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu( fileName = "NewSkill", menuName = "Config/Skill" )]
public class Skill : ScriptableObject
{
	/// <summary>
	/// Level count comes from the first upgrade's value list, so at least one upgrade is required.
	/// initialize trims longer lists to this count.
	/// </summary>
	public int Levels => skillUpgrades[0].Values.Count;

	public string Id;
	public Sprite Icon;

	[SerializeField]
	private List<SkillUpgrade> skillUpgrades = new List<SkillUpgrade>();
	/// <summary>
	/// Rebuilt from skillUpgrades by refreshUpgradesDictionary, and entries without a type are
	/// skipped. Each type may appear only once, because Dictionary.Add throws on a duplicate key.
	/// </summary>
	public Dictionary<SkillUpgradeType, SkillUpgrade> SkillUpgrades = new Dictionary<SkillUpgradeType, SkillUpgrade>();

	public RarityIds UpgradePrices;
	public SkillCategory Category;

	public string BuyCurrency = "SC";
	public int BuyCost;

	public WeaponIds CharacterWeaponId;

	public TransactionIDSuffix transactionIdSuffix;

	public bool UnlockedBySubscription;
	public bool UnlockedByProfileLevel = true;

	protected virtual void OnValidate()
	{
		initialize();
	}

	protected virtual void Awake()
	{
		initialize();
	}

	/// <summary>
	/// Reloads remote values whenever the active scene changes.
	/// </summary>
	private void OnEnable()
	{
		SceneManager.activeSceneChanged += updateVariables;
	}

	private void updateVariables()
	{
		// The key is the category prefix followed by the asset name. Each upgrade's values are
		// looked up under its upgrade type's asset name, passing the current values in.
		string key = Category.ResourcePrefix + this.name;
		for( int i = 0; i < skillUpgrades.Count; i++ )
		{
			string resourceAttributeName = skillUpgrades[i].UpgradeType.name;
			skillUpgrades[i].Values = SWRVE.GetResourceAttributeArray<float>( key, resourceAttributeName, skillUpgrades[i].Values.ToArray() ).ToList();
		}

		BuyCost = SWRVE.GetResourceAttribute( key, "BuyCost", BuyCost );
		BuyCurrency = SWRVE.GetResourceAttribute( key, "BuyCurrency", BuyCurrency );
		UnlockedBySubscription = SWRVE.GetResourceAttribute( key, "UnlockedBySubscription", UnlockedBySubscription );

		refreshUpgradesDictionary();
	}

	private void updateVariables( Scene _, Scene __ )
	{
		updateVariables();
	}

	private void initialize()
	{
		// Splits the asset name before each uppercase letter except the first, joins the parts
		// with underscores and uppercases the result, so HealthPack becomes HEALTH_PACK.
		Id = string.Join( "_", Regex.Split( this.name, @"(?<!^)(?=[A-Z])" ) ).ToUpper();

		for( int i = 0; i < skillUpgrades.Count; i++ )
		{
			int valuesCount = skillUpgrades[i].Values.Count;
			// Every list is cut to the first list's length. Shorter lists stay as they are, and
			// GetUpgradeValue clamps into them.
			if( valuesCount > Levels )
			{
				skillUpgrades[i].Values.RemoveRange( Levels, valuesCount - Levels );
			}
		}

		refreshUpgradesDictionary();
	}

	private void refreshUpgradesDictionary()
	{
		SkillUpgrades.Clear();

		for( int i = 0; i < skillUpgrades.Count; i++ )
		{
			if( skillUpgrades[i].UpgradeType != null )
			{
				SkillUpgrades.Add( skillUpgrades[i].UpgradeType, skillUpgrades[i] );
			}
		}
	}

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for a type the skill lacks, so check
	/// HasUpgradeType first.
	/// </summary>
	public float GetSkillValue( SkillUpgradeType upgradeType, int level )
	{
		return SkillUpgrades[upgradeType].GetUpgradeValue( level );
	}

	/// <summary>
	/// Uses the player's saved level for this skill's Id.
	/// </summary>
	public float GetSkillValue( SkillUpgradeType upgradeType )
	{
		int skillLevel = GameData.Instance.getSkillLevel( Id );
		return GetSkillValue( upgradeType, skillLevel );
	}

	public bool HasUpgradeType( SkillUpgradeType upgradeType )
	{
		return SkillUpgrades.ContainsKey( upgradeType );
	}

	public bool AreAllTokensFound()
	{
		return GetAmountOfMissingTokens() <= 0;
	}

	/// <summary>
	/// Never negative: tokens beyond what maxing needs count as zero missing.
	/// </summary>
	public int GetAmountOfMissingTokens()
	{
		int requiredTokensToMax = GetAmountOfTokensNeededToMax();
		int currentlyPossesedTokens = GetAggregatedAmountOfTokens();
		return System.Math.Max( 0, requiredTokensToMax - currentlyPossesedTokens );
	}

	/// <summary>
	/// Sums token costs for levels 0 to Levels - 2, since the top level needs no further upgrade.
	/// With 4 levels, it adds the costs at levels 0, 1 and 2.
	/// </summary>
	public int GetAmountOfTokensNeededToMax()
	{
		RaritySpecs specs = ListConfig<RaritySpecs, RarityIds>.getSpecs( UpgradePrices );
		int result = 0;
		for( int i = 0; i < Levels - 1; i++ )
		{
			int requiredTokensPerLevel = specs.getRequiredTokensAtLevel( i );
			result += requiredTokensPerLevel;
		}
		return result;
	}

	/// <summary>
	/// Spends held tokens level by level from the current level, then returns what is still missing
	/// for the first level it cannot afford. For example, at level 1 with 7 tokens and costs of 3
	/// and 5 for levels 1 and 2, 4 tokens remain after level 1, and 1 more is needed for level 2.
	/// </summary>
	public int GetMissingTokensForCurrentLevel()
	{
		RaritySpecs specs = ListConfig<RaritySpecs, RarityIds>.getSpecs( UpgradePrices );
		int currentLevel = GameData.Instance.getSkillLevel( Id );
		int numberOfTokensPossessed = GameData.Instance.getTokenCount( Id );

		while( specs.getRequiredTokensAtLevel( currentLevel ) <= numberOfTokensPossessed )
		{
			numberOfTokensPossessed -= specs.getRequiredTokensAtLevel( currentLevel++ );
		}

		return Mathf.Clamp( specs.getRequiredTokensAtLevel( currentLevel ) - numberOfTokensPossessed, 0, int.MaxValue );
	}

	/// <summary>
	/// Tokens already spent on reached levels plus the tokens held now. At level 2, with costs of 3
	/// and 5 for levels 0 and 1 and 4 tokens held, it returns 12.
	/// </summary>
	public int GetAggregatedAmountOfTokens()
	{
		RaritySpecs specs = ListConfig<RaritySpecs, RarityIds>.getSpecs( UpgradePrices );
		int currentLevel = GameData.Instance.getSkillLevel( Id );
		int requiredTokensCount = 0;
		for( int i = 0; i < Levels - 1; i++ )
		{
			int requiredTokensPerLevel = specs.getRequiredTokensAtLevel( i );
			if( currentLevel > i )
			{
				requiredTokensCount += requiredTokensPerLevel;
			}
		}
		requiredTokensCount += GameData.Instance.getTokenCount( Id );
		return requiredTokensCount;
	}

	/// <summary>
	/// Levels count from 0, so the top level is Levels - 1.
	/// </summary>
	public bool IsMaxLevel()
	{
		int currentLevel = GameData.Instance.getSkillLevel( Id );
		int maxLevel = Levels - 1;
		return currentLevel == maxLevel;
	}

	public string GetName()
	{
		return Localizer.text( "SKILL_" + Id );
	}

	public string GetRarity()
	{
		return ListConfig<RaritySpecs, RarityIds>.getSpecs( UpgradePrices ).getRarityString();
	}

	public string GetDescription()
	{
		return Localizer.Instance.getLocalizedText( "SKILL_" + Id + "_DESC" );
	}

	public List<SkillUpgrade> GetSkillUpgrades()
	{
		return skillUpgrades;
	}

	/// <summary>
	/// With UnlockedByProfileLevel set, either buying the skill or reaching its required rank
	/// unlocks it; otherwise only buying does.
	/// </summary>
	public bool IsLocked()
	{
		bool boughtSkill = GameData.Instance.GetBoughtSkillsIds().Contains( Id );
		bool playerLevelAchieved = GameData.Instance.getPlayerProgressionClaimedLevelNumber() >= GetRequiredRankNumber();

		if( UnlockedByProfileLevel )
		{
			return !boughtSkill && !playerLevelAchieved;
		}
		else
		{
			return !boughtSkill;
		}
	}

	public bool IsBoughtBeforeUnlock()
	{
		return GameData.Instance.GetBoughtBeforeUnlockSkillsIds().Contains( Id );
	}

	public bool CanSkillBeUpgraded()
	{
		int currentLevel = GameData.Instance.getSkillLevel( Id );
		int maxLevel = Levels - 1;
		int amountOfTokensDuringNextUpgrade = GameData.Instance.getTokenCount( Id );
		int requiredTokensPerLevel = ListConfig<RaritySpecs, RarityIds>.getSpecs( UpgradePrices ).getRequiredTokensAtLevel( currentLevel );
		return (amountOfTokensDuringNextUpgrade >= requiredTokensPerLevel) && (currentLevel < maxLevel); ;
	}

	/// <summary>
	/// The rank is looked up once from the pioneer levels and cached. A result below 1 is replaced
	/// by the infinite-mode rank, and while the cached value stays below 1, every call queries the
	/// infinite-mode table again.
	/// </summary>
	public int GetRequiredRankNumber()
	{
		if( cachedRequiredRankNumber == -1 )
		{
			// Pioneer Levels
			PioneerLevels playerProgression = GameData.Instance.getPioneerLevels();
			cachedRequiredRankNumber = playerProgression.GetSkilLRequiredRankNumber( this, false );
		}

		if( cachedRequiredRankNumber < 1 )
		{
			// We are in infinite mode, Pioneer level is exgausted -> we're using a different ranking system
			PioneerLevels playerProgressionOfInfiniteMode = GameData.Instance.getPioneerLevelsInfiniteOverride();
			cachedRequiredRankNumber = playerProgressionOfInfiniteMode.GetSkilLRequiredRankNumber( this, true );
		}
		return cachedRequiredRankNumber;
	}

	/// <summary>
	/// True only while a special event runs and its main or alternative rewards contain a
	/// REWARD_SKILL named "SKILL_" plus Id.
	/// </summary>
	public bool IsOnInProgressLiveEventNow()
	{
		if( GameData.Instance.IsSpecialEventInProgress() )
		{
			List<CustomReward> mainRewards = GameData.Instance.GetSpecialEventMainRewards();
			bool skillFoundInMainRewards = false;
			for( int i = 0; i < mainRewards.Count; i++ )
			{
				if( mainRewards[i].rewardType == RewardType.REWARD_SKILL && mainRewards[i].rewardName.Equals( "SKILL_" + Id ) )
				{
					skillFoundInMainRewards = true;
					break;
				}
			}

			if( skillFoundInMainRewards == false )
			{
				List<CustomReward> alternativeRewards = GameData.Instance.GetSpecialEventAlternativeRewards();
				for( int i = 0; i < alternativeRewards.Count; i++ )
				{
					if( alternativeRewards[i].rewardType == RewardType.REWARD_SKILL && alternativeRewards[i].rewardName.Equals( "SKILL_" + Id ) )
					{
						skillFoundInMainRewards = true;
						break;
					}
				}
			}

			return skillFoundInMainRewards;
		}
		return false;
	}

	/// <summary>
	/// -1 means GetRequiredRankNumber has not looked the rank up yet.
	/// </summary>
	private int cachedRequiredRankNumber = -1;
}
