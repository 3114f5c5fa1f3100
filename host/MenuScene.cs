// The main menu's campaign map, chests, redeem code panel and first-run tutorial as the editor wired them.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class MenuScene
{
    public static void Build(MenuStateManager menu)
    {
        BuildCityMap(menu.galaxyMapPanel.GetComponent<CityMapPanel>());
        BuildChests(menu);
        BuildExchange(Object.FindObjectOfType<PlayerPanelHandler>(true));
        BuildTutorial(menu);
    }

    // The player options' redeem code panel (hidden until its button opens it): a code field, the exchange and close buttons.
    static void BuildExchange(PlayerPanelHandler options)
    {
        var exchange = options.exchangePanel.AddComponent<ExchangePanel>();
        options.exchangePanel.SetActive(false);
        options.exchangeButton.onClick.AddListener(options.OnExchangeBtn);
        exchange.exchangeBtn.onClick.AddListener(exchange.OnExchangeBtn);
        var close = GameScenes.Add("CloseButton", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs").GetComponent<Button>();
        close.transform.SetParent(exchange.transform, false);
        close.onClick.AddListener(exchange.OnCloseBtn);
    }

    // The chest opening panels (the lobby's and the gem shop's): tap to open, then continue. The lobby's panel opens the server gift's,
    // the daily sign-in's and the galaxy map's stars chest; the gift panel holds its chest configs.
    static void BuildChests(MenuStateManager menu)
    {
        GiftNaviBar giftBar = Object.FindObjectOfType<GiftNaviBar>();
        ChestOpeningPanelHandler lobbyChests = giftBar.chestOpeningPanelHandler;
        foreach (ChestOpeningPanelHandler panel in new[] { lobbyChests, menu.ShopPanelHandler.chestOpeningPanel })
        {
            panel.TapToOpen.AddComponent<Button>().onClick.AddListener(panel.TapToOpenClicked);
            panel.ContinueButton.AddComponent<Button>().onClick.AddListener(panel.OnContinueClicked);
        }
        GameScenes.Fill(giftBar.giftPanel);
        MissionScene.Set(giftBar.giftPanel, "ChestOpeningPanel", lobbyChests);
        MissionScene.Set(giftBar.dailyPanel.GetComponent<DailySignPanel>(), "ChestOpeningPanel", lobbyChests);

        // The chest contents popup (the chapter chest short of its stars, the free chests, the shop's chest tiles): under its content
        // wrapper the card rows (common, rare, epic) with their drop rates, the bonus coins and the optional section; its cards label
        // holds its text's key.
        ChestContentPopupHandler contents = giftBar.chestContentPopupHandler;
        contents.XTokensTextRef.text = "XX_TOKENS";
        contents.SkillCards = new[] { RarityIds.COMMON, RarityIds.RARE, RarityIds.EPIC }.Select(rarity =>
        {
            var row = GameScenes.Add("Card" + rarity, "SkillCardDropRateHandler").GetComponent<SkillCardDropRateHandler>();
            row.transform.SetParent(contents.ContentWrapperRef.transform, false);
            row.Rarity = rarity;
            row.FrequencyTextVisible = row.RarityTextVisible = true;
            return row;
        }).ToArray();
        foreach (var part in new[] { contents.BonusWrapper, contents.OptionalSection, contents.XTokensTextRef.gameObject })
            part.transform.SetParent(contents.ContentWrapperRef.transform, false);
        contents.BonusAmountTextRef.transform.SetParent(contents.BonusWrapper.transform, false);
        foreach (FreeChest free in menu.FreeChestsHandler.FreeChests)
        {
            Object.Destroy(free.ChestContentPopup.gameObject);
            free.ChestContentPopup = contents;
        }

        // The galaxy map's chapter chest, claimed with its button once the stars reach it; the last mission's stars fly into it first.
        var chest = new GameObject("ChapterChest");
        chest.SetActive(false);
        chest.AddComponent<Image>();
        chest.AddComponent<Button>();
        var starsChest = chest.AddComponent<ChapterChestRewardUIHandler>();
        chest.GetComponent<Button>().onClick.AddListener(starsChest.ClaimButtonClicked);
        MissionScene.Set(starsChest, "ChestOpeningPanelHandler", lobbyChests);
        ChapterChestStarsAnimation stars = starsChest.ChapterChestStarsAnimation;
        for (int i = 0; i < 3; i++)
        {
            var parent = new GameObject("StarParent" + i).transform;
            parent.SetParent(stars.transform, false);
            new GameObject("Star", typeof(Image)).transform.SetParent(parent, false);
            stars.StarsParents.Add(parent);
            stars.StarsIcons.Add(parent.GetChild(0));
        }
        chest.transform.SetParent(Object.FindObjectOfType<GalaxyMapPanel>(true).transform, false);
        chest.SetActive(true);

        // The live events panel's keys chest, claimed with its button once the keys of each kind reach its level's price.
        var keysChest = GameScenes.Add("KeysChest", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs", "KeysChestRewardUIHandler").GetComponent<KeysChestRewardUIHandler>();
        keysChest.GetComponent<Button>().onClick.AddListener(keysChest.ClaimClicked);
        MissionScene.Set(keysChest, "ChestOpeningPanelHandler", lobbyChests);
        keysChest.transform.SetParent(menu.liveEventsPanel.transform, false);
    }

    // The city map's tile prefab (under an inactive object, as a prefab is out of the scene): a tile's tap selects it.
    // The mission details popup's play button plays the chosen mission, its close button hides it.
    static void BuildCityMap(CityMapPanel cityMap)
    {
        var prefabs = new GameObject("CityMapPrefabs");
        prefabs.SetActive(false);
        var tile = GameScenes.Add("CityTile", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs", "CityTileView").GetComponent<CityTileView>();
        tile.transform.SetParent(prefabs.transform, false);
        tile.GetComponent<Button>().onClick.AddPersistentListener(tile, nameof(CityTileView.OnSelected));
        MissionScene.Set(cityMap, "tilePrefab", tile);
        var details = MissionScene.Get<MissionDetailsPopup>(cityMap, "missionDetailsPopup");
        // The popup lists a mission's objectives from its objective prefabs, assets with their components from the start.
        MissionScene.BuildPrefabs();
        details.playButton.onClick.AddListener(details.ButtonPlayPressed);
    }

    // The first-run tutorial walks through the menu's navigation buttons as the editor laid them out: the characters button opens the
    // characters panel (its list held still) where it upgrades its skill (the rifle) with the details' upgrade button; the play button
    // opens the galaxy map (its scroll held still), whose chapter map's second planet it points at, then the mission popup's play button
    // (the popup's close button hidden meanwhile).
    static void BuildTutorial(MenuStateManager menu)
    {
        TutorialAbilityUpgrade tutorial = menu.TutorialAbilityUpgrade;
        // The menu's main camera, which the kept camera helper caches for each scene loaded (the tutorial places its hint with it).
        GameScenes.Add("Main Camera", "UnityEngine.Camera, Stubs").tag = "MainCamera";
        GameScenes.Add("CameraMain", "CameraMain");
        // The tutorial's hint bubble fades in and types its text.
        RectTransform hintBubble = Object.FindObjectOfType<TutorialManager>().TutorialHint;
        hintBubble.gameObject.AddComponent<CanvasGroup>();
        var hint = GameScenes.Add("HintText", "UnityEngine.UI.Text, Stubs", "Typewriter").GetComponent<Typewriter>();
        hint.transform.SetParent(hintBubble, false);
        MissionScene.Set(hint, "targetText", hint.GetComponent<Text>());
        var galaxyMap = Object.FindObjectOfType<GalaxyMapPanel>(true);
        GameObject SectionButton(string name, SkillsPanelHandler panel)
        {
            var button = GameScenes.Add(name, "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs", "NavigationButton");
            button.GetComponent<Button>().onClick.AddListener(() => MenuPanelsManager.inst.ChangeActivePanel(panel.GetComponent<MenuPanel>()));
            return button;
        }
        tutorial.SkillsSectionButton = SectionButton("CharactersButton", menu.CharactersPanelHandler);
        MissionScene.Set(tutorial, "SkillsPanelHandler", menu.CharactersPanelHandler);
        tutorial.AbilityUpgradeButton = menu.CharactersPanelHandler.SkillDetailsHandler.UpgradeButton.gameObject;
        var play = menu.playButton.gameObject;
        play.SetActive(true);
        play.AddComponent<Image>();
        play.AddComponent<Button>().onClick.AddListener(() => MenuPanelsManager.inst.ChangeActivePanel(galaxyMap.GetComponent<MenuPanel>()));
        tutorial.PlaySectionButton = play;
        MissionScene.Set(tutorial, "GalaxyMapScroll", galaxyMap.ChaptersScrollView.ScrollRect);
        MissionScene.Set(tutorial, "ChapterMap", galaxyMap.ChaptersScrollView.ChapterUIControlTemplate.GetComponent<ChapterMapUIHandler>());
        PlanetDetailsPopup popup = galaxyMap.PlanetDetailsPopup;
        var close = GameScenes.Add("CloseButton", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs").GetComponent<Button>();
        close.transform.SetParent(popup.transform, false);
        close.onClick.AddListener(popup.ButtonClosePopupPressed);
        MissionScene.Set(tutorial, "CloseMissionPopupButton", close.gameObject);
        MissionScene.Set(tutorial, "PlayButton", popup.startMissionButton.gameObject);

        // The gear walk-through (after the second mission) upgrades its gear (the health pack) on the gear panel the same way, then
        // points at the galaxy map's third planet; the minefield's walk-through (the gear panel's and the rank-up panel's too) equips it.
        // A gear's tile selects it with a tap.
        var gearPanel = Object.FindObjectOfType<EquipmentPanelHandler>(true);
        gearPanel.ButtonTemplate.gameObject.AddComponent<Button>().onClick.AddPersistentListener(gearPanel.ButtonTemplate, nameof(SkillButtonHandler.Select));
        GameObject gearButton = SectionButton("GearButton", gearPanel);
        TutorialGearUpgrade gear = menu.TutorialUpgradeGear;
        GameScenes.Fill(gear);
        gear.GearSectionButton = gearButton;
        gear.GearPanelHandler = gearPanel;
        gear.GearUpgradeButton = gearPanel.SkillDetailsHandler.UpgradeButton.gameObject;
        gear.PlaySectionButton = play;
        gear.ChapterMap = tutorial.ChapterMap;
        gear.CloseMissionPopupButton = tutorial.CloseMissionPopupButton;
        gear.GalaxyMapScroll = tutorial.GalaxyMapScroll;
        gear.PlayButton = tutorial.PlayButton;
        TutorialMinefieldEquip minefield = menu.TutorialEquipMinefield;
        GameScenes.Fill(minefield);
        minefield.GearSectionButton = gearButton;
        minefield.GearPanelHandler = gearPanel;
        minefield.GearEquipButton = gearPanel.EquipButton.gameObject;
        gearPanel.TutorialMinefieldEquip = menu.RankUpPanelHandlerRef.TutorialMinefieldEquip = minefield;
    }

}
