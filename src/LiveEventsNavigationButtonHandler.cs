/*
 * While enabled, hides the locked-section help box whenever the active menu panel changes. A
 * navigation click forwards to the serialized UnityEvent.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventsNavigationButtonHandler : MonoBehaviour
{
    public HelpBoxHandler LockedSectionHelpBox;

    public Text RankRequirementDescription;

    public Text RankRequirementIconTextRef;

    public MenuPanelsManager MenuPanelsManager;

    private int minimumPlayerLevelForEvents = -1;

    [SerializeField] private Button.ButtonClickedEvent m_OnClick = new Button.ButtonClickedEvent();

    public void OnEnable()
    {
        this.MenuPanelsManager.ActivePanelChanged += this.hideHint;
    }

    public void OnDisable()
    {
        // The double negation goes through Unity's object bool conversion, so a destroyed manager
        // is skipped as well as a null one.
        if(!!this.MenuPanelsManager)
        {
            this.MenuPanelsManager.ActivePanelChanged -= this.hideHint;
        }
    }

    void hideHint(MenuPanel obj)
    {
        LockedSectionHelpBox.gameObject.SetActive(false);
    }

    public void OnNavigationButtonClick()
    {
        m_OnClick.Invoke();
    }
}
