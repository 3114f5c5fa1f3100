/*
 * MonoBehaviour that fronts a PlayGamesServicesManager and survives scene loads. Init sets up the
 * Google Play Games platform, signs in unless GameData says not to auto-authenticate, then runs
 * the Facebook steps. The remaining methods forward achievement and leaderboard calls to the
 * manager. Instance finds the object in the scene on first use, and Awake keeps only the first
 * SocialManager across scene loads.
 */
using UnityEngine;

public class SocialManager : MonoBehaviour
{
	public void Init()
	{
		InitGooglePlayGames();
		if( !GameData.Instance.GetDoNotAutomaticallyAuthGooglePlay() )
		{
			LogInGooglePlayGames();
		}
		InitFB();
		CheckFaceBookAutologin();

	}

	PlayGamesServicesManager currentPlayGamesManager = new PlayGamesServicesManager();

	public void InitGooglePlayGames()
	{
		currentPlayGamesManager.InitPlayGamesPlatform();
	}

	public void LogInGooglePlayGames()
	{
		currentPlayGamesManager.LogIn();
	}

	public void LogoutPlayGameServices()
	{
		currentPlayGamesManager.LogoutFromPlayGamesPlatform();
	}

	void InitFB()
	{

	}

	void CheckFaceBookAutologin()
	{

	}

	public void UnlockAchievement( string achID )
	{
		currentPlayGamesManager.UnlockAchievementOnPlayGamesPlatform( achID );
	}

	public void ShowAchievements()
	{
		currentPlayGamesManager.ShowGoogleGamesPlatformAchievements();
	}

	public void SetLeaderboardsScore( string leaderboardId, long score )
	{
		currentPlayGamesManager.SetLeaderboardsScore( score, leaderboardId );
	}

	public void ShowLeaderboard( string leaderboardId )
	{
		currentPlayGamesManager.ShowLeaderboard( leaderboardId );
	}

	/// <summary>
	/// Unlocks an achievement only at levels 5, 10, 15, 20 and 25. Every call posts the level as a
	/// leaderboard score.
	/// </summary>
	public void PlayerLevelUp( int level )
	{
		//Check achievement
		switch( level )
		{
			case 5:
				Instance.UnlockAchievement( "<ACHIEVEMENT_REACH_LEVEL_5_ID>" );
				break;
			case 10:
				Instance.UnlockAchievement( "<ACHIEVEMENT_REACH_LEVEL_10_ID>" );
				break;
			case 15:
				Instance.UnlockAchievement( "<ACHIEVEMENT_REACH_LEVEL_15_ID>" );
				break;
			case 20:
				Instance.UnlockAchievement( "<ACHIEVEMENT_REACH_LEVEL_20_ID>" );
				break;
			case 25:
				Instance.UnlockAchievement( "<ACHIEVEMENT_REACH_LEVEL_25_ID>" );
				break;
		}
		Instance.SetLeaderboardsScore( "<LEADERBOARD_BEST_LEVEL_ID>", level );
	}

	/// <summary>
	/// Static, so it stays set across scene loads; every later SocialManager's Awake destroys its
	/// own component, not its GameObject.
	/// </summary>
	private static bool created = false;
	static SocialManager instance = null;
	public static SocialManager Instance
	{
		get
		{
			if( instance == null )
			{
				// Looked up lazily; it stays null when no SocialManager exists in the loaded
				// scenes.
				instance = FindObjectOfType<SocialManager>();
			}
			return instance;
		}
	}

	void Awake()
	{
		if( !created )
		{
			DontDestroyOnLoad( gameObject );
			created = true;
		}
		else
		{
			Destroy( this );
		}
	}
}
