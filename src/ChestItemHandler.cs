/*
 * A list item for one chest: it hides its info icon for the all-chest entry, and it opens the
 * shared content popup with 3D chests and location info but no buy button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChestItemHandler : MonoBehaviour
{
    public Image InfoIconImageRef;
    bool _isAllChest;

    public void SetIsAllChest(bool isOrNot)
    {
        _isAllChest = isOrNot;
        InfoIconImageRef.gameObject.SetActive(!_isAllChest);
    }

    public void OpenChestContentPopup(TokenCurrencyChest ChestConfig)
    {
        ChestContentPopupHandler.Instance.Show(ChestConfig, showBuyButton: false, use3DChests: true, showLocationInfo: true);
    }
}
