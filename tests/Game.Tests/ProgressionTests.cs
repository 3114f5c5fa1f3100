using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Progression: the campaign map and mission details, upgrades with coins and cards, gear and characters, xp, ranks and their rewards.
public class ProgressionTests : GameTest
{
    static GameData Data => GameData.Instance;

    // The main menu reached and started; `before` arranges the profile, then the menu panel of the host's name opens as its navigation button does.
    static T OpenPanel<T>(string name, Action before = null) where T : Component
    {
        StartToMainMenu();
        GameScenes.Frame();
        before?.Invoke();
        var panel = Find<T>(name);
        MenuPanelsManager.inst.ChangeActivePanel(panel.GetComponent<MenuPanel>());
        GameScenes.Frame();
        return panel;
    }

    // The same for a tab of the bottom bar, opened by its button's handler (a tap would also step the first-run tutorial).
    static T OpenTab<T>(int tab, Action before = null) where T : Component
    {
        StartToMainMenu();
        GameScenes.Frame();
        before?.Invoke();
        var tabs = UnityEngine.Object.FindObjectOfType<BottomNaviBar>();
        new Action[] { tabs.OnPlayBtn, tabs.OnWeaponBtn, tabs.OnSkillBtn, tabs.OnShopBtn }[tab]();
        GameScenes.Frame();
        return tabs.panels[tab].GetComponent<T>();
    }

    // The scene's object of the host's name (also inactive).
    static T Find<T>(string name) where T : Component => Resources.FindObjectsOfTypeAll<T>().Single(c => c.name == name);


    static void SetCoins(int coins) => Data.addCoins(coins - Data.getCoins(), "TEST");

    static void SetTokens(string skillId, int cards) => Data.addTokens(skillId, cards - Data.getTokenCount(skillId));

    // A player past the first-run tutorial (rank-ups show only then).
    internal static void TutorialDone()
    {
        Data.tutorialFirstGameplayCompleted = Data.tutorialMedkitGameplayCompleted = Data.tutorialAbilityUpgradeCompleted = true;
        Data.tutorialGearUpgradeCompleted = Data.tutorialDailyRewardsCompleted = true;
    }

    // A player past the first-run tutorial who starts the game again: the menu keeps the shop manager from then on.
    internal static void ReturningPlayer()
    {
        TutorialDone();
        Data.savePlayerData();
        GameScenes.Frame();
        StartTests.Restart();
    }

    static void SelectSkill(SkillsPanelHandler panel, string skillId) =>
        panel.GetSkillButton(panel.DisplayedSkills.Single(s => s.Id == skillId)).GetComponent<SkillButtonHandler>().Select();

    // The ranks panel opened after xp reached a rank; its rank-up panel once it offers the next rank's reward.
    static RankUpPanelHandler OpenRankUp(Func<GameData, int> xp, int claimedRank = 1)
    {
        var ranks = OpenPanel<RanksProgressionPanelHandler>("RanksPanel", () =>
        {
            TutorialDone();
            Data.setPlayerProgressionClaimedLevelNumber(claimedRank);
            Data.addXp(xp(Data));
        });
        RankUpPanelHandler rankUp = ranks.RankUpPanelHandler;
        RunUntil(() => rankUp.ContinueButton.activeSelf, 120, "the rank-up reward");
        return rankUp;
    }

    // Job 12: the play button's galaxy map shows the player's chapter with its planets (past the first chapter's five, the generated
    // second chapter's); the current mission's planet shows it in the mission popup, with its star goals; the popup's play starts it.
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(6)]
    public void ChoosingThePlayersPlanetOnTheGalaxyMapShowsItsMission(int number)
    {
        MissionTests.PlayPlanet(number);
        var map = UnityEngine.Object.FindObjectOfType<GalaxyMapPanel>();
        var chapterMap = map.ChaptersScrollView.ChapterMapContainers[1].GetChild(0).GetComponent<ChapterMapUIHandler>();
        PlanetUIHandler planet = chapterMap.GetPlanetHandler((number - 1) % 5 + 1);
        Assert.True(planet.gameObject.activeSelf);
        Assert.Equal(number.ToString(), planet.MissionNumberText.text);
        Assert.EndsWith(" " + number, map.PlanetDetailsPopup.HeaderText.text);
        GalaxyCampaign campaign = Data.getCampaign();
        Mission mission = campaign.GetChapter(campaign.GetMissionChapterNumber(number)).Missions[(number - 1) % 5];
        Assert.Equal(mission.StarsConditionsList.Select(c => { c.SetStarConditionValue(); return c.StarConditionScript.getDescription(); }),
            map.PlanetDetailsPopup.MissionStarContainers.Select(star => star.description.text));

        RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Game" && UnityEngine.Object.FindObjectOfType<Objective>() != null,
            600, "the mission's objectives");
        Assert.Equal(number - 1, Data.getSessionLevel());
        Assert.Equal(ObjectiveNames(mission), UnityEngine.Object.FindObjectsOfType<Objective>().Select(o => o.LocalizedObjectiveName).ToArray());
        Assert.Empty(EngineLoop.Exceptions);
    }

    static void TapTile(string name) => GameScenes.Tap(Resources.FindObjectsOfTypeAll<CityTileView>().Single(t => t.name == name && t.gameObject.activeInHierarchy).GetComponent<Button>());

    // Job 12: the city map shows the current chapter's nine tiles; a mission tile's tap opens its details popup,
    // playable next to the start tile until the mission is completed.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TappingAMissionTileShowsItsDetailsAndWhetherItCanBePlayed(bool completed)
    {
        OpenPanel<CityMapPanel>("CityMapPanel", () =>
        {
            if (completed) Data.SetLevelAsCompleted(Data.getCampaign().Chapters[0].tileArray[1, 0].mission);
        });
        Assert.Equal(9, Resources.FindObjectsOfTypeAll<CityTileView>().Count(t => t.gameObject.activeInHierarchy));

        TapTile("Tile_1_0");

        var popup = Resources.FindObjectsOfTypeAll<MissionDetailsPopup>().Single();
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(!completed, popup.playButton.interactable);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The objective rows the mission details popup shows.
    static string[] ObjectiveRows(MissionDetailsPopup popup) =>
        popup.objectivesContainer.GetComponentsInChildren<MissionDetailsObjective>().Select(row => MissionScene.Get<Text>(row, "objectiveName").text).ToArray();

    // The names of the mission's own objectives, from its data.
    static string[] ObjectiveNames(Mission mission) =>
        mission.ObjectivesData.Select(o => o.ObjectiveDataAsset.MainPrefab.GetComponent<Objective>().LocalizedObjectiveName).ToArray();

    // Job 12: two missions chosen on the city map, the details listing each one's objectives; the details' play button plays the last
    // chosen: the Game scene loads with it.
    [Fact]
    public void PlayingAMissionFromItsCityMapDetailsStartsIt()
    {
        OpenPanel<CityMapPanel>("CityMapPanel");
        var popup = Resources.FindObjectsOfTypeAll<MissionDetailsPopup>().Single();
        CityTile[,] tiles = Data.getCampaign().Chapters[0].tileArray;
        TapTile("Tile_1_0");
        Assert.Equal(ObjectiveNames(tiles[1, 0].mission), ObjectiveRows(popup));
        TapTile("Tile_0_1");
        Assert.Equal(ObjectiveNames(tiles[0, 1].mission), ObjectiveRows(popup));
        Assert.Equal(2, ObjectiveRows(popup).Length);

        GameScenes.Tap(popup.playButton);

        RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Game", 600, "the Game scene");
        Assert.Equal("MISSION_2", Data.GetCurrentMission().id);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 13: the weapons tab's upgrade button spends the rarity table's coins and cards and raises the level.
    [Fact]
    public void UpgradingAWeaponSpendsCoinsAndCardsAndRaisesItsLevel()
    {
        const string rifle = "CHARACTER_ASSAULT_RIFLE";
        var panel = OpenTab<WeaponPanel>(1, () => { SetTokens(rifle, 5); SetCoins(1000); });
        Assert.Equal(rifle, panel.weapons[0].Id);
        Assert.Equal("100", panel.upgradePrice.text);

        GameScenes.Tap(panel.upgradeBtn);

        Assert.Equal(1, Data.getSkillLevel(rifle));
        Assert.Equal(900, Data.getCoins());
        Assert.Equal(4, Data.getTokenCount(rifle));
        Assert.Equal("Lv.2", panel.weaponBtns[0].GetComponent<WeaponBtn>().lv.text);
        Assert.Equal("200", panel.upgradePrice.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 13: the skills tab refuses an upgrade short of cards or coins: nothing is spent, the level stays, the tip says why.
    [Theory]
    [InlineData(0, 1000, "碎片不足")]
    [InlineData(2, 99, "金币不足")]
    public void AnUpgradeShortOfCardsOrCoinsIsRefused(int cards, int coins, string tip)
    {
        const string grenade = "GRENADE";
        var panel = OpenTab<SkillPanel>(2, () => { SetTokens(grenade, cards); SetCoins(coins); });

        GameScenes.Tap(panel.upgradeBtn);

        Assert.Equal(0, Data.getSkillLevel(grenade));
        Assert.Equal(cards, Data.getTokenCount(grenade));
        Assert.Equal(coins, Data.getCoins());
        Assert.Equal(tip, panel.notEnoughTip.text);
        Assert.True(panel.notEnoughTip.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 13: the gear panel's upgrade button (the selected gear's details) spends coins and cards, raises the level and gives the rarity's xp.
    [Fact]
    public void UpgradingGearOnItsDetailsSpendsCoinsAndCardsAndGivesXp()
    {
        var panel = OpenPanel<EquipmentPanelHandler>("GearPanel", () => { SetTokens("GRENADE", 3); SetCoins(150); });
        SelectSkill(panel, "GRENADE");
        SkillDetailsHandler details = panel.SkillDetailsHandler;
        Assert.True(details.UpgradeButton.gameObject.activeSelf);
        Assert.Equal("100", details.UpgradeCostText.text);

        GameScenes.Tap(details.UpgradeButton.GetComponent<Button>());
        for (int i = 0; i < 120; i++) GameScenes.Frame();

        Assert.Equal(1, Data.getSkillLevel("GRENADE"));
        Assert.Equal(50, Data.getCoins());
        Assert.Equal(2, Data.getTokenCount("GRENADE"));
        Assert.Equal(10, Data.getPlayerXp());
        Assert.False(details.UpgradeButton.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 14: a new player's empty gear slots filled one after the other: the gear panel's equip button opens the slot popup for the
    // selected gear; a slot's button equips it there.
    [Fact]
    public void EquippingGearPutsItIntoTheChosenSlot()
    {
        var panel = OpenPanel<EquipmentPanelHandler>("GearPanel");
        PopupSelectEquipSlot popup = panel.PopupSelectEquipSlot;
        Assert.Equal(new[] { EquipmentIds.NONE, EquipmentIds.NONE }, Data.getActiveSkills().Take(2));

        foreach (var (gear, slot) in new[] { ("DECOY", 0), ("GRENADE", 1) })
        {
            SelectSkill(panel, gear);
            GameScenes.Tap(panel.EquipButton.GetComponent<Button>());
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal(Data.GetSkill(gear).GetName(), popup.GearTitle.text);
            GameScenes.Tap(popup.EquipSlotButtons[slot].GetComponent<Button>());
            Assert.False(popup.gameObject.activeSelf);
        }

        Assert.Equal(new[] { EquipmentIds.DECOY, EquipmentIds.GRENADE }, Data.getActiveSkills().Take(2));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 14: choosing another character on the characters panel selects and saves it, and shows it as equipped; a player past two
    // missions and their walk-throughs then plays the third with it.
    [Fact]
    public void ChoosingACharacterSelectsAndSavesIt()
    {
        var panel = OpenPanel<CharactersPanelHandler>("CharactersPanel", () =>
        {
            Data.setCompletedLevels(2);
            Data.tutorialFirstGameplayCompleted = Data.tutorialAbilityUpgradeCompleted = Data.tutorialMedkitGameplayCompleted = true;
        });
        SelectSkill(panel, "CHARACTER_GRENADE_LAUNCHER");
        Assert.True(panel.EquipButton.gameObject.activeSelf);
        string saved = PlayerPrefs.GetString("profile");

        GameScenes.Tap(panel.EquipButton.GetComponent<Button>());
        GameScenes.Frame();

        Assert.Equal(CharacterIds.CHARACTER_GRENADE_LAUNCHER, Data.getSelectedCharacterId());
        Assert.True(panel.EqippedIndicator.gameObject.activeSelf);
        Assert.False(panel.EquipButton.gameObject.activeSelf);
        Assert.NotEqual(saved, PlayerPrefs.GetString("profile"));

        Assert.True(MissionScene.PlayMission(3));
        RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Game" && LevelController.Instance.gameRunning, what: "the mission");
        MissionTests.TakeABite();
        Assert.Equal(WeaponIds.GRENADE_LAUNCHER, GameData.Instance.getActiveWeapon().id);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 15: two ranks reached at once: the ranks panel opens the rank-up panel; continue claims the first (coins) and shows the next (gems), the second continue claims it and closes.
    [Fact]
    public void TwoRanksReachedAreShownAndClaimedOneAfterTheOther()
    {
        RankUpPanelHandler rankUp = OpenRankUp(gd => gd.GetExperienceOnLevel(3));
        int gems = Data.getGems();

        GameScenes.Tap(rankUp.ContinueButton.GetComponent<Button>());
        Assert.True(rankUp.gameObject.activeSelf);
        RunUntil(() => rankUp.ContinueButton.activeSelf, 120, "the second rank-up");
        Assert.Equal("3", rankUp.ProfileLevelNumberTextRef.text);
        Assert.Equal("20", rankUp.CurrencyAmountRef.text);
        GameScenes.Tap(rankUp.ContinueButton.GetComponent<Button>());

        Assert.Equal(gems + 20, Data.getGems());
        Assert.Equal(3, Data.getPlayerProgressionClaimedLevelNumber());
        Assert.False(rankUp.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 15: the back key while the next rank-up still animates (its continue hidden) claims nothing; its continue, once shown, does.
    [Fact]
    public void TheBackKeyWhileTheNextRankUpAnimatesClaimsNothing()
    {
        RankUpPanelHandler rankUp = OpenRankUp(gd => gd.GetExperienceOnLevel(3));
        GameScenes.Tap(rankUp.ContinueButton.GetComponent<Button>());
        int coins = Data.getCoins(), gems = Data.getGems();

        Data.executeAndroidBackButtonAction();
        Assert.Equal((coins, gems, 2), (Data.getCoins(), Data.getGems(), Data.getPlayerProgressionClaimedLevelNumber()));

        RunUntil(() => rankUp.ContinueButton.activeSelf, 120, "the second rank-up");
        GameScenes.Tap(rankUp.ContinueButton.GetComponent<Button>());
        Assert.Equal((gems + 20, 3), (Data.getGems(), Data.getPlayerProgressionClaimedLevelNumber()));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 15: a skill a rank rewards (the shotgun character, rank 4) stays locked below that rank; its rank-up shows it and continue unlocks it.
    [Fact]
    public void ASkillARankRewardsIsLockedUntilThatRankIsClaimed()
    {
        RankUpPanelHandler rankUp = OpenRankUp(gd => gd.GetExperienceOnLevel(4), claimedRank: 3);
        Skill shotgun = Data.getSkills().CharacterShotgun;
        Assert.Equal(4, shotgun.GetRequiredRankNumber());
        Assert.True(shotgun.IsLocked());

        Assert.Equal("4", rankUp.ProfileLevelNumberTextRef.text);
        Assert.Equal(shotgun.GetName(), rankUp.RewardHeaderTextRef.text);
        GameScenes.Tap(rankUp.ContinueButton.GetComponent<Button>());

        Assert.False(shotgun.IsLocked());
        Assert.Contains(shotgun.Id, Data.GetBoughtSkillsIds());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Xp from level 1: each level's cost from the xp table (3500, then 4000) is taken in turn, the rest carried; the preview agrees.
    [Theory]
    [InlineData(3499, 0, 1, 3499)]
    [InlineData(3000, 1000, 2, 500)]
    [InlineData(7500, 0, 3, 0)]
    public void XpRaisesTheLevelAtEachThresholdAndCarriesTheRest(int first, int second, int level, int rest)
    {
        StartToMainMenu();
        Assert.Equal(level, Data.getPlayerLevelAfterAdd(first + second, 1, 0));
        Assert.Equal(rest, Data.getPlayerRestXPAfterAdd(first + second, 1, 0));

        Data.addXp(first);
        Data.addXp(second);

        Assert.Equal(level, Data.getPlayerLevel());
        Assert.Equal(rest, Data.getPlayerXp());
    }

    // Job 15: the hunter points popup offers the current goal's reward once the points reach it; claiming grants it and moves to the next goal.
    [Fact]
    public void HunterPointsPastAGoalAreClaimedForItsRewardThenTheNextGoalShowsProgress()
    {
        StartToMainMenu();
        GameScenes.Frame();
        int coins = Data.getCoins();
        Data.AddHunterPoints(150, "TEST");
        MenuStateManager menu = MenuStateManager.Instance;

        menu.ShowHunterPopup();
        var claimButton = MissionScene.Get<GameObject>(menu.HunterPointsPopup, "rewardClaimButton");
        Assert.True(claimButton.activeSelf);
        GameScenes.Tap(claimButton.GetComponent<Button>());

        Assert.Equal(coins + 300, Data.getCoins());
        Assert.Equal(1, Data.GetCurrentHunterGoalIndex());
        Assert.False(claimButton.activeSelf);
        Assert.Equal("150/300", MissionScene.Get<Text>(menu.HunterPointsPopup, "rewardProgressText").text);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
