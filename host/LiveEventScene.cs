// The Game scene's port-mode parts as the editor laid them out: the live event objective's prefab and the controller's screens.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class LiveEventScene
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Build(LiveEventModeController controller)
    {
        BuildPrefabs();
        // The controller's screens (plain serialized classes) hold their scene objects: blank ones, under the controller.
        foreach (string screen in new[] { "centerInfo", "liveEventSuccessScreenController", "liveEventFailScreenController" })
            Blanks(MissionScene.Get<object>(controller, screen), controller.gameObject, 0);
        // The result panel's buttons: back to the lobby, or the same mode again.
        GameScenes.Wire(controller.result, "lobbyBtn", controller.result.OnLobbyBtn);
        GameScenes.Wire(controller.result, "replayBtn", controller.result.OnReplayBtn);
        // The fail screen turns off the campaign's results screen it is built on.
        var failScreen = controller.GetFailureScreenHandler();
        var resultsBase = MissionScene.Get<GameObject>(failScreen, "resultsBase");
        resultsBase.SetActive(false);
        resultsBase.AddComponent<ResultsScreenHandler>();
    }

    // The port modes' right stick, on their HUD (under the controller, off in a campaign mission): a drag moves its stick within its
    // circle (the VirtualStick's range of 25), its press, drag and release reach the VirtualStick, and the player's turret turns the stick's way.
    public static void BuildAimStick(LiveEventModeController controller, TapToMove player)
    {
        GameObject aim = MissionScene.Child(controller.gameObject, "AimStick", "UnityEngine.UI.Image, Stubs", "ScrollCircle", "VirtualStick",
            "UnityEngine.EventSystems.EventTrigger, Stubs");
        ((RectTransform)aim.transform).sizeDelta = new Vector2(50f, 50f);
        var stick = aim.GetComponent<VirtualStick>();
        MissionScene.Set(stick, "stick", aim.GetComponent<ScrollCircle>().content);
        foreach (var (type, handler) in new (EventTriggerType, Action)[] {
            (EventTriggerType.PointerDown, stick.OnPress), (EventTriggerType.Drag, stick.OnDrag), (EventTriggerType.PointerUp, stick.OnRelease) })
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(data => handler());
            aim.GetComponent<EventTrigger>().triggers.Add(entry);
        }
        MissionScene.Set(player, "rotJoy", stick);
    }

    // The live events panel's event popup, hidden until a tile's enter button shows it: its play button starts the event; beside
    // it the event's leaderboard (daily and global tabs).
    public static void BuildEventPopup(LiveEventsPanel panel, LeaderboardPanel leaderboard)
    {
        GameObject popupObject = MissionScene.Child(panel.gameObject, "LiveEventPopup");
        popupObject.SetActive(false);
        var popup = popupObject.AddComponent<LiveEventPopup>();
        popup.liveEventPanel = panel;
        panel.eventTilePrefab.liveEventPopup = popup;
        GameScenes.Wire(popup, "playButton", popup.PlayEvent).gameObject.AddComponent<CanvasGroup>();
        popup.playButton.gameObject.SetActive(true);
        MissionScene.Set(popup, "leaderboardPanel", leaderboard);
        leaderboard.transform.SetParent(popup.transform, false);
        leaderboard.gameObject.SetActive(true);
        leaderboard.dailyFocusBar.gameObject.AddComponent<Button>().onClick.AddListener(leaderboard.DailyLeaderboardButtonOnClick);
        leaderboard.globalFocusBar.gameObject.AddComponent<Button>().onClick.AddListener(leaderboard.GlobalLeaderboardButtonOnClick);
        // The reward tier rows carry no promotion badge.
        foreach (BoardHandler board in new[] { leaderboard.dailyBoard, leaderboard.globalBoard })
            board.boardRewards.rewardItemPrefab.promotionReward = null;
    }

    // The special event's mini ticket shop, opened by the panel's tickets button: its tickets-for-an-ad tile, whose button plays the ad.
    public static void BuildTicketShop(LiveEventsPanel panel)
    {
        panel.ticketsMiniShopButton.AddComponent<TicketsMiniShopButtonHandler>();
        panel.ticketsMiniShopButton.AddComponent<Button>().onClick.AddListener(panel.ShowSpecialLiveEventMiniTicketShopPopupClicked);
        var adTile = MissionScene.Child(panel.SpecialLiveEventMiniTicketShopPopupHandlerRef.gameObject, "TicketsForAdTile", "ShopTicketsForAdTileHandler")
            .GetComponent<ShopTicketsForAdTileHandler>();
        adTile.DelayedButtonRef.gameObject.SetActive(true);
        adTile.DelayedButtonRef.onClick.AddListener(adTile.AdButtonClicked);
    }

    // Null scene references of a serialized class get blank objects (a game component's object starts inactive, as a panel does).
    static void Blanks(object panel, GameObject owner, int depth)
    {
        foreach (FieldInfo f in panel.GetType().GetFields(Fields))
        {
            if (f.IsDefined(typeof(NonSerializedAttribute)) || f.GetValue(panel) != null) continue;
            if (f.FieldType == typeof(GameObject)) f.SetValue(panel, MissionScene.Child(owner, f.Name));
            else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
            {
                GameObject blank = MissionScene.Child(owner, f.Name);
                blank.SetActive(f.FieldType.Assembly == typeof(GameObject).Assembly);
                f.SetValue(panel, blank.AddComponent(f.FieldType));
            }
        }
        foreach (FieldInfo f in panel.GetType().GetFields(Fields))
            if (depth < 2 && f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute)) && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)
                && f.FieldType != typeof(string) && !f.FieldType.IsArray && !f.FieldType.IsGenericType && f.GetValue(panel) != null)
                Blanks(f.GetValue(panel), owner, depth + 1);
    }

    // The time and endless modes' horde objective: the horde waves' spawner on the objective, its waves from the scene data.
    static void BuildPrefabs()
    {
        GameObject horde = Resources.Load<GameObject>("Prefabs/Objectives/HordeLiveEvent");
        if (horde.GetComponent<Objective>() == null)
        {
            var objective = horde.AddComponent<HordeLiveEvent>();
            GameScenes.Fill(objective);
            MissionScene.SetValue(objective, "objectiveGeneralData", new ObjectiveGeneralData { ObjectiveName = "HORDE_START_DESCRIPTION", ObjectiveCompletedText = "MESSAGE_HORDE_END" });
            // Its waves cleared, the horde ends through the live event's end callback.
            MissionScene.Get<UnityEngine.Events.UnityEvent>(objective, "objectiveCompletedCallback").AddPersistentListener(objective, "LiveEventEndObjectiveCallback");
            var spawner = horde.AddComponent<HordeEnemySpawner>();
            GameScenes.Fill(spawner);
            MissionScene.Set(spawner, "objective", objective);
            MissionScene.Set(objective, "hordeEnemySpawner", spawner);
        }
        // The quick mode's challenge rush objective: its challenges from the scene data, an enemy spawner a challenge, and the
        // item the pickup challenge drops.
        GameObject rush = Resources.Load<GameObject>("Prefabs/Objectives/ChallengeRushLiveEvent");
        if (rush.GetComponent<Objective>() == null)
        {
            var challengeRush = rush.AddComponent<ChallengeRushLiveEvent>();
            MissionScene.SetValue(challengeRush, "objectiveGeneralData",
                new ObjectiveGeneralData { ObjectiveName = "CHALLENGE_RUSH_START_DESCRIPTION", ObjectiveCompletedText = "OBJECTIVE_COMPLETED" });
            GameObject item = Resources.Load<GameObject>("Prefabs/Pickups/ChallengePickupItem");
            if (item.GetComponent<CollectHandler>() == null) item.AddComponent<CollectHandler>();
            GameScenes.Fill(challengeRush);
            var challenges = MissionScene.Get<System.Collections.IList>(challengeRush, "challenges");
            var spawners = new ChallengeEnemySpawner[challenges.Count];
            for (int i = 0; i < spawners.Length; i++)
            {
                var spawner = new GameObject("ChallengeEnemySpawner" + i);
                spawner.transform.SetParent(rush.transform, false);
                GameScenes.Fill(spawners[i] = spawner.AddComponent<ChallengeEnemySpawner>());
            }
            MissionScene.SetValue(challengeRush, "challengeEnemySpawners", spawners);
        }
    }
}
