// The Unity player's part: the scenes in build order and the start components each scene holds.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameScenes
{
    public const string Splash = "Splash";

    // Scene names in build order; the first is the splash scene the player starts with.
    public static readonly string[] BuildOrder = { Splash, "LoadingScene", "MainMenu", "Game" };

    public static void Install()
    {
        EngineLoop.Scenes.Clear();
        EngineLoop.Scenes.AddRange(BuildOrder);
        EngineLoop.SceneBuilder = Build;
    }

    static void Build(Scene scene)
    {
        switch (scene.name)
        {
            case Splash:
                AddConfigs(Add("Configs"));
                foreach (string manager in new[] { "ModeSetting", "GameData", "ZalviToServer", "AnalyzeManager", "AdsManager", "AudioManager",
                    "InternetConnectionManager", "MainThreadExecManager", "ShopVerificationOnSWIM", "ShopOffersManager", "BattlePassManager",
                    "AndroidBackButtonManager", "FadeManager", "SWRVE" })
                    Add(manager, manager);
                // The server client is part of the kept GameData object (its server field), so it outlives the splash scene.
                var server = UnityEngine.Object.FindObjectOfType<ZalviToServer>();
                server.transform.SetParent(UnityEngine.Object.FindObjectOfType<GameData>().transform, false);
                server.GetComponentInParent<GameData>().server = server;
                // The ads manager (kept across scenes) plays the ad network's ads through the game's plugin.
                var adsManager = UnityEngine.Object.FindObjectOfType<AdsManager>();
                adsManager.player = adsManager.gameObject.AddComponent<AdNetworkPlayer>();
                UnityEngine.Object.DontDestroyOnLoad(adsManager);
                // The ads manager's cross-promotion banner (kept across scenes), shown in the lobby; a tap opens the ad's link.
                var linkAds = Add("LinkAds", "LinkAds").GetComponent<LinkAds>();
                UnityEngine.Object.DontDestroyOnLoad(linkAds);
                adsManager.linkAds = linkAds;
                linkAds.linkObj.gameObject.AddComponent<Button>().onClick.AddListener(linkAds.OnLinkClicked);
                foreach (string service in new[] { "ConsoleManager", "SocialManager", "PushNotificationsManager" })
                    Add(service, service);
                // The anti-cheat detectors (kept alive across scenes), each calling HackAlert when it detects a cheat.
                var antiCheat = Add("AntiCheat", "HackAlert", "CodeStage.AntiCheat.Detectors.SpeedHackDetector, Stubs",
                    "CodeStage.AntiCheat.Detectors.TimeCheatingDetector, Stubs", "CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector, Stubs");
                UnityEngine.Object.DontDestroyOnLoad(antiCheat);
                var hackAlert = antiCheat.GetComponent<HackAlert>();
                antiCheat.GetComponent<CodeStage.AntiCheat.Detectors.SpeedHackDetector>().StartDetection(hackAlert.SpeedHackDetected);
                antiCheat.GetComponent<CodeStage.AntiCheat.Detectors.TimeCheatingDetector>().StartDetection(hackAlert.TimeHackDetected);
                antiCheat.GetComponent<CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector>().StartDetection(hackAlert.ObscuredHackDetected);
                // The loading overlay stays across scene loads: it hides itself once the scene it loads is up.
                UnityEngine.Object.DontDestroyOnLoad(Add("LoadingPanel", "LoadingPanel"));
                var splash = (Spalsh)Add("Splash", "Spalsh").GetComponent("Spalsh");
                // The splash image takes no taps until the splash has initialised and asks for one.
                Wire(splash, "btn", splash.OnClick).GetComponent<Image>().raycastTarget = false;
                Add("EventSystem", "UnityEngine.EventSystems.EventSystem, Stubs");
                break;
            case "LoadingScene":
            {
                // The loading screen's popup: its retry (ok) and exit (back) buttons.
                var loadingPopup = Add("LoadingScreen", "LoadSceneChange").GetComponentInChildren<PopupHandler>(true);
                Wire(loadingPopup, "OkButton", loadingPopup.OnOkClick);
                Wire(loadingPopup, "BackButton", loadingPopup.OnBackClick);
                Add("EventSystem", "UnityEngine.EventSystems.EventSystem, Stubs");
                break;
            }
            case "MainMenu":
            {
                // The shop manager: the first menu after the first mission is won keeps it (the splash's copy is gone by then).
                Add("ShopManager", "ShopVerificationOnSWIM");
                var menu = Add("Menu", "MenuStateManager", "MenuPanelsManager").GetComponent<MenuStateManager>();
                Add("TutorialManager", "TutorialManager");
                Add("AbsenceNotifications", "AbsenceNotificationsScheduler");
                // The menu's interstitial, played once a run as the menu loads for a player past the walk-throughs who has not paid.
                Add("FirstInterstitial", "FirstInterstitial");
                // The rate-us popup, hidden until the menu shows it; it closes itself.
                menu.RateUsPopup.AddComponent<RateUsPopupHandler>().PopupContainer = menu.RateUsPopup;
                menu.RateUsPopup.SetActive(false);
                Fill(menu.TutorialAbilityUpgrade);
                // The two free chest slots under their handler.
                menu.FreeChestsHandler.FreeChests = new[] { 0, 1 }.Select(i =>
                {
                    var chest = Add("FreeChest" + i, "FreeChest").GetComponent<FreeChest>();
                    chest.transform.SetParent(menu.FreeChestsHandler.transform, false);
                    chest.FreeChestsHandler = menu.FreeChestsHandler;
                    chest.SlotIndex = i;
                    return chest;
                }).ToArray();
                // The settings: the top bar's settings button opens the menu's settings panel (music, sound, frame rate, volume sliders).
                var topBar = Add("TopNaviBar", "TopNaviBar").GetComponent<TopNaviBar>();
                Add("SettingButton", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs").GetComponent<Button>().onClick.AddListener(topBar.OnSettingBtn);
                Add("Bgm", "Bgm");
                SettingPanel settings = topBar.setting;
                settings.isPausePanel = false;
                settings.frameMarks = new[] { 60, 90, 120, 144 }.Select(f => Add("Fps" + f + "Mark", "UnityEngine.UI.Image, Stubs").GetComponent<Image>()).ToList();
                settings.frameBtns = settings.frameMarks.Select(m =>
                {
                    var button = Add(m.name.Replace("Mark", "Button"), "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs").GetComponent<Button>();
                    button.transform.SetParent(settings.transform, false);
                    m.transform.SetParent(button.transform, false);
                    button.onClick.AddListener(() => settings.OnSetFrameBtn(button));
                    return button;
                }).ToList();
                Wire(settings, "musicMark", settings.OnSwitchBgmBtn);
                Wire(settings, "soundMark", settings.OnSwitchSfxBtn);
                Wire(settings, "bg", settings.OnBackBtn);
                var sliders = (OptionsPanelAudioSlidersHandler)settings.gameObject.AddComponent(typeof(OptionsPanelAudioSlidersHandler));
                Fill(sliders);
                sliders.MsxSlider.onValueChanged.AddListener(sliders.MsxSliderValueChanged);
                sliders.SfxSlider.onValueChanged.AddListener(sliders.SfxSliderValueChanged);
                // Closing the panel stores the slider values.
                Wire(settings, "bg", sliders.SaveMsxAndSfxSliders);
                // The player options in the settings panel: change name (the menu's name popup), languages, terms (the GDPR popup).
                var options = Add("PlayerOptions", "PlayerPanelHandler").GetComponent<PlayerPanelHandler>();
                options.transform.SetParent(settings.transform, false);
                options.changeNameButton.onClick.AddListener(menu.ShowPopupChooseName);
                // The menu's popup (the name popup): accept and randomize.
                Wire(menu.PopupScreen, "OkButton", menu.PopupScreen.OnOkClick);
                Wire(menu.PopupScreen, "BackButton", menu.PopupScreen.OnBackClick);
                foreach (var (name, handler) in new (string, UnityAction)[] { ("LanguagesButton", options.ShowLanguagesPopup), ("TermsButton", options.termsOfServicePressed) })
                {
                    var button = Add(name, "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs").GetComponent<Button>();
                    button.transform.SetParent(options.transform, false);
                    button.onClick.AddListener(handler);
                }
                // The data privacy button beside the terms, labelled by its text: online it clicks the analytics package's data privacy button.
                var privacy = Add("DataPrivacyButton", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs", "DataPrivacyUnityButton").GetComponent<DataPrivacyUnityButton>();
                privacy.transform.SetParent(options.transform, false);
                privacy.GetComponent<Button>().onClick.AddListener(privacy.DataPrivacyUnityButtonClicked);
                var privacyLabel = new GameObject("Label");
                privacyLabel.transform.SetParent(privacy.transform, false);
                privacyLabel.AddComponent<Text>();
                privacyLabel.AddComponent<UnityDataPrivacyText>().textID = "PRIVACY_POLICY";
                // The credits button shows the credits panel, hidden until then; Android back closes it.
                options.creditsPanel.SetActive(false);
                options.creditsPanel.AddComponent<CreditsPanel>();
                var creditsButton = Add("CreditsButton", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs");
                creditsButton.transform.SetParent(options.transform, false);
                creditsButton.GetComponent<Button>().onClick.AddListener(options.creditsPressed);
                // The menu's connection check, running, with its no-connection popup (hidden until shown): retry (ok), back and report issue
                // (additional), whose issue report makes it the copy-record popup. The options' restore and data privacy buttons show the same popup offline.
                menu.checkInternetConnection.gameObject.SetActive(true);
                PopupHandler noConnection = menu.checkInternetConnection.noConnectionPopup;
                noConnection.gameObject.AddComponent<ErrorReporting>();
                Wire(noConnection, "OkButton", noConnection.OnOkClick);
                Wire(noConnection, "BackButton", noConnection.OnBackClick);
                Wire(noConnection, "AdditionalButton", noConnection.OnAdditionalClick);
                UnityEngine.Object.Destroy(options.noConnectionPopup.gameObject);
                UnityEngine.Object.Destroy(privacy.noConnectionPopup.gameObject);
                options.noConnectionPopup = privacy.noConnectionPopup = noConnection;
                options.RestoreButton.onClick.AddListener(options.RestorePressed);
                // The language list's entry prefab, held under an inactive object as a prefab is out of the scene; the list itself is open in the options.
                var prefabs = new GameObject("Prefabs");
                prefabs.SetActive(false);
                var languageEntry = Add("LanguageEntry", "UnityEngine.UI.Image, Stubs", "UnityEngine.CanvasGroup, Stubs", "DelayedButton", "DisableableButton");
                languageEntry.transform.SetParent(prefabs.transform, false);
                Add("Label", "UnityEngine.UI.Text, Stubs").transform.SetParent(languageEntry.transform, false);
                options.LanguageSelectPopupHandlerRef.LanguageButtonPrefab = languageEntry;
                options.LanguageSelectPopupHandlerRef.gameObject.SetActive(true);
                // The consent popup is its own popup window.
                PopupHandlerGDPR gdpr = options.GDPRPopup;
                UnityEngine.Object.Destroy(gdpr.PopupHandler.gameObject);
                gdpr.PopupHandler = gdpr.gameObject.AddComponent<PopupHandler>();
                Wire(gdpr.PopupHandler, "OkButton", gdpr.PopupHandler.OnOkClick);
                Wire(gdpr.PopupHandler, "BackButton", gdpr.PopupHandler.OnBackClick);
                Wire(gdpr.PopupHandler, "AdditionalButton", gdpr.PopupHandler.OnAdditionalClick);
                // The tabs: play (the mode lobby, shown first), weapons, skills, shop; each tab's button opens its panel.
                var tabs = Add("BottomNaviBar", "BottomNaviBar").GetComponent<BottomNaviBar>();
                string[] panels = { "ModePanel", "WeaponPanel", "SkillPanel", "ShopPanel" };
                tabs.panels = panels.Select((p, i) => { var go = Add(p, p); go.SetActive(i == 0); return go; }).ToArray();
                // The shop: the tab's chests and daily cards, the gem shop with the free chests, its tiles and the premium pass popup.
                ShopScene.Build(tabs.panels[3].transform);
                ServicesScene.BuildMenu(menu, options);
                // The lobby's mode blocks: the tutorial first, then time, quick, endless and practice, each entered with its go button.
                var lobby = tabs.panels[0].GetComponent<ModePanel>();
                UnityAction[] enters = { lobby.OnEnterTutorialMode, lobby.OnEnterTimeMode, lobby.OnEnterQuickMode, lobby.OnEnterEndlessMode, lobby.OnEnterPracticeMode };
                lobby.blocks = enters.Select((enter, i) =>
                {
                    var block = Add("ModeBlock" + i, "ModeBlock").GetComponent<ModeBlock>();
                    block.transform.SetParent(lobby.transform, false);
                    block.isTutorialBlock = i == 0;
                    Wire(block, "selectBtn", () => lobby.OnSelectMode(i));
                    Wire(block, "goBtn", enter);
                    return block;
                }).ToArray();
                lobby.enterBtns = lobby.blocks.Select(b => b.goBtn).ToArray();
                Add("LiveEventsController", "LiveEventsController");
                // The galaxy map's mission popup, shown when a mission is picked; its play button starts the mission.
                MissionScene.AddMissionPopup();
                tabs.btns = panels.Select(p => Add(p + "Button", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs").GetComponent<Button>()).ToArray();
                tabs.icons = tabs.btns.Select(b => Add("Icon", "UnityEngine.UI.Image, Stubs").GetComponent<Image>()).ToArray();
                tabs.activeIcons = panels.Select(p => Sprite.Create(null, default, default)).ToArray();
                tabs.disableIcons = panels.Select(p => Sprite.Create(null, default, default)).ToArray();
                UnityAction[] opens = { tabs.OnPlayBtn, tabs.OnWeaponBtn, tabs.OnSkillBtn, tabs.OnShopBtn };
                for (int i = 0; i < opens.Length; i++) tabs.btns[i].onClick.AddListener(opens[i]);
                // The weapons tab: a button a weapon (rifle, grenade launcher, shotgun) selecting it, with its preview model; the upgrade button.
                var weaponPanel = tabs.panels[1].GetComponent<WeaponPanel>();
                foreach (CharacterType type in new[] { CharacterType.CHARACTER_ASSAULT_RIFLE, CharacterType.CHARACTER_GRENADE_LAUNCHER, CharacterType.CHARACTER_SHOTGUN })
                {
                    var weaponBtn = Add("WeaponBtn " + type, "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs", "WeaponBtn").GetComponent<WeaponBtn>();
                    weaponBtn.type = type;
                    weaponBtn.transform.SetParent(weaponPanel.btnsLayout.transform, false);
                    weaponBtn.GetComponent<Button>().onClick.AddListener(() => weaponPanel.OnWeaponBtn(weaponBtn));
                    weaponPanel.weaponBtns.Add(weaponBtn.GetComponent<Button>());
                    weaponPanel.models.Add(Resources.Load<GameObject>("Models/Weapons/" + type).transform);
                }
                weaponPanel.upgradeBtn.gameObject.AddComponent<Image>();
                Wire(weaponPanel, "upgradeBtn", weaponPanel.OnUpgradeBtn);
                // The skills tab: a button a skill (grenade, health pack) selecting it, with its preview model; the upgrade button.
                var skillPanel = tabs.panels[2].GetComponent<SkillPanel>();
                foreach (SkillType type in new[] { SkillType.GRENADE, SkillType.HEALTH_PACK })
                {
                    var skillBtn = Add("SkillBtn " + type, "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs", "SkillBtn").GetComponent<SkillBtn>();
                    skillBtn.type = type;
                    skillBtn.transform.SetParent(skillPanel.btnsLayout.transform, false);
                    skillBtn.GetComponent<Button>().onClick.AddListener(() => skillPanel.OnSkillBtn(skillBtn));
                    skillPanel.skillBtns.Add(skillBtn.GetComponent<Button>());
                    skillPanel.models.Add(Resources.Load<GameObject>("Models/Skills/" + type).transform);
                }
                skillPanel.upgradeBtn.gameObject.AddComponent<Image>();
                Wire(skillPanel, "upgradeBtn", skillPanel.OnUpgradeBtn);
                // The upgrade fireworks prefab both tabs instantiate: a particle system.
                var fireworks = Resources.Load<GameObject>("Effects/Particles/VFX_UI_Fireworks");
                if (!fireworks.GetComponent<ParticleSystem>()) fireworks.AddComponent<ParticleSystem>();
                // The ranks panel: its scroll of rank rows (a row template with its progress handler) and the menu's rank-up panel,
                // which shows the reward of each rank reached and grants it on continue (its 3D skill preview, coin and gem piles).
                var ranks = Add("RanksPanel", "MenuPanel", "RanksProgressionPanelHandler").GetComponent<RanksProgressionPanelHandler>();
                ranks.gameObject.SetActive(false);
                ranks.RankUpPanelHandler = menu.RankUpPanelHandlerRef;
                ranks.ProgressionScrollHandler.RanksProgressionPanelHandlerRef = ranks;
                ranks.ProgressionScrollHandler.gameObject.SetActive(true);
                ranks.ProgressionScrollHandler.RankProgressTemplate.gameObject.AddComponent<LevelProgressHandler>().RanksProgressionPanelHandlerRef = ranks;
                var rankUp = menu.RankUpPanelHandlerRef;
                rankUp.Skills3DPrefab.AddComponent<Skills3DPreview>();
                rankUp.SoftCurrency3dObjects = new[] { Add("Coins3D") };
                rankUp.HardCurrency3dObjects = new[] { Add("Gems3D") };
                rankUp.ContinueButton.AddComponent<Button>().onClick.AddListener(rankUp.ContinueButtonClicked);
                // The gear and characters panels (hidden until opened) on the menu's canvas: each lists its skills in a scroll view
                // (buttons cloned from the template), with the selected skill's details (its card, upgrade button), its 3D preview
                // and the equip button; the gear panel's popup has a button a gear slot.
                var canvas = Add("MainCanvas", "UnityEngine.Canvas, Stubs", "UnityEngine.UI.GraphicRaycaster, Stubs");
                // The top bar with the player's level and xp, where an upgrade's xp flies to.
                var xpTopBar = Add("TopBar", "TopBarHandler", "XpToTopbarTransportHandler").GetComponent<TopBarHandler>();
                xpTopBar.GetComponent<XpToTopbarTransportHandler>().FlyingXpsPrefab.AddComponent<ResourceFlyToTargetInMenuHandler>();
                Add("HintText", "UnityEngine.UI.Text, Stubs").transform.SetParent(xpTopBar.loginToFacebookHint.transform, false);
                foreach (string handler in new[] { "EquipmentPanelHandler", "CharactersPanelHandler" })
                {
                    var skillsPanel = Add(handler == "EquipmentPanelHandler" ? "GearPanel" : "CharactersPanel", "MenuPanel", handler).GetComponent<SkillsPanelHandler>();
                    skillsPanel.transform.SetParent(canvas.transform, false);
                    skillsPanel.gameObject.SetActive(false);
                    var scrollView = Add("ScrollView", "UnityEngine.UI.ScrollRect, Stubs", "ScrollToObjectHandler");
                    scrollView.transform.SetParent(skillsPanel.transform, false);
                    skillsPanel.ScrollToObject = scrollView.GetComponent<ScrollToObjectHandler>();
                    var content = Add("Content");
                    content.transform.SetParent(scrollView.transform, false);
                    skillsPanel.ButtonTemplate.transform.SetParent(content.transform, false);
                    skillsPanel.ButtonTemplate.gameObject.SetActive(true);
                    skillsPanel.ButtonTemplate.EquippedCircle.gameObject.AddComponent<Image>();
                    skillsPanel.SkillDetailsHandler.gameObject.SetActive(true);
                    skillsPanel.SkillDetailsHandler.SkillsPanelHandler = skillsPanel;
                    skillsPanel.SkillDetailsHandler.SkillCardPrefab.AddComponent<SkillCardHandler>();
                    Wire(skillsPanel.SkillDetailsHandler, "UpgradeButton", skillsPanel.SkillDetailsHandler.UpgradeButtonClicked);
                    skillsPanel.Skills3dManager.gameObject.SetActive(true);
                    skillsPanel.Skills3dManager.Skills3DPrefab.AddComponent<Skills3DPreview>();
                    skillsPanel.PanelsManager = menu.GetComponent<MenuPanelsManager>();
                    skillsPanel.TopBarHandler = xpTopBar;
                    skillsPanel.RanksPanel = ranks.GetComponent<MenuPanel>();
                    if (skillsPanel is EquipmentPanelHandler gear)
                    {
                        Wire(gear, "EquipButton", gear.EquipButtonClicked);
                        foreach (var button in new[] { gear.EquipButton, gear.EqippedIndicator }) button.gameObject.AddComponent<CanvasGroup>();
                        for (int slot = 0; slot < 2; slot++)
                        {
                            var slotButton = Add("EquipSlot" + slot, "EquipSlotButton", "UnityEngine.UI.Button, Stubs").GetComponent<EquipSlotButton>();
                            slotButton.transform.SetParent(gear.PopupSelectEquipSlot.transform, false);
                            gear.PopupSelectEquipSlot.EquipSlotButtons.Add(slotButton);
                        }
                    }
                    else
                    {
                        var characters = (CharactersPanelHandler)skillsPanel;
                        Wire(characters, "EquipButton", characters.EquipButtonClicked);
                        foreach (var button in new[] { characters.EquipButton, characters.EqippedIndicator }) button.gameObject.AddComponent<CanvasGroup>();
                        menu.CharactersPanelHandler = characters;
                    }
                }
                // The campaign map panel (hidden until opened): the current chapter's city tiles, each tile's tap showing its mission's details popup.
                var cityMap = Add("CityMapPanel", "MenuPanel", "CityMapPanel");
                cityMap.SetActive(false);
                menu.galaxyMapPanel = cityMap.GetComponent<MenuPanel>();
                // The galaxy map panel (active as the menu loads, so its planets are made then): its chapters' scroll view with a chapter map
                // (from the template, with its planet and link templates) in each of the three containers; a chosen planet shows the mission popup.
                var galaxyMap = Add("GalaxyMapPanel", "MenuPanel", "GalaxyMapPanel").GetComponent<GalaxyMapPanel>();
                MissionScene.Set(galaxyMap, "PlanetDetailsPopup", Resources.FindObjectsOfTypeAll<PlanetDetailsPopup>().First(p => p && p != galaxyMap.PlanetDetailsPopup));
                var chaptersView = galaxyMap.ChaptersScrollView;
                chaptersView.gameObject.SetActive(true);
                foreach (var container in new[] { chaptersView.ChapterContainerLeft, chaptersView.ChapterContainerCenter, chaptersView.ChapterContainerRight })
                    container.SetParent(chaptersView.ScrollContent, false);
                galaxyMap.ChaptersLinks.gameObject.SetActive(true);
                galaxyMap.ChaptersLinks.ChaptersLinkTemplate.gameObject.AddComponent<PlanetLinkUIHandler>();
                galaxyMap.NavigationDots.gameObject.SetActive(true);
                galaxyMap.NavigationDots.DotTemplate.gameObject.AddComponent<NavigationDot>();
                chaptersView.ChapterMapContainers.AddRange(new[] { chaptersView.ChapterContainerLeft, chaptersView.ChapterContainerCenter, chaptersView.ChapterContainerRight });
                var chapterMap = chaptersView.ChapterUIControlTemplate.AddComponent<ChapterMapUIHandler>();
                chapterMap.transform.SetParent(chaptersView.ChapterContainerCenter, false);
                MissionScene.JoinPlanet(chapterMap.PlanetTemplate.AddComponent<PlanetUIHandler>());
                chapterMap.PlanetLinkTemplate.AddComponent<PlanetLinkUIHandler>();
                // The hunter points popup: the current goal's rewards, claimed with its button once the points reach the goal.
                Fill(menu.HunterPointsPopup);
                var claimButton = MissionScene.Get<GameObject>(menu.HunterPointsPopup, "rewardClaimButton");
                claimButton.AddComponent<Button>().onClick.AddListener(menu.HunterPointsPopup.OnClaimRewards);
                // The lobby's server bar: its daily button opens the sign-in panel (sign, double by ad, chest), its gift button the server gift.
                var giftBar = Add("GiftNaviBar", "GiftNaviBar").GetComponent<GiftNaviBar>();
                var daily = Add("DailySignPanel", "DailySignPanel").GetComponent<DailySignPanel>();
                daily.gameObject.SetActive(false);
                daily.rows = new[] { Add("DailySignRow").transform };
                giftBar.dailyPanel = daily.gameObject;
                // The lobby's chest panel (league chests) makes its card slots from the skill card prefab.
                giftBar.chestOpeningPanelHandler.SkillCardPrefab.AddComponent<SkillCardHandler>();
                Wire(giftBar, "dailyBtn", giftBar.OnDailyBtn);
                Wire(giftBar, "giftBtn", giftBar.OnGiftBtn);
                Wire(daily, "signBtn", daily.OnGetBtn);
                Wire(daily, "watchAdBtn", daily.OnWatchAdBtn);
                Wire(daily, "getChestBtn", daily.OnGetChestBtn);
                Wire(giftBar.giftPanel, "getBtn", giftBar.giftPanel.OnGetBtn);
                // The live events menu panel, opened by its navigation button; its best players button shows the league board.
                var liveEvents = Add("LiveEventsPanel", "MenuPanel", "LiveEventsPanel");
                liveEvents.SetActive(false);
                menu.liveEventsPanel = liveEvents.GetComponent<MenuPanel>();
                var liveEventsPanel = liveEvents.GetComponent<LiveEventsPanel>();
                liveEventsPanel.bestPlayersLeaderboard = Add("BestPlayersLeaderboard", "BestPlayersLeaderboard").GetComponent<BestPlayersLeaderboard>();
                liveEventsPanel.bestPlayersLeaderboard.boardHandler.gameObject.SetActive(true);
                liveEventsPanel.bestPlayersLeaderboard.gameObject.SetActive(false);
                // Its three prize slots (chest image, glow, description), first place first.
                liveEventsPanel.bestPlayersLeaderboard.chestTextures = new[] { 1, 2, 3 }.Select(i => Add("PrizeChest" + i, "UnityEngine.UI.RawImage, Stubs").GetComponent<RawImage>()).ToArray();
                liveEventsPanel.bestPlayersLeaderboard.glows = new[] { 1, 2, 3 }.Select(i => Add("PrizeGlow" + i)).ToArray();
                liveEventsPanel.bestPlayersLeaderboard.descs = new[] { 1, 2, 3 }.Select(i => Add("PrizeText" + i, "UnityEngine.UI.Text, Stubs").GetComponent<Text>()).ToArray();
                liveEventsPanel.bestPlayersButton.AddComponent<Button>().onClick.AddListener(liveEventsPanel.ShowBestPlayersLeaderboard);
                // The league chests won at the last settlement, each opened with its button.
                liveEventsPanel.getBigChestButton.AddComponent<Button>().onClick.AddListener(() => liveEventsPanel.OnGetChestBtn(true));
                liveEventsPanel.getMidChestButton.AddComponent<Button>().onClick.AddListener(() => liveEventsPanel.OnGetChestBtn(false));
                // The event leaderboard (daily and global tabs; the daily tab's bar takes the league colour), given its tournament by the event popup.
                var leaderboard = Add("LeaderboardPanel", "LeaderboardPanel").GetComponent<LeaderboardPanel>();
                leaderboard.gameObject.SetActive(false);
                leaderboard.dailyFocusBar.gameObject.AddComponent<Image>();
                // Each board's reward tier row template.
                foreach (BoardHandler board in new[] { leaderboard.dailyBoard, leaderboard.globalBoard })
                {
                    board.boardRewards.rewardItemPrefab = Add("RewardTierRow", "TournamentRewardHandler").GetComponent<TournamentRewardHandler>();
                    board.boardRewards.rewardItemPrefab.transform.SetParent(prefabs.transform, false);
                }
                LiveEventScene.BuildEventPopup(liveEventsPanel, leaderboard);
                LiveEventScene.BuildTicketShop(liveEventsPanel);
                menu.liveEventsButton = Add("LiveEventsButton", "NavigationButton", "UnityEngine.UI.Button, Stubs").GetComponent<NavigationButton>();
                menu.liveEventsButton.GetComponent<Button>().onClick.AddListener(() => MenuPanelsManager.inst.ChangeActivePanel(menu.liveEventsPanel));
                ChallengesScene.Build();
                MenuScene.Build(menu);
                // The static labels (tab names, panel titles, button captions) localise themselves.
                MenuLabels.Build(menu);
                Add("EventSystem", "UnityEngine.EventSystems.EventSystem, Stubs");
                break;
            }
            case "Game":
            {
                // The port modes' info bar and controller (it turns itself off for a campaign mission); the live event objective is made under it.
                Add("ModeInfo", "ModeInfo");
                var liveEventMode = Add("LiveEventModeController", "LiveEventModeController").GetComponent<LiveEventModeController>();
                LiveEventScene.Build(liveEventMode);
                MapScene.BuildPrefabs();
                MissionScene.Build();
                TutorialScene.Build();
                LiveEventScene.BuildAimStick(liveEventMode, MissionScene.Player.GetComponent<TapToMove>());
                ServicesScene.BuildGame(UnityEngine.Object.FindObjectOfType<LevelController>());
                // The ghost players' controller: ghosts land where a level's ghost beacon drops.
                Add("GhostController", "GhostController");
                liveEventMode.MapGenerator = UnityEngine.Object.FindObjectOfType<MapGenerator>();
                Add("EventSystem", "UnityEngine.EventSystems.EventSystem, Stubs");
                break;
            }
        }
    }

    // The config components, filled from Resources/Config/<ClassName>.json as the editor filled them.
    public static void AddConfigs(GameObject go)
    {
        foreach (string file in Directory.GetFiles(Path.Combine(Resources.Root, "Config"), "*.json"))
        {
            Type type = Type.GetType(Path.GetFileNameWithoutExtension(file) + ", Game");
            Component config = go.AddComponent(type);
            JsonUtility.FromAssetJsonOverwrite(File.ReadAllText(file), config);
        }
    }

    // The component's scene data, as the editor saved it: Resources/SceneData/<ClassName>.json, where there is one.
    public static void Fill(Component component)
    {
        string file = Path.Combine(Resources.Root, "SceneData", component.GetType().Name + ".json");
        if (File.Exists(file)) JsonUtility.FromAssetJsonOverwrite(File.ReadAllText(file), component);
    }

    // One frame of the player; an answer the game waits for from the network arrives before the next frame.
    public static void Frame()
    {
        EngineLoop.RunFrame();
        if (PendingRequests() > 0) System.Threading.SpinWait.SpinUntil(() => PendingRequests() == 0, 10000);
    }

    // The requests the game's Http loader has sent whose answer has not been queued yet.
    static int PendingRequests() => (int)typeof(Http).GetField("inFlight", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    // Runs frames until the condition holds; false when maxFrames pass first.
    public static bool RunUntil(Func<bool> condition, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !condition(); i++) Frame();
        return condition();
    }

    // The editor's persistent listener: the button on the object of the given serialized field calls the handler.
    public static Button Wire(Component owner, string field, UnityAction handler)
    {
        var target = MissionScene.Get<Component>(owner, field);
        Button button = target.GetComponent<Button>() ?? target.gameObject.AddComponent<Button>();
        button.onClick.AddListener(handler);
        return button;
    }

    // A player's tap on the button: its own click handling; a graphic that takes no raycasts lets no tap reach it.
    public static void Tap(Button button)
    {
        Graphic graphic = button.GetComponent<Graphic>();
        if (graphic == null || graphic.raycastTarget) button.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    // Adds a scene object with the named game components; a component whose class is not in the build yet is skipped.
    public static GameObject Add(string objectName, params string[] componentTypes)
    {
        var go = new GameObject(objectName);
        foreach (string typeName in componentTypes)
        {
            Type type = Type.GetType(typeName.Contains(",") ? typeName : typeName + ", Game");
            if (type == null) Debug.LogWarning("host: " + typeName + " is not in the build");
            else Fill(go.AddComponent(type));
        }
        return go;
    }
}
