/*
 * Drives a Google Play Games login button. ChangeStatus checks connectivity, shows a fade overlay
 * and starts the login. Update breaks the attempt off with a failure popup if it is still pending
 * after TimeToLogIn seconds. The label is set to the login text on enable, and again on each
 * refresh, which also hides the achievements and leaderboard buttons once UpdateFrequency seconds
 * have passed. A separate countdown runs while timeToCheckGoogleConnection is positive. When it
 * expires, it logs out of Play services if GetDoNotAutomaticallyAuthGooglePlay returns false.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GooglePlayGamesButton : MonoBehaviour
{
    /// <summary>
    /// Set only in OnEnable, so once the first second has passed, RefreshButtonState runs on every
    /// frame.
    /// </summary>
    private float                           timeStamp;
    private float                           timeStampLogIn;
    private const float                     UpdateFrequency = 1f;
    private const float                     TimeToLogIn = 10f;

    /// <summary>
    /// True while a login is pending. Update uses it with timeStampLogIn as a timeout, and
    /// TurnOffFade clears it.
    /// </summary>
    private bool                            shouldCancelFade;
    [SerializeField] private Button         achievementsButton;
    [SerializeField] private Button         leaderboardsButton;
    [SerializeField] private Text           ButtonText;
    /// <summary>
    /// A negative value means idle. A positive value counts down in game time and triggers the
    /// logout check once, on the frame it reaches zero.
    /// </summary>
    private float                           timeToCheckGoogleConnection = -1;
    
    void OnEnable()
    {
        timeStamp = Time.time;
        ButtonText.text = Localizer.text("LOGIN_TO_GOOGLE");
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The timeout uses Time.time: a login started at 20 s is broken off on the first frame
        // after 30 s.
        if (shouldCancelFade && Time.time-timeStampLogIn>TimeToLogIn)
        {
            shouldCancelFade = false;
            EmergencyLogInBreak();
        }

        if (Time.time - timeStamp > UpdateFrequency)
        {
            RefreshButtonState();
        }
        
        if (timeToCheckGoogleConnection > 0f)
        {
            timeToCheckGoogleConnection -= Time.deltaTime;

            if (timeToCheckGoogleConnection <= 0f)
            {
                if (GameData.Instance.GetDoNotAutomaticallyAuthGooglePlay() == false)
                {
                    SocialManager.Instance.LogoutPlayGameServices();
                }
            }
        }
    }

    private void RefreshButtonState()
    {
        ButtonText.text = Localizer.text("LOGIN_TO_GOOGLE");
        achievementsButton.gameObject.SetActive(false);
        leaderboardsButton.gameObject.SetActive(false);
    }

    private IEnumerator RetryCheckConnectionRoutine()
    {
        yield return CoroutineUtils.Realtime.WaitFor100Ms;
        ChangeStatus();
    }
    
    private void RetryCheckConnection()
    {
        StartCoroutine(RetryCheckConnectionRoutine());
    }
    
	public void ChangeStatus()
    {
        if (InternetConnectionManager.Instance.isConnected() == false)
        {
            // showPopup is handed RetryCheckConnection, which re-runs this method 100 ms later. A
            // true result returns early; a false result lets the login go ahead without a
            // connection.
            if (MenuStateManager.Instance.checkInternetConnection.showPopup(RetryCheckConnection))
            {
                return;
            }
        }
        else
        {
            // When online, login proceeds only if CheckSwimErrors returns true.
            if (MenuStateManager.Instance.CheckSwimErrors() == false)
            {
                return;
            }
        }
        
        
        // The back-button action is replaced with an empty one while the fade overlay is up.
        GameData.Instance.setAndroidBackButtonAction(() => { });
        FadeManager.Instance.Fade.SetActive(true);
        timeStampLogIn = Time.time;
        shouldCancelFade = true;
        SocialManager.Instance.LogInGooglePlayGames();
    }

    /// <summary>
    /// Runs on timeout. It logs out, then shows a failure popup that is given TurnOffFade. The back
    /// button also calls TurnOffFade and closes the popup, so either way removes the overlay.
    /// </summary>
    void EmergencyLogInBreak()
    {
        SocialManager.Instance.LogoutPlayGameServices();
        GameData.Instance.setAndroidBackButtonAction(() =>
        {
            TurnOffFade();
            MenuStateManager.Instance.PopupScreen.ClosePopup();
        });
        MenuStateManager.Instance.PopupScreen.ShowPopup(Localizer.text("GOOGLE_PLAY_FAIL_CAPTION"), 
            Localizer.text("GOOGLE_PLAY_FAIL_MSG"),
            "GOOGLE_FAIL",
            Localizer.text("OK"),
            null, null, null,true, false, false, TurnOffFade, null, null
        );
    }

    /// <summary>
    /// Ends a login attempt: clears the pending flag, hides the fade overlay and resets the
    /// back-button action to null.
    /// </summary>
    void TurnOffFade()
    {
        shouldCancelFade = false;
        FadeManager.Instance.Fade.SetActive(false);
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    public void ShowAchievements()
    {
        
    }

    public void ShowLeaderboard()
    {
    }

}
