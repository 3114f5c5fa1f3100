using System;
using UnityEngine;

/// <summary>
/// Turns on a fallback object while a checked connection is down, and shows a no-connection popup
/// with retry.
/// </summary>
public class CheckInternetConnection : MonoBehaviour
{
    public bool checkConnectionInTheBackground = true;
    public bool showNoConnectionPopup = true;
    public PopupHandler noConnectionPopup;

    public GameObject zombieGameObject;

    private bool _needToSendConnectionOffEvent = true;
    private bool _showNativePopup;

    void Start()
    {
        // A remote setting chooses the native OS popup over the in-game one; it defaults to the
        // in-game popup.
        _showNativePopup = SWRVE.GetResourceAttribute<bool>("InternetConnectionPopup", "ShowNativePopup", false);
    }
    
    void Update()
    {
        if(checkConnectionInTheBackground && InternetConnectionManager.Instance.wasConnectionChecked() && !InternetConnectionManager.Instance.isConnected())
        {
            zombieGameObject.SetActive(true);
        }
        else if (zombieGameObject.activeSelf && InternetConnectionManager.Instance.isConnected())
        {
            zombieGameObject.SetActive(false);
        }
        
        // The flag is rearmed once the connection returns.
        if (!_needToSendConnectionOffEvent && InternetConnectionManager.Instance.isConnected())
        {
            _needToSendConnectionOffEvent = true;
        }
    }

    /// <summary>
    /// This method displays a popup that informs the user that the connection is missing.
    /// Also, the method offers an option to retry by calling the passed in delegate.
    /// </summary>
    /// <param name="retryDelegate">The delegate to call when the retry button is selected.</param>
    /// <returns> Returns a boolean if the popup was *supposed* to be shown. (if "showNoConnectionPopup" is set to false, it doesn't show it, but returns true anyway)</returns>
    public bool showPopup(Action retryDelegate = null)
    {
        // This returns false when popups are disabled, not true as the summary says.
        if (!showNoConnectionPopup) {
           return false;
        }
        
        // Nothing is shown again while the popup is already open, but true is still returned.
        if (!noConnectionPopup.gameObject.activeSelf)
        {
            // Wrapped so a null retry delegate is safe to invoke.
            Action retryAction = () =>
            {
                if (retryDelegate != null)
                {
                    retryDelegate();
                }
            };

            if (_showNativePopup)
            {
                Utils.showNativePopup(Localizer.text("SYS_NO_CONNECTION_TITLE"), 
                    Localizer.text("SYS_NO_CONNECTION_MESSAGE"), 
                    Localizer.text("SYS_NO_CONNECTION_RETRY"), 
                    retryAction, 
                    retryAction);
            }
            else
            {
                ErrorReporting ErrorReportingRef = noConnectionPopup.GetComponent<ErrorReporting>();
                string ErrorNum = "0.100.0"; // In here we don't have the so called "Error Type" so the error type that represent a network issue will always be ""
                string message = Localizer.text("SYS_NO_CONNECTION_MESSAGE");
                
                noConnectionPopup.DisableAndroidBackButton();
                noConnectionPopup.ShowPopup(
                    Localizer.text("SYS_NO_CONNECTION_TITLE").ToUpper(),
                    message.ToUpper() + "\n(error: " + ErrorNum + ")", 
                    "InternetConnectionCheckPopup", 
                    Localizer.text("SYS_NO_CONNECTION_RETRY").ToUpper(), 
                    "",
                    Localizer.text("REPORT_ISSUE"), "", false, true, false, retryAction, null, () =>
                    {
                        ErrorReportingRef.ReportIssue(ErrorNum, "");
                    });
                // The popup stays open after a button press and back navigation is disabled, so
                // the player must retry.
                noConnectionPopup.AutoCloseOnButtonClick = false;
                noConnectionPopup.BackButton.gameObject.SetActive(false);
            }
            
            
            if (_needToSendConnectionOffEvent)
            {
                _needToSendConnectionOffEvent = false;  
            }
        }
        
        return true;
    }
}
