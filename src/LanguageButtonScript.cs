/*
 * Shows the current language's native name in upper case on this Text. The saved player language
 * is used first. If it is null or empty, the system language is mapped through the supported
 * locales, falling back to "en". Only locales shown in the list can set the text; with no match
 * the text stays as authored.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageButtonScript : MonoBehaviour
{
    private Text TextRef;
    
    public void Awake()
    {
        // Fetched in Awake so Start can write to the Text.
        TextRef = GetComponent<Text>();
    }
    
    // Start is called before the first frame update
    void Start()
    {
        string LocalizedLanguage = GameData.Instance.GetPlayerLanguage();

        if (LocalizedLanguage == null || LocalizedLanguage == "")
        {
            SystemLanguage SystemLanguage = Application.systemLanguage;
            var SupportedLocales = Localizer.Instance.GetSupportedLocales();
            
            if (SupportedLocales.ContainsKey(SystemLanguage))
                LocalizedLanguage = SupportedLocales[SystemLanguage].ShortName;
            else
                LocalizedLanguage = "en";
        }

        foreach (var locale in Localizer.Instance.GetSupportedLocales())
            if (locale.Value.ShownInList == true)
                if (locale.Value.ShortName == LocalizedLanguage)
                    TextRef.text = locale.Value.LocalName.ToUpper();
    }

    // Update is called once per frame
    void Update()
        {
            
        }
}
