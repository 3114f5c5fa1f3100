/*
 * Keeps a badge showing how many skills in the chosen categories can be upgraded now. The count
 * needs shop subscription data, so if ShopManager is not ready a coroutine polls every 0.05
 * seconds until it is. The coroutine is stopped before each restart and on disable, so at most one
 * runs at a time. Start and OnEnable both trigger an update.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class SkillsNotificationHandler : MonoBehaviour
{
    public Text SkillsCountText;
    public GameObject NotificationObject;
    public List<SkillCategory> skillCategory;

    /// <summary>
    /// Handle to the pending wait, kept so it can be stopped; null when none is running.
    /// </summary>
    private Coroutine delayedUpdateCoroutine;

    private void Awake()
    {
        NotificationObject.SetActive(false);
    }

    public void Start()
    {
        // OnEnable already ran before Start on first activation, so stopping first avoids two
        // waiting coroutines.
        stopOldCoroutineIfExists();
        updateNotificationStatus();
    }

    public void OnEnable()
    {
        stopOldCoroutineIfExists();
        updateNotificationStatus();
    }

    private void OnDisable()
    {
        stopOldCoroutineIfExists();
    }

    private void stopOldCoroutineIfExists()
    {
        if (delayedUpdateCoroutine != null)
        {
            StopCoroutine(delayedUpdateCoroutine);
            delayedUpdateCoroutine = null;
        }
    }

    private void updateNotificationStatus()
    {
        if (ShopManager.Instance != null && ShopManager.Instance.IsInitialized())
        {
            UpdateNotificationStatus();
        }
        else
        {
            delayedUpdateCoroutine = StartCoroutine(UpdateNotificationStatusDelayed());
        }
    }

    IEnumerator UpdateNotificationStatusDelayed()
    {
        while (ShopManager.Instance == null || ! ShopManager.Instance.IsInitialized())
        {
            yield return new WaitForSeconds(0.05f);
        }
        UpdateNotificationStatus();
        // Cleared once finished so a later stop call does not target a completed coroutine.
        delayedUpdateCoroutine = null;
    }

    public void UpdateNotificationStatus()
    {
        ShopManager.Instance.UpdateSubscriptionInformation();
        SubscriptionInfo info = ShopManager.Instance.GetSubscriptionInfo();
        Dictionary<string,Skill> skills = GameData.Instance.getSkills().SkillsDictionary;
        int skillsAvailable = 0;
        foreach (var skill in skills)
        {
            if (skillCategory.Contains(skill.Value.Category) && isAvailableForUpgrade(skill.Value, info))
            {
                skillsAvailable++;
            }
        }

        // Caps the display, so 12 available skills show as "9+"; zero hides the badge.
        if (skillsAvailable > 9)
        {
            SkillsCountText.text = "9+";
        }
        else
        {
            SkillsCountText.text = skillsAvailable.ToString();
        }
        NotificationObject.SetActive(skillsAvailable != 0);
    }

    private bool isAvailableForUpgrade(Skill skill, SubscriptionInfo info)
    {
        int skillLevel = GameData.Instance.getSkillLevel(skill.Id);
        int maxLevel = skill.Levels - 1;
        int skillTokens = GameData.Instance.getTokenCount(skill.Id);
        // Required tokens come from the COMMON rarity table for every skill, whatever the skill's
        // own rarity.
        int requiredTokens = ListConfig<RaritySpecs, RarityIds>.getSpecs(RarityIds.COMMON).getRequiredTokensAtLevel(skillLevel);
        bool skillEquipped = false;

        // A skill unlocked by subscription is excluded while the remote Subscription_Monthly
        // attribute is not enabled and there is no subscription info or it has expired.
        if (skill.UnlockedBySubscription && ! SWRVE.GetResourceAttribute<bool>("Subscription_Monthly", "isEnabled"))
        {
            if (info == null || info != null && info.isExpired() == Result.True)
                skillEquipped = true;
        }

        return skillLevel < maxLevel && requiredTokens <= skillTokens && !skillEquipped;
    }
}
