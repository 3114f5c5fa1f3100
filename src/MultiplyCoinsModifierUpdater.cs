/*
 * Reads a coin multiplier from the remote Gameplay resource once in Awake, holds it in an obscured
 * float for GetModifier, and sets the localized double-coins label.
 */
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class MultiplyCoinsModifierUpdater : MonoBehaviour
{
	public static string ResourceId = "Gameplay";
	[Header("Resource is named " )]
	public string SWRVEModifierAttributeId ;
	public Text TextToUpdate;

	private ObscuredFloat modifier;

	private void Awake()
	{
		// The attribute name comes from the inspector field, and 1f is passed as the default.
		float value = SWRVE.GetResourceAttribute(ResourceId, SWRVEModifierAttributeId, 1f);
		modifier = value;

		TextToUpdate.text = Localizer.Instance.getLocalizedText("RESULTS_DOUBLECOINS");
	}

	public float GetModifier()
	{
		return modifier;
	}
}
