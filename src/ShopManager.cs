/*
 * Runs in-app purchasing through Unity IAP as one persistent object. It builds the store
 * configuration from the default product catalog, answers the store's callbacks, and maps each
 * purchased product id suffix to the ShopItems that get assigned to the player's account.
 * ProcessPurchase handles each transaction: it resolves the pending offer through
 * GeneratePotencialPurchaseOffer, then processes it at once in the editor or starts a verification
 * coroutine elsewhere. ProcessPurchaseInternal picks a branch from the IsPurchase, IsRestore and
 * IsDeeplinkPurchase flags, which callers set before a purchase starts; it raises events, clears
 * the pending offer and schedules a delayed profile save. Prices are turned into dollars through
 * the medium_hc pack, and only one shop popup is open at a time.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class ShopManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Both prefixes are the same string, so every store sees the same ids. Everywhere below, a
    /// full id is prefix plus suffix, and a suffix is recovered by removing the prefix with
    /// Replace.
    /// </summary>
    private const string APPLE_ID_PREFIX = "com.zalvito.modernpioneer.";
    private const string GOOGLE_ID_PREFIX = "com.zalvito.modernpioneer.";
    
    /// <summary>
    /// Stays null until OnInitialized runs. GetProduct checks for this, but
    /// InitiatePurchaseOnShopManager, UpdateSubscriptionInformation and the ConfirmPendingPurchase
    /// calls use it directly, so they need the store to have reported ready.
    /// </summary>
    private IStoreController storeController;
    private IExtensionProvider storeExtensionProvider;

    [Header("Settings")]
    [Space(2f)]
    [SerializeField] private string[] sceneAssignedToTheShop;
    /// <summary>
    /// Reference pack for currency conversion: its value in cents, divided by its localized store
    /// price, gives the local-to-dollar rate.
    /// </summary>
    public ShopItem MediumHCPack;

    [Header("Chests")]
    public List<TokenCurrencyChest> Chests;
    public ChestOpeningPanelHandler ChestOpeningPanel;

    public static ShopManager Instance { get { return instance; } }

    /// <summary>
    /// Set by the first Awake that survives its checks. Every later copy destroys itself, so this
    /// stays the single live manager across scene loads.
    /// </summary>
    private static ShopManager instance;

    /// <summary>
    /// Callers set this before starting a purchase. ProcessPurchaseInternal and OnPurchaseFailed
    /// clear it, and while it is true a restored non-consumable is handled as a normal purchase
    /// rather than a restore.
    /// </summary>
    private bool isPurchase = false;
    public bool IsPurchase
    {
        get { return isPurchase; }
        set { isPurchase = value; }
    }

    /// <summary>
    /// Forwarded to ProcessPurchaseInternal and to the verification coroutine as their "restored"
    /// flag.
    /// </summary>
    private bool isRestore = false;
    public bool IsRestore
    {
        get { return isRestore; }
        set { isRestore = value; }
    }

    /// <summary>
    /// When true, GeneratePotencialPurchaseOffer takes its items from Deeplink, and
    /// ProcessPurchaseInternal treats the transaction as a normal purchase. Nothing in this class
    /// resets it.
    /// </summary>
    private bool isDeeplinkPurchase = false;
    public bool IsDeeplinkPurchase
    {
        get { return isDeeplinkPurchase; }
        set { isDeeplinkPurchase = value; }
    }

    private bool isFakePurchase = false;
    public bool IsFakePurchase
    {
        get { return isFakePurchase; }
        set { isFakePurchase = value; }
    }

    /// <summary>
    /// Keeps the restore notification to one showing while several products are restored in a row.
    /// ClosePopup sets it back to false.
    /// </summary>
    private bool isRestorePopupVisible = false;
    public event Action InitializationCompleted;
    public event Action ProductCatalogCompleted;
    /// <summary>
    /// Whether this has subscribers changes ProcessPurchaseInternal: the ShopPurchaser component is
    /// configured only when nothing is subscribed.
    /// </summary>
    public event Action<Product> PurchaseCompleted;
    public event Action<Product, PurchaseFailureReason> PurchaseFaild;
    public event Action VerifiedPurchase;

    private bool showNativePopup;

    

    /// <summary>
    /// Static, so it is shared by all instances. It makes sure only one SaveShopDataToProfile
    /// coroutine is waiting at a time, so purchases handled within its one-second wait share a
    /// single save.
    /// </summary>
    private static bool saveDataToProfile = false;
    /// <summary>
    /// Supplies the coroutine that verifies a purchase when not running in the editor.
    /// ProcessPurchase uses it without a null check.
    /// </summary>
    protected ShopVerificationOnSWIM VerificationOnSWIM;

    private ProductCatalog catalog;
    /// <summary>
    /// The arguments of the last transaction passed to ProcessPurchaseInternal.
    /// GenerateShopPurchaser and the PurchaseCompleted calls read the purchased product from here,
    /// so SetPurchaseArgs must run first.
    /// </summary>
    private PurchaseEventArgs purchseEventArgs;
    /// <summary>
    /// The popup currently open, if any. Every Show method returns early while it is non-null, and
    /// ClosePopup clears it.
    /// </summary>
    private PopupHandler popupHandler;
    public PopupHandler popupHandlerRef;

    /// <summary>
    /// The offer the current transaction is credited against. It is built by
    /// GeneratePotencialPurchaseOffer and cleared by ResetPotencialPurchaseOffer after each
    /// outcome.
    /// </summary>
    private PotentialPurchaseOffer potentialPurchaseOffer;

    private HashSet<ProductDefinition> listOfProductsToRefreshe = new HashSet<ProductDefinition>();

    private ShopPurchaser recentlyUsedPurchaser;
    /// <summary>
    /// Filled by UpdateSubscriptionInformation and returned by GetSubscriptionInfo. It stays null
    /// when the store has no subscription product.
    /// </summary>
    private SubscriptionInfo info;

    /// <summary>
    /// Destroys itself when the first-gameplay tutorial is not done yet or another instance already
    /// exists. The shop therefore only comes up once the tutorial has finished, and it then lives
    /// across scene loads.
    /// </summary>
    protected virtual void Awake()
    {
        if (GameData.Instance.tutorialFirstGameplayCompleted == false || instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;

        DontDestroyOnLoad(this.gameObject);

        if (!IsInitialized())
        {
            Initialize();
        }
    }

    private void Start()
    {
        // This decides whether the popups below use the platform's native dialog or an
        // instantiated PopupHandler. ClosePopup releases popupHandler whenever one exists.
        showNativePopup = SWRVE.GetResourceAttribute<bool>("InternetConnectionPopup", "ShowNativePopup");
    }

    /// <summary>
    /// Still returns at once if Initialize has already run, because Initialize checks the same
    /// flag.
    /// </summary>
    public void ForceShopInitialize()
    {
        Initialize();
    }

    protected virtual void Initialize()
    {
        if (IsInitialized())
        {
            return;
        }

        // One ShopPurchaser component is added and then reused; GenerateShopPurchaser later finds
        // it with GetComponent.
        if (recentlyUsedPurchaser == null)
        {
            recentlyUsedPurchaser = gameObject.AddComponent<ShopPurchaser>();
        }

        catalog = ProductCatalog.LoadDefaultCatalog();
        StandardPurchasingModule module = StandardPurchasingModule.Instance();

        // Only affects Unity's fake store, which answers purchases in the editor.
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

        // Catalog ids are re-prefixed before they are registered. Stripping any existing prefix
        // first means an id that already carries it is not prefixed twice. For example,
        // "medium_hc" and "com.zalvito.modernpioneer.medium_hc" both end up as the second form.
        foreach (var item in catalog.allProducts)
        {
            string idPart = item.id.Replace(GetProductIdPrefix(), "");
            item.id = GetProductIdPrefix() + idPart;
            builder.AddProduct(item.id, item.type);
        }

        // Initialization finishes asynchronously: the store later calls OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);
        UpdateSubscriptionInformation();

        // isInitialized is set here whether or not the store has reported OnInitialized yet. Until
        // it does, storeController stays null, GetProduct returns null, and prices fall back to 0
        // or the "BUY_BUTTON" text.
        isInitialized = true;
        if (InitializationCompleted != null)
        {
            InitializationCompleted();
        }
    }

    private bool isInitialized;

    public bool IsInitialized()
    {
        return isInitialized;
    }

    /// <summary>
    /// When the app comes back to the foreground, initialization is attempted again if it never
    /// ran.
    /// </summary>
    protected virtual void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (!IsInitialized())
            {
                Initialize();
            }
        }
    }

    /// <summary>
    /// Static, so it works before any instance exists. It reads the current store each call, but
    /// both branches return the same prefix.
    /// </summary>
    public static string GetProductIdPrefix()
    {
        var store = Utils.GetCurrentAppStore();

        if (store == AppStore.AppleAppStore)
        {
            return APPLE_ID_PREFIX;
        }
        else
        {
            return GOOGLE_ID_PREFIX;
        }
    }

    private void SetPurchaseArgs(PurchaseEventArgs currentArgs)
    {
        purchseEventArgs = currentArgs;
    }

    public PurchaseEventArgs GetPurchaseArgs()
    {
        return purchseEventArgs;
    }

    /// <summary>
    /// Needs SetPurchaseArgs to have run first. It configures the ShopPurchaser that Initialize
    /// added, using the id and type of the purchased product.
    /// </summary>
    private void GenerateShopPurchaser()
    {
        ShopPurchaser shopPurchaser = GetComponent<ShopPurchaser>();
        shopPurchaser.IsPurchaserReady = true;
        shopPurchaser.ChangeProductID(GetPurchaseArgs().purchasedProduct.definition.id);
        shopPurchaser.GenerateListOfProducts();
        shopPurchaser.TypeOfProduct = GetPurchaseArgs().purchasedProduct.definition.type;
    }

    private void DebugShopInfo()
    {
        DebugConversionRate();
        DebugAveragePurchaseCost();
        DebugListVerifiedPurchases();
    }

    private void DebugAveragePurchaseCost()
    {
    }

    private void DebugListVerifiedPurchases()
    {
        StringBuilder strBuilder = new StringBuilder();

        List<string> purchases = GameData.Instance.GetVerifiedPurchasesIds();
        strBuilder.AppendLine("Verified purchases: ");
        for (int i = 0; i < purchases.Count; i++)
        {
            strBuilder.AppendLine(GetProductIdPrefix() + purchases[i]);
        }
    }

    private void DebugConversionRate()
    {
    }

    private void DebugListShopOffers()
    {
        StringBuilder strBuilder = new StringBuilder();

        foreach (var offer in storeController.products.all)
        {
            ProductMetadata md = offer.metadata;
            strBuilder.AppendLine(String.Format("{0}: {1}", md.localizedTitle, md.localizedPriceString));
        }
    }

    /// <summary>
    /// Picks a product suffix by graphics quality. This only applies when the offer is marked
    /// quality-scaled, both remote attribute names are set, and the remote flag (false when
    /// missing) is true. For suffix "pack": quality 0 gives "pack_1", quality 2 gives "pack_2", and
    /// any other quality gives "pack" unchanged.
    /// </summary>
    public string GetScaledOfferProductIdSuffix(ShopOffer offer)
    {
        string idSuffix = offer.TransactionIdSuffix;

        bool isSwrveQualityScalingEnabled = false;
        if (offer.isQualityScaled && offer.QualityScaleEnabledSwrveResourceName != null && offer.QualityScaleEnabledSwrveAttributeName != null)
        {
            isSwrveQualityScalingEnabled = SWRVE.GetResourceAttribute<bool>(offer.QualityScaleEnabledSwrveResourceName, offer.QualityScaleEnabledSwrveAttributeName, false);
        }

        if (isSwrveQualityScalingEnabled)
        {
            int qualitySuffixNumber = 0;
            int qualitySetting = QualityManager.GetQualitySettings();

            switch (qualitySetting)
            {
                case 0:
                    qualitySuffixNumber = 1;
                    break;
                case 2:
                    qualitySuffixNumber = 2;
                    break;
                default:
                    break;
            }

            if (offer.isQualityScaled && qualitySuffixNumber > 0)
            {
                return idSuffix + "_" + qualitySuffixNumber;
            }
        }

        return idSuffix;
    }

    /// <summary>
    /// Returns the store's formatted price, or the localized BUY_BUTTON text when the product is
    /// unknown or the store is not ready. The purchaser argument is not read.
    /// </summary>
    public string GetLocalizedPriceString(string productIdSuffix, ShopPurchaser activePurchaser)
    {
        Product product = GetProduct(GetProductIdPrefix() + productIdSuffix);
        if (product != null)
        {
            string priceString = product.metadata.localizedPriceString;
            return priceString;
        }
        else
        {
            return Localizer.text("BUY_BUTTON");
        }
    }

    /// <summary>
    /// Returns 0 when the product cannot be found, and that 0 flows into the dollar conversions
    /// below.
    /// </summary>
    public float GetProductLocalizedPrice(string productIdSuffix)
    {
        Product product = GetProduct(GetProductIdPrefix() + productIdSuffix);
        if (product != null)
        {
            return (float)product.metadata.localizedPrice;
        }
        else
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Averages the dollar prices of the five most recent verified purchases, and non-paying users
    /// get 0. For example, with seven prices [1,2,3,4,5,6,7], RemoveRange drops the first two and
    /// the result is 5. It relies on a paying user having at least one recorded price, because
    /// Enumerable.Average throws on an empty list.
    /// </summary>
    public float GetAverageDollarPurchaseCost()
    {
        float purchaseCost = 0.0f;
        if (GameData.Instance.IsPayingUser() == true)
        {
            List<float> lastFiveVerifiedPurchasesDollarsPrices = new List<float>(GameData.Instance.GetVerifiedPurchasesDollarsPrices());
            if (lastFiveVerifiedPurchasesDollarsPrices.Count > 5)
            {
                lastFiveVerifiedPurchasesDollarsPrices.RemoveRange(0, lastFiveVerifiedPurchasesDollarsPrices.Count - 5);
            }
            purchaseCost = lastFiveVerifiedPurchasesDollarsPrices.Average();
        }

        return purchaseCost;
    }

    /// <summary>
    /// Dollars per unit of local currency. For example, if the pack is worth 499 cents and costs
    /// 4.49 locally, the rate is 4.99 / 4.49, about 1.11. Before the store is ready the local price
    /// is 0, and float division then yields infinity.
    /// </summary>
    public float GetLocalCurrencyToDollarConversionRate()
    {
        float productLocalizedPrice = GetProductLocalizedPrice("medium_hc");
        float rate = MediumHCPack.GetItemValueInCents() / 100.0f / productLocalizedPrice;
        return rate;
    }

    /// <summary>
    /// Strips the prefix if present and multiplies the local price by the rate. For example, a
    /// product costing 9.00 locally at a rate of 1.11 gives about 9.99 dollars.
    /// </summary>
    public float GetProductDollarPrice(string productId)
    {
        string productIdSuffix = productId.Replace(GetProductIdPrefix(), "");
        return GetProductLocalizedPrice(productIdSuffix) * GetLocalCurrencyToDollarConversionRate();
    }

    /// <summary>
    /// Clears both the in-memory offer and the copy kept in GameData. The restore path passes false
    /// because it schedules a delayed save itself.
    /// </summary>
    private void ResetPotencialPurchaseOffer(bool saveProfile = true)
    {
        potentialPurchaseOffer = null;

        GameData.Instance.CurrentOfferName = "";
        GameData.Instance.CurrentOfferItems.Clear();

        if (saveProfile)
        {
            GameData.Instance.savePlayerData();
        }
    }
    public PotentialPurchaseOffer GetPotencialPurchaseOffer()
    {
        return potentialPurchaseOffer;
    }

    /// <summary>
    /// Credits a restored non-consumable. It gathers the non-consumable and subscription offers
    /// from both offer lists, without duplicate suffixes, counts the product's dollar value once
    /// toward the total spent, and assigns the non-consumable items of the matching offer. It then
    /// refreshes any offer tiles on screen and shows the restore notification. Each listed suffix
    /// must resolve through GetProduct, since the product's type is read without a null check.
    /// </summary>
    private void RestorePurchase(PurchaseEventArgs args)
    {
        string productId = args.purchasedProduct.definition.id;
        List<ShopOffer> listOfShop = new List<ShopOffer>();

        // Setting up the whole shop items list
        for (int i = 0; i < ShopOffersManager.Instance.ShopOffersList.Length; i++)
        {
            ShopOffer soffer = ShopOffersManager.Instance.ShopOffersList[i];
            var product = GetProduct(GetProductIdPrefix() + soffer.TransactionIdSuffix);

            if (product.definition.type == ProductType.NonConsumable || product.definition.type == ProductType.Subscription)
            {
                if (!listOfShop.Exists(x => x.TransactionIdSuffix == soffer.TransactionIdSuffix))
                {
                    listOfShop.Add(soffer);
                }
            }
        }

        // Offers with an empty suffix get one from their enum value before the type check and the
        // suffix match below, so they can still be found.
        foreach (var offerItem in ShopOffersManager.Instance.ScaledShopOffersList)
        {
            if (offerItem.TransactionIdSuffix == null || offerItem.TransactionIdSuffix.Length == 0)
            {
                offerItem.TransactionIdSuffix = offerItem.productTransactionIdSuffix.ToString();
            }
        }

        foreach (var scaledOffer in ShopOffersManager.Instance.ScaledShopOffersList)
        {
            if (
                GetProduct(GetProductIdPrefix() + scaledOffer.TransactionIdSuffix).definition.type == ProductType.NonConsumable
                ||
                GetProduct(GetProductIdPrefix() + scaledOffer.TransactionIdSuffix).definition.type == ProductType.Subscription
            )
            {
                bool exists = false;
                for (int i = 0; i < listOfShop.Count; i++)
                {
                    if (listOfShop[i] != null && listOfShop[i].TransactionIdSuffix == scaledOffer.TransactionIdSuffix)
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    listOfShop.Add(scaledOffer);
                }
            }
        }

        string productIdSuffix = productId.Replace(GetProductIdPrefix(), "");
        // Substring match: a recorded id such as "starter_pack_1" also counts as already restored
        // for the suffix "starter_pack". A product found here is therefore not added to the dollar
        // total again.
        if (GameData.Instance.GetRestoredPurchasesIds().Exists(x => x.Contains(productIdSuffix)) == false)
        {
            float productDollarPrice = GetProductLocalizedPrice(productIdSuffix) * GetLocalCurrencyToDollarConversionRate();
            GameData.Instance.AddRestoredPurchase(productIdSuffix);
            GameData.Instance.setTotalUSDSpent(GameData.Instance.getTotalUSDSpent() + productDollarPrice);
        }

        // Exact suffix match. When nothing matches, nothing is assigned and the error is only
        // logged; the UI refresh below still runs.
        ShopOffer restoredShopOffer = listOfShop.FirstOrDefault(x => x.TransactionIdSuffix.Equals(productIdSuffix));

        if (restoredShopOffer != null)
        {
            for (int a = 0; a < restoredShopOffer.ShopItems.Count; a++)
            {
                if (restoredShopOffer.ShopItems[a].IsNonConsumable)
                {
                    restoredShopOffer.ShopItems[a].AssignItemToUserAccount(false);
                }
            }
        }
        else
        {
            Debug.LogError("SHOP: ProcessRestored FAIL! Something went wrong!");
        }

        // Hides the fade overlay, then asks any special and custom offer tiles in the scene to
        // pick a new offer, now that owned items have changed.
        FadeManager.Instance.Fade.SetActive(false);
        ShopSpecialOfferTileHandler specialOfferHandler = FindObjectOfType<ShopSpecialOfferTileHandler>();
        ShopCustomOfferTileHandler customOfferHandler = FindObjectOfType<ShopCustomOfferTileHandler>();

        if (specialOfferHandler != null)
        {
            specialOfferHandler.ChangeDisplayedOffer();
        }

        if (customOfferHandler != null)
        {
            customOfferHandler.ChangeDisplayedOffer();
        }


        if (isRestorePopupVisible == false)
        {
            ShowRestorePopup();
        }
    }

    protected virtual void OnDestroy()
    {
        if (instance == this.gameObject)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Returns null when the store has not reported ready or when the id is null or empty, so
    /// callers can test the store state through this one method.
    /// </summary>
    public Product GetProduct(string productID)
    {
        if (storeController != null && storeController.products != null && !String.IsNullOrEmpty(productID))
        {
            return storeController.products.WithID(productID);
        }

        return null;
    }

    /// <summary>
    /// Saves the offer name and the asset names of its items in the profile.
    /// GeneratePotencialPurchaseOffer can then reload the items from Resources under
    /// "Config/ShopItems/", even when the purchase finishes after a restart.
    /// </summary>
    public void SavePotencialPurchaseOffer(string offerName, List<ShopItem> offerItems)
    {
        GameData.Instance.CurrentOfferName = offerName;
        GameData.Instance.CurrentOfferItems = new List<string>();
        foreach (var item in offerItems)
        {
            GameData.Instance.CurrentOfferItems.Add(item.name);
        }

        GameData.Instance.savePlayerData();
    }

    public void ConsumeItem(Product product, ShopItem item)
    {
        Product newProduct = product;
        List<ShopItem> items = new List<ShopItem>();
        items.Add(item);

        ConsumeItems(newProduct, items);
    }

    /// <summary>
    /// Each item's purchase source is the override, or "Purchase" when the override is empty. One
    /// synced save follows all the assignments. The product argument is not read.
    /// </summary>
    public void ConsumeItems(Product product, List<ShopItem> items, string PurchaseSourceOverride = "")
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].PurchaseSource = PurchaseSourceOverride.Length == 0 ? "Purchase" : PurchaseSourceOverride;
            items[i].AssignItemToUserAccount();
        }

        GameData.Instance.SyncSave();
    }

    /// <summary>
    /// Same as the overload above, but it passes fromSubscription to each item's assignment.
    /// </summary>
    public void ConsumeItems(List<ShopItem> items, string PurchaseSourceOverride = "", bool fromSubscription = false)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].PurchaseSource = PurchaseSourceOverride.Length == 0 ? "Purchase" : PurchaseSourceOverride;
            items[i].AssignItemToUserAccount(fromSubscription);
        }

        GameData.Instance.SyncSave();
    }

    /// <summary>
    /// Needs OnInitialized to have run; the result arrives later in ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    public void InitiatePurchaseOnShopManager(Product product)
    {
        storeController.InitiatePurchase(product);
    }

    public IAppleExtensions GetAppleExtension()
    {
        return storeExtensionProvider.GetExtension<IAppleExtensions>();
    }

    /// <summary>
    /// Because onConfirm is given, the plain popup variant receives false for its onConfirm == null
    /// argument. The confirm button closes the popup first and then runs the callback.
    /// </summary>
    public void ShowConfirmPopup(Action onConfirm)
    {
        if (popupHandler != null)
        {
            return;
        }

        GenerateShopPopup
        (
            Localizer.text("BUY_BUTTON"),
            Localizer.text("CONFIRM_EXCHANGE_TIP"),
            "InternetConnectionCheckPopup",
            Localizer.text("RESTORE_POPUP_OK"),
            "NoInternet", "", onConfirm
        );
    }

    /// <summary>
    /// Marks the notification as visible before showing it, so the restores that follow in the same
    /// batch do not show it again.
    /// </summary>
    private void ShowRestorePopup()
    {
        isRestorePopupVisible = true;

        MenuStateManager msm = MenuStateManager.Instance;
        if (msm != null)
            msm.ShowRestoreNotification();
    }

    /// <summary>
    /// With showNativePopup false, the non-empty error code picks the error variant of
    /// GenerateShopPopup, which has a report button. Otherwise a platform dialog is used, and its
    /// callback still runs ClosePopup and clears the back-button handler.
    /// </summary>
    public void ShowNoInternetPopup()
    {
        if (!showNativePopup)
        {
            if (popupHandler != null)
            {
                return;
            }

            GenerateShopPopup
            (
                Localizer.text("SYS_NO_CONNECTION_TITLE"),
                Localizer.text("SYS_NO_CONNECTION_MESSAGE"),
                "InternetConnectionCheckPopup",
                Localizer.text("RESTORE_POPUP_OK"),
                "NoInternet", "0.100.0"
            );
        }
        else
        {
            Utils.showNativePopup(Localizer.text("SYS_NO_CONNECTION_TITLE"), Localizer.text("SYS_NO_CONNECTION_MESSAGE"), Localizer.text("RESTORE_POPUP_OK"), () =>
            {
                ClosePopup();
                 AndroidBackButtonManager.Instance.SetAndroidBackButton(null);

            },null);
        }
    }

    /// <summary>
    /// Same structure as ShowNoInternetPopup, with the IAP_FAIL texts and no error code, so the
    /// in-game version uses the plain popup variant.
    /// </summary>
    public void ShowAlipayFailPopup()
    {
        if (!showNativePopup)
        {
            if (popupHandler != null)
            {
                return;
            }

            GenerateShopPopup
            (
                Localizer.text("IAP_FAIL"),
                Localizer.text("ALIPAY_INSTALL_TIP"),
                "InternetConnectionCheckPopup",
                Localizer.text("OK"),
                "NoInternet"
            );
        }
        else
        {
            Utils.showNativePopup(Localizer.text("IAP_FAIL"), Localizer.text("ALIPAY_INSTALL_TIP"), Localizer.text("OK"), () =>
            {
                ClosePopup();
                 AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
            },null);
        }
    }

    /// <summary>
    /// The next three popups use the in-game popup whatever showNativePopup says, and each does
    /// nothing while another popup is open.
    /// </summary>
    public void ShowPopupShopIsNotInitialized()
    {
        if (popupHandler != null)
        {
            return;
        }

        GenerateShopPopup
        (
            Localizer.text("NOT_INITIALIZED_TITLE"),
            Localizer.text("NOT_INITIALIZED_MESSAGE_ANDROID"),
            "NotInitializedPopup",
            Localizer.text("NOT_INITIALIZED_POPUP_OK"),
            "NotInitialized"
        );
    }

    public void ShowPopupShopPurchaseFailed()
    {
        if (popupHandler != null)
        {
            return;
        }

        GenerateShopPopup
        (
            Localizer.text("PURCHASE_FAILED"),
            Localizer.text("PURCHASE_FAILED_MESSAGE"),
            "PurchaseFailedPopup",
            Localizer.text("PURCHASE_FAILED_OK"),
            "PurchaseFailed"
        );
    }

    public void ShowPopupShopOfferFinished()
    {
        if (popupHandler != null)
        {
            return;
        }

        GenerateShopPopup
        (
            Localizer.text("OFFER_FINISHED"),
            Localizer.text("OFFER_FINISHED_MESSAGE"),
            "OfferFinishedPopup",
            Localizer.text("OK"),
            "OfferFinished"
        );
    }
    /// <summary>
    /// Instantiates popupHandlerRef under the object named "MainCanvas"; SetParent with false keeps
    /// its UI layout rather than its world position. An empty errorCodeString gives a popup with a
    /// confirm button, a BACK button and a back-button handler that both close it. Any other value
    /// appends "(error: code)" to the text, adds a report button that sends the code to
    /// ErrorReporting, and turns the back button off.
    /// </summary>
    private void GenerateShopPopup(string header, string popupText, string popupTitle, string popupButton, string typeOfPopup, string errorCodeString = "", Action onConfirm = null)
    {
        Canvas mainCanvas = GameObject.Find("MainCanvas").GetComponent<Canvas>();
        Debug.LogWarning("mainCanvas " + mainCanvas);
        popupHandler = Instantiate(popupHandlerRef);
        Debug.LogWarning("popupHandler " + popupHandler);

        popupHandler.transform.SetParent(mainCanvas.transform, false);

        if (errorCodeString == "")
        {
            popupHandler.ShowPopup(header.ToUpper(), popupText.ToUpper(), popupTitle, popupButton.ToUpper(), Localizer.text("BACK"), "", "", onConfirm == null, false, false, () =>
            {
                ClosePopup();
                 AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
                if (onConfirm != null)
                {
                    onConfirm();
                }
            },
            () =>
            {
                ClosePopup();
                 AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
            });
            AndroidBackButtonManager.Instance.SetAndroidBackButton(() =>
            {
                ClosePopup();
                 AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
            });
            // This return means the two settings after the if/else apply only to the error
            // variant.
            return;
        }
        else
        {
            var ErrorReportingRef = popupHandler.GetComponent<ErrorReporting>();
            Debug.LogWarning("ErrorReportingRef " + ErrorReportingRef);

            popupHandler.DisableAndroidBackButton();
            popupHandler.ShowPopup(header.ToUpper(), popupText.ToUpper() + "\n(error: " + errorCodeString + ")", popupTitle, popupButton.ToUpper(), "", Localizer.text("REPORT_ISSUE"), "", false, true, false, () =>
            {
                ClosePopup();
                 AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
            },
            null,
            () =>
            {
                ErrorReportingRef.ReportIssue(errorCodeString);
            });
        }

        popupHandler.AutoCloseOnButtonClick = false;
        popupHandler.BackButton.gameObject.SetActive(false);

    }
    /// <summary>
    /// Releases popupHandler whenever one was created, whichever kind of dialog showNativePopup asks for.
    /// </summary>
    private void ClosePopup()
    {
        if (popupHandler != null)
        {
            popupHandler.ClosePopup();
            popupHandler = null;
        }
        isRestorePopupVisible = false;
    }

    // Called when Unity IAP is ready to make purchases.
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {

        storeController = controller;
        storeExtensionProvider = extensions;

        // call to show the icons at the shop
        if (ProductCatalogCompleted != null)
        {
            ProductCatalogCompleted();
        }
        extensions.GetExtension<IGooglePlayStoreExtensions>().GetProductJSONDictionary();

        UpdateSubscriptionInformation();
    }

    /// <summary>
    /// If there are two subscription products and only the second has a readable receipt, the first
    /// sets info from a null receipt and the second replaces it. A readable one followed by an
    /// unreadable one keeps the readable result. The last readable product wins, and
    /// storeController must be set.
    /// </summary>
    public void UpdateSubscriptionInformation(bool debugToConsole = false)
    {
        // A subscription product whose receipt the subscription manager can read gives the info;
        // without one, a subscription product of the store reads as not subscribed.
        info = null;
        foreach (Product product in storeController.products.all)
        {
            bool readable = product.definition.type == ProductType.Subscription && product.hasReceipt && checkIfProductIsAvailableForSubscriptionManager(product.receipt);
            if (product.definition.type == ProductType.Subscription && (info == null || readable))
            {
                info = new SubscriptionManager(readable ? product.receipt : null, product.definition.storeSpecificId, null).getSubscriptionInfo();
            }
        }
    }
    public UnityEngine.Purchasing.SubscriptionInfo GetSubscriptionInfo()
    {
        return info;
    }


    /// <summary>
    /// Decides whether the receipt carries what SubscriptionManager needs. It must be JSON with
    /// Store and Payload keys and a non-null payload. Apple, Amazon and Mac store receipts pass at
    /// that point, and stores not listed fail. A Google Play receipt needs more checks, done below.
    /// </summary>
    private bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
    {
        var receiptWrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
        if (!receiptWrapper.ContainsKey("Store") || !receiptWrapper.ContainsKey("Payload"))
        {
            return false;
        }

        string store = (string)receiptWrapper["Store"];
        string payload = (string)receiptWrapper["Payload"];

        if (payload != null)
        {
            switch (store)
            {
                case GooglePlay.Name:
                    {
                        var payloadWrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                        if (!payloadWrapper.ContainsKey("json"))
                        {
                            return false;
                        }
                    }
                    break;
                case AppleAppStore.Name:
                case AmazonApps.Name:
                case MacAppStore.Name:
                    {
                        return true;
                    }
                default:
                    return false;
            }

            // The following code only applies to GooglePlay seeing as it is the only store
            // that reaches this point without having returned false or true.
            var payloadDetails = (Dictionary<string, object>)MiniJson.JsonDecode((string)((Dictionary<string, object>)MiniJson.JsonDecode(payload))["json"]);
            if (payloadDetails == null || !payloadDetails.ContainsKey("developerPayload"))
            {
                return false;
            }

            // The developer payload must itself be JSON holding both the is_free_trial and
            // has_introductory_price_trial keys, otherwise the receipt is treated as unreadable.
            var developerPayloadDetails = (Dictionary<string, object>)MiniJson.JsonDecode((string)payloadDetails["developerPayload"]);
            if (developerPayloadDetails == null || !developerPayloadDetails.ContainsKey("is_free_trial") || !developerPayloadDetails.ContainsKey("has_introductory_price_trial"))
            {
                return false;
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    // Called when Unity IAP encounters an unrecoverable initialization error.
    // 
    // Note that this will not be called if Internet is unavailable; Unity IAP
    // will attempt initialization until it becomes available.
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Only logs. isInitialized was already set in Initialize, so neither Initialize nor the
        // resume handler will try again.
        Debug.LogWarning("SHOP: OnInitialized FAIL! InitializationFailureReason:" + error);
    }
    // Called when a purchase completes.
    //
    // May be called at any time after OnInitialized().
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log
        (
            "PSHOP: ProcessPurchase(): " + 
            "id=" + args.purchasedProduct.definition.id + " " + 
            "transactionId=" + args.purchasedProduct.transactionID + " " + 
            "type=" + args.purchasedProduct.definition.type + " " + 
            "storeId=" + args.purchasedProduct.definition.storeSpecificId
        );

        // Purchases are handled while the player is on a shop scene. From any other scene the
        // player is sent to the menu, while this transaction keeps being processed below.
        if (!sceneAssignedToTheShop.Any(x => x == Application.loadedLevelName))
        {
            StartCoroutine(LoadSceneAssignedToTheShop());
        }

        
        string productIdSuffix = args.purchasedProduct.definition.id.Replace(GetProductIdPrefix(), "");
        // Worked out before the branches so the editor path and the verification path record the
        // same dollar value.
        float productDollarPrice = GetProductLocalizedPrice(productIdSuffix) * GetLocalCurrencyToDollarConversionRate();

        // The preregistration reward has no offer: it only flags the reward as pending, saves, and
        // completes the transaction.
        if (productIdSuffix == "preregistration_rewards")
        {

            GameData.Instance.setPreregistartionRewardPending(true);
            GameData.Instance.savePlayerData();

            return PurchaseProcessingResult.Complete;
        }

        Debug.Log("PSHOP: ProcessPurchase(): productIdSuffix=" + productIdSuffix);
        Debug.Log(string.Format("PSHOP ProcessPurchase() LUKDEBUG productDollarPrice={0}", productDollarPrice));

        // An offer set up earlier, for example by GeneratePotencialPurchaseOffer with an explicit
        // ShopOffer, is kept. Otherwise one is worked out from the product suffix.
        if (GetPotencialPurchaseOffer() == null)
        {
            GeneratePotencialPurchaseOffer(productIdSuffix, args.purchasedProduct.definition.id);
        }

        // Editor path: it processes the transaction at once, records it as verified and sets the
        // crash-reporting keys, with no verification step.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            ProcessPurchaseInternal(args, isRestore);
            GameData.Instance.AddVerifiedPurchase(productIdSuffix, productDollarPrice);
            if (VerifiedPurchase != null)
            {
                VerifiedPurchase();
            }

            CrashlyticsHelper.SetKeyValue("Purchasing_Now", false);
            CrashlyticsHelper.Log("User ends microtransaction.");
            CrashlyticsHelper.SetKeyValue("Total_Bought_IAPs", GameData.Instance.getTotalNumberOfPurchasedIAPS());

            return PurchaseProcessingResult.Complete;
        }

        // On devices, crediting is left to the verification coroutine, which gets the pending
        // offer's items and flags. Complete is returned without waiting for that coroutine to
        // finish.
        StartCoroutine(VerificationOnSWIM.PurchaseVerification(
            args, 
            this.isRestore, 
            productIdSuffix, 
            productDollarPrice, 
            GetPotencialPurchaseOffer().Offer.ShopItems, 
            GetPotencialPurchaseOffer().Offer.isDoubled,
            GetPotencialPurchaseOffer().Offer.isFromPopup
        ));
        Debug.LogWarning("SHOP: PurchaseProcessingResult Complete");
        return PurchaseProcessingResult.Complete;
    }
    /// <summary>
    /// Leaves to the menu and then waits until a shop scene is loaded; nothing runs after the wait.
    /// </summary>
    private IEnumerator LoadSceneAssignedToTheShop()
    {
        GameData.Instance.exitToMenu();

        yield return new WaitUntil(() => sceneAssignedToTheShop.Any(x => x == Application.loadedLevelName));
    }

    /// <summary>
    /// Waits one real-time second before saving, so that several transactions handled close
    /// together are written in one save, then allows the next save to be scheduled.
    /// </summary>
    private IEnumerator SaveShopDataToProfile()
    {
        yield return CoroutineUtils.Realtime.WaitFor1000Ms;
        GameData.Instance.savePlayerData();

        saveDataToProfile = false;
    }

    /// <summary>
    /// Builds the pending offer for a product suffix. The first Enum.Parse runs even when an offer
    /// is passed, so the suffix must exactly match a TransactionIDSuffix name. Without an offer,
    /// items are taken from the first source that fits: deeplink items, the custom offer saved in
    /// the profile, the rookie offer, the shop offer list, the scaled offer list, gem ids, special
    /// ids, and finally a placeholder UNKNOWN_ITEM.
    /// </summary>
    public void GeneratePotencialPurchaseOffer(string productIdSuffix, string id, ShopOffer offer = null)
    {
        var shopItemList = new List<ShopItem>();
        var initializedTransactionIdentification = (TransactionIDSuffix)Enum.Parse(typeof(TransactionIDSuffix), productIdSuffix);

        PotentialPurchaseOffer purchaseOffer = new PotentialPurchaseOffer();

        if (offer != null)
        {
            purchaseOffer.Id = id;
            purchaseOffer.Offer = offer;
        }
        else
        {
            offer = new ShopOffer();
            // ---------------
            // If its Deeplink, its a special case
            //                
            if (IsDeeplinkPurchase)
            {
                shopItemList = Deeplink.Instance.DeepLinkShopItems;
            }
            // ---------------
            // If its a custom offer, it will be in gamedata
            //
            else if ((!String.IsNullOrEmpty(GameData.Instance.CurrentOfferName)) && GameData.Instance.CurrentOfferItems != null)
            {
                string pathToShopItems = "Config/ShopItems/";
                List<string> potentialItems = GameData.Instance.CurrentOfferItems;

                shopItemList = new List<ShopItem>();
                for (int i = 0; i < potentialItems.Count; i++)
                {
                    // Item names saved by SavePotencialPurchaseOffer are used as resource paths,
                    // so a renamed or moved asset loads as null here.
                    shopItemList.Add(Resources.Load(pathToShopItems + potentialItems[i]) as ShopItem);
                }

                offer.Name = GameData.Instance.CurrentOfferName;
            }
            // ---------------
            // Its one of the special offers
            //
            else if (ShopOffersManager.Instance.rookieOffer.TransactionIdSuffix == productIdSuffix)
            {
                shopItemList = ShopOffersManager.Instance.rookieOffer.ShopItems;
                offer.Name = "SPECIAL_OFFER";
            }
            else if (ShopOffersManager.Instance.ShopOffersList.Any(x => x.TransactionIdSuffix == productIdSuffix))
            {
                shopItemList = ShopOffersManager.Instance.ShopOffersList.FirstOrDefault(x => x.TransactionIdSuffix == productIdSuffix).ShopItems;
                offer.Name = "SPECIAL_OFFER";
            }
            else if (ShopOffersManager.Instance.ScaledShopOffersList.Any(x => x.TransactionIdSuffix == productIdSuffix))
            {
                shopItemList = ShopOffersManager.Instance.ScaledShopOffersList.FirstOrDefault(x => x.TransactionIdSuffix == productIdSuffix).ShopItems;
                offer.Name = "SPECIAL_OFFER";
            }
            else if (ShopOffersManager.Instance.shopGemsIds.Contains(initializedTransactionIdentification))
            {
                shopItemList = new List<ShopItem>();
                // gemsIds and GemsItems are parallel lists: the id's position picks the item.
                shopItemList.Add(ShopOffersManager.Instance.GemsItems[ShopOffersManager.Instance.shopGemsIds.IndexOf(initializedTransactionIdentification)]);
                offer.Name = "SPECIAL_OFFER";
            }
            else if (ShopOffersManager.Instance.shopSpecialIds.Contains(initializedTransactionIdentification))
            {
                shopItemList = new List<ShopItem>();
                // A special id gives three items, taken from three parallel lists at the same
                // position as the id.
                shopItemList.Add(ShopOffersManager.Instance.specialItems[ShopOffersManager.Instance.shopSpecialIds.IndexOf(initializedTransactionIdentification)]);
                shopItemList.Add(ShopOffersManager.Instance.special2Items[ShopOffersManager.Instance.shopSpecialIds.IndexOf(initializedTransactionIdentification)]);
                shopItemList.Add(ShopOffersManager.Instance.special3Items[ShopOffersManager.Instance.shopSpecialIds.IndexOf(initializedTransactionIdentification)]);
                offer.Name = "SPECIAL_OFFER";
            }
            // Exception for offers which we don't know
            //
            else
            {
                ShopItem unknownItem = ScriptableObject.CreateInstance<ShopItem>();
                unknownItem.Name = "UNKNOWN_ITEM";
                unknownItem.PurchaseSource = "Unknown";
                shopItemList.Add(unknownItem);
                offer.Name = "UNKNOWN_OFFER";
            }

            // "subscription.vip1", in any letter case, maps to TransactionIDSuffix.subscription.
            // Any other suffix is lower-cased and parsed, so for example "Medium_HC" must parse as
            // "medium_hc".
            var initializedTransactionSuffix = productIdSuffix.ToLower().Equals("subscription.vip1") ? TransactionIDSuffix.subscription : (TransactionIDSuffix)Enum.Parse(typeof(TransactionIDSuffix), productIdSuffix.ToLower());

            offer.productTransactionIdSuffix = initializedTransactionSuffix;
            offer.TransactionIdSuffix = productIdSuffix;
            offer.ShopItems = shopItemList;
            purchaseOffer.Id = id;
            purchaseOffer.Offer = offer;
        }

        potentialPurchaseOffer = purchaseOffer;
    }

    /// <summary>
    /// Records the args and then takes the first branch that fits. A restored non-consumable with
    /// no purchase in progress is restored. A started purchase or a deeplink purchase is completed.
    /// Any other consumable or subscription is forwarded to listeners. Any other non-consumable is
    /// treated as a failed offer. Each branch confirms the pending purchase with the store.
    /// </summary>
    protected void ProcessPurchaseInternal(PurchaseEventArgs args, bool isRestored)
    {
        Debug.Log(
            "PSHOP: ProcessPurchaseInternal(): " + 
            "id=" + args.purchasedProduct.definition.id + " " + 
            "transactionId=" + args.purchasedProduct.transactionID + " " + 
            "type=" + args.purchasedProduct.definition.type + " " + 
            "storeId=" + args.purchasedProduct.definition.storeSpecificId
        );

        SetPurchaseArgs(args);

        if (VerifiedPurchase != null)
        {
            VerifiedPurchase();
            System.GC.Collect();
        }

        // The ShopPurchaser is configured only for a purchase the app started when nothing listens
        // to PurchaseCompleted.
        if (PurchaseCompleted == null && IsPurchase == true)
        {
            GenerateShopPurchaser();
        }

        // The profile is not saved at once, only through the delayed save, so a batch of restored
        // products is written in one save.
        if (isRestored == true && IsPurchase == false && args.purchasedProduct.definition.type == ProductType.NonConsumable)
        {
            GameData.Instance.TurnOnNewOfferForRestore();
            RestorePurchase(args);
            ResetPotencialPurchaseOffer(false);

            if (!saveDataToProfile)
            {
                saveDataToProfile = true;
                StartCoroutine(SaveShopDataToProfile());
            }

            storeController.ConfirmPendingPurchase(args.purchasedProduct);
            return;
        }

        // IsPurchase is cleared before PurchaseCompleted fires, so a listener that starts a new
        // purchase sets a fresh flag.
        if (IsPurchase == true || IsDeeplinkPurchase == true)
        {
            Debug.LogWarning("SHOP: ProcessPurchase PASS. Product " + args.purchasedProduct + " " + args.purchasedProduct.definition.type);
            IsPurchase = false;
            if (PurchaseCompleted != null)
            {
                PurchaseCompleted(GetPurchaseArgs().purchasedProduct);
            }

            ResetPotencialPurchaseOffer();
            if (!saveDataToProfile)
            {
                saveDataToProfile = true;
                StartCoroutine(SaveShopDataToProfile());
            }

            storeController.ConfirmPendingPurchase(args.purchasedProduct);
        }
        else if (args.purchasedProduct.definition.type != ProductType.NonConsumable)
        {
            if (PurchaseCompleted != null)
            {
                Debug.LogWarning("SHOP: PurchaseComplete on ShopPurchaser SUBSCRIPTION CASE!");
                PurchaseCompleted(GetPurchaseArgs().purchasedProduct);
            }

            storeController.ConfirmPendingPurchase(args.purchasedProduct);
        }
        else
        {
            Debug.LogError("SHOP: ProcessPurchase FAIL! Unrecognized product: " + args.purchasedProduct.definition.id);
            IsPurchase = false;
            if (PurchaseFaild != null)
            {
                PurchaseFaild(args.purchasedProduct, PurchaseFailureReason.ProductUnavailable);
            }
            ShowPopupShopOfferFinished();
            ResetPotencialPurchaseOffer();
            if (!saveDataToProfile)
            {
                saveDataToProfile = true;
                StartCoroutine(SaveShopDataToProfile());
            }
            storeController.ConfirmPendingPurchase(args.purchasedProduct);
        }
    }

    /// <summary>
    /// Shows the failure popup, informs listeners, then clears the purchase flag and the pending
    /// offer (saving the profile) and confirms the product with the store.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.LogWarning("SHOP: Purchase FAIL! Product " + product.definition.storeSpecificId + " , PurchaseFailureReason " + failureReason);
        ShowPopupShopPurchaseFailed();

        if (PurchaseFaild != null)
        {
            PurchaseFaild(product, failureReason);
        }

        IsPurchase = false;
        ResetPotencialPurchaseOffer();
        storeController.ConfirmPendingPurchase(product);
    }
}
