/*
 * Runs the shop tile that shows a timed custom offer. It builds the offer from the second gift
 * pack in the shop config and shows it in one of three layouts: skill cards with coins, plain
 * items, or a rendered 3D object. When no usable custom offer exists, it falls back to a
 * special-offer layout and hides the tile. Timing rests on GameData.CustomOfferTimestamp plus
 * Duration. DiscardOldOffer and Update roll the timestamp forward when a period ends, mark the
 * offer as seen and bump DisplayedCustomOfferIndex. ButtonBuyClicked stores the potential purchase
 * before the store flow, and CustomOfferPurchaseCompleted grants its items, restarts the timer and
 * redisplays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;

public class ShopCustomOfferTileHandler : ShopTileOffer
{
    /// <summary>
    /// FormerlySerializedAs keeps values saved in scenes and prefabs under the old field name bound
    /// to this field.
    /// </summary>
    [FormerlySerializedAs("CustomOfferUIObject")]
    public GameObject CardsPanel;
    public GameObject ItemsOfferUIObject;
    public GameObject CardsOfferUIObject;
    public List<Transform> CardsParents;
    public GameObject CardPrefab;
    public Text CardsOfferCoinsAmount;
    public NotificationCounter NotificationCounter;

    /// <summary>
    /// Card instances are created once, one per entry of CardsParents, and reused by every later
    /// ChangeDisplayedOffer call.
    /// </summary>
    private List<SkillCardHandler> skillCards;
    /// <summary>
    /// Set only in ChangeDisplayedOffer. OnEnableAction and the special-offer path read its price,
    /// so they rely on that call having run first.
    /// </summary>
    private ZalviToServer.ShopGift gift;

    protected override void SetDuration()
    {
        // -1 is returned when the attribute is absent, and DiscardOldOffer and Update treat -1 as
        // an offer with no time limit.
        Duration = SWRVE.GetResourceAttribute<int>("CustomOffer", "CustomOfferDurationSeconds", -1);
    }

    protected override void SetTimestampIfZero()
    {
        // Zero means no period has started yet, so the first period begins now.
        if (GameData.Instance.CustomOfferTimestamp == 0)
        {
            GameData.Instance.CustomOfferTimestamp = Utils.getSystemTimestamp();
        }
    }

    protected override void DiscardOldOffer()
    {
        SetTimestampIfZero();

        ShopOffer offerToShow = ShopOffersManager.Instance.GenerateSpecialOfferRightTile();

        // Without a duration or an offer there is no period that could expire.
        if (Duration != -1 && offerToShow != null)
        {
            long customActiveDuration = Utils.getSystemTimestamp() - GameData.Instance.CustomOfferTimestamp;
            if (Duration - customActiveDuration <= 0)
            {
                // Keeps the period phase instead of restarting at now. With Duration 3600 and 7500
                // s elapsed, 7500 % 3600 = 300, so the new timestamp is now - 300 and the next
                // period is already 300 s in.
                long customOfferSecondsAfterEnded = (Utils.getSystemTimestamp() - GameData.Instance.CustomOfferTimestamp) % Duration;
                GameData.Instance.CustomOfferTimestamp = (Utils.getSystemTimestamp()) - customOfferSecondsAfterEnded;

                // The expiring offer is recorded as seen before the index moves on to the next
                // offer.
                GameData.Instance.AddSeenSpecialOfferId(offerToShow.TransactionIdSuffix);
                GameData.Instance.DisplayedCustomOfferIndex++;

                ShopOffersManager.Instance.ClearShopCardsOffer();
            }
        }
    }

    public override bool IsNotificationActive()
    {
        long customActiveDuration = Utils.getSystemTimestamp() - GameData.Instance.CustomOfferTimestamp;
        // True when the period has run out, or when the period timestamp differs from the one
        // stored at the last notification.
        return Duration - customActiveDuration <= 0 || (GameData.Instance.CustomOfferTimestamp != GameData.Instance.CustomOfferNotificationTimestamp);
    }

    public override void ChangeDisplayedOffer()
    {
        ShowLoadingIndicator();
        
        ShopOffer offerToShow = null;

        // Only index 1 of shop_giftpacks feeds this tile, so at least two packs must be
        // configured; otherwise offerToShow stays null and the fallback below runs.
        if (GiftNaviBar.inst.shopConfig.shop_giftpacks != null && GiftNaviBar.inst.shopConfig.shop_giftpacks.Length > 1)
        {
            gift = GiftNaviBar.inst.shopConfig.shop_giftpacks[1];            

            // The platform product-id prefix is stripped so the remainder can be used as the
            // custom offer key.
            offerToShow = ShopOffersManager.Instance.GenerateCustomOffer(gift.productid.Replace("com.zalvito.modernpioneer.", ""));
        }
      

        // The permanent disable flag is cleared first and only set again on the fallback path.
        Shop3DOfferUIHandler.SetOfferPermDisableStatus(false);

        // A missing custom offer, or the big welcome offer, switches to the special-offer layout,
        // then hides the tile and moves it under ParentForInactiveState.
        if (offerToShow == null || offerToShow.productTransactionIdSuffix.Equals(TransactionIDSuffix.welcome_offer_big_d1))
        {
            ChangeDisplayedOfferToSpecialOffer(offerToShow);
            CardsPanel.SetActive(false);
            Shop3DOfferUIHandler.SetOfferPermDisableStatus(true);
            gameObject.SetActive(false);
            transform.SetParent(ParentForInactiveState);
            // Hiding this tile changes which notification counters are visible, so their offsets
            // are recomputed.
            NotificationCounter.RefreshNotificationOffsets();
            return;
        }

        displayedOffer = offerToShow;

        TotalValueText.text = string.Format(Localizer.text("OFFER_VALUE_OFF"), offerToShow.DiscountPercentage + "%");
        // An empty configured price falls back to the UpdateOfferCost coroutine to fill the buy
        // text.
        if (string.IsNullOrEmpty(gift.price))
        {
            StartCoroutine(UpdateOfferCost());
        }
        else
        {
            BuyNowForText.text = string.Format(Localizer.text("BUY_NOW_FOR"), gift.price);
        }

        // The product list is regenerated before the product id changes. The product type decides
        // whether the store treats the product as one-time or repeatable.
        activePurchaser.GenerateListOfProducts();
        activePurchaser.ChangeProductID(ShopManager.GetProductIdPrefix() + ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer));
        bool isOfferProductNonConsumable = ShopOffersManager.Instance.IsOfferNonConsumable(displayedOffer);
        activePurchaser.TypeOfProduct = isOfferProductNonConsumable ? ProductType.NonConsumable : ProductType.Consumable;

        HeaderText.text = Localizer.text(displayedOffer.Name);
        // A non-empty 3D prefab name selects the rendered-object layout over the cards panel.
        bool is3DOffer = !string.IsNullOrEmpty(displayedOffer.Rendered3DPrefabName);
        WelcomeOfferUIObject.SetActive(is3DOffer);

        CardsPanel.SetActive(!is3DOffer);

        //If shop items does not have any cards, then do not activate the cards option
        bool areThereAnyCards = true;
        // Only the first three items are checked, and any of them with zero skill cards selects
        // the plain items layout. For example, items holding 2, 0 and 1 cards give false. Missing
        // items are skipped.
        for (int i = 0;i < 3;i++)
        {
            if(displayedOffer.ShopItems.Count > i && displayedOffer.ShopItems[i].SkillCards.Count == 0)
            {
                areThereAnyCards = false;
            }
        }


        if (!is3DOffer)
        {
            CardsOfferUIObject.SetActive(areThereAnyCards);
            ItemsOfferUIObject.SetActive(!areThereAnyCards);



            //Display the cards and the coins
            if (areThereAnyCards)
            {
                // Instantiated only on the first cards display, so repeated calls do not add
                // duplicate cards.
                if (skillCards == null)
                {
                    skillCards = new List<SkillCardHandler>();
                    for (int cardIndex = 0; cardIndex < CardsParents.Count; cardIndex++)
                    {
                        GameObject cardInstantiated = GameObject.Instantiate(CardPrefab, CardsParents[cardIndex]);
                        skillCards.Add(cardInstantiated.GetComponent<SkillCardHandler>());
                    }
                }

                // Card slot i reads the first skill-card string of item i, so ShopItems needs at
                // least CardsParents.Count entries, each holding a card.
                for (int i = 0; i < CardsParents.Count; i++)
                {
                    // Each entry is a skill key and a multiplier separated by a space. For
                    // example, "key 3" gives key "key" and multiplier 3.
                    string[] skillCardData = offerToShow.ShopItems[i].SkillCards[0].Split(' ');

                    PioneerSkills skills = GameData.Instance.getSkills();

                    // A short entry or an unknown skill stops the whole display. Cards set earlier
                    // keep their values and the coins text is left unchanged.
                    if (skillCardData.Length < 2 || !skills.SkillsDictionary.ContainsKey(skillCardData[0]))
                    {
                        Debug.LogError("Error parsing skill cards data in ShopItem");
                        return;
                    }

                    string key_skill = skillCardData[0];
                    // int.Parse throws if the second part is not an integer.
                    int value_multiplier = int.Parse(skillCardData[1]);

                    skillCards[i].SetMultipleAmount(value_multiplier);
                    skillCards[i].setSkill(skills.SkillsDictionary[key_skill]);
                }

                // The coin reward shown beside the cards always comes from the last item of the
                // offer.
                CardsOfferCoinsAmount.text = "+"+offerToShow.ShopItems.Last().CoinsAmountEncrypted;
            }
            else //Display the normal offer
            {
                // ItemHandlers needs at least as many entries as the offer has items.
                for (int itemIndex = 0; itemIndex < displayedOffer.ShopItems.Count; itemIndex++)
                {
                    ItemHandlers[itemIndex].SetShopItem(displayedOffer.ShopItems[itemIndex]);
                }
            }
        }

        if (is3DOffer)
        {
            // The completion callback is hooked only when there is a loading indicator for it to
            // hide.
            if (LoadingIndicator != null)
            {
                RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted += OnLoading3DObjectCompleted;
            }

            RenderedToTextureObjectHandler.ShowOfferObject(displayedOffer.Rendered3DPrefabName);
            Shop3DOfferUIHandler.SetDisplayedOffer(displayedOffer);
        }

        SetPromoBadges(ShopManager.GetProductIdPrefix() + ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer));
    }

    //############ UI - BUTTONS ############
    public void CustomOfferPurchaseCompleted()
    {
        // ButtonBuyClicked normally stores the potential purchase. If none is stored, one is
        // rebuilt here from the displayed offer and the purchaser's product id.
        if (ShopManager.Instance.GetPotencialPurchaseOffer() == null)
        {
            ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix,
                activePurchaser.ProductID, displayedOffer);
        }

        // Welcome offers are listed so they can be kept out of the double-offer popup.
        List<TransactionIDSuffix> welcomeOffersTransactionIDs = new List<TransactionIDSuffix>();
        welcomeOffersTransactionIDs.Add(TransactionIDSuffix.welcome_offers_d1);
        welcomeOffersTransactionIDs.Add(TransactionIDSuffix.welcome_offer_1_d1);
        welcomeOffersTransactionIDs.Add(TransactionIDSuffix.welcome_offer_2_d1);
        welcomeOffersTransactionIDs.Add(TransactionIDSuffix.welcome_offer_big_d1);
        welcomeOffersTransactionIDs.Add(TransactionIDSuffix.welcome_offer_big_1_d1);
        welcomeOffersTransactionIDs.Add(TransactionIDSuffix.welcome_offer_big_2_d1);
        welcomeOffersTransactionIDs.Add(TransactionIDSuffix.welcome_offer_big_special);
        welcomeOffersTransactionIDs.Add(TransactionIDSuffix.welcome_offer_rick_d1);
        welcomeOffersTransactionIDs.Add(TransactionIDSuffix.welcome_offer_rick_1_d1);
        welcomeOffersTransactionIDs.Add(TransactionIDSuffix.welcome_offer_rick_2_d1);
        welcomeOffersTransactionIDs.Add(TransactionIDSuffix.welcome_offer_rick_special);

        //If not welcome offer nor card offer show booster popup
        if (!IsShopCardOffer() && !welcomeOffersTransactionIDs.Contains(displayedOffer.productTransactionIdSuffix))
        {
            AddEventShowDoubleOffer();
        }

        // Items are granted from the stored potential purchase, not from displayedOffer.
        ShopManager.Instance.ConsumeItems(ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems, "IAP", false);

        // A purchase restarts the period at now, unlike expiry, which keeps the period phase.
        GameData.Instance.CustomOfferTimestamp = Utils.getSystemTimestamp();
        GameData.Instance.AddSeenSpecialOfferId(displayedOffer.TransactionIdSuffix);
        GameData.Instance.DisplayedCustomOfferIndex++;

        if (IsShopCardOffer())
        {
            ShopOffersManager.Instance.ClearShopCardsOffer();
        }

        // The next offer is displayed at once, because the index has already advanced.
        ChangeDisplayedOffer();

        GameData.Instance.setAndroidBackButtonAction(null);
    }

    public void ButtonBuyClicked()
    {
        // Stores the offer before the store purchase runs, so the completion handler can find it.
        ShopManager.Instance.IsPurchase = true;
        ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, activePurchaser.ProductID, displayedOffer);
        ShopManager.Instance.SavePotencialPurchaseOffer("CUSTOM_OFFER", displayedOffer.ShopItems);
    }
    //############ UI - BUTTONS ############

    public void Update()
    {
        // Runs every frame. Untimed offers (-1) show no countdown and never roll over.
        if (Duration != -1)
        {
            long secondsRemaining = getOfferSecondsRemaining();

            if (secondsRemaining > 0)
            {
                TimeLeftText.text = string.Format(Localizer.text("ENDS_IN"), Utils.timeInSecondsToHMS(secondsRemaining, false));
            }
            else //Make next offer active (in display and discount reward terms)
            {
                // Uses the same phase-keeping rollover as DiscardOldOffer, and also saves player
                // data so the advance persists.
                long customOfferSecondsAfterEnded = (Utils.getSystemTimestamp() - GameData.Instance.CustomOfferTimestamp) % Duration;
                GameData.Instance.CustomOfferTimestamp = (Utils.getSystemTimestamp()) - customOfferSecondsAfterEnded;

                GameData.Instance.AddSeenSpecialOfferId(displayedOffer.TransactionIdSuffix);
                GameData.Instance.DisplayedCustomOfferIndex++;
                GameData.Instance.savePlayerData(true);

                ShopOffersManager.Instance.ClearShopCardsOffer();

                ChangeDisplayedOffer(); //Update menu
            }
        }
    }

    /// <summary>
    /// Subscribed only when the percentage came out as NaN. It removes itself after one run, so it
    /// fires once per subscription.
    /// </summary>
    private void SetOfferPercentageDiscountAfterShopInitialization()
    {
        string discountPercentageString = ShopOffersManager.Instance.GetOfferPercentageDiscount(displayedOffer);
        if (!string.IsNullOrEmpty(discountPercentageString) && TotalValueText.text != null)
        {
            TotalValueText.text = string.Format(Localizer.text("OFFER_VALUE_OFF"), discountPercentageString);
        }

        ShopManager.Instance.ProductCatalogCompleted -= SetOfferPercentageDiscountAfterShopInitialization;
    }

    //Rick special logic
    private void ChangeDisplayedOfferToSpecialOffer(ShopOffer offerToShow)
    {
        ShowLoadingIndicator();

        // Uses the passed offer if there is one, otherwise generates the special right-tile offer.
        // If neither exists, the tile is hidden.
        if(offerToShow != null)
        {
            displayedOffer = offerToShow;
        }
        else
        {
            displayedOffer = ShopOffersManager.Instance.GenerateSpecialOfferRightTile();
        }

        Shop3DOfferUIHandler.SetOfferPermDisableStatus(false);

        if (displayedOffer == null)
        {
            Shop3DOfferUIHandler.SetOfferPermDisableStatus(true);
            gameObject.SetActive(false);
            transform.SetParent(ParentForInactiveState);
            return;
        }

        for (int itemIndex = 0; itemIndex < displayedOffer.ShopItems.Count; itemIndex++)
        {
            ItemHandlers[itemIndex].SetShopItem(displayedOffer.ShopItems[itemIndex]);
        }

        string discountPercentageString = ShopOffersManager.Instance.GetOfferPercentageDiscount(displayedOffer);
        TotalValueText.text = string.Format(Localizer.text("OFFER_VALUE_OFF"), discountPercentageString);

        // NaN means the percentage could not be computed yet, so it is recomputed when
        // ProductCatalogCompleted fires.
        if(discountPercentageString.Contains("NaN"))
        {
            ShopManager.Instance.ProductCatalogCompleted += SetOfferPercentageDiscountAfterShopInitialization;
        }

        //Custom behaviour OnEnableAction - no need waiting for enable to initialize the data
        if (gameObject.activeInHierarchy)
        {
            if(string.IsNullOrEmpty(gift.price))
            {
                StartCoroutine(UpdateOfferCost());
            }
            else
            {
                BuyNowForText.text = string.Format(Localizer.text("BUY_NOW_FOR"), gift.price);
            }
        }

        activePurchaser.GenerateListOfProducts();
        activePurchaser.ChangeProductID(ShopManager.GetProductIdPrefix() + ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer));
        bool isOfferProductNonConsumable = ShopOffersManager.Instance.IsOfferNonConsumable(displayedOffer);
        activePurchaser.TypeOfProduct = isOfferProductNonConsumable ? ProductType.NonConsumable : ProductType.Consumable;

        HeaderText.text = Localizer.text(displayedOffer.Name);
        bool is3DOffer = !string.IsNullOrEmpty(displayedOffer.Rendered3DPrefabName);
        WelcomeOfferUIObject.SetActive(is3DOffer);
        // The flat tile and the 3D object are mutually exclusive.
        TileWhenNo3DScene.SetActive(!is3DOffer);

        if (is3DOffer)
        {
            if (LoadingIndicator != null)
            {
                RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted += OnLoading3DObjectCompleted;
            }

            RenderedToTextureObjectHandler.ShowOfferObject(displayedOffer.Rendered3DPrefabName);
            Shop3DOfferUIHandler.SetDisplayedOffer(displayedOffer);
        }

        SetPromoBadges(ShopManager.GetProductIdPrefix() + ShopManager.Instance.GetScaledOfferProductIdSuffix(displayedOffer));
    }

    private long getOfferSecondsRemaining()
    {
        long customActiveDuration = Utils.getSystemTimestamp() - GameData.Instance.CustomOfferTimestamp;
        // Turns negative once the period has passed; Update treats zero or less as expired.
        return Duration - customActiveDuration;
    }

    private static bool IsShopCardOffer()
    {
        // True when any item of the stored potential purchase holds skill cards, so a potential
        // purchase must already be stored.
        return ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems.Exists(x => x.SkillCards.Count > 0);
    }

    protected override void OnEnableAction()
    {
        // A pending restore request forces a fresh offer and then clears the request. Otherwise
        // only the price text is refreshed.
        if (GameData.Instance.ShouldMakeNewCustomOfferForRestore())
        {
            ChangeDisplayedOffer();
            GameData.Instance.TurnOffNewOfferForRestore(true);
        }
        else 
        {
            if (string.IsNullOrEmpty(gift.price))
            {
                StartCoroutine(UpdateOfferCost());
            }
            else
            {
                BuyNowForText.text = string.Format(Localizer.text("BUY_NOW_FOR"), gift.price);
            }
        }
    }

    protected override void initializeSetRestoreOff()
    {
        // Clears a pending restore request without redisplaying the offer.
        if (GameData.Instance.ShouldMakeNewCustomOfferForRestore())
        {
            GameData.Instance.TurnOffNewOfferForRestore(true);
        }
    }
}
