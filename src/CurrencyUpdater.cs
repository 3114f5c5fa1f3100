/*
 * Polls the coin count every frame and rewrites the text only when it differs. Starting at -1
 * makes the first frame write the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyUpdater : MonoBehaviour
{
	public Text coinsText;

	private int _coinsValue = -1;

	private void Update()
	{
		if (_coinsValue != GameData.Instance.getCoins())
		{
			_coinsValue = GameData.Instance.getCoins();
			coinsText.text = string.Concat(_coinsValue);
		}
	}
}
