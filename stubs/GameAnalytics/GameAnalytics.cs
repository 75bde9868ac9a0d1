// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): prints each event on one line instead of sending it.
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }

    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName)
        {
            Print("design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Print("design " + eventName + " = " + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01)
        {
            Print("progression " + status + " " + progression01);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Print("resource " + flowType + " " + currency + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + itemType + ":" + itemId);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            // The receipt and signature are dropped here, while the SDK sends them with the
            // business event.
            Print("business " + currency + " " + amount + " cents " + itemType + ":" + itemId + " cart " + cartType);
        }

        private static void Print(string line)
        {
            Debug.Log("[GameAnalytics] " + line);
        }
    }
}
