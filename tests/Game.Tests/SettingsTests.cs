/*
 * Drives the main menu's settings panel and its popups through simulated taps, then checks what
 * each choice writes to GameData, SaveManager, the audio mixer and the Localizer. It also checks
 * whether those choices survive a restart. Most tests begin with OpenSettings, which boots to the
 * main menu and taps the top bar's settings button. Tests that load another language put English
 * back in a finally block, because the Localizer's loaded strings outlast a single test. The last
 * tests scan the source tree and data files for localisation keys and check that the localising
 * components rewrite scene texts.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Settings (music, sound, volume, frame rate, language, player name, consent) and the localised texts.
public class SettingsTests : GameTest
{
    /// <summary>
    /// Passing true includes inactive objects, so buttons on panels not yet shown are found too;
    /// First throws when no button has the name, which fails the test at the lookup.
    /// </summary>
    static Button SceneButton(string name) =>
        Object.FindObjectsOfType<Button>(true).First(b => b.name == name);

    // The main menu with its settings panel opened by the top bar's settings button.
    static SettingPanel OpenSettings()
    {
        StartToMainMenu();
        GameScenes.Tap(SceneButton("SettingButton"));
        SettingPanel settings = TopNaviBar.inst.setting;
        Assert.True(settings.gameObject.activeInHierarchy);
        // Advances one frame after the tap, so the opened panel has been updated before the caller
        // reads or taps it.
        GameScenes.Frame();
        return settings;
    }

    /// <summary>
    /// GetFloat returns false when the mixer has no exposed parameter of that name, so the
    /// assertion names the missing parameter instead of the test going on with a default zero.
    /// </summary>
    static float MixerValue(OptionsPanelAudioSlidersHandler sliders, string parameter)
    {
        Assert.True(sliders.AudioMixer.GetFloat(parameter, out float value), parameter + " set");
        return value;
    }

    /// <summary>
    /// Turns music off, picks 90 FPS and sets the SFX slider to half, then checks each setting in
    /// the game data, the engine and the mixer. It closes the panel by tapping its backdrop and
    /// restarts to show that all three were saved.
    /// </summary>
    [Fact]
    public void SettingsPanelSetsMusicFrameRateAndVolume()
    {
        SettingPanel settings = OpenSettings();
        var sliders = settings.GetComponent<OptionsPanelAudioSlidersHandler>();

        GameScenes.Tap(settings.musicMark.GetComponent<Button>());
        GameScenes.Tap(SceneButton("Fps90Button"));
        // Setting a Slider's value raises its change event as a drag would; the following frame
        // lets the handlers run.
        sliders.SfxSlider.value = 0.5f;
        GameScenes.Frame();

        Assert.False(GameData.Instance.isMusicEnabled());
        Assert.Same(settings.bgmMute, settings.musicMark.sprite);
        Assert.Equal(90, SaveManager.FrameRate);
        Assert.Equal(90, Application.targetFrameRate);
        // Only the second of the four frame marks is shown, so 90 is the second choice in the
        // panel's row of frame rates.
        Assert.Equal(new[] { false, true, false, false }, settings.frameMarks.Select(m => m.gameObject.activeSelf));
        Assert.Equal(0.5f, GameData.Instance.GetSfxVolume());
        // The expected decibel value is computed by the same FloatToDb the game uses, with 20 as
        // its second argument, rather than being written as a number.
        Assert.Equal(AudioManager.Instance.FloatToDb(0.5f, 20), MixerValue(sliders, "SfxVolume"));
        Assert.Same(GameData.Instance.AudioMixerRef, sliders.AudioMixer);
        // With music off, the MuteMsx parameter holds the converted value for zero.
        Assert.Equal(AudioManager.Instance.FloatToDb(0, 30), MixerValue(sliders, "MuteMsx"));

        GameScenes.Tap(settings.bg.GetComponent<Button>());
        GameScenes.Frame();
        Assert.False(settings.gameObject.activeSelf);
        // Restart rebuilds the engine and reads the prefs back, so the assertions after it see
        // only what was saved.
        StartTests.Restart();

        Assert.False(GameData.Instance.isMusicEnabled());
        Assert.Equal(0.5f, GameData.Instance.GetSfxVolume());
        Assert.Equal(90, Application.targetFrameRate);
    }

    /// <summary>
    /// The joined name is refused, while each of its two halves on its own is accepted.
    /// </summary>
    [Theory]
    [InlineData("stupidhunter", false)]
    [InlineData("Stupid", true)]
    [InlineData("Hunter", true)]
    public void ThePlayerNameIsCheckedByTheWordFilter(string name, bool accepted)
    {
        OpenSettings();
        string before = GameData.Instance.getPlayerName();
        GameScenes.Tap(Object.FindObjectOfType<PlayerPanelHandler>().changeNameButton);
        PopupHandler popup = MenuStateManager.Instance.PopupScreen;
        Assert.True(popup.IsOpened());

        popup.mainInputField.text = name;
        GameScenes.Tap(popup.OkButton);

        // An accepted name replaces the stored one and closes the popup; a refused one keeps the
        // old name, leaves the popup open and shows the refusal text in it.
        Assert.Equal(accepted ? name : before, GameData.Instance.getPlayerName());
        Assert.Equal(!accepted, popup.IsOpened());
        if (!accepted) Assert.Equal("This name is not allowed.", popup.PopupText.text);
    }

    // A first-time player (tutorial not done) accepts with both consents on; a returning player keeps the stored choice.
    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void ConsentPopupAcceptedFromTheTermsButton(bool returningPlayer, bool personalizedAds)
    {
        OpenSettings();
        GameData data = GameData.Instance;
        // Clearing personalised ads first means a true value after OK can only come from
        // accepting, not from a value left by an earlier test.
        data.SetGDPRPersonalizedAds(false);
        // The five tutorial flags together mark the player as returning (all true) or first-time
        // (all false).
        data.tutorialAbilityUpgradeCompleted = data.tutorialGearUpgradeCompleted = data.tutorialFirstGameplayCompleted =
            data.tutorialMedkitGameplayCompleted = data.tutorialDailyRewardsCompleted = returningPlayer;
        GameScenes.Tap(SceneButton("TermsButton"));
        PopupHandler popup = Object.FindObjectOfType<PlayerPanelHandler>().GDPRPopup.PopupHandler;
        Assert.True(popup.IsOpened());
        Assert.StartsWith("Personalized ads and analytics", popup.PopupText.text);

        GameScenes.Tap(popup.OkButton);
        GameScenes.Frame();

        Assert.False(popup.IsOpened());
        Assert.True(data.GetGDPRPopupWasShown());
        Assert.Equal(personalizedAds, data.GetGDPRPersonalizedAds());
    }

    // Job 28: the name popup's close button closes it and keeps the name.
    [Fact]
    public void TheNamePopupsCloseButtonKeepsTheName()
    {
        OpenSettings();
        string before = GameData.Instance.getPlayerName();
        GameScenes.Tap(Object.FindObjectOfType<PlayerPanelHandler>().changeNameButton);
        PopupHandler popup = MenuStateManager.Instance.PopupScreen;
        // The typed name is never confirmed, so closing must leave the stored name unchanged.
        popup.mainInputField.text = "Hunter";

        GameScenes.Tap(popup.CloseButton.GetComponent<Button>());

        Assert.False(popup.IsOpened());
        Assert.Equal(before, GameData.Instance.getPlayerName());
    }

    // Job 28: the consent popup's settings step: its two switches turn both consents (off for a new player) on, then off again, as accepted.
    [Fact]
    public void TheConsentSwitchesTurnBothConsentsOffAndOn()
    {
        OpenSettings();
        PopupHandlerGDPR gdpr = Object.FindObjectOfType<PlayerPanelHandler>().GDPRPopup;
        // A new profile starts with both consents off, and the loop relies on this: the first
        // pass's two taps must turn them on and the second pass's taps turn them off again.
        Assert.False(GameData.Instance.GetGDPRPersonalizedAds() || GameData.Instance.GetGDPRAnalyticsAndSupport());
        foreach (bool consent in new[] { true, false })
        {
            GameScenes.Tap(SceneButton("TermsButton"));
            // The additional button opens the popup's settings step, where both toggles are tapped
            // through their Button components.
            GameScenes.Tap(gdpr.PopupHandler.AdditionalButton);
            GameScenes.Tap(gdpr.adsConsentToggle.GetComponent<Button>());
            GameScenes.Tap(gdpr.analyticsConsentToggle.GetComponent<Button>());
            GameScenes.Tap(gdpr.PopupHandler.OkButton);

            Assert.False(gdpr.PopupHandler.IsOpened());
            Assert.Equal(consent, GameData.Instance.GetGDPRPersonalizedAds());
            Assert.Equal(consent, GameData.Instance.GetGDPRAnalyticsAndSupport());
        }
    }

    // Job 28: the credits button shows the credits, which the device's back key closes. The data privacy button, online, clicks the analytics
    // package's button; offline it shows the menu's no-connection popup, whose REPORT ISSUE makes it the copy-record popup: its copy button puts
    // the Base64 record on the clipboard, its cancel brings the popup back.
    [Fact]
    public void TheCreditsShowAndTheDataPrivacyButtonReportsAnIssueOffline()
    {
        OpenSettings();
        GameObject credits = Object.FindObjectOfType<PlayerPanelHandler>().creditsPanel;
        GameScenes.Tap(SceneButton("CreditsButton"));
        Assert.True(credits.activeInHierarchy);
        // The device back key is simulated through GameData, and it must deactivate the credits
        // panel.
        GameData.Instance.executeAndroidBackButtonAction();
        Assert.False(credits.activeSelf);

        var privacy = Object.FindObjectOfType<DataPrivacyUnityButton>();
        Assert.Equal("PRIVACY POLICY: UNITY", privacy.GetComponentInChildren<Text>().text);
        int clicks = 0;
        // This counting listener on the package's own button shows whether a tap on the privacy
        // button was passed on to it.
        privacy.dataPrivacyButton.onClick.AddListener(() => clicks++);
        GameScenes.Tap(privacy.GetComponent<Button>());
        Assert.Equal(1, clicks);
        // From here on the game sees no connection, so the second tap must not reach the package
        // button; the count stays at 1 and the no-connection popup opens instead.
        ServicesTests.OfflineUntilChecked();
        GameScenes.Tap(privacy.GetComponent<Button>());
        PopupHandler popup = MenuStateManager.Instance.checkInternetConnection.noConnectionPopup;
        Assert.True(popup.IsOpened());
        Assert.Equal(1, clicks);
        Assert.Equal("REPORT ISSUE", popup.AdditionalButtonText.text);
        // The first message is kept so the test can check later that cancelling the record step
        // brings it back, in upper case.
        string message = popup.PopupText.text;

        GameScenes.Tap(popup.AdditionalButton);
        Assert.Equal(("PLEASE COPY THIS RECORD AND SEND IT TO US.", "CANCEL"), (popup.PopupText.text, popup.OkButtonText.text));
        // In the record step the additional button copies the record. The clipboard must hold
        // Base64 of UTF-8 key=value lines, each ending in a newline, with the device model trimmed
        // and URL-escaped.
        GameScenes.Tap(popup.AdditionalButton);
        Assert.Equal("gv=" + Application.version + "\nec=0.100.0\ndm=" + WWW.EscapeURL(SystemInfo.deviceModel.Trim()) + "\nosn=android\nosv=" + SystemInfo.operatingSystem + "\n",
            System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(GUIUtility.systemCopyBuffer)));
        // The OK button reads CANCEL here, and tapping it returns to the first message with OK as
        // its label.
        GameScenes.Tap(popup.OkButton);
        Assert.Equal((message.ToUpper(), "OK"), (popup.PopupText.text, popup.OkButtonText.text));
        GameScenes.Tap(popup.OkButton);
        Assert.False(popup.IsOpened());
    }

    // The tab names and the settings panel's frame rate line, as the menu shows them.
    static string[] MenuLabels() => Object.FindObjectOfType<BottomNaviBar>().btns.Select(b => b.GetComponentInChildren<Text>().text)
        .Append(TopNaviBar.inst.setting.GetComponentInChildren<LocalizeMultiple>().GetComponent<Text>().text).ToArray();

    /// <summary>
    /// Switches to German through the language popup and waits for the menu to be rebuilt. It then
    /// checks that the tab names and the frame rate line are German and that the choice is stored.
    /// The finally block loads English again so later tests see English texts.
    /// </summary>
    [Fact]
    public void ChoosingALanguageShowsItsTextsAfterTheMenuReloads()
    {
        OpenSettings();
        try
        {
            Assert.Equal(new[] { "PLAY", "WEAPONS", "SKILLS", "SHOP", "FRAME RATE (FPS)" }, MenuLabels());
            GameScenes.Tap(SceneButton("LanguagesButton"));
            var popup = Object.FindObjectOfType<PlayerPanelHandler>().LanguageSelectPopupHandlerRef;
            Button german = popup.Content.GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<Text>().text == "DEUTSCH");
            MenuStateManager oldMenu = MenuStateManager.Instance;
            GameScenes.Tap(german);
            // Unity's == null is true for a destroyed object, so this waits, with a limit of 300,
            // until the old MenuStateManager is gone and a new one exists.
            RunUntil(() => oldMenu == null && Object.FindObjectOfType<MenuStateManager>() != null, 300, "the menu reloaded");

            Assert.Equal("EINSTELLUNGEN", Localizer.text("SETTINGS"));
            // The frame rate line lives in the settings panel, so the panel is opened again in the
            // reloaded menu before the labels are read.
            GameScenes.Tap(SceneButton("SettingButton"));
            Assert.Equal(new[] { "SPIELEN", "WAFFEN", "FÄHIGKEITEN", "SHOP", "BILDRATE (FPS)" }, MenuLabels());
            Assert.Equal("de", GameData.Instance.GetPlayerLanguage());
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }
        finally
        {
            Localizer.Instance.loadStrings("en");
        }
    }

    /// <summary>
    /// A key with no text in the loaded language shows the English text, as French does here for
    /// POPUP_NAME_ACCEPT. A key missing from English too gives an empty string, and the stored
    /// player language always follows the loaded one.
    /// </summary>
    [Theory]
    [InlineData("de", "POPUP_NAME_ACCEPT", "AKZEPTIEREN")]
    [InlineData("de", "OK", "OK")]
    [InlineData("fr", "POPUP_NAME_ACCEPT", "ACCEPT")]
    [InlineData("string", "POPUP_NAME_ACCEPT", "POPUP_NAME_ACCEPT")]
    [InlineData("x", "POPUP_NAME_ACCEPT", "XXXX")]
    [InlineData("en", "NO_SUCH_TEXT", "")]
    public void ALanguageFallsBackToEnglishWhereItHasNoText(string language, string key, string shown)
    {
        StartToMainMenu();
        try
        {
            Localizer.Instance.loadStrings(language);

            Assert.Equal(shown, Localizer.text(key));
            Assert.Equal(language, GameData.Instance.GetPlayerLanguage());
        }
        finally
        {
            Localizer.Instance.loadStrings("en");
        }
    }

    // Every key src names (a literal the Localizer is given, a {KEY} for LocalizeBracketsText, a key built from an enum, an id in
    // src/Resources data) has a text in both languages.
    [Fact]
    public void EveryKeyTheCodeNamesIsInBothLanguages()
    {
        // Climbs from the test binaries' folder to the first parent that holds src/Game.csproj.
        string root = System.AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "src", "Game.csproj"))) root = Path.GetDirectoryName(root);
        // Group k captures several kinds of key. It takes the last string literal passed to a
        // localising call, or both literal branches of a conditional argument such as x ? "A" :
        // "B". It also takes an upper-case {KEY} from a bracket text. Keys may contain letters,
        // digits, underscores and '!'.
        var named = new Regex(@"(?:Localizer\s*\.\s*text|getLocalizedText|hasLocalizationFor|ShowLocalized\w+Text)\s*\(\s*(?:[^;""]*\?\s*(?:""(?<k>[\w!]+)""|[^;""]*?)\s*:\s*)?""(?<k>[\w!]+)""\s*\)|\{(?<k>[A-Z][A-Z0-9_]+)\}");
        // Takes the values of these JSON fields in src/Resources, which are ids the game looks up
        // as texts.
        var dataIds = new Regex(@"""(?:ChestName|HintId|CategoryNameId|DescriptionText|Name)""\s*:\s*""(?<k>[^""]+)""");
        var keys = Directory.GetFiles(Path.Combine(root, "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(f => named.Matches(File.ReadAllText(f))).SelectMany(m => m.Groups["k"].Captures).Select(c => c.Value)
            .Concat(System.Enum.GetNames(typeof(GameCurrency)).Select(c => "NOT_ENOUGH_" + c)).Concat(System.Enum.GetNames(typeof(RarityIds)).Select(r => "RARITY_" + r))
            .Concat(System.Enum.GetNames(typeof(TournamentGameMode)).Skip(1).SelectMany(m => new[] { m, m + "_DESCRIPTION" }))
            .Concat(Directory.GetFiles(Path.Combine(root, "src", "Resources"), "*.json", SearchOption.AllDirectories)
                .SelectMany(f => dataIds.Matches(File.ReadAllText(f))).Select(m => m.Groups["k"].Value)).Distinct().ToList();
        foreach (string language in new[] { "en", "de" })
        {
            // Each table skips its first line and reads the other lines as key;text, ignoring
            // lines without ';'. ToDictionary throws if a key appears twice.
            var texts = Resources.Load<TextAsset>("Localization/" + language).text.Split('\n').Skip(1).Where(l => l.Contains(';'))
                .ToDictionary(l => l.Split(';')[0], l => l.Split(';')[1].Trim());
            // The language prefix makes a failure read as that language's missing keys. English
            // also fails on an empty text, while German fails only on keys it lacks.
            Assert.Equal(language + ":", language + ":" + string.Join(" ", keys.Where(k => !texts.ContainsKey(k) || language == "en" && texts[k] == "")));
        }
    }

    [Fact]
    public void SceneTextsAreShownInEnglish()
    {
        StartToMainMenu();
        var single = new GameObject("Title").AddComponent<Text>();
        single.text = "POPUP_NAME_ACCEPT";
        var multiple = new GameObject("Line").AddComponent<Text>();
        multiple.text = "{INFO}: {BACK}";

        // Adding the components rewrites the texts at once. LocalizeThis treats the whole text as
        // one key and keeps it as StringId. LocalizeMultiple replaces each {KEY} and leaves the
        // rest, so "{INFO}: {BACK}" becomes "INFO: BACK".
        single.gameObject.AddComponent<LocalizeThis>();
        multiple.gameObject.AddComponent<LocalizeMultiple>();

        Assert.Equal("ACCEPT", single.text);
        Assert.Equal("POPUP_NAME_ACCEPT", single.GetComponent<LocalizeThis>().StringId);
        Assert.Equal("INFO: BACK", multiple.text);
    }
}
