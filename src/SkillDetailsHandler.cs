/*
 * Runs the skill detail panel: a card instance of the selected skill, its per-upgrade stat rows,
 * the upgrade button and cost, and the XP preview in the top bar. SetSkill must be called before
 * Refresh or the upgrade path, because they read selectedSkill. On upgrade the handler removes
 * tokens, raises the level and spends coins. It then sends analytics, animates and grants XP, and
 * saves player data. The top bar's upgraded-XP preview is set from Refresh and cleared on skill
 * change and on disable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillDetailsHandler : MonoBehaviour
{
    public GameObject SkillCardContainer;
    public GameObject SkillCardPrefab;

    public List<SkillUpgradeStatsHandler> SkillUpgradeStats;

    public Text UpgradeButtonText;
    public Text UpgradeCostText;
    public GameObject UpgradeCostContainer;
    public DisableableButton UpgradeButton;
    public Text FindMoreCardsText;

    public SkillsPanelHandler SkillsPanelHandler;

    public HelpBoxHandler HelpBoxHandler;
    public Text HelpBoxText;
    
    private SkillCardHandler skillCard;

    private Skill selectedSkill;

    /// <summary>
    /// XP granted by the last upgrade, kept so sendEventSkillsUpgrade can report it.
    /// </summary>
    private int xpGainForSkillUpgrade = 0;

    /// <summary>
    /// The card is created once per panel and reused for every selected skill.
    /// </summary>
    private void Awake()
    {
        GameObject skillCardInstance = Instantiate(SkillCardPrefab, SkillCardContainer.transform, false);
        skillCard = skillCardInstance.GetComponent<SkillCardHandler>();
    }

    public void SetSkill(Skill skill)
    {
        // The top bar XP preview is reset only on a real skill change, but Refresh runs every time
        // so the data is current.
        if (selectedSkill != skill)
        {
            selectedSkill = skill;
            skillCard.setSkill(skill);
            GameData.Instance.setTopBarUpgradedXp(0);
        }

        Refresh();
    }

    public void Refresh()
    {
        RaritySpecs rarity = ListConfig<RaritySpecs, RarityIds>.getSpecs(selectedSkill.UpgradePrices);
        
        int skillLevel = GameData.Instance.getSkillLevel(selectedSkill.Id);
        int currentUpgradeCost = rarity.getPriceAtLevel(skillLevel);
        int currentUpgradeXp = rarity.getXpGain(GameData.Instance.getSkillLevel(selectedSkill.Id));

        bool isMaxLevel = selectedSkill.IsMaxLevel();
        bool isLocked = selectedSkill.IsLocked();
        bool upgradeCondition = selectedSkill.CanSkillBeUpgraded();
        
        List<SkillUpgrade> skillUpgrades = selectedSkill.GetSkillUpgrades();

        // Shows one stat row per upgrade the skill has; rows beyond that count are hidden, and
        // extra upgrades beyond the row count are not shown.
        for (int i = 0; i < SkillUpgradeStats.Count; i++)
        {
            SkillUpgradeStats[i].gameObject.SetActive(skillUpgrades.Count > i);
            if (skillUpgrades.Count > i)
            {
                // Bonus previews appear only when an upgrade is actually available and the skill
                // is unlocked.
                SkillUpgradeStats[i].DisplayUpgradeBonuses = upgradeCondition && !isLocked;
                SkillUpgradeStats[i].SetSkillUpgrade(selectedSkill, skillUpgrades[i].UpgradeType);
            }
        }
        
        skillCard.Refresh();

        // The hint to find more cards shows only for an unlocked skill below max level that can't
        // be upgraded yet.
        FindMoreCardsText.gameObject.SetActive(!isLocked && !upgradeCondition && !isMaxLevel);

        UpgradeButton.gameObject.SetActive(upgradeCondition);

        // At max level the button text and cost keep their previous values.
        if (!isMaxLevel)
        {
            UpgradeButtonText.text = Localizer.text("BUTTON_UPGRADE");
            UpgradeCostText.text = currentUpgradeCost.ToString();
        }

        // Previews the XP this upgrade would give in the top bar, or clears it when no upgrade is
        // possible.
        if (upgradeCondition)
        {
            GameData.Instance.setTopBarUpgradedXp(currentUpgradeXp);
        }
        else
        {
            GameData.Instance.setTopBarUpgradedXp(0);
        }
    }

    public void UpgradeButtonClicked()
    {
        upgradeSkill();
    }

    /// <summary>
    /// GameData may already be gone, for example when the scene is torn down, so it is checked
    /// before clearing the preview.
    /// </summary>
    private void OnDisable()
    {
        if(GameData.Instance != null)
        {
            GameData.Instance.setTopBarUpgradedXp(0);
        }
    }

    /// <summary>
    /// Costs are read before the level changes, so tokens and coins come from the current level's
    /// price.
    /// </summary>
    private void upgradeSkill()
    {
        RaritySpecs rarity = ListConfig<RaritySpecs, RarityIds>.getSpecs(selectedSkill.UpgradePrices);
        int skillLevel = GameData.Instance.getSkillLevel(selectedSkill.Id);
        int upgradeCost = rarity.getPriceAtLevel(skillLevel);

        // If coins fall short, nothing changes and only the shortfall is reported.
        if(upgradeCost <= GameData.Instance.getCoins())
        {
            // Removes the tokens needed at the current level, for example 10 at level 2, before
            // the level rises to 3.
            GameData.Instance.addTokens(selectedSkill.Id, -rarity.getRequiredTokensAtLevel(skillLevel));
            GameData.Instance.increaseSkillLevel(selectedSkill.Id);
            GameData.Instance.spendCoins(upgradeCost);
            // The level has already risen, so subtracting 1 takes the XP value of the level just
            // upgraded from.
            xpGainForSkillUpgrade = rarity != null ? rarity.getXpGain(GameData.Instance.getSkillLevel(selectedSkill.Id) - 1) : 0;
            // Must run after increaseSkillLevel, since the event reads the new level and subtracts
            // 1 for the spent amounts.
            sendEventSkillsUpgrade();
            GameData.Instance.SendSkillStatusEvent();

            SWRVE.SendPurchase(selectedSkill.name + "_" + selectedSkill.Id, "SC", upgradeCost, 1);
            
            // Play upgraded sound and animation
            if (rarity != null)
            {
                string rarityString = selectedSkill.GetRarity();
                XpToTopbarTransportHandler xpTopBarComponent = SkillsPanelHandler.TopBarHandler.GetComponent<XpToTopbarTransportHandler>();
                // The animation starts from the player's level and XP before addXp runs on the
                // next line, so the call order matters.
                xpTopBarComponent.AnimateXp(xpGainForSkillUpgrade, GameData.Instance.getPlayerLevel(), GameData.Instance.getPlayerXp());

                GameData.Instance.addXp(xpGainForSkillUpgrade);
                
                AudioManager.Instance.playSound(SoundIds.SOUND_UI_SKILL_OR_WEAPON_UPG);

                // Upgrading with events unlocked marks both live-events tutorial flags as
                // completed.
                if (!GameData.Instance.tutorialLiveEventsCompleted && !GameData.Instance.tutorialLiveEventsPart1Completed)
                {
                    if (GameData.Instance.AreEventsUnlocked())
                    {
                        GameData.Instance.tutorialLiveEventsCompleted = true;
                        GameData.Instance.tutorialLiveEventsPart1Completed = true;
                    }
                }
            }
            SkillsPanelHandler.refresh();

            // Play fireworks effect
            GameObject particlePrefab = Instantiate(Resources.Load("Effects/Particles/VFX_UI_Fireworks") as GameObject, gameObject.transform);
            // Places the effect at the upgrade button's local x and y, with z -150 pushing it in
            // front along the z axis.
            particlePrefab.transform.localPosition = new Vector3(UpgradeButton.transform.localPosition.x, UpgradeButton.transform.localPosition.y, -150);
            
            ParticleSystem particleSystem = particlePrefab.GetComponent<ParticleSystem>();
            // The system is stopped so the new seed takes effect before it plays, giving each
            // burst a different pattern.
            particleSystem.Stop();
            particleSystem.useAutoRandomSeed = false;
            particleSystem.randomSeed = (uint) Random.Range(0, int.MaxValue);
            particleSystem.Play();

            // Saves once, after every change from this upgrade is applied.
            GameData.Instance.savePlayerData(true);
        }
        else
        {
            // Passes the missing amount; for example, a cost of 500 with 320 coins reports 180.
            GameData.Instance.notEnoughCoinsForPurchase(upgradeCost-GameData.Instance.getCoins());
        }
    }

    private void sendEventSkillsUpgrade()
    {
        // Called after the level increase, so this is the new level and skillLevel - 1 is the
        // level that was paid for.
        int skillLevel = GameData.Instance.getSkillLevel(selectedSkill.Id);
        RaritySpecs rarity = ListConfig<RaritySpecs, RarityIds>.getSpecs(selectedSkill.UpgradePrices);
        int tokensSpent = rarity.getRequiredTokensAtLevel(skillLevel - 1);

        // Generate payload
        var eventBuilder = new SWRVE.EventBuilder();
        eventBuilder.AddParam("type", selectedSkill.Id);

        // Only character skills carry a characterName parameter.
        if (selectedSkill.Category == GameData.Instance.getSkills().CharacterSkill)
        {
            eventBuilder.AddParam("characterName", selectedSkill.name);
        }

        eventBuilder.AddParam("skillLevel", GameData.Instance.getSkillLevel(selectedSkill.Id));
        eventBuilder.AddParam("tokensSpent", tokensSpent);
        eventBuilder.AddParam("coinsSpent", ListConfig<RaritySpecs, RarityIds>.getSpecs(selectedSkill.UpgradePrices).getPriceAtLevel(GameData.Instance.getSkillLevel(selectedSkill.Id) - 1));
        eventBuilder.AddParam("topMission", GameData.Instance.getHighestCompletedLevel() + 1);
        eventBuilder.AddParam("receivedXP", xpGainForSkillUpgrade);

        // Send event
        if (selectedSkill.Category == GameData.Instance.getSkills().CharacterSkill)
        {
            SWRVE.SendEvent("characters.upgrade", eventBuilder);
        }
        else if (selectedSkill.Category == GameData.Instance.getSkills().ActiveSkill)
        {
            SWRVE.SendEvent("gear.upgrade", eventBuilder);
        }

        // Update user attributes
        SWRVE.SendUserAttributes();
    }

    public void DisplayHelpBox()
    {
        HelpBoxText.text = selectedSkill.GetDescription();
        HelpBoxHandler.gameObject.SetActive(true);
        HelpBoxHandler.Show();
    }
}
