/*
 * Shows a tile that offers special event tickets for a Facebook login and hides itself when the
 * remote feature flag is off or the tickets were already claimed. Clicking it opens a popup whose
 * OK action toggles the Facebook login, and getTickets grants the tickets once and saves the
 * claimed flag.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class TicketsForFacebookTileHandler : MonoBehaviour
{
    public Text TicketCountText;
    public PopupHandler PopupHandler;

    private void OnDisable()
    {
        // Hiding the open popup here also clears the back button action that the click handler
        // registered for it.
        if (PopupHandler.gameObject.activeSelf)
        {
            PopupHandler.gameObject.SetActive(false);
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        }
    }

    private void OnEnable()
    {
        bool isEnabled = SWRVE.GetResourceAttribute<bool>("Features", "TicketsForFacebook");
        if (!isEnabled || GameData.Instance.isFacebookTicketsClaimed())
        {
            gameObject.SetActive(false);
            return;
        }

        // The amount shown equals the current stage entry cost, which is the same amount
        // getTickets grants.
        TicketCountText.text = string.Format("x{0}", GameData.Instance.GetCurrentStageEnterCost());
    }

    public void TicketsForFacebookClicked()
    {
        // Clicks are ignored while a login is still in progress.
        if(FacebookLoginService.Instance.IsLogginInProgress())
        {
            return;
        }

        string titleText = Localizer.Instance.getLocalizedText("CLAIM_FREE_REWARDS_TITLE");
        string descriptionText = Localizer.Instance.getLocalizedText("CLAIM_FREE_REWARDS_DESCRIPTION");
        string cancelButtonText = Localizer.Instance.getLocalizedText("CLAIM_FREE_REWARDS_BACKBUTTON");
        string okButtonText = Localizer.Instance.getLocalizedText("CLAIM_FREE_REWARDS_OKBUTTON");

        PopupHandler.ShowPopup
        (
            titleText, descriptionText, 
            titleText, okButtonText, cancelButtonText,
            null, null, false, false, false,
            () =>
            {
                FacebookLoginService.Instance.ToggleFacebookLoginLogout();
                AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
            },
            () => { AndroidBackButtonManager.Instance.SetAndroidBackButton(null); }
        );

        // This is registered after the popup opens, so the back button closes it and then clears
        // itself.
        AndroidBackButtonManager.Instance.SetAndroidBackButton(() =>
        {
            PopupHandler.gameObject.SetActive(false);
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        });
    }

    public void getTickets()
    {
        // Tickets and the claimed flag are both set before the save, so both are stored together.
        GameData.Instance.addSpecialEventTickets(GameData.Instance.GetCurrentStageEnterCost(), "FacebookLogin");
        GameData.Instance.setFacebookTicketsClaimed(true);
        GameData.Instance.savePlayerData();
        gameObject.SetActive(false);
    }
}
