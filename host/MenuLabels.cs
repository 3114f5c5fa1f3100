// The main menu's static labels (tab names, panel titles, button captions), as the editor left them: each Text holds its key and
// localises itself with LocalizeThis (LocalizeMultiple for a line of several keys), so a reloaded menu shows the chosen language.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class MenuLabels
{
    public static void Build(MenuStateManager menu)
    {
        var tabs = Object.FindObjectOfType<BottomNaviBar>(true);
        string[] tabKeys = { "PLAY", "WEAPONS", "SKILLS", "SHOP" };
        for (int i = 0; i < tabKeys.Length; i++) Label(tabs.btns[i], tabKeys[i]);
        SettingPanel settings = Object.FindObjectOfType<TopNaviBar>(true).setting;
        Label(settings, "SETTINGS");
        Label(settings.musicMark, "MUSIC");
        Label(settings.soundMark, "SOUND");
        Label(settings, "{FRAME_RATE} (FPS)", true);
        var options = Object.FindObjectOfType<PlayerPanelHandler>(true);
        Label(options.changeNameButton, "CHANGE_NAME");
        foreach (var (name, key) in new[] { ("LanguagesButton", "LANGUAGE"), ("TermsButton", "PRIVACY_POLICY") })
            Label(options.GetComponentsInChildren<Button>(true).First(b => b.name == name), key);
        var lobby = Object.FindObjectOfType<ModePanel>(true);
        string[] modeKeys = { "MODE_TUTORIAL", "MODE_TIME", "MODE_QUICK", "MODE_ENDLESS", "MODE_PRACTICE" };
        for (int i = 0; i < lobby.blocks.Length; i++) { Label(lobby.blocks[i].title, modeKeys[i]); Label(lobby.blocks[i].goBtn, "GO"); }
        Label(Object.FindObjectOfType<WeaponPanel>(true).upgradeBtn, "BUTTON_UPGRADE");
        Label(Object.FindObjectOfType<SkillPanel>(true).upgradeBtn, "BUTTON_UPGRADE");
        Label(Object.FindObjectOfType<RanksProgressionPanelHandler>(true), "RANKS");
        Label(menu.RankUpPanelHandlerRef.ContinueButton.transform, "CONTINUE");
        var gear = Object.FindObjectOfType<EquipmentPanelHandler>(true);
        var characters = Object.FindObjectOfType<CharactersPanelHandler>(true);
        foreach (var (panel, key) in new (Component, string)[] { (gear, "GEAR"), (characters, "CHARACTERS"), (gear.EquipButton, "EQUIP"),
            (gear.EqippedIndicator, "EQUIPPED"), (characters.EquipButtonText, "EQUIP"), (characters.EqippedIndicator, "EQUIPPED") })
            Label(panel, key);
        var liveEvents = Object.FindObjectOfType<LiveEventsPanel>(true);
        Label(liveEvents, "LIVE_EVENTS");
        Label(liveEvents.bestPlayersButton.transform, "BEST_PLAYERS");
        Label(Object.FindObjectOfType<LeaderboardPanel>(true), "LEADERBOARD");
        var daily = Object.FindObjectOfType<DailySignPanel>(true);
        Label(daily, "DAILY_REWARDS");
        Label(daily.signBtn, "BASEMENU_CLAIM");
        Label(daily.getChestBtn, "OPEN_CHEST");
        Label(daily.gotTip, "ALREADY_CLAIMED");
        var giftBar = Object.FindObjectOfType<GiftNaviBar>(true);
        Label(giftBar.giftLabel, "GIFT");
        Label(giftBar.giftPanel.getBtn, "BASEMENU_CLAIM");
    }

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
