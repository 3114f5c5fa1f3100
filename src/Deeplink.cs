/*
 * Interprets deeplink strings as semicolon-separated commands, each a keyword followed by
 * space-separated arguments. The commands grant currency, XP, tokens, characters and chests,
 * switch main menu panels or open web links. execute either applies the commands at once or, when
 * the string contains a bundle keyword, stores the bundle's coin and gem prices and in-app product
 * ID in static fields and defers them. LateUpdate then runs the bundle over the following frames,
 * spending the prices and either starting a store purchase or applying the commands directly.
 * generateShopItemsFromDeeplink turns the same string into ShopItem records for that purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;

public class Deeplink : MonoBehaviour
{

    #region Members

    #region Main Menu Panels
    public MenuPanelsManager panelsManager;
    public MenuNavigationBar navigationBar;
    public MenuPanel campaignPanel;
    public NavigationButton campaignButton;
    public MenuPanel gearPanel;
    public NavigationButton gearButton;
    public MenuPanel shopPanel;
    public NavigationButton shopButton;
    public MenuPanel charactersPanel;
    public NavigationButton charactersButton;
    public MenuPanel liveEventsPanel;
    public NavigationButton liveEventsButton;
    public MenuPanel galaxyMapPanel;
    public NavigationButton galaxyMapButton;
    #endregion

    public ContentUnlockedPanelHandler contentUnlockedPanelHandler;

    private static Deeplink _instance;
    /// <summary>
    /// Unity's bool check returns null once the instance has been destroyed, instead of a dead
    /// reference.
    /// </summary>
    public static Deeplink Instance
    {
        get
        {
            if (_instance)
            {
                return _instance;
            }

            return null;
        }
    }

    #region Bundle processing helpers
    /// <summary>
    /// Bundle state is static, so it persists across scene loads and Deeplink instances; execute
    /// resets the prices and _isBundle only on a non-bundle call.
    /// </summary>
    private static bool _isBundle;
    private static string _bundleDeeplink;
    private static int _bundlePriceCoins;
    private static int _bundlePriceGems;
    private static string _bundleIAP;
    private static string _lastBundleIAP;
    /// <summary>
    /// Set at the end of a first-pass execute that found a bundle keyword, and consumed by
    /// LateUpdate.
    /// </summary>
    private static bool _executeBundle;

    public List<ShopItem> DeepLinkShopItems
    {
        get
        {
            return deepLinkShopItems;
        }
    }

    ShopPurchaser shopPurchaser;

    /// <summary>
    /// Non-null only while a bundle's store purchase is in progress; PurchaseComplete clears it.
    /// </summary>
    List<ShopItem> deepLinkShopItems;

    static bool purchaserRegistered = false;
    #endregion

    #endregion

    #region Methods

    #region Main methods

    private void Awake()
    {
        // The first instance wins, and any later one destroys its whole GameObject.
        if (!_instance)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void LateUpdate()
    {
        if (!purchaserRegistered && ShopManager.Instance != null)
        {
            purchaserRegistered = true;
        }

        // When an IAP is set, bundle execution spans at least two frames. This frame hands the
        // product ID to the purchaser and returns with _executeBundle still true; the next frame
        // charges the prices and starts the purchase.
        if (_executeBundle)
        {
            if (!String.IsNullOrEmpty(_bundleIAP))
            {
                shopPurchaser = ShopManager.Instance.GetComponent<ShopPurchaser>();
                shopPurchaser.ChangeProductID(_bundleIAP);
                shopPurchaser.GenerateListOfProducts();
                _lastBundleIAP = _bundleIAP;
                _bundleIAP = null;
                return;
            }

            _executeBundle = false;
            // Coins and gems are charged here, before any store purchase starts; if either balance
            // is short, _executeBundle is already false and nothing more happens for this bundle.
            if (GameData.Instance.getCoins() >= _bundlePriceCoins && GameData.Instance.getGems() >= _bundlePriceGems)
            {
                GameData.Instance.spendCoins(_bundlePriceCoins);
                GameData.Instance.spendGems(_bundlePriceGems);

                if (_lastBundleIAP != null)
                {
                    ShopManager.Instance.IsPurchase = false;
                    ShopManager.Instance.IsDeeplinkPurchase = true;
                    // The shop items describe the bundle contents for the purchase flow, which
                    // calls PurchaseComplete on success.
                    deepLinkShopItems = generateShopItemsFromDeeplink(_bundleDeeplink);

                    shopPurchaser.BuyProductID(_lastBundleIAP);
                    _lastBundleIAP = null;
                    return;
                }

                // Without an IAP the bundle is applied immediately with executeBundle true, which
                // skips the bundle bookkeeping.
                execute(_bundleDeeplink, true);
            }

        }
    }

    public void PurchaseComplete(Product product)
    {
        // Applies the stored bundle commands, then clears the purchase state so the next bundle
        // starts fresh.
        execute(_bundleDeeplink, true);
        ShopManager.Instance.IsDeeplinkPurchase = false;
        deepLinkShopItems = null;
        shopPurchaser.ResetPurchaser();
        shopPurchaser = null;
    }

    #endregion

    #region Tags execution
    private void changeMenuPanel(MenuPanel menuPanel, NavigationButton navigationButton)
    {
        panelsManager.ChangeActivePanel(menuPanel);
        if (navigationButton)
        {
            navigationBar.ChangeActiveButton(navigationButton);
        }
    }

    private void openURL(string link)
    {
        string newLink = "";
        string secondLink = "";

        if (link.StartsWith("fb://"))
        {
            newLink = link;
            secondLink = link.Replace("fb://profile?id=", "https://facebook.com/").Replace("fb://", "https://facebook.com/");
        }
        else
        {
            if (link.Contains("facebook.com/"))
            {
                secondLink = link;
                var part = link.Contains("www.facebook.com/")
                    ? @"www.facebook.com/"
                    : @"facebook.com/";
                newLink = "fb://" + link.Replace(part, @"profile?id=").Replace("https://", "").Replace("http://", "");
            }
        }

        newLink = newLink.TrimEnd('/');

        // newLink is empty only when secondLink is too, so this branch is taken exactly for
        // Facebook links.
        if (newLink != "" || secondLink != "")
        {
            var startTime = Time.timeSinceLevelLoad;
            Application.OpenURL(newLink);

            if (Time.timeSinceLevelLoad - startTime <= 1.0f)
            {
                Application.OpenURL(secondLink);
            }
        }
        else
        {
            Application.OpenURL(link);
        }
    }

    /// <summary>
    /// Builds one ShopItem per recognised add* element; keyword-only elements such as bundle, the
    /// prices, iap and menu commands produce no item. Each item starts with zero coins and gems,
    /// and the Encrypted fields are kept in step with the plain amounts.
    /// </summary>
    private List<ShopItem> generateShopItemsFromDeeplink(string deeplink)
    {
        List<ShopItem> temp = new List<ShopItem>();

        string[] elements = deeplink.Split(';');

        for (int i = 0; i < elements.Length; i++)
        {
            ShopItem tempItem = ScriptableObject.CreateInstance(typeof(ShopItem)) as ShopItem;
            tempItem.GemsAmount = 0;
            tempItem.CoinsAmount = 0;
            tempItem.GemsAmountEncrypted = tempItem.GemsAmount;
            tempItem.CoinsAmountEncrypted = tempItem.CoinsAmount;
            
            var elementToProcess = elements[i].Trim();
            string[] args = elementToProcess.Split(' ');

            for (int j = 0; j < args.Length; j++)
            {
                args[j] = args[j].Trim();
            }

            int intArg1 = 0;
            if (args.Length > 1)
            {
                // TryParse leaves intArg1 at 0 when the argument is not a number.
                Int32.TryParse(args[1], out intArg1);
            }

            if (args[0].Length > 0)
            {
                switch (args[0].ToLower())
            {
                case "bundle": break;
                case "coinsprice": break;
                case "gemsprice": break;
                case "iap": break;

                case "menushop": break;
                case "menugear": break;
                case "menuliveevents": break;
                    
                case "addcoins":
                    tempItem.Name = "DEEPLINK_OFFER_COINS_" + intArg1;
                    tempItem.PurchaseSource = "Deeplink";
                    tempItem.CoinsAmount = intArg1;
                    tempItem.CoinsAmountEncrypted = tempItem.CoinsAmount;
                    temp.Add(tempItem);
                    break;

                case "addchest":
                    // addchest also registers the found chest with the chest opening panel, just
                    // as execute does.
                    tempItem.Name = "DEEPLINK_OFFER_CHEST_" + args[1].ToUpper();
                    tempItem.PurchaseSource = "Deeplink";
                    tempItem.Chest = ShopManager.Instance.Chests.Find(x => x.ChestName.ToUpper().Equals(args[1].ToUpper()));
                    if (tempItem.Chest != null)
                    {
                        ShopManager.Instance.ChestOpeningPanel.ChestsConfigs.Add(tempItem.Chest);
                    }
                    temp.Add(tempItem);
                    break;

                case "addgems":
                    tempItem.Name = "DEEPLINK_OFFER_GEMS_" + intArg1;
                    tempItem.PurchaseSource = "Deeplink";
                    tempItem.GemsAmount = intArg1;
                    tempItem.GemsAmountEncrypted = tempItem.GemsAmount;
                    temp.Add(tempItem);
                    break;

                // addxp calls GameData.addXp while the item is built; the item itself carries only
                // the name and source.
                case "addxp":
                    tempItem.Name = "DEEPLINK_OFFER_XP_" + intArg1;
                    tempItem.PurchaseSource = "Deeplink";
                    GameData.Instance.addXp(intArg1);
                    temp.Add(tempItem);
                    break;

                // The count defaults to 1. For example, "addtoken fire 3" yields the name
                // DEEPLINK_OFFER_TOKENS_FIRE_3 and three FIRE entries in Tokens.
                case "addtoken": {
                    tempItem.Tokens = new List<string>();
                    if (args.Length > 2)
                    {
                        Int32.TryParse(args[2], out intArg1);
                    }
                    else
                    {
                        intArg1 = 1;
                    }
                    tempItem.Name = "DEEPLINK_OFFER_TOKENS_" + args[1].ToUpper() + "_" + intArg1;
                    tempItem.PurchaseSource = "Deeplink";
                    for (int m = 0; m < intArg1; m++)
                    {
                        tempItem.Tokens.Add(args[1].ToUpper());
                    }
                    temp.Add(tempItem);
                    break;
                }

                // Needs both a name and a count; the skill card is stored as the upper-cased name,
                // a space and the raw count text.
                case "addskills": {
                    tempItem.SkillCards = new List<string>();
                    Int32.TryParse(args[2], out intArg1);
                    tempItem.Name = "DEEPLINK_OFFER_SKILL_" + args[1].ToUpper() + "_" + intArg1;
                    tempItem.PurchaseSource = "Deeplink";
                    tempItem.SkillCards.Add(args[1].ToUpper() + " " + args[2]);
                    temp.Add(tempItem);
                    break;
                }

                case "addcharacter":
                    tempItem.CharacterIds = new List<CharacterIds>();
                    tempItem.Name = "DEEPLINK_OFFER_" + args[1].ToUpper();
                    tempItem.PurchaseSource = "Deeplink";
                    // Enum.Parse throws if CHARACTER_ plus the upper-cased name is not a
                    // CharacterIds member.
                    tempItem.CharacterIds.Add((CharacterIds)Enum.Parse(typeof(CharacterIds), "CHARACTER_" + args[1].ToUpper()));
                    temp.Add(tempItem);
                    break;
                }
            }
        }

        return temp;
    }
    #endregion

    /// <summary>
    /// With executeBundle false the string is scanned for bundle keywords, and elements are applied
    /// while no bundle keyword has yet been seen. With executeBundle true every element is applied
    /// and the bundle state is left as it is.
    /// </summary>
    public void execute(string deeplink, bool executeBundle = false)
    {         
        if (ShopManager.Instance != null && ShopManager.Instance.ChestOpeningPanel != null)
        {
            // Chests collected by this call start from an empty list; addchest fills it, and the
            // panel is shown at the end when the list is not empty.
            ShopManager.Instance.ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>();
        }
        else
        {
            Debug.LogError("Deeplink::execute() error[code 1]: ShopManager is null, or one of its members, assignment failed.");
        }

        if (String.IsNullOrEmpty(deeplink))
        {
            return;
        }

        string[] elements = deeplink.Split(';');

        // Only a fresh, non-bundle call clears the previous bundle's prices.
        if (!executeBundle)
        {
            _isBundle = false;
            _bundlePriceCoins = 0;
            _bundlePriceGems = 0;
        }

        for (int i = 0; i < elements.Length; i++)
        {
            var elementToProcess = elements[i].Trim();

            string[] args = elementToProcess.Split(' ');

            for (int j = 0; j < args.Length; j++)
            {
                args[j] = args[j].Trim();
            }

            int intArg1 = 0;
            if (args.Length > 1)
            {
                Int32.TryParse(args[1], out intArg1);
            }

            string arg1 = null;
            if (args.Length > 1 && !String.IsNullOrEmpty(args[1]))
            {
                arg1 = args[1].Trim();
            }


            // _isBundle is set as elements are read, so elements before the bundle keyword are
            // applied on this pass while that keyword and later elements are deferred. Example:
            // "bundle;gemsprice 50;addgems 500" stores a 50-gem price and defers the gems.
            if (!executeBundle)
            {
                switch (args[0].ToLower())
                {
                    case "bundle":
                        _isBundle = true;
                        _bundleDeeplink = deeplink;
                        break;
                    case "coinsprice":
                        _bundlePriceCoins = intArg1;
                        break;
                    case "gemsprice":
                        _bundlePriceGems = intArg1;
                        break;
                    case "iap":
                        _bundleIAP = arg1;
                        break;
                }
            }

            if (executeBundle || !_isBundle)
            {

                // An empty keyword, for example from a trailing semicolon, is skipped.
                if (args[0].Length > 0)
                {
                    switch (args[0].ToLower())
                    {

                    // Bundle keywords are bookkeeping only and do nothing when applied.
                    case "bundle": break;
                    case "coinsprice": break;
                    case "gemsprice": break;
                    case "iap": break;
                   
                    case "addcoins":
                            GameData.Instance.addCoins(intArg1, "Deeplink");
                        break;
                    case "addchest":
                            {
                                var chest = ShopManager.Instance.Chests.Find(x => x.ChestName.ToUpper().Equals(args[1].ToUpper()));
                                if (chest != null)
                                {
                                    ShopManager.Instance.ChestOpeningPanel.ChestsConfigs.Add(chest);
                                }
                                break;
                            }
                    case "addgems":
                            GameData.Instance.addGems(intArg1, "Deeplink");
                        break;
                    case "addxp":
                            GameData.Instance.addXp(intArg1);
                        break;
                    case "menucampaign":
                            changeMenuPanel(campaignPanel, campaignButton);
                        break;
                    case "menushop":
                            changeMenuPanel(shopPanel, shopButton);
                        break;
                    case "menugear":
                            // The optional second argument sets which skill the gear panel shows
                            // when it opens.
                            if (args.Length > 1)
                            {
                                gearPanel.GetComponent<SkillsPanelHandler>().SkillIdToShow = args[1];
                            }
                            changeMenuPanel(gearPanel, gearButton);
                        break; 
                    case "menucharacters":
                            if (args.Length > 1)
                            {
                                charactersPanel.GetComponent<SkillsPanelHandler>().SkillIdToShow = args[1];
                            }
                            changeMenuPanel(charactersPanel, charactersButton);
                        break;
                    case "menuliveevents":
                            changeMenuPanel(liveEventsPanel, liveEventsButton);
                        break;
                    case "addtoken":
                            // "addtoken NAME" adds one token and "addtoken NAME N" adds N; a skill
                            // status event is sent either way.
                            if (args.Length > 2)
                            {
                                Int32.TryParse(args[2], out intArg1);
                                GameData.Instance.addTokens(args[1].ToUpper(), intArg1);
                            }
                            else if (args.Length > 1)
                            {
                                GameData.Instance.addTokens(args[1].ToUpper(), 1);
                            }
                            GameData.Instance.SendSkillStatusEvent();
                        break;

                    // Marks the character both as bought and as bought before unlock, then saves.
                    case "addcharacter":
                            if (args.Length > 1)
                            {
                                GameData.Instance.AddBoughtSkillId("CHARACTER_" + args[1].ToUpper());
                                GameData.Instance.AddBoughtBeforeUnlockSkillId("CHARACTER_" + args[1].ToUpper());
                                GameData.Instance.savePlayerData(true);
                            }
                        break;

                    default:
                            // Any other element containing :// is treated as a link and passed to
                            // openURL whole, including anything after a space.
                            if (elementToProcess.Contains("://"))
                            {
                                openURL(elementToProcess);
                            }
                        break;
                    }
                }
            }
        }

        // Shows the chest opening panel only when this call collected at least one chest.
        if (ShopManager.Instance != null && ShopManager.Instance.ChestOpeningPanel != null && ShopManager.Instance.ChestOpeningPanel.ChestsConfigs != null)
        {
            if (ShopManager.Instance.ChestOpeningPanel.ChestsConfigs.Count > 0)
            {
                if (ShopManager.Instance.ChestOpeningPanel.gameObject != null)
                {
                    ShopManager.Instance.ChestOpeningPanel.gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogError("Deeplink::execute() error[code 3]: ShopManager is null, or one of its members, assignment failed.");
                }
            }
        }
        else
        {
            Debug.LogError("Deeplink::execute() error[code 2]: ShopManager is null, or one of its members, assignment failed.");
        }

        GameData.Instance.savePlayerData(true);
        // Only a first-pass call that met a bundle keyword schedules LateUpdate; the deferred call
        // itself never reschedules.
        _executeBundle = _isBundle && !executeBundle;
    }
    #endregion
}
