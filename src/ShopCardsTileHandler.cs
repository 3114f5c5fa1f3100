/*
 * Runs the shop's row of skill-card offers. It groups every skill by rarity and keeps a pool of
 * skills still worth offering. It deals one random skill to each card handler and saves the dealt
 * skill ids in GameData.Instance.ShopAvailableTokens, so Start can restore the same offers later.
 * The whole row is dealt again when the countdown shown by LightweightMaskTimer runs out, when the
 * player pays gems for a reroll, or through FreshReroll. Buying a card rerolls only that handler,
 * through the BundleBought event. The countdown uses the server's remaining time in _restTime and
 * falls back to a local timestamp while that value is negative.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopCardsTileHandler : MonoBehaviour
{
	public ShopCardHandler[] ShopCardHandlers;

	[Header("Cards Cost")]
	public int CommonCardCost;
	public int RareCardCost;
	public int EpicCardCost;
	public int GalacticCardCost;

	[Header("Cards Amount")]
	public int CommonCardAmount;
	public int RareCardAmount;
	public int EpicCardAmount;
	public int GalacticCardAmount;

	[Header("")]
	public int RerollCost;
	public Text RerollCostText;
	public LightweightMaskTimer LightweightMaskTimer;
	public Transform ParentForInactiveState;

	/// <summary>
	/// Every skill from GameData, grouped by its UpgradePrices rarity and built once in Awake.
	/// availableSkillsRarities is the filtered pool rebuilt from it, and it shrinks as skills are
	/// dealt.
	/// </summary>
	private Dictionary<RarityIds, List<Skill>> allSkillsRarities;
	private Dictionary<RarityIds, List<Skill>> availableSkillsRarities;
	private Dictionary<RarityIds, int> raritiesAmounts;
	private Dictionary<RarityIds, int> raritiesCosts;

	/// <summary>
	/// Local fallback period, measured in the same units as Utils.getSystemTimestamp and compared
	/// against ShopTokenTimestamp in UpdateState.
	/// </summary>
	private long cardsAutoRerollTime = 900L;
	/// <summary>
	/// Server-supplied seconds until the next automatic deal. -1 means no server value has arrived
	/// yet; the update coroutine lowers it by one each second.
	/// </summary>
	private long _restTime = -1L;

	protected virtual void Awake()
	{
		allSkillsRarities = new Dictionary<RarityIds, List<Skill>>
		{
			{ RarityIds.COMMON, new List<Skill>() },
			{ RarityIds.RARE, new List<Skill>() },
			{ RarityIds.EPIC, new List<Skill>() },
			{ RarityIds.GALACTIC, new List<Skill>() }
		};

		// Each skill's UpgradePrices must be one of the four rarities created above, or the
		// indexer throws.
		foreach (KeyValuePair<string, Skill> skillPair in GameData.Instance.getSkills().SkillsDictionary)
			allSkillsRarities[skillPair.Value.UpgradePrices].Add(skillPair.Value);

		// The remote SWRVE attributes set the prices, and the inspector fields only serve as their
		// defaults. The amounts below follow the same rule.
		raritiesCosts = new Dictionary<RarityIds, int>
		{
			{ RarityIds.COMMON, SWRVE.GetResourceAttribute<int>("ShopCards", "CommonCost", CommonCardCost) },
			{ RarityIds.RARE, SWRVE.GetResourceAttribute<int>("ShopCards", "RareCost", RareCardCost) },
			{ RarityIds.EPIC, SWRVE.GetResourceAttribute<int>("ShopCards", "EpicCost", EpicCardCost) },
			{ RarityIds.GALACTIC, SWRVE.GetResourceAttribute<int>("ShopCards", "GalacticCost", GalacticCardCost) }
		};

		raritiesAmounts = new Dictionary<RarityIds, int>
		{
			{ RarityIds.COMMON, SWRVE.GetResourceAttribute<int>("ShopCards", "CommonAmount", CommonCardAmount) },
			{ RarityIds.RARE, SWRVE.GetResourceAttribute<int>("ShopCards", "RareAmount", RareCardAmount) },
			{ RarityIds.EPIC, SWRVE.GetResourceAttribute<int>("ShopCards", "EpicAmount", EpicCardAmount) },
			{ RarityIds.GALACTIC, SWRVE.GetResourceAttribute<int>("ShopCards", "GalacticAmount", GalacticCardAmount) }
		};

		// The first flushcost entry in the server shop config overrides the inspector reroll
		// price; an empty list keeps the inspector value.
		if (GiftNaviBar.inst.shopConfig.shop_cards.flushcost.Count > 0)
			RerollCost = GiftNaviBar.inst.shopConfig.shop_cards.flushcost[0].count;

		RerollCostText.text = RerollCost.ToString();

		// Buying a card rerolls only that card's handler, through updateSkillsAndRerollHandler.
		for (int i = 0; i < ShopCardHandlers.Length; i++)
			ShopCardHandlers[i].BundleBought += updateSkillsAndRerollHandler;
	}

	protected virtual void Start()
	{
		// No saved offers, e.g. on the first run, so a fresh row is dealt.
		if (GameData.Instance.ShopAvailableTokens.Count == 0)
		{
			rerollSkillHandlers();
			return;
		}

		// If the saved offers include this character's skill, they are kept only while the monthly
		// subscription is enabled remotely or currently active. Otherwise the whole row is dealt
		// again.
		string characterSkillId = ListConfig<CharacterSpecs, CharacterIds>.getSpecs(CharacterIds.CHARACTER_BLACK_MALE).CharacterSkill.Id;
		if (GameData.Instance.ShopAvailableTokens.Contains(characterSkillId))
		{
			bool subscriptionEnabled = SWRVE.GetResourceAttribute<bool>("Subscription_Monthly", "isEnabled", false);
			bool subscriptionActive = false;
			if (ShopManager.Instance != null)
			{
				ShopManager.Instance.UpdateSubscriptionInformation(false);
				SubscriptionInfo subscriptionInfo = ShopManager.Instance.GetSubscriptionInfo();
				subscriptionActive = subscriptionInfo != null && subscriptionInfo.isExpired() == Result.False;
			}

			if (!subscriptionEnabled && !subscriptionActive)
			{
				rerollSkillHandlers();
				return;
			}
		}

		// Saved offers are restored by position, so token i belongs to handler i. Locked slots are
		// simply shown. Slots past the end of the token list, unknown ids and null skills are
		// hidden.
		int completedCount = 0;
		for (int i = 0; i < ShopCardHandlers.Length; i++)
		{
			ShopCardHandler handler = ShopCardHandlers[i];
			if (handler.IsSlotLocked())
			{
				handler.gameObject.SetActive(true);
				handler.Refresh();
			}
			else if (GameData.Instance.ShopAvailableTokens.Count <= i)
			{
				handler.gameObject.SetActive(false);
			}
			else
			{
				PioneerSkills skills = GameData.Instance.getSkills();
				string skillId = GameData.Instance.ShopAvailableTokens[i];
				if (!skills.SkillsDictionary.ContainsKey(skillId))
				{
					handler.gameObject.SetActive(false);
				}
				else
				{
					Skill skill = skills.SkillsDictionary[skillId];
					handler.gameObject.SetActive(skill != null);
					if (skill != null)
					{
						// A skill whose tokens have all been collected since the save is hidden
						// and counted. If every handler ends up counted, the row is dealt again.
						if (!skill.AreAllTokensFound())
						{
							handler.SetCardAmount(raritiesAmounts[skill.UpgradePrices]);
							handler.SetCardCost(raritiesCosts[skill.UpgradePrices]);
							handler.SetSkill(skill);
							handler.Refresh();
						}
						else
						{
							completedCount++;
							handler.gameObject.SetActive(false);
						}
					}
				}
			}
		}

		if (completedCount == ShopCardHandlers.Length)
			rerollSkillHandlers();
	}

	private void OnEnable()
	{
		// Asks the server for the remaining card refresh time. The countdown coroutine starts only
		// after the reply arrives, and only if the tile is still active.
		ZalviToServer.inst.RefreshShopTime(DailyRewardType.Card, 0, false, ret =>
		{
			_restTime = long.Parse(ret.data);
			if (gameObject.activeInHierarchy)
				StartCoroutine(coroutineUpdate());
		}, null);
	}

	/// <summary>
	/// Used when no handler could get a skill: the tile is hidden and moved under
	/// ParentForInactiveState.
	/// </summary>
	private void HideIt()
	{
		gameObject.SetActive(false);
		transform.SetParent(ParentForInactiveState);
	}

	private void updateAvailableSkills()
	{
		availableSkillsRarities = new Dictionary<RarityIds, List<Skill>>();
		availableSkillsRarities.Add(RarityIds.COMMON, getAvailableSkills(RarityIds.COMMON));
		availableSkillsRarities.Add(RarityIds.RARE, getAvailableSkills(RarityIds.RARE));
		availableSkillsRarities.Add(RarityIds.EPIC, getAvailableSkills(RarityIds.EPIC));
		availableSkillsRarities.Add(RarityIds.GALACTIC, getAvailableSkills(RarityIds.GALACTIC));
	}

	/// <summary>
	/// Deals a new skill to every handler and replaces GameData.Instance.ShopAvailableTokens.
	/// Before the old offers are cleared, some or all of them are taken out of the pool, so the new
	/// deal repeats as few of them as the pool size allows.
	/// </summary>
	private void rerollSkillHandlers()
	{
		updateAvailableSkills();

		for (int i = 0; i < ShopCardHandlers.Length; i++)
			ShopCardHandlers[i].gameObject.SetActive(true);

		int availableSkillsCount = availableSkillsRarities.Sum(x => x.Value.Count);
		int unlockedSlotsCount = ShopCardHandlers.Count(x => !x.IsSlotLocked());
		int currentTokensCount = GameData.Instance.ShopAvailableTokens.Count;

		// Too few skills exist beyond the current offers to fill the unlocked slots, so just
		// enough random current offers are dropped for the pool to match the slot count. E.g. 10
		// available, 4 offered, 8 unlocked: 6 < 8, so 10 - 8 = 2 offers leave and 8 remain.
		// toRemove starts below the token count and both drop by one per step, so the list never
		// empties here.
		if (availableSkillsCount - currentTokensCount < unlockedSlotsCount)
		{
			for (int toRemove = availableSkillsCount - unlockedSlotsCount; toRemove > 0; toRemove--)
			{
				int index = Random.Range(0, GameData.Instance.ShopAvailableTokens.Count);
				removeSkill(GameData.Instance.ShopAvailableTokens[index]);
				GameData.Instance.ShopAvailableTokens.RemoveAt(index);
			}
		}
		else if (availableSkillsCount > unlockedSlotsCount)
		{
			// Enough fresh skills remain, so every current offer leaves the pool and none is
			// repeated. E.g. 20 available, 4 offered and 3 unlocked leaves 16.
			for (int i = 0; i < GameData.Instance.ShopAvailableTokens.Count; i++)
				removeSkill(GameData.Instance.ShopAvailableTokens[i]);
		}

		GameData.Instance.ShopAvailableTokens = new List<string>();

		int emptyHandlersCount = 0;
		// Random.Range with ints excludes the maximum, so this is 0, 1 or 2.
		int adSlotIndex = Random.Range(0, 3);
		for (int i = 0; i < ShopCardHandlers.Length; i++)
		{
			if (!rerollShopCardHandler(ShopCardHandlers[i], adSlotIndex == i))
				emptyHandlersCount++;
		}

		// The tile is hidden only when no handler received a skill.
		if (emptyHandlersCount == ShopCardHandlers.Length)
			HideIt();
	}

	/// <summary>
	/// Ids no longer in the skill dictionary are ignored.
	/// </summary>
	private void removeSkill(string skillId)
	{
		PioneerSkills skills = GameData.Instance.getSkills();
		if (!skills.SkillsDictionary.ContainsKey(skillId))
			return;

		Skill skill = skills.SkillsDictionary[skillId];
		if (skill != null)
			removeSkillFromAvailableList(skill);
	}

	public void RerollButtonClicked()
	{
		// Gems are checked before the server call but spent only after the server answers with ret
		// == 0. That answer also supplies the new countdown in cd.
		if (GameData.Instance.getGems() >= RerollCost)
		{
			ZalviToServer.inst.GetShopCards(ret =>
			{
				if (ret.ret == 0)
				{
					_restTime = int.Parse(ret.data.cd);
					GameData.Instance.spendGems(RerollCost);
					GameData.Instance.savePlayerData(true);
					// The reroll animation starts at once; the actual deal runs 0.1 s later from
					// the coroutine.
					StartCoroutine(delayedReroll(0.1f));
					animateRerollSkillHandlers();
					return;
				}
				GiftNaviBar.inst.ShowNotifyPopup(ret.msg);
			}, () =>
			{
				ShopManager.Instance.ShowNoInternetPopup();
			});
			return;
		}

		// Passes the shortfall, e.g. a price of 50 with 30 gems gives 20.
		GameData.Instance.notEnoughGemsForPurchase(RerollCost - GameData.Instance.getGems());
	}

	public void FreshReroll()
	{
		rerollCards();
	}

	private IEnumerator delayedReroll(float delay)
	{
		yield return new WaitForSeconds(delay);
		rerollCards();
	}

	private IEnumerator coroutineUpdate()
	{
		// Ticks once per real-time second while the tile is active, counting the server value down
		// locally between replies.
		while (gameObject.activeInHierarchy)
		{
			UpdateState();
			yield return CoroutineUtils.Realtime.WaitFor1000Ms;
			_restTime--;
		}
	}

	/// <summary>
	/// Fallback example: a ShopTokenTimestamp of 1000 and a current time of 1300 give 900 - 300 =
	/// 600. Any non-negative server value replaces this. At zero or below, the row is dealt again
	/// and the timer shows the full period.
	/// </summary>
	private void UpdateState()
	{
		long remainingTime = cardsAutoRerollTime - (Utils.getSystemTimestamp() - GameData.Instance.ShopTokenTimestamp);
		if (_restTime >= 0L)
			remainingTime = _restTime;

		if (remainingTime <= 0L)
		{
			rerollCards();
			remainingTime = cardsAutoRerollTime;
		}

		LightweightMaskTimer.SetTime(Mathf.Clamp(remainingTime, 0f, float.MaxValue));
	}

	/// <summary>
	/// The deal time is stamped first so the local fallback restarts from now. The row is then
	/// saved and the server is told (flag true); its reply resets _restTime.
	/// </summary>
	private void rerollCards()
	{
		GameData.Instance.ShopTokenTimestamp = Utils.getSystemTimestamp();
		rerollSkillHandlers();
		GameData.Instance.savePlayerData(true);
		ZalviToServer.inst.RefreshShopTime(DailyRewardType.Card, 0, true, ret =>
		{
			_restTime = long.Parse(ret.data);
		}, null);
	}

	private void animateRerollSkillHandlers()
	{
		for (int i = 0; i < ShopCardHandlers.Length; i++)
		{
			if (!ShopCardHandlers[i].IsSlotLocked())
				ShopCardHandlers[i].AnimateReroll();
		}
	}

	/// <summary>
	/// Returns whether the handler got a skill; a locked slot stays visible even without one. The
	/// chosen skill is recorded in ShopAvailableTokens and taken out of the pool, so later handlers
	/// in the same deal cannot receive it.
	/// </summary>
	private bool rerollShopCardHandler(ShopCardHandler shopCardHandler, bool isAd)
	{
		Skill skill = selectHandlerSkill(shopCardHandler);
		shopCardHandler.gameObject.SetActive(skill != null || shopCardHandler.IsSlotLocked());

		if (skill != null)
		{
			GameData.Instance.ShopAvailableTokens.Add(skill.Id);
			shopCardHandler.SetCardCost(raritiesCosts[skill.UpgradePrices]);
			shopCardHandler.SetCardAmount(raritiesAmounts[skill.UpgradePrices]);
			shopCardHandler.SetSkill(skill);
			removeSkillFromAvailableList(skill);
		}

		if (skill == null)
			return false;

		if (shopCardHandler.gameObject.activeSelf)
			shopCardHandler.Refresh();

		return true;
	}

	private void removeSkillFromAvailableList(Skill skill)
	{
		foreach (KeyValuePair<RarityIds, List<Skill>> rarityPair in availableSkillsRarities)
		{
			if (rarityPair.Value.Contains(skill))
			{
				rarityPair.Value.Remove(skill);
				return;
			}
		}
	}

	/// <summary>
	/// Reseeds Unity's global Random from the deal timestamp plus the frame count. It then picks a
	/// rarity and a skill within it, or returns null when the pool is empty.
	/// </summary>
	private Skill selectHandlerSkill(ShopCardHandler shopCardHandler)
	{
		Random.InitState((int)GameData.Instance.ShopTokenTimestamp + Time.frameCount);
		List<Skill> skills = selectSkillsRarity(shopCardHandler);
		if (skills.Count > 0)
		{
			int index = Random.Range(0, skills.Count);
			return skills[index];
		}
		return null;
	}

	/// <summary>
	/// After a purchase, the bought id leaves the saved offers and the pool is rebuilt to reflect
	/// the new token counts. Skills still shown on other active handlers are removed so the
	/// replacement cannot duplicate them.
	/// </summary>
	private void updateSkillsAndRerollHandler(ShopCardHandler shopCardHandler)
	{
		if (GameData.Instance.ShopAvailableTokens != null && GameData.Instance.ShopAvailableTokens.Contains(shopCardHandler.GetSkill().Id))
			GameData.Instance.ShopAvailableTokens.Remove(shopCardHandler.GetSkill().Id);

		updateAvailableSkills();

		for (int i = 0; i < ShopCardHandlers.Length; i++)
		{
			ShopCardHandler otherHandler = ShopCardHandlers[i];
			if (otherHandler.gameObject.activeSelf
				&& shopCardHandler != otherHandler
				&& availableSkillsRarities[otherHandler.GetSkill().UpgradePrices].Contains(otherHandler.GetSkill()))
			{
				availableSkillsRarities[otherHandler.GetSkill().UpgradePrices].Remove(otherHandler.GetSkill());
			}
		}

		rerollShopCardHandler(shopCardHandler, shopCardHandler.adButton != null && shopCardHandler.adButton.activeInHierarchy);
	}

	/// <summary>
	/// Picks evenly among the rarities that still have skills, without weighting by their size.
	/// With 1 epic and 9 commons left, epic comes up half the time. Returns an empty list when
	/// every rarity is empty.
	/// </summary>
	private List<Skill> selectSkillsRarity(ShopCardHandler shopCardHandler)
	{
		List<RarityIds> nonEmptyRarities = new List<RarityIds>();
		foreach (KeyValuePair<RarityIds, List<Skill>> rarityPair in availableSkillsRarities)
		{
			if (rarityPair.Value.Count > 0)
				nonEmptyRarities.Add(rarityPair.Key);
		}

		if (nonEmptyRarities.Count > 0)
		{
			int index = Random.Range(0, nonEmptyRarities.Count);
			return availableSkillsRarities[nonEmptyRarities[index]];
		}

		return new List<Skill>();
	}

	/// <summary>
	/// A skill is offered only if it is unlocked, still has tokens to find and is not at max level.
	/// </summary>
	private List<Skill> getAvailableSkills(RarityIds rarity)
	{
		List<Skill> raritySkills = allSkillsRarities[rarity];
		List<Skill> availableSkills = new List<Skill>();
		for (int i = 0; i < raritySkills.Count; i++)
		{
			if (!raritySkills[i].IsLocked() && !raritySkills[i].AreAllTokensFound() && !raritySkills[i].IsMaxLevel())
				availableSkills.Add(raritySkills[i]);
		}
		return availableSkills;
	}
}
