/*
 * Sells a single battle-pass item through an in-app purchase popup. Once the shop manager is
 * initialized, initialize builds a one-item ShopOffer. While the popup is visible, UpdateOfferCost
 * polls for a localized price and writes it onto the buy label. The purchaser's start, complete
 * and fail events switch a shared fade on and off and set the Android back-button action.
 * ButtonBuyClicked registers the pending offer with the shop manager, and PurchaseComplete
 * consumes the item, saves battle-pass state and closes the popup.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class BuyBattlePassPopupHandler : MonoBehaviour
{
    public GameObject MainObject;

    public ShopItem BattlePassShopItem;

    public ShopPurchaser ActivePurchaser;

    public Text BuyNowForText;

    /// <summary>
    /// Set only when initialize was subscribed to InitializationCompleted, so that initialize knows
    /// to unsubscribe itself after running.
    /// </summary>
    bool callbackAttached = false;

    private ShopOffer _displayedOffer;
    /// <summary>
    /// Handle of the running price coroutine, or null when none runs; initialize and OnEnable start
    /// it and OnDisable stops it.
    /// </summary>
    private Coroutine updateCoroutine;

    /// <summary>
    /// Either builds the offer now or defers it to the shop manager's initialization event; the
    /// purchaser listeners are attached in both cases.
    /// </summary>
    protected virtual void Start()
    {
        if (ShopManager.Instance.IsInitialized())
        {
            initialize();
        }
        else
        {
            ShopManager.Instance.InitializationCompleted += initialize;
            callbackAttached = true;
        }


        ActivePurchaser.OnPurchaseStarted.AddListener(activateFade);
        // Completion and failure both remove the fade, so the popup is usable again whatever the
        // purchase outcome.
        ActivePurchaser.OnPurchaseComplete.AddListener(delegate
        {
            deactivateFade();
        });
        ActivePurchaser.OnPurchaseFailed.AddListener(delegate
        {
            deactivateFade();
        });
    }

    private void activateFade()
    {
        if (FadeManager.Instance)
        {
            // An empty action replaces the back-button handler, so pressing back during a purchase
            // does nothing.
            AndroidBackButtonManager.Instance.SetAndroidBackButton(DoNothing);
            FadeManager.Instance.Fade.SetActive(true);
        }
    }

    private void deactivateFade()
    {
        if (FadeManager.Instance)
        {
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
            FadeManager.Instance.Fade.SetActive(false);
        }
    }

    void initialize()
    {
        _displayedOffer = new ShopOffer();
        _displayedOffer.Name = BattlePassShopItem.Name;
        _displayedOffer.productTransactionIdSuffix = TransactionIDSuffix.battle_pass;
        _displayedOffer.TransactionIdSuffix = _displayedOffer.productTransactionIdSuffix.ToString();
        // The offer holds just the battle-pass item, and the same list is later saved with the
        // pending purchase.
        _displayedOffer.ShopItems = new System.Collections.Generic.List<ShopItem>() { BattlePassShopItem };
        // The price updates only while visible; if hidden, OnEnable starts it. Guards against a
        // second price coroutine when OnEnable and the init event both run.
        if (gameObject.activeInHierarchy && updateCoroutine == null)
        {
            updateCoroutine = StartCoroutine(UpdateOfferCost());
        }

        // Unsubscribing after the first run keeps a later InitializationCompleted event from
        // rebuilding the offer.
        if (callbackAttached)
        {
            ShopManager.Instance.InitializationCompleted -= initialize;
        }

    }

    /// <summary>
    /// Marks a purchase as in progress and registers the offer twice with the shop manager: once by
    /// transaction suffix and product id, and once with its items under the BATTLE_PASS key.
    /// </summary>
    public void ButtonBuyClicked()
    {
        ShopManager.Instance.IsPurchase = true;
        ShopManager.Instance.GeneratePotencialPurchaseOffer(_displayedOffer.TransactionIdSuffix,
            ActivePurchaser.ProductID, _displayedOffer);
        ShopManager.Instance.SavePotencialPurchaseOffer("BATTLE_PASS", _displayedOffer.ShopItems);
    }

    /// <summary>
    /// Consumes the purchased product, clears the back-button action, hides the popup and fade, and
    /// then saves battle-pass state to the profile.
    /// </summary>
    public void PurchaseComplete()
    {
        var purchaseArgs = ShopManager.Instance.GetPurchaseArgs();
        CompletePurchase(purchaseArgs);

        GameData.Instance.setAndroidBackButtonAction(null);
        CloseButtonPressed();
        BattlePassManager.Instance.SaveToProfile(false);
    }

    /// <summary>
    /// Virtual so a subclass can change how the purchased product is turned into the shop item.
    /// </summary>
    public virtual void CompletePurchase(PurchaseEventArgs purchaseArgs)
    {
        ShopManager.Instance.ConsumeItem(purchaseArgs.purchasedProduct, BattlePassShopItem);
    }

    void OnEnable()
    {
        // The authored scale is captured before it is overwritten, so the spring tween grows back
        // from 2.5 times that scale to the original over 0.25 s.
        Vector3 temp = transform.localScale;
        transform.localScale = Vector3.one * 2.5f;
        transform.DOScale(temp, 0.25f).SetEase(DOTweenModuleUtils.SpringFunction);

        AndroidBackButtonManager.Instance.SetAndroidBackButton(CloseButtonPressed);
        if (updateCoroutine == null && _displayedOffer != null)
        {
            updateCoroutine = StartCoroutine(UpdateOfferCost());
        }
    }

    IEnumerator UpdateOfferCost()
    {
        string costWithCurrency = "";

        // Tries up to 6 times, 500 ms apart, giving the price about 3 s to arrive. "0", an empty
        // string or the buy label itself count as not ready and keep the generic buy text. If all
        // six tries fail, the buy text stays.
        for (int i = 0; i < 6; i++)
        {
            costWithCurrency = ShopManager.Instance.GetLocalizedPriceString(ShopManager.Instance.GetScaledOfferProductIdSuffix(_displayedOffer), ActivePurchaser);
            if (costWithCurrency == "0" || costWithCurrency == "" || costWithCurrency == Localizer.text("BUY_BUTTON"))
            {
                BuyNowForText.text = string.Format(Localizer.text("BUY_BUTTON"));
                yield return CoroutineUtils.Realtime.WaitFor500Ms;
            }
            else
            {
                BuyNowForText.text = costWithCurrency;
                break;
            }
        }
    }

    /// <summary>
    /// Stopping and nulling the handle lets OnEnable start a fresh poll the next time the popup
    /// opens.
    /// </summary>
    void OnDisable()
    {
        if (updateCoroutine != null)
        {
            StopCoroutine(updateCoroutine);
            updateCoroutine = null;
        }

        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
    }

    /// <summary>
    /// Turns the shared fade off as well as hiding the popup, so closing during a purchase does not
    /// leave the fade up.
    /// </summary>
    public void CloseButtonPressed()
    {
        FadeManager.Instance.Fade.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Installed as the back-button action while a purchase runs, so the button is swallowed.
    /// </summary>
    private void DoNothing()
    {

    }
}
