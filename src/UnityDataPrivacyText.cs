/*
 * Each time the object is enabled, sets its Text to the localized string for textID followed by ":
 * UNITY".
 */
using UnityEngine;
using UnityEngine.UI;

public class UnityDataPrivacyText : MonoBehaviour
{
    public string textID;

    private void OnEnable()
    {
        GetComponent<Text>().text = Localizer.text(textID) + ": UNITY";
    }
}
