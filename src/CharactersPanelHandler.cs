/*
 * Drives the character selection panel. It lists character skills sorted by unlock order and marks
 * as equipped the skill whose Id matches the saved selected character's skill. The equip button
 * stores and saves the new character, plays sound, particles and an animator trigger, then
 * refreshes the button states. OnEnable and Start scroll the strip to the selected button, and
 * Start also overwrites buy costs with GiftNaviBar's character data. OnEnable hooks refresh to the
 * subscription popup's purchase-closed event, and OnDisable unhooks it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class CharactersPanelHandler : SkillsPanelHandler
{
    public DisableableButton EquipButton;
    public Text EquipButtonText;
    public DisableableButton EqippedIndicator;
    private AudioSource weaponEquipAudioSource;
    public AudioSource WeaponEquipStingerAudioSource;
    public AudioClip WeaponEquipStingerAudioClip;
    
    [Header("Subscription Related Settings and References")]
    public SubscriptionPopupHandler SubscriptionPopupHandlerRef;

    public SubscriptionStatusCharacterChecker SubscriptionStatusCharacterCheckerRef;

    public RectTransform SkillsViewportTransform;
    
    /// <summary>
    /// Hashed once for all instances, so SetTrigger does not look up the string on each equip.
    /// </summary>
    private static readonly int Equip = Animator.StringToHash("Equip");
    
    private Coroutine loadingCoroutine;

    /// <summary>
    /// Compares by Id, not by reference, so any Skill instance carrying the selected character's
    /// skill Id counts as equipped.
    /// </summary>
    protected override bool isSkillEquipped(Skill skill)
    {
        Skill selectedSkill = ListConfig<CharacterSpecs, CharacterIds>
            .getSpecs(GameData.Instance.getSelectedCharacterId()).CharacterSkill;
        return skill.Id == selectedSkill.Id;
    }

    public override List<Skill> getOrderedSkills()
    {
        // Sorting a copy leaves DisplayedSkills in its own order for the other code that walks it.
        List<Skill> orderedSkills = DisplayedSkills.ToList();
        orderedSkills.Sort(new CharacterUnlockComparer());
        return orderedSkills;
    }

    public void EquipButtonClicked()
    {
        // The selected skill's Id also serves as the character's string id in the character
        // config.
        CharacterIds newCharacterId = ListConfig<CharacterSpecs, CharacterIds>.getIdByStringId(selectedSkill.Id);
        GameData.Instance.setSelectedCharacterId(newCharacterId);
        playCharacterSelectSound();
        GameData.Instance.savePlayerData();

        // Refreshes after the save so the equip button hides and the equipped indicator shows for
        // the newly chosen character.
        refresh();
        
        //Play Equipped Animation for selected Character
        GameObject currentObj = Skills3dManager.Skills3DPreview.GetCurrentGameObject();
        if (currentObj != null)
        {
            Animator objAnimator = currentObj.GetComponent<Animator>();
            if (objAnimator)
            {
                objAnimator.SetTrigger(Equip);
            }
        }
    }

    private void playCharacterSelectSound()
    {
        if (!GameData.Instance.isSoundEnabled())
        {
            return;
        }
        
        // The AudioSource is looked up on the first sound and then cached; if this object has
        // none, no equip sound, particle burst or stinger plays.
        if (weaponEquipAudioSource == null)
        {
            weaponEquipAudioSource = GetComponent<AudioSource>();
        }
        
        if (weaponEquipAudioSource != null)
        {
            // The equip sound comes from the weapon linked to the character skill and is skipped
            // when that weapon has no clip.
            WeaponSpecs specs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(selectedSkill.CharacterWeaponId);

            if (specs.equipSound != null)
            {
                weaponEquipAudioSource.PlayOneShot(specs.equipSound);
            }

            Skills3dManager.EquipParticleSystem.Play();

            WeaponEquipStingerAudioSource.PlayOneShot(WeaponEquipStingerAudioClip);
        }
    }

    public override void refresh()
    {
        base.refresh();

        bool lockedBySubscription = selectedSkill.IsLocked();
        if (isInitialized)
        {
            // Exactly one of the equip button and the equipped indicator is active; the button is
            // enabled only for a skill that is neither equipped nor locked.
            bool currentSkillEquipped = isSkillEquipped(selectedSkill);
            EquipButton.gameObject.SetActive(!currentSkillEquipped);
            EqippedIndicator.gameObject.SetActive(currentSkillEquipped);
            EquipButton.SetState(currentSkillEquipped == false && lockedBySubscription == false);
        }
    }

    protected override void Start()
    {
        base.Start();
        // An entry whose name, with "SKILL_" removed, equals a skill Id sets that skill's BuyCost;
        // for example, a name "SKILL_abc" updates the skill with Id "abc". Skills with no matching
        // entry keep their cost.
        if (GiftNaviBar.inst.charactersData.Count > 0)
        {
            GiftNaviBar.inst.charactersData.ForEach(data =>
            {
                DisplayedSkills.ForEach(skill =>
                {
                    if (skill.Id == data.name.Replace("SKILL_",""))
                    {
                        skill.BuyCost = data.cost;
                    }
                });
            });
        }
        scrollToSelectedCharacter();
    }

    protected virtual void OnDisable()
    {
        base.OnDisable();
        if (SubscriptionPopupHandlerRef != null)
        {
            // Paired with the += in OnEnable so repeated enable cycles do not stack refresh
            // handlers.
            SubscriptionPopupHandlerRef.OnSubscriptionPopupHandlerClosedAfterSubscriptionPurchase -= refresh;
        }
        if (loadingCoroutine != null) StopCoroutine(loadingCoroutine);
    }

    private void refreshSubscriptionCharacterAvailability()
    {
        // Remote attribute that reads as true when it is not set.
        var isSubscriptionAvailable = SWRVE.GetResourceAttribute<bool>("Subscription_Monthly", "isEnabled", true);
        bool dontShowSubscriptionCharacters = false;
        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.UpdateSubscriptionInformation();
            ShopManager.Instance.GetSubscriptionInfo();
            dontShowSubscriptionCharacters = !GameData.Instance.Player.subscriptionData.isOpened;
        }
        
        // Buttons are pruned only when the remote flag disables subscriptions while the player's
        // subscription data is opened, or when ShopManager is missing.
        if (!isSubscriptionAvailable && !dontShowSubscriptionCharacters)
        {
            for (int i = 0; i < skillButtonHandlers.Count; i++)
            {
                skillButtonHandlers[i].gameObject.SetActive(true);

                if (skillButtonHandlers[i].GetSkill().UnlockedBySubscription)
                {
                    // Removing a button from skillButtonHandlers takes it out of selection and
                    // scrolling, not just out of view.
                    skillButtonHandlers[i].gameObject.SetActive(false);
                    skillButtonHandlers.RemoveAt(i);
                }
            }
        }

        RefreshLayout();
        
        // Zero offsets make the viewport fill its anchors exactly after the layout change.
        SkillsViewportTransform.offsetMin = new Vector2(0f, 0f);
        SkillsViewportTransform.offsetMax = new Vector2(0f, 0f);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        scrollToSelectedCharacter();

        // Polls every 0.25 s until ShopManager exists and reports itself initialized; the handle
        // is kept so OnDisable can stop it.
        loadingCoroutine = StartCoroutine(LoadingCoroutine());
        
        if (SubscriptionPopupHandlerRef != null)
        {
            SubscriptionPopupHandlerRef.OnSubscriptionPopupHandlerClosedAfterSubscriptionPurchase += refresh;
        }
    }

    private IEnumerator LoadingCoroutine()
    {
        while (ShopManager.Instance == null || !ShopManager.Instance.IsInitialized())
        {
            yield return new WaitForSeconds(0.25f);
        }
    }

    void scrollToSelectedCharacter()
    {
        if (!ScrollToObject.GetComponent<ScrollRect>().enabled) return;
        
        for (int i = 0; i < skillButtonHandlers.Count; i++)
        {
            // Matches by reference to the selected Skill instance.
            if (skillButtonHandlers[i].GetSkill() == selectedSkill)
            {
                float viewportWidth = ((RectTransform)scrollContent.parent).GetComponent<RectTransform>().rect.width;
                var buttonRT = skillButtonHandlers[i].GetComponent<RectTransform>();

                // Assumes every button before this one has this button's width plus 10 units of
                // spacing, giving the offset that puts the right edge of button i at the
                // viewport's right edge. Example: viewport 800, button width 190, i = 5 gives 800
                // - 200 * 6 = -400.
                float targetPosX = viewportWidth - (10f + buttonRT.sizeDelta.x) * (i + 1);
                // Because the lower bound equals the value, this only caps at 0. For i = 1 above,
                // 800 - 400 = 400 becomes 0, so the content never shifts right of its start.
                targetPosX = Mathf.Clamp(targetPosX, targetPosX, 0f);

                scrollContent.anchoredPosition = new Vector2(targetPosX, 0);
                break;
            }
        }
    }

    protected override void selectDefaultSkill(bool shouldScrollToSkill)
    {
        int selectedSkillIndex = -1;
        
        for (int i = 0; i < skillButtonHandlers.Count; i++)
        {
            SkillButtonHandler skillButton = skillButtonHandlers[i];
            // There is no break, so if several buttons match, the last one wins; if none match,
            // the first button is used. An empty list makes the index access below throw.
            if (isSkillEquipped(skillButton.GetSkill()))
            {
                selectedSkillIndex = i;
            }
        }
        
        if (selectedSkillIndex == -1)
        {
            selectedSkillIndex = 0;
        }

        skillButtonHandlers[selectedSkillIndex].ForceSelect();

        if (!shouldScrollToSkill)
        {
            return;
        }

        scrollToIndex(selectedSkillIndex);
    }
}
