// Stand-in for the TalkingData analytics SDK: accepts calls and does nothing visible; the device id is the engine's device id.
using System.Collections.Generic;
using UnityEngine;

public enum ProfileType { ANONYMOUS }

public static class TalkingDataGA
{
    public static void OnStart(string appId, string channelId) { }
    public static void OnEnd() { }
    public static string GetDeviceId() => SystemInfo.deviceUniqueIdentifier;
    /// <summary>
    /// OnEvent, like the other empty methods here, keeps nothing and sends nothing, unlike the
    /// TalkingData SDK, which reports each event to its analytics service.
    /// </summary>
    public static void OnEvent(string actionId, Dictionary<string, object> parameters) { }
}

public class TDGAProfile
{
    private TDGAProfile() { }

    public static TDGAProfile SetProfile(string profileId) => new TDGAProfile();

    public void SetProfileType(ProfileType type) { }
}

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType) { }
    public static void OnChargeSuccess(string orderId) { }
    public static void OnReward(double virtualCurrencyAmount, string reason) { }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency) { }
    public static void OnUse(string item, int itemNumber) { }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId) { }
    public static void OnCompleted(string missionId) { }
    public static void OnFailed(string missionId, string cause) { }
}
