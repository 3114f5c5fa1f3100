/*
 * Draws a full skill card for one skill: name, rarity, level, token progress, icon, glow, rarity
 * frame and an optional amount badge. Refresh reads the skill's level and token count from
 * GameData and the token thresholds from the RaritySpecs of Skill.UpgradePrices. It then works out
 * whether the card can be upgraded and colours the progress bar to match. SetSkillNoStats and
 * SetSkillOnlyRarity are lighter modes that hide the progress parts. Any method can build the
 * frame map on demand, whether or not Awake has run yet.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillCardHandler : MonoBehaviour
{
    public Text NameText;
    public Text RarityText;
    public Text LevelText;
    public Text ProgressText;
    public Text AmountText;
    public Image Icon;
    public Image ProgressFill;
    public Image Glow;
    public Image FrameCommon;
    public Image FrameRare;
    public Image FrameEpic;
    public Image FrameLegendary;
    public Image FrameCurrency;
    public GameObject UpgradeProgress;
    public GameObject UpgradeArrow;
    

    public Skill Skill;

    /// <summary>
    /// Shown as an amount badge only when above zero; SetMultipleAmount stores it, and it appears
    /// on the next Refresh.
    /// </summary>
    private int multipleAmount;

    /// <summary>
    /// Maps each rarity to its frame image; it is built in Init and rebuilt lazily if a method runs
    /// before Awake.
    /// </summary>
    private Dictionary<RarityIds, Image> rarityFrames;

    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void OnEnable()
    {
        Refresh();
    }

    private void Init()
    {
        rarityFrames = new Dictionary<RarityIds, Image>
        {
            {RarityIds.COMMON, FrameCommon},
            {RarityIds.RARE, FrameRare},
            {RarityIds.EPIC, FrameEpic},
            {RarityIds.GALACTIC, FrameLegendary}
        };
    }
    
    /// <summary>
    /// Refreshes only on a real change; passing the current skill again is ignored.
    /// </summary>
    public void setSkill(Skill skill)
    {
        if (Skill != skill)
        {
            this.Skill = skill;
            Refresh();
        }
    }

    /// <summary>
    /// Hides the parent of ProgressFill, so the whole progress bar goes, not just the fill.
    /// </summary>
    public void ShowIconOnly()
    {
        ProgressFill.transform.parent.gameObject.SetActive(false);
        NameText.gameObject.SetActive(false);
        RarityText.gameObject.SetActive(false);
        LevelText.gameObject.SetActive(false);
        ProgressText.gameObject.SetActive(false);
    }

    public void SetIconScale(Vector3 scale)
    {
        Icon.transform.localScale = scale;
    }

    public void Refresh()
    {
        // No skill means nothing to draw; the card keeps its previous contents.
        if (!Skill)
        {
            return;
        }

        RaritySpecs rarity = ListConfig<RaritySpecs, RarityIds>.getSpecs(Skill.UpgradePrices);
        
        int skillLevel = GameData.Instance.getSkillLevel(Skill.Id);
        // Stored levels are zero-based, so a skill with Levels = 5 tops out at stored level 4.
        int maxLevel = Skill.Levels - 1;
        int skillTokens = GameData.Instance.getTokenCount(Skill.Id);
        int requiredTokens = rarity.getRequiredTokensAtLevel(skillLevel);

        int currentTokens = skillTokens;
        int maximumTokens = requiredTokens;

        // For example, 12 tokens against 10 required at level 2 of max 4 gives true; at level 4 it
        // is false whatever the tokens.
        bool canCardBeUpgraded = (skillTokens >= requiredTokens && skillLevel < maxLevel);

        ProgressFill.fillAmount = (float) currentTokens / (float) maximumTokens;

        NameText.text = Skill.GetName();
        RarityText.text = Skill.GetRarity();
        // Adds one to the zero-based level, so stored level 0 shows as level 1.
        LevelText.text = Localizer.text("LEVEL_PREFIX") + " " + (skillLevel + 1);
        ProgressText.text = "" + currentTokens + " / " + maximumTokens;
        RarityText.color = rarity.MediumColour;
        

        Icon.sprite = Skill.Icon;

        // At max level this overrides the fill and text set above with a full bar and the MAX
        // label.
        if(skillLevel == maxLevel)
        {
            ProgressFill.fillAmount = 1;
            ProgressText.text = Localizer.text("VALUE_MAX");
        }

        UpgradeArrow.gameObject.SetActive(canCardBeUpgraded);

        // Green when an upgrade is possible, blue otherwise.
        ProgressFill.color = canCardBeUpgraded ? new Color(0.2f, 0.67f, 0.06f) : new Color(0.1f, 0.5f, 0.8f);

        // Only EPIC and GALACTIC cards glow.
        Glow.gameObject.SetActive(rarity.id == RarityIds.EPIC || rarity.id == RarityIds.GALACTIC);
        Glow.color = rarity.LightColour;

        if (rarityFrames == null)
        {
            Init();
        }
        
        foreach (KeyValuePair<RarityIds, Image> kvp in rarityFrames)
        {
            kvp.Value.gameObject.SetActive(kvp.Key == Skill.UpgradePrices);
        }

        // For example, multipleAmount 3 sets the rich text "x <size=50>3</size>"; 0 or less hides
        // the badge.
        bool amountIsOne = multipleAmount > 0;
        AmountText.gameObject.SetActive(amountIsOne);
        
        if (amountIsOne)
        {
            AmountText.text = "x <size=50>" + multipleAmount + "</size>";
        }
    }

    /// <summary>
    /// Forces the full-bar MAX look without touching the rest of the card; a later Refresh
    /// overwrites it.
    /// </summary>
    public void DisplayMaxAmount()
    {
        ProgressFill.fillAmount = 1;
        ProgressText.text = Localizer.text("VALUE_MAX");
        ProgressFill.color = new Color(0.1f, 0.5f, 0.8f);
        UpgradeArrow.gameObject.SetActive(false);
    }

    public void SetMultipleAmount(int amount)
    {
        this.multipleAmount = amount;
    }

    /// <summary>
    /// Sets the skill without going through Refresh, so level and token data are never read; it
    /// shows identity and rarity only and hides progress, amount and upgrade parts.
    /// </summary>
    public void SetSkillNoStats(Skill skill)
    {
        Skill = skill;
        RaritySpecs rarity = ListConfig<RaritySpecs, RarityIds>.getSpecs(Skill.UpgradePrices);

        NameText.text = Skill.GetName();
        RarityText.text = Skill.GetRarity();
        RarityText.color = rarity.MediumColour;

        Icon.sprite = Skill.Icon;

        Glow.gameObject.SetActive(rarity.id == RarityIds.EPIC || rarity.id == RarityIds.GALACTIC);
        Glow.color = rarity.LightColour;

        LevelText.gameObject.SetActive(false);
        ProgressText.gameObject.SetActive(false);
        AmountText.gameObject.SetActive(false);
        ProgressFill.gameObject.SetActive(false);

        UpgradeArrow.SetActive(false);
        UpgradeProgress.SetActive(false);

        if (rarityFrames == null)
        {
            Init();
        }

        foreach (KeyValuePair<RarityIds, Image> kvp in rarityFrames)
        {
            kvp.Value.gameObject.SetActive(kvp.Key == Skill.UpgradePrices);
        }
    }

    /// <summary>
    /// Shows only the frame for the given rarity and hides every other element; the Skill field is
    /// left untouched.
    /// </summary>
    public void SetSkillOnlyRarity(RaritySpecs rarity)
    {
        Icon.gameObject.SetActive(false);
        NameText.gameObject.SetActive(false);
        RarityText.gameObject.SetActive(false);
        LevelText.gameObject.SetActive(false);
        ProgressText.gameObject.SetActive(false);
        AmountText.gameObject.SetActive(false);
        ProgressFill.gameObject.SetActive(false);
        Glow.gameObject.SetActive(false);
        UpgradeArrow.SetActive(false);
        UpgradeProgress.SetActive(false);

        if (rarityFrames == null)
        {
            Init();
        }

        foreach (KeyValuePair<RarityIds, Image> kvp in rarityFrames)
        {
            kvp.Value.gameObject.SetActive(kvp.Key == rarity.id);
        }
    }
}
