using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using CodeStage.AdvancedFPSCounter;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Services around the game: anti-cheat reactions, local notifications, ads, social links, tutorials, debug tools, challenges.
public class ServicesTests : GameTest
{
    // Job 34: a detector in the first scene reports a cheat; HackAlert marks the player as a cheater.
    [Fact]
    public void ASpeedHackDetectionMarksThePlayerAsCheating()
    {
        StartToMainMenu();
        Assert.False(GameData.Instance.GetInfoAboutIsCheatingPlayer());

        Object.FindObjectOfType<SpeedHackDetector>().detectionEvent.Invoke();

        Assert.True(GameData.Instance.GetInfoAboutIsCheatingPlayer());
    }

    // Job 30: entering the main menu schedules the absence reminders for the next days at 18:00, with their texts.
    [Fact]
    public void TheMainMenuSchedulesTheAbsenceNotifications()
    {
        StartToMainMenu();
        RunUntil(() => NotificationManager.Scheduled.Count > 0, 10, "notifications scheduled");

        NotificationParams oneDay = NotificationManager.Scheduled.Single(n => n.Id == (int)LocalPushNotificationIds.NOTIFY_ONEDAY_ABSENCE);
        Assert.Equal(Tomorrow(18, 0), DateTime.Now + oneDay.Delay, TimeSpan.FromMinutes(1));
        Assert.Equal(Localizer.text("NOTIFICATION_DAY_1"), oneDay.Message);
        Assert.NotEqual("", oneDay.Message);
        Assert.Equal("Zombie Blast Crew", oneDay.Title);
    }

    // Job 30 rules: a notification that would arrive between 23:00 and 07:59 is dropped; one id holds one notification, the latest.
    [Theory]
    [InlineData(7, 59, true)]
    [InlineData(8, 0, false)]
    public void ANotificationArrivingAtNightIsNotScheduled(int hour, int minute, bool night)
    {
        StartToMainMenu();

        PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_TEST, Tomorrow(hour, minute) - DateTime.Now, "Zombie Blast Crew", "test");

        Assert.Equal(!night, NotificationManager.Scheduled.Any(n => n.Id == (int)LocalPushNotificationIds.NOTIFY_TEST));
    }

    [Fact]
    public void SchedulingAnIdAgainReplacesItsNotification()
    {
        StartToMainMenu();

        PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_TEST, Tomorrow(12, 0) - DateTime.Now, "Zombie Blast Crew", "first");
        PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_TEST, Tomorrow(14, 0) - DateTime.Now, "Zombie Blast Crew", "second");

        NotificationParams test = NotificationManager.Scheduled.Single(n => n.Id == (int)LocalPushNotificationIds.NOTIFY_TEST);
        Assert.Equal("second", test.Message);
        Assert.Equal(Tomorrow(14, 0), DateTime.Now + test.Delay, TimeSpan.FromSeconds(2));
    }

    // Job 30: the next start cancels the notifications the last run scheduled and schedules again, once, those its saved list still holds.
    [Fact]
    public void TheNextStartCancelsTheLastRunsNotificationsAndSchedulesItsListAgain()
    {
        StartToMainMenu();
        PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_TEST, Tomorrow(12, 0) - DateTime.Now, "Zombie Blast Crew", "test");
        List<NotificationParams> lastRun = NotificationManager.Scheduled.ToList();

        StartTests.Restart();
        RunUntil(() => NotificationManager.Scheduled.Count > 0, 10, "notifications scheduled");

        Assert.DoesNotContain(NotificationManager.Scheduled, lastRun.Contains);
        NotificationParams test = NotificationManager.Scheduled.Single(n => n.Id == (int)LocalPushNotificationIds.NOTIFY_TEST);
        Assert.Equal(Tomorrow(12, 0), DateTime.Now + test.Delay, TimeSpan.FromSeconds(2));
        Assert.Equal(lastRun.Count, NotificationManager.Scheduled.Count);
    }

    static DateTime Tomorrow(int hour, int minute) => DateTime.Today.AddDays(1).AddHours(hour).AddMinutes(minute);

    // Job 25: the tickets-for-an-ad tile of the live events panel's ticket shop: offline the ad network has no ad and the tile gives
    // nothing; online again the ad is loaded, and the watched ad gives the stage's tickets.
    [Fact]
    public void TheTicketsForAnAdTileRewardsOnlyAWatchedAd()
    {
        StartToMainMenu();
        GameData.Instance.SetSpecialEventCurrentStage(1);
        int tickets = GameData.Instance.getSpecialEventTickets();
        GameScenes.Tap(MenuStateManager.Instance.liveEventsButton.GetComponent<Button>());
        Application.internetReachability = NetworkReachability.NotReachable;
        GameScenes.Frame();
        // The panel's tickets button (shown only while a special event runs, which the remote settings don't start) opens the ticket shop.
        var panel = Object.FindObjectOfType<LiveEventsPanel>();
        panel.ShowSpecialLiveEventMiniTicketShopPopupClicked();
        var tile = panel.SpecialLiveEventMiniTicketShopPopupHandlerRef.GetComponentInChildren<ShopTicketsForAdTileHandler>();
        GameScenes.Frame();

        TapAndWait(tile.DelayedButtonRef);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.Equal(tickets, GameData.Instance.getSpecialEventTickets());
        Assert.False(tile.DelayedButtonRef.interactable);

        RunUntil(() => tile.DelayedButtonRef.interactable, 120, "the ad button offered");
        TapAndWait(tile.DelayedButtonRef);

        Assert.Equal(tickets + 1, GameData.Instance.getSpecialEventTickets());
        Assert.False(tile.DelayedButtonRef.interactable);
    }

    // Job 25: a returning player's menu plays its interstitial as it first loads, and not again when the player is back from the mission.
    // The player's play in the mission popup offers a trial character on a coin flip (the trial ad loaded): its try plays
    // the trial ad, whose end starts the mission with the offered character, the player's own back on leaving; its close starts it with
    // the player's own. Jobs 12, 25: with the device back online only since the last connection check, the close shows the menu's
    // no-connection popup, whose retry (once the check finds the connection) starts the mission.
    [Theory]
    [InlineData(true, false)]
    [InlineData(false, false)]
    [InlineData(false, true)]
    public void ATrialCharacterOfferedAtPlayIsLentByTheTrialAd(bool tryIt, bool backOnline)
    {
        StartToMainMenu();
        GameData.Instance.setCompletedLevels(2);
        ProgressionTests.ReturningPlayer();
        Assert.Single(Debug.Messages, m => m.message == "PlayAds Pause");
        if (backOnline) OfflineUntilChecked();
        CharacterIds own = GameData.Instance.Player.selectedCharacterId;
        UnityEngine.Random.InitState(1); // the coin flip offers the trial

        Assert.True(MissionScene.PlayMission(3, takeTrial: tryIt));
        if (backOnline)
        {
            PopupHandler popup = MenuStateManager.Instance.checkInternetConnection.noConnectionPopup;
            Assert.True(popup.gameObject.activeInHierarchy);
            RunUntil(() => InternetConnectionManager.Instance.isConnected(), what: "the connection check");
            GameScenes.Tap(popup.OkButton);
        }
        RunUntil(() => SceneManager.GetActiveScene().name == "Game" && LevelController.Instance.gameRunning, what: "the mission");
        ShopOffer trial = ShopOffersManager.Instance.ShopOffersList.Single(o => o.TransactionIdSuffix.StartsWith("character_")
            && GameData.Instance.GetSeenOfferPopups().Contains(o.TransactionIdSuffix));
        Assert.Equal(tryIt ? trial.ShopItems[0].CharacterIds[0] : own, GameData.Instance.Player.selectedCharacterId);
        Assert.Equal(tryIt, Debug.Messages.Any(m => m.message == "PlayAds Trial"));
        MissionTests.TakeABite();

        GameScenes.Tap(MissionScene.PauseButton);
        GameScenes.Tap(LevelController.Instance.pauseScreen.GetComponentsInChildren<Button>().Single(b => b.name == "ExitButton"));
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && Time.timeSinceLevelLoad > 1f, what: "a second of the menu");
        Assert.Equal(own, GameData.Instance.Player.selectedCharacterId);
        Assert.Single(Debug.Messages, m => m.message == "PlayAds Pause");
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The device offline until the connection check finds no connection, then back online.
    internal static void OfflineUntilChecked()
    {
        RunUntil(() => InternetConnectionManager.Instance.isConnected(), what: "the connection check");
        try
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            RunUntil(() => !InternetConnectionManager.Instance.isConnected(), what: "the check finding no connection");
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    // A tap on a delayed button, and the frames until its press lands.
    static void TapAndWait(Button button)
    {
        GameScenes.Tap(button);
        for (int frame = 0; frame < 10; frame++) GameScenes.Frame();
    }

    // Jobs 27 and 31: a player past the first walk-throughs and five missions (gear in two slots, the welcome offers seen), the minefield
    // unlocked and not equipped: the menu walks through the gear button, the minefield's tile and the equip button, whose popup equips it in
    // the chosen slot. The next start's menu asks to rate the game; rating opens the store page and closes the popup for good.
    [Fact]
    public void AfterTheMinefieldWalkThroughTheMenuAsksToRateTheGame()
    {
        StartToMainMenu();
        GameData data = GameData.Instance;
        ProgressionTests.TutorialDone();
        data.setCompletedLevels(5);
        data.setPlayerProgressionClaimedLevelNumber(data.getSkills().Minefield.GetRequiredRankNumber());
        data.setActiveSkill(0, EquipmentIds.GRENADE);
        data.setActiveSkill(1, EquipmentIds.DECOY);
        foreach (string offer in new[] { "welcome_offer_rick_special", "welcome_offer_big_special" }) data.AddSeenOfferPopup(offer);
        data.savePlayerData();
        GameScenes.Frame();
        StartTests.Restart();
        TutorialMinefieldEquip tutorial = MenuStateManager.Instance.TutorialEquipMinefield;
        var gear = (EquipmentPanelHandler)tutorial.GearPanelHandler;

        TapHighlighted(tutorial.GearSectionButton);
        TapHighlighted(gear.GetSkillButton(tutorial.EquippedSkill));
        TapHighlighted(tutorial.GearEquipButton);
        GameScenes.Tap(gear.PopupSelectEquipSlot.EquipSlotButtons[1].GetComponent<Button>());
        Assert.True(GameData.Instance.tutorialMinefieldEquipCompleted);
        Assert.Equal(EquipmentIds.MINEFIELD, GameData.Instance.getActiveSkills()[1]);
        Assert.False(TutorialManager.Instance.BackgroundFade.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);

        GameScenes.Frame();
        StartTests.Restart();
        GameObject popup = MenuStateManager.Instance.RateUsPopup;
        RunUntil(() => popup.activeSelf, 60, "the rate-us popup");
        popup.GetComponent<RateUsPopupHandler>().RateUsButtonClicked();

        Assert.Equal(GameData.GetStoreGameURL(), Application.lastOpenedURL);
        Assert.False(popup.activeSelf);
        Assert.True(GameData.Instance.SawRateUsPopup);
    }

    // The options of the menu's settings panel, opened with the top bar's settings button.
    static PlayerPanelHandler OpenOptions()
    {
        StartToMainMenu();
        GameScenes.Tap(Object.FindObjectsOfType<Button>(true).First(b => b.name == "SettingButton"));
        GameScenes.Frame();
        return Object.FindObjectOfType<PlayerPanelHandler>();
    }

    // Job 31: the options' contact entry shows the contact panel, whose support button opens the support site with the device and game in its query.
    [Fact]
    public void TheContactEntryOpensTheSupportSiteWithTheDeviceInItsQuery()
    {
        PlayerPanelHandler options = OpenOptions();

        GameScenes.Tap(options.contactButton);
        GameScenes.Frame();
        GameScenes.Tap(options.contactPanel.GetComponentInChildren<SupportButton>().GetComponent<Button>());

        Assert.Equal("https://support.example/website?appid=&aid=&did=&sid=&dm=" + WWW.EscapeURL(SystemInfo.deviceModel.Trim()) + "&osn=android&osv="
            + SystemInfo.operatingSystem + "&storeid=1&gv=" + Application.version, Application.lastOpenedURL);
    }

    // Job 31: the options' sign-in entries ask their services, which answer signed out: Facebook takes a second tap only a second later;
    // the game services' entry shows its failure popup when no sign-in came, and its OK lifts the fade.
    [Fact]
    public void TheSignInEntriesAnswerSignedOut()
    {
        PlayerPanelHandler options = OpenOptions();
        int FacebookLogins() => Debug.Messages.Count(m => m.message.StartsWith("Facebook: login"));

        GameScenes.Tap(options.LoginToFacebookButton);
        GameScenes.Tap(options.LoginToFacebookButton);
        Assert.Equal(1, FacebookLogins());
        for (int i = 0; i < 61; i++) GameScenes.Frame();
        GameScenes.Tap(options.LoginToFacebookButton);
        Assert.Equal(2, FacebookLogins());
        Assert.Equal(Localizer.text("LOGIN_TO_FACEBOOK"), options.LoginToFacebookButtonText.text);

        GameScenes.Tap(options.GetComponentInChildren<GooglePlayGamesButton>().GetComponent<Button>());
        Assert.True(FadeManager.Instance.Fade.activeSelf);
        Assert.False(Social.localUser.authenticated);
        PopupHandler popup = MenuStateManager.Instance.PopupScreen;
        RunUntil(() => popup.IsOpened(), 700, "the sign-in failure popup");
        Assert.Equal(Localizer.text("GOOGLE_PLAY_FAIL_CAPTION"), popup.HeaderText.text);
        GameScenes.Tap(popup.OkButton);
        Assert.False(FadeManager.Instance.Fade.activeSelf);
    }

    // Job 31: with invites switched on remotely, the gem shop's invite tile shares the link service's invite link with the game's greeting.
    [Fact]
    public void TheInviteTileSharesAnInviteLink()
    {
        StartToMainMenu();
        MenuStateManager.Instance.OpenShop(GameCurrency.GEMS);
        GameScenes.Frame();

        GameScenes.Tap(Object.FindObjectOfType<InviteFriendButton>().GetComponent<Button>());

        Assert.Contains(Debug.Messages, m => m.message == "NativeShare: Invite a friend to your crew! | Zombie Blast Crew - Invitation link | Join my crew in Zombie Blast Crew Game!"
            + Environment.NewLine + "https://invite.link.example/" + Application.identifier + "?channel=OptionsPanel");
    }

    // Job 27: the lobby's tutorial mode lists the device's key-mapping guides; this device offers none, so no guide can start.
    [Fact]
    public void TheKeyMappingTutorialOffersNoGuideWhenTheDeviceHasNone()
    {
        StartToMainMenu();
        var lobby = Object.FindObjectOfType<ModePanel>();
        lobby.tutorial.tutorialBtns = new[] { 1, 2, 3 }.Select(i => new GameObject("Guide" + i).AddComponent<Button>()).ToArray();

        GameScenes.Tap(lobby.blocks[0].selectBtn);

        Assert.True(lobby.tutorial.gameObject.activeSelf);
        Assert.Empty(ObvaTixGameConfigs.tutorials);
        Assert.All(lobby.tutorial.tutorialBtns, b => Assert.False(b.gameObject.activeSelf));
        Assert.Equal(ObvaTixTutorialType.Close, ObvaTixGameConfigs.tutorial);
    }

    // The won mission's results: the rewards shown, continue, the chest's cards, its continue, back in the menu.
    static void ContinueToTheMenu()
    {
        ResultsScreenHandler results = LevelController.Instance.resultsScreen;
        RunUntil(() => results.isActiveAndEnabled, what: "the results");
        GameScenes.Tap(results.victoryPanel.GetComponent<Button>());
        RunUntil(() => results.ButtonsParent.GetComponent<CanvasGroup>().interactable, what: "the rewards shown");
        GameScenes.Tap(results.continueButton);
        ChestOpeningPanelHandler chest = results.chestOpeningPanel;
        RunUntil(() => chest.ContinueButton.activeInHierarchy, what: "the chest's cards");
        GameScenes.Tap(chest.ContinueButton.GetComponent<Button>());
        RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu", what: "the menu");
        GameScenes.Frame();
    }

    // The player taps the walk-through's control once it is raised over the dimming and shown (a frame later, as a finger comes).
    static void TapHighlighted(GameObject control)
    {
        RunUntil(() => control.GetComponent<Canvas>() != null && control.activeInHierarchy, 60, control.name + " highlighted");
        GameScenes.Frame();
        GameScenes.Tap(control.GetComponentInChildren<Button>());
    }

    // The walk-through's planet of the chapter map, raised over the dimming with its number, tapped.
    static void TapHighlightedPlanet(ChapterMapUIHandler chapterMap, int number)
    {
        PlanetUIHandler planet = chapterMap.GetPlanetHandler(number);
        RunUntil(() => planet.GetComponent<Canvas>() != null && planet.MissionNumberText.text == number.ToString(), 60, "planet " + number + " highlighted");
        GameScenes.Tap(planet.PlanetSelectButton);
    }

    // The player walks by the move zone's stick toward the point until the walk-through's condition holds.
    static void WalkUntil(Func<Vector3> to, Func<bool> done, string what)
    {
        Transform player = LevelController.Instance.player.transform;
        for (int walk = 0; walk < 100 && !done(); walk++)
        {
            Vector3 way = to() - player.position;
            MissionTests.Walk(new Vector3(way.x, 0f, way.z).normalized, Mathf.Clamp((int)(way.magnitude * 10f), 1, 30));
        }
        Assert.True(done(), what);
    }

    // The player shoots down the enemies about: the fire button aims at the nearest in the gun's range; farther ones the player walks to.
    static void ShootTheEnemiesAbout()
    {
        Transform player = LevelController.Instance.player.transform;
        for (int round = 0; round < 60; round++)
        {
            HealthHandler enemy = MissionTests.Enemies().OrderBy(e => Vector3.Distance(e.transform.position, player.position)).FirstOrDefault();
            float distance = enemy == null ? float.MaxValue : Vector3.Distance(enemy.transform.position, player.position);
            if (distance > 25f) return;
            if (distance > 10f) MissionTests.Walk((enemy.transform.position - player.position).normalized, 20);
            else MissionTests.Fire(40);
        }
    }

    // Job 27: a new player's first mission, from the menu's play, walks through its lessons by touches: the stick moves the player toward
    // the meds and the fire button shoots the zombies it sends; near the meds' circle the turret's slot sets the turret, and the player
    // stays in the circle until the meds are collected; toward the elite the grenade's slot throws a grenade at the zombies it sends, and
    // the player shoots down the elite with its pack; in the landing zone the helicopter lifts the player out, the mission won. After this
    // first win the menu walks through the characters button, the rifle's first upgrade (its one card is what the rarity asks), the play
    // button and the galaxy map's second planet to the mission popup's play button.
    [Fact]
    public void ANewPlayersFirstMissionWalksThroughToTheEvacuationThenTheMenuThroughTheRiflesUpgrade()
    {
        StartToMainMenu();
        Assert.True(MissionScene.PlayMission());
        RunUntil(() => Object.FindObjectOfType<GameplayTutorialManager>()?.TalkingPortraits.BottomFadeText.text == Localizer.text("TUTORIAL_MOVE_STICK"),
            what: "the stick's lesson");
        var lessons = Object.FindObjectOfType<GameplayTutorialManager>();
        Objective[] objectives = GameData.Instance.GetCurrentMission().ObjectivesData.Select(o => o.Objective).ToArray();
        Assert.Equal(new[] { EquipmentIds.GRENADE, EquipmentIds.TURRET }, MissionScene.SkillSlots.Take(2).Select(slot => slot.id));
        IngameTextHandler overhead = LevelController.Instance.player.GetComponent<IngameTextHandler>();
        Func<string> lesson = () => lessons.HandIndicator.activeSelf ? lessons.TalkingPortraits.BottomFadeText.text : "";

        WalkUntil(objectives[0].GetIndicatorDestinationPosition, () => lesson() == Localizer.text("TUTORIAL_TAP_ATTACK_BUTTON"), "the fire lesson");
        Assert.Equal(3, MissionTests.Enemies().Length);
        MissionTests.Fire(10);
        ShootTheEnemiesAbout();
        WalkUntil(objectives[0].GetIndicatorDestinationPosition, () => lesson() == Localizer.text("TUTORIAL_TAP_TO_DEPLOY_TURRET"), "the turret lesson");
        MissionTests.Touch(MissionScene.SkillSlots[1].gameObject, Vector2.zero, Vector2.zero, 0);
        RunUntil(() => Object.FindObjectOfType<TurretAI>() != null, 30, "the turret set");
        WalkUntil(() => objectives[0].transform.position, () => overhead.getText() == Localizer.text("TUTORIAL_STAY_IN_THE_CIRCLE"), "the meds' circle");
        RunUntil(() => objectives[0].IsObjectiveCompleted, 600, "the meds collected");

        WalkUntil(objectives[1].GetIndicatorDestinationPosition, () => lesson() == Localizer.text("TUTORIAL_USE_GRENADE"), "the grenade lesson");
        HealthHandler[] sent = MissionTests.Enemies().Where(e => Vector3.Distance(e.transform.position, objectives[1].transform.position) > 15f).ToArray();
        MissionTests.Touch(MissionScene.SkillSlots[0].gameObject, Vector2.zero, Vector2.zero, 0);
        RunUntil(() => sent.Any(e => e.getHealth() < e.getMaxHealth()), 90, "the grenade's blast");
        ShootTheEnemiesAbout();
        WalkUntil(objectives[1].GetIndicatorDestinationPosition, () => overhead.getText() == Localizer.text("TUTORIAL_KILL_THE_ELITE"), "the elite");
        ShootTheEnemiesAbout();
        Assert.True(objectives[1].IsObjectiveCompleted, "the elite shot down");
        WalkUntil(() => objectives[2].transform.position, () => overhead.getText() == Localizer.text("TUTORIAL_WAIT_FOR_RESCUE"), "the landing zone");
        ContinueToTheMenu();
        Assert.Equal(0, GameData.Instance.getHighestCompletedLevel());
        Assert.True(GameData.Instance.tutorialFirstGameplayCompleted);

        TutorialAbilityUpgrade tutorial = MenuStateManager.Instance.TutorialAbilityUpgrade;
        Assert.True(tutorial.gameObject.activeSelf);

        foreach (GameObject step in new[] { tutorial.SkillsSectionButton, tutorial.AbilityUpgradeButton, tutorial.PlaySectionButton })
            TapHighlighted(step);
        Assert.Equal(1, GameData.Instance.getSkillLevel("CHARACTER_ASSAULT_RIFLE"));
        Assert.False(tutorial.CloseMissionPopupButton.activeSelf);
        TapHighlightedPlanet(tutorial.ChapterMap, 2);

        RunUntil(() => tutorial.PlayButton.GetComponent<Canvas>() != null, 60, "the mission's play button highlighted");
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 27: a campaign mission runs in the campaign mode, whatever mode the process started in: the key-mapping guide stays off.
    [Fact]
    public void ACampaignMissionRunsInTheCampaignModeWithoutTheKeyMappingGuide()
    {
        ObvaTixGameConfigs.mode = GameMode.Tutorial;
        StartToMainMenu();

        Assert.True(MissionScene.PlayMission());
        RunUntil(() => Object.FindObjectOfType<Objective>()?.IsObjectiveActive == true, what: "the mission's objective");

        Assert.Equal(GameMode.CAMPAIGN, ObvaTixGameConfigs.mode);
        Assert.NotNull(ObvaTixTutorialManager.inst);
        Assert.NotSame(ObvaTixTutorialManager.inst, AndroidWrapper.KeyMapUtilsWrapper.Instance.guideListener);
    }

    // Job 27: the gameplay walk-through of a player's third mission: hurt below 80% health, the mission slows, the bars ask for the
    // medkit and the hand points at its slot; the medkit's tap heals, resumes the mission and marks the walk-through done. The mission
    // is won then, which ends the gear walk-through.
    [Fact]
    public void TheMedkitWalkThroughAsksForTheMedkitWhenHurtAndEndsWhenItIsUsed()
    {
        MissionTests.PlayPlanet(3);
        RunUntil(() => LevelController.Instance?.gameRunning == true, what: "the mission running");
        var tutorial = Object.FindObjectOfType<GameplayTutorialManager>();
        HealthHandler health = LevelController.Instance.player.GetComponent<HealthHandler>();

        health.getHit(Vector3.back, 40f, DamageType.TYPE_DEFAULT, null);
        RunUntil(() => tutorial.HandIndicator.activeSelf, 60, "the medkit prompt");
        Assert.Equal(Localizer.text("TUTORIAL_USE_MEDKIT"), tutorial.TalkingPortraits.BottomFadeText.text);
        RunUntil(() => Time.timeScale < 0.5f, 120, "the mission slowed");
        MissionTests.Touch(MissionScene.SkillSlots[2].gameObject, Vector2.zero, Vector2.zero, 0);

        RunUntil(() => GameData.Instance.tutorialMedkitGameplayCompleted, 120, "the walk-through's end");
        Assert.False(tutorial.HandIndicator.activeSelf);
        RunUntil(() => Time.timeScale == 1f && health.getHealth() > 110f, 300, "the mission resumed and the player healed");

        // The player shoots the wave down: the mission is won and the gear walk-through ends.
        Assert.False(GameData.Instance.tutorialGearUpgradeCompleted);
        MissionTests.KillTheEnemies();
        RunUntil(() => LevelController.Instance.resultsScreen.victoryPanel.activeInHierarchy, what: "the victory");
        Assert.True(GameData.Instance.tutorialGearUpgradeCompleted);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 27: the gameplay walk-through of a new player's second mission: the overhead text leads into the ammo's circle and keeps the
    // player there until the ammo is collected, then into the landing zone until the helicopter lifts the player out; the mission is won.
    // Back in the menu the gear walk-through leads through the gear button, the health pack's tile and upgrade, the play button and the
    // galaxy map's third planet to the mission popup's play button, which starts the third mission. Left by the pause screen's exit, the
    // menu resumes the walk-through at the third planet.
    [Fact]
    public void TheSecondMissionWalkThroughLeadsToTheAmmoAndTheHelicopterThenTheMenuToTheGearUpgrade()
    {
        MissionTests.PlayPlanet(2);
        RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Game" && TargetAimJoystickHandler.Instance?.GetInteractable() == true,
            what: "the landing over");
        IngameTextHandler overhead = LevelController.Instance.player.GetComponent<IngameTextHandler>();

        foreach (var (index, enter, stay) in new[] { (0, "TUTORIAL_ENTER_THE_CIRCLE_AMMO", "TUTORIAL_STAY_IN_THE_CIRCLE_AMMO"), (1, "TUTORIAL_ENTER_FOR_RESCUE", "TUTORIAL_WAIT_FOR_RESCUE") })
        {
            Objective objective = GameData.Instance.GetCurrentMission().ObjectivesData[index].Objective;
            RunUntil(() => objective.IsObjectiveActive, what: "objective " + index);
            MissionTests.Walk(Vector3.back, 120);
            RunUntil(() => overhead.getText() == Localizer.text(enter), 30, "the text leading into circle " + index);
            MissionTests.Walk(Vector3.forward, 120);
            RunUntil(() => overhead.getText() == Localizer.text(stay), 30, "the text keeping the player in circle " + index);
            RunUntil(() => objective.IsObjectiveCompleted, 600, "objective " + index + " done");
        }
        ContinueToTheMenu();
        Assert.Equal(3, GameData.Instance.LastMissionStarsObtained);

        TutorialGearUpgrade gear = MenuStateManager.Instance.TutorialUpgradeGear;
        TapHighlighted(gear.GearSectionButton);
        foreach (GameObject step in new[] { gear.GearPanelHandler.GetSkillButton(gear.UpgradedSkill), gear.GearUpgradeButton, gear.PlaySectionButton })
            TapHighlighted(step);
        Assert.Equal(1, GameData.Instance.getSkillLevel("HEALTH_PACK"));
        TapHighlightedPlanet(gear.ChapterMap, 3);
        TapHighlighted(gear.PlayButton);
        RunUntil(() => Object.FindObjectOfType<Objective>()?.IsObjectiveActive == true, what: "the third mission");
        Assert.Equal("MISSION_3", GameData.Instance.GetCurrentMission().id);

        GameScenes.Tap(MissionScene.PauseButton);
        GameScenes.Tap(LevelController.Instance.pauseScreen.GetComponentsInChildren<Button>().Single(b => b.name == "ExitButton"));
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", what: "the menu");
        TapHighlightedPlanet(MenuStateManager.Instance.TutorialUpgradeGear.ChapterMap, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 27: the chest screen's tutorial dims the menu and raises the continue button; tapping continue ends it and lifts the dimming.
    [Fact]
    public void TheChestTutorialEndsWhenContinueIsTapped()
    {
        StartToMainMenu();
        var tutorial = new GameObject("ChestScreenTutorial").AddComponent<TutorialChestOpening>();
        tutorial.ContinueButton = new GameObject("Continue").AddComponent<Button>().gameObject;
        GameScenes.Frame();
        GameObject fade = TutorialManager.Instance.BackgroundFade.gameObject;
        Assert.True(fade.activeSelf);
        Assert.NotNull(tutorial.ContinueButton.GetComponent<Canvas>());

        GameScenes.Tap(tutorial.ContinueButton.GetComponent<Button>());

        Assert.False(fade.activeSelf);
    }

    // Job 33: in a development build's mission the FPS counter measures unseen from the start and shows on request; the pause screen's
    // debug button opens the debug canvas, which ends the mission.
    [Fact]
    public void InADevelopmentBuildsMissionTheFpsCounterRunsAndTheDebugCanvasEndsTheMission()
    {
        Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", "1");
        StartToMainMenu();
        Assert.True(MissionScene.PlayMission());
        RunUntil(() => Object.FindObjectOfType<Objective>()?.IsObjectiveActive == true, what: "the mission's objective");

        Assert.Equal(OperationMode.Background, AFPSCounter.Instance.OperationMode);
        Assert.Equal(60f, AFPSCounter.Instance.CountFPSMedian(), 1);
        Object.FindObjectOfType<AFPSCounterContainer>().toggleAFPSCounterVisibility();
        Assert.Equal(OperationMode.Normal, AFPSCounter.Instance.OperationMode);
        Assert.True(AFPSCounter.Instance.fpsCounter.Render);

        GameScenes.Tap(MissionScene.PauseButton);
        GameScenes.Frame();
        GameObject debugButton = LevelController.Instance.pauseScreen.debugButton;
        Assert.True(debugButton.activeInHierarchy);
        GameScenes.Tap(debugButton.GetComponent<Button>());
        Object.FindObjectOfType<DebugCanvasHandler>().debugEndGame(true);
        RunUntil(() => LevelController.Instance.resultsScreen.gameObject.activeInHierarchy, what: "the results");
        Assert.True(MissionController.Instance.AreAllMandatoryObjectivesCompleted());
    }

    // Job 33: a line typed into the console runs the command it names with the rest as its argument; an unknown command is reported; getSwrve
    // logs a remote setting.
    [Fact]
    public void AConsoleLineRunsItsCommandAndAnUnknownOneIsReported()
    {
        StartToMainMenu();
        GameData data = GameData.Instance;
        int coins = data.getCoins(), keys = data.getKeys(GameCurrency.KEYS_A);
        VGConsole console = VGConsole.WakeUp();
        console.ShowConsole();

        console.RunCommand("addCoins 500");
        console.RunCommand("addKeys a 3");
        console.RunCommand("addCoin 500");
        console.RunCommand("getSwrve Features InviteFriend");

        Assert.Equal(coins + 500, data.getCoins());
        Assert.Equal(keys + 3, data.getKeys(GameCurrency.KEYS_A));
        Assert.Contains(Debug.Messages, m => m.type == LogType.Warning && m.message == "Unknown command: addCoin");
        Assert.Contains(Debug.Messages, m => m.message == "Features InviteFriend: True");
    }

    // Job 33 rule: a console switch's argument: none flips it, a number above zero sets it, anything else clears it.
    [Theory]
    [InlineData("", false, true)]
    [InlineData("", true, false)]
    [InlineData("1", false, true)]
    [InlineData("0", true, false)]
    [InlineData("on", true, false)]
    public void AConsoleSwitchReadsItsArgument(string args, bool before, bool after)
    {
        bool flag = before;
        ConsoleManager.getBoolFromArgs(args, ref flag);
        Assert.Equal(after, flag);
    }

    static List<BattlePassChallengeParameters> LevelType(string type) =>
        new List<BattlePassChallengeParameters> { new BattlePassChallengeParameters { ParamName = "LEVEL_TYPE", ParamValue = type } };

    // Job 21: a mission won with three stars and three kills finishes the first challenge and moves the second; the challenges
    // panel offers the finished one's reward, whose claim pays its coins, shown in the top bar, and no claim on the unfinished one.
    [Fact]
    public void AWonMissionMovesTwoChallengesAndTheFinishedOneIsClaimed()
    {
        MissionTests.StartMission();
        MissionTests.KillTheEnemies();
        ContinueToTheMenu();
        int coins = GameData.Instance.getCoins(), exceptions = EngineLoop.Exceptions.Count;

        ChallengeContainerHandler[] rows = OpenChallenges();
        Assert.Equal(exceptions, EngineLoop.Exceptions.Count);
        Assert.Equal(new[] { "1/1", "3/10", "0/3" }, rows.Select(r => r.ChallengeProgressTextRef.text));
        Assert.Equal(new[] { true, false, false }, rows.Select(r => r.RewardStandardButton.activeSelf));
        var panel = Object.FindObjectOfType<ChallengesPanelHandler>();
        Assert.Equal("KILL 10 ENEMIES", panel.CurrentChallengeTextRef.text);
        Assert.Equal("2", panel.ChallengesNotificationHandlerRef.NotificationTextRef.text);

        ChallengeRewardClaimPanelHandler claim = panel.ChallengeRewardClaimPanelHandlerRef;
        GameScenes.Tap(rows[0].RewardStandardButton.GetComponent<Button>());
        RunUntil(() => claim.ContinueButton.activeSelf, 120, "the reward shown");
        GameScenes.Tap(claim.ContinueButton.GetComponent<Button>());

        Assert.Equal(coins + 100, GameData.Instance.getCoins());
        Assert.Equal((coins + 100).ToString(), TopNaviBar.inst.coin.text);
        Assert.True(BattlePassManager.Instance.GetChallengeData(0).IsClaimed);
        Assert.False(claim.gameObject.activeSelf);
        Assert.False(rows[0].RewardStandardButton.activeSelf);
        BattlePassManager.Instance.ClaimReward(1, false);
        Assert.False(BattlePassManager.Instance.GetChallengeData(1).IsClaimed);
    }

    // Job 21 rules: progress counts only on the current challenge, of its type and with its parameters; a reward is claimed only once completed.
    [Fact]
    public void ChallengeProgressCountsOnlyOnTheCurrentMatchingChallenge()
    {
        StartToMainMenu();
        BattlePassManager pass = BattlePassManager.Instance;

        Assert.False(pass.AddLevelValue(EBattlePassChallengeTypes.BPC_KILL_X_ENEMIES, 4));
        Assert.False(pass.AddLevelValue(EBattlePassChallengeTypes.BPC_GET_ALL_STARS_IN_X_MISSIONS_IN_A_ROW, 1, LevelType("EVENT")));
        pass.ClaimReward(0, false);
        Assert.False(pass.GetChallengeData(0).IsClaimed);
        Assert.Equal(0, pass.GetCurrentSlotIndex());

        Assert.True(pass.AddLevelValue(EBattlePassChallengeTypes.BPC_GET_ALL_STARS_IN_X_MISSIONS_IN_A_ROW, 1, LevelType("MISSION")));
        Assert.True(pass.GetChallengeData(0).IsCompleted);
        Assert.Equal(1, pass.GetCurrentSlotIndex());
        Assert.False(pass.AddLevelValue(EBattlePassChallengeTypes.BPC_GET_ALL_STARS_IN_X_MISSIONS_IN_A_ROW, 2, LevelType("MISSION")));
        Assert.True(pass.AddLevelValue(EBattlePassChallengeTypes.BPC_KILL_X_ENEMIES, 4));
        Assert.Equal(4, pass.GetChallengeData(1).CurrentValue);
    }
}
