/*
 * Serializable description of a purchasable shop offer: its items, display prefab name,
 * achievement ID, quality-scaling settings and the suffix that identifies its store transaction.
 * The TransactionIdSuffix setter rewrites one specific value. Clone builds a copy whose suffix
 * comes from ShopManager's scaled suffix for this offer, not from the stored one.
 */
using System.Collections.Generic;

[System.Serializable]
public class ShopOffer
{
    private string transactionIdSuffix;
    public TransactionIDSuffix productTransactionIdSuffix;
    public string Name;
    public List<ShopItem> ShopItems = new List<ShopItem>();
    public List<ShopItem> OptionalShopItems = new List<ShopItem>();
    public string Rendered3DPrefabName;
    public string AchievementOfferId;
    public bool isDoubled = false;
    public bool isFromPopup;

    public bool isQualityScaled;
    public bool isCharacterOnlyOffer;

    public string QualityScaleEnabledSwrveResourceName;
    public string QualityScaleEnabledSwrveAttributeName;
    public List<string> QualityScalePossibleItems;

    [UnityEngine.HideInInspector]
    public int DiscountPercentage = 0;

    [UnityEngine.HideInInspector]
    public string TransactionIdSuffix
    {
        set
        {
            // A plain "subscription" suffix is stored as "subscription.vip1", and any other value
            // is kept as given. Assigning null throws here, because Equals is called on the value.
            if (value.Equals("subscription"))
            {
                this.transactionIdSuffix = "subscription.vip1";
            }
            else
            {
                this.transactionIdSuffix = value;
            }
        }
        get
        {
            return this.transactionIdSuffix;
        }
    }

    public ShopOffer Clone()
    {
        // The suffix goes through the property setter, so a scaled suffix of "subscription" is
        // rewritten too. QualityScalePossibleItems is assigned by reference, so the clone shares
        // that list with this offer.
        ShopOffer clonedObj = new ShopOffer
        {
            TransactionIdSuffix = ShopManager.Instance.GetScaledOfferProductIdSuffix(this),
            AchievementOfferId = this.AchievementOfferId,
            DiscountPercentage = this.DiscountPercentage,
            Name = this.Name,
            productTransactionIdSuffix = this.productTransactionIdSuffix,
            Rendered3DPrefabName = this.Rendered3DPrefabName,
            isQualityScaled = isQualityScaled,
            QualityScaleEnabledSwrveResourceName = QualityScaleEnabledSwrveResourceName,
            QualityScaleEnabledSwrveAttributeName = QualityScaleEnabledSwrveAttributeName,
            QualityScalePossibleItems = QualityScalePossibleItems
        };

        // The clone's ShopItems is a new list holding the same item references. OptionalShopItems,
        // isDoubled, isFromPopup and isCharacterOnlyOffer are not set here and keep their
        // defaults.
        clonedObj.ShopItems.AddRange(ShopItems);

        return clonedObj;
    }
}
