/*
 * Shop tile that trades gems for coins. Start takes the amounts for SlotIndex from the server shop
 * config when that slot exists. ExchangeCurrency charges only after the player confirms.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCoinsForGemsTileHandler : MonoBehaviour
{
	public ShopItem ShopItem;
	public Text CoinsText;
	public Text GemsText;
	public int SlotIndex;

	protected virtual void Start()
	{
		if (GiftNaviBar.inst.shopConfig.shop_coins.Length > SlotIndex)
		{
			ShopItem.CoinsAmountEncrypted = GiftNaviBar.inst.shopConfig.shop_coins[SlotIndex].rewards[0].count;
			ShopItem.GemsCostEncrypted = GiftNaviBar.inst.shopConfig.shop_coins[SlotIndex].cost[0].count;
		}

		CoinsText.text = ShopItem.CoinsAmountEncrypted.ToString();
		GemsText.text = ShopItem.GemsCostEncrypted.ToString();
	}

	public void ExchangeCurrency()
	{
		ShopManager.Instance.ShowConfirmPopup(() =>
		{
			int gemsCost = ShopItem.GemsCostEncrypted;
			// Gems are checked when the confirmation is accepted, not when the button is pressed.
			if (GameData.Instance.getGems() >= gemsCost)
			{
				GameData.Instance.spendGems(gemsCost);
				GameData.Instance.addCoins(ShopItem.CoinsAmountEncrypted, "Exchange", true, null, true);
				GameData.Instance.savePlayerData(true);
				return;
			}

			GameData.Instance.notEnoughGemsForPurchase(gemsCost - GameData.Instance.getGems());
		});
	}
}
