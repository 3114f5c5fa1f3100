/*
 * Toggles Facebook login from a menu button. It first checks the connection and profile-sync
 * errors, then either logs out or asks for the public profile permission. A successful login sets
 * a flag that the next logout uses to send one analytics event. A one-second window counted down
 * in Update blocks double taps.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookLoginService : MonoBehaviour
{
	public MenuStateManager MenuStateManager;

	public CheckInternetConnection checkInternetConnection;

	public PopupHandler PopupScreen;

	private float fbLoginLogoutDoubleTapPreventTime;

	private bool previousFBLoggedIn;

	private bool loginWithFBToSWIM;

	private bool logoutSemaphore;

	public static FacebookLoginService Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
	}

	private void Update()
	{
		// Counts down in unscaled time, so the guard also expires while the game is paused.
		fbLoginLogoutDoubleTapPreventTime -= Time.unscaledDeltaTime;
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	private void RetryCheckConnection()
	{
		StartCoroutine(RetryCheckConnectionRoutine());
	}

	private IEnumerator RetryCheckConnectionRoutine()
	{
		yield return CoroutineUtils.Realtime.WaitFor100Ms;
		ToggleFacebookLoginLogout();
	}

	public void ToggleFacebookLoginLogout()
	{
		if (!InternetConnectionManager.Instance.isConnected())
		{
			// With no connection, a shown popup ends the call and passes RetryCheckConnection,
			// which runs the toggle again 100 ms later. If no popup is shown, the toggle carries
			// on.
			if (checkInternetConnection.showPopup(RetryCheckConnection))
			{
				return;
			}
		}
		else if (!MenuStateManager.CheckSwimErrors())
		{
			return;
		}
		// Any time left from the last tap blocks this one; otherwise the guard is set for one
		// second.
		if (!(fbLoginLogoutDoubleTapPreventTime <= 0f))
		{
			return;
		}
		fbLoginLogoutDoubleTapPreventTime = 1f;
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
			UserLogout();
		}
		else
		{
			FB.LogInWithReadPermissions(new List<string> { "public_profile" }, result =>
			{
				if (FB.IsLoggedIn)
					BeginRegisteringWithFBAndSWIM();
				else
					LoginErrorOccured();
			});
		}
	}

	public bool IsLogginInProgress()
	{
		return false;
	}

	private void BeginRegisteringWithFBAndSWIM()
	{
		logoutSemaphore = true;
	}

	private void LoginErrorOccured()
	{
	}

	private void ConflictOccured()
	{
		PopupScreen.ShowPopup(Localizer.text("FACEBOOK"), Localizer.text("FACEBOOK_CONTINUE_PROGRESS"), "FACEBOOK_PROGRESS_POPUP", Localizer.text("YES"), Localizer.text("LOG_OUT"), null, null, false, false, false, delegate
		{
		}, delegate
		{
			UserLogout();
		}, null);
	}

	private void UserLogout()
	{
		// The flag is set only after a successful login, so the sync event is sent at most once
		// per login.
		if (logoutSemaphore)
		{
			logoutSemaphore = false;
			SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
			eventBuilder.AddParam("choice", "logout");
			SWRVE.SendEvent("profile.syncpopup", eventBuilder);
		}
	}

	private static void DownloadRemoteProfileAction()
	{
	}
}
