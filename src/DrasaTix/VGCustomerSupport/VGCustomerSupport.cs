/*
 * Opens a support web page in the device's browser and passes app and device details as query
 * parameters. OpenSupportSite builds the URL from the base address and the values returned by the
 * getters. Initialize replaces the base address, so it must be called before OpenSupportSite for
 * the new address to be used.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace DrasaTix.VGCustomerSupport
{
    public class VGCustomerSupport : MonoBehaviour
    {
        private string SupportAddress = "http://m.support.games-studio.example/support.php";

        /// <summary>
        /// The url is not checked, so whatever is passed goes straight into the opened URL.
        /// </summary>
        public void Initialize(string url)
        {
            SupportAddress = url;
        }

        private static string GetAppId()
        {
            return "";
        }

        private static string GetGameVersion()
        {
            return Application.version;
        }

        private static string GetAccountID()
        {
            return "";
        }

        private static string GetDeviceID()
        {
            return "";
        }

        private static string GetDeviceModel()
        {
            return SystemInfo.deviceModel.Trim();
        }

        private static string GetSwrveID()
        {
            return "";
        }

        private static string GetOsName()
        {
            return "android";
        }

        private static string GetOsVersion()
        {
            return SystemInfo.operatingSystem;
        }

        private string GetStoreID()
        {
            int storeId = 0;
            // Only Google Play maps to 1, and every other store maps to 0.
            if (UnityEngine.Purchasing.StandardPurchasingModule.Instance().appStore == UnityEngine.Purchasing.AppStore.GooglePlay)
                storeId = 1;

            return storeId.ToString();
        }

        public void OpenSupportSite()
        {
            // Only the device model is URL-escaped, and all other values are inserted as they are.
            // The argument order must match the format indexes 1 to 9.
            Application.OpenURL(String.Format("{0}?appid={1}&aid={2}&did={3}&sid={4}&dm={5}&osn={6}&osv={7}&storeid={8}&gv={9}",
                SupportAddress,
                GetAppId(),
                GetAccountID(),
                GetDeviceID(),
                GetSwrveID(),
                WWW.EscapeURL(GetDeviceModel()),
                GetOsName(),
                GetOsVersion(),
                GetStoreID(),
                GetGameVersion()));
        }
    }
}
