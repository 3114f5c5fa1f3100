/*
 * Fills a currency label. The int overload shows the HC or SC icon with the amount, and the string
 * overload hides the icon and shows free text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyDisplay : MonoBehaviour
{
	public Sprite HCSprite;

	public Sprite SCSprite;

	public Text AmountText;

	public Image Icon;

	public void SetDisplayedCurrency(string currencyID, int currencyAmount)
	{
		// Any other id leaves the icon in its previous state and sprite, and only the amount text
		// changes.
		if (currencyID.Equals("HC"))
		{
			Icon.gameObject.SetActive(value: true);
			Icon.sprite = HCSprite;
		}
		else if (currencyID.Equals("SC"))
		{
			Icon.gameObject.SetActive(value: true);
			Icon.sprite = SCSprite;
		}
		AmountText.text = currencyAmount.ToString();
	}

	public void SetDisplayedCurrency(string currencyID, string currencyText)
	{
		Icon.gameObject.SetActive(value: false);
		AmountText.text = currencyText;
	}
}
