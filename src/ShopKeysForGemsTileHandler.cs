/*
 * Sells keys for gems from a shop tile. Start shows the item's key amount and gem cost.
 * ExchangeCurrency, when the player has enough gems, spends the cost and adds keys of the
 * configured type. It then saves, reports the purchase to SWRVE and plays a flying-key animation
 * sized to the keys granted. Otherwise it reports the gem shortfall. The transport handler is
 * found once in Awake; if it is absent, no animation plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopKeysForGemsTileHandler : MonoBehaviour
{
	public ShopItem ShopItem;

	public Text KeysText;

	public Text GemsText;

	private KeysToLeftbarTransportHandler TransportHandler;

	public System.Collections.Generic.List<GameObject> FlyigKeyPrefabs;

	private void Awake()
	{
		TransportHandler = Object.FindObjectOfType<KeysToLeftbarTransportHandler>();
	}

	private void Start()
	{
		KeysText.text = "x" + ShopItem.KeysAmountEncrypted;
		GemsText.text = ShopItem.GemsCostEncrypted.ToString();
	}

	public void ExchangeCurrency()
	{
		if (GameData.Instance.getGems() >= ShopItem.GemsCostEncrypted)
		{
			// num stays 1 if KeysType matches no case. KEYS_ALL animates three times the amount; 5
			// keys of each type gives 15 elements.
			int num = 1;
			GameData.Instance.spendGems(ShopItem.GemsCostEncrypted);
			switch (ShopItem.KeysType)
			{
			case CurrencyKeyDropdown.KEYS_A:
				GameData.Instance.addKeys(GameCurrency.KEYS_A, ShopItem.KeysAmountEncrypted, "Exchange", true);
				num = ShopItem.KeysAmountEncrypted;
				break;
			case CurrencyKeyDropdown.KEYS_B:
				GameData.Instance.addKeys(GameCurrency.KEYS_B, ShopItem.KeysAmountEncrypted, "Exchange", true);
				num = ShopItem.KeysAmountEncrypted;
				break;
			case CurrencyKeyDropdown.KEYS_C:
				GameData.Instance.addKeys(GameCurrency.KEYS_C, ShopItem.KeysAmountEncrypted, "Exchange", true);
				num = ShopItem.KeysAmountEncrypted;
				break;
			case CurrencyKeyDropdown.KEYS_ALL:
				GameData.Instance.addKeys(GameCurrency.KEYS_A, ShopItem.KeysAmountEncrypted, "Exchange", true);
				GameData.Instance.addKeys(GameCurrency.KEYS_B, ShopItem.KeysAmountEncrypted, "Exchange", true);
				GameData.Instance.addKeys(GameCurrency.KEYS_C, ShopItem.KeysAmountEncrypted, "Exchange", true);
				num = ShopItem.KeysAmountEncrypted * 3;
				break;
			}
			// Saving after both the spend and the grant persists them together.
			GameData.Instance.savePlayerData(true);
			SWRVE.SendPurchase(ShopItem.Name, "HC", ShopItem.GemsCostEncrypted, 1);
			if (TransportHandler != null)
			{
				TransportHandler.SetFlyingPrefabs(FlyigKeyPrefabs);
				TransportHandler.SetTransportSourcePosition(KeysText.transform);
				TransportHandler.SetNumberOfElements(num);
				TransportHandler.Animate(num);
			}
		}
		else
		{
			// Passes the missing gems; a cost of 50 with 20 owned gives 30.
			GameData.Instance.notEnoughGemsForPurchase(ShopItem.GemsCostEncrypted - GameData.Instance.getGems());
		}
	}
}
