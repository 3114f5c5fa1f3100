// Stand-in for Unity IAP's subscription reader (UnityEngine.Purchasing: SubscriptionManager, SubscriptionInfo, Result): reads a Google Play receipt's purchase time, renewal flag, trial flag and periods (skuDetails, when the receipt carries them); no receipt, or one of another store, reads as not subscribed.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine.Purchasing
{
    public enum Result { True, False }

    public class SubscriptionManager
    {
        readonly string receipt;
        readonly string introJson;

        public SubscriptionManager(string receipt, string id, string intro_json)
        {
            this.receipt = receipt;
            introJson = intro_json;
        }

        public SubscriptionInfo getSubscriptionInfo() => new SubscriptionInfo(receipt, introJson, DateTime.UtcNow);
    }

    public class SubscriptionInfo
    {
        readonly bool subscribed, cancelled, freeTrial;
        readonly DateTime purchaseDate, expireDate;
        readonly TimeSpan period, freeTrialPeriod, remaining;
        readonly string introJson;

        internal SubscriptionInfo(string receipt, string intro_json, DateTime now)
        {
            introJson = intro_json;
            var wrapper = MiniJson.JsonDecode(receipt) as Dictionary<string, object>;
            if (wrapper == null || !(wrapper.GetValueOrDefault("Store") is string store) || store != GooglePlay.Name) return;
            var payload = MiniJson.JsonDecode(wrapper.GetValueOrDefault("Payload") as string) as Dictionary<string, object>;
            var purchase = MiniJson.JsonDecode(payload?.GetValueOrDefault("json") as string) as Dictionary<string, object>;
            if (purchase == null || (purchase.GetValueOrDefault("purchaseState") is long state && state != 0)) return;
            var details = MiniJson.JsonDecode(payload.GetValueOrDefault("skuDetails") as string) as Dictionary<string, object>;
            var developerPayload = MiniJson.JsonDecode(purchase.GetValueOrDefault("developerPayload") as string) as Dictionary<string, object>;

            purchaseDate = DateTimeOffset.FromUnixTimeMilliseconds(purchase.GetValueOrDefault("purchaseTime") is long ms ? ms : 0).UtcDateTime;
            bool autoRenewing = purchase.GetValueOrDefault("autoRenewing") is bool renewing && renewing;
            cancelled = !autoRenewing;
            freeTrial = developerPayload?.GetValueOrDefault("is_free_trial") is bool trial && trial;
            freeTrialPeriod = Add(purchaseDate, details?.GetValueOrDefault("freeTrialPeriod") as string) - purchaseDate;

            // Google Play hands the app only the subscriptions it holds: with no period known, a held one is current.
            string iso = details?.GetValueOrDefault("subscriptionPeriod") as string;
            if (Add(purchaseDate, iso) == purchaseDate)
            {
                subscribed = true;
                return;
            }
            DateTime start = purchaseDate;
            expireDate = Add(start, iso);
            while (autoRenewing && expireDate <= now)
            {
                start = expireDate;
                expireDate = Add(start, iso);
            }
            period = expireDate - start;
            subscribed = now < expireDate;
            remaining = subscribed ? expireDate - now : TimeSpan.Zero;
        }

        // The date an ISO 8601 period such as "P1M" or "P1W3D" after the given one; the same date for no period.
        static DateTime Add(DateTime date, string iso)
        {
            Match m = Regex.Match(iso ?? "", @"^P(?:(\d+)Y)?(?:(\d+)M)?(?:(\d+)W)?(?:(\d+)D)?$");
            if (!m.Success) return date;
            int Part(int i) => m.Groups[i].Success ? int.Parse(m.Groups[i].Value) : 0;
            return date.AddYears(Part(1)).AddMonths(Part(2)).AddDays(7 * Part(3) + Part(4));
        }

        static Result Of(bool value) => value ? Result.True : Result.False;

        public Result isSubscribed() => Of(subscribed);
        public Result isExpired() => Of(!subscribed);
        public Result isCancelled() => Of(cancelled);
        public Result isFreeTrial() => Of(freeTrial);
        public DateTime getPurchaseDate() => purchaseDate;
        // A Google Play receipt carries no cancel date.
        public DateTime getCancelDate() => default;
        public TimeSpan getRemainingTime() => remaining;
        public TimeSpan getSubscriptionPeriod() => period;
        public TimeSpan getFreeTrialPeriod() => freeTrialPeriod;
        public string getSubscriptionInfoJsonString() => introJson;
    }
}
