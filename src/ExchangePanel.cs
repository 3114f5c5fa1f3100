using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Redeem code panel of the player options (PlayerPanelHandler.exchangePanel). The code typed in is
/// sent to the server; the products it returns are granted as redeemed purchases are, and a code the
/// server refuses shows the server's message.
/// </summary>
public class ExchangePanel : MonoBehaviour
{
    public InputField codeInput;
    public Button exchangeBtn;
    public Text tip;

    void OnEnable()
    {
        codeInput.text = "";
        tip.gameObject.SetActive(false);
    }

    public void OnExchangeBtn()
    {
        // The button is hidden while the request is pending so a code is not sent twice.
        exchangeBtn.gameObject.SetActive(false);
        tip.gameObject.SetActive(false);
        ZalviToServer.inst.Exchange(codeInput.text.Trim(), (ZalviToServer.ExchangeRet ret) =>
        {
            exchangeBtn.gameObject.SetActive(true);
            if (ret.ret == 0)
            {
                GiftNaviBar.inst.GetReward(ret.productid);
                TopNaviBar.inst.Refresh();
                gameObject.SetActive(false);
            }
            else
            {
                tip.text = ret.msg;
                tip.gameObject.SetActive(true);
            }
        }, () =>
        {
            exchangeBtn.gameObject.SetActive(true);
        });
    }

    public void OnCloseBtn()
    {
        gameObject.SetActive(false);
    }
}
