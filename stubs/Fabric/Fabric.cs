// Stand-in for Fabric's Crashlytics and Answers Unity kits: the keys and events the scripts send, logged.
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        /// <summary>
        /// Kept in memory and logged only; the real kit attaches them to crash reports.
        /// </summary>
        static readonly Dictionary<string, string> keys = new Dictionary<string, string>();
        static string userIdentifier;

        public static void SetKeyValue(string key, string value)
        {
            keys[key] = value;
            Debug.Log("[Crashlytics] SetKeyValue " + key + "=" + value);
        }

        public static void SetUserIdentifier(string identifier)
        {
            userIdentifier = identifier;
            Debug.Log("[Crashlytics] SetUserIdentifier " + identifier);
        }
    }
}

namespace Fabric.Answers
{
    public static class Answers
    {
        /// <summary>
        /// Events are only logged here, with custom attributes nested under customAttributes; the
        /// real kit sends them to its service.
        /// </summary>
        static void Report(string name, Dictionary<string, object> fields, Dictionary<string, object> custom)
        {
            if (custom != null) fields["customAttributes"] = custom;
            Debug.Log("[Answers] " + name + " " + Json.Serialize(fields));
        }

        public static void LogStartCheckout(object totalPrice = null, string currency = null, int? itemCount = null, Dictionary<string, object> customAttributes = null)
        {
            Report("StartCheckout", new Dictionary<string, object> { { "totalPrice", totalPrice }, { "currency", currency }, { "itemCount", itemCount } }, customAttributes);
        }

        public static void LogPurchase(decimal? price = null, string currency = null, bool? success = null, string itemName = null,
            string itemType = null, string itemId = null, Dictionary<string, object> customAttributes = null)
        {
            Report("Purchase", new Dictionary<string, object>
            {
                { "price", price }, { "currency", currency }, { "success", success }, { "itemName", itemName }, { "itemType", itemType }, { "itemId", itemId }
            }, customAttributes);
        }

        public static void LogInvite(string method = null, Dictionary<string, object> customAttributes = null)
        {
            Report("Invite", new Dictionary<string, object> { { "method", method } }, customAttributes);
        }

        public static void LogRating(int? rating = null, string contentName = null, string contentType = null, string contentId = null,
            Dictionary<string, object> customAttributes = null)
        {
            Report("Rating", new Dictionary<string, object>
            {
                { "rating", rating }, { "contentName", contentName }, { "contentType", contentType }, { "contentId", contentId }
            }, customAttributes);
        }
    }
}
