// Stand-in for the analytics services (UnityEngine.Analytics, GameAnalyticsSDK): each event is logged.
using UnityEngine;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>
        /// Always returns Ok and only logs, while Unity Analytics can return other results, for
        /// example when it is disabled or not initialized.
        /// </summary>
        public static AnalyticsResult CustomEvent(string name)
        {
            Debug.Log("Analytics: " + name);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receipt, string signature)
        {
            Debug.Log("Analytics: transaction " + productId + " " + amount + " " + currency);
            return AnalyticsResult.Ok;
        }
    }
}

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName) { Debug.Log("GameAnalytics: " + eventName); }
        public static void SetFacebookId(string id) { Debug.Log("GameAnalytics: user " + id); }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Debug.Log("GameAnalytics: business " + itemId + " " + amount + " " + currency);
        }
    }
}
