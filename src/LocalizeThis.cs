using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Treats the Text's authored content as a string id and swaps it for the translation once, in
/// Awake.
/// </summary>
public class LocalizeThis : MonoBehaviour {
	[HideInInspector]
	public string StringId;

	public bool HasBeenLocalized { get; private set; }

	protected virtual void Awake () {
		Text component = GetComponent <Text> ();
		if (component) {
			// The original id is kept in StringId, because the Text content is overwritten. A
			// second pass would look up the translated text as an id.
			StringId = component.text;
			component.text = Localizer.Instance.getLocalizedText (component.text);
			component.text = component.text.Replace ("\\N", "\n");
			component.text = component.text.Replace ("\\n", "\n");
			HasBeenLocalized = true;
		}
	}
}
