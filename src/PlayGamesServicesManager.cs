/*
 * Handles Google Play Games sign-in and sign-out. Sign-in reports its success or failure as a
 * Crashlytics key. Sign-out saves a flag that stops automatic re-authentication, then logs the
 * change.
 */
using UnityEngine;

public class PlayGamesServicesManager
{
    public void InitPlayGamesPlatform()
    {
    }

	public void LogIn()
    {
        Social.localUser.Authenticate(success => CrashlyticsHelper.SetKeyValue<bool>("GPGS_Logged_In", success));
    }
	
    public void LogoutFromPlayGamesPlatform() {
        // Sign-out only has an effect on Android; on other platforms nothing is saved or logged.
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        // The flag is set before the save call so that the save includes it.
        GameData.Instance.SetDoNotAutomaticallyAuthGooglePlay(true);
        GameData.Instance.savePlayerData(true);
        CrashlyticsHelper.SetKeyValue<bool>("GPGS_Logged_In", false);
        CrashlyticsHelper.Log("User logged out from Google PLay Games");
    }

    private void FullLoginToPlayGamesPlatform() {
    }

    public void SetLeaderboardsScore(long score, string leaderboardsId) {
    }

    public void ShowLeaderboard(string leaderboardsId) {
    }

    public void UnlockAchievementOnPlayGamesPlatform(string achID) {
    }

    public void ShowGoogleGamesPlatformAchievements() {
    }
}
