/*
 * Shows a popup offering to open the shop when the player lacks coins or gems. ShowCurrencyPopup
 * is gated by showPopup: a call with the flag false only arms it, and the next call shows the
 * popup and disarms it; SetActivePopUpFlag sets the flag directly. Accepting opens the shop for
 * that currency, while cancelling or the Android back key closes the popup. Both paths send an
 * analytics event with the chosen action and notify GameData.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class NotEnoughCurrencyPopup : PopupHandler {
    [Header("Not enough cash Specific")]
    public Text moneyLack;
    public Image currencyImg;
    public Sprite hc;
    public Sprite coins;

    private System.Action prevBackButton;
    public bool showPopup { get; private set; }
    public float timeToDeactivate = 0.0f;

    public void ShowCurrencyPopup(int lackAmount, GameCurrency currency) {
     
        // Example: with showPopup false, the first call sets it true and returns; a second call
        // then proceeds and resets it to false.
        if (!showPopup) {
            showPopup = true;
            return;
        }
        // Routes the Android back key to the cancel path while the popup is open; both close paths
        // clear it again.
        AndroidBackButtonManager.Instance.SetAndroidBackButton(CloseNotEnoughCashPopup);
        showPopup = false;

        setMoneyLackText(lackAmount, currency);
        setCurrencySprite(currency);
        

        // The body key is built from the enum name, so COINS gives NOT_ENOUGH_COINS.
        string body = Localizer.text("NOT_ENOUGH_" + currency.ToString());
        string secondBody = Localizer.text("BUY_MORE");
        string firstButton = Localizer.text("YES");
        string secondButton = Localizer.text("RATE_US_LATER");
        string type = "NotEnoughCash";

        ShowPopup(body, secondBody, type, firstButton, secondButton, "", "",
            false, false, false, () => {
                goToShop(currency);
            },
            () => {
                CloseNotEnoughCashPopup();
            });
    }

    public void SetActivePopUpFlag(bool active)
    {
        showPopup = active;
    }

    /// <summary>
    /// Any currency other than COINS or GEMS leaves the text unchanged, and setCurrencySprite
    /// likewise leaves the sprite unchanged.
    /// </summary>
    private void setMoneyLackText(int lackAmount, GameCurrency currency) {
        if (currency.Equals(GameCurrency.COINS)) {
            moneyLack.text = string.Format(Localizer.text("NO_COINS_POP_PUP"), lackAmount);
        }

        if (currency.Equals(GameCurrency.GEMS)) {
            moneyLack.text = string.Format(Localizer.text("NO_GEMS_POP_UP"), lackAmount);
        }
    }

    private void setCurrencySprite(GameCurrency currency) {
        if (currency.Equals(GameCurrency.COINS)) {
            currencyImg.sprite = coins;
        }

        if (currency.Equals(GameCurrency.GEMS)) {
            currencyImg.sprite = hc;
        }
    }

    /// <summary>
    /// Besides closing this popup and clearing the back-key handler, this also closes the chest
    /// content popup singleton before reporting acceptance.
    /// </summary>
    private void goToShop(GameCurrency currency) {
        SendEvent("goToStore");
        MenuStateManager.Instance.OpenShop(currency);
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        ClosePopup();
        ChestContentPopupHandler.Instance.Close();
        GameData.Instance.NotEnoughCurrencyPopupClosedWithAccept();
    }

    private void CloseNotEnoughCashPopup() {
     
        SendEvent("cancel");
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        ClosePopup();
        GameData.Instance.NotEnoughCurrencyPopupClosedWithCancel();
    }

    /// <summary>
    /// Every action is reported under the single event name menu.lackCurrencyPopUp, with the action
    /// string as its parameter.
    /// </summary>
    private void SendEvent(string action)
    {
        SWRVE.EventBuilder eb = new SWRVE.EventBuilder();
        eb.AddParam("action", action);
        SWRVE.SendEvent("menu.lackCurrencyPopUp", eb);
    }

}
