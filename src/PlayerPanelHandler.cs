/*
 * Runs the player options panel. Each time it is enabled it picks which buttons to show from the
 * platform, the distribution channel, whether exchange is available and whether the player still
 * has a default name. Each frame it sizes a grid to the number of its active children. The public
 * methods are button handlers that open sub-panels or popups, restore purchases when online and
 * save the blood visibility setting.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class PlayerPanelHandler : MonoBehaviour
{

    public GridLayoutSizeAdjustor gridLayout;
    public Image facebookHint;
    public Text facebookHintText;
    public GameObject creditsPanel;
    public GameObject exchangePanel;
    public GameObject contactPanel;
    public Button changeNameButton;
    public Button loginToGameCenterButton;
    public Button exchangeButton;
    public Button contactButton;
    public Button RestoreButton;
    public Button LoginToFacebookButton;
    public Text LoginToFacebookButtonText;
    public Slider BloodSlider;
    public GameObject bloodPanel;
    public LanguageSelectPopupHandler LanguageSelectPopupHandlerRef;
    public PopupHandler noConnectionPopup;
    public ShopPurchaser RestoreButtonShopPurchaser;
    public Text userDeviceSwrveIdTextRef;
    public GameObject DebugRedisCommandsConsoleButton;
    public PopupHandlerGDPR GDPRPopup;
    public NavigationButton closeFuncBtn;
    public MenuPanel closeFuncPanel;
    /// <summary>
    /// Active child count from the last layout pass; Update recomputes the rows only when the live
    /// count differs from it.
    /// </summary>
    private int _gridLayoutChildCount;
    private string IdPrefix = "PLAYER_STATS_QUOTE_";


    void Start()
    {
        ShowRestoreButton();
        UpdateLoginToFacebookButtonText();
        ToggleBloodSetting(GameData.Instance.GetPlayerBloodVisible());
        DebugRedisCommandsConsoleButton.SetActive(false);
    }
    
    void OnEnable()
    {
        // Reset to zero so the next Update recomputes the rows after the buttons below are
        // toggled.
        _gridLayoutChildCount = 0;
        UpdateLoginToFacebookButtonText();
        UpdateFacebookHint();
        UpdateFacebookButton();

        // A panel visit is only recorded once the highest completed level is at least 4.
        if (GameData.Instance.getHighestCompletedLevel() >= 4)
        {
            GameData.Instance.SetOptionsPanelVisited();
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            loginToGameCenterButton.gameObject.SetActive(true);
        }
        else
        {
            loginToGameCenterButton.gameObject.SetActive(false);
        }
        exchangeButton.gameObject.SetActive(ZalviToServer.inst.isExchangeEnable);
        // The rename button stays visible while the name is null, empty or still contains PLAYER.
        // Once the player picks another name, it hides on the next enable.
        changeNameButton.gameObject.SetActive(string.IsNullOrEmpty(GameData.Instance.Player.playerName) || GameData.Instance.Player.playerName.Contains("PLAYER"));
        bloodPanel.gameObject.SetActive(ModeSetting.inst.channel != Channel.TapTap);
        contactButton.gameObject.SetActive(ModeSetting.inst.channel != Channel.Game4399);
    }

    private void Update()
    {
        var childActiveCount = 0;
        foreach (Transform child in gridLayout.transform)
        {
            childActiveCount = child.gameObject.activeSelf ? childActiveCount + 1 : childActiveCount;
        }

        if(childActiveCount != _gridLayoutChildCount)
        {
            // Rows are half the active count rounded up, kept between 6 and 7. For example, 9
            // children give 5 and then 6, 13 give 7, and 16 give 8 and then 7.
            gridLayout.rows = Mathf.Clamp((childActiveCount + 1) / 2, 6, 7);
            _gridLayoutChildCount = childActiveCount;
        }
    }

    void UpdateFacebookButton()
    {
    }

    public void UpdateFacebookHint(bool allowShow = true)
    {
        if (Localizer.Instance != null)
        {
            facebookHintText.text = Localizer.text("LOGIN_TO_FACEBOOK_HINT_2");
        }
    }

    public void UpdateLoginToFacebookButtonText()
    {
        LoginToFacebookButtonText.text = Localizer.text("LOGIN_TO_FACEBOOK");
    }

    public void creditsPressed()
    {
        creditsPanel.SetActive(true);
    }
    public void termsOfServicePressed()
    {
        GDPRPopup.ShowPopupDetails();
    }
    public void RestorePressed()
    {
        if (InternetConnectionManager.Instance.isConnected())
        {
            RestoreButtonShopPurchaser.RestorePurchases();
        }
        else
        {
                var ErrorReportingRef = noConnectionPopup.GetComponent<ErrorReporting>();
                noConnectionPopup.DisableAndroidBackButton();
                // When there is no connection, the message carries the same error code that the
                // report button's callback passes to ReportIssue, and OK closes the popup itself.
                noConnectionPopup.ShowPopup(Localizer.text("SYS_NO_CONNECTION_TITLE").ToUpper(), Localizer.text("SYS_NO_CONNECTION_MESSAGE").ToUpper()+"\n(error: 0.100.0)", "InternetConnectionCheckPopup", Localizer.text("OK").ToUpper(), "", Localizer.text("REPORT_ISSUE"), "", false, true, false, () =>
                {
                    noConnectionPopup.ClosePopup();
                }, null, () =>
                {
                    ErrorReportingRef.ReportIssue("0.100.0", "");
                });
            
            // Set after ShowPopup so a button press does not close the popup on its own, leaving
            // OK's callback to close it. The back button is hidden as well.
            noConnectionPopup.AutoCloseOnButtonClick = false;
            noConnectionPopup.BackButton.gameObject.SetActive(false);
        }
    }
    
    public void BloodSettingValueChanged(float value)
    {
        // Any slider value above zero counts as visible, and the choice is saved at once.
        GameData.Instance.SetPlayerBloodVisible((value > 0 ? true : false));
        GameData.Instance.savePlayerData();
    }

    /// <summary>
    /// Moves the slider to 1 or 0 to match the setting, then stores and saves the setting. Start
    /// calls this with the stored value so the slider matches saved data.
    /// </summary>
    public void ToggleBloodSetting(bool setting)
    {
        if (setting)
        {
            BloodSlider.value = 1.0f;
        }
        else
        {
            BloodSlider.value = 0.0f;
        }

        GameData.Instance.SetPlayerBloodVisible(setting);
        GameData.Instance.savePlayerData();
    }

    public void ShowLanguagesPopup()
    {
        // Languages are built before the popup is activated. The Android back button is pointed at
        // HideLanguagesPopup, which clears it again when the popup closes.
        LanguageSelectPopupHandlerRef.GenerateLanguages();
        LanguageSelectPopupHandlerRef.gameObject.SetActive(true);
        AndroidBackButtonManager.Instance.SetAndroidBackButton(HideLanguagesPopup);
    }

    void HideLanguagesPopup()
    {
        LanguageSelectPopupHandlerRef.gameObject.SetActive(false);
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
    }

    void ShowRestoreButton()
    {
    }

    public void displayRedisDebugConsole()
    {
       
    }

    public void OnExchangeBtn()
    {
        exchangePanel.SetActive(true);
    }
    public void OnContactBtn()
    {
        contactPanel.SetActive(true);
    }

    public void OnCloseBtn()
    {
        MenuPanelsManager.inst.ChangeActivePanel(closeFuncPanel);
        MenuNavigationBar.inst.ChangeActiveButton(closeFuncBtn);
    }

    public void OnLoginGameCenterBtn()
    {
    }
}
