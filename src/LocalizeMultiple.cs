/*
 * Passes an attached Text's content through Localizer.LocalizeBracketsText once on wake and
 * records that it ran; without a Text nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeMultiple : MonoBehaviour {
    public bool HasBeenLocalized { get; private set; }

    protected virtual void Awake()
	{
		Text TargetText = GetComponent<Text>();
		if (TargetText)
		{
			TargetText.text = Localizer.LocalizeBracketsText(TargetText.text);
			HasBeenLocalized = true;
		}
	}
}
