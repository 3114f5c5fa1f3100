/*
 * Runs a shop screen with three gem-priced chests and four coin-priced daily item slots. OnEnable
 * first rerolls the daily slots when the saved sign time falls on another calendar day. It then
 * reads two saved underscore-joined strings, one of item indexes and one of size indexes, and
 * applies them to the dailyItems entries shown on the four cards. A chest purchase rolls each
 * template reward of its list through GetRandomReward, grants it through GetReward and hands the
 * results to openChestPanel. A card purchase grants the card's reward and rerolls and saves only
 * that slot, and both paths spend currency, save player data and refresh the top bar.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.AI;




using DG.Tweening;

public class ShopPanel : MonoBehaviour {
	
	public Text[] prices;
	
	public DailyReward[] dailyItems;

	public OpenChestPanel openChestPanel;

	public GameObject infoPanel;
	public Text infoTitle;
	public Text infoDesc;
	public string[] chestTitles;
	[TextArea]
	public string[] chestDescs;
	public RectTransform tip;
	public RectTransform[] tipPoses;
	public Text notEnoughTip;

	public List<ShopItemCard> dailyCards = new List<ShopItemCard>();

	/// <summary>
	/// Parallel tables indexed by one size index: index 1, for example, gives a slot of 10 items
	/// costing 900 coins.
	/// </summary>
	int[] counts = new int[] {5, 10, 20};
	int[] itemCosts = new int[] {500, 900, 1700};
	/// <summary>
	/// Gem prices of the three chests, indexed by the chest id passed to OnPurchaseBtn and shown in
	/// prices by OnEnable.
	/// </summary>
	int[] costs = new int[] {20, 50, 100};

	/// <summary>
	/// Template rewards for the small, medium and large chest; Card entries become a random skill
	/// or character on each purchase.
	/// </summary>
	public List<DailyReward> small = new List<DailyReward>();
	public List<DailyReward> medium = new List<DailyReward>();
	public List<DailyReward> large = new List<DailyReward>();

	/// <summary>
	/// Skill values, and character values plus 10, already drawn during the current chest purchase,
	/// so one chest holds no duplicates; cleared at the end of each purchase.
	/// </summary>
	public List<int> randomIndexList = new List<int>();

	void OnEnable() {
		prices[0].text = costs[0] + "";
		prices[1].text = costs[1] + "";
		prices[2].text = costs[2] + "";

		// A new calendar day rewrites the saved strings before they are read below.
		if (CanRefresh()) {
			OnRefresh();
		}

		// These locals shadow the counts field, so the size table is reached through this.counts
		// below.
		string items = SaveManager.DailyItems;
		string counts = SaveManager.DailyItemCounts;

		// With nothing saved yet, four slots are rolled and stored, e.g. items "3_0_5_2" and
		// counts "1_0_2_1".
		if (items == null || items.Length == 0) {
			items = $"{UnityEngine.Random.Range(0, dailyItems.Length)}_{UnityEngine.Random.Range(0, dailyItems.Length)}_{UnityEngine.Random.Range(0, dailyItems.Length)}_{UnityEngine.Random.Range(0, dailyItems.Length)}";
			counts = $"{UnityEngine.Random.Range(0, this.counts.Length)}_{UnityEngine.Random.Range(0, this.counts.Length)}_{UnityEngine.Random.Range(0, this.counts.Length)}_{UnityEngine.Random.Range(0, this.counts.Length)}";
			SaveManager.DailyItems = items;
			SaveManager.DailyItemCounts = counts;
		}

		string[] array = items.Split('_');
		string[] array2 = counts.Split('_');

		int item1 = int.Parse(array[0]);
		int item2 = int.Parse(array[1]);
		int item3 = int.Parse(array[2]);
		int item4 = int.Parse(array[3]);

		// Each slot's size index sets both count and cost: a counts part of "1" gives count 10 and
		// cost 900 to the item at that slot's item index.
		dailyItems[item1].count = this.counts[int.Parse(array2[0])];
		dailyItems[item1].cost = this.itemCosts[int.Parse(array2[0])];
		dailyItems[item2].count = this.counts[int.Parse(array2[1])];
		dailyItems[item2].cost = this.itemCosts[int.Parse(array2[1])];
		dailyItems[item3].count = this.counts[int.Parse(array2[2])];
		dailyItems[item3].cost = this.itemCosts[int.Parse(array2[2])];
		dailyItems[item4].count = this.counts[int.Parse(array2[3])];
		dailyItems[item4].cost = this.itemCosts[int.Parse(array2[3])];

		dailyCards[0].Init(dailyItems[item1]);
		dailyCards[1].Init(dailyItems[item2]);
		dailyCards[2].Init(dailyItems[item3]);
		dailyCards[3].Init(dailyItems[item4]);
	}
	
	public void OnPurchaseBtn(int id) {
		// The attempt is logged before the gem check, so failed attempts are recorded too; the
		// chest type is the id plus one, so id 0 maps to ChestType value 1.
		AnalyzeManager.inst.OnPurchase(((ChestType)(id + 1)).ToString(), 1, costs[id]);
		
		if(GameData.Instance.getGems() >= costs[id]) {
			GameData.Instance.spendGems(costs[id]);
			openChestPanel.type = (ChestType)id + 1;
			openChestPanel.rewards = new List<DailyReward>();
			// Each template entry is rolled and granted in list order, and the rolled reward is
			// what the opening panel shows.
			if (id == 0) {
				small.ForEach((DailyReward reward) => {
					reward = GetRandomReward(reward);
					GetReward(reward);
					openChestPanel.rewards.Add(reward);
				});	
			} else if (id == 1) {
				medium.ForEach((DailyReward reward) => {
					reward = GetRandomReward(reward);
					GetReward(reward);
					openChestPanel.rewards.Add(reward);
				});		
			} else if (id == 2) {
				large.ForEach((DailyReward reward) => {
					reward = GetRandomReward(reward);
					GetReward(reward); 
					openChestPanel.rewards.Add(reward);
				});		
			}
			// One save after all grants covers both the gems spent and every reward.
			GameData.Instance.savePlayerData(true);

			TopNaviBar.inst.Refresh();

			openChestPanel.gameObject.SetActive(true);
			AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_CHEST_OPEN);

			// Entries rolled to Skill or Character are set back to Card, the type GetRandomReward
			// checks before it rolls anything.
			if (id == 0) {
				small.ForEach((DailyReward reward) => {
					if (reward.type != DailyRewardType.Coin && reward.type != DailyRewardType.Gem) {
						reward.type = DailyRewardType.Card;
					}
				});	
			} else if (id == 1) {
				medium.ForEach((DailyReward reward) => {
					if (reward.type != DailyRewardType.Coin && reward.type != DailyRewardType.Gem) {
						reward.type = DailyRewardType.Card;
					}
				});		
			} else if (id == 2) {
				large.ForEach((DailyReward reward) => {
					if (reward.type != DailyRewardType.Coin && reward.type != DailyRewardType.Gem) {
						reward.type = DailyRewardType.Card;
					}
				});		
			}

			// Clearing here lets the next purchase draw every skill and character again and makes
			// its first card reseed the generator.
			randomIndexList.Clear();

			AnalyzeManager.inst.OnPurchaseSuccess(openChestPanel.type.ToString(), 1, costs[id]);
		} else {
			PlayTipAnim("钻石不足", prices[id].transform.position);
			AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_NOT_ENOUGH_CURRENCY), false, 1f);
		}
	}

	/// <summary>
	/// Kills tweens still running on the tip so a quick second tap restarts it, then moves it 100
	/// local units up and fades it out over 1.5 seconds before hiding it.
	/// </summary>
	void PlayTipAnim(string tipContent, Vector3 pos) {
		notEnoughTip.text = tipContent;
		notEnoughTip.gameObject.SetActive(true);
		notEnoughTip.transform.DOKill();
		notEnoughTip.DOKill();
		notEnoughTip.transform.position = pos;
		notEnoughTip.color = Color.white;
		notEnoughTip.transform.DOLocalMoveY(100f, 1.5f).SetRelative(true).OnComplete(() => {
			notEnoughTip.gameObject.SetActive(false);
		});
		notEnoughTip.DOFade(0f, 1.5f);
	}

	/// <summary>
	/// Only Card entries change; coin, gem and other rewards come back as passed in.
	/// </summary>
	DailyReward GetRandomReward(DailyReward reward) {
		if (reward.type == DailyRewardType.Card) {
			// Reseeds from the rounded game time plus the current millisecond at a purchase's first
			// card only, so the cards of one chest are rolled from one sequence, not all alike.
			if (randomIndexList.Count == 0)
				UnityEngine.Random.InitState(Mathf.RoundToInt(Time.time) + DateTime.Now.Millisecond);
			// The threshold is 3 / (1 + 4 * 3) = 3/13, about 0.23, so roughly 77% of card rolls
			// give a skill and 23% a character.
			reward.type = UnityEngine.Random.value > 3.0f / (1f + (6f - 2f) * 3f)  ? DailyRewardType.Skill : DailyRewardType.Character;
			if (reward.type == DailyRewardType.Skill) {
				// Integer Range excludes its upper bound, so skills are drawn from values 1 to 7,
				// redrawn until unused in this purchase.
				int random = UnityEngine.Random.Range(1, 8);
				while (randomIndexList.Contains(random)) {
					random = UnityEngine.Random.Range(1, 8);
				}
				randomIndexList.Add(random);
				reward.skill = (SkillType)random;
			} else {
				// Characters are drawn from 0 to 2 and stored with 10 added, so they never collide
				// with skill values 1 to 7 in the shared list.
				int random = UnityEngine.Random.Range(0, 3);
				while (randomIndexList.Contains(random + 10)) {
					random = UnityEngine.Random.Range(0, 3);
				}
				randomIndexList.Add(random + 10);
				if (random == 0) {
					reward.weapon = CharacterType.CHARACTER_ASSAULT_RIFLE;
				} else if (random == 1) {
					reward.weapon = CharacterType.CHARACTER_GRENADE_LAUNCHER;
				} else {
					reward.weapon = CharacterType.CHARACTER_SHOTGUN_SHERIFF;
				}
			}
			// The maximum is raised by one so maxCount itself can be rolled, e.g. min 2 and max 4
			// gives 2, 3 or 4.
			reward.count = UnityEngine.Random.Range(reward.minCount, reward.maxCount + 1);
			return reward;
		}
		return reward;
	}

	/// <summary>
	/// Coin purchase of one daily card: grants its current reward, then replaces only that card's
	/// slot with a fresh random item and size.
	/// </summary>
	public void OnPurchaseBtn(ShopItemCard card) {
		AnalyzeManager.inst.OnPurchase(card.title.text, card.reward.count, card.reward.cost);
		
		if(GameData.Instance.getCoins() >= card.reward.cost) {
			GameData.Instance.spendCoins(card.reward.cost);
			
			GetReward(card.reward);
			
			GameData.Instance.savePlayerData(true);
			
			AnalyzeManager.inst.OnPurchaseSuccess(card.title.text, card.reward.count, card.reward.cost);

			// random is an index into dailyItems and random2 a size index; both are also written
			// into the saved strings below.
			int random = UnityEngine.Random.Range(0, dailyItems.Length);
			int random2 = UnityEngine.Random.Range(0, this.counts.Length);
			dailyItems[random].count = this.counts[random2];
			dailyItems[random].cost = itemCosts[random2];
			card.Init(dailyItems[random]);

			string items = SaveManager.DailyItems;
			string counts = SaveManager.DailyItemCounts;

			// The card's position in dailyCards selects which of the four saved parts is replaced.
			int id = dailyCards.IndexOf(card);

			string[] array = items.Split('_');
			
			// A saved string without four parts is rerolled whole; otherwise only the card's part
			// changes, e.g. "3_0_5_2" with id 2 and random 7 becomes "3_0_7_2".
			if (items == null || items.Length == 0 || array.Length < 4) {
				items = $"{UnityEngine.Random.Range(0, dailyItems.Length)}_{UnityEngine.Random.Range(0, dailyItems.Length)}_{UnityEngine.Random.Range(0, dailyItems.Length)}_{UnityEngine.Random.Range(0, dailyItems.Length)}";
			} else {
				array[id] = $"{random}";
				items = $"{array[0]}_{array[1]}_{array[2]}_{array[3]}";
			}
			
			string[] array2 = counts.Split('_');
			
			if (counts == null || counts.Length == 0 || array2.Length < 4) {
				counts = $"{UnityEngine.Random.Range(0, this.counts.Length)}_{UnityEngine.Random.Range(0, this.counts.Length)}_{UnityEngine.Random.Range(0, this.counts.Length)}_{UnityEngine.Random.Range(0, this.counts.Length)}";
			} else {
				array2[id] = $"{random2}";
				counts = $"{array2[0]}_{array2[1]}_{array2[2]}_{array2[3]}";
			}

			SaveManager.DailyItems = items;
			SaveManager.DailyItemCounts = counts;

			TopNaviBar.inst.Refresh();

			GameObject vfx = Instantiate(Resources.Load("Effects/Particles/VFX_UI_Fireworks2") as GameObject, card.transform);
			vfx.transform.localPosition = new Vector3(0, 0, -50);

			// The burst is stopped, given a new random seed in place of the automatic one, and
			// restarted, so each purchase shows a different burst.
			ParticleSystem ps = vfx.GetComponent<ParticleSystem>();
			ps.Stop();
			ps.useAutoRandomSeed = false;
			ps.randomSeed = (uint)UnityEngine.Random.Range(0, int.MaxValue);
			ps.Play();

			// The card grows from zero with an overshooting ease over 0.3 seconds, so the new item
			// pops in.
			card.transform.localScale = Vector3.zero;
			
			card.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack);
			AudioManager.Instance.playSound(SoundIds.SOUND_SHOW_TOKEN_GOLD);
		} else {
			PlayTipAnim("金币不足", card.transform.position - Vector3.up * 2f);
			AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_NOT_ENOUGH_CURRENCY), false, 1f);
		}
	}
	
	/// <summary>
	/// multiply scales every granted amount; the calls in this class all use the default 1. Coin
	/// and gem rewards refresh the top bar at once.
	/// </summary>
	void GetReward(DailyReward reward, int multiply = 1){
		switch(reward.type){
			case DailyRewardType.Coin:
				GameData.Instance.addCoins(reward.count * multiply, "DailySign");
				TopNaviBar.inst.Refresh();
				break;
			case DailyRewardType.Gem:
				GameData.Instance.addGems(reward.count * multiply, "DailySign");
				TopNaviBar.inst.Refresh();
				break;
			// A skill the player holds no tokens for is first added to both bought lists, then
			// receives its tokens; one already held only gains tokens.
			case DailyRewardType.Skill:
				if (GameData.Instance.getTokenCount(reward.skill + "") > 0) {
					GameData.Instance.addTokens(reward.skill + "", reward.count * multiply);
					break;
				}
				GameData.Instance.AddBoughtSkillId(reward.skill + "");
				GameData.Instance.AddBoughtBeforeUnlockSkillId(reward.skill + "");
				GameData.Instance.addTokens(reward.skill + "", reward.count * multiply);
				break;
			// Characters take the same path, keyed by the weapon's name string.
			case DailyRewardType.Character:
				if (GameData.Instance.getTokenCount(reward.weapon + "") > 0) {
					GameData.Instance.addTokens(reward.weapon + "", reward.count * multiply);
					break;
				}
				GameData.Instance.AddBoughtSkillId(reward.weapon + "");
				GameData.Instance.AddBoughtBeforeUnlockSkillId(reward.weapon + "");
				GameData.Instance.addTokens(reward.weapon + "", reward.count * multiply);
				break;
			case DailyRewardType.Chest:
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Stores the current time as the sign time, so CanRefresh returns false for the rest of this
	/// calendar day, and rolls four new slots.
	/// </summary>
	void OnRefresh() {
		GameData.Instance.Player.lastSignTime = DateTime.Now.ToFileTime();
		SaveManager.DailyItems = $"{UnityEngine.Random.Range(0, dailyItems.Length)}_{UnityEngine.Random.Range(0, dailyItems.Length)}_{UnityEngine.Random.Range(0, dailyItems.Length)}_{UnityEngine.Random.Range(0, dailyItems.Length)}";
		SaveManager.DailyItemCounts = $"{UnityEngine.Random.Range(0, counts.Length)}_{UnityEngine.Random.Range(0, counts.Length)}_{UnityEngine.Random.Range(0, counts.Length)}_{UnityEngine.Random.Range(0, counts.Length)}";
		GameData.Instance.savePlayerData(true);
	}
	
	/// <summary>
	/// Compares local calendar dates, not elapsed hours: a sign at 23:59 allows a refresh one
	/// minute later, and a zero sign time gives a year far in the past, so it refreshes.
	/// </summary>
	bool CanRefresh() {

		System.DateTime today = DateTime.Now;
		System.DateTime lastTime = System.DateTime.FromFileTime(GameData.Instance.Player.lastSignTime);

		if (lastTime.Day == today.Day && lastTime.Month == today.Month && lastTime.Year == today.Year) {
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// i indexes chestTitles, chestDescs and tipPoses in parallel, so the three arrays must share
	/// one order.
	/// </summary>
	public void OnInfoBtn(int i) {
		infoTitle.text = chestTitles[i];
		infoDesc.text = chestDescs[i];
		tip.anchoredPosition = tipPoses[i].anchoredPosition;
		OpenInfoPanel();
	}
	
	void OpenInfoPanel() {
		infoPanel.SetActive(true);
	}
	
	public void OnCloseInfoBtn() {
		infoPanel.SetActive(false);
	}
	
}
