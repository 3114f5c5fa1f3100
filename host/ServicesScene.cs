// The service parts of the scenes as the editor wired them: the consent switches, the name popup's close button, the options' Facebook, contact and
// game-services entries, the gem shop's invite tile (MainMenu); the debug canvas and the FPS counter (Game).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class ServicesScene
{
    public static void BuildMenu(MenuStateManager menu, PlayerPanelHandler options)
    {
        // The consent popup's settings page, shown at its settings step: each switch turns its consent on or off.
        PopupHandlerGDPR gdpr = options.GDPRPopup;
        foreach (var (toggle, update) in new (OnOffToggleHandler, UnityAction)[] { (gdpr.adsConsentToggle, gdpr.UpdateAdsConsent), (gdpr.analyticsConsentToggle, gdpr.UpdateAnalyticsConsent) })
        {
            toggle.transform.SetParent(gdpr.PrivacyPolicySettings.transform, false);
            toggle.gameObject.SetActive(true);
            Button button = toggle.gameObject.AddComponent<Button>();
            button.onClick.AddListener(toggle.Toggle);
            button.onClick.AddListener(update);
        }
        gdpr.PrivacyPolicySettings.SetActive(false);
        // The name popup's close button.
        menu.PopupScreen.CloseButton.AddComponent<Button>().onClick.AddListener(menu.PopupScreen.ClosePopup);
        // The options' Facebook entry, through the menu's Facebook login service.
        var facebook = GameScenes.Add("FacebookLoginService", "FacebookLoginService").GetComponent<FacebookLoginService>();
        facebook.MenuStateManager = menu;
        facebook.checkInternetConnection = menu.checkInternetConnection;
        facebook.PopupScreen = menu.PopupScreen;
        options.LoginToFacebookButton.onClick.AddListener(menu.ToggleFacebookLoginLogout);
        // The contact entry opens the contact panel; its support button opens the support site.
        options.contactButton.onClick.AddListener(options.OnContactBtn);
        options.contactPanel.SetActive(false);
        GameObject support = GameScenes.Add("SupportButton", "DrasaTix.VGCustomerSupport.VGCustomerSupport", "SupportButton", "UnityEngine.UI.Button, Stubs");
        support.transform.SetParent(options.contactPanel.transform, false);
        support.GetComponent<Button>().onClick.AddListener(support.GetComponent<SupportButton>().SupportButtonClicked);
        // The game services' sign-in entry.
        GameObject games = GameScenes.Add("GooglePlayGamesButton", "UnityEngine.UI.Button, Stubs", "GooglePlayGamesButton");
        games.transform.SetParent(options.transform, false);
        games.GetComponent<Button>().onClick.AddListener(games.GetComponent<GooglePlayGamesButton>().ChangeStatus);
        // The gem shop's invite tile (shown while invites are switched on remotely): its button shares an invite link.
        var invite = GameScenes.Add("InviteFriendButton", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs", "InviteFriendButton").GetComponent<InviteFriendButton>();
        invite.ScrollContentRect = menu.ShopPanelHandler.scrollHandler.GetComponent<ScrollRect>().content;
        invite.transform.SetParent(invite.ScrollContentRect, false);
        invite.GetComponent<Button>().onClick.AddListener(invite.InviteAFriend);
    }

    public static void BuildGame(LevelController level)
    {
        // The pause screen's debug canvas, opened by its debug button (shown in debug builds only).
        var debugCanvas = GameScenes.Add("DebugCanvas", "DebugCanvasHandler").GetComponent<DebugCanvasHandler>();
        debugCanvas.pauseScreen = level.pauseScreen;
        debugCanvas.gameObject.SetActive(false);
        level.pauseScreen.debugButton.AddComponent<Button>().onClick.AddListener(() => debugCanvas.gameObject.SetActive(true));
        // The FPS counter, measuring unseen; the level reads its median at the mission's end.
        GameScenes.Add("AFPSCounter", "AFPSCounterContainer");
    }
}
