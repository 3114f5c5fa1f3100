/*
 * Once in Awake, treats a sibling Text's content as a string id and replaces it with the localized
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeThis : MonoBehaviour {
	[HideInInspector]
	public string StringId;

	public bool HasBeenLocalized { get; private set; }

	protected virtual void Awake () {
		Text textComponent = GetComponent <Text> ();
		if (textComponent) {
			// The id is kept in StringId because the text itself is overwritten next.
			StringId = textComponent.text;
			textComponent.text = Localizer.Instance.getLocalizedText (textComponent.text);
			textComponent.text = textComponent.text.Replace ("\\N", "\n");
			textComponent.text = textComponent.text.Replace ("\\n", "\n");
			HasBeenLocalized = true;
		}
	}
}
