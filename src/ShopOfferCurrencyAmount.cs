/*
 * Shows the assigned item's coin amount in this object's Text once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopOfferCurrencyAmount : MonoBehaviour
{
    public ShopItem ShopItem;

    public virtual void Start()
    {
        GetComponent<Text>().text = ShopItem.CoinsAmountEncrypted.ToString();
    }
}
