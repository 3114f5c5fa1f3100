/*
 * Shows the TextMeshPro texts or the legacy Unity texts, depending on the player language read
 * once in Awake: the listed language codes get the Unity texts and every other language gets
 * TextMeshPro. Disabling hides both sets.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextComponentTypeSwitcher : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI[] TextMeshProTexts;
    [SerializeField] private Text[] UnityTexts;

    private bool isAsianLanguage;
    private string[] asianLangsPrefixes = { "zhCN", "zhHK", "ko", "ja" };

    private void Awake()
    {
        var language = GameData.Instance.GetPlayerLanguage();
        
        // Contains tests whole strings, so only a language value exactly equal to one of the
        // listed codes counts, despite the field's name.
        isAsianLanguage = asianLangsPrefixes.Contains(language);
    }

    private void OnEnable()
    {
        if (TextMeshProTexts != null) 
        {
            for (int i = 0; i < TextMeshProTexts.Length; i++)
            {
                TextMeshProTexts[i].gameObject.SetActive(!isAsianLanguage);
            }
        }
        
        if (UnityTexts != null) 
        {
            for (int i = 0; i < UnityTexts.Length; i++)
            {
                UnityTexts[i].gameObject.SetActive(isAsianLanguage);
            }
        }
    }

    /// <summary>
    /// Both sets are hidden on disable, and OnEnable turns on the right set again.
    /// </summary>
    private void OnDisable()
    {
        if (TextMeshProTexts != null) 
        {
            for (int i = 0; i < TextMeshProTexts.Length; i++)
            {
                TextMeshProTexts[i].gameObject.SetActive(false);
            }
        }
        
        if (UnityTexts != null) 
        {
            for (int i = 0; i < UnityTexts.Length; i++)
            {
                UnityTexts[i].gameObject.SetActive(false);
            }
        }
    }
}
