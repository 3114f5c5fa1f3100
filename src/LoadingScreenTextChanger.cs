/*
 * Picks a random loading-screen line from localized keys IdPrefix+0 through IdPrefix+LastIdNumber,
 * skipping keys with no localization. For example, 30 keys are checked for 29. If none resolve,
 * the inspector's _texts entries are localized in place, and unknown ones stay as written. With
 * more than one line, a new random pick replaces the text on a repeating 5-second wait for as long
 * as the coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class LoadingScreenTextChanger : MonoBehaviour
{
   
    public Typewriter Typewriter;

    public string[] _texts; 

    public string IdPrefix = "ZOMBIE_COMMENTS_";

    [Tooltip("Type here last ID's number, e.g.: 29")]
    public int LastIdNumber = 29;

    protected virtual void Start()
    {
        List<string> texcontent = new List<string>();

        for (int i = 0; i <= LastIdNumber; ++i)
        {
            if (Localizer.Instance.hasLocalizationFor(IdPrefix + i))
            {
                texcontent.Add(Localizer.Instance.getLocalizedText(IdPrefix + i));
            }
        }

        if (texcontent.Count > 0)
        {
            _texts = texcontent.ToArray();
        }
        else
        {
            // This fallback is used only when no numbered key resolved.
            for (int i = 0; i < _texts.Length; i++)
            {
                if (Localizer.Instance.hasLocalizationFor(_texts[i]))
                {
                    _texts[i] = Localizer.Instance.getLocalizedText(_texts[i]);
                }
            }
        }

        Typewriter.setText(Utils.randomFromArray(_texts));

        // With a single line there is nothing to rotate, so no coroutine is started.
        if(_texts.Length > 1)
        {
            StartCoroutine(changeLoadingText());
        }
    }

    IEnumerator changeLoadingText()
    {
        while(true)
        {
            yield return CoroutineUtils.General.WaitFor5000Ms;
            Typewriter.setText(Utils.randomFromArray(_texts));
        }
    }
}
