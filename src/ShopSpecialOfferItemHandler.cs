/*
 * Lays out one item row of a shop offer. A coin amount takes priority over a gem amount and shows
 * a currency icon, amount and sprite. An item with neither shows the child object under
 * RenderObjectsParent whose name matches the item. The row's Button and info icon are turned on
 * only when the item has a chest.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopSpecialOfferItemHandler : MonoBehaviour
{
    public Text HeaderText;
    public Text CurrencyAmountText;
    public Image CoinsIcon;
    public Image GemsIcon;
    public Image MainIcon;
    public GameObject RenderObjectsParent;
    public RawImage RenderImage;
    public Image InfoIcon;

    ShopItem shownItem;
    public void SetShopItem(ShopItem shopItem)
    {
        HeaderText.text = shopItem.GetLocalizedName();
        // Coins are checked first, so an item with both coins and gems is shown as coins.
        if (shopItem.CoinsAmountEncrypted > 0)
        {
            CoinsIcon.gameObject.SetActive(true);
            GemsIcon.gameObject.SetActive(false);
            CurrencyAmountText.gameObject.SetActive(true);
            CurrencyAmountText.text = shopItem.CoinsAmountEncrypted + " ";
            if (RenderObjectsParent)
            {
                RenderObjectsParent.SetActive(false);
            }
            RenderImage.gameObject.SetActive(false);
            MainIcon.gameObject.SetActive(true);
            MainIcon.sprite = shopItem.ShopTileSprite;
        }
        else if (shopItem.GemsAmountEncrypted > 0)
        {
            CoinsIcon.gameObject.SetActive(false);
            GemsIcon.gameObject.SetActive(true);
            CurrencyAmountText.gameObject.SetActive(true);
            CurrencyAmountText.text = shopItem.GemsAmountEncrypted + " ";

            if (RenderObjectsParent)
            {
                RenderObjectsParent.SetActive(false);
            }
            RenderImage.gameObject.SetActive(false);
            MainIcon.gameObject.SetActive(true);
            MainIcon.sprite = shopItem.ShopTileSprite;
        }
        else
        {
            // RenderObjectsParent is optional. Without it, the render image and main icon keep
            // their earlier state and only the amount text is hidden.
            if (RenderObjectsParent)
            {
                RenderObjectsParent.SetActive(true);
                RenderImage.gameObject.SetActive(true);
                MainIcon.gameObject.SetActive(false);
                for (int i = 0; i < RenderObjectsParent.transform.childCount; i++)
                {
                    Transform child = RenderObjectsParent.transform.GetChild(i);
                    // Only children whose name exactly equals the item's name stay active, and all
                    // others are turned off.
                    child.gameObject.SetActive(shopItem.name.Equals(child.name));
                }
            }
            CurrencyAmountText.gameObject.SetActive(false);
        }
        bool hasChest = shopItem.Chest != null;
        shownItem = shopItem;
        // Reads the Button on this same object, so rows without a chest cannot be clicked.
        GetComponent<Button>().enabled = hasChest;
        InfoIcon.gameObject.SetActive(hasChest);
    }
}
