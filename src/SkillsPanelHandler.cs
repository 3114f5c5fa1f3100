/*
 * A horizontally scrolled row of skill buttons drives the skill details view, the 3D preview and
 * the unlock, claim and subscription controls for the selected skill. Awake builds one button per
 * skill in required-rank order and lays them out. Start, and each OnEnable after that, selects
 * either a requested SkillIdToShow or the default skill. refresh brings every button and the
 * locked-skill panel in line with selectedSkill, which only onSkillSelected assigns, so a
 * selection must have reached onSkillSelected through a button's SkillSelected event before
 * refresh runs. Subclasses hook in through the virtual preAwake, isSkillEquipped, layout and
 * tutorial methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class SkillsPanelHandler : MonoBehaviour
{
    public SkillButtonHandler ButtonTemplate;
    public List<Skill> DisplayedSkills;
    public List<DisableableButton> DisableableButtons;
    public Skills3DPreviewManager Skills3dManager;
    public ObjectInputRotator ObjectInputRotator;
    public GameObject UpgradeNotification;
    public GameObject LockedSkillPanel;
    public Text LockedSkillInfo;
    public CurrencyDisplay UnlockCost;
    public GameObject OpenSubscriptionButton;
    public GameObject UnlockButton;
    public GameObject ClaimButton;
    public SkillDetailsHandler SkillDetailsHandler;
    [HideInInspector]
    public string SkillIdToShow;
    public TopBarHandler TopBarHandler;
    public ScrollToObjectHandler ScrollToObject;

    public ShopPurchaser ShopPurchaser;
    protected List<SkillButtonHandler> skillButtonHandlers;

    /// <summary>
    /// Each button gets a 130-unit slot; the content width is the number of active buttons times
    /// this.
    /// </summary>
    private float buttonsSpacing = 130;

    protected RectTransform scrollContent;

    protected Skill selectedSkill;
    protected bool isInitialized;

    /// <summary>
    /// Set once the content fits the viewport and never cleared; it stops OnEnable from undoing the
    /// centering offset.
    /// </summary>
    private bool isScrollDisabled;
    /// <summary>
    /// Index of the selected button in skillButtonHandlers, or -1 when the last refresh found no
    /// match; the arrow buttons do nothing while it is -1.
    /// </summary>
    private int selectedSkillIndex;
    
    public MenuPanelsManager PanelsManager;
    public MenuPanel RanksPanel;

    /// <summary>
    /// Captured on the first refresh, so every later refresh can put the unlock button back before
    /// a branch moves it up by 125 units.
    /// </summary>
    private Vector2? _standardUnlockButtonAnchorPosition;

    /// <summary>
    /// Assigned only while the selected skill is locked; UnlockSkillClicked reads it to choose
    /// between a store purchase and in-game currency.
    /// </summary>
    private string currencyId;

    protected virtual void Awake()
    {
        preAwake();
        
        // Replaces the inspector list with the rank-ordered list; the button index and the skill
        // index match from here on.
        DisplayedSkills = getOrderedSkills();
        skillButtonHandlers = new List<SkillButtonHandler>();
        scrollContent = ButtonTemplate.transform.parent.GetComponent<RectTransform>();
        for (int i = 0;i < DisplayedSkills.Count;i++)
        {
            // The first skill reuses the template itself and the rest are clones under the same
            // content. The panel needs at least one skill, because selectDefaultSkill reads the
            // first button.
            SkillButtonHandler handler = ButtonTemplate;
            if (i > 0)
            {
                handler = Instantiate(ButtonTemplate, scrollContent).GetComponent<SkillButtonHandler>();
            }
            handler.SetSkill(DisplayedSkills[i]);
            handler.gameObject.name = DisplayedSkills[i].Id;
            handler.SkillSelected += onSkillSelected;
            skillButtonHandlers.Add(handler);
        }
        RefreshLayout();
    }

    protected virtual void RefreshLayout()
    {
        // For example, 5 active buttons give a content width of 5 × 130 = 650.
        float width = getContentWidth();
        scrollContent.sizeDelta = new Vector2(width, scrollContent.sizeDelta.y);
        float panelWidth = scrollContent.parent.GetComponent<RectTransform>().rect.width;
        layoutSkillButtons();
        // When the row fits, scrolling is switched off and the row is centered: an 800-wide panel
        // with 650 of content shifts it by (800 − 650) / 2 = 75.
        if (scrollContent.rect.width <= panelWidth)
        {
            isScrollDisabled = true;
            GetComponentInChildren<ScrollRect>().enabled = false;
            float adjustment = (panelWidth - scrollContent.rect.width) * 0.5f;
            scrollContent.anchoredPosition = new Vector3(adjustment,0,0);
        }
    }

    protected virtual void preAwake()
    {
    }

    protected virtual void layoutSkillButtons()
    {
        for (int i = 0;i < skillButtonHandlers.Count;i++)
        {
            RectTransform rect = skillButtonHandlers[i].GetComponent<RectTransform>();
            // Centers button i in its slot: i = 0 sits at 65 and i = 1 at 195.
            rect.anchoredPosition = new Vector2(i * buttonsSpacing + (buttonsSpacing * 0.5f), rect.anchoredPosition.y);
        }
    }

    protected virtual float getContentWidth()
    {
        int count = 0;
        for (int i = 0;i < skillButtonHandlers.Count;i++)
        {
            if (skillButtonHandlers[i].gameObject.activeSelf)
            {
                count++;
            }
        }
        return count * buttonsSpacing;
    }
    

    public virtual List<Skill> getOrderedSkills()
    {
        // LINQ OrderBy is stable, so skills with the same required rank keep their inspector
        // order.
        return DisplayedSkills.OrderBy(x => x.GetRequiredRankNumber()).ToList();
    }

    protected virtual void Start()
    {
        selectSkillDisplayedOnShow();

        isInitialized = true;
        refresh();
    }

    protected virtual void onSkillSelected(Skill skill)
    {
        selectedSkill = skill;
        refresh();
    }

    private void selectSkillDisplayedOnShow()
    {
        if (SkillIdToShow.IsNullOrWhitespace())
        {
            selectDefaultSkill(false);
        }
        else
        {
            selectSkillById(SkillIdToShow);
            // Cleared so a requested skill is applied to one showing only; later showings fall
            // back to the default.
            SkillIdToShow = null;
        }
    }

    protected virtual void OnDisable()
    {
        
    }

    protected virtual void OnEnable()
    {
        // On first activation Unity runs OnEnable before Start, so this is skipped and Start does
        // the first selection.
        if (isInitialized)
        {
            selectSkillDisplayedOnShow();
        }
        if (!isScrollDisabled)
        {
            // Each showing starts scrolled to the left, unless the centering offset must be kept.
            scrollContent.anchoredPosition = new Vector3(0, 0, 0);
        }
    }

    protected virtual void selectDefaultSkill(bool shouldScrollToSkill)
    {
        // The scroll flag is not used at this level, and the first button in rank order becomes
        // the default.
        skillButtonHandlers[0].ForceSelect();
    }

    protected virtual void selectSkillById(string skillId)
    {
        for (int i = 0;i < skillButtonHandlers.Count;i++)
        {
            // An id with no match selects nothing, so the previous selection stays.
            if (skillButtonHandlers[i].GetSkill().Id.Equals(skillId))
            {
                skillButtonHandlers[i].ForceSelect();
            }
        }
    }
    
    public virtual void refresh()
    {
        if (_standardUnlockButtonAnchorPosition == null)
        {
            var standardUnlockButtonTransorm = UnlockButton.GetComponent<RectTransform>();
            _standardUnlockButtonAnchorPosition = standardUnlockButtonTransorm.anchoredPosition;
        }
        
        for (int i = 0;i < skillButtonHandlers.Count;i++)
        {
            SkillButtonHandler handler = skillButtonHandlers[i];
            bool isEquipped = isSkillEquipped(handler.GetSkill());
            handler.Refresh();
            handler.SetEquipped(isEquipped);
        }

        // Stays -1 if selectedSkill is not one of the panel's buttons.
        selectedSkillIndex = -1;
        for (int i = 0;i < skillButtonHandlers.Count;i++)
        {
            if (skillButtonHandlers[i].GetSkill() != selectedSkill)
            {
                skillButtonHandlers[i].Deselect();
            }
            else
            {
                selectedSkillIndex = i;
            }
        }

        // Both flags come from the selected skill itself; a null selection fails here.
        bool isLocked = selectedSkill.IsLocked();
        bool isUpgradable = selectedSkill.CanSkillBeUpgraded();

        for (int i = 0;i < DisableableButtons.Count;i++)
        {
            // Buttons that act on a skill are enabled only when the selected skill is unlocked.
            DisableableButtons[i].SetState(!isLocked);
        }
        
        UpgradeNotification.SetActive(isUpgradable);
        Skills3dManager.Skills3DPreview.SetInputRotator(ObjectInputRotator);
        Skills3dManager.SetSkill(selectedSkill);
        Skills3dManager.ActivateSkillChangedEffect();
        SkillDetailsHandler.SetSkill(selectedSkill);

        LockedSkillPanel.SetActive(isLocked);
        // Hidden by default; only the reached-rank branch below shows it again.
        ClaimButton.SetActive(false);

        if (isLocked)
        {
            LockedSkillInfo.text = selectedSkill.UnlockedByProfileLevel ? 
                String.Format(Localizer.text("UNLOCK_AT_LEVEL"), selectedSkill.GetRequiredRankNumber())
                : Localizer.text("LIVE_EVENTS_UNLOCK_IN_LIVE_EVENTS");

            var unlockButtonRectTransform = UnlockButton.GetComponent<RectTransform>();
            // Restores the captured position on every refresh, so the 125-unit raise below never
            // piles up over repeated refreshes.
            if (_standardUnlockButtonAnchorPosition != null)
                unlockButtonRectTransform.anchoredPosition = new Vector2(_standardUnlockButtonAnchorPosition.Value.x,
                    _standardUnlockButtonAnchorPosition.Value.y);
            
            // Remote setting, false by default; when true, a skill can be bought only if the skill
            // before it in rank order is unlocked.
            bool skillsAreBoughtSequentially = SWRVE.GetResourceAttribute("Shop", "BuyOnlyFirstLocked", false);
            bool canBuyWithMoney = canBuyForMoney(selectedSkill);

            if (OpenSubscriptionButton != null)
            {
                OpenSubscriptionButton.SetActive(false);
            }

            // The subscription path applies only when the scene has a subscription button;
            // otherwise such a skill falls through to the checks below.
            if (selectedSkill.UnlockedBySubscription && OpenSubscriptionButton != null)
            {
                LockedSkillInfo.text = "";
                ClaimButton.SetActive(false);
                UnlockButton.SetActive(false);
                OpenSubscriptionButton.SetActive(true);
            }
            else if (selectedSkill.UnlockedByProfileLevel)
            {
                // Once the player's level reaches the required rank, the skill is claimed
                // (ClaimSkillClicked opens the ranks panel) instead of bought.
                if (selectedSkill.GetRequiredRankNumber() <= GameData.Instance.getPlayerLevel())
                {
                    LockedSkillInfo.text = "";
                    ClaimButton.SetActive(true);
                    UnlockButton.SetActive(false);
                }
                else
                {
                    // Shown for a nonzero in-game price or an available store offer; a cost of 0
                    // with no offer hides it.
                    if (skillsAreBoughtSequentially)
                        UnlockButton.SetActive(previousSkillNotLocked(selectedSkill) && (selectedSkill.BuyCost != 0 || canBuyWithMoney));
                    else
                        UnlockButton.SetActive(selectedSkill.BuyCost != 0 || canBuyWithMoney);
                }
            }
            else
            {
                ClaimButton.SetActive(false);
                if (skillsAreBoughtSequentially)
                    UnlockButton.SetActive(previousSkillNotLocked(selectedSkill) && (selectedSkill.BuyCost != 0 || canBuyWithMoney));
                else
                    UnlockButton.SetActive(selectedSkill.BuyCost != 0 || canBuyWithMoney);
                // For skills that are not part of a live event now, the unlock button moves up 125
                // units and the info text is cleared; in sequential mode with no unlock button the
                // whole locked panel is hidden.
                if (!selectedSkill.IsOnInProgressLiveEventNow())
                {
                    unlockButtonRectTransform.anchoredPosition =
                        _standardUnlockButtonAnchorPosition.Value + new Vector2(0,125);
                    LockedSkillInfo.text = "";
                    if (skillsAreBoughtSequentially && !UnlockButton.activeSelf)
                    {
                        LockedSkillPanel.SetActive(false);
                    }
                }
            }

            currencyId = selectedSkill.BuyCurrency;
            if (canBuyWithMoney)
            {
                // canBuyWithMoney already checked that an offer with this suffix exists, so this
                // lookup finds it.
                var offer = ShopOffersManager.Instance.ShopOffersList
                    .FirstOrDefault(x =>
                        x.productTransactionIdSuffix ==
                        selectedSkill.transactionIdSuffix);
                var cost = ShopManager.Instance.GetLocalizedPriceString(
                    ShopManager.Instance.GetScaledOfferProductIdSuffix(offer), ShopPurchaser);
                var productIdPrefix = ShopManager.GetProductIdPrefix();
                // Points the purchaser at prefix plus suffix, so a later BuyProduct buys this
                // skill.
                ShopPurchaser.ChangeProductID(productIdPrefix + selectedSkill.transactionIdSuffix);
                UnlockCost.SetDisplayedCurrency(currencyId, cost);
            }
            else
            {
                UnlockCost.SetDisplayedCurrency(currencyId, selectedSkill.BuyCost);
            }
        }
    }

    private bool previousSkillNotLocked(Skill skill)
    {
        var skills = getOrderedSkills();
        var index = skills.IndexOf(skill);
        // The first skill in rank order counts as having an unlocked predecessor.
        return index == 0 || !skills[index - 1].IsLocked();
    }

    protected virtual bool isSkillEquipped(Skill skill)
    {
        return false;
    }

    public GameObject GetSkillButton(Skill skill)
    {
        for (int i = 0;i < skillButtonHandlers.Count;i++)
        {
            if (skillButtonHandlers[i].GetSkill() == skill)
            {
                return skillButtonHandlers[i].gameObject;
            }
        }
        return null;
    }

    public void LeftArrowButtonClicked()
    {
        if (selectedSkillIndex != -1)
        {
            selectedSkillIndex--;
            if (selectedSkillIndex < 0)
            {
                // Wraps around: pressing left on the first button selects the last one.
                selectedSkillIndex = skillButtonHandlers.Count - 1;
            }
            skillButtonHandlers[selectedSkillIndex].ForceSelect();
            scrollToIndex(selectedSkillIndex);
        }
    }

    public void RightArrowButtonClicked()
    {
        if (selectedSkillIndex != -1)
        {
            selectedSkillIndex++;
            if (selectedSkillIndex > skillButtonHandlers.Count - 1)
            {
                // Wraps around: pressing right on the last button selects the first one.
                selectedSkillIndex = 0;
            }
            skillButtonHandlers[selectedSkillIndex].ForceSelect();
            scrollToIndex(selectedSkillIndex);
        }
    }

    public void ClaimSkillClicked()
    {
        PanelsManager.ChangeActivePanel(RanksPanel);
    }

    public void RefreshAfterPurchase()
    {
        var gd = GameData.Instance;
        // Records the skill as bought, and as bought before unlock, and saves before the display
        // refreshes.
        gd.AddBoughtSkillId(selectedSkill.Id);
        gd.AddBoughtBeforeUnlockSkillId(selectedSkill.Id);
        gd.savePlayerData(true);
        refresh();
        // onSkillSelected calls refresh again, so the preview and details reload for the same
        // skill.
        onSkillSelected(selectedSkill);
        startContextualTutorial();
    }
    
    public void UnlockSkillClicked()
    {
        if (currencyId.Equals("MONEY"))
        {
            ShopPurchaser.BuyProduct();
        }
        else
        {
            var gd = GameData.Instance;
            // "HC" pays with gems; any other currency pays with coins.
            bool useGems = selectedSkill.BuyCurrency.Equals("HC");
            int currency = useGems ? gd.getGems() : gd.getCoins();
            var spendAction = useGems ? (Action<int>) gd.spendGems : (Action<int>) gd.spendCoins;
            var notEnoughAction = useGems
                ? (Action<int>) gd.notEnoughGemsForPurchase
                : (Action<int>) gd.notEnoughCoinsForPurchase;
            if (currency >= selectedSkill.BuyCost)
            {
                spendAction(selectedSkill.BuyCost);
                RefreshAfterPurchase();
                startContextualTutorial();
            }
            else
            {
                // Passes the shortfall: a cost of 500 with 320 coins passes 180.
                notEnoughAction(selectedSkill.BuyCost - currency);
            }
        }
    }
    
    

    protected virtual void startContextualTutorial()
    {
        // nothing at base level
    }

    protected void scrollToIndex(int Idx)
    {
        if (ScrollToObject != null)
        {
            // Scrolls the row so the chosen button comes into view, with an offset of −10, when a
            // scroll helper is assigned.
            ScrollToObject.ScrollHorizontally(skillButtonHandlers[Idx].gameObject.GetComponent<RectTransform>(), -10);
        }
    }

    private bool canBuyForMoney(Skill skill)
    {
        // True only when a purchaser is assigned, an offer with the skill's suffix exists and the
        // skill is priced in "MONEY".
        return ShopPurchaser
               && ShopOffersManager.Instance.ShopOffersList.Any(x =>
                   x.productTransactionIdSuffix == skill.transactionIdSuffix)
               && skill.BuyCurrency.Equals("MONEY");
    }
}
