/*
 * Defines a configurable shop offer asset that holds reward amounts and prices, grants them to the
 * player's account and describes them for display. OnEnable copies the inspector values into
 * ObscuredInt/ObscuredBool mirrors. Awake, and then every active-scene change, overwrites several
 * amounts and prices with platform-specific SWRVE resource attributes keyed by the asset's object
 * name, then refreshes those mirrors. AssignItemToUserAccount reads a mix of obscured and plain
 * fields to credit currency, revives, tickets, battle pass status, doubler time, chests, character
 * skills, skill cards and tokens. The description and amount getters pick the first non-zero
 * reward in a fixed priority order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

[CreateAssetMenu(fileName = "NewShopItem", menuName = "Config/ShopItem")]
public class ShopItem : ScriptableObject
{
	public string Name = "Item";
	/// <summary>
	/// Price for non-paying users. GetItemValueInCents returns ValueInCentsForPayer instead for
	/// paying users. Both prices are refreshed from SWRVE in updateVariables.
	/// </summary>
	public int ValueInCents;
	public int ValueInCentsForPayer;
	public Sprite ShopTileSprite;
	[NonSerialized]
	public string PurchaseSource = "Purchase";
	[Space(12)]
	public int GemsAmount;
	public int CoinsAmount;
	public CurrencyKeyDropdown KeysType;
	public int KeysAmount;
	public int SpecialEventTicketsAmount;
	public int CoinDoublerExtensionMinutes;
	public bool IsBattlePassOffer;
	[NonSerialized]
	public ObscuredInt GemsAmountEncrypted;
	[NonSerialized]
	public ObscuredInt CoinsAmountEncrypted;
	[NonSerialized]
	public ObscuredInt KeysAmountEncrypted;
	[NonSerialized]
	public ObscuredInt SpecialEventTicketsAmountEncrypted;
	[NonSerialized]
	public ObscuredInt CoinDoublerExtensionMinutesEncrypted;
	[NonSerialized]
	public ObscuredBool IsBattlePassOfferEncrypted;
	public bool SendCurrencyGivenEvent;
	public TokenCurrencyChest Chest;
	/// <summary>
	/// Only the first entry is ever read, both for granting and for the description.
	/// </summary>
	public List<CharacterIds> CharacterIds;
	public int GemsCost;
	[HideInInspector]
	public ObscuredInt GemsCostEncrypted;
	/// <summary>
	/// Each entry has the form "&lt;skillId&gt; &lt;amount&gt;", separated by one space. The id may
	/// also be ALL_CARDS, CHARACTER_CARDS or GEAR_CARDS; for example, "GEAR_CARDS 2" tops up every
	/// gear skill by up to two tokens.
	/// </summary>
	public List<string> SkillCards;
	/// <summary>
	/// Each entry grants exactly one token, using its id upper-cased.
	/// </summary>
	public List<string> Tokens;
	public string DescriptionText;
	public Sprite CurrencyIcon;
	[Range(1f, 6f)]
	public int UpgradeToLevel;
	public bool IsNonConsumable;
	public int ReviveAmount;

	[Header("Sale Badges settings")]
	public int BadgeSaleValue;

	public int BadgeTimesValue;

	public bool BadgeBestSeller;

	public float BadgeCrossedContentValue;

	private void OnEnable()
	{
		// Seeds the obscured mirrors from the serialized values, so they are usable before any
		// remote values arrive.
		KeysAmountEncrypted = KeysAmount;
		GemsAmountEncrypted = GemsAmount;
		CoinsAmountEncrypted = CoinsAmount;
		GemsCostEncrypted = GemsCost;
		SpecialEventTicketsAmountEncrypted = SpecialEventTicketsAmount;
		CoinDoublerExtensionMinutesEncrypted = CoinDoublerExtensionMinutes;
		IsBattlePassOfferEncrypted = IsBattlePassOffer;
	}

	private void Awake()
	{
		// Remote values are applied at once only if SWRVE resources are already downloaded.
		// Otherwise the scene-change subscription below applies them on a later scene switch.
		if (Utils.isSwrveInitializedAndDownloadedResources())
		{
			updateVariables();
		}
		// The handler is added on each Awake and is not removed in this class, so the values are
		// re-fetched on every active-scene change.
		SceneManager.activeSceneChanged +=  updateVariables;
	}

	/// <summary>
	/// Matches the activeSceneChanged signature. Both scenes are ignored.
	/// </summary>
	private void updateVariables(Scene a, Scene b)
	{
		updateVariables();
	}

	private void updateVariables()
	{
		// Each key is a prefix plus the asset's object name, not the Name field; an asset named
		// Pack1 reads "GemsAmountPack1". The field's current value is passed along with the key.
		GemsAmount = SWRVE.GetPlatformSpecificResourceAttribute("ShopItems", "GemsAmount" + name, GemsAmount);
		CoinsAmount = SWRVE.GetPlatformSpecificResourceAttribute("ShopItems", "CoinsAmount" + name, CoinsAmount);
		GemsCost = SWRVE.GetPlatformSpecificResourceAttribute("ShopItems", "GemsCost" + name, GemsCost);
		SpecialEventTicketsAmount = SWRVE.GetPlatformSpecificResourceAttribute("ShopItems", "TicketsAmount" + name, SpecialEventTicketsAmount);
		CoinDoublerExtensionMinutes = SWRVE.GetPlatformSpecificResourceAttribute("ShopItems", "CoinDoublerExtensionMinutes" + name, CoinDoublerExtensionMinutes);
		IsBattlePassOffer = SWRVE.GetPlatformSpecificResourceAttribute("ShopItems", "IsBattlePassOffer" + name, IsBattlePassOffer);
		// The mirrors are rewritten only after all plain fields are fetched, so each one reflects
		// the latest remote value.
		GemsAmountEncrypted = GemsAmount;
		CoinsAmountEncrypted = CoinsAmount;
		GemsCostEncrypted = GemsCost;
		SpecialEventTicketsAmountEncrypted = SpecialEventTicketsAmount;
		CoinDoublerExtensionMinutesEncrypted = CoinDoublerExtensionMinutes;
		IsBattlePassOfferEncrypted = IsBattlePassOffer;
		// Prices use the bare object name as the key in separate ItemsValues and PayerItemsValues
		// groups. Revives come from the non-platform-specific Subscription group.
		ValueInCents = SWRVE.GetPlatformSpecificResourceAttribute("ItemsValues", name, ValueInCents);
		ValueInCentsForPayer = SWRVE.GetPlatformSpecificResourceAttribute("PayerItemsValues", name, ValueInCentsForPayer);
		ReviveAmount = SWRVE.GetResourceAttribute("Subscription", name, ReviveAmount);
	}

	public int GetItemValueInCents()
	{
		return GameData.Instance.IsPayingUser() ? ValueInCentsForPayer : ValueInCents;
	}

	/// <summary>
	/// Grants every non-zero reward the item carries. Gems and coins use the obscured mirrors,
	/// while revives, tickets, battle pass and doubler time use the plain fields. fromSubscription
	/// only affects the chest branch.
	/// </summary>
	public virtual void AssignItemToUserAccount(bool fromSubscription = false)
	{
		if (GemsAmountEncrypted != 0)
		{
			GameData.Instance.addGems(GemsAmountEncrypted, PurchaseSource, SendCurrencyGivenEvent, null, true);
		}
        
		if (CoinsAmountEncrypted != 0)
		{
			GameData.Instance.addCoins(CoinsAmountEncrypted, PurchaseSource, SendCurrencyGivenEvent, null, true);
		}
        
		if (ReviveAmount > 0)
		{
			GameData.Instance.AddUsableRevives(ReviveAmount);
		}
        
		if (SpecialEventTicketsAmount > 0)
		{
			GameData.Instance.addSpecialEventTickets(SpecialEventTicketsAmount, PurchaseSource, true, null);
		}

        
		if (IsBattlePassOffer)
		{
			GameData.Instance.SetBattlePassVip(true);
		}
        
		if (CoinDoublerExtensionMinutes > 0)
		{
			// Minutes are converted to seconds; 15 minutes becomes 900.
			CoinsDoublerController.Instance.AddDoublingExtraTime(CoinDoublerExtensionMinutes * 60);
		}
        
		// When a potential purchase offer is pending, the chests of all that offer's items open
		// together instead of this item's chest alone. With no pending offer, the chest opens only
		// for subscription grants; otherwise the list stays empty and no panel is shown.
		if (Chest != null)
		{
			List<TokenCurrencyChest> list = new List<TokenCurrencyChest>();
			PotentialPurchaseOffer potencialPurchaseOffer = ShopManager.Instance.GetPotencialPurchaseOffer();
			if (potencialPurchaseOffer != null)
			{
				list = (from x in potencialPurchaseOffer.Offer.ShopItems.FindAll((ShopItem x) => x.Chest != null)
					select x.Chest).ToList();
			}
			else if (fromSubscription)
			{
				list.Add(Chest);
			}

			if (list.Count > 0)
			{
				// Binds the panel from the menu's shop handler the first time it is needed.
				if (ShopManager.Instance.ChestOpeningPanel == null)
				{
					ShopManager.Instance.ChestOpeningPanel = MenuStateManager.Instance.ShopPanelHandler.chestOpeningPanel;
				}
				// The chest list and analytics flag are assigned before SetActive(true), so they
				// are in place when the panel becomes active.
				ShopManager.Instance.ChestOpeningPanel.ChestsConfigs = list;
				ShopManager.Instance.ChestOpeningPanel.SendPurchaseAnalytics = false;
				ShopManager.Instance.ChestOpeningPanel.gameObject.SetActive(value: true);
			}
		}
        
		if (CharacterIds != null && CharacterIds.Count > 0)
		{
			CharacterSpecs specs = ListConfig<CharacterSpecs, CharacterIds>.getSpecs(CharacterIds[0]);
			// The first character's skill id is recorded both as bought and as bought before
			// unlock.
			GameData.Instance.AddBoughtSkillId(specs.CharacterSkill.Id);
			GameData.Instance.AddBoughtBeforeUnlockSkillId(specs.CharacterSkill.Id);
		}
		if (SkillCards != null && SkillCards.Count > 0)
		{
			for (int i = 0; i < SkillCards.Count; i++)
			{
				givePlayerSkillCard(SkillCards[i]);
			}
		}
        
		if (Tokens != null && Tokens.Count > 0)
		{
			for (int j = 0; j < Tokens.Count; j++)
			{
				GameData.Instance.addTokens(Tokens[j].ToUpper(), 1);
			}
		}
	}

	/// <summary>
	/// Looks up the skills selected by the id, then adds tokens to each. Entries with fewer than
	/// two space-separated parts are logged and skipped.
	/// </summary>
	protected void givePlayerSkillCard(string skillCardString)
	{
		string[] parts = skillCardString.Split(' ');
		if (parts.Length < 2)
		{
			Debug.LogError("Error parsing skill cards data in ShopItem");
			return;
		}
		string skillId = parts[0];
		int amountPerAssigment = int.Parse(parts[1]);
		PioneerSkills skills = GameData.Instance.getSkills();
		List<Skill> list = new List<Skill>();
		if (skillId.Equals("ALL_CARDS"))
		{
			list = skills.SkillsDictionary.Values.ToList();
		}
		else if (skillId.Equals("CHARACTER_CARDS"))
		{
			// CHARACTER_CARDS selects skills whose category equals skills.CharacterSkill, and
			// GEAR_CARDS selects those matching skills.ActiveSkill.
			list = (from x in skills.SkillsDictionary.Values
				where x.Category == skills.CharacterSkill
				select x).ToList();
		}
		else if (skillId.Equals("GEAR_CARDS"))
		{
			list = (from x in skills.SkillsDictionary.Values
				where x.Category == skills.ActiveSkill
				select x).ToList();
		}
		else
		{
			Skill skill = skills.SkillsDictionary.Values.First( x => x.Id.Equals(skillId));
			list = new List<Skill> { skill };
		}
		for (int i = 0; i < list.Count; i++)
		{
			int amountOfMissingTokens = list[i].GetAmountOfMissingTokens();
			// Each skill gets at most its missing tokens. With an amount of 5 and 3 missing, 3 are
			// added; with none missing, addTokens is still called with 0.
			int amount = Mathf.Min(amountPerAssigment, amountOfMissingTokens);
			GameData.Instance.addTokens(list[i].Id, amount);
		}
	}

	/// <summary>
	/// Priority order: coins, gems, revives, tickets, doubler minutes, character, skill cards, then
	/// DescriptionText. For example, 500 coins gives "500" and 30 doubler minutes gives "30M".
	/// </summary>
	public string GetLocalizedDescription()
	{
		if (CoinsAmountEncrypted > 0)
		{
			return CoinsAmountEncrypted.ToString();
		}
		if (GemsAmountEncrypted > 0)
		{
			return GemsAmountEncrypted.ToString();
		}
		if (ReviveAmount > 0)
		{
			return Localizer.text("REVIVES_FREE") + ": " + ReviveAmount;
		}
		if (SpecialEventTicketsAmount > 0)
		{
			return string.Format(Localizer.text("TICKETSY"), SpecialEventTicketsAmount);
		}
		if (CoinDoublerExtensionMinutes > 0)
		{
			return $"{CoinDoublerExtensionMinutes}M";
		}
		if (CharacterIds != null && CharacterIds.Count > 0)
		{
			CharacterSpecs specs = ListConfig<CharacterSpecs, CharacterIds>.getSpecs(CharacterIds[0]);
			PioneerSkills skills = GameData.Instance.getSkills();
			float weaponDamage = specs.CharacterSkill.GetSkillValue(skills.WeaponDamage) * skills.WeaponDamage.DisplayedValueMultiplier;
			return Localizer.LocalizeBracketsText(specs.CharacterSkill.GetName() + ": <color=#18FF40FF>" + weaponDamage + "</color> {UPGRADE_DAMAGE}");
		}
		if (SkillCards != null && SkillCards.Count > 0)
		{
			string text = "";
			for (int i = 0; i < SkillCards.Count; i++)
			{
				string[] parts = SkillCards[i].Split(' ');
				string id = parts[0];
				int cardAmount = int.Parse(parts[1]);
				// Builds one entry per card with a trailing space; "ALL_CARDS 2" yields the
				// localized ALL_CARDS text followed by "X2 ".
				text += Localizer.Instance.getLocalizedText(id) + "X" + cardAmount + " ";
			}
			return text;
		}
		return Localizer.LocalizeBracketsText(DescriptionText);
	}

	/// <summary>
	/// The thresholds are &gt;1 rather than &gt;0. Coins, gems and revives return inAmount instead
	/// of the item's own amount, while tickets and doubler minutes return their own values. If none
	/// apply and inAmount is 3, the result is "3x " followed by the localized description.
	/// </summary>
	public virtual string GetLocalizedDescriptionFixedAmount(int inAmount)
	{
		if (CoinsAmountEncrypted > 1)
		{
			return inAmount.ToString();
		}
		if (GemsAmountEncrypted > 1)
		{
			return inAmount.ToString();
		}
		if (ReviveAmount > 1)
		{
			return inAmount.ToString();
		}
		if (SpecialEventTicketsAmount > 1)
		{
			return SpecialEventTicketsAmount.ToString();
		}
		if (CoinDoublerExtensionMinutes > 1)
		{
			return CoinDoublerExtensionMinutes.ToString();
		}
		if (inAmount > 1)
		{
			return inAmount + "x " + Localizer.LocalizeBracketsText(DescriptionText);
		}
		if (CharacterIds != null && CharacterIds.Count > 0)
		{
			CharacterSpecs specs = ListConfig<CharacterSpecs, CharacterIds>.getSpecs(CharacterIds[0]);
			PioneerSkills skills = GameData.Instance.getSkills();
			float weaponDamage = specs.CharacterSkill.GetSkillValue(skills.WeaponDamage) * skills.WeaponDamage.DisplayedValueMultiplier;
			return Localizer.LocalizeBracketsText(specs.CharacterSkill.GetName() + ": <color=#18FF40FF>" + weaponDamage + "</color> {UPGRADE_DAMAGE}");
		}
		return Localizer.LocalizeBracketsText(DescriptionText);
	}

	public string GetLocalizedName()
	{
		return Localizer.text(Name);
	}

	/// <summary>
	/// Uses the same priority as GetLocalizedDescription for the first five rewards. Items with
	/// none of them, such as character or chest items, count as 1.
	/// </summary>
	public virtual int GetAmount()
	{
		if (CoinsAmountEncrypted > 0)
		{
			return CoinsAmountEncrypted;
		}
		if (GemsAmountEncrypted > 0)
		{
			return GemsAmountEncrypted;
		}
		if (ReviveAmount > 0)
		{
			return ReviveAmount;
		}
		if (SpecialEventTicketsAmount > 0)
		{
			return SpecialEventTicketsAmount;
		}
		if (CoinDoublerExtensionMinutes > 0)
		{
			return CoinDoublerExtensionMinutes;
		}
		return 1;
	}
}
