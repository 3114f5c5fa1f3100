/*
 * Fills a shop offer panel's header and description lines from a ShopOffer. For a regular offer,
 * each description line shows one shop item; with CanMergSameItems, items that share a Name are
 * summed and shown once, in the order they first appear. When a remote feature flag is on and the
 * offer's TransactionIdSuffix is "spe_off_s", a strike-through line shows 80% of each numeric
 * line. A character-only offer instead shows the character skill's name and turns on the damage
 * and health stat handlers. The permanent-disable flag is only stored and returned here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class Shop3DOfferUIHandler : MonoBehaviour 
{
    public bool CanMergSameItems;
    public Text HeaderText;
    public Text[] DescriptionTexts;
    public Text[] DescriptionTextsStrikeThrough;
    [HeaderAttribute("Character Only Offer Additional References")]
    public SkillUpgradeStatsHandler DamageSkillUpgradeStatsHandlerRef;
    public SkillUpgradeStatsHandler HealthSkillUpgradeStatsHandlerRef;
    private bool offerPermDisableStatus = false;
    public bool isTry = false;


    public void SetDisplayedOffer(ShopOffer displayedOffer)
    {
        if(isTry)
            HeaderText.text = Localizer.text("TRIAL");
        else
            HeaderText.text = Localizer.text(displayedOffer.Name);

        var itemsCounts = new Dictionary<string, int>();
        var itemsIndexes = new List<int>();
        if(CanMergSameItems)
        {
            for(int i = 0; i < displayedOffer.ShopItems.Count; i++)
            {
                if(itemsCounts.ContainsKey(displayedOffer.ShopItems[i].Name))
                {
                    itemsCounts[displayedOffer.ShopItems[i].Name] += displayedOffer.ShopItems[i].GetAmount();
                }
                else
                {
                    itemsCounts.Add(displayedOffer.ShopItems[i].Name, displayedOffer.ShopItems[i].GetAmount());
                    itemsIndexes.Add(i);
                }
            }
        }
        var showStrikeThroughOnOffer = false;
        if (SWRVE.GetResourceAttribute("Features", "ShopPromoBadges", false)  && displayedOffer.TransactionIdSuffix.Equals("spe_off_s"))
            showStrikeThroughOnOffer = true;
        if (DamageSkillUpgradeStatsHandlerRef)
            DamageSkillUpgradeStatsHandlerRef.gameObject.SetActive(false);
        if (HealthSkillUpgradeStatsHandlerRef)
            HealthSkillUpgradeStatsHandlerRef.gameObject.SetActive(false);
        if(!displayedOffer.isCharacterOnlyOffer)
        {
            for(int i = 0; i < DescriptionTexts.Length; i++)
            {
                // Without merging, line i is shown only if the offer has an item i; with merging,
                // only if there is an i-th distinct name.
                var isItemActive = i < displayedOffer.ShopItems.Count;
                if(CanMergSameItems)
                {
                    isItemActive = i < itemsIndexes.Count;
                }
                if(DescriptionTexts[i] != null)
                    DescriptionTexts[i].gameObject.SetActive(isItemActive);
                // When strike-through texts exist, they are indexed alongside DescriptionTexts, so
                // there must be at least as many of them; all start hidden and are shown only by
                // SetStrikeThroughElement.
                if (DescriptionTextsStrikeThrough.Length > 0)
                    if(DescriptionTextsStrikeThrough[i] != null)
                        DescriptionTextsStrikeThrough[i].gameObject.SetActive(false);
                if(isItemActive)
                {
                    // This index is valid in both modes, because the number of distinct names is
                    // never larger than ShopItems.Count.
                    ShopItem shopItem = displayedOffer.ShopItems[i];
                    if(CanMergSameItems)
                    {
                        shopItem = displayedOffer.ShopItems[itemsIndexes[i]];

                        if(DescriptionTexts[i] != null)
                            DescriptionTexts[i].text = shopItem.GetLocalizedDescriptionFixedAmount(itemsCounts[shopItem.Name]).Replace("\\N", "\n");

                        // Chest items never get a strike-through amount.
                        if(showStrikeThroughOnOffer && shopItem.Chest == null)
                        SetStrikeThroughElement(displayedOffer, i, shopItem.GetLocalizedDescriptionFixedAmount(itemsCounts[shopItem.Name]).Replace("\\N", "\n"));
                    }
                    else
                    {
                        if(DescriptionTexts[i] != null)
                            DescriptionTexts[i].text = displayedOffer.ShopItems[i].GetLocalizedDescription().Replace("\\N", "\n");

                        if(showStrikeThroughOnOffer && shopItem.Chest == null)
                            SetStrikeThroughElement(displayedOffer, i, displayedOffer.ShopItems[i].GetLocalizedDescription().Replace("\\N", "\n"));
                    }
                    // Child 0 of each description text is its currency icon image.
                    var hasCurrencyIcon = shopItem.CurrencyIcon != null;
                    if(DescriptionTexts[i] != null)
                    {
                        DescriptionTexts[i].transform.GetChild(0).gameObject.SetActive(hasCurrencyIcon);
                        // With an icon, the text shifts 10 units left and the ContentSizeFitter
                        // sizes it; without one, the fitter is off and the width is fixed at 750.
                        DescriptionTexts[i].transform.localPosition = new Vector3(hasCurrencyIcon  ? -10f : 0, DescriptionTexts[i].transform.localPosition.y, DescriptionTexts[i].transform.localPosition.z);
                        DescriptionTexts[i].GetComponent<ContentSizeFitter>().enabled = hasCurrencyIcon;
                        if(hasCurrencyIcon)
                            DescriptionTexts[i].transform.GetChild(0).GetComponent<Image>().sprite = shopItem.CurrencyIcon;
                        else
                        {
                            var rect = DescriptionTexts[i].GetComponent<RectTransform>();
                            rect.sizeDelta = new Vector2(750, rect.sizeDelta.y);
                        }
                    }
                }
            }
        }
        else
        {
            // Relies on the first item having a character id and on DescriptionTexts having at
            // least three entries.
            var CurrentCharacter = ListConfig<CharacterSpecs, CharacterIds>.getSpecs(displayedOffer.ShopItems[0].CharacterIds[0]);
			var PioneerSkillsData = GameData.Instance.getSkills ();
			float DamageValue = CurrentCharacter.CharacterSkill.GetSkillValue (PioneerSkillsData.WeaponDamage, 0);
			float DamagePlayerStatMultiplier = PioneerSkillsData.WeaponDamage.DisplayedValueMultiplier;
			float HealthValue = CurrentCharacter.CharacterSkill.GetSkillValue (PioneerSkillsData.IncreasedHealthUpgrade, 0);
            DescriptionTexts[0].text = "<color=#FFFFFF>" + CurrentCharacter.CharacterSkill.GetName() + "</color>";
            DescriptionTexts[1].gameObject.SetActive(false);
            DescriptionTexts[2].gameObject.SetActive(false);
            if (DamageSkillUpgradeStatsHandlerRef)
            {
                DamageSkillUpgradeStatsHandlerRef.gameObject.SetActive(true);
                DamageSkillUpgradeStatsHandlerRef.SetSkillUpgrade(CurrentCharacter.CharacterSkill, PioneerSkillsData.WeaponDamage);
            }
            if (HealthSkillUpgradeStatsHandlerRef)
            {
                HealthSkillUpgradeStatsHandlerRef.gameObject.SetActive(true);
                HealthSkillUpgradeStatsHandlerRef.SetSkillUpgrade(CurrentCharacter.CharacterSkill, PioneerSkillsData.IncreasedHealthUpgrade);
            }

            for (int i = 0; i < DescriptionTextsStrikeThrough.Length; i++)
                DescriptionTextsStrikeThrough[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Strikes through a reduced amount only when the whole text is an integer; for example "250"
    /// gives 200, and "7" gives 5.6, truncated to 5. Text that is not a number leaves the element
    /// hidden.
    /// </summary>
    public void SetStrikeThroughElement(ShopOffer displayedOffer, int index, string itemValue)
    {
        int parsedValue = 0;
        float mod = 0.8f;
        // Parses itemValue, so merged lines strike through the merged amount shown on that line.
        if (int.TryParse(itemValue, out parsedValue))
        {
            DescriptionTextsStrikeThrough[index].text = ((int)(parsedValue*mod)).ToString();
            DescriptionTextsStrikeThrough[index].gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Only stored here; this class never reads it itself.
    /// </summary>
    public void SetOfferPermDisableStatus(bool permDisableStatus)
    {
        offerPermDisableStatus = permDisableStatus;
    }

    public bool GetOfferPermDisableStatus()
    {
        return offerPermDisableStatus;
    }
}
