/*
 * Shows the achievement tile with GameData's current offer, or hides it when there is no offer or
 * the offer was already seen (clearing the stored id in that case).
 */
using UnityEngine;


public class ShopAchievementTileEnabler : MonoBehaviour
{
    public ShopAchievementOfferTileHandler ShopAchievementTile;

    public void OnEnable()
    {
        var offerId = GameData.Instance.CurrentlyDisplayedAchievementOffer;

        if (GameData.Instance.GetSeenSpecialOfferIds().Contains(offerId))
        {
            GameData.Instance.CurrentlyDisplayedAchievementOffer = "";
            offerId = "";
        }

        if (string.IsNullOrEmpty(offerId))
        {
            ShopAchievementTile.Hide();
            return;
        }

        ShopAchievementTile.Show(offerId);
    }
}
