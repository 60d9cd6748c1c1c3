// Stand-in for the GameAnalytics SDK, which can't be had here: each event is written as a line.
// The SDK's enums ship with the scripts in src/GameAnalyticsSDK and are compiled into this library.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName) => Host.Say("analytics: " + eventName);
        public static void NewDesignEvent(string eventName, float eventValue) => Host.Say($"analytics: {eventName} = {eventValue}");
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02) =>
            Host.Say($"analytics: progression {status} {progression01} {progression02}");
    }
}
