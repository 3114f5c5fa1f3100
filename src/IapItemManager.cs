using System;
using UnityEngine;

/// <summary>
/// Confirms a store order with the game server; only an order the server reports paid succeeds.
/// </summary>
public class IapItemManager
{
    public static readonly IapItemManager inst = new IapItemManager();

    public void ConfirmOrderId(string orderId, Action<string> onConfirmed, Action onFailed)
    {
        ZalviToServer.inst.AlipayVerify(orderId, json =>
        {
            ZalviToServer.AlipayVerifyRet ret = JsonUtility.FromJson<ZalviToServer.AlipayVerifyRet>(json);
            if (ret.code == 0)
            {
                onConfirmed?.Invoke(ret.data);
            }
            else
            {
                onFailed?.Invoke();
            }
        }, () => onFailed?.Invoke());
    }
}
