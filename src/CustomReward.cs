/*
 * Holds one reward, parsed from text such as "50 coins". It keeps a plain amount and an
 * ObscuredInt copy that each constructor sets alongside it.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class CustomReward
{
	public RewardType rewardType;
	public string rewardName;
	public int amount;
	public int keyType;
	public int xpLevel;
	[HideInInspector]
	public ObscuredInt encryptedAmount;

	public CustomReward()
	{
		rewardType = RewardType.REWARD_NONE;
		amount = 0;
		encryptedAmount = amount;
		rewardName = "";
	}

	public CustomReward(GameCurrency currency, int amount){
		rewardType = currency == GameCurrency.GEMS ? RewardType.REWARD_GEMS : RewardType.REWARD_COINS;
		this.amount = amount;
		encryptedAmount = this.amount;
		rewardName = "";
	}

	public CustomReward(string rewardString)
	{
		// Upper-casing and trimming lets the later keyword checks match any casing, and lets the
		// chest path use the normalised name.
		rewardName = rewardString.ToUpper().Trim();

		rewardType = RewardType.REWARD_NONE;
		amount = 0;
		encryptedAmount = amount;

		// Empty or whitespace-only text yields REWARD_NONE with amount 0.
		if (rewardName == "")
			return;

		// Skill and chest rewards keep this default amount of 1.
		amount = 1;
		encryptedAmount = amount;

		int tCount = 1;
		// Only the first word is parsed. On failure TryParse writes 0, so "COINS" alone gives
		// amount 0, while "50 COINS" gives 50.
		int.TryParse(rewardName.Split(' ')[0], out tCount); 
		
		if (rewardName.Contains ("COINS")) {
			rewardType = RewardType.REWARD_COINS;
			amount = tCount;
			encryptedAmount = amount;

			return;
		}

		if (rewardName.Contains ("GEMS")) {
			rewardType = RewardType.REWARD_GEMS;
			amount = tCount;
			encryptedAmount = amount;
			
			return;
		}
		

		#region NOT USED
		//for old Swrve set-up...
		if (rewardName.Contains ("TROPHIES")) {
			rewardType = RewardType.REWARD_TROPHIES;
			amount = tCount;
			encryptedAmount = amount;
			
			return;
		}
		
		//for old Swrve set-up
		if (rewardName.Contains("KEYS"))
		{
			rewardType = RewardType.REWARD_KEYS;
			amount = tCount;
			encryptedAmount = amount;
			return;
		}
		#endregion

		// Checked only after the currency keywords, so a name containing "COINS" never becomes a
		// skill.
		if (rewardName.StartsWith("SKILL_"))
		{
			rewardType = RewardType.REWARD_SKILL;
			return;
		}

		// Any other non-empty name is taken as a chest whose file is named after it.
		rewardType = RewardType.REWARD_CHEST;
	}

	public string getChestFilename()
	{
		if (rewardType == RewardType.REWARD_CHEST)
		{
			return "Config/TokenCurrencyChests/" + rewardName;
		}

		return "";
	}

	public static CustomReward[] ConvertToCustomRewards(string swrveResource)
	{
		// Each comma-separated token becomes one reward, so an empty token between commas yields a
		// REWARD_NONE entry.
		string[] tokens = swrveResource.Split (',');
		CustomReward[] result = new CustomReward[tokens.Length];
		for (int i = 0; i < tokens.Length; i++)	{
			string token = tokens [i];
			result[i] = new CustomReward (token);
		}

		return result;
	}
}
