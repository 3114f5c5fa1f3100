/*
 * Defines the kinds of reward a player can receive, each as a serializable subclass of one
 * abstract base that supplies an icon, an icon scale, a display name, a suffix icon, hint text, a
 * hint action, an Awake step and Claim. Currency rewards copy their inspector amount into an
 * ObscuredInt in Awake, and from then on they claim and display only that copy, so Awake has to
 * run before Claim or GetName. A skill reward can wrap an AlternateReward and pass its display and
 * claim calls to it when the skill was bought before unlocking. A chest reward opens the shop's
 * chest panel with just its chest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;

/// <summary>
/// Callers treat every reward alike through these members; Awake prepares the reward's internal
/// state and Claim grants it.
/// </summary>
public abstract class PlayerReward
{
    public abstract Sprite GetIcon();
    public abstract float GetIconScale();
    public abstract void Claim();
    public abstract string GetName();
    public abstract Sprite GetTextSuffixIcon();
    public abstract string GetHintDescription();
    public abstract void FollowHint();
    public abstract void Awake();
}

[Serializable]
public class PlayerRewardHC : PlayerReward
{
    /// <summary>
    /// Set in the inspector and read only by Awake; changing it later has no effect on Claim or
    /// GetName until Awake runs again.
    /// </summary>
    public int HCAmount;
    /// <summary>
    /// Hidden copy filled from HCAmount in Awake; Claim and GetName read only this field, so before
    /// Awake they do not see HCAmount.
    /// </summary>
    [HideInInspector]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt EncryptedHCAmount;
    public Sprite Icon;
    public override void Awake()
    {
        EncryptedHCAmount = HCAmount;
    }
    public override Sprite GetIcon()
    {
        return Icon;
    }
    public override float GetIconScale()
    {
        return 1f;
    }
    public override void Claim()
    {
        // "RANKS" is passed to addGems as its second argument alongside the amount.
        GameData.Instance.addGems(EncryptedHCAmount, "RANKS");
    }
    public override string GetName()
    {
        return EncryptedHCAmount.ToString();
    }
    public override Sprite GetTextSuffixIcon()
    {
        // Loads the sprite from Resources on every call rather than keeping it.
        return Resources.Load<Sprite>("Textures/hc");
    }

    public override string GetHintDescription()
    {
        return "";
    }

    public override void FollowHint()
    {

    }
}

[Serializable]
public class PlayerRewardUnlockEvents : PlayerReward
{
    public Sprite Icon;
    public override void Awake()
    {
        
    }
    public override Sprite GetIcon()
    {
        return Icon;
    }
    public override float GetIconScale()
    {
        // Drawn at 80% of the size used by the currency and chest rewards.
        return 0.8f;
    }
    public override void Claim()
    {
        
    }
    public override string GetName()
    {
        return Localizer.text("LIVE_EVENTS");
    }
    public override Sprite GetTextSuffixIcon()
    {
        return null;
    }


    public override string GetHintDescription()
    {
        return "";
    }

    public override void FollowHint()
    {

    }
}


[Serializable]
public class PlayerRewardSC : PlayerReward
{
    /// <summary>
    /// Inspector value, read only by Awake to fill EncryptedSCAmount, which Claim and GetName use.
    /// </summary>
    public int SCAmount;
    [HideInInspector]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt EncryptedSCAmount;
    public Sprite Icon;
    public override void Awake()
    {
        EncryptedSCAmount = SCAmount;
    }
    public override Sprite GetIcon()
    {
        return Icon;
    }
    public override float GetIconScale()
    {
        return 1f;
    }
    public override void Claim()
    {
        GameData.Instance.addCoins(EncryptedSCAmount, "RANKS");
    }
    public override string GetName()
    {
        return EncryptedSCAmount.ToString();
    }
    public override Sprite GetTextSuffixIcon()
    {
        return Resources.Load<Sprite>("Textures/ResultsMenu/coin");
    }

    public override string GetHintDescription()
    {
        return "";
    }

    public override void FollowHint()
    {

    }
}

/// <summary>
/// Grants a skill, or stands in for AlternateReward once the skill counts as bought before unlock.
/// </summary>
[Serializable]
public class PlayerRewardSkill : PlayerReward
{
    public Skill Skill;
    public PlayerReward AlternateReward;

    public override void Awake()
    {
        if(AlternateReward != null)
        {
            // Prepares the alternate reward even when the skill is shown, so its amount is already
            // in place if the condition later switches the reward to it.
            AlternateReward?.Awake();
        }
    }

    public override Sprite GetIcon()
    {
        if(shouldShowAlternateReward())
        {
            return AlternateReward.GetIcon();
        }
        else
        {
            return Skill.Icon;
        }
    }
    public override float GetIconScale()
    {
        if(shouldShowAlternateReward())
        {
            return AlternateReward.GetIconScale();
        }
        else
        {
            return Skill.Category.IconScale;
        }
    }
    public override void Claim()
    {
        if(shouldShowAlternateReward())
        {
            AlternateReward.Claim();
        }
        else
        {
            // The skill id is recorded and the player data saved before any UI is shown.
            GameData.Instance.AddBoughtSkillId(Skill.Id);
            GameData.Instance.savePlayerData();
            // The panel gets the skill before it is activated, so anything it runs on enable
            // already has the skill.
            Deeplink.Instance.contentUnlockedPanelHandler.SetSkill(Skill);
            Deeplink.Instance.contentUnlockedPanelHandler.gameObject.SetActive(true);
            AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);
        }
    }
    public override string GetName()
    {
        if(shouldShowAlternateReward())
        {
            return AlternateReward.GetName();
        }
        else
        {
            return Skill.GetName();
        }
    }
    public override Sprite GetTextSuffixIcon()
    {
        if(shouldShowAlternateReward())
        {
            return AlternateReward.GetTextSuffixIcon();
        }
        else
        {
            return null;
        }
    }

    public override string GetHintDescription()
    {
        if(shouldShowAlternateReward())
        {
            return AlternateReward.GetHintDescription();
        }
        else
        {
            // The hint puts the category name in 36-point rich text, then a blank line, then the
            // skill description.
            return "<size=36>" + Skill.Category.GetCategoryName() + "</size>" + "\n\n" + Skill.GetDescription();
        }
    }

    public override void FollowHint()
    {
        if(shouldShowAlternateReward())
        {
            AlternateReward.FollowHint();
        }
        else
        {
			PioneerSkills PioneerSkillsData = GameData.Instance.getSkills ();
        }
    }

    public bool shouldShowAlternateReward()
    {
        // Both conditions are needed: with no AlternateReward the skill is always shown, even if
        // it was bought before unlock.
        return AlternateReward != null && Skill.IsBoughtBeforeUnlock();
    }
}

[Serializable]
public class PlayerRewardChest : PlayerReward
{
    public TokenCurrencyChest Chest;
    public override void Awake()
    {
        
    }
    public override Sprite GetIcon()
    {
        return Chest.ChestIcon;
    }
    public override float GetIconScale()
    {
        return 1f;
    }
    public override void Claim()
    {
        var ChestOpeningPanel = ShopManager.Instance.ChestOpeningPanel;
        // The panel's chest list is replaced by a one-item list holding this chest before the
        // panel is activated.
        ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest> { Chest };
        ChestOpeningPanel.gameObject.SetActive(true);
    }
    public override string GetName()
    {
        return Localizer.text(Chest.ChestName);
    }
    public override Sprite GetTextSuffixIcon()
    {
        return null;
    }


    public override string GetHintDescription()
    {
        return "";
    }

    public override void FollowHint()
    {

    }
}
