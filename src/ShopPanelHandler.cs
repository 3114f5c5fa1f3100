/*
 * Scrolls the shop's horizontal list to a chosen tile, and hides the interstitial notice whenever
 * the panel is enabled or a purchase is verified. It also raises StoreShown on each enable.
 */
using UnityEngine;

public class ShopPanelHandler : MonoBehaviour
{
    public ScrollToObjectHandler scrollHandler;
    public RectTransform coinsTile;
    public RectTransform hcTile;
    public RectTransform coinsDoublerTile;
    public ChestOpeningPanelHandler chestOpeningPanel;
    public GameObject interstitialDisablingInfo;

    public delegate void StoreEvents();
    public StoreEvents StoreShown;

    private void OnEnable()
    {
        ShouldHideInterstitialClosingInfo();
        // Subscribed on enable and removed in OnDisable, so a disabled panel no longer reacts to
        // verified purchases.
        ShopManager.Instance.VerifiedPurchase += ShouldHideInterstitialClosingInfo;
        StoreShown?.Invoke();
    }

    private void OnDisable()
    {
        ShopManager.Instance.VerifiedPurchase -= ShouldHideInterstitialClosingInfo;
    }

    public void OpenShop(RectTransform rectToScroll)
    {
        scrollHandler.ScrollHorizontally(rectToScroll, -10f);
    }

    public void OpenShop(GameCurrency currencyToScroll)
    {
        // Only COINS and GEMS move the scroll; any other currency leaves it where it is.
        switch (currencyToScroll)
        {
            case GameCurrency.COINS:
                scrollHandler.ScrollHorizontally(coinsTile, -10f);
                break;
            case GameCurrency.GEMS:
                scrollHandler.ScrollHorizontally(hcTile, -10f);
                break;
            default:
                break;
        }
    }

    public void OpenShopAndMoveToCoinDoublerTiles()
    {
        OpenShop(coinsDoublerTile);
    }

    private void ShouldHideInterstitialClosingInfo()
    {
        interstitialDisablingInfo.SetActive(false);
    }
}
