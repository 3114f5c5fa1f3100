using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is used for locked skills, regardless of whether or not they are bought or not
/// </summary>
public class LockedSkillHandler : MonoBehaviour
{
    //The sprites are being stored for HC and SC and then are being used in main menu by mapping the SkillCosts
    public Sprite HCSprite;
    public Sprite SCSprite;
    
    //Presets to use 
    public Text AmountText;
    public Image Icon;
    public Button UnlockButton;
    public Text LockedSkillInfo;

    private RectTransform rectTransform;
    private Vector2 startSize;

    /// <summary>
    /// Capture the size before any resizing, so later calls can reset to it.
    /// </summary>
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        startSize = rectTransform.sizeDelta;
    }

    //Remove all previous actions and assign a new OnClick event
    public void SetActionOnClick(System.Action action)
    {
        // Clear old listeners so one click runs only the latest action, never ones from earlier
        // skills.
        UnlockButton.onClick.RemoveAllListeners();
        UnlockButton.onClick.AddListener(() => action());
    }

    /// <summary>
    /// Does nothing for an unlocked skill, so the previous skill's text, cost and size stay on
    /// screen.
    /// </summary>
    public void SetLockedSkill(Skill selectedSkill)
    {
        //if the skill is locked make some presets and set the displayed currency
        if (selectedSkill.IsLocked())
        {
            UnlockButton.gameObject.SetActive(true);
            
            LockedSkillInfo.text = string.Format(Localizer.text("UNLOCK_AT_LEVEL"), selectedSkill.GetRequiredRankNumber());

            // Restore the original height first, because an earlier call for an already bought
            // skill may have shrunk it; without this, the panel would stay small on reuse.
            rectTransform.sizeDelta = startSize;

            //In case the skill is already bought resize to fit the text and then disable the unlock button
            if (selectedSkill.BuyCost==0)
            {
                // A zero cost means the skill is already bought: shrink the height to the info
                // text's height plus 30 and hide the unlock button.
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, LockedSkillInfo.GetComponent<RectTransform>().sizeDelta.y+30);
                UnlockButton.gameObject.SetActive(false);
            }

            SetDisplayedCurrency(selectedSkill.BuyCurrency, selectedSkill.BuyCost);
        }
    }

    //Assign the HC or SC sprite to represent a type of currency and show the right amount
    private void SetDisplayedCurrency(string currencyID, int currencyAmount)
    {
        // Any id other than "HC", including an empty one, gets the SC sprite; a null id throws
        // here.
        if(currencyID.Equals("HC"))
        {
            Icon.sprite = HCSprite;
        }
        else
        {
            Icon.sprite = SCSprite;
        }
            AmountText.text = currencyAmount.ToString();
    }
}
