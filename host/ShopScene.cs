// The main menu's shop as the editor laid it out: the shop tab with its chests and daily cards, the gem shop with its free chests, the gems-for-keys tile, the coin doubler tile and the premium battle pass popup, each with its buy button.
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

        // The subscription tile in the gem shop: its purchaser's button buys, its claim button claims the daily reward; both fade in.
        var subscription = GameScenes.Add("SubscriptionTile", "SubscriptionTileHandler").GetComponent<SubscriptionTileHandler>();
        subscription.transform.SetParent(gemShop.transform, false);
        ShopPurchaser purchaser = GameScenes.Add("SubscriptionPurchaser", "ShopPurchaser", "UnityEngine.CanvasGroup, Stubs", "UnityEngine.UI.Image, Stubs",
            "UnityEngine.UI.Button, Stubs", "DisableableButton").GetComponent<ShopPurchaser>();
        purchaser.transform.SetParent(subscription.transform, false);
        Set(subscription, typeof(ShopTileOffer), "activePurchaser", purchaser);
        purchaser.GetComponent<Button>().onClick.AddListener(subscription.ButtonBuyClicked);
        purchaser.GetComponent<Button>().onClick.AddListener(purchaser.BuyProduct);
        GameObject claim = Get<Component>(subscription, "claimButton").gameObject;
        claim.AddComponent<CanvasGroup>();
        claim.AddComponent<DisableableButton>();
        claim.SetActive(true);
        Get<GameObject>(subscription, "BuyNowAndGetWrapperRef").AddComponent<CanvasGroup>();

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

    static T Get<T>(object owner, string field) =>
        (T)owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner);

    static void Set(object owner, System.Type declaring, string field, object value) =>
        declaring.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(owner, value);
}
