/*
 * Fills a language picker once, with one button per supported locale marked ShownInList. The
 * player's current language gets a disabled, non-clickable button. The current language is the
 * saved one; if none is saved, it is the short name mapped from the device's system language,
 * falling back to "zhCN". Every other button calls SetLanguage with its locale's short name.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

//Handles the generation of the list of languages.
public class LanguageSelectPopupHandler : MonoBehaviour {
	public GameObject Content;
	public GameObject LanguageButtonPrefab;

	//If the menu has items in it already then this function does nothing.
	public void GenerateLanguages()
	{
		if( Content.transform.childCount == 0)
		{
			string CurrentLanguage = GameData.Instance.GetPlayerLanguage();
			// An empty or null saved language means the player never chose one, so the device
			// language decides which button is disabled.
			if (CurrentLanguage == null || CurrentLanguage == "")
			{
				SystemLanguage current = Application.systemLanguage;
				Dictionary<SystemLanguage, LanguageName> dictionaryWithLanguages = Localizer.Instance.GetSupportedLocales();
					
				if (dictionaryWithLanguages.ContainsKey(current))
				{
					CurrentLanguage = dictionaryWithLanguages[current].ShortName;
				}
				else
				{
					CurrentLanguage = "zhCN";
				}
			}
			foreach (KeyValuePair<SystemLanguage, LanguageName> Lang in Localizer.Instance.GetSupportedLocales())
			{
				if (Lang.Value.ShownInList)
				{
					GameObject newEntry = Instantiate(LanguageButtonPrefab, Content.transform) as GameObject;
					newEntry.GetComponentInChildren<Text>().text = Lang.Value.LocalName.ToUpper();
					if (Lang.Value.ShortName == CurrentLanguage)
					{
						newEntry.GetComponentInChildren<DisableableButton>().SetState(false);
					}
					DelayedButton theirButton = newEntry.GetComponent<DelayedButton>();
					if (Lang.Value.ShortName != CurrentLanguage)
					{
						// Lang is the foreach variable, which C# scopes per iteration, so each
						// button's listener keeps its own locale.
						theirButton.onClick.AddListener(() => { SetLanguage(Lang.Value.ShortName) ; });
					}
					else
					{
						theirButton.interactable = false;
					}

				}
			}
		}
	}


	//Set the language to be the selected value in the menu.
	public void SetLanguage(string LanguageToSet)
	{
		Localizer.Instance.setLangCmd(LanguageToSet);
	}
}
