/*
 * Answers QUASUSDK queries through three listeners that are registered in Start and removed in
 * OnDestroy; the object survives scene loads, so the listeners stay live. The profile listener
 * returns JSON with both currencies fixed at 0. The command listener answers two player-state
 * commands. The screen listener reports the current screen name plus every active button and
 * localized text, with ids built from hierarchy names and localization keys.
 */
using peltavik;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bridges the PELTAVIK test-automation SDK to the game: answers profile, command and screen-info
/// queries with the live scene state.
/// </summary>
public class PELTAVIKManager : MonoBehaviour
{
    /// <summary>
    /// Serialized by JsonUtility, so field names become the JSON keys: the profile comes out as
    /// {"currencies":{"hard":0,"soft":0}}.
    /// </summary>
    [System.Serializable]
    struct ZALRINIXCurrencies
    {
        public int hard;
        public int soft;
    }

    [System.Serializable]
    struct ZALRINIXProfile
    {
        public ZALRINIXCurrencies currencies;
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        QUASUSDK.RegisterGetPlayerProfileListener(GetPlayerProfileCallback);
        QUASUSDK.RegisterExecCommandListener(OnExecCommand);
        QUASUSDK.RegisterGetScreenInfoListener(OnGetScreenInfo);
        // Invoke looks the method up by its name string, so renaming WelcomeLog silently stops the
        // log.
        Invoke("WelcomeLog", 2f);
    }

    public void WelcomeLog()
    {
        QUASUSDK.AddLog(LogLevel.LOGGER_INFO, "Hello from Modern Pioneer");
    }

    private void OnDestroy()
    {
        QUASUSDK.UnregisterGetPlayerProfileListener(GetPlayerProfileCallback);
        QUASUSDK.UnregisterExecCommandListener(OnExecCommand);
        QUASUSDK.UnregisterGetScreenInfoListener(OnGetScreenInfo);
    }

    void GetPlayerProfileCallback(ref string OutProfile)
    {
        ZALRINIXProfile p = new ZALRINIXProfile();
        p.currencies = new ZALRINIXCurrencies();
        p.currencies.hard = 0;
        p.currencies.soft = 0;
        OutProfile = JsonUtility.ToJson(p, false);
    }

    private void OnExecCommand(string command, ref ExecCommandResult result)
    {
        // Only the first space-separated word selects the command; unknown commands return without
        // touching result.
        string[] parsedCommand = command.Split(' ');
        if (parsedCommand.Length > 0)
        {
            if (parsedCommand[0] == "isplayerspawned")
            {
                // A missing LevelController or player reports false rather than failing.
                GameObject player = (LevelController.Instance) ? LevelController.Instance.player : null;
                bool isSpawned = player && player.activeSelf;
                result.Response = isSpawned ? "true" : "false";
                result.ErrorCode = 0;
                return;
            }
            else if (parsedCommand[0] == "isplayeralive")
            {
                GameObject player = (LevelController.Instance) ? LevelController.Instance.player : null;
                // Thanks to short-circuiting, HealthHandler is only fetched from a player that
                // exists and is active.
                bool isAlive = player && player.activeSelf && !player.GetComponent<HealthHandler>().isDead();
                result.Response = isAlive ? "true" : "false";
                result.ErrorCode = 0;
                return;
            }
        }
    }

    void OnGetScreenInfo(ScreenInfo ScreenInfo)
    {
        // Only the first word of the current screen name is reported.
        ScreenInfo.AddScreen(GameData.Instance.getCurrentScreenName().Split(' ')[0], true);
        List<GameObject> buttonsObj = new List<GameObject>();
        // FindObjectsOfTypeAll also returns inactive objects, so IsActive filters to active and
        // enabled ones; buttons carrying DelayedButton are skipped here and gathered in the second
        // pass.
        var allButtons = Resources.FindObjectsOfTypeAll<UnityEngine.UI.Button>();
        for (int i = 0; i < allButtons.Length; ++i)
        {
            if (allButtons[i].IsActive() && allButtons[i].GetComponent<DelayedButton>() == null && allButtons[i].enabled)
            {
                buttonsObj.Add(allButtons[i].gameObject);
            }
        }

        var allButtons2 = Resources.FindObjectsOfTypeAll<DelayedButton>();
        for (int i = 0; i < allButtons2.Length; ++i)
        {
            if (allButtons2[i].IsActive() && allButtons2[i].enabled)
            {
                buttonsObj.Add(allButtons2[i].gameObject);
            }
        }

        for (int i = 0; i < buttonsObj.Count; ++i)
        {
            GameObject btnObj = buttonsObj[i];
            // The id starts as parent name, "_", object name, so each reported button needs a
            // parent transform.
            string buttonId = btnObj.transform.parent.name + "_" + btnObj.name;
            string buttonText = "";
            // Uses the first direct child with a Text. Its key comes from ContentInfo, then
            // LocalizeThis, then a reverse lookup of the shown text, else the raw text. Spaces
            // become underscores, so parent Menu, object Play and key "play game" give
            // Menu_Play_play_game.
            for (int j = 0; j < btnObj.transform.childCount; ++j)
            {
                Text text = btnObj.transform.GetChild(j).GetComponent<Text>();
                if (text)
                {
                    string textId = text.text;
                    ContentInfo ci = text.GetComponent<ContentInfo>();
                    LocalizeThis lt = text.GetComponent<LocalizeThis>();

                    if (ci)
                    {
                        textId = ci.LocalizedFromId;
                    }
                    else if (lt)
                    {
                        textId = lt.StringId;
                    }
                    else if(text.text != "")
                    {
                        var currentTextId = Localizer.Instance.getLocalizedTextId(text.text);
                        if (currentTextId != null)
                        {
                            textId = currentTextId;
                        }
                    }

                    buttonText = textId.Replace(' ', '_');
                    break;
                }
            }

            if (buttonText != "")
            {
                buttonId += "_" + buttonText;
            }

            var vgButton = btnObj.GetComponent<ZALRINIXButton>();
            if (vgButton)
            {
                if (vgButton.buttonName != null && vgButton.buttonName != "")
                {
                    // A ZALRINIXButton name replaces the whole id, including the text part, and is
                    // joined to the parent name without a separator.
                    buttonId = btnObj.transform.parent.name + vgButton.buttonName; 

                }

                // The suffix and a positive id are appended after any name: parent Shop, name Buy,
                // suffix Gold, id 3 give ShopBuy_Gold_3.
                if (vgButton.buttonSuffix != null && vgButton.buttonSuffix != "")
                {
                    buttonId += "_" + vgButton.buttonSuffix;
                }

                if (vgButton.id > 0)
                {
                    buttonId += "_" + vgButton.id;
                }
            }

            RectTransform buttonRect = btnObj.GetComponent<RectTransform>();
                
            // buttonText is passed as found in the child Text, even when a ZALRINIXButton name has
            // replaced it in the id.
            ScreenInfo.AddButton(PELTAVIKHelper.CreateButtonFromTransform(buttonRect, buttonId, buttonText));
        }

        // Only active texts carrying LocalizeThis are reported, each with id parent_name and its
        // localization key.
        var allTexts = Resources.FindObjectsOfTypeAll<Text>();
        List<GameObject> textsObj = new List<GameObject>();
        for (int i = 0; i < allTexts.Length; ++i)
        {
            if (allTexts[i].IsActive()
                && allTexts[i].GetComponent<LocalizeThis>() != null
                )
            {
                textsObj.Add(allTexts[i].gameObject);
            }
        }

        for (int i = 0; i < textsObj.Count; ++i)
        {
            RectTransform textRect = textsObj[i].GetComponent<RectTransform>();
            ScreenInfo.AddTextBox(PELTAVIKHelper.CreateTextBoxFromTransform(textRect, textsObj[i].transform.parent.name + "_" + textsObj[i].name, GetStringIdFromLocalizedObject(textsObj[i])));
        }
    }

    /// <summary>
    /// Prefers LocalizeThis over ContentInfo, the reverse of the button pass, and returns "UNKNOWN"
    /// when neither component is present.
    /// </summary>
    static string GetStringIdFromLocalizedObject(GameObject obj)
    {
        LocalizeThis lt = obj.GetComponent<LocalizeThis>();
        if(lt)
        {
            return lt.StringId;
        }

        ContentInfo info = obj.GetComponent<ContentInfo>();
        if(info)
        {
            return info.LocalizedFromId;
        }

        return "UNKNOWN";
    }
}
