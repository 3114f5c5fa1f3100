/*
 * These xUnit tests drive the game through its real scenes, frame by frame, against a GameServer
 * that the tests seed with images, activities, link ads and league prizes, move forward in time,
 * and stop and restart on the same port. Most tests reach the main menu through the inherited
 * StartToMainMenu and then tap UI buttons. They poll with RunUntil, because server answers and
 * textures arrive frames later. Several kinds of state outlive a single step: PlayerPrefs, the
 * server's records and profile, and Application.internetReachability, which tests restore in
 * finally blocks. Helpers chain together: StartHorde, ClearWaves, then Result or PlayerFalls play
 * a horde run, while PostRecord places rivals on the league boards through the game's own Http
 * loader.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

// The jobs that rest on the game server: cloud profile, modes, daily sign-in, gifts, leagues, banners.
public class ServerTests : GameTest
{
    /// <summary>
    /// Read anew on each access; the profile assertions fetch the server's saved profile under this
    /// id.
    /// </summary>
    static string PlayerId => BelveDex.Utils.GetUniqueDeviceId();

    // The menu has asked the server for its time (milliseconds since 1970) and has not counted it on by much.
    static bool ServerTimeKnown() => Math.Abs(GameServer.NowMilliseconds - ZalviToServer.inst.serverTime) < 60000;

    // A new start of the player on the same device: a fresh engine; PlayerPrefs stay in the data folder.
    static void Restart()
    {
        // The engine is reset before the scenes are installed again, so the scenes register with
        // the fresh engine rather than the old one.
        EngineLoop.Reset();
        GameScenes.Install();
    }

    // Job 3: progress saved in the menu goes up with the save; a fresh install on the same device takes it back at loading, its blank profile overwriting nothing.
    [Fact]
    public void SavedProgressReachesTheServerAndAFreshInstallTakesItBack()
    {
        StartToMainMenu();
        // Adds the difference rather than a fixed amount, so the total is exactly 55 from any
        // start: with 12 gems it adds 43, with 70 it adds -15.
        GameData.Instance.addGems(55 - GameData.Instance.getGems(), "test");
        // One frame lets the save reach the server before its profile is read back.
        GameScenes.Frame();
        Assert.Contains("\"gems\":55", GameServer.GetProfile(PlayerId));

        // With local data wiped, only the server copy can bring the 55 gems back.
        PlayerPrefs.DeleteAll();
        Restart();
        StartToMainMenu();

        Assert.Equal(55, GameData.Instance.getGems());
        // The second profile check shows that the fresh install's blank profile did not replace
        // the server copy.
        Assert.Contains("\"gems\":55", GameServer.GetProfile(PlayerId));
    }

    [Fact]
    public void LoadingAsksToRetryWhileTheServerIsDownAndGoesOnWhenItIsBack()
    {
        // The port is read before Stop so that the server can come back at the address the game
        // already uses.
        int port = new Uri(GameServer.BaseUrl).Port;
        GameServer.Stop();
        try
        {
            // Starts from the splash instead of StartToMainMenu, so the loading path itself meets
            // the stopped server.
            EngineLoop.LoadFirstScene();
            Image splashImage = UnityEngine.Object.FindObjectOfType<Spalsh>().GetComponentInChildren<Image>();
            // The splash image only becomes tappable once it waits for the player's tap.
            RunUntil(() => splashImage.raycastTarget, what: "the splash asking for a tap");
            GameScenes.Tap(splashImage.GetComponent<Button>());
            // The retry popup sits under the loader's instance, so both must exist before the
            // popup is looked up.
            RunUntil(() => LoadSceneChange.inst != null && LoadSceneChange.inst.GetComponentInChildren<PopupHandler>() != null, what: "the retry popup");
            PopupHandler popup = LoadSceneChange.inst.GetComponentInChildren<PopupHandler>();
            // One more frame shows that the loader stays in LoadingScene instead of moving on
            // without the server.
            GameScenes.Frame();
            Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);

            // The server is started before OK is tapped, so the retry finds it up.
            GameServer.Start(port);
            GameScenes.Tap(popup.OkButton);

            RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", what: "the main menu");
        }
        finally
        {
            // Runs even when an assertion fails, so later tests still find a server on this port.
            GameServer.Start(port);
        }
    }

    [Fact]
    public void DailySignInGivesTodaysRewardOncePerServerDay()
    {
        StartToMainMenu();
        GiftNaviBar bar = GiftNaviBar.inst;
        // The panel's sign-in state follows the server day, so the test waits for the server time
        // before opening it.
        RunUntil(ServerTimeKnown, what: "the server time");
        GameScenes.Tap(bar.dailyBtn);
        DailySignPanel panel = UnityEngine.Object.FindObjectOfType<DailySignPanel>();
        int coins = GameData.Instance.getCoins();

        // Day one of the sign-in pays 100 coins, which the following asserts check in the data and
        // in the top bar's text.
        GameScenes.Tap(panel.signBtn);

        Assert.Equal(coins + 100, GameData.Instance.getCoins());
        Assert.Equal((coins + 100).ToString(), TopNaviBar.inst.coin.text);
        Assert.Equal(1, GameData.Instance.Player.signDay);
        // The sign button is hidden and the got-tip is shown, so a second sign-in on the same day
        // is not offered.
        Assert.False(panel.signBtn.gameObject.activeSelf);
        Assert.True(panel.gotTip.gameObject.activeSelf);

        // Moving the server clock a day and reloading the menu makes the new menu ask the server
        // time again.
        GameServer.AdvanceClock(TimeSpan.FromDays(1));
        SceneManager.LoadScene("MainMenu");
        // Comparing against the old bar ensures the condition reads the reloaded scene's bar and
        // not the destroyed one.
        RunUntil(() => GiftNaviBar.inst != bar && ServerTimeKnown(), what: "the server time again");
        GameScenes.Tap(GiftNaviBar.inst.dailyBtn);
        panel = UnityEngine.Object.FindObjectOfType<DailySignPanel>();
        Assert.True(panel.signBtn.gameObject.activeSelf);
        // Gems are read before the day-two reward: 5 gems, doubled by the ad to 10.
        int gems = GameData.Instance.getGems();
        // Job 25: the next day's reward doubled by the watch-ad button, after its ad.
        GameScenes.Tap(panel.watchAdBtn);
        // The ad is proven through the log line that names the ad id for the DoubleReward
        // position.
        Assert.Contains(Debug.Messages, m => m.message.Contains("ad of " + AdsManager.inst.player.GetId(AdsPos.DoubleReward) + " played"));
        Assert.Equal(gems + 2 * 5, GameData.Instance.getGems());
        Assert.Equal(2, GameData.Instance.Player.signDay);
    }

    // Job 22: the three days' chest left untaken stays on offer after the next sign-in.
    [Fact]
    public void AnUntakenDailyChestStaysOnOfferAfterTheNextSignIn()
    {
        StartToMainMenu();
        RunUntil(ServerTimeKnown, what: "the server time");
        // Progress is set straight to 3 so that the chest button is on offer before any sign-in.
        GameData.Instance.Player.dailyChestProgress = 3;
        GameScenes.Tap(GiftNaviBar.inst.dailyBtn);
        DailySignPanel panel = UnityEngine.Object.FindObjectOfType<DailySignPanel>();
        Assert.True(panel.getChestBtn.gameObject.activeSelf);

        // Signing in changes the daily progress; the chest must still be offered afterwards.
        GameScenes.Tap(panel.signBtn);

        Assert.True(panel.getChestBtn.gameObject.activeSelf);
    }

    [Fact]
    public void ServerGiftIsShownAndClaimedOnce()
    {
        // The image is registered under the name that the activity below refers to.
        GameServer.AddImage("gift", 64, 64);
        // The activity's reward is 100 coins; the test does not rely on the middle argument.
        GameServer.AddActivity("Gift", TimeSpan.FromDays(1), "gift", new GameServer.Reward((int)DailyRewardType.Coin, 0, 100));
        StartToMainMenu();
        GiftNaviBar bar = GiftNaviBar.inst;
        // The icon texture is downloaded after the menu starts, so the test waits for it before
        // checking the button and label.
        RunUntil(() => bar.giftIcon.texture != null, what: "the gift icon");
        Assert.True(bar.giftBtn.gameObject.activeSelf);
        Assert.Equal("Gift", bar.giftLabel.text);
        // A width of 64 shows that the texture came from the server's image.
        Assert.Equal(64, bar.giftIcon.texture.width);
        GameScenes.Tap(bar.giftBtn);
        // Coins are read after the panel opens and before the claim, so only the claim's payment
        // is counted.
        int coins = GameData.Instance.getCoins();

        GameScenes.Tap(bar.giftPanel.getBtn);
        // The panel closes only after the claim finishes, which may take frames.
        RunUntil(() => !bar.giftPanel.gameObject.activeSelf, what: "the claimed gift");

        Assert.Equal(coins + 100, GameData.Instance.getCoins());
        Assert.Equal((coins + 100).ToString(), TopNaviBar.inst.coin.text);
        // The gift button is hidden after the claim.
        Assert.False(bar.giftBtn.gameObject.activeSelf);
    }

    [Fact]
    public void LobbyBannerShowsTheServersAdAndOpensItsLink()
    {
        GameServer.AddImage("ad1", 300, 100);
        // A link ad that uses the ad1 image; the test does not depend on its first two arguments.
        GameServer.AddLinkAd(1, false, "https://promo.example/self", "ad1");
        StartToMainMenu();
        LinkAds banner = UnityEngine.Object.FindObjectOfType<LinkAds>();

        Assert.True(banner.linkObj.gameObject.activeSelf);
        Assert.Equal(300, banner.linkObj.texture.width);
        GameScenes.Tap(banner.linkObj.GetComponent<Button>());
        // Part of the opened link is percent-encoded, so one check reads it raw and the other
        // reads it after unescaping.
        Assert.Contains("openadurl", Application.lastOpenedURL);
        Assert.Contains("selfad", Uri.UnescapeDataString(Application.lastOpenedURL));

        // Leaving the lobby for a mode takes the banner away.
        GameScenes.Tap(UnityEngine.Object.FindObjectOfType<ModePanel>().blocks[1].goBtn);
        // The banner reference is kept from the lobby, so it is checked after the Game scene
        // loads.
        RunUntil(() => SceneManager.GetActiveScene().name == "Game", what: "the game scene");
        Assert.False(banner.linkObj.gameObject.activeSelf);
    }

    // Another player's league record, sent to the server as the game sends one.
    static void PostRecord(string player, string league, int value)
    {
        // Both the success and the failure callback set done, so the wait ends on either outcome.
        // The JSON body carries playerid, usetime and leaguetype.
        bool done = false;
        Http.inst.Load(GameServer.BaseUrl + "zombieblastcrew_android/index.php/Leaderboard/updateleaguerecord", r => done = true, () => done = true,
            "{\"playerid\":\"" + player + "\",\"usetime\":" + value + ",\"leaguetype\":\"" + league + "\"}");
        // Waits at most 60 frames; the result of the wait is not checked.
        GameScenes.RunUntil(() => done, 60);
    }

    // A rival on the league boards, then the player's killing-feast best sent to its league, where it places first.
    static Tournament PlayerPlacedInTheFeastLeague()
    {
        // rival-a posts one record to each of two leagues, GetCarter and Quickattack, so it stands
        // on more than one board.
        PostRecord("rival-a", "GetCarter", 10);
        PostRecord("rival-a", "Quickattack", 10);
        StartToMainMenu();
        // The second tournament in the list is the one the helpers call the feast.
        Tournament feast = LiveEventsController.Instance.GetTournaments(false)[1];
        GameData.Instance.setSessionLiveEvent(feast);
        GameData.Instance.setTournamentHighScore(feast.tournamentId, 50);
        LiveEventsController.Instance.SendTrophyScore();
        // The helper returns only after the server has reported first place for the player in that
        // tournament.
        RunUntil(() => GameData.Instance.getTournamentLeaderboardPosition(feast.tournamentId) == 1, what: "the league place");
        return feast;
    }

    // A board's rows as shown: place, name, score.
    static string[] Rows(Component board) => board.GetComponentsInChildren<BoardPlayerScoreItem>()
        .Select(r => r.playerPosition.text + " " + r.playerName.text + " " + r.playerScore.text).ToArray();

    [Fact]
    public void LiveEventsPanelShowsTheLeagueBoardSortedByTrophies()
    {
        Tournament feast = PlayerPlacedInTheFeastLeague();
        // rival-b posts two records to GetCarter and one to Groupattack.
        PostRecord("rival-b", "GetCarter", 60);
        PostRecord("rival-b", "GetCarter", 70);
        PostRecord("rival-b", "Groupattack", 500);

        MenuStateManager menu = MenuStateManager.Instance;
        GameScenes.Tap(menu.liveEventsButton.GetComponent<Button>());
        LiveEventsPanel panel = menu.liveEventsPanel.GetComponent<LiveEventsPanel>();
        // The best-players button appears only after the panel has loaded its league info.
        RunUntil(() => panel.bestPlayersButton.activeSelf, what: "the best players button");
        GameScenes.Tap(panel.bestPlayersButton.GetComponent<Button>());

        // The expected trophies match the number of records each player posted: rival-b three,
        // rival-a two (from the helper), and the player one.
        Assert.Equal(new[] { "1 rival-b 3", "2 rival-a 2", "3 " + GameData.Instance.getPlayerName() + " 1" }, Rows(panel.bestPlayersLeaderboard));
    }

    [Fact]
    public void FirstPlaceOfASettledLeagueOpensItsBigChest()
    {
        // A prize named bigbox worth 500 coins; the big chest pays these coins at the end of the
        // test.
        GameServer.AddLeaguePrize("bigbox", 500, "0.5-0.35-0.15");
        StartToMainMenu();
        Tournament feast = LiveEventsController.Instance.GetTournaments(false)[1];
        GameData.Instance.setSessionLiveEvent(feast);
        GameData.Instance.setTournamentHighScore(feast.tournamentId, 50);
        LiveEventsController.Instance.SendTrophyScore();
        // The player is placed first before the rival posts and before the league is settled.
        RunUntil(() => GameData.Instance.getTournamentLeaderboardPosition(feast.tournamentId) == 1, what: "the league place");
        PostRecord("rival-a", "GetCarter", 10);
        // Moving the clock by one league period settles the league, so its prizes become
        // claimable.
        GameServer.AdvanceClock(TimeSpan.FromSeconds(GameServer.LeaguePeriodSeconds));

        MenuStateManager menu = MenuStateManager.Instance;
        GameScenes.Tap(menu.liveEventsButton.GetComponent<Button>());
        LiveEventsPanel panel = menu.liveEventsPanel.GetComponent<LiveEventsPanel>();
        RunUntil(() => panel.bestPlayersButton.activeSelf, what: "the league info");
        // First place offers the big chest and not the middle one.
        Assert.True(panel.getBigChestButton.activeSelf);
        Assert.False(panel.getMidChestButton.activeSelf);
        int coins = GameData.Instance.getCoins();
        GameScenes.Tap(panel.getBigChestButton.GetComponent<Button>());
        ChestOpeningPanelHandler chests = GiftNaviBar.inst.chestOpeningPanelHandler;
        RunUntil(() => chests.gameObject.activeSelf, what: "the chest opening");

        // Single fails unless exactly one chest is opening, and that chest must be LARGE_CHEST.
        Assert.Equal("LARGE_CHEST", chests.ChestsConfigs.Single().ChestName);
        // The coins arrive while the chest opening runs, so the test waits for them rather than
        // asserting at once.
        RunUntil(() => GameData.Instance.getCoins() == coins + 500, what: "the chest's coins");
        // The button is hidden after the claim, so the chest is claimed once.
        Assert.False(panel.getBigChestButton.activeSelf);
    }

    [Theory]
    [InlineData(2, GameMode.QuickMode, TournamentGameMode.CHALLENGE_RUSH)]
    [InlineData(4, GameMode.PracticeMode, TournamentGameMode.NONE)]
    public void LobbyModeStartsItsTournamentMissionInTheGameScene(int block, GameMode mode, TournamentGameMode tournament)
    {
        // Block 2 opens quick mode with the CHALLENGE_RUSH tournament; block 4 opens practice mode
        // with tournament mode NONE.
        StartToMainMenu();
        ModePanel lobby = UnityEngine.Object.FindObjectOfType<ModePanel>();

        GameScenes.Tap(lobby.blocks[block].goBtn);
        RunUntil(() => SceneManager.GetActiveScene().name == "Game", what: "the game scene");

        Assert.Equal(mode, ObvaTixGameConfigs.mode);
        Assert.True(GameData.Instance.isLiveEventSession());
        Assert.Equal(tournament, GameData.Instance.getSessionTournament().gameMode);
        Assert.Equal(MissionType.LiveEvent, GameData.Instance.GetCurrentMission().MissionType);
        // The mode's objective is attached some frames after the scene loads, so the test waits
        // for it.
        RunUntil(() => GameData.Instance.GetCurrentMission().ObjectivesData[0].Objective is LiveEventMode, what: "the mode's objective");
    }

    [Fact]
    public void ClaimedGiftIsNotOfferedAgain()
    {
        // The same gift setup as above, but paying 5 gems.
        GameServer.AddImage("gift", 64, 64);
        GameServer.AddActivity("Gift", TimeSpan.FromDays(1), "gift", new GameServer.Reward((int)DailyRewardType.Gem, 0, 5));
        StartToMainMenu();
        RunUntil(() => GiftNaviBar.inst.giftIcon.texture != null, what: "the gift icon");
        GameScenes.Tap(GiftNaviBar.inst.giftBtn);
        GameScenes.Tap(GiftNaviBar.inst.giftPanel.getBtn);
        RunUntil(() => !GiftNaviBar.inst.giftPanel.gameObject.activeSelf, what: "the claimed gift");
        int gems = GameData.Instance.getGems();

        // Reloading the menu makes it ask the server for gifts again.
        SceneManager.LoadScene("MainMenu");
        GameScenes.Frame();
        GiftNaviBar bar = GiftNaviBar.inst;
        RunUntil(() => !bar.giftBtn.gameObject.activeSelf, what: "the gift button hidden");
        // Ten more frames give a late server answer time to show the button again before the final
        // checks.
        for (int i = 0; i < 10; i++) GameScenes.Frame();

        Assert.False(bar.giftBtn.gameObject.activeSelf);
        Assert.Null(bar.giftIcon.texture);
        // Gems are unchanged, so the gift was not paid a second time.
        Assert.Equal(gems, GameData.Instance.getGems());
    }

    [Fact]
    public void WithoutNetworkTheMenuHidesDailyAndGiftButtons()
    {
        StartToMainMenu();
        try
        {
            // Reachability is set before the reload, so the new menu sees no network from its
            // first frame.
            Application.internetReachability = NetworkReachability.NotReachable;
            SceneManager.LoadScene("MainMenu");
            GameScenes.Frame();
            GameScenes.Frame();

            Assert.False(GiftNaviBar.inst.dailyBtn.gameObject.activeSelf);
            Assert.False(GiftNaviBar.inst.giftBtn.gameObject.activeSelf);
        }
        finally
        {
            // Restored in finally so later tests run online.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    // The connection checks follow the device: offline while the network is lost, online again once it is back.
    [Fact]
    public void TheGameIsOnlineAgainWhenTheNetworkReturns()
    {
        StartToMainMenu();
        InternetConnectionManager connection = InternetConnectionManager.Instance;
        // Waits up to 400 frames for the manager to report a connection before the network is cut.
        RunUntil(connection.isConnected, 400, "online");
        try
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            RunUntil(() => !connection.isConnected(), 400, "offline");
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        // Runs after reachability is restored, so it checks recovery and not the initial state.
        RunUntil(connection.isConnected, 400, "online again");
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void LobbyBannerStaysHiddenWithoutAnAdOrOffline(bool serverHasAd, bool offline)
    {
        // The two cases are no ad while online, and an ad while offline; in both the banner must
        // stay hidden.
        if (serverHasAd)
        {
            GameServer.AddImage("ad1", 300, 100);
            GameServer.AddLinkAd(1, false, "https://promo.example/self", "ad1");
        }
        StartToMainMenu();
        LinkAds banner = UnityEngine.Object.FindObjectOfType<LinkAds>();
        BottomNaviBar tabs = UnityEngine.Object.FindObjectOfType<BottomNaviBar>();
        try
        {
            if (offline) Application.internetReachability = NetworkReachability.NotReachable;
            // Switching to another tab and back makes the lobby show its banner again under the
            // current conditions.
            GameScenes.Tap(tabs.btns[1]);
            GameScenes.Tap(tabs.btns[0]);

            Assert.False(banner.linkObj.gameObject.activeSelf);
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Theory]
    [InlineData(1, "500 COINS,20 GEMS", 1)]
    [InlineData(3, "200 COINS", 2)]
    [InlineData(4, "", 0)]
    public void LeaguePlacesPayTheirRewardTier(int position, string reward, int places)
    {
        StartToMainMenu();

        // Place 1 pays "500 COINS,20 GEMS" in a tier of one place; place 3 pays "200 COINS" in a
        // tier of two places; place 4 pays nothing, with zero places.
        Assert.Equal(reward, LiveEventsController.Instance.GetTournamentReward(1, 0, position, out int numberOfPositions));
        Assert.Equal(places, numberOfPositions);
    }

    [Theory]
    [InlineData(TournamentGameMode.HORDE, 9000, 12000, true)]
    [InlineData(TournamentGameMode.HORDE, 12000, 9000, false)]
    [InlineData(TournamentGameMode.HORDE, 12000, 0, true)]
    [InlineData(TournamentGameMode.KILLING_FEAST, 40, 30, true)]
    [InlineData(TournamentGameMode.CHALLENGE_RUSH, 30, 30, false)]
    public void ScoreBeatsTheBestByTheModesRule(TournamentGameMode mode, int score, int best, bool better)
    {
        // Horde scores are times, so lower wins: 9000 beats 12000 and 12000 loses to 9000, while
        // 12000 beats a best of 0, which counts as none. Killing feast is higher-wins (40 beats
        // 30), and in challenge rush an equal score (30 against 30) is not better.
        Assert.Equal(better, LiveEventModeController.IsScoreBetter(mode, score, best));
    }

    // The lobby's horde mode (1 time, 3 endless) until its horde objective runs.
    static HordeLiveEvent StartHorde(int block = 1)
    {
        // Blocks 1 and 3 both lead to a horde run; the test waits until its objective is active.
        StartToMainMenu();
        GameScenes.Tap(UnityEngine.Object.FindObjectOfType<ModePanel>().blocks[block].goBtn);
        // The null-conditional is needed because the horde object does not exist until the Game
        // scene has built it.
        RunUntil(() => SceneManager.GetActiveScene().name == "Game" && UnityEngine.Object.FindObjectOfType<HordeLiveEvent>()?.IsObjectiveActive == true,
            what: "the horde objective");
        return UnityEngine.Object.FindObjectOfType<HordeLiveEvent>();
    }

    // The horde's two waves (3, then 4 enemies), each shot down by the player; each wave's enemies (health, place) as they came.
    static (int health, Vector3 at)[][] ClearWaves()
    {
        // The first wave has 3 enemies and the second has 4, since count is 3 plus the wave index.
        var waves = new (int, Vector3)[2][];
        for (int wave = 0; wave < 2; wave++)
        {
            int count = 3 + wave;
            RunUntil(() => Enemies().Length == count, what: "wave " + (wave + 1));
            // Health and place are recorded as the wave arrives, before any enemy is shot.
            waves[wave] = Enemies().Select(e => (e.getMaxHealth(), e.transform.position)).ToArray();
            // Meanwhile the HUD's horde clock counts the seconds played.
            for (int i = 0; i < 60; i++, GameScenes.Frame()) Assert.Matches("^[0-9]+:[0-9]+:[0-9]+$", ModeInfo.inst.time.text);
            // Shoots until no living enemy is left, which lets the next wave come.
            MissionTests.ShootDown(() => Enemies().Length == 0);
        }
        return waves;
    }

    // The mode's result panel once it has counted up its score, best and rewards.
    static ResultPanel Result()
    {
        // The lobby button shows only after the counters finish, so waiting for it means the texts
        // are final.
        ResultPanel result = LiveEventModeController.Instance.result;
        RunUntil(() => result.gameObject.activeSelf && result.lobbyBtn.gameObject.activeSelf, what: "the result panel's counters");
        return result;
    }

    // The player falls; the mode's result panel counts up its score, best and rewards.
    static ResultPanel PlayerFalls()
    {
        // A 10000-point hit kills the player at once, which ends the run.
        LevelController.Instance.player.GetComponent<HealthHandler>().getHit(Vector3.back, 10000f, DamageType.TYPE_DEFAULT, null);
        return Result();
    }

    [Fact]
    public void TimeModeEndsWhenItsHarderWavesAreClearedWithItsTimeAsScoreAndBest()
    {
        StartHorde();
        // Coins are read before the waves, so the 3-coin reward can be checked as a difference.
        int coins = GameData.Instance.getCoins();

        var waves = ClearWaves();
        ResultPanel result = Result();

        // The second wave's enemies are tougher and come from two spawn points apart, within the map.
        Assert.All(waves[0], e => Assert.Equal(100, e.health));
        Assert.All(waves[1], e => Assert.Equal(150, e.health));
        // The largest distance between any two second-wave enemies must exceed 20 units.
        Assert.True(waves[1].Max(a => waves[1].Max(b => Vector3.Distance(a.at, b.at))) > 20f);
        Rect map = LiveEventModeController.Instance.MapGenerator.GetMapRect();
        // The map rect is flat, so each position's x and z are checked as its x and y.
        Assert.All(waves.SelectMany(wave => wave), e => Assert.True(map.Contains(new Vector2(e.at.x, e.at.z)), e.at + " lies off the map"));
        int best = GameData.Instance.getTournamentHighScore(1);
        // The time played in hundredths of a second: the player takes a minute or more to reach and shoot the waves down.
        Assert.InRange(best, 6000, 30000);
        // The score text is the best formatted by the mode's representation, so score and best
        // match.
        Assert.Equal(LiveEventModeController.GetProgressRepresentation(TournamentGameMode.HORDE, best), result.score.text);
        Assert.Equal(result.score.text, result.best.text);
        Assert.Equal("3", result.coin.text);
        Assert.Equal(coins + 3, GameData.Instance.getCoins());

        // Back in the lobby, the menu opens with the live events panel shown.
        GameScenes.Tap(result.lobbyBtn);
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && MenuStateManager.Instance.liveEventsPanel.gameObject.activeSelf,
            what: "the live events panel");
    }

    // The live events panel's tile of the tournament, entered: its popup with the event's leaderboard.
    static LiveEventPopup EnterEventTile(int tournamentId)
    {
        LiveEventsPanel panel = MenuStateManager.Instance.liveEventsPanel.GetComponent<LiveEventsPanel>();
        // The tile helper taps the live events button only when the panel is not already open, so
        // it also works after a run that returns to that panel.
        if (!panel.gameObject.activeSelf) GameScenes.Tap(MenuStateManager.Instance.liveEventsButton.GetComponent<Button>());
        // The panel must list 3 event tiles before a tile is chosen; Single then fails if the id
        // matches no tile or more than one.
        RunUntil(() => panel.GetEventTilesList().Count == 3, what: "the event tiles");
        LiveEventTile tile = panel.GetEventTilesList().Single(t => t.GetTournament().tournamentId == tournamentId);
        GameScenes.Tap(tile.enterButton);
        Assert.True(tile.liveEventPopup.gameObject.activeInHierarchy);
        return tile.liveEventPopup;
    }

    [Fact]
    public void EndlessModesScoreReachesTheServersBoardWithThePlayersRowAndPlace()
    {
        // rival-a holds a Groupattack record before the player's endless run.
        PostRecord("rival-a", "Groupattack", 100);
        // Block 3 starts the endless horde.
        StartHorde(3);
        ClearWaves();
        ResultPanel result = Result();

        // The cleared run earns one event trophy.
        Assert.Equal(1, GameData.Instance.GetEventTrophies());
        Assert.Equal(LiveEventModeController.GetProgressRepresentation(TournamentGameMode.HORDE, GameData.Instance.getTournamentHighScore(1)), result.best.text);
        // The server places the player second, behind rival-a.
        RunUntil(() => GameData.Instance.getTournamentLeaderboardPosition(1) == 2, what: "the league place");
        GameScenes.Tap(result.lobbyBtn);
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", what: "the main menu");
        LiveEventPopup popup = EnterEventTile(1);
        // The board fills from the server, so the test waits for both rows.
        RunUntil(() => Rows(popup.leaderboardPanel.dailyBoard).Length == 2, what: "the board's rows");

        // Both rows show 1 trophy, with rival-a listed above the player.
        Assert.Equal(new[] { "1 rival-a 1", "2 " + GameData.Instance.getPlayerName() + " 1" }, Rows(popup.leaderboardPanel.dailyBoard));
        GameScenes.Tap(popup.playButton.GetComponent<Button>());
        RunUntil(() => SceneManager.GetActiveScene().name == "Game", what: "the event played again");
    }

    // Job 5: in time mode the right stick aims: the player walks up to an enemy beside or behind them (the body keeps facing north, as
    // landed), drags the stick its way and holds the fire button: the shots turn to it and kill it.
    [Fact]
    public void TimeModesRightStickTurnsTheShotsToAnEnemyThePlayerDoesNotFace()
    {
        StartHorde();
        RunUntil(() => Enemies().Length == 3, what: "the wave");
        Transform player = LevelController.Instance.player.transform;
        // Flattens the height, so angles and distances are measured on the ground.
        Func<Vector3, Vector3> way = at => Vector3.Scale(at - player.position, new Vector3(1f, 0f, 1f));
        // Picks the enemy at the widest angle from the player's facing, meaning the enemy most to
        // the side or behind.
        HealthHandler enemy = Enemies().OrderByDescending(e => Vector3.Angle(player.forward, way(e.transform.position))).First();
        float angle = -1f;
        // The angle stays -1 until this enemy dies, which ends the loop below; at death it records
        // where the enemy lay relative to the player's facing.
        enemy.addOnDeathCallback(go => angle = Vector3.Angle(player.forward, way(go.transform.position)));

        GameObject stick = player.GetComponent<TapToMove>().rotJoy.gameObject;
        // At most 80 rounds, each a walk or a drag-and-fire.
        for (int round = 0; round < 80 && angle < 0f; round++)
        {
            Vector3 to = way(enemy.transform.position);
            // Beyond 8 units the player walks toward the enemy for (distance − 6) × 12 frames,
            // kept between 1 and 60: at 10 units that is 48 frames, and at 20 units it is 168,
            // capped to 60.
            if (to.magnitude > 8f) MissionTests.Walk(to.normalized, Mathf.Clamp((int)((to.magnitude - 6f) * 12f), 1, 60));
            else
            {
                // The stick's way turned by the camera's 45°, as the turret turns it back.
                Vector2 drag = Quaternion.Euler(0f, 0f, 45f) * new Vector2(to.x, to.z).normalized * 100f;
                // Drags the stick 100 pixels from a fixed point on the right side of the screen.
                MissionTests.Touch(stick, new Vector2(1500f, 400f), new Vector2(1500f, 400f) + drag, 5);
                MissionTests.Fire(40);
            }
        }

        // Above 45° counts as beside or behind the player.
        Assert.True(angle > 45f, "the enemy shot down beside or behind the player: " + angle);
    }

    [Fact]
    public void HordeLeftBeforeItsWaveIsClearedScoresNothingAndKeepsNoBest()
    {
        StartHorde();
        RunUntil(() => Enemies().Length == 3, what: "the wave");

        // The player falls with the first wave still alive.
        ResultPanel result = PlayerFalls();

        Assert.Equal("00:00", result.score.text);
        Assert.Equal("00:00", result.best.text);
        // The stored best is zero or less, so no best was saved.
        Assert.True(GameData.Instance.getTournamentHighScore(1) <= 0);
    }

    [Fact]
    public void EventPopupsGlobalTabShowsTheServersStandingWithThePlayersRow()
    {
        // The feast helper leaves rival-a with two records and the player first in the feast
        // league.
        Tournament feast = PlayerPlacedInTheFeastLeague();

        LeaderboardPanel board = EnterEventTile(feast.tournamentId).leaderboardPanel;
        GameScenes.Tap(board.globalFocusBar.GetComponent<Button>());
        // The global board loads after the tab is tapped, so the test waits for its rows.
        RunUntil(() => Rows(board.globalBoard).Length == 2, what: "the board's rows");

        // rival-a shows 2 trophies from its two posts and the player shows 1.
        Assert.Equal(new[] { "1 rival-a 2", "2 " + GameData.Instance.getPlayerName() + " 1" }, Rows(board.globalBoard));
    }

    [Fact]
    public void LiveEventsPanelShowsItsEventsWhenTheServerIsDown()
    {
        StartToMainMenu();
        // The port is kept so that the finally block can bring the server back on it.
        int port = new Uri(GameServer.BaseUrl).Port;
        GameServer.Stop();
        try
        {
            GameScenes.Tap(MenuStateManager.Instance.liveEventsButton.GetComponent<Button>());
            LiveEventsPanel panel = MenuStateManager.Instance.liveEventsPanel.GetComponent<LiveEventsPanel>();
            // It failed once in CI without a cause found here: the message says what the panel and the loader saw.
            Assert.True(GameScenes.RunUntil(() => panel.GetEventTilesList().Count == 3, 1200), "tiles " + panel.GetEventTilesList().Count
                + ", panel shown " + panel.gameObject.activeInHierarchy + ", " + Debug.Messages.LastOrDefault(m => m.message.StartsWith("Http")).message?.Split(": ").Last()
                + ", exceptions: " + string.Join(" | ", EngineLoop.Exceptions));

            // With the server down, the panel must still finish loading: the indicator is off, the
            // view is shown, and no exceptions were raised.
            Assert.False(panel.requestInProgressIndicator.activeSelf);
            Assert.True(panel.panelView.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }
        finally
        {
            GameServer.Start(port);
        }
    }

    // The enemies that come at the player are shot down as they reach it, until the condition holds.
    static void ShootNearUntil(Func<bool> until, int maxFrames, string what)
    {
        // Enemies within 2.5 units of the player take 1000 damage each frame while the condition
        // is checked.
        Transform player = LevelController.Instance.player.transform;
        RunUntil(() =>
        {
            foreach (HealthHandler enemy in Enemies().Where(e => Vector3.Distance(e.transform.position, player.position) < 2.5f))
                enemy.getHit(Vector3.forward, 1000f, DamageType.TYPE_DEFAULT, player.gameObject);
            return until();
        }, maxFrames, what);
    }

    // Job 5: quick mode runs its challenges one after another (keep health up, then pick up the items its enemies drop), each
    // completed one scoring its points; the last one ends the run in its result, the score its best. Job 24: after an endless run,
    // the live events panel (online) shows the rush tile with that best, and the rush played from its popup runs as quick mode again,
    // its score set against its own best.
    [Fact]
    public void QuickModeScoresTheChallengesItCompletes()
    {
        StartToMainMenu();
        // A player past the first mission: the menu keeps the shop manager from the next entry on.
        GameData.Instance.tutorialFirstGameplayCompleted = true;
        // Block 2 starts quick mode with its challenge rush.
        GameScenes.Tap(UnityEngine.Object.FindObjectOfType<ModePanel>().blocks[2].goBtn);
        RunUntil(() => UnityEngine.Object.FindObjectOfType<ChallengeRushLiveEvent>()?.IsObjectiveActive == true, what: "the challenge rush");
        var rush = UnityEngine.Object.FindObjectOfType<ChallengeRushLiveEvent>();

        // The first completed challenge scores 100 points, which the next assert checks.
        ShootNearUntil(() => rush.GetScore() > 0, 60 * 30, "the first challenge");
        Assert.Equal(100, rush.GetScore());
        // The result panel opens after the last challenge.
        ShootNearUntil(() => LiveEventModeController.Instance.result.gameObject.activeSelf, 60 * 60, "the last challenge");
        ResultPanel result = Result();

        Assert.Equal("300", result.score.text);
        // 300 is stored as the best of tournament 3.
        Assert.Equal(300, GameData.Instance.getTournamentHighScore(3));

        GameScenes.Tap(result.lobbyBtn);
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", what: "the main menu");
        GameScenes.Frame();
        // Block 3 starts an endless horde, in which the player falls at once, so that the run ends
        // and returns to the lobby.
        GameScenes.Tap(UnityEngine.Object.FindObjectOfType<ModePanel>().blocks[3].goBtn);
        RunUntil(() => SceneManager.GetActiveScene().name == "Game" && UnityEngine.Object.FindObjectOfType<HordeLiveEvent>()?.IsObjectiveActive == true,
            what: "the endless horde");
        GameScenes.Tap(PlayerFalls().lobbyBtn);
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", what: "the main menu");
        // The exception count is taken here, so only exceptions raised by entering the tile and
        // starting the rush fail the test.
        int exceptions = EngineLoop.Exceptions.Count;
        LiveEventPopup popup = EnterEventTile(3);
        // The rush tile shows the best of 300 from the first run.
        Assert.Equal("300", MenuStateManager.Instance.liveEventsPanel.GetComponent<LiveEventsPanel>().GetEventTilesList()
            .Single(t => t.GetTournament().tournamentId == 3).bestScoreText.text);
        GameScenes.Tap(popup.playButton.GetComponent<Button>());
        RunUntil(() => UnityEngine.Object.FindObjectOfType<ChallengeRushLiveEvent>()?.IsObjectiveActive == true, what: "the rush from its popup");
        Assert.Equal(exceptions, EngineLoop.Exceptions.Count);
        Assert.Equal(GameMode.QuickMode, ObvaTixGameConfigs.mode);
        rush = UnityEngine.Object.FindObjectOfType<ChallengeRushLiveEvent>();
        ShootNearUntil(() => rush.GetScore() > 0, 60 * 30, "the first challenge again");
        result = PlayerFalls();

        // The second run scores 100, below the best, so the best stays 300.
        Assert.Equal("100", result.score.text);
        Assert.Equal("300", result.best.text);
    }

    /// <summary>
    /// Counts only living enemies, so a wave's count falls to zero as its enemies are shot down.
    /// </summary>
    static HealthHandler[] Enemies() =>
        UnityEngine.Object.FindObjectsOfType<AIController>().Select(e => e.GetComponent<HealthHandler>()).Where(h => !h.isDead()).ToArray();
}
