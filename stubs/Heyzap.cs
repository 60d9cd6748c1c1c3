// Stand-in for the Heyzap ads SDK, which can't be had here. Nothing shows: each call writes a line,
// and Show answers the listener on a later frame, after it has returned, as a real ad does. A video
// is available once the SDK is started and a video fetched, and the viewer watches it to the end.
// Tests may change both through videoFilled and videoCompleted; the environment variable
// HEYZAP_VIDEO ("none" or "incomplete") sets them for the example.
using System;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        internal static bool started;

        public static void Start(string publisherId, int options)
        {
            started = true;
            Host.Say("ads: started");
        }

        public static void HideDebugLogs() => Host.Say("ads: debug logs hidden");
        public static void HideThirdPartyDebugLogs() => Host.Say("ads: third-party debug logs hidden");

        internal static void Reset()
        {
            started = false;
            HZIncentivizedAd.Reset();
            HZInterstitialAd.listener = null;
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        static AdDisplayListener listener;
        static bool fetched;
        public static bool videoFilled, videoCompleted;

        static HZIncentivizedAd() => Reset();

        internal static void Reset()
        {
            string setting = Environment.GetEnvironmentVariable("HEYZAP_VIDEO");
            videoFilled = setting != "none";
            videoCompleted = setting != "incomplete";
            fetched = false;
            listener = null;
        }

        public static void Fetch()
        {
            fetched = true;
            Host.Say("ads: video fetched");
        }

        public static bool IsAvailable() => HeyzapAds.started && fetched && videoFilled;
        public static void SetDisplayListener(AdDisplayListener l) => listener = l;

        public static void Show()
        {
            if (!IsAvailable())
            {
                Host.Say("ads: no video to show");
                return;
            }
            Host.Say("ads: video shown");
            string result = videoCompleted ? "incentivized_result_complete" : "incentivized_result_incomplete";
            Host.Later(() =>
            {
                Host.Say("ads: video " + (videoCompleted ? "completed" : "left early"));
                listener?.Invoke(result, "default");
            });
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        internal static AdDisplayListener listener;

        public static bool IsAvailable() => HeyzapAds.started;
        public static void SetDisplayListener(AdDisplayListener l) => listener = l;

        public static void Show()
        {
            Host.Say("ads: interstitial shown");
            Host.Later(() =>
            {
                listener?.Invoke("show", "default");
                Host.Later(() =>
                {
                    Host.Say("ads: interstitial closed");
                    listener?.Invoke("hide", "default");
                });
            });
        }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";
        public string Position;
    }

    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions options) => Host.Say("ads: banner shown at the " + options.Position);
    }
}
