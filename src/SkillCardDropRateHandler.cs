/*
 * Shows one skill card preview for either a skill or a bare rarity, with extra text lines for drop
 * frequency. The public flags choose which parts appear. Refresh works out the rarity, shows the
 * frame that matches it, and tints the rarity and frequency texts with that rarity's MediumColour.
 * OnEnable and SetSkill both call Refresh. The frequency and additional texts get their content
 * from outside through their setters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillCardDropRateHandler : MonoBehaviour
{
    [Header("References")]
    public Image FrameCommon;
    public Image FrameRare;
    public Image FrameEpic;
    public Image FrameLegendary;
    public Image Icon;
    public Image LockIcon;
    public Text FrequencyTextRef;
    public Text RarityTextRef;
    public Text AdditionalTextRef;
    [Header("Settings")]
    public bool IconVisible;
    public bool FrequencyTextVisible;
    public bool RarityTextVisible;
    public bool AdditionalTextVisible;
    
    public RarityIds Rarity;
    public Skill Skill;
    
    /// <summary>
    /// Filled the first time Refresh runs, not in a field initializer, because the serialized frame
    /// references are then known to be assigned; Refresh rebuilds it only while it is empty.
    /// </summary>
    private Dictionary<RarityIds, Image> _rarityFrames = new Dictionary<RarityIds, Image>();

    private void OnEnable()
    {
        Refresh();
    }

    public void SetSkill(Skill skill)
    {
        // Refresh runs only when the skill actually changes, so calling this again with the same
        // skill does nothing.
        if (this.Skill != skill)
        {
            this.Skill = skill;
            Refresh();
        }
    }

    public void SetFrequencyText(string text)
    {
        FrequencyTextRef.text = text;
    }

    public void SetAdditionalText(string text)
    {
        AdditionalTextRef.text = text;
    }
    
    /// <summary>
    /// May be called from OnEnable before anything else, so it builds the frame map itself if
    /// needed.
    /// </summary>
    public void Refresh()
    {
        if(_rarityFrames.Count == 0)
            _rarityFrames = new Dictionary<RarityIds, Image>{
                {RarityIds.COMMON, FrameCommon},
                {RarityIds.RARE, FrameRare},
                {RarityIds.EPIC, FrameEpic},
                {RarityIds.GALACTIC, FrameLegendary}
            };

        // Skill.UpgradePrices holds a RarityIds value; the Rarity field is used only when no skill
        // is assigned.
        RarityIds rarity =  Skill != null ? Skill.UpgradePrices : Rarity;
        
        // Shows exactly the frame whose key matches the rarity; a rarity with no key in the map
        // leaves every frame hidden.
        foreach (KeyValuePair<RarityIds, Image> kvp in _rarityFrames)
        {
            kvp.Value.gameObject.SetActive(kvp.Key == rarity);
        }

        RaritySpecs rarityColors = Skill != null ? ListConfig<RaritySpecs, RarityIds>.getSpecs(Skill.UpgradePrices) : ListConfig<RaritySpecs, RarityIds>.getSpecs(Rarity);

        // Each optional element is hidden first and shown again only if its flag allows, so
        // turning a flag off takes effect on the next Refresh.
        Icon.gameObject.SetActive(false);
        if (IconVisible && Skill != null)
        {
            Icon.gameObject.SetActive(true);
            Icon.sprite = Skill.Icon;
        }
        
        RarityTextRef.gameObject.SetActive(false);
        if (RarityTextVisible)
        {
            RarityTextRef.gameObject.SetActive(true);
            RarityTextRef.text = ListConfig<RaritySpecs, RarityIds>.getSpecs(rarity).getRarityString();
            RarityTextRef.color = rarityColors.MediumColour;
        }
        
        FrequencyTextRef.gameObject.SetActive(false);
        if (FrequencyTextVisible)
        {
            FrequencyTextRef.gameObject.SetActive(true);
            // Only the colour is set here; the text itself comes from SetFrequencyText.
            FrequencyTextRef.color = rarityColors.MediumColour;
        }
        
        AdditionalTextRef.gameObject.SetActive(false);
        if (AdditionalTextVisible)
        {
            AdditionalTextRef.gameObject.SetActive(true);
        }

        // With no skill, the lock icon keeps whatever active state it already had.
        if (Skill != null)
        {
            LockIcon.gameObject.SetActive(Skill != null && Skill.IsLocked());
        }
    }
}
