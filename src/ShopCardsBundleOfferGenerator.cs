using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class ShopCardsBundleOfferGenerator
{

    private List<Skill> equipment;
    private List<Skill> characters;
    private Dictionary<RarityIds, List<int>> cardRaritiesAmounts;
    private List<int> offerValueThresholdsCents;
    private Dictionary<RarityIds, int> cardRaritiesValuesCents;
    private Dictionary<string, int> offersCoinsAmounts;

    public ShopCardsBundleOfferGenerator()
    {
        PioneerSkills skills = GameData.Instance.getSkills();

        equipment = skills.SkillsDictionary.Values.Where(x => x.Category == skills.ActiveSkill).ToList();
        characters = skills.SkillsDictionary.Values.Where(x => x.Category == skills.CharacterSkill).ToList();

        UpdateVariables();
    }

    public void UpdateVariables()
    {
        cardRaritiesAmounts = new Dictionary<RarityIds, List<int>>()
        {
            { RarityIds.COMMON, getCardsRaritiesAmounts("CommonCardsAmounts")},
            { RarityIds.RARE, getCardsRaritiesAmounts("RareCardsAmounts")},
            { RarityIds.EPIC, getCardsRaritiesAmounts("EpicCardsAmounts")},
            { RarityIds.GALACTIC, getCardsRaritiesAmounts("GalacticCardsAmounts")},
        };

        offerValueThresholdsCents = new List<int>()
        {
            0,
            SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles", "OfferM_Threshold", 100),
            SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles", "OfferL_Threshold", 200),
            SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles", "OfferXL_Threshold", 400),
            SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles", "OfferXXL_Threshold", 800),
            SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles", "OfferXXXL_Threshold", 1400)
        };

        cardRaritiesValuesCents = new Dictionary<RarityIds, int>()
        {
            { RarityIds.COMMON, SWRVE.GetPlatformSpecificResourceAttribute("ItemsValues", "CommonCard", 1)},
            { RarityIds.RARE, SWRVE.GetPlatformSpecificResourceAttribute("ItemsValues", "RareCard", 3)},
            { RarityIds.EPIC, SWRVE.GetPlatformSpecificResourceAttribute("ItemsValues", "EpicCard", 10)},
            { RarityIds.GALACTIC, SWRVE.GetPlatformSpecificResourceAttribute("ItemsValues", "GalacticCard", 50)},
        };

        offersCoinsAmounts = new Dictionary<string, int>()
        {
            { "spe_off_s_d1", SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles", "OfferS_CoinsAmount", 1000)},
            { "spe_off_m_d1", SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles", "OfferM_CoinsAmount", 2000)},
            { "spe_off_l_d1", SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles", "OfferL_CoinsAmount", 3000)},
            { "spe_off_xl_d1", SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles", "OfferXL_CoinsAmount", 4000)},
            { "spe_off_xxl_d1", SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles", "OfferXXL_CoinsAmount", 5000)},
            { "spe_off_xxxl_d1", SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles", "OfferXXXL_CoinsAmount", 6000)},
        };

    }

    private List<int> getCardsRaritiesAmounts(string parameterName)
    {
        string defaultAmounts = "5,10,15,20,25,30,35,40,45,50";

        return Array.ConvertAll(SWRVE.GetPlatformSpecificResourceAttribute("ShopCardsBundles",
            parameterName, defaultAmounts).Split(new char[] { ',' }), new Converter<string, int>(int.Parse)).ToList();
    }

    public ShopOffer GenerateCardsBundleOffer()
    {
        ShopOffer offer = chooseOffer();
        StringBuilder debugText = new StringBuilder();

        if (offer == null)
        {
            return null;
        }

        List<Skill> offerSkills = getSkillsFromOffer(offer);
        int offerValue = getOfferValue(offerSkills);
        string offerSuffix = getOfferSuffix(offerValue);

        offer.TransactionIdSuffix = offerSuffix;

        for (int i = 0; i < offer.ShopItems.Count; i++)
        {
            offer.ShopItems[i].SkillCards[0] += " " + getAmountOfSkillTokens(offerSkills[i]);
            offer.ShopItems[i].Name = offerSkills[i].Id;
        }

        ShopItem coins = ScriptableObject.CreateInstance<ShopItem>();
        coins.CoinsAmount = offersCoinsAmounts.ContainsKey(offer.TransactionIdSuffix) ? offersCoinsAmounts[offer.TransactionIdSuffix] : 1000;
        coins.CoinsAmountEncrypted = coins.CoinsAmount;

        offer.ShopItems.Add(coins);

        debugText.AppendLine("---===CARDS OFFER===---");
        debugText.AppendLine(offer.ShopItems[0].SkillCards[0]);
        debugText.AppendLine(offer.ShopItems[1].SkillCards[0]);
        debugText.AppendLine(offer.ShopItems[2].SkillCards[0]);
        debugText.AppendLine("offer value: " + offerValue);
        debugText.AppendLine("id: " + offer.TransactionIdSuffix);
        debugText.AppendLine("---=================---");

#if DEBUG_INFO
        Debug.Log(debugText);
#endif

        return offer;
    }

    public ShopOffer LoadSavedCardsBundleOffer()
    {
        ShopOffer offer = new ShopOffer();
        offer.TransactionIdSuffix = GameData.Instance.SavedCardsBundleOfferIdSuffix;
        offer.Name = GameData.Instance.SavedCardsBundleOfferName;
        offer.ShopItems = new List<ShopItem>();
        offer.ShopItems.Add(ScriptableObject.CreateInstance<ShopItem>());
        offer.ShopItems.Add(ScriptableObject.CreateInstance<ShopItem>());
        offer.ShopItems.Add(ScriptableObject.CreateInstance<ShopItem>());

        offer.ShopItems[0].SkillCards = new List<string>() { GameData.Instance.SavedCardsBundleOfferCards[0] };
        offer.ShopItems[1].SkillCards = new List<string>() { GameData.Instance.SavedCardsBundleOfferCards[1] };
        offer.ShopItems[2].SkillCards = new List<string>() { GameData.Instance.SavedCardsBundleOfferCards[2] };
        offer.ShopItems[0].Name = GameData.Instance.SavedCardsBundleOfferCards[0].Split(' ')[0];
        offer.ShopItems[1].Name = GameData.Instance.SavedCardsBundleOfferCards[1].Split(' ')[0];
        offer.ShopItems[2].Name = GameData.Instance.SavedCardsBundleOfferCards[2].Split(' ')[0];

        ShopItem coins = ScriptableObject.CreateInstance<ShopItem>();
        coins.CoinsAmount = offersCoinsAmounts.ContainsKey(offer.TransactionIdSuffix) ? offersCoinsAmounts[offer.TransactionIdSuffix] : 1000;
        coins.CoinsAmountEncrypted = coins.CoinsAmount;

        offer.ShopItems.Add(coins);

        return offer;
    }

    public void SaveCardsBundleOffer(ShopOffer offerToSave)
    {
        GameData.Instance.SavedCardsBundleOfferIdSuffix = offerToSave.TransactionIdSuffix;
        GameData.Instance.SavedCardsBundleOfferName = offerToSave.Name;
        GameData.Instance.SavedCardsBundleOfferCards = new List<string>()
        {
            offerToSave.ShopItems[0].SkillCards[0],
            offerToSave.ShopItems[1].SkillCards[0],
            offerToSave.ShopItems[2].SkillCards[0]
        };

        GameData.Instance.LastDisplayedCardsBundleOffer = offerToSave.Name;

        GameData.Instance.savePlayerData(true);
    }

    private List<Skill> getSkillsFromOffer(ShopOffer shopOffer)
    {
        List<Skill> shopOfferSkilss = new List<Skill>();
        PioneerSkills skills = GameData.Instance.getSkills();

        for (int i = 0; i < shopOffer.ShopItems.Count; i++)
        {
            shopOfferSkilss.Add(skills.SkillsDictionary[shopOffer.ShopItems[i].SkillCards[0]]);
        }

        return shopOfferSkilss;
    }

    private void generateTestCardsOffers(string args)
    {
        int offersAmount = 1;
        int.TryParse(args, out offersAmount);
        if (offersAmount == 0)
        {
            offersAmount = 1;
        }

        StringBuilder debugText = new StringBuilder();

        foreach (KeyValuePair<RarityIds, List<int>> entry in cardRaritiesAmounts)
        {
            debugText.AppendLine("Cards amounts " + entry.Key + " " + entry.Value);
        }

        foreach (KeyValuePair<RarityIds, int> entry in cardRaritiesValuesCents)
        {
            debugText.AppendLine("Cards values " + entry.Key + " " + entry.Value);
        }

        foreach (int value in offerValueThresholdsCents)
        {
            debugText.AppendLine("Offer thresholds " + value);
        }

#if DEBUG_INFO
        Debug.Log(debugText);
#endif
        for (int i = 0; i < offersAmount; i++)
        {
            GenerateCardsBundleOffer();
        }
    }

    private string getOfferSuffix(int offerValueCents)
    {
        List<string> names = new List<string>()
        {
            "spe_off_s_d1",
            "spe_off_m_d1",
            "spe_off_l_d1",
            "spe_off_xl_d1",
            "spe_off_xxl_d1",
            "spe_off_xxxl_d1"
        };

        for (int i = offerValueThresholdsCents.Count - 1; i >= 0; i--)
        {
            if (offerValueThresholdsCents[i] <= offerValueCents)
            {
                return names[i];
            }
        }

        return names[0];
    }

    private int getOfferValue(List<Skill> offerSkills)
    {
        int offerValue = 0;

        for (int i = 0; i < offerSkills.Count; i++)
        {
            RarityIds rarity = offerSkills[i].UpgradePrices;
            offerValue += getAmountOfSkillTokens(offerSkills[i]) * cardRaritiesValuesCents[rarity];
        }

        return offerValue;
    }

    private Skill getEquippedWeaponSkill()
    {
        return characters.Find(x => x.Id.Equals(GameData.Instance.getActiveWeapon().id.ToString()));
    }

    private List<Skill> getEquippedGearSkills()
    {
        EquipmentIds[] equippedGear = GameData.Instance.getActiveSkills();
        List<Skill> gearSkills = new List<Skill>();

        for (int i = 0; i < equippedGear.Length; i++)
        {
            string skillId = equippedGear[i].ToString();
            gearSkills.Add(equipment.Find(x => x.Id.Equals(skillId)));
        }

        return gearSkills;
    }

    private bool isSkillAvailable(Skill skill)
    {
        return !skill.IsLocked() && !skill.AreAllTokensFound() && !skill.IsMaxLevel()
                && skill.GetAmountOfMissingTokens() >= getAmountOfSkillTokens(skill);
    }

    private int getAmountOfSkillTokens(Skill skill)
    {
        List<int> amountsOfTokens = cardRaritiesAmounts[skill.UpgradePrices];
        int skillLevel = GameData.Instance.getSkillLevel(skill.Id);
        if (skillLevel >= amountsOfTokens.Count)
        {
            return amountsOfTokens.Last();
        }
        return amountsOfTokens[skillLevel];
    }

    private ShopOffer chooseOffer()
    {
        ShopOffer equipmentOffer = chooseEquipmentOffer();

        List<ShopOffer> availableOffers = new List<ShopOffer>();

        if (equipmentOffer != null && !wasOfferShownLastTime(equipmentOffer))
        {
            availableOffers.Add(equipmentOffer);
        }

        if (availableOffers.Count == 0)
        {
            return null;
        }

        int r = UnityEngine.Random.Range(0, availableOffers.Count);

        return availableOffers[r];
    }


    private bool wasOfferShownLastTime(ShopOffer offer)
    {
        string lastShownOffer = GameData.Instance.LastDisplayedCardsBundleOffer;
        return offer.Name.Equals(lastShownOffer);
    }

    private ShopItem skillToShopItem(Skill skill)
    {
        ShopItem item = ScriptableObject.CreateInstance<ShopItem>();
        item.SkillCards = new List<string>() { skill.Id };
        return item;
    }

    private ShopOffer chooseEquipmentOffer()
    {
        List<Skill> equippedGear = getEquippedGearSkills();
        for (int i = 0; i < equippedGear.Count; i++)
        {
            if (!isSkillAvailable(equippedGear[i]))
            {
                return null;
            }
        }

        ShopOffer offer = new ShopOffer();

        for (int i = 0; i < equippedGear.Count; i++)
        {
            offer.ShopItems.Add(skillToShopItem(equippedGear[i]));
        }

        offer.Name = "CARDS_BUNDLE_EQUIPMENT";
        return offer;
    }

}
