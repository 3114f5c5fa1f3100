using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// this is used to change the active panels of the main menu. It is also triggering the Events for the position of the Ribbon
/// </summary>
public class MenuPanelsManager : MonoBehaviour
{
    public static MenuPanelsManager inst;
    
    public List<MenuPanel> MenuPanels;
    
    public MenuPanel InitialMenuPanel;

    public MenuPanel currentActivePanel
    {
        get;
        private set;
    }

    //Using this to let the mainmenu know about the panel change
    public event Action<MenuPanel> ActivePanelChanged;

    private void Awake()
    {
        inst = this;
    }

    public void Start()
    {
        currentActivePanel = InitialMenuPanel;
        // The initial panel is shown directly and ActivePanelChanged is not raised for it.
        currentActivePanel.ShowWithoutAnimation();

        GameData.Instance.setRootWindowOnStack(currentActivePanel.gameObject);

        GameData.Instance.FadeInGlobalVolume();
    }
    
    public void ChangeActivePanel(MenuPanel activePanel)
    {
        // The root window is set even when the panel doesn't change.
        GameData.Instance.setRootWindowOnStack(activePanel.gameObject);

        //if the panel is the current panel dont do anything
        if (currentActivePanel != activePanel)
        {
            if (MenuStateManager.Instance != null)
            {
                // Pending popups are stopped so they don't appear over the new panel.
                MenuStateManager.Instance.StopPopupsCoroutine();
            }

            for (int i = 0; i < MenuPanels.Count; i++)
            {
                // Every other listed panel is hidden; a panel that isn't in MenuPanels still
                // becomes current.
                if (MenuPanels[i] != activePanel)
                {
                    MenuPanels[i].Hide();
                }
            }

            // Top-bar upgrade state is reset on every real panel switch.
            GameData.Instance.setTopBarUpgradedXp(0);
            GameData.Instance.setTopBarAfterClosedUpgrade();

            currentActivePanel = activePanel;

            // The current panel is set before Show and before the event, so listeners see the new
            // panel.
            activePanel.Show();

            //Calling the event to let know the skills about the panel change 
            if (ActivePanelChanged != null)
            {
                ActivePanelChanged(currentActivePanel);
            }
        }
    }
}
