/*
 * Lazily created singleton that loads a semicolon-separated table of ids and texts from
 * Resources/Localization. It tries the player's language, then the device language, then English,
 * and fills blank or restricted entries from the English table. Lookups record each requested id
 * and turn escaped newlines into real ones. LocalizeBracketsText substitutes {id} tokens inside
 * larger strings.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Collections.Generic;

public class Localizer
{
	private Dictionary<SystemLanguage, LanguageName> supportedLocales;
	private const string LOCALIZATION_NOTFOUND = "#NOTFOUND#";
	private Dictionary<string, string> localizedTexts;
	private static Localizer instance;
	private List<string> usedIds;

	[Tooltip ("If set, all strings will be replaced with ???, useful to see if some string are still hardcoded")]
	public bool replaceAll = false;

	private const int DEBUG_COMMANDS_REDIS_ID = 1;
	private const string DEBUG_COMMANDS_LIST_ID = "LOCKIT_IDS";

	/// <summary>
	/// First access builds the instance and loads the player's saved language; the constructor must
	/// fill supportedLocales first because loadStrings consults it.
	/// </summary>
	public static Localizer Instance {
		get {
			if (instance == null) {
				instance = new Localizer ();
				instance.loadStrings (GameData.Instance.GetPlayerLanguage ());
			}

			return instance;
		}
	}

	public void setLangCmd (string args)
	{
		// Reloads through the singleton, then moves to MainMenu, whose LocalizeThis components
		// localize only in Awake.
		Localizer.Instance.loadStrings (args);
		TransitionManager.Instance.transitionTo ("MainMenu");
	}

	public static string text (string id)
	{
		return Localizer.Instance.getLocalizedText (id).Replace ("\\n", "\n");
	}

	public static string LocalizeBracketsText (string text)
	{
		// Each pass takes the first non-greedy {id} token, replaces it with its translation and
		// searches the rebuilt string again from the start. For example, "Get {COINS}" becomes
		// "Get " plus the translation of COINS.
		Regex localizedStringRegex = new Regex ("\\{.*?\\}", RegexOptions.Singleline);
		Match match = localizedStringRegex.Match (text);
		int expectedCount = 100;
		while (match.Success) {
			string textId = text.Substring (match.Index + 1, match.Length - 2);
			text = text.Remove (match.Index, match.Length);
			text = text.Insert (match.Index, Localizer.text (textId));
			match = localizedStringRegex.Match (text);
			expectedCount--;

			// Stops after 101 replacements, which ends the loop when translations keep producing
			// new braces.
			if (expectedCount < 0) {
				Debug.LogError ("Error while translating multiple strings");
				break;
			}
		}

		return text;
	}

	public string getLocalizedText (string id)
	{
		// Store what strings are used but not how many times
		if (!usedIds.Contains (id)) {
			usedIds.Add (id);
		}

		if (replaceAll) {
			return "???";
		}

		// Unknown ids return an empty string. Stored values still hold escaped \n or \N sequences,
		// which become real newlines here.
		if (localizedTexts.ContainsKey (id)) {
			return localizedTexts [id].Replace ("\\N", "\n").Replace ("\\n", "\n");
		} else {
			return "";
		}
	}

	public string getLocalizedTextId (string localizedText)
	{
		// Compares against stored values, which keep their escaped newline sequences, and returns
		// the first key found or null.
		foreach (KeyValuePair<string, string> pair in localizedTexts) {
			if (pair.Value == localizedText) {
				return pair.Key;
			}
		}

		return null;
	}

	public bool hasLocalizationFor (string id)
	{

		return localizedTexts.ContainsKey (id);
	}

	public void loadStrings (string languageId)
	{
		localizedTexts = new Dictionary<string, string> ();
		List<string> LocalPushIds = new List<string> () {
			"MESSAGE_27",
			"MESSAGE_26",
			"MESSAGE_24",
			"BASE_BUILDING_UPGRADED",
			"LIVE_EVENTS_NOTIFICATION",
			"MESSAGE_HORDE_END"
		};

		SystemLanguage deviceLanguage = Application.systemLanguage;
		string defaultLanguage = "en";
		string newLanguageId = languageId;
		TextAsset localeTextAsset = null;
		// The file is chosen in order: the requested id, then the device language's short name if
		// supportedLocales has it, then English. A null or empty id goes straight to the device
		// language.
		if ((languageId != null) && (languageId != "")) {
			localeTextAsset = Resources.Load ("Localization/" + languageId) as TextAsset;
		}
		if (localeTextAsset == null) {
			// try with the device language
			if (supportedLocales.ContainsKey (deviceLanguage)) {
				localeTextAsset = Resources.Load ("Localization/" + supportedLocales [deviceLanguage].ShortName) as TextAsset;
			}
		}

		if (localeTextAsset == null) {
			// if it is still missing, load the default language
			localeTextAsset = Resources.Load ("Localization/" + defaultLanguage) as TextAsset;
		}

		// The requested id is saved even when a fallback file was loaded.
		GameData.Instance.SetPlayerLanguage (newLanguageId);

		// Load english as a backup
		TextAsset englishLocaleTextAsset = Resources.Load ("Localization/" + defaultLanguage) as TextAsset;
		Dictionary<string, string> englishTranslations = new Dictionary<string, string> ();
		// Rows split on newline, and the first row is skipped as a header. Each row needs at least
		// two semicolon fields, key then text; further fields are ignored and carriage returns are
		// stripped. A duplicate key makes Dictionary.Add throw.
		englishLocaleTextAsset.text.Split ('\n').Skip (1).ToList ().ForEach (row => {
			var data = row.Split (';');
			if (data.Length > 1) {
				data [1] = data [1].Replace ("\r\n", "").Replace ("\r", "").Replace ("\n", "");
				englishTranslations.Add (data [0], data [1]);
			}
		});

		int AndroidSdkLevel = Utils.GetSDKLevel ();

		localeTextAsset.text.Split ('\n').Skip (1).ToList ().ForEach (row => {
			var data = row.Split (';');

			if (data.Length > 1) {
				string key = data [0];
				string value = data [1];
				// The id "x" turns every value into XXXX, and "string" shows each key as its
				// value, whichever file was loaded.
				if ("x".Equals (languageId)) {
					value = "XXXX";
				} else if ("string".Equals (languageId)) {
					value = key;
				} else {
					value = value.Replace ("\r\n", "").Replace ("\r", "").Replace ("\n", "");
				}
				// When Utils.GetSDKLevel reports 1 to 22, listed push ids take the English text
				// with every character above 127 removed, so "Café" becomes "Caf"; such keys must
				// exist in the English table. Other empty values fall back to English when it has
				// the key.
				if ((AndroidSdkLevel > 0) && (AndroidSdkLevel < 23) && LocalPushIds.Contains (key)) {
					// Remove chars incompatible with android 4.4 notifications
					value = new string (englishTranslations [key].Where (c => c <= 127).ToArray ());
				} else if (value.Length == 0 && englishTranslations.ContainsKey (key)) {
					value = englishTranslations [key];
				}
				localizedTexts.Add (key, value);
			}
		});
	}

	public Dictionary<SystemLanguage, LanguageName> GetSupportedLocales ()
	{
		return supportedLocales;
	}

	public void flushUsedIds ()
	{
		usedIds.Clear ();
	}

	public void logAllIds ()
	{
		
	}

	private void logIds (string[] obj)
	{
		StringBuilder builder = new StringBuilder ();

		for (int i = 0; i < obj.Length; i++) {

			builder.AppendLine (obj [i] + " = " + Localizer.Instance.getLocalizedText (obj [i]));

		}
	}

	public Localizer ()
	{

		// Maps device languages to resource file short names; Chinese and ChineseSimplified both
		// use zhCN.
		supportedLocales = new Dictionary<SystemLanguage, LanguageName> {
			{ SystemLanguage.English    ,    new LanguageName("en", "English"    , true)},
			{ SystemLanguage.French     ,    new LanguageName("fr", "Français"   , true)},
			{ SystemLanguage.Italian    ,    new LanguageName("it", "Italiano"   , true)},
			{ SystemLanguage.German     ,    new LanguageName("de", "Deutsch"    , true)},
			{ SystemLanguage.Spanish    ,    new LanguageName("es", "Español"    , true)},
			{ SystemLanguage.Portuguese ,    new LanguageName("pt", "Português"  , true)},
			{ SystemLanguage.Chinese    ,    new LanguageName("zhCN", "Chinese"  , false)},
			{ SystemLanguage.ChineseSimplified ,    new LanguageName("zhCN", "简体中文"  , true)},
			{ SystemLanguage.ChineseTraditional ,    new LanguageName("zhHK", "繁體中文"  , true)},
			{ SystemLanguage.Korean     ,    new LanguageName("ko", "한국어"      , true)},
			{ SystemLanguage.Japanese   ,    new LanguageName("ja", "日本語"      , true)},
			{ SystemLanguage.Russian    ,    new LanguageName("ru", "Pусский"    , true)},
			{ SystemLanguage.Polish     ,    new LanguageName("pl", "Polski"     , true)}
		};

		usedIds = new List<string> ();
	}
}
