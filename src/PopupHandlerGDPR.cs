/*
 * Runs a three-step consent popup (short info, longer details, and a settings view with two on/off
 * toggles) on one shared PopupHandler, then stores the player's choices. Each step calls
 * showPopupPart with its own text and handlers, and registers an Android back action that returns
 * to the previous step. The step before short info is acceptance itself. The adsConsent and
 * analyticsConsent fields are the working values. Only the settings step reads the toggles into
 * them, and acceptClicked writes them to GameData, logs them as an analytics event and closes the
 * popup.
 */
using UnityEngine;

public class PopupHandlerGDPR : MonoBehaviour
{
    public PopupHandler PopupHandler;
    public peltavik.Button PrivacyPolicyButton;
    
    public GameObject PrivacyPolicySettings;
    
    public OnOffToggleHandler adsConsentToggle;
    public OnOffToggleHandler analyticsConsentToggle;
    
    private bool adsConsent = true;
    private bool analyticsConsent = true;
        
    private const string privacyPolicyPublisher = "http://support.studio.example/policies";
    private const string privacyPolicyAds = "http://www.ironsrc.com/wp-content/uploads/2019/03/ironSource-Privacy-Policy.pdf";
    private const string privacyPolicyAnalytics = "https://www.swrve.com/company/privacy";

    /// <summary>
    /// Loads the stored choices into the toggles. For a player who has not completed the tutorial,
    /// both working consents start as true whatever is stored; only a returning player keeps the
    /// stored values until the toggles are read.
    /// </summary>
    private void OnEnable()
    {
        bool personalizedAds = GameData.Instance.GetGDPRPersonalizedAds();
        bool analyticsAndSupport = GameData.Instance.GetGDPRAnalyticsAndSupport();
        bool isReturningPlayer = GameData.Instance.isTutorialCompleted();
        
        adsConsentToggle.SetToggle(personalizedAds);
        analyticsConsentToggle.SetToggle(analyticsAndSupport);
        
        adsConsent = isReturningPlayer ? personalizedAds : true;
        analyticsConsent = isReturningPlayer ? analyticsAndSupport : true;
    }

    public void ShowPopup()
    {
        showSimpleInfoPart();
    }
    
    public void ShowPopupDetails()
    {
        showDetailsPart();
    }

    /// <summary>
    /// The first step: accepting closes the popup and the second button opens the details step. The
    /// Android back button here also accepts.
    /// </summary>
    private void showSimpleInfoPart()
    {
        GameData.Instance.setAndroidBackButtonAction(acceptClicked);
        showPopupPart(
            Localizer.text("GDPR_INFO").Replace("\\n", System.Environment.NewLine), 
            Localizer.text("SETTINGS"), 
            false, 
            () =>
            {
                acceptClicked();
            }, () =>
            {
                showDetailsPart();
            });
    }
    
    /// <summary>
    /// Hides the settings panel because this step shares the popup with the settings step. Going
    /// back from here returns to the short info step.
    /// </summary>
    private void showDetailsPart()
    {
        GameData.Instance.setAndroidBackButtonAction(showSimpleInfoPart);
        showPopupPart(
            Localizer.text("GDPR_INFO_MORE").Replace("\\n", System.Environment.NewLine), 
            Localizer.text("SETTINGS"), 
            true, 
            () =>
            {
                acceptClicked();
            }, () =>
            {
                showSettingsPart();
            });
        PrivacyPolicySettings.SetActive(false);
    }
    
    /// <summary>
    /// The body text is empty because the toggle panel takes its place, and the second button reads
    /// "BACK" and returns to details.
    /// </summary>
    private void showSettingsPart()
    {
        GameData.Instance.setAndroidBackButtonAction(showDetailsPart);
        showPopupPart(
            "", 
            Localizer.text("BACK"), 
            false, 
            () =>
            {
                acceptClicked();
            }, () =>
            {
                showDetailsPart();
            });
        // Reads the toggles on entry so that accepting without touching them still records what
        // they show.
        UpdateAdsConsent();
        UpdateAnalyticsConsent();
        PrivacyPolicySettings.SetActive(true);
    }
    
    /// <summary>
    /// Public so that a toggle's change event can refresh the working value while the settings step
    /// is open.
    /// </summary>
    public void UpdateAdsConsent()
    {
        adsConsent = adsConsentToggle.GetState();
    }
    
    public void UpdateAnalyticsConsent()
    {
        analyticsConsent = analyticsConsentToggle.GetState();
    }

    /// <summary>
    /// Clearing the back action first stops the Android back button from reopening a step after the
    /// popup is gone.
    /// </summary>
    private void acceptClicked()
    {
        GameData.Instance.setAndroidBackButtonAction(null);
        
        GameData.Instance.SetGDPRAnalyticsAndSupport(true);
        
        // GDPR log event
        SWRVE.EventBuilder GDPR = new SWRVE.EventBuilder();
        // The logged values are the working fields, so they match what is stored just below.
        GDPR.AddParam("adsConsent", adsConsent);
        GDPR.AddParam("analyticsConsent", analyticsConsent);
        SWRVE.SendEvent("popup.SettingsGDPR", GDPR);
            
        GameData.Instance.SetGetGDPRPopupWasShown(true);
        GameData.Instance.SetGDPRPersonalizedAds(adsConsent);
        GameData.Instance.SetGDPRAnalyticsAndSupport(analyticsConsent);

        // Saves at once so the choices and the shown flag persist even if the app closes right
        // after this.
        GameData.Instance.savePlayerData(true);
        PopupHandler.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every step goes through here. The privacy policy button always opens the publisher policy,
    /// and acceptAction and showMoreAction become the accept and second button handlers.
    /// </summary>
    private void showPopupPart(string text, string buttonText, bool showPrivacyPolicy, System.Action acceptAction, System.Action showMoreAction)
    {
        PopupHandler.ShowPopup(
            Localizer.text("INFO"),
            text,
            PopupHandler.name,
            Localizer.text("POPUP_NAME_ACCEPT"),
            Localizer.text("PRIVACY_POLICY"),
            buttonText,
            null,
            false, true, false,
            acceptAction,
            () =>
            {
                Application.OpenURL(privacyPolicyPublisher);
            }, showMoreAction
        );
        
        // The popup's back button appears only in the details step, the only caller passing true.
        PopupHandler.BackButton.gameObject.SetActive(showPrivacyPolicy);
        PopupHandler.DisableAndroidBackButton();
        // Keeps the popup open after a button press so the steps can replace each other.
        // acceptClicked closes it by deactivating the PopupHandler object.
        PopupHandler.AutoCloseOnButtonClick = false;
    }
    
    public void AdsPrivacyPolicyLink()
    {
        Application.OpenURL(privacyPolicyAds);
    }

    public void AnalyticsPrivacyPolicyLink()
    {
        Application.OpenURL(privacyPolicyAnalytics);
    }
}
