// The main menu's shop as the editor laid it out: the shop tab with its chests and daily cards, the gem shop with its free chests and tiles (coins, tickets, cards, gem packs, offers), the gems-for-keys tile, the coin doubler tile, the premium battle pass popup and the offer popups, each with its buy button.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class ShopScene
{
    public static void Build(Transform shopPanel)
    {
        // The gem shop the menu turns to when gems run short: a menu panel, hidden until then.
        MenuStateManager menu = Object.FindObjectOfType<MenuStateManager>();
        ShopPanelHandler gemShop = menu.ShopPanelHandler;
        gemShop.gameObject.AddComponent<MenuPanel>();
        gemShop.gameObject.SetActive(false);
        // Its tiles scroll in a scroll view.
        var scroll = gemShop.scrollHandler.gameObject.AddComponent<ScrollRect>();
        scroll.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
        scroll.content.SetParent(scroll.transform, false);
        gemShop.scrollHandler.gameObject.SetActive(true);

        // The free chests sit in the gem shop; each is a button with its notification badge and opens into the shop's chest panel,
        // whose card slots are made from the skill card prefab.
        ChestOpeningPanelHandler chestPanel = gemShop.chestOpeningPanel;
        chestPanel.SkillCardPrefab.AddComponent<SkillCardHandler>();
        menu.FreeChestsHandler.transform.SetParent(gemShop.transform, false);
        menu.FreeChestsHandler.gameObject.SetActive(true);
        foreach (FreeChest chest in menu.FreeChestsHandler.FreeChests)
        {
            chest.ChestOpeningPanel = chestPanel;
            chest.gameObject.AddComponent<Button>().onClick.AddListener(chest.OnClick);
            var badge = new GameObject("Notification");
            badge.SetActive(false);
            badge.AddComponent<FreeChestNotificationHandler>();
            badge.transform.SetParent(chest.transform, false);
            badge.SetActive(true);
        }

        BuildGemShopTiles(gemShop, scroll.content);
        // The menu's offer popup, shown on the menu's entry.
        MissionScene.Set(menu, "ShopOfferPopup", OfferPopup("ShopOfferPopup"));
        // The shop manager's popup prefab (confirm, purchase failed, no connection): its ok and back buttons.
        PopupHandler shopPopup = Object.FindObjectOfType<ShopManager>().popupHandlerRef;
        shopPopup.OkButton.onClick.AddPersistentListener(shopPopup, nameof(PopupHandler.OnOkClick));
        shopPopup.BackButton.onClick.AddPersistentListener(shopPopup, nameof(PopupHandler.OnBackClick));

        // The subscription tile in the gem shop: its purchaser's button buys, its claim button claims the daily reward; both fade in.
        var subscription = GameScenes.Add("SubscriptionTile", "SubscriptionTileHandler").GetComponent<SubscriptionTileHandler>();
        subscription.transform.SetParent(gemShop.transform, false);
        ShopPurchaser purchaser = GameScenes.Add("SubscriptionPurchaser", "ShopPurchaser", "UnityEngine.CanvasGroup, Stubs", "UnityEngine.UI.Image, Stubs",
            "UnityEngine.UI.Button, Stubs", "DisableableButton").GetComponent<ShopPurchaser>();
        purchaser.transform.SetParent(subscription.transform, false);
        MissionScene.SetValue(subscription, "activePurchaser", purchaser);
        purchaser.GetComponent<Button>().onClick.AddListener(subscription.ButtonBuyClicked);
        purchaser.GetComponent<Button>().onClick.AddListener(purchaser.BuyProduct);
        GameObject claim = MissionScene.Get<Component>(subscription, "claimButton").gameObject;
        claim.AddComponent<CanvasGroup>();
        claim.AddComponent<DisableableButton>();
        claim.SetActive(true);
        MissionScene.Get<GameObject>(subscription, "BuyNowAndGetWrapperRef").AddComponent<CanvasGroup>();

        // The shop tab: the three chests bought with gems, each button showing its price, and the four daily cards bought with coins.
        ShopPanel shop = shopPanel.GetComponent<ShopPanel>();
        shop.prices = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            int id = i;
            var chestButton = GameScenes.Add("ChestButton" + i, "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs");
            chestButton.transform.SetParent(shopPanel, false);
            chestButton.GetComponent<Button>().onClick.AddListener(() => shop.OnPurchaseBtn(id));
            shop.prices[i] = GameScenes.Add("Price", "UnityEngine.UI.Text, Stubs").GetComponent<Text>();
            shop.prices[i].transform.SetParent(chestButton.transform, false);
        }
        for (int i = 0; i < 4; i++)
        {
            var card = GameScenes.Add("DailyCard" + i, "ShopItemCard").GetComponent<ShopItemCard>();
            card.transform.SetParent(shopPanel, false);
            card.btn.gameObject.AddComponent<Image>();
            card.btn.onClick.AddListener(() => shop.OnPurchaseBtn(card));
            shop.dailyCards.Add(card);
        }

        // The fireworks a bought daily card plays: a particle effect.
        var fireworks = Resources.Load<GameObject>("Effects/Particles/VFX_UI_Fireworks2");
        if (fireworks.GetComponent<ParticleSystem>() == null) fireworks.AddComponent<ParticleSystem>();

        var keysTile = GameScenes.Add("KeysForGemsTile", "ShopKeysForGemsTileHandler").GetComponent<ShopKeysForGemsTileHandler>();
        keysTile.transform.SetParent(shopPanel, false);
        keysTile.gameObject.AddComponent<Button>().onClick.AddListener(keysTile.ExchangeCurrency);

        // The doubler tile shows only while the feature is on; its time text sits in the doubling time bar.
        var doublerTile = GameScenes.Add("CoinDoublerTile", "ShopCoinDoublerTimeExtensionTileHandler", "ShopCoinsDoublerTilesHandler")
            .GetComponent<ShopCoinDoublerTimeExtensionTileHandler>();
        doublerTile.transform.SetParent(shopPanel, false);
        var timeBar = new GameObject("DoublingTimeBar");
        timeBar.transform.SetParent(doublerTile.transform, false);
        doublerTile.DoublingTimeBarTextRef.transform.SetParent(timeBar.transform, false);
        doublerTile.Button.gameObject.SetActive(true);
        doublerTile.Button.onClick.AddListener(doublerTile.BuyTimeExtension);

        // The premium pass popup, hidden until opened; its buy button starts the purchase through the popup's purchaser.
        var passPopup = GameScenes.Add("BuyBattlePassPopup", "BuyBattlePassPopupHandler").GetComponent<BuyBattlePassPopupHandler>();
        passPopup.gameObject.SetActive(false);
        passPopup.transform.SetParent(shopPanel.parent, false);
        JsonUtility.FromAssetJsonOverwrite("{ \"packageKey\": \"BATTLE_PASS\" }", passPopup.ActivePurchaser);
        passPopup.ActivePurchaser.gameObject.SetActive(true);
        Button buy = passPopup.ActivePurchaser.gameObject.AddComponent<Button>();
        buy.onClick.AddListener(passPopup.ButtonBuyClicked);
        buy.onClick.AddListener(passPopup.ActivePurchaser.BuyProduct);
    }

    // The gem shop's tiles: coins and event tickets for gems (the coins after the shop's confirm popup), three card slots bought with coins
    // or an ad with a reroll for gems, three gem packs and the special and custom offers bought with real money, each with its purchaser.
    static void BuildGemShopTiles(ShopPanelHandler gemShop, Transform content)
    {
        var coinsTile = Tile<ShopCoinsForGemsTileHandler>("CoinsForGemsTile", content);
        coinsTile.gameObject.AddComponent<Button>().onClick.AddListener(coinsTile.ExchangeCurrency);
        var ticketsTile = Tile<ShopTicketsForGemsTileHandler>("TicketsForGemsTile", content);
        ticketsTile.gameObject.AddComponent<Button>().onClick.AddListener(ticketsTile.ExchangeCurrency);

        // Tiles with nothing to offer move under an inactive holder.
        var inactive = new GameObject("InactiveTiles").transform;
        inactive.gameObject.SetActive(false);
        inactive.SetParent(gemShop.transform, false);
        var cardsTile = Tile<ShopCardsTileHandler>("CardsTile", content);
        MissionScene.Set(cardsTile, "ParentForInactiveState", inactive);
        cardsTile.ShopCardHandlers = new ShopCardHandler[3];
        for (int i = 0; i < 3; i++)
        {
            var slot = new GameObject("ShopCard" + i);
            slot.SetActive(false);
            slot.transform.SetParent(cardsTile.transform, false);
            var card = slot.AddComponent<ShopCardHandler>();
            GameScenes.Fill(card);
            card.CardIndex = i;
            card.SkillCardPrefab.AddComponent<SkillCardHandler>();
            card.BuyCardButton.AddComponent<Button>().onClick.AddListener(card.BuyCardClicked);
            card.adButton.AddComponent<Button>().onClick.AddListener(card.OnAdBtn);
            slot.SetActive(true);
            cardsTile.ShopCardHandlers[i] = card;
        }
        var reroll = GameScenes.Add("RerollButton", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs").GetComponent<Button>();
        reroll.transform.SetParent(cardsTile.transform, false);
        reroll.onClick.AddListener(cardsTile.RerollButtonClicked);

        string[] packs = { "small_hc_1", "medium_hc", "large_hc" };
        for (int i = 0; i < packs.Length; i++)
        {
            var gems = new GameObject("GemsTile" + i);
            gems.SetActive(false);
            gems.transform.SetParent(content, false);
            var purchaser = gems.AddComponent<ShopPurchaser>();
            JsonUtility.FromAssetJsonOverwrite("{ \"packageKey\": \"" + packs[i].ToUpper() + "\" }", purchaser);
            var tile = gems.AddComponent<ShopGemsTileHandler>();
            tile.ShopItem = Resources.Load<ShopItem>("Config/ShopItems/" + packs[i]);
            tile.SlotIndex = i;
            Button buy = gems.AddComponent<Button>();
            buy.onClick.AddListener(tile.ButtonBuyClicked);
            buy.onClick.AddListener(purchaser.BuyProduct);
            gems.SetActive(true);
        }

        BuildOfferScenes();
        foreach (ShopTileOffer offer in new ShopTileOffer[] { Tile<ShopSpecialOfferTileHandler>("SpecialOfferTile", content), Tile<ShopCustomOfferTileHandler>("CustomOfferTile", content) })
        {
            var offerPurchaser = MissionScene.Get<ShopPurchaser>(offer, "activePurchaser");
            offerPurchaser.gameObject.SetActive(true);
            Button buy = offerPurchaser.gameObject.AddComponent<Button>();
            buy.onClick.AddListener(offer is ShopSpecialOfferTileHandler special ? special.ButtonBuyClicked : (UnityEngine.Events.UnityAction)((ShopCustomOfferTileHandler)offer).ButtonBuyClicked);
            buy.onClick.AddListener(offerPurchaser.BuyProduct);
            MissionScene.SetValue(offer, "ChestOpeningPanel", gemShop.chestOpeningPanel);
            MissionScene.Set(offer, "ParentForInactiveState", inactive);
            MissionScene.Get<RenderedToTextureObjectHandler>(offer, "RenderedToTextureObjectHandler").gameObject.SetActive(true);
            // Its three item rows (coins, gems, chest), each a button showing the chest's content.
            var items = new ShopSpecialOfferItemHandler[3];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = GameScenes.Add("OfferItem" + i, "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs", "ShopSpecialOfferItemHandler").GetComponent<ShopSpecialOfferItemHandler>();
                items[i].transform.SetParent(offer.transform, false);
            }
            MissionScene.SetValue(offer, "ItemHandlers", items);
        }
    }

    // The offers' 3D scenes (the offer prefabs the shop's offers and the generated special offer name): each camera renders its scene
    // into the tile or popup.
    static void BuildOfferScenes()
    {
        foreach (string name in ShopOffersManager.Instance.ShopOffersList.Select(o => o.Rendered3DPrefabName).Append("3DGeneratedSpecialOffer").Where(n => !string.IsNullOrEmpty(n)))
        {
            GameObject offerScene = Resources.Load<GameObject>("Prefabs/Offers/" + name);
            if (offerScene.GetComponentInChildren<Camera>(true) == null) offerScene.AddComponent<Camera>();
        }
    }

    // An offer popup (the menu's, the mission popup's trial character): its own popup, hidden until an offer shows in it, with the offer's
    // 3D scene and its three item lines; its close button (shown after a while) closes it, its purchaser's button buys the offer.
    public static ShopOfferPopupHandler OfferPopup(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var popup = go.AddComponent<ShopOfferPopupHandler>();
        MissionScene.Set(popup, "MainObject", go);
        popup.closeBtn.AddComponent<Button>().onClick.AddListener(popup.ClosePopup);
        popup.ActivePurchaser.gameObject.SetActive(true);
        Button buy = popup.ActivePurchaser.gameObject.AddComponent<Button>();
        buy.onClick.AddListener(popup.ButtonBuyClicked);
        buy.onClick.AddListener(popup.ActivePurchaser.BuyProduct);
        popup.RenderedToTextureObjectHandler.IsOnPopup = true;
        popup.RenderedToTextureObjectHandler.gameObject.SetActive(true);
        popup.Shop3DOfferUIHandler.gameObject.SetActive(true);
        popup.Shop3DOfferUIHandler.DescriptionTexts = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject line = MissionScene.Child(popup.Shop3DOfferUIHandler.gameObject, "Description" + i, "UnityEngine.UI.Text, Stubs", "UnityEngine.UI.ContentSizeFitter, Stubs");
            MissionScene.Child(line, "CurrencyIcon", "UnityEngine.UI.Image, Stubs");
            return line.GetComponent<Text>();
        }).ToArray();
        return popup;
    }

    // A tile of the gem shop with its scene data, under the tiles' scroll content.
    static T Tile<T>(string name, Transform content) where T : Component
    {
        T tile = GameScenes.Add(name, "UnityEngine.UI.Image, Stubs", typeof(T).Name).GetComponent<T>();
        tile.transform.SetParent(content, false);
        return tile;
    }

}
