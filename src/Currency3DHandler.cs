/*
 * Shows the coin or gem model for a currency and hides the other, popping the shown one in from
 * half scale. Any other currency value changes nothing.
 */
using DG.Tweening;
using UnityEngine;

public class Currency3DHandler : MonoBehaviour
{
	public GameObject coin;

	public GameObject hc;

	public void ShowCurrencyModel(GameCurrency currency)
	{
		switch (currency)
		{
		case GameCurrency.COINS:
			coin.SetActive(value: true);
			hc.SetActive(value: false);
			scaleModel(coin);
			break;
		case GameCurrency.GEMS:
			coin.SetActive(value: false);
			hc.SetActive(value: true);
			scaleModel(hc);
			break;
		}
	}

	private static void scaleModel(GameObject model)
	{
		// DOKill stops a running pop, so a repeat call restarts cleanly from 0.5 scale.
		model.transform.DOKill();
		model.transform.localScale = Vector3.one * 0.5f;
		model.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).SetDelay(0.02f);
	}
}
