/*
 * Fills a chest shop tile from the server shop config entry at SlotIndex. It picks the chest
 * config that matches the entry's chesttype, then overwrites that config's drop rates and gem cost
 * and sets the header and texture. After that it shows the cost and an optional promo badge.
 * OpenChestContentPopup shows whatever ChestConfig holds after this setup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

public class ShopSpecialChestTileHandler : MonoBehaviour
{
    public ChestContentPopupHandler ChestContentPopup;
    public TokenCurrencyChest ChestConfig;
    /// <summary>
    /// Index into shop_chests. When the array is shorter, the inspector ChestConfig and its
    /// localized name are used unchanged.
    /// </summary>
    public int SlotIndex;

    public Text HeaderText;
    public Text GemCostText;
    public RawImage ChestTexture;
    [Header("Shop Promo Badges References")]
    public GameObject MoreCardsBadgeRef;
    public Text MoreCardsBadgeValueRef;

    protected virtual void OnEnable()
    {
        // Uses the config set in the inspector, and the config description replaces it when a
        // matching slot exists.
        HeaderText.text = Localizer.text(ChestConfig.ChestName);
        if (GiftNaviBar.inst.shopConfig.shop_chests.Length > SlotIndex)
        {
            // An unknown chesttype keeps the current ChestConfig, but the drop rates and cost
            // below are still written into it.
            if (GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].chesttype == "smallbox")
            {
                ChestConfig = GiftNaviBar.inst.smallChestConfig;
            }
            else if (GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].chesttype == "midbox")
            {
                ChestConfig = GiftNaviBar.inst.mediumChestConfig;
            }
            else if (GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].chesttype == "bigbox")
            {
                ChestConfig = GiftNaviBar.inst.bigChestConfig;
            }
            HeaderText.text = GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].description;
            // drop_rate is expected as three dash-separated numbers (common-rare-epic). Fewer
            // parts throw IndexOutOfRange, and float.Parse reads '.' decimals in any culture.
            string[] dropRate = GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].drop_rate.Split('-');
            ChestConfig.CommonTokenFrequency = float.Parse(dropRate[0], CultureInfo.InvariantCulture);
            ChestConfig.RareTokenFrequency = float.Parse(dropRate[1], CultureInfo.InvariantCulture);
            ChestConfig.EpicTokenFrequency = float.Parse(dropRate[2], CultureInfo.InvariantCulture);
            // Only the first cost entry's count becomes the gem price.
            ChestConfig.GemsCost = GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].cost[0].count;

            // The texture reference is optional, and a missing one skips the image swap.
            if (ChestTexture)
            {
                if (GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].chesttype == "smallbox")
                {
                    ChestTexture.texture = GiftNaviBar.inst.freeChestTexture;
                }
                else if (GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].chesttype == "midbox")
                {
                    ChestTexture.texture = GiftNaviBar.inst.midChestTexture;
                }
                else if (GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].chesttype == "bigbox")
                {
                    ChestTexture.texture = GiftNaviBar.inst.bigChestTexture;
                }
            }
        }

        GemCostText.text = string.Format("{0} ", ChestConfig.GemsCost);

        // Badges stay hidden unless the remote feature flag is on, since it defaults to false.
        bool shopPromoBadgesActive = SWRVE.GetResourceAttribute("Features", "ShopPromoBadges", false);

        // The badge shows only when the feature is on and the chest has a positive MoreCardsBadge,
        // the same test used for the text below.
        MoreCardsBadgeRef.SetActive(shopPromoBadgesActive && ChestConfig.MoreCardsBadge > 0);

        if (shopPromoBadgesActive && ChestConfig.MoreCardsBadge > 0)
        {
            MoreCardsBadgeValueRef.text = string.Format("+{0}% cards", ChestConfig.MoreCardsBadge);
        }
    }

    public void OpenChestContentPopup()
    {
        ChestContentPopupHandler.Instance.Show(ChestConfig, true, true, false, false, false);
    }

}
