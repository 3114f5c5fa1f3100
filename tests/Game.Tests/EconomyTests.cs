using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Jobs 16-20 and 26: chests, the shop with coins and gems, real money, subscription, battle pass, coin doubler.
public class EconomyTests : GameTest
{
    const string Prefix = "com.zalvito.modernpioneer.";

    // The main menu again after the first tutorial mission is done: the menu's shop manager is kept from then on.
    static ShopManager StartWithShop()
    {
        StartToMainMenu();
        GameData.Instance.tutorialFirstGameplayCompleted = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        RunUntil(() => ShopManager.Instance != null, 60, "the shop manager");
        RunUntil(() => InternetConnectionManager.Instance.isConnected(), 300, "the connection check");
        GameScenes.Frame();
        return ShopManager.Instance;
    }

    static (int, int, int) Wallet() => (GameData.Instance.getGems(), GameData.Instance.getCoins(), GameData.Instance.GetVerifiedPurchasesIds().Count);

    // The shop tab, opened with its button in the bottom bar.
    static void OpenShop()
    {
        GameScenes.Tap(GameObject.Find("ShopPanelButton").GetComponent<Button>());
        GameScenes.Frame();
    }

    // The gem shop, opened from the menu.
    static void OpenGemShop()
    {
        MenuStateManager.Instance.OpenShop(GameCurrency.GEMS);
        GameScenes.Frame();
    }

    // The player's gems set to the given amount.
    static void HoldGems(int gems)
    {
        GameData.Instance.addGems(gems, "test");
        GameData.Instance.spendGems(GameData.Instance.getGems() - gems);
    }

    static int[] Keys() => new[] { GameCurrency.KEYS_A, GameCurrency.KEYS_B, GameCurrency.KEYS_C }.Select(GameData.Instance.getKeys).ToArray();

    static int TotalTokens() => GameData.Instance.getSkills().SkillsDictionary.Keys.Sum(GameData.Instance.getTokenCount);

    // Every card kind the shop's chests can give: the skills and the characters.
    static int AllCardTokens() =>
        System.Enum.GetNames(typeof(SkillType)).Concat(System.Enum.GetNames(typeof(CharacterType))).Distinct().Sum(GameData.Instance.getTokenCount);

    // Job 18: a gem pack bought with real money: the store answers unpaid, nothing is granted.
    [Fact]
    public void RealMoneyPurchaseEndsUnpaidAndGrantsNothing()
    {
        ShopManager shop = StartWithShop();
        var wallet = Wallet();
        Product product = shop.GetProduct(Prefix + "medium_hc");
        PurchaseFailureReason? failure = null;
        shop.PurchaseFaild += (p, reason) => failure = reason;

        shop.InitiatePurchaseOnShopManager(product);

        Assert.Equal(PurchaseFailureReason.PaymentDeclined, failure);
        Assert.False(product.hasReceipt);
        Assert.Equal(wallet, Wallet());
    }

    // Job 18: the buy button's purchaser goes through the payment plugin, which fails; the purchaser is ready again, nothing granted.
    [Fact]
    public void TheBuyButtonEndsUnpaidThroughThePaymentPlugin()
    {
        ShopManager shop = StartWithShop();
        var wallet = Wallet();
        ShopPurchaser purchaser = shop.GetComponent<ShopPurchaser>();
        purchaser.ChangeProductID(Prefix + "medium_hc");
        (Product, PurchaseFailureReason)? failure = null;
        purchaser.OnPurchaseFailed.AddListener((p, reason) => failure = (p, reason));

        purchaser.BuyProduct();
        RunUntil(() => failure != null, 300, "the purchase's end");

        Assert.Equal((null, PurchaseFailureReason.PurchasingUnavailable), failure.Value);
        Assert.True(purchaser.IsPurchaserReady);
        Assert.False(shop.IsPurchase);
        Assert.Equal(wallet, Wallet());
    }

    // Job 18 rule: a store answer of paid still grants nothing while the receipt's signature can't be checked.
    [Fact]
    public void APaidAnswerWithAReceiptThatCannotBeValidatedGrantsNothing()
    {
        ShopManager shop = StartWithShop();
        var wallet = Wallet();
        UnityPurchasing.testAnswersPaid = true;
        try
        {
            shop.InitiatePurchaseOnShopManager(shop.GetProduct(Prefix + "medium_hc"));
            for (int i = 0; i < 5; i++) GameScenes.Frame();
        }
        finally
        {
            UnityPurchasing.testAnswersPaid = false;
        }

        Assert.Equal(wallet, Wallet());
    }

    // Job 18 rule: a receipt naming another product is refused.
    [Fact]
    public void AReceiptForAnotherProductIsRefused()
    {
        StartWithShop();
        string purchase = new JObject { ["productId"] = Prefix + "huge_hc", ["orderId"] = "t", ["purchaseState"] = 0 }.ToString();
        string payload = new JObject { ["json"] = purchase, ["signature"] = "" }.ToString();
        string receiptNamingHugeHc = new JObject { ["Store"] = "GooglePlay", ["TransactionID"] = "t", ["Payload"] = payload }.ToString();
        var args = new PurchaseEventArgs(new Product(new ProductDefinition(Prefix + "medium_hc", ProductType.Consumable), new ProductMetadata(), receiptNamingHugeHc, "t"));

        Assert.False(ShopLocalVerification.VerifyPurchase(args, new List<ShopItem>()));
    }

    // Job 18 rule: the welcome offer's store id is the transaction suffix the offers use: a purchaser set to it sells it.
    [Theory]
    [InlineData("welcome_offers_d1")]
    public void APurchaserSetToAnOfferIdSellsThatProduct(string suffix)
    {
        ShopPurchaser purchaser = StartWithShop().GetComponent<ShopPurchaser>();

        purchaser.ChangeProductID(Prefix + suffix);

        Assert.Equal(Prefix + suffix, purchaser.ProductID);
        Assert.True(System.Enum.IsDefined(typeof(TransactionIDSuffix), suffix));
    }
    // Job 17: the gem shop's coins tile: confirmed in the shop's popup, its gems spent and its coins granted.
    [Fact]
    public void CoinsBoughtWithGemsAfterTheConfirmPopupSpendTheGemsAndGrantTheCoins()
    {
        StartWithShop();
        OpenGemShop();
        var tile = Object.FindObjectOfType<ShopCoinsForGemsTileHandler>();
        HoldGems(60);
        int coins = GameData.Instance.getCoins();

        GameScenes.Tap(tile.GetComponent<Button>());
        PopupHandler popup = Object.FindObjectsOfType<PopupHandler>().Single(p => p.name == "InternetConnectionCheckPopup");
        Assert.Equal((10, coins), (GameData.Instance.getGems() - 50, GameData.Instance.getCoins()));
        GameScenes.Tap(popup.OkButton);

        Assert.Equal(("1000", "50"), (tile.CoinsText.text, tile.GemsText.text));
        Assert.Equal((10, coins + 1000), (GameData.Instance.getGems(), GameData.Instance.getCoins()));
        Assert.False(popup.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 17: a card slot of the gem shop's cards tile bought with coins: the slot's price spent, its cards granted.
    [Fact]
    public void ACardSlotBoughtWithCoinsGrantsItsCards()
    {
        StartWithShop();
        OpenGemShop();
        ShopCardHandler card = Object.FindObjectOfType<ShopCardsTileHandler>().ShopCardHandlers.First(c => c.gameObject.activeSelf);
        Skill skill = card.GetSkill();
        GameData.Instance.addCoins(1000, "test");
        int coins = GameData.Instance.getCoins(), tokens = GameData.Instance.getTokenCount(skill.Id), price = int.Parse(card.PriceText.text);

        GameScenes.Tap(card.BuyCardButton.GetComponent<Button>());

        Assert.Equal(coins - price, GameData.Instance.getCoins());
        Assert.True(GameData.Instance.getTokenCount(skill.Id) > tokens);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 17: a card slot whose skill lacks fewer cards than the slot sells is priced for those few, and that price stays as cards of
    // other skills come in (each refresh scales the slot's own cost, not the last price).
    [Fact]
    public void ACardSlotsPriceForTheFewCardsItsSkillLacksStaysAsOtherCardsComeIn()
    {
        StartWithShop();
        OpenGemShop();
        ShopCardHandler card = Object.FindObjectOfType<ShopCardsTileHandler>().ShopCardHandlers.First(c => c.gameObject.activeSelf);
        Skill skill = card.GetSkill();
        int price = int.Parse(card.PriceText.text);
        GameData.Instance.addTokens(skill.Id, skill.GetAmountOfTokensNeededToMax() - skill.GetAggregatedAmountOfTokens() - 1);
        int fewPrice = int.Parse(card.PriceText.text);
        Assert.InRange(fewPrice, 1, price - 1);

        string other = GameData.Instance.getSkills().SkillsDictionary.Keys.First(id => id != skill.Id);
        GameData.Instance.addTokens(other, 1);
        GameData.Instance.addTokens(other, 1);

        Assert.Equal(fewPrice, int.Parse(card.PriceText.text));
    }

    // A pack the server's shop lists: its store product and its one reward.
    static string Pack(string product, string reward, int count) =>
        "{\"productid\":\"" + Prefix + product + "\",\"price\":\"6\",\"rewards\":[{\"id\":\"" + reward + "\",\"count\":" + count + "}],\"discountdesc\":\"0\"}";

    // Jobs 17 and 18: on a second visit (the menu entered again, the cards offer saved) the gem shop shows the server's gem pack and its
    // two gift packs as the offer tiles (the welcome offer, the big welcome offer) with their items; each buy button ends unpaid, nothing
    // granted.
    [Fact]
    public void TheGemShopsPackAndOffersShowOnASecondVisitAndEndUnpaid()
    {
        GameServer.ShopConfigJson = GameServer.ShopConfigJson.Replace("\"shop_gems\":[]", "\"shop_gems\":[" + Pack("small_hc_1", "gem", 100) + "]")
            .Replace("\"shop_giftpacks\":[]", "\"shop_giftpacks\":[" + Pack("welcome_offer_rick_d1", "coin", 3000) + "," + Pack("welcome_offer_big_1_d1", "gem", 800) + "]");
        StartWithShop();
        OpenGemShop();
        for (int i = 0; i < 120; i++) GameScenes.Frame();
        MenuStateManager first = MenuStateManager.Instance;
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        RunUntil(() => MenuStateManager.Instance != first && MenuStateManager.Instance != null, 60, "the menu again");
        GameScenes.Frame();
        OpenGemShop();
        ShopTileOffer[] offers = { Object.FindObjectOfType<ShopSpecialOfferTileHandler>(), Object.FindObjectOfType<ShopCustomOfferTileHandler>() };
        Assert.Equal(new[] { "COIN PACK 3000 ", "BAG OF GEMS 550 ", "CHEST PACK " }, Items(offers[0]));
        Assert.Equal(new[] { "COIN PACK 3000 ", "CHEST OF GEMS 800 ", "CHEST PACK " }, Items(offers[1]));
        var wallet = Wallet();

        foreach (var (purchaser, product) in new[] { (Object.FindObjectOfType<ShopGemsTileHandler>().GetComponent<ShopPurchaser>(), "small_hc_1"),
            (MissionScene.Get<ShopPurchaser>(offers[0], "activePurchaser"), "welcome_offer_rick_d1"),
            (MissionScene.Get<ShopPurchaser>(offers[1], "activePurchaser"), "welcome_offer_big_1_d1") })
        {
            PurchaseFailureReason? failure = null;
            purchaser.OnPurchaseFailed.AddListener((p, reason) => failure = reason);
            GameScenes.Tap(purchaser.GetComponent<Button>());
            RunUntil(() => failure != null, 300, "the purchase's end");
            Assert.Equal(Prefix + product, purchaser.ProductID);
            Assert.Equal(PurchaseFailureReason.PurchasingUnavailable, failure);
        }
        Assert.Equal(wallet, Wallet());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 18: a returning player past the walk-throughs enters the menu to the welcome offer's popup with its 3D scene; its buy ends unpaid,
    // nothing granted; its close, shown after a while, closes it.
    [Fact]
    public void TheMenusOfferPopupShowsTheWelcomeOfferWhoseBuyEndsUnpaid()
    {
        StartToMainMenu();
        GameData.Instance.tutorialMinefieldEquipCompleted = true;
        ProgressionTests.ReturningPlayer();
        ShopOfferPopupHandler popup = MenuStateManager.Instance.ShopOfferPopup;
        RunUntil(() => popup.MainObject.activeInHierarchy && popup.RenderedToTextureObjectHandler.RenderedObjectsParent.transform.childCount == 1, 60, "the offer");
        Assert.Equal(Prefix + "welcome_offer_rick_special", popup.ActivePurchaser.ProductID);
        var wallet = Wallet();

        bool failed = false;
        popup.ActivePurchaser.OnPurchaseFailed.AddListener((p, reason) => failed = true);
        GameScenes.Tap(popup.ActivePurchaser.GetComponent<Button>());
        RunUntil(() => failed, 300, "the purchase's end");
        Assert.Equal(wallet, Wallet());
        RunUntil(() => popup.closeBtn.activeInHierarchy, 300, "the close button");
        GameScenes.Tap(popup.closeBtn.GetComponent<Button>());
        Assert.False(popup.MainObject.activeInHierarchy);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // An offer tile's item rows as shown: name and amount.
    static string[] Items(ShopTileOffer offer) =>
        offer.GetComponentsInChildren<ShopSpecialOfferItemHandler>().Select(i => i.HeaderText.text + " " + i.CurrencyAmountText.text).ToArray();

    // Job 17: the keys tile: gems spent, five keys of each kind granted.
    [Fact]
    public void KeysBoughtWithGemsSpendTheGemsAndGrantEveryKind()
    {
        StartWithShop();
        OpenShop();
        var tile = Object.FindObjectOfType<ShopKeysForGemsTileHandler>();
        HoldGems(60);
        int[] keys = Keys();

        GameScenes.Tap(tile.GetComponent<Button>());

        Assert.Equal(("x5", "50"), (tile.KeysText.text, tile.GemsText.text));
        Assert.Equal(10, GameData.Instance.getGems());
        Assert.Equal(keys.Select(k => k + 5), Keys());
    }

    // Job 17 rule: too few gems: nothing spent or granted, the gem shop opened with the shortfall.
    [Fact]
    public void KeysCostingMoreGemsThanHeldAreRefusedWithTheShortfall()
    {
        StartWithShop();
        OpenShop();
        HoldGems(20);
        int[] keys = Keys();
        int? lacking = null;
        GameData.Instance.NotEnoughGems += lack => lacking = lack;

        GameScenes.Tap(Object.FindObjectOfType<ShopKeysForGemsTileHandler>().GetComponent<Button>());

        Assert.Equal(30, lacking);
        Assert.True(MenuStateManager.Instance.ShopPanelHandler.gameObject.activeInHierarchy, "the gem shop shown");
        Assert.Equal(20, GameData.Instance.getGems());
        Assert.Equal(keys, Keys());
    }

    // Job 26: the doubler tile: gems spent, doubling for its 30 minutes; a second buy adds 30 more.
    [Fact]
    public void TheCoinDoublerBoughtWithGemsRunsForItsTimeAndAnotherBuyExtendsIt()
    {
        StartWithShop();
        OpenShop();
        var tile = Object.FindObjectOfType<ShopCoinDoublerTimeExtensionTileHandler>();
        HoldGems(25);

        tile.Button.onClick.Invoke();

        Assert.Equal(15, GameData.Instance.getGems());
        Assert.True(CoinsDoublerController.Instance.IsDoubling());
        Assert.InRange(CoinsDoublerController.Instance.SecondsLeft(), 1798, 1800);
        Assert.True(tile.DoublingTimeBarTextRef.transform.parent.gameObject.activeSelf);

        tile.Button.onClick.Invoke();

        Assert.Equal(5, GameData.Instance.getGems());
        Assert.InRange(CoinsDoublerController.Instance.SecondsLeft(), 3598, 3600);
    }

    // Jobs 25 and 26: the won mission's results offer the double-coins button (its ad loaded), whose ad adds the mission's coins again,
    // counted up in the coins label; the gem double, with too few gems, is refused, the gems kept; for its gem it adds the total shown again.
    [Fact]
    public void AWonMissionsCoinsAreDoubledForAnAdAndForGems()
    {
        MissionTests.StartMission(() => GameData.Instance.tutorialDailyRewardsCompleted = true);
        MissionTests.KillTheEnemies();
        int before = GameData.Instance.getCoins();
        ResultsScreenHandler results = LevelController.Instance.resultsScreen;
        RunUntil(() => results.isActiveAndEnabled, what: "the results");
        GameScenes.Tap(results.victoryPanel.GetComponent<Button>());
        Text label = results.CoinsReward.ValueTextRef;
        RunUntil(() => results.doubleCoinsButton.gameObject.activeInHierarchy && label.text == "+" + (GameData.Instance.getCoins() - before),
            what: "the double-coins button");
        int won = GameData.Instance.getCoins() - before;
        Assert.True(won > 0);
        Assert.Equal("DOUBLE COINS", results.DoubleCoinsModifier.TextToUpdate.text);

        GameScenes.Tap(results.doubleCoinsButton);
        RunUntil(() => label.text == "+" + 2 * won, 120, "the doubled total");
        Assert.Equal(before + 2 * won, GameData.Instance.getCoins());
        Assert.Contains(Debug.Messages, m => m.message.Contains("ad of " + AdsManager.inst.player.GetId(AdsPos.DoubleReward) + " played"));

        Button byGems = results.doubleCoinsButtonGems.GetComponent<Button>();
        HoldGems(0);
        byGems.onClick.Invoke();
        Assert.Equal((0, before + 2 * won), (GameData.Instance.getGems(), GameData.Instance.getCoins()));
        HoldGems(1);
        byGems.onClick.Invoke();
        Assert.Equal((0, before + 4 * won), (GameData.Instance.getGems(), GameData.Instance.getCoins()));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 26 rule: time left counts from the doubling's start; a doubling that has run out starts again from now.
    [Theory]
    [InlineData(600, 1200)]
    [InlineData(4000, 0)]
    public void DoublingTimeLeftCountsDownFromItsStart(int startedSecondsAgo, int left)
    {
        StartWithShop();
        GameData.Instance.SetCoinsDoublerLastSectorStartTimestamp(Utils.getSystemTimestamp() - startedSecondsAgo);
        GameData.Instance.SetCoinsDoublerDoublingExtraTime(1800);
        Assert.InRange(CoinsDoublerController.Instance.SecondsLeft(), left - 2, left);

        OpenShop();
        HoldGems(10);
        Object.FindObjectOfType<ShopCoinDoublerTimeExtensionTileHandler>().Button.onClick.Invoke();

        Assert.InRange(CoinsDoublerController.Instance.SecondsLeft(), left + 1798, left + 1800);
    }

    // Job 20: the challenges panel's buy button opens the premium pass popup, whose buy ends unpaid; the pass stays free and its premium rewards locked.
    [Fact]
    public void BuyingThePremiumBattlePassEndsUnpaidAndThePassStaysFree()
    {
        StartWithShop();
        OpenChallenges();
        var panel = Object.FindObjectOfType<ChallengesPanelHandler>();
        GameScenes.Tap(panel.BuyButton.GetComponent<Button>());
        GameScenes.Frame();
        var popup = panel.BuyBattlePassPopupHandlerRef;
        Assert.True(popup.isActiveAndEnabled);
        var wallet = Wallet();
        PurchaseFailureReason? failure = null;
        popup.ActivePurchaser.OnPurchaseFailed.AddListener((p, reason) => failure = reason);

        GameScenes.Tap(popup.ActivePurchaser.GetComponent<Button>());
        RunUntil(() => failure != null, 300, "the purchase's end");

        Assert.Equal(PurchaseFailureReason.PurchasingUnavailable, failure);
        Assert.False(GameData.Instance.GetBattlePassVip());
        Assert.Equal(wallet, Wallet());
        Assert.True(panel.BuyButton.activeSelf);
    }
    // The gem shop opened from the menu, with its first free chest slot.
    static FreeChest FirstFreeChestInTheGemShop()
    {
        OpenGemShop();
        return MenuStateManager.Instance.FreeChestsHandler.FreeChests[0];
    }

    // Jobs 16 and 25: a free chest (the server's small box) tapped with its ad loaded: the ad played, its coins and cards granted, the slot
    // replaced by a new chest counting down. Tapped again it stays shut, with no second ad, until the server's ad cooldown ends.
    [Fact]
    public void AFreeChestOpensForAWatchedAdWithItsRewardsAndStartsItsSlotAnew()
    {
        StartWithShop();
        FreeChest chest = FirstFreeChestInTheGemShop();
        FreeChestData slot = GameData.Instance.GetFreeChests()[0];
        int coins = GameData.Instance.getCoins(), tokens = TotalTokens();

        GameScenes.Tap(chest.GetComponent<Button>());
        OpenAndClose(chest.ChestOpeningPanel);

        Assert.Contains(Debug.Messages, m => m.message == "PlayAds FreeChest");
        Assert.Equal(coins + 100, GameData.Instance.getCoins());
        Assert.Equal(tokens + 5, TotalTokens());
        Assert.NotSame(slot, GameData.Instance.GetFreeChests()[0]);
        Assert.True(GameData.Instance.GetFreeChests()[0].GetRemainingTime() > 0);

        GameScenes.Tap(chest.GetComponent<Button>());
        for (int i = 0; i < 10; i++) GameScenes.Frame();
        Assert.Single(Debug.Messages, m => m.message == "PlayAds FreeChest");
        Assert.False(chest.ChestOpeningPanel.gameObject.activeSelf);
        GameServer.AdvanceClock(System.TimeSpan.FromHours(4));
        GameScenes.Tap(chest.GetComponent<Button>());
        OpenAndClose(chest.ChestOpeningPanel);
        Assert.Equal(2, Debug.Messages.Count(m => m.message == "PlayAds FreeChest"));
        Assert.Empty(EngineLoop.Exceptions);
    }
    // Job 16 rule: offline the ad network loses its ads, so the free chest stays shut: no ad ready, nothing granted, its slot kept.
    [Fact]
    public void AFreeChestStaysShutOffline()
    {
        StartWithShop();
        FreeChest chest = FirstFreeChestInTheGemShop();
        FreeChestData slot = GameData.Instance.GetFreeChests()[0];
        int coins = GameData.Instance.getCoins(), tokens = TotalTokens();

        try
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            GameScenes.Frame();
            GameScenes.Tap(chest.GetComponent<Button>());
            for (int i = 0; i < 10; i++) GameScenes.Frame();
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        Assert.Contains(Debug.Messages, m => m.type == LogType.Error && m.message == "Ads is not ready!");
        Assert.False(chest.ChestOpeningPanel.gameObject.activeSelf);
        Assert.Equal((coins, tokens), (GameData.Instance.getCoins(), TotalTokens()));
        Assert.Same(slot, GameData.Instance.GetFreeChests()[0]);
    }

    // A chest opening panel opened with a tap, its cards shown, closed with continue; the coins counted once it is closed.
    static void OpenAndClose(ChestOpeningPanelHandler panel)
    {
        RunUntil(() => panel.gameObject.activeSelf, 60, "the chest opening");
        GameScenes.Tap(panel.TapToOpen.GetComponent<Button>());
        RunUntil(() => panel.ContinueButton.activeSelf, 600, "the chest's cards");
        GameScenes.Tap(panel.ContinueButton.GetComponent<Button>());
        GameScenes.Frame();
        Assert.False(panel.gameObject.activeSelf);
    }

    // Job 16: the server gift of a chest (a small chest) and gems: the gems given, the chest opens in the lobby's chest panel;
    // closing it counts its coins.
    [Fact]
    public void AServerGiftsChestOpensAndClosesWithItsCoins()
    {
        GameServer.AddImage("gift", 64, 64);
        GameServer.AddActivity("Gift", System.TimeSpan.FromDays(1), "gift", new GameServer.Reward((int)DailyRewardType.Chest, 1, 1),
            new GameServer.Reward((int)DailyRewardType.Gem, 0, 20));
        StartToMainMenu();
        GiftNaviBar bar = GiftNaviBar.inst;
        RunUntil(() => bar.giftIcon.texture != null, what: "the gift icon");
        GameScenes.Tap(bar.giftBtn);
        int coins = GameData.Instance.getCoins(), gems = GameData.Instance.getGems(), tokens = TotalTokens();

        GameScenes.Tap(bar.giftPanel.getBtn);
        OpenAndClose(bar.chestOpeningPanelHandler);

        Assert.Equal("SMALL_CHEST", bar.chestOpeningPanelHandler.ChestsConfigs.Single().ChestName);
        Assert.Equal(gems + 20, GameData.Instance.getGems());
        Assert.Equal(coins + 100, GameData.Instance.getCoins());
        Assert.Equal(tokens + 5, TotalTokens());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 16: the galaxy map's chapter chest, claimed with three stars (at the next start): the first stars chest opens and closes with its
    // coins, and the next chest asks for nine stars; tapped short of them, it shows its contents (card rows, bonus coins).
    [Fact]
    public void TheChapterChestClaimedWithEnoughStarsOpensAndClosesAndTheNextNeedsMore()
    {
        StartToMainMenu();
        GameScenes.Frame();
        ProgressionTests.TutorialDone();
        for (int star = 0; star < 3; star++) GameData.Instance.setMissionStar(0, star);
        GameData.Instance.savePlayerData();
        GameScenes.Frame();
        StartTests.Restart();
        var map = Object.FindObjectOfType<GalaxyMapPanel>(true);
        MenuPanelsManager.inst.ChangeActivePanel(map.GetComponent<MenuPanel>());
        GameScenes.Frame();
        var chest = map.GetComponentInChildren<ChapterChestRewardUIHandler>();
        Assert.True(chest.ClaimNotification.activeSelf);
        int coins = GameData.Instance.getCoins();

        GameScenes.Tap(chest.GetComponent<Button>());
        OpenAndClose(GiftNaviBar.inst.chestOpeningPanelHandler);

        Assert.Equal(coins + 100, GameData.Instance.getCoins());
        Assert.Equal(1, GameData.Instance.GetClaimedCampaignChestsAmount());
        Assert.Equal("3/9", chest.StarsAmountText.text);
        Assert.False(chest.ClaimNotification.activeSelf);

        GameScenes.Tap(chest.GetComponent<Button>());
        ChestContentPopupHandler contents = GiftNaviBar.inst.chestContentPopupHandler;
        Assert.True(contents.ContentWrapperRef.activeInHierarchy);
        Assert.Equal(new[] { "60%", "30%", "10%" }, contents.SkillCards.Select(c => c.FrequencyTextRef.text));
        Assert.Equal("300", contents.BonusAmountTextRef.text);
        Assert.Equal(1, GameData.Instance.GetClaimedCampaignChestsAmount());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 16: the keys chest in the live events panel: a key of each kind opens it, spends them and raises its level.
    [Fact]
    public void TheKeysChestOpensForItsKeysAndRaisesItsLevel()
    {
        StartToMainMenu();
        GameScenes.Frame();
        foreach (GameCurrency kind in new[] { GameCurrency.KEYS_A, GameCurrency.KEYS_B, GameCurrency.KEYS_C }) GameData.Instance.addKeys(kind, 1, "test", false);
        MenuStateManager menu = MenuStateManager.Instance;
        GameScenes.Tap(menu.liveEventsButton.GetComponent<Button>());
        var chest = menu.liveEventsPanel.GetComponentInChildren<KeysChestRewardUIHandler>();
        RunUntil(() => chest.KeyAValueTextRef.text == "1/1", 60, "the chest's price");
        Assert.True(chest.ClaimNotification.activeSelf);

        GameScenes.Tap(chest.GetComponent<Button>());
        OpenAndClose(GiftNaviBar.inst.chestOpeningPanelHandler);

        Assert.Equal(new[] { 0, 0, 0 }, Keys());
        Assert.Equal(1, GameData.Instance.getLiveEventChestLevel());
        Assert.Equal("0/2", chest.KeyAValueTextRef.text);
    }

    // Job 23: the settings' redeem code panel: an unknown code is refused with the server's message; a known code grants
    // its products (two medium gem packs) as a redeemed purchase, closes the panel and shows the new gems in the top bar.
    [Fact]
    public void AKnownRedeemCodeGrantsItsProductsAndAnUnknownOneIsRefused()
    {
        GameServer.RedeemCodeEnabled = true;
        GameServer.AddCdKey("PIONEER", Prefix + "medium_hc", 2);
        StartWithShop();
        GameScenes.Tap(GameObject.Find("SettingButton").GetComponent<Button>());
        PlayerPanelHandler options = Object.FindObjectOfType<PlayerPanelHandler>();
        GameScenes.Tap(options.exchangeButton);
        ExchangePanel exchange = options.exchangePanel.GetComponent<ExchangePanel>();
        HoldGems(0);

        exchange.codeInput.text = "NOPE";
        GameScenes.Tap(exchange.exchangeBtn);
        RunUntil(() => exchange.tip.gameObject.activeSelf, 60, "the refusal");
        Assert.Equal(0, GameData.Instance.getGems());

        exchange.codeInput.text = "PIONEER";
        GameScenes.Tap(exchange.exchangeBtn);
        RunUntil(() => !exchange.gameObject.activeSelf, 60, "the redeemed code");

        Assert.Equal(1100, GameData.Instance.getGems());
        Assert.Equal("1100", TopNaviBar.inst.gem.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 16 rule: a chest's rewards are those of the last step whose player level is reached.
    [Theory]
    [InlineData(4, 15, 5)]
    [InlineData(5, 30, 10)]
    [InlineData(12, 60, 20)]
    public void AChestsRewardsFollowThePlayersLevel(int level, int coins, int tokens)
    {
        StartToMainMenu();
        GameData.Instance.setPlayerLevelDebug(level);
        var chest = Resources.Load<TokenCurrencyChest>("Config/Chests/FreeChest");

        Assert.Equal((coins, tokens), (chest.CoinsAmount, chest.TotalTokenAmount));
    }
    // Job 17: the shop tab's small chest: 20 gems spent, its coins and a card granted, the opened chest shown.
    [Fact]
    public void ASmallChestBoughtWithGemsGrantsItsCoinsAndACard()
    {
        StartWithShop();
        OpenShop();
        ShopPanel shop = Object.FindObjectOfType<ShopPanel>();
        HoldGems(25);
        int coins = GameData.Instance.getCoins(), tokens = AllCardTokens();

        GameScenes.Tap(GameObject.Find("ChestButton0").GetComponent<Button>());

        Assert.Equal("20", shop.prices[0].text);
        Assert.Equal(5, GameData.Instance.getGems());
        Assert.Equal(coins + 100, GameData.Instance.getCoins());
        Assert.InRange(AllCardTokens() - tokens, 1, 3);
        Assert.True(shop.openChestPanel.gameObject.activeSelf);
    }

    // Job 17 rule: each card of a chest is rolled on its own, so a chest bought at once can hold a skill's and a character's cards.
    [Fact]
    public void AChestsCardsAreRolledEachOnItsOwn()
    {
        StartWithShop();
        OpenShop();
        int Tokens(System.Type kind) => System.Enum.GetNames(kind).Sum(GameData.Instance.getTokenCount);
        bool mixed = false;
        for (int chest = 0; chest < 20 && !mixed; chest++)
        {
            HoldGems(1000);
            int skills = Tokens(typeof(SkillType)), characters = Tokens(typeof(CharacterType));
            GameScenes.Tap(GameObject.Find("ChestButton1").GetComponent<Button>());
            mixed = Tokens(typeof(SkillType)) > skills && Tokens(typeof(CharacterType)) > characters;
        }

        Assert.True(mixed);
    }

    // Job 17 rule: a chest costing more gems than held: nothing spent or granted, the shortage tip shown.
    [Fact]
    public void AChestCostingMoreGemsThanHeldIsRefused()
    {
        StartWithShop();
        OpenShop();
        ShopPanel shop = Object.FindObjectOfType<ShopPanel>();
        HoldGems(40);
        int coins = GameData.Instance.getCoins();

        GameScenes.Tap(GameObject.Find("ChestButton1").GetComponent<Button>());

        Assert.Equal((40, coins), (GameData.Instance.getGems(), GameData.Instance.getCoins()));
        Assert.False(shop.openChestPanel.gameObject.activeSelf);
        Assert.True(shop.notEnoughTip.gameObject.activeSelf);
    }

    // Job 17: a daily card bought with coins: its price spent, its cards granted.
    [Fact]
    public void ADailyCardBoughtWithCoinsGrantsItsCards()
    {
        StartWithShop();
        OpenShop();
        ShopItemCard card = Object.FindObjectOfType<ShopPanel>().dailyCards[0];
        DailyReward offered = card.reward;
        string id = offered.IsWeapon() ? offered.weapon.ToString() : offered.skill.ToString();
        GameData.Instance.addCoins(2000, "test");
        int coins = GameData.Instance.getCoins(), tokens = GameData.Instance.getTokenCount(id), cost = offered.cost, count = offered.count;
        Assert.Equal(cost.ToString(), card.price.text);

        GameScenes.Tap(card.btn);

        Assert.Equal(coins - cost, GameData.Instance.getCoins());
        Assert.Equal(tokens + count, GameData.Instance.getTokenCount(id));
    }
    // Job 19: the subscription tile reads the store and offers the purchase; buying it ends unpaid and the tile still offers it.
    [Fact]
    public void TheSubscriptionTileOffersThePurchaseWhichEndsUnpaid()
    {
        StartWithShop();
        MenuStateManager.Instance.OpenShop(GameCurrency.GEMS);
        var tile = Object.FindObjectOfType<SubscriptionTileHandler>();
        ShopPurchaser purchaser = tile.GetComponentInChildren<ShopPurchaser>();
        CanvasGroup offer = purchaser.GetComponent<CanvasGroup>();
        RunUntil(() => offer.alpha == 1f && offer.interactable, 120, "the purchase offered");
        var wallet = Wallet();
        PurchaseFailureReason? failure = null;
        purchaser.OnPurchaseFailed.AddListener((p, reason) => failure = reason);

        GameScenes.Tap(purchaser.GetComponent<Button>());
        RunUntil(() => failure != null, 300, "the purchase's end");
        GameScenes.Frame();

        Assert.Equal(Prefix + "subscription_vip_m", purchaser.ProductID);
        Assert.Equal(PurchaseFailureReason.PurchasingUnavailable, failure);
        Assert.True(offer.interactable && tile.PurchaseButton.interactable);
        Assert.Equal(wallet, Wallet());
    }
}
