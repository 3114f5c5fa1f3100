/*
 * Shop tile that sells extra coin-doubler time for gems. BuyTimeExtension adds the item's minutes
 * to CoinsDoublerController and charges only if the controller accepts them. A coroutine started
 * in OnEnable and stopped in OnDisable refreshes the remaining-time bar every second while the
 * doubler feature is enabled.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopCoinDoublerTimeExtensionTileHandler : MonoBehaviour
{
	public ShopItem ShopItem;
	public Text HeaderTextRef;
	public Text MultiplierAmountTextRef;
	public Text GemsTextRef;
	public Text TimeExtensionBarTextRef;
	public Text DoublingTimeBarTextRef;
	public DelayedButton Button;
	public Image ButtonBackgroundImageRef;
	public Sprite EnabledBackground;
	public Sprite DisabledBackground;

	private Coroutine _updateCoroutine;
	/// <summary>
	/// Holds the running punch tween so a second purchase can finish it first; it is cleared on
	/// completion.
	/// </summary>
	private Tweener _buyScaleTweener;

	public void BuyTimeExtension()
	{
		int gemsCost = ShopItem.GemsCostEncrypted;
		if (GameData.Instance.getGems() >= gemsCost)
		{
			// Minutes are converted to seconds. If AddDoublingExtraTime returns false, nothing is
			// charged or saved.
			if (CoinsDoublerController.Instance.AddDoublingExtraTime(ShopItem.CoinDoublerExtensionMinutesEncrypted * 60))
			{
				GameData.Instance.spendGems(gemsCost);
				GameData.Instance.savePlayerData(true);
				SWRVE.SendPurchase(ShopItem.Name, "HC", gemsCost, 1);

				// Finishing the earlier punch first returns the text to its resting scale, so
				// rapid purchases don't stack their scaling.
				if (_buyScaleTweener != null)
					_buyScaleTweener.Complete();

				_buyScaleTweener = DoublingTimeBarTextRef.transform
					.DOPunchScale(Vector3.one * 1.15f, 0.5f, 1, 1f)
					.OnComplete(() => _buyScaleTweener = null);

				Refresh();
			}
		}
		else
		{
			GameData.Instance.notEnoughGemsForPurchase(gemsCost - GameData.Instance.getGems());
		}
	}

	private IEnumerator UpdateApperance()
	{
		// The loop stops on its own once the feature is disabled; OnDisable also stops it.
		while (CoinsDoublerController.Instance.IsFeatureEnabled())
		{
			Refresh();
			yield return new WaitForSeconds(1f);
		}
	}

	private void Refresh()
	{
		// The bar is the text's parent object and is shown only while doubling is active.
		GameObject doublingTimeBar = DoublingTimeBarTextRef.gameObject.transform.parent.gameObject;
		if (CoinsDoublerController.Instance.IsDoubling())
		{
			if (!doublingTimeBar.activeSelf)
				doublingTimeBar.SetActive(true);

			DoublingTimeBarTextRef.text = string.Format(" {0}", Utils.timeInSecondsToDHMS(CoinsDoublerController.Instance.SecondsLeft(), 3, true));
		}
		else if (doublingTimeBar.activeSelf)
		{
			doublingTimeBar.SetActive(false);
		}

		ButtonBackgroundImageRef.sprite = Button.interactable ? EnabledBackground : DisabledBackground;
	}

	private void OnDisable()
	{
		if (_updateCoroutine != null)
		{
			StopCoroutine(_updateCoroutine);
			_updateCoroutine = null;
		}
	}

	private void OnEnable()
	{
		Button.interactable = true;
		HeaderTextRef.text = Localizer.Instance.getLocalizedText(ShopItem.DescriptionText);
		MultiplierAmountTextRef.text = string.Format("x{0}", CoinsDoublerController.Instance.GetMultiplier());
		GemsTextRef.text = ShopItem.GemsCostEncrypted.ToString();
		_updateCoroutine = StartCoroutine(UpdateApperance());
		TimeExtensionBarTextRef.text = string.Format("+{0}", Utils.timeInSecondsToDHMS(ShopItem.CoinDoublerExtensionMinutesEncrypted * 60, 3, true));
		Refresh();
	}
}
