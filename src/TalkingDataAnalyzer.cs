/*
 * Analyzer implementation that forwards game analytics to the TalkingDataGA SDK. Init starts the
 * SDK with the channel name and registers an anonymous profile keyed by a device id. Currency,
 * item and mission calls map one-to-one onto TDGAVirtualCurrency, TDGAItem and TDGAMission.
 * Purchase-by-id, tournament, ad, login and share events become custom events whose name joins a
 * fixed prefix with the given ids, sent with an empty parameter dictionary.
 */
using System;
using UnityEngine;

using System.Collections.Generic;
public class TalkingDataAnalyzer : Analyzer
{
    private string appId = "YOUR_TALKINGDATA_APP_ID";

    private TDGAProfile account;

    public override void Init()
    {
        TalkingDataGA.OnStart(appId, ModeSetting.inst.channel.ToString());

        string deviceId = "";
        try
        {
            // The id comes from the Android wrapper first. An empty result or any exception falls
            // back to the SDK's own device id, so the profile below always gets some id.
            deviceId = AndroidWrapper.KeyMapUtilsWrapper.Instance.getDeviceId();

            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = TalkingDataGA.GetDeviceId();
            }

            Debug.LogWarning("getDeviceId " + deviceId);
        }
        catch (Exception e)
        {
            Debug.LogError("getDeviceId error " + e.Message);
            deviceId = TalkingDataGA.GetDeviceId();
        }

        this.account = TDGAProfile.SetProfile(deviceId);
        // The profile is marked anonymous and keyed only by that device id.
        this.account.SetProfileType(ProfileType.ANONYMOUS);
    }

    public override void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        TDGAVirtualCurrency.OnChargeRequest(orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }

    public override void OnChargeSuccess(string orderId)
    {
        TDGAVirtualCurrency.OnChargeSuccess(orderId);
    }

    public override void OnReward(double virtualCurrencyAmount, string reason)
    {
        TDGAVirtualCurrency.OnReward(virtualCurrencyAmount, reason);
    }


    public override void OnPurchase(string iapId)
    {
        // The id is joined with no separator. For example, "gem_pack" gives the event
        // "OnPurchasegem_pack".
        OnEvent("OnPurchase" + iapId);
    }

    public override void OnPurchaseSuccess(string iapId)
    {
        OnEvent("OnPurchaseSuccess" + iapId);
    }


    public override void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
        TDGAItem.OnPurchase(item, itemNumber, priceInVirtualCurrency);


    }

    public override void OnPurchaseSuccess(string item, int itemNumber, double priceInVirtualCurrency)
    {
        TDGAItem.OnPurchase(item, itemNumber, priceInVirtualCurrency);
    }


    public override void OnUse(string item, int itemNumber)
    {
        TDGAItem.OnUse(item, itemNumber);
    }


    public override void OnBegin(string missionId)
    {
        TDGAMission.OnBegin(missionId);
    }

    public override void OnCompleted(string missionId)
    {
        TDGAMission.OnCompleted(missionId);
    }

    public override void OnFailed(string missionId, string cause)
    {
        TDGAMission.OnFailed(missionId, cause);
    }


    public override void OnEvent(string actionId, Dictionary<string, System.Object> parameters)
    {
        TalkingDataGA.OnEvent(actionId, parameters);
    }

    public override void OnEvent(string actionId)
    {
        // A fresh empty dictionary is passed as the event parameters, so every name-only event
        // carries no extra parameters.
        Dictionary<string, object> dict = new Dictionary<string, object>();

        TalkingDataGA.OnEvent(actionId, dict);
    }

    public override void OnEnd()
    {
        TalkingDataGA.OnEnd();
    }

    public override void OnJoinTournament(string id)
    {
        OnEvent("OnJoinTournament" + id);
    }

    public override void OnCompleteTournament(string id)
    {
        OnEvent("OnCompleteTournament" + id);
    }

    public override void OnAdPlay(string id)
    {
        OnEvent("OnAdPlay" + id);
    }

    public override void OnAdClicked(string id)
    {
        OnEvent("OnAdClicked" + id);
    }

    public override void OnAdComplete(string id)
    {
        OnEvent("OnAdComplete" + id);
    }

    public override void OnLogin()
    {
        OnEvent("OnLogin");
    }

    public override void OnLogout()
    {
        OnEvent("OnLogout");
    }

    public override void OnShare(string sharePos = "", string platform = "")
    {
        // Both parts default to empty, giving "OnShare_" when neither is passed. With "shop" and
        // "wechat" the event becomes "OnShareshop_wechat".
        OnEvent("OnShare" + sharePos + "_" + platform);
    }

    public override void OnSharedSuccess(string sharePos = "", string platform = "")
    {
        OnEvent("OnSharedSuccess" + sharePos + "_" + platform);
    }

    public override void OnSharedFailed(string sharePos = "", string platform = "")
    {
        OnEvent("OnSharedFailed" + sharePos + "_" + platform);
    }


}
