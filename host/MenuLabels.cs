// The main menu's static labels (tab names, panel titles, button captions), as the editor left them: each Text holds its key and
// localises itself with LocalizeThis (LocalizeMultiple for a line of several keys), so a reloaded menu shows the chosen language.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class MenuLabels
{
    public static void Build(MenuStateManager menu)
    {
        var tabs = Find<BottomNaviBar>();
        string[] tabKeys = { "PLAY", "WEAPONS", "SKILLS", "SHOP" };
        for (int i = 0; i < tabKeys.Length; i++) Label(tabs.btns[i], tabKeys[i]);
        SettingPanel settings = Find<TopNaviBar>().setting;
        Label(settings, "SETTINGS");
        Label(settings.musicMark, "MUSIC");
        Label(settings.soundMark, "SOUND");
        Label(settings, "{FRAME_RATE} (FPS)", true);
        var options = Find<PlayerPanelHandler>();
        Label(options.changeNameButton, "CHANGE_NAME");
        foreach (var (name, key) in new[] { ("LanguagesButton", "LANGUAGE"), ("TermsButton", "PRIVACY_POLICY") })
            Label(options.GetComponentsInChildren<Button>(true).First(b => b.name == name), key);
        var lobby = Find<ModePanel>();
        string[] modeKeys = { "MODE_TUTORIAL", "MODE_TIME", "MODE_QUICK", "MODE_ENDLESS", "MODE_PRACTICE" };
        for (int i = 0; i < lobby.blocks.Length; i++) { Label(lobby.blocks[i].title, modeKeys[i]); Label(lobby.blocks[i].goBtn, "GO"); }
        Label(Find<WeaponPanel>().upgradeBtn, "BUTTON_UPGRADE");
        Label(Find<SkillPanel>().upgradeBtn, "BUTTON_UPGRADE");
        Label(Find<RanksProgressionPanelHandler>(), "RANKS");
        Label(menu.RankUpPanelHandlerRef.ContinueButton.transform, "CONTINUE");
        var gear = Find<EquipmentPanelHandler>();
        var characters = Find<CharactersPanelHandler>();
        foreach (var (panel, key) in new (Component, string)[] { (gear, "GEAR"), (characters, "CHARACTERS"), (gear.EquipButton, "EQUIP"),
            (gear.EqippedIndicator, "EQUIPPED"), (characters.EquipButtonText, "EQUIP"), (characters.EqippedIndicator, "EQUIPPED") })
            Label(panel, key);
        var liveEvents = Find<LiveEventsPanel>();
        Label(liveEvents, "LIVE_EVENTS");
        Label(liveEvents.bestPlayersButton.transform, "BEST_PLAYERS");
        Label(Find<LeaderboardPanel>(), "LEADERBOARD");
        var daily = Find<DailySignPanel>();
        Label(daily, "DAILY_REWARDS");
        Label(daily.signBtn, "BASEMENU_CLAIM");
        Label(daily.getChestBtn, "OPEN_CHEST");
        Label(daily.gotTip, "ALREADY_CLAIMED");
        var giftBar = Find<GiftNaviBar>();
        Label(giftBar.giftLabel, "GIFT");
        Label(giftBar.giftPanel.getBtn, "BASEMENU_CLAIM");
    }

    // The menu's own object of the type: a scene root where the scene has several (the others are placeholders of fields).
    static T Find<T>() where T : Component => Object.FindObjectsOfType<T>(true).OrderBy(o => o.transform.parent ? 1 : 0).First();

    // The label's Text (the object's own, else a new "Label" child) holds the key; LocalizeThis or LocalizeMultiple puts in the text.
    public static Text Label(Component owner, string key, bool multiple = false)
    {
        Text text = owner.GetComponent<Text>();
        if (!text)
        {
            text = new GameObject("Label").AddComponent<Text>();
            text.transform.SetParent(owner.transform, false);
        }
        text.text = key;
        if (multiple) text.gameObject.AddComponent<LocalizeMultiple>();
        else text.gameObject.AddComponent<LocalizeThis>();
        return text;
    }
}
