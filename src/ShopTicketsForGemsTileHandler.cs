/*
 * Shows a gems-for-tickets exchange from its ShopItem. When ExchangeCurrency is called and the gem
 * balance covers the cost, it spends the gems, grants special event tickets and saves; otherwise
 * it reports the shortfall.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopTicketsForGemsTileHandler : MonoBehaviour
{
    public ShopItem ShopItem;
    public Text DescriptionText;
    public Text TicketsCountText;
    public Text GemsText;

    void Start()
    {
        DescriptionText.text = Localizer.Instance.getLocalizedText(ShopItem.DescriptionText);
        TicketsCountText.text = "x" + ShopItem.SpecialEventTicketsAmountEncrypted.ToString();
        GemsText.text = ShopItem.GemsCostEncrypted.ToString();
    }

    public void ExchangeCurrency()
    {
        if (GameData.Instance.getGems() >= ShopItem.GemsCostEncrypted)
        {
            GameData.Instance.spendGems(ShopItem.GemsCostEncrypted);
            GameData.Instance.addSpecialEventTickets(ShopItem.SpecialEventTicketsAmountEncrypted, "Exchange", true);
            GameData.Instance.savePlayerData();
            SWRVE.SendPurchase(ShopItem.Name, "HC", ShopItem.GemsCostEncrypted, 1);
        }
        else
        {
            // Passes the missing amount: a cost of 50 with 30 gems held reports 20.
            GameData.Instance.notEnoughGemsForPurchase(ShopItem.GemsCostEncrypted - GameData.Instance.getGems());
        }
    }
}
