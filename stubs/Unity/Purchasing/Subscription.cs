// Stand-in for Unity IAP (UnityEngine.Purchasing): reading a subscription from a receipt, and the
// JSON reader the receipt checks use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum Result { True, False, Unsupported }

    public static class MiniJson
    {
        /// <summary>
        /// Parses JSON into Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long or double,
        /// bool and null; null for null or invalid text.
        /// </summary>
        public static object JsonDecode(string json)
        {
            if (json == null) {
                return null;
            }
            try {
                using (var doc = JsonDocument.Parse(json)) {
                    return ToObject(doc.RootElement);
                }
            } catch (JsonException) {
                return null;
            }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind) {
            case JsonValueKind.Object:
                var d = new Dictionary<string, object>();
                foreach (var p in e.EnumerateObject()) {
                    d[p.Name] = ToObject(p.Value);
                }
                return d;
            case JsonValueKind.Array:
                var l = new List<object>();
                foreach (var v in e.EnumerateArray()) {
                    l.Add(ToObject(v));
                }
                return l;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                return e.TryGetInt64(out var n) ? n : (object)e.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
            }
        }
    }

    /// <summary>
    /// Reads a receipt of the form {"Store":"GooglePlay","Payload":"{\"json\":\"{...}\"}"} whose inner
    /// json holds productId, purchaseTime and expiryTimeMillis (ms since 1970 UTC, number or string).
    /// </summary>
    public class SubscriptionManager
    {
        readonly Product product;

        /// <summary>
        /// introJson is ignored here, so no introductory price data is ever read, unlike Unity IAP.
        /// </summary>
        public SubscriptionManager(Product product, string introJson)
        {
            this.product = product;
        }

        public SubscriptionInfo getSubscriptionInfo()
        {
            var wrapper = MiniJson.JsonDecode(product.receipt) as Dictionary<string, object>;
            var payload = wrapper == null ? null : MiniJson.JsonDecode(wrapper["Payload"] as string) as Dictionary<string, object>;
            // Only Google Play receipts are read here; Unity IAP also reads App Store receipts and
            // reports failures with its own exception types.
            if (payload == null || !payload.ContainsKey("json")) {
                throw new NotSupportedException("only Google Play form receipts are read here");
            }
            var json = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload["json"]);
            return new SubscriptionInfo((string)json["productId"], FromMillis(json["purchaseTime"]), FromMillis(json["expiryTimeMillis"]));
        }

        static DateTime FromMillis(object ms)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(ms, CultureInfo.InvariantCulture)).UtcDateTime;
        }
    }

    public class SubscriptionInfo
    {
        readonly string productId;
        readonly DateTime purchaseDate;
        readonly DateTime expireDate;

        internal SubscriptionInfo(string productId, DateTime purchaseDate, DateTime expireDate)
        {
            this.productId = productId;
            this.purchaseDate = purchaseDate;
            this.expireDate = expireDate;
        }

        public string getProductId() { return productId; }
        public DateTime getPurchaseDate() { return purchaseDate; }
        public DateTime getExpireDate() { return expireDate; }

        public Result isSubscribed()
        {
            var now = DateTime.UtcNow;
            return purchaseDate <= now && now < expireDate ? Result.True : Result.False;
        }

        public Result isExpired() { return DateTime.UtcNow >= expireDate ? Result.True : Result.False; }
        /// <summary>
        /// isCancelled, isFreeTrial, isAutoRenewing and the introductory price getters below give
        /// fixed values whatever the receipt holds, while Unity IAP derives them from the receipt.
        /// </summary>
        public Result isCancelled() { return Result.False; }
        public Result isFreeTrial() { return Result.Unsupported; }
        public Result isAutoRenewing() { return Result.Unsupported; }

        public TimeSpan getRemainingTime()
        {
            var left = expireDate - DateTime.UtcNow;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }

        public Result isIntroductoryPricePeriod() { return Result.Unsupported; }
        public string getIntroductoryPrice() { return string.Empty; }
        public TimeSpan getIntroductoryPricePeriod() { return TimeSpan.Zero; }
        public long getIntroductoryPricePeriodCycles() { return 0; }
    }
}
