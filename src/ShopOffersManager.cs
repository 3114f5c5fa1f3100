/*
 * Builds and stores the shop's offers for a Unity game: fixed offers set in the inspector, welcome
 * and big welcome offers picked through SWRVE resource attributes, achievement offers put together
 * from those attributes, and random three-item special offers priced to the player's average
 * spend. One persistent instance is set up in Awake, which must run before the other methods
 * because it fills the string suffixes, the cards bundle generator, the special offer duration and
 * the fallback map. A special offer is made by combining every coin, gem and chest item, sorting
 * each combination into value groups, keeping the groups that fit the player's average purchase,
 * and picking one at random. The pick is written to GameData so LoadLastSpecialOffer can rebuild
 * it later. FillNetConfig overwrites item amounts and badges with values from the server shop
 * config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShopOffersManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Awake. Cleared in OnDestroy only when that same instance
	/// goes away.
	/// </summary>
	private static ShopOffersManager instance;
	/// <summary>
	/// Default length of a special offer, used when the remote SpecialOfferDurationSeconds
	/// attribute is missing. It is compared with differences of system timestamps, and 86400
	/// seconds is 24 hours.
	/// </summary>
	private long specialOfferDuration = 86400L;

	[Header("Shop items")]
	[Space(4)]
	public List<ShopItem> CoinsItems;

	public List<ShopItem> GemsItems;

	public List<ShopItem> ChestsItems;

	public List<ShopItem> specialItems;

	public List<ShopItem> special2Items;

	public List<ShopItem> special3Items;

	public List<ShopItem> realGemsItems;

	public List<TransactionIDSuffix> shopGemsIds;

	public List<TransactionIDSuffix> shopSpecialIds;

	public ShopOffer rookieOffer;


	[Header("Shop offers")]
	[Space(4)]
	public ShopOffer[] ShopOffersList;

	[Header("Scaled shop offers")]
	[Space(4)]
	public ShopOffer[] ScaledShopOffersList;

	private ShopCardsBundleOfferGenerator shopCardsBundleOfferGenerator;

	/// <summary>
	/// Set to true by the first call that asks for the more expensive tile, and never set back to
	/// false. After that, getRandomSpecialOffer stops merging both groups of a tier and serves only
	/// one of them.
	/// </summary>
	private bool wasFirstExpensiveMethod;

	/// <summary>
	/// Maps each A/B variant of a welcome offer id to the base id that the variants share.
	/// </summary>
	public Dictionary<TransactionIDSuffix, TransactionIDSuffix> TransactionIdFallbackDictionary;

	public static ShopOffersManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Acts as a singleton: the first instance survives scene loads, and any later copy destroys
	/// its own GameObject.
	/// </summary>
	protected virtual void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			// Copies each offer's enum id into its string suffix. Later lookups, purchases and
			// persistence read the string form, so this copy must happen before any offer is
			// shown.
			rookieOffer.TransactionIdSuffix = rookieOffer.productTransactionIdSuffix.ToString();

			foreach (var item in ShopOffersList)
			{
				item.TransactionIdSuffix = item.productTransactionIdSuffix.ToString();
			}

			foreach (var item in ScaledShopOffersList)
			{
				item.TransactionIdSuffix = item.productTransactionIdSuffix.ToString();
			}


			shopCardsBundleOfferGenerator = new ShopCardsBundleOfferGenerator();
			// Refreshes the bundle generator's variables every time the active scene changes. The
			// anonymous delegate is never unsubscribed, so it lives as long as the instance.
			SceneManager.activeSceneChanged +=
				delegate { shopCardsBundleOfferGenerator.UpdateVariables(); };

			// The remote value replaces the field default. If the attribute is absent, the default
			// passed in is returned.
			specialOfferDuration = SWRVE.GetResourceAttribute("SpecialOffer", "SpecialOfferDurationSeconds",
				specialOfferDuration);

			TransactionIdFallbackDictionary = new Dictionary<TransactionIDSuffix, TransactionIDSuffix>();
			TransactionIdFallbackDictionary.Add(TransactionIDSuffix.welcome_offer_1_d1,
				TransactionIDSuffix.welcome_offers_d1);
			TransactionIdFallbackDictionary.Add(TransactionIDSuffix.welcome_offer_2_d1,
				TransactionIDSuffix.welcome_offers_d1);
			TransactionIdFallbackDictionary.Add(TransactionIDSuffix.welcome_offer_big_1_d1,
				TransactionIDSuffix.welcome_offer_big_d1);
			TransactionIdFallbackDictionary.Add(TransactionIDSuffix.welcome_offer_big_2_d1,
				TransactionIDSuffix.welcome_offer_big_d1);
			TransactionIdFallbackDictionary.Add(TransactionIDSuffix.welcome_offer_rick_1_d1,
				TransactionIDSuffix.welcome_offer_rick_d1);
			TransactionIdFallbackDictionary.Add(TransactionIDSuffix.welcome_offer_rick_2_d1,
				TransactionIDSuffix.welcome_offer_rick_d1);
		}
		else
		{
			Destroy(gameObject);
		}
	}


	public ShopOffer GenerateCardsBundleOffer()
	{
		return shopCardsBundleOfferGenerator.GenerateCardsBundleOffer();
	}


	/// <summary>
	/// Remaining time is the duration minus the time since the stored start. For example, with
	/// 86400 and a start 86000 ago, it returns 400. The result goes negative once the offer has
	/// expired.
	/// </summary>
	public long GetSpecialOfferRemainingTime()
	{
		var actualOfferDuration =
			Utils.getSystemTimestamp() - GameData.Instance.SpecialOfferTimestamp;


		return specialOfferDuration - actualOfferDuration;
	}

	public bool IsWelcomeOfferAvailable()
	{
		// The start time is written here, and only once: when none is stored yet and the tutorial
		// is done. Until then the stored timestamp stays 0.
		setSpecialOfferTimestampIfZeroAndTutorialFinished();

		var seenSpecialOffers = GameData.Instance.GetSeenSpecialOfferIds();
		var boughtOffers = GameData.Instance.GetVerifiedPurchasesIds();
		var restoredOffers = GameData.Instance.GetRestoredPurchasesIds();

		ShopOffer ret;
		// ShowWelcomeOffer returns true on every path that finishes, so the answer comes from it
		// reaching its lookup.
		return ShowWelcomeOffer(seenSpecialOffers, boughtOffers, restoredOffers, out ret);
	}


	private static void setSpecialOfferTimestampIfZeroAndTutorialFinished()
	{
		if (GameData.Instance.SpecialOfferTimestamp == 0 && GameData.Instance.isTutorialCompleted())
		{
			GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp();
		}
	}

	public ShopOffer GetWelcomeShopOffer()
	{
		// First throws InvalidOperationException if no configured offer has this id.
		return ShopOffersList.First(x => x.productTransactionIdSuffix == TransactionIDSuffix.welcome_offer_rick_d1);
	}

	public ShopOffer GetRookieShopOffer()
	{
		return rookieOffer;
	}

	/// <summary>
	/// Tries the welcome offer first. When that is not available, it builds and saves a new random
	/// special offer. pid, when given, replaces the default offer id sent to SWRVE.
	/// </summary>
	public ShopOffer GenerateSpecialOffer(string pid = "")
	{
		var seenSpecialOffers = GameData.Instance.GetSeenSpecialOfferIds();
		var boughtOffers = GameData.Instance.GetVerifiedPurchasesIds();
		var restoredOffers = GameData.Instance.GetRestoredPurchasesIds();
		ShopOffer specialOffer;

		var welcomeShopOfferAvailable =
			ShowWelcomeOffer(seenSpecialOffers, boughtOffers, restoredOffers, out specialOffer, pid);

		return welcomeShopOfferAvailable ? specialOffer : GenerateNewSpecialOffer();
	}

	public ShopOffer GenerateLiveEventOffer(TransactionIDSuffix productId)
	{
		// Returns the configured offer object itself, not a copy, so any change made by the caller
		// affects the shared entry.
		return ShopOffersList.First(x => x.productTransactionIdSuffix == productId);
	}

	public ShopOffer GenerateSubscriptionOffer(TransactionIDSuffix transactionIdSuffix)
	{
		return ShowSubscriptionOffer(transactionIdSuffix);
	}

	public ShopOffer GenerateSpecialOfferRightTile()
	{
		// The true flag marks this as the pricier tile and latches wasFirstExpensiveMethod for all
		// later special offers.
		return GenerateNewSpecialOffer(true);
	}

	public ShopOffer GenerateCustomOffer(string pid = "")
	{
		var seenSpecialOffers = GameData.Instance.GetSeenSpecialOfferIds();
		var boughtOffers = GameData.Instance.GetVerifiedPurchasesIds();
		var restoredOffers = GameData.Instance.GetRestoredPurchasesIds();
		ShopOffer specialOffer = null;

		// Checks in order: the big welcome offer, then a saved cards bundle, then a freshly
		// generated bundle. The first that is available wins.
		var bigWelcomeShopOfferAvailable =
			ShowWelcomeOfferBig(seenSpecialOffers, boughtOffers, restoredOffers, out specialOffer, pid);

		if (bigWelcomeShopOfferAvailable)
		{
			return specialOffer;
		}

		// A saved bundle is reused only when it has an id suffix and at least three cards.
		// Otherwise a new one is generated and saved.
		if (!string.IsNullOrEmpty(GameData.Instance.SavedCardsBundleOfferIdSuffix)
		    && GameData.Instance.SavedCardsBundleOfferCards != null
		    && GameData.Instance.SavedCardsBundleOfferCards.Count >= 3)
		{
			return LoadCardsBundleOffer();
		}

		var cardsBundleOffer = GenerateCardsBundleOffer();
		if (cardsBundleOffer != null)
		{
			SaveCardsBundleOffer(cardsBundleOffer);
			return cardsBundleOffer;
		}

		return null;
	}

	/// <summary>
	/// Reads the offer id from the WelcomeOffer resource. An empty value means no offer, so it
	/// returns null. A value that Enum.TryParse rejects falls back to welcome_offer_rick_d1. For
	/// example, "welcome_offer_2_d1" comes back as that enum member, while an unknown text comes
	/// back as welcome_offer_rick_d1.
	/// </summary>
	public TransactionIDSuffix? GetCurrentWelcomeOfferTransactionIdFromSwrve(string swrveAttributeOfferIdCol,
		string defaultValue)
	{
		var oneTimeOfferTransactionIdSuffix = SWRVE
			.GetResourceAttribute("WelcomeOffer", swrveAttributeOfferIdCol, defaultValue);
		if (oneTimeOfferTransactionIdSuffix.Length == 0)
		{
			return null;
		}

		TransactionIDSuffix parsedSuffix;
		if (!Enum.TryParse(oneTimeOfferTransactionIdSuffix, out parsedSuffix))
		{
			parsedSuffix = TransactionIDSuffix.welcome_offer_rick_d1;
		}

		return parsedSuffix;
	}

	/// <summary>
	/// Works the same way as the welcome lookup, but reads the WelcomeOffer_Big resource and falls
	/// back to welcome_offer_big_d1.
	/// </summary>
	public TransactionIDSuffix? GetCurrentWelcomeOfferBigTransactionIdFromSwrve(string swrveAttributeOfferIdCol,
		string defaultValue)
	{
		var offerTransactionIdSuffix = SWRVE
			.GetResourceAttribute("WelcomeOffer_Big", swrveAttributeOfferIdCol, defaultValue);
		if (offerTransactionIdSuffix.Length == 0)
		{
			return null;
		}

		TransactionIDSuffix parsedSuffix;
		if (!Enum.TryParse(offerTransactionIdSuffix, out parsedSuffix))
		{
			parsedSuffix = TransactionIDSuffix.welcome_offer_big_d1;
		}

		return parsedSuffix;
	}


	private bool ShowWelcomeOffer(List<string> seenOffers, List<string> boughtOffers, List<string> restoredOffers,
		out ShopOffer shopOffer, string pid = "")
	{
		// When the caller gives no pid, the default id sent to SWRVE is welcome_offer_rick_d1.
		var transactionIdSuffix =
			GetCurrentWelcomeOfferTransactionIdFromSwrve("offer_id",
				string.IsNullOrEmpty(pid) ? "welcome_offer_rick_d1" : pid);
		GetCurrentWelcomeOfferTransactionIdFromSwrve("other_offer_id", pid);

		// Returns true on every path that finishes. First throws when the parsed id has no
		// matching entry in ShopOffersList.
		shopOffer = ShopOffersList.First(x => x.productTransactionIdSuffix == transactionIdSuffix.Value);
		return true;
	}

	/// <summary>
	/// Finds the offer whose id equals baseOfferId. It returns null when there is no such offer or
	/// when the offer has no quality-scale items. It returns true when any id in the list is one of
	/// those items, and false otherwise.
	/// </summary>
	private bool? CheckListForScaledPurchaseId(List<string> list, TransactionIDSuffix baseOfferId)
	{
		ShopOffer def = null;
		foreach (var offers in ShopOffersList)
		{
			var transactionId = offers.productTransactionIdSuffix;
			TransactionIdFallbackDictionary.TryGetValue(transactionId, out transactionId);
			if (offers.productTransactionIdSuffix == baseOfferId)
			{
				def = offers;
				break;
			}
		}

		if (def == null)
		{
			return null;
		}

		var poss = def.QualityScalePossibleItems;
		if (poss.Count == 0)
		{
			return null;
		}

		foreach (var s in list)
		{
			if (poss.Contains(s))
			{
				return true;
			}
		}

		return false;
	}

	private ShopOffer ShowSubscriptionOffer(TransactionIDSuffix transactionIdSuffix)
	{
		return ShopOffersList.First(x => x.productTransactionIdSuffix == transactionIdSuffix);
	}

	private bool ShowWelcomeOfferBig(List<string> seenOffers, List<string> boughtOffers, List<string> restoredOffers,
		out ShopOffer shopOffer, string pid = "")
	{
		// Mirrors ShowWelcomeOffer for the big offer. Its default id is welcome_offer_big_d1.
		var transactionIdSuffix =
			GetCurrentWelcomeOfferBigTransactionIdFromSwrve("offer_id",
				string.IsNullOrEmpty(pid) ? "welcome_offer_big_d1" : pid);
		GetCurrentWelcomeOfferBigTransactionIdFromSwrve("other_offer_id", pid);

		shopOffer = ShopOffersList.First(x => x.productTransactionIdSuffix == transactionIdSuffix.Value);
		return true;
	}


	private ShopOffer GenerateNewSpecialOffer(bool moreExpensive = false)
	{
		// The average dollar cost becomes whole cents, with the fraction cut off: 4.999 gives 499.
		var averagePurchaseCostCents =
			(int) (ShopManager.Instance.GetAverageDollarPurchaseCost() * 100.0f);
		var randomSpecialOffer = getRandomSpecialOffer(averagePurchaseCostCents, moreExpensive);
		var list = new List<string>();
		// Stores the asset names of the items. LoadLastSpecialOffer later loads them again from
		// Config/ShopItems/, so each name must match a resource file there.
		foreach (var item in randomSpecialOffer.ShopItems)
		{
			list.Add(item.name);
		}

		randomSpecialOffer.Name = "SPECIAL_OFFER";
		GameData.Instance.SpecialOfferIdSuffix = randomSpecialOffer.TransactionIdSuffix;
		GameData.Instance.SpecialOfferItems = list;
		GameData.Instance.SpecialOfferName = randomSpecialOffer.Name;
		// Saves the id suffix, item names and name at once, so the offer can be rebuilt after a
		// restart.
		GameData.Instance.savePlayerData(true);
		return randomSpecialOffer;
	}

	/// <summary>
	/// Builds a three-item offer from the achievement's resource attributes. Any item attribute
	/// that is missing defaults to CoinsL. Resources.Load with `as` gives null for a path that is
	/// missing or of the wrong type.
	/// </summary>
	public ShopOffer GenerateAchievementOffer(string achievementOfferId)
	{
		var shopOffer = new ShopOffer();
		var resourcePath = "Config/ShopItems/";
		shopOffer.TransactionIdSuffix =
			SWRVE.GetResourceAttribute(achievementOfferId, "OfferId", "spe_off_s_d1");
		var item = shopOffer;
		var shopItems = new List<ShopItem>();
		shopItems.Add(
			Resources.Load(resourcePath + SWRVE.GetResourceAttribute(achievementOfferId, "Item1", "CoinsL")) as
				ShopItem);

		shopItems.Add(
			Resources.Load(resourcePath + SWRVE.GetResourceAttribute(achievementOfferId, "Item2", "CoinsL")) as
				ShopItem);

		shopItems.Add(
			Resources.Load(resourcePath + SWRVE.GetResourceAttribute(achievementOfferId, "Item3", "CoinsL")) as
				ShopItem);

		item.ShopItems = shopItems;
		shopOffer.Rendered3DPrefabName =
			SWRVE.GetResourceAttribute(achievementOfferId, "Prefab3dName", "");
		shopOffer.DiscountPercentage =
			SWRVE.GetResourceAttribute(achievementOfferId, "DiscountPercentage", 50);
		var resourceAttribute =
			SWRVE.GetResourceAttribute(achievementOfferId, "LockitId", "SPECIAL_OFFER");
		var lockitParam = SWRVE.GetResourceAttribute(achievementOfferId, "LockitParam", "");
		// The parameter is localized only when LocalizeParam is true. It is put into the name only
		// when the localized name contains the {0} placeholder.
		if (SWRVE.GetResourceAttribute(achievementOfferId, "LocalizeParam", false))
		{
			lockitParam = Localizer.text(lockitParam);
		}

		var offerName = Localizer.text(resourceAttribute);
		if (offerName.Contains("{0}"))
		{
			offerName = string.Format(offerName, lockitParam);
		}

		shopOffer.Name = offerName;
		shopOffer.AchievementOfferId = achievementOfferId;
		return shopOffer;
	}

	/// <summary>
	/// Rebuilds the offer saved by GenerateNewSpecialOffer. It needs a stored suffix that
	/// Enum.Parse accepts and at least three stored item names. Enum.Parse throws on an empty
	/// suffix, and indexing throws on a shorter list.
	/// </summary>
	public ShopOffer LoadLastSpecialOffer()
	{
		var shopOffer = new ShopOffer();
		var resourcePath = "Config/ShopItems/";
		shopOffer.TransactionIdSuffix = GameData.Instance.SpecialOfferIdSuffix;
		shopOffer.productTransactionIdSuffix =
			(TransactionIDSuffix) Enum.Parse(typeof(TransactionIDSuffix), shopOffer.TransactionIdSuffix);
		var specialOfferItems = GameData.Instance.SpecialOfferItems;
		var item = shopOffer;
		var shopItems = new List<ShopItem>();
		shopItems.Add(Resources.Load(resourcePath + specialOfferItems[0]) as ShopItem);
		shopItems.Add(Resources.Load(resourcePath + specialOfferItems[1]) as ShopItem);
		shopItems.Add(Resources.Load(resourcePath + specialOfferItems[2]) as ShopItem);
		item.ShopItems = shopItems;
		shopOffer.Name = GameData.Instance.SpecialOfferName;
		return shopOffer;
	}

	/// <summary>
	/// Clears the stored special offer in memory only. It does not call savePlayerData, unlike
	/// ClearShopCardsOffer.
	/// </summary>
	public void RemovePurchasedDisplayedOffer()
	{
		GameData.Instance.SpecialOfferName = "";
		GameData.Instance.SpecialOfferIdSuffix = "";
		GameData.Instance.SpecialOfferItems = new List<string>();
	}

	public void ClearShopCardsOffer()
	{
		GameData.Instance.SavedCardsBundleOfferIdSuffix = "";
		GameData.Instance.savePlayerData(true);
	}

	public void SaveCardsBundleOffer(ShopOffer offerToSave)
	{
		shopCardsBundleOfferGenerator.SaveCardsBundleOffer(offerToSave);
	}

	public ShopOffer LoadCardsBundleOffer()
	{
		return shopCardsBundleOfferGenerator.LoadSavedCardsBundleOffer();
	}

	/// <summary>
	/// With no expensive request so far, the candidates are the union of both groups in the
	/// player's tier. Once latched, the expensive tile uses the last group and the normal tile the
	/// first. For a 1250-cent average, that is xl for the expensive tile and l for the normal one.
	/// </summary>
	private ShopOffer getRandomSpecialOffer(int averagePurchaseCostCents, bool moreExpensive = false)
	{
		var specialOfferGroups = getSpecialOfferGroups();
		var possibleOfferGroupsIds = getPossibleOfferGroupsIds(averagePurchaseCostCents);
		var list = new List<ShopOffer>();
		if (moreExpensive)
		{
			wasFirstExpensiveMethod = moreExpensive;
		}

		if (wasFirstExpensiveMethod)
		{
			if (moreExpensive)
			{
				list = GetMoreExpensiveSpecialOffer(specialOfferGroups, possibleOfferGroupsIds);
			}
			else
			{
				list = GetCheaperSpecialOffer(specialOfferGroups, possibleOfferGroupsIds);
			}
		}
		else
		{
			for (var i = 0; i < possibleOfferGroupsIds.Count; i++)
			{
				var shopSpecialOfferGroup = specialOfferGroups.First(x =>
					x.TransactionIdSuffix == possibleOfferGroupsIds[i]);
				list.AddRange(shopSpecialOfferGroup.AvailableSpecialOffers);
			}
		}

		// If the chosen groups hold no offers, it uses the first group in size order that has any.
		if (list.Count == 0)
		{
			list.AddRange(specialOfferGroups
				.Find(x => x.AvailableSpecialOffers.Count != 0).AvailableSpecialOffers);
		}

		// Seeds Unity's global random generator from the timestamp, which also affects every later
		// Random call in the game. The same timestamp and the same list length give the same
		// index.
		UnityEngine.Random.InitState((int) Utils.getSystemTimestamp());
		var offerIndex = UnityEngine.Random.Range(0, list.Count);
		var result = list[offerIndex];
		result.Rendered3DPrefabName = "3DGeneratedSpecialOffer";
		// Records the average cost and the chosen index next to the offer that was displayed.
		GameData.Instance.SaveDisplayedSpecialOffer(averagePurchaseCostCents, offerIndex);
		return result;
	}

	private List<ShopOffer> GetMoreExpensiveSpecialOffer(IEnumerable<ShopSpecialOfferGroup> specialOffersGroups,
		IReadOnlyCollection<string> possibleOffersGroups)
	{
		return specialOffersGroups.First(x => x.TransactionIdSuffix == possibleOffersGroups.Last())
			.AvailableSpecialOffers;
	}

	private List<ShopOffer> GetCheaperSpecialOffer(IEnumerable<ShopSpecialOfferGroup> specialOffersGroups,
		IReadOnlyCollection<string> possibleOffersGroups)
	{
		return specialOffersGroups.First(x => x.TransactionIdSuffix == possibleOffersGroups.First())
			.AvailableSpecialOffers;
	}

	/// <summary>
	/// Picks the highest tier whose threshold is at or below the average. With the defaults 0, 499,
	/// 999, 1999 and 2999, an average of 1250 skips 2999 and 1999 and stops at 999, giving l and
	/// xl. An average below 0 matches no tier and keeps tier 0, giving s and m.
	/// </summary>
	private List<string> getPossibleOfferGroupsIds(int averagePurchaseCostCents)
	{
		var thresholdTiers = new
			l<int, List<string>>[5]
			{
				new l<int, List<string>>(0, new List<string>
				{
					TransactionIDSuffix.spe_off_s_d1.ToString(),
					TransactionIDSuffix.spe_off_m_d1.ToString()
				}),
				new l<int, List<string>>(SWRVE
						.GetPlatformSpecificResourceAttribute("SpecialOffer", "AvgPurchaseThresholdCents1", 499),
					new List<string>
					{
						TransactionIDSuffix.spe_off_m_d1.ToString(),
						TransactionIDSuffix.spe_off_l_d1.ToString()
					}),
				new l<int, List<string>>(
					SWRVE.GetPlatformSpecificResourceAttribute("SpecialOffer", "AvgPurchaseThresholdCents2", 999),
					new List<string>
					{
						TransactionIDSuffix.spe_off_l_d1.ToString(),
						TransactionIDSuffix.spe_off_xl_d1.ToString()
					}),
				new l<int, List<string>>(SWRVE
						.GetPlatformSpecificResourceAttribute("SpecialOffer", "AvgPurchaseThresholdCents3", 1999),
					new List<string>
					{
						TransactionIDSuffix.spe_off_xl_d1.ToString(),
						TransactionIDSuffix.spe_off_xxl_d1.ToString()
					}),
				new l<int, List<string>>(SWRVE
						.GetPlatformSpecificResourceAttribute("SpecialOffer", "AvgPurchaseThresholdCents4", 2999),
					new List<string>
					{
						TransactionIDSuffix.spe_off_xxl_d1.ToString(),
						TransactionIDSuffix.spe_off_xxxl_d1.ToString()
					})
			};
		var result = thresholdTiers[0];
		// Scans from the top tier down, so the first threshold that is not above the average wins.
		// The remote thresholds have to rise with the index for this to work.
		for (var tierIndex = thresholdTiers.Length - 1; tierIndex >= 0; tierIndex--)
		{
			if (thresholdTiers[tierIndex].averagePurchase > averagePurchaseCostCents)
			{
				continue;
			}

			result = thresholdTiers[tierIndex];
			break;
		}

		return result.possibleOffers;
	}

	/// <summary>
	/// Puts each generated combination in the highest group whose threshold it meets. For example,
	/// 1800 cents skips 7600, 6000 and 3200 and lands in L at 1700. A combination worth less than
	/// the S threshold of 600 cents joins no group and is left out.
	/// </summary>
	private List<ShopSpecialOfferGroup> getSpecialOfferGroups()
	{
		var list = new List<ShopSpecialOfferGroup>
		{
			new ShopSpecialOfferGroup
			{
				TransactionIdSuffix = TransactionIDSuffix.spe_off_s_d1.ToString(),
				ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute("SpecialOffer",
					"S_OfferThresholdCents", 600)
			},
			new ShopSpecialOfferGroup
			{
				TransactionIdSuffix = TransactionIDSuffix.spe_off_m_d1.ToString(),
				ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute("SpecialOffer",
					"M_OfferThresholdCents", 1000)
			},
			new ShopSpecialOfferGroup
			{
				TransactionIdSuffix = TransactionIDSuffix.spe_off_l_d1.ToString(),
				ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute("SpecialOffer",
					"L_OfferThresholdCents", 1700)
			},
			new ShopSpecialOfferGroup
			{
				TransactionIdSuffix = TransactionIDSuffix.spe_off_xl_d1.ToString(),
				ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute("SpecialOffer",
					"XL_OfferThresholdCents", 3200)
			},
			new ShopSpecialOfferGroup
			{
				TransactionIdSuffix = TransactionIDSuffix.spe_off_xxl_d1.ToString(),
				ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute("SpecialOffer",
					"XXL_OfferThresholdCents", 6000)
			},
			new ShopSpecialOfferGroup
			{
				TransactionIdSuffix = TransactionIDSuffix.spe_off_xxxl_d1.ToString(),
				ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute("SpecialOffer",
					"XXXL_OfferThresholdCents", 7600)
			}
		};
		var shopSpecialOfferGroups = list;
		var allPossibleSpecialOffers = getAllPossibleSpecialOffers();
		// The groups and combinations are rebuilt on every call. The items inside them are the
		// shared inspector ShopItem objects, though.
		for (var i = 0; i < allPossibleSpecialOffers.Count; i++)
		{
			var offerValueCents =
				allPossibleSpecialOffers[i].ShopItems.Sum(x => x.GetItemValueInCents());
			for (var groupIndex = shopSpecialOfferGroups.Count - 1; groupIndex >= 0; groupIndex--)
			{
				if (shopSpecialOfferGroups[groupIndex].ThresholdValue > offerValueCents)
				{
					continue;
				}

				shopSpecialOfferGroups[groupIndex].AvailableSpecialOffers.Add(allPossibleSpecialOffers[i]);
				// Gives the combination its group's suffix, then parses that suffix into the enum
				// id. Purchases of the generated offer therefore use the group's product id.
				allPossibleSpecialOffers[i].TransactionIdSuffix =
					shopSpecialOfferGroups[groupIndex].TransactionIdSuffix;
				allPossibleSpecialOffers[i].Name = "SPECIAL_OFFER";
				allPossibleSpecialOffers[i].productTransactionIdSuffix =
					(TransactionIDSuffix) Enum.Parse(typeof(TransactionIDSuffix),
						allPossibleSpecialOffers[i].TransactionIdSuffix);
				for (var j = 0; j < allPossibleSpecialOffers[i].ShopItems.Count; j++)
				{
					// Changes the shared ShopItem instances themselves. Every offer or list that
					// holds the same item sees the new PurchaseSource and event flag.
					allPossibleSpecialOffers[i].ShopItems[j].PurchaseSource = "SpecialOffer";
					allPossibleSpecialOffers[i].ShopItems[j].SendCurrencyGivenEvent = true;
				}

				break;
			}
		}

		return shopSpecialOfferGroups;
	}

	/// <summary>
	/// Makes every coin, gem and chest combination, one item of each kind, so the count is the
	/// product of the three list sizes: 3, 4 and 2 items give 24 offers. If any list is empty, the
	/// result is empty.
	/// </summary>
	private List<ShopOffer> getAllPossibleSpecialOffers()
	{
		var list = new List<ShopOffer>();
		for (var i = 0; i < CoinsItems.Count; i++)
		{
			for (var j = 0; j < GemsItems.Count; j++)
			{
				for (var k = 0; k < ChestsItems.Count; k++)
				{
					var shopOffer = new ShopOffer();
					shopOffer.ShopItems.Add(CoinsItems[i]);
					shopOffer.ShopItems.Add(GemsItems[j]);
					shopOffer.ShopItems.Add(ChestsItems[k]);
					list.Add(shopOffer);
				}
			}
		}

		return list;
	}

	public string GetOfferPercentageDiscount(ShopOffer shopOffer)
	{
		// The item value goes from cents to whole units and is then divided by the ShopManager
		// rate. For example, 2000 cents at a rate of 1 is 20. A price of 5 gives floor((1 - 5/20)
		// * 100), which is 75%.
		var itemsValue = (float) shopOffer.ShopItems.Sum(x => x.GetItemValueInCents()) /
		          100.0f / ShopManager.Instance.GetLocalCurrencyToDollarConversionRate();
		var productLocalizedPrice = ShopManager.Instance.GetProductLocalizedPrice(shopOffer.TransactionIdSuffix);
		return Mathf.Floor((1.0f - productLocalizedPrice / itemsValue) * 100.0f) + "%";
	}

	public bool IsOfferNonConsumable(ShopOffer shopOffer)
	{
		// The offer counts as non-consumable if any one of its items is flagged that way.
		var shopItem = shopOffer.ShopItems.Find(x => x.IsNonConsumable);
		return shopItem != null;
	}

	/// <summary>
	/// The event is static, so subscribers outlive any single manager instance.
	/// </summary>
	public static event DiscardOffer OnDiscardEvent;

	public void DiscardOldShopOffers()
	{
		if (OnDiscardEvent != null)
		{
			OnDiscardEvent();
		}
	}

	protected virtual void OnDestroy()
	{
		// The check stops a duplicate destroyed in Awake from clearing the surviving singleton.
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Keeps a pair of ids together. If only one of them is in the list, the other is added. If
	/// both or neither are there, the list is unchanged.
	/// </summary>
	protected void addSiblingWelcomeOfferIdToList(ref List<string> listToAlter, string firstId,
		string secondId)
	{
		if (listToAlter.Contains(firstId) && !listToAlter.Contains(secondId))
		{
			listToAlter.Add(secondId);
		}
		else if (!listToAlter.Contains(firstId) && listToAlter.Contains(secondId))
		{
			listToAlter.Add(firstId);
		}
	}

	public void FillNetConfig()
	{
		// Applies the first feedback character's daily extra rewards to the VIP monthly
		// subscription's optional items. An item's amount of a kind is overwritten only when it
		// was already positive. When several units share an id, the last one wins.
		if (GiftNaviBar.inst.shopConfig.feedback_characters.Length != 0)
		{
			GenerateSubscriptionOffer(TransactionIDSuffix.subscription_vip_m).OptionalShopItems.ForEach(
				delegate(ShopItem item)
				{
					if (item.CoinsAmountEncrypted > 0)
					{
						GiftNaviBar.inst.shopConfig.feedback_characters[0].daily_extrewards.ForEach(
							delegate(ZalviToServer.ShopUnit unit)
							{
								if (unit.id == "coin")
								{
									item.CoinsAmountEncrypted = unit.count;
								}
							});
					}

					if (item.GemsAmountEncrypted > 0)
					{
						GiftNaviBar.inst.shopConfig.feedback_characters[0].daily_extrewards.ForEach(
							delegate(ZalviToServer.ShopUnit unit)
							{
								if (unit.id == "gem")
								{
									item.GemsAmountEncrypted = unit.count;
								}
							});
					}

					// Returning here only skips the ticket update for this item. The ForEach goes
					// on to the next item.
					if (item.SpecialEventTicketsAmountEncrypted <= 0)
					{
						return;
					}

					GiftNaviBar.inst.shopConfig.feedback_characters[0].daily_extrewards.ForEach(
						delegate(ZalviToServer.ShopUnit unit)
						{
							if (unit.id == "ticket")
							{
								item.SpecialEventTicketsAmountEncrypted = unit.count;
							}
						});
				});
		}

		if (GiftNaviBar.inst.shopConfig.shop_gems != null && GiftNaviBar.inst.shopConfig.shop_gems.Length != 0)
		{
			var gemIndex = 0;
			// Fills realGemsItems in order from shop_gems until either list runs out. discountdesc
			// must be an integer string, since int.Parse throws on anything else.
			realGemsItems.ForEach(delegate(ShopItem shopItem)
			{
				if (GiftNaviBar.inst.shopConfig.shop_gems.Length > gemIndex)
				{
					shopItem.GemsAmountEncrypted = GiftNaviBar.inst.shopConfig.shop_gems[gemIndex].rewards[0].count;
					shopItem.BadgeSaleValue = int.Parse(GiftNaviBar.inst.shopConfig.shop_gems[gemIndex].discountdesc);
					gemIndex++;
				}
			});
			// With six or more entries, shop_gems 1 to 5 are mapped onto GemsItems in the order 2,
			// 1, 0, 3, 4, and entry 0 is not used. GemsItems must hold at least five items.
			if (GiftNaviBar.inst.shopConfig.shop_gems.Length > 5)
			{
				GemsItems[2].GemsAmountEncrypted = GiftNaviBar.inst.shopConfig.shop_gems[1].rewards[0].count;
				GemsItems[2].BadgeSaleValue =
					int.Parse(GiftNaviBar.inst.shopConfig.shop_gems[1].discountdesc);
				GemsItems[1].GemsAmountEncrypted = GiftNaviBar.inst.shopConfig.shop_gems[2].rewards[0].count;
				GemsItems[1].BadgeSaleValue =
					int.Parse(GiftNaviBar.inst.shopConfig.shop_gems[2].discountdesc);
				GemsItems[0].GemsAmountEncrypted = GiftNaviBar.inst.shopConfig.shop_gems[3].rewards[0].count;
				GemsItems[0].BadgeSaleValue =
					int.Parse(GiftNaviBar.inst.shopConfig.shop_gems[3].discountdesc);
				GemsItems[3].GemsAmountEncrypted = GiftNaviBar.inst.shopConfig.shop_gems[4].rewards[0].count;
				GemsItems[3].BadgeSaleValue =
					int.Parse(GiftNaviBar.inst.shopConfig.shop_gems[4].discountdesc);
				GemsItems[4].GemsAmountEncrypted = GiftNaviBar.inst.shopConfig.shop_gems[5].rewards[0].count;
				GemsItems[4].BadgeSaleValue =
					int.Parse(GiftNaviBar.inst.shopConfig.shop_gems[5].discountdesc);
			}
		}

		if (GiftNaviBar.inst.shopConfig.firstrechargebag != null &&
		    GiftNaviBar.inst.shopConfig.firstrechargebag.Length != 0)
		{
			var shopGift = GiftNaviBar.inst.shopConfig.firstrechargebag[0];
			var displayedOffer = Instance.rookieOffer;
			// The first first-recharge bag overwrites the rookie offer's item amounts.
			FillOffer(shopGift, displayedOffer);
		}

		if (GiftNaviBar.inst.shopConfig.shop_giftpacks != null &&
		    GiftNaviBar.inst.shopConfig.shop_giftpacks.Length != 0)
		{
			var welcomeGift = GiftNaviBar.inst.shopConfig.shop_giftpacks[0];
			var welcomeShopOffer = Instance.GetWelcomeShopOffer();
			FillOffer(welcomeGift, welcomeShopOffer);
		}

		// The second gift pack is applied only when one exists.
		if (GiftNaviBar.inst.shopConfig.shop_giftpacks == null ||
		    GiftNaviBar.inst.shopConfig.shop_giftpacks.Length <= 1)
		{
			return;
		}

		var customGift = GiftNaviBar.inst.shopConfig.shop_giftpacks[1];
		// Removes the fixed package prefix from the store product id so that what remains is the
		// id suffix passed as pid.
		var customOffer = Instance.GenerateCustomOffer(customGift.productid.Replace(
			"com.zalvito.modernpioneer.", ""));
		FillOffer(customGift, customOffer);
	}

	/// <summary>
	/// Updates each item with the first branch that fits, in this order: coins, gems, skill cards,
	/// then tickets. An item that has coins is therefore never given gems from the gift. A gift
	/// with no rewards leaves the offer unchanged.
	/// </summary>
	private void FillOffer(ZalviToServer.ShopGift gift, ShopOffer displayedOffer)
	{
		if (gift.rewards.Count <= 0)
		{
			return;
		}

		displayedOffer.ShopItems.ForEach(delegate(ShopItem shopItem)
		{
			if (shopItem.CoinsAmountEncrypted > 0)
			{
				gift.rewards.ForEach(delegate(ZalviToServer.ShopUnit unit)
				{
					if (unit.id == "coin")
					{
						shopItem.CoinsAmountEncrypted = unit.count;
					}
				});
			}
			else if (shopItem.GemsAmountEncrypted > 0)
			{
				gift.rewards.ForEach(delegate(ZalviToServer.ShopUnit unit)
				{
					if (unit.id == "gem")
					{
						shopItem.GemsAmountEncrypted = unit.count;
					}
				});
			}
			else if (shopItem.SkillCards != null && shopItem.SkillCards.Count > 0)
			{
				// Every reward unit overwrites SkillCards[0], so the last unit decides the text.
				// Common, rare and epic cards map to GEAR_CARDS, random cards map to ALL_CARDS,
				// and any other id maps to CHARACTER_CARDS. For rewards [coin 100, rarecards 5],
				// the slot becomes "CHARACTER_CARDS 100" and then "GEAR_CARDS 5".
				gift.rewards.ForEach(delegate(ZalviToServer.ShopUnit unit)
				{
					var str = "ALL_CARDS";
					if (unit.id == "commoncards")
					{
						str = "GEAR_CARDS";
					}
					else if (unit.id == "rarecards")
					{
						str = "GEAR_CARDS";
					}
					else if (unit.id == "epiccards")
					{
						str = "GEAR_CARDS";
					}
					else if (unit.id == "randomcards")
					{
						str = "ALL_CARDS";
					}
					else
					{
						str = "CHARACTER_CARDS";
					}

					shopItem.SkillCards[0] = str + " " + unit.count;
				});
			}
			else
			{
				gift.rewards.ForEach(delegate(ZalviToServer.ShopUnit unit)
				{
					if (unit.id == "ticket")
					{
						shopItem.SpecialEventTicketsAmountEncrypted = unit.count;
					}
				});
			}
		});
	}
}
