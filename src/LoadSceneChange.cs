/*
 * Drives the loading screen. Start keeps the screen awake, computes quality settings and hides the
 * popup's back button, then either syncs data from the server (online) or goes straight to
 * waiting. Both the success and the failure callbacks of the sync lead to WaitToLeave, which polls
 * each frame until GameData has a player and then loads MainMenu. The third callback opens a retry
 * popup whose OK button runs Sync again. The other helpers show error popups and track SWRVE and
 * internet connection state.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;

public class LoadSceneChange : MonoBehaviour
{
    private bool connectionCheckDelayComplete;
    private float              swrveResponseTime;
    private const float swrveResponseTimeOut = 50f;
    private bool               requirementsCheckComplete;
    
    [SerializeField]
    private PopupHandler popupHandler;
    
    public PopupHandlerGDPR popupHandlerGDPR;
    private static bool socialManagerInitCalled;
    private static bool holdOnLoading;
    private static bool interstitialStateSet;
    private float              swimResponseTime;
    private const float swimResponseTimeOut = 40f;

    /// <summary>
    /// Set in Awake, so it points to the most recently created instance.
    /// </summary>
    public static LoadSceneChange inst;

    private void Awake()
    {
        inst = this;
    }

    protected virtual void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        swrveResponseTime = 0;

        QualityManager.CalculateQualitySettings();

        // The popup must stay open until a button is chosen, and its back button stays hidden so
        // it cannot be dismissed.
        popupHandler.AutoCloseOnButtonClick = false;
        popupHandler.BackButton.gameObject.SetActive(false);

        if (ModeSetting.inst.isOnline)
        {
            Sync();
        }
        else
        {
            StartCoroutine(WaitToLeave());
        }
    }
    
    private void Sync()
    {
        // A retry re-enters this method from the top, so each attempt issues a new server sync.
        GameData.Instance.SyncDataFromServer(
                                              () =>
                                              {
                                                  StartCoroutine(WaitToLeave());
                                              },
                                              (reason) =>
                                              {
                                                  StartCoroutine(WaitToLeave());
                                              },
                                              () => { ShowRetryPopup(Sync); });
    }

    public void ShowRetryPopup(System.Action onRetry)
    {
        popupHandler.DisableAndroidBackButton();
        popupHandler.ShowPopup(Localizer.text("SYS_NO_CONNECTION_TITLE"), Localizer.text("SYS_NO_CONNECTION_MESSAGE"), "SWIM_MAITANANCE",
                               Localizer.text("SYS_NO_CONNECTION_RETRY"), Localizer.text("EXIT"), Localizer.text("REPORT_ISSUE"), 
                               _ok: () =>
                                                        {
                                                            // Loading is released before the retry runs, and the
                                                            // popup closes only after onRetry returns.
                                                            holdOnLoading = false;
                                                            onRetry();
                                                            popupHandler.ClosePopup();
                                                        }, _back: Utils.ForceQuit);
        popupHandler.AutoCloseOnButtonClick = false;
        popupHandler.BackButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the no-connection popup with a caller-supplied message; both the OK and back buttons
    /// call Utils.ForceQuit.
    /// </summary>
    public void ShowNotifyPopup(string msg)
    {
        popupHandler.DisableAndroidBackButton();
        popupHandler.ShowPopup(Localizer.text("SYS_NO_CONNECTION_TITLE"), msg, "SWIM_MAITANANCE",
                                Localizer.text("SYS_NO_CONNECTION_RETRY"), Localizer.text("EXIT"), Localizer.text("REPORT_ISSUE"),
                                _ok: () =>
                                {
                                    Utils.ForceQuit();
                                }, _back: Utils.ForceQuit);
        popupHandler.AutoCloseOnButtonClick = false;
        popupHandler.BackButton.gameObject.SetActive(false);
    }
    
    private void showGDPRPopup()
    {
        popupHandlerGDPR.ShowPopup();
    }
    
    private IEnumerator WaitToLeave()
    {
        // Checks once per frame with no time limit, so loading waits for as long as Player stays
        // null.
        while (GameData.Instance.Player == null)
        {
            yield return null;
        }

        leaveLoadingScreen();
    }

    private void leaveLoadingScreen()
    {
        Utils.initializeSystemTime();
        TransitionManager.Instance.activeScene = "MainMenu";
        SceneManager.LoadScene("MainMenu");
        enabled = false;
    }

    /// <summary>
    /// Adds frame time only while SWRVE resources are not ready. After 50 seconds of waiting (about
    /// 3000 frames at 60 fps) it returns false and opens a maintenance popup with a single exit
    /// button. The popup opens only if its object is not already active, so later calls do not
    /// reopen it, and the timer is reset only in Start.
    /// </summary>
    private bool checkSWRVEConnection()
    {
        var connected = Utils.isSwrveInitializedAndDownloadedResources();
        if (!connected)
        {
            swrveResponseTime += Time.deltaTime;
        }
        if (swrveResponseTime > swrveResponseTimeOut)
        {
            connected = false;
            holdOnLoading = true;
            if (!popupHandler.gameObject.activeInHierarchy)
            {
                var ErrorReportingRef = popupHandler.GetComponent<ErrorReporting>();
                popupHandler.DisableAndroidBackButton();
                popupHandler.ShowPopup(Localizer.text("INFO"), Localizer.text("SWRVE_MAINTENANCE").ToUpper() + "\n(error: 1.503.0)", "SWRVE_MAITANANCE",
                                       Localizer.text("EXIT"), "", Localizer.text("REPORT_ISSUE"), null, false, true, false, Utils.ForceQuit, null,
                                       () =>
                                       {
                                           ErrorReportingRef.ReportIssue("1.503.0", "");
                                       });
                popupHandler.AutoCloseOnButtonClick = false;
                popupHandler.BackButton.gameObject.SetActive(false);
            }
        }

        return connected;
    }

    
    private IEnumerator connectionCheckDelay()
    {
        // Forces a fresh check, then waits 200 ms of real time before isOnline can report true.
        InternetConnectionManager.Instance.forceCheckConnection();
        yield return CoroutineUtils.Realtime.WaitFor200Ms;
        connectionCheckDelayComplete = true;
    }

    private bool isOnline()
    {
        return InternetConnectionManager.Instance.isConnected() && connectionCheckDelayComplete;
    }

    /// <summary>
    /// The single button calls DeviceMemoryVerification.Instance.CloseApplication.
    /// </summary>
    public void ShowLowMemoryPopup()
    {
        popupHandler.ShowPopup(Localizer.text("DEVICE_CONFIGURATION_TITLE").ToUpper(), Localizer.text("DEVICE_CONFIGURATION_MESSAGE").ToUpper(), "DeviceConfiguractionPopup",
                Localizer.text("DEVICE_CONFIGURATION_POPUP_QUIT").ToUpper(), "", "", "", true, false, false,
                DeviceMemoryVerification.Instance.CloseApplication, null, null);
    }
}
