// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): the events the scripts send, logged.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    /// <summary>
    /// Events are only logged here and nothing is sent to the GameAnalytics service.
    /// </summary>
    public static class GameAnalytics
    {
        static void Report(string text) { Debug.Log("[GameAnalytics] " + text); }

        public static void NewDesignEvent(string eventName)
        {
            Report("DesignEvent " + eventName);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
        {
            Report("ProgressionEvent " + progressionStatus + " " + progression01 + ":" + progression02 + ":" + progression03);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Report("BusinessEventGooglePlay " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType
                + " receipt " + receipt + " signature " + signature);
        }
    }
}
