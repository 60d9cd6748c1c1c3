// Stand-ins for the native plug-ins and promo services, which can't be had here: the taptic plug-in
// (the stand-in device has no taptic engine), the two cross-promo services (no promo shows but one a
// test puts on screen) and CustomNative (an app is installed when the environment variable
// INSTALLED_APPS lists its scheme; none is by default, so links open on the web). Each writes what it
// is asked.
using System;
using System.Linq;
using UnityEngine;

namespace TapticPlugin
{
    public enum NotificationFeedback { Success, Error }

    public static class TapticManager
    {
        public static bool IsSupport() => false;
        public static void Notification(NotificationFeedback feedback) => Host.Say("taptic: " + feedback);
    }
}

public static class KetchappPromo
{
    /// <summary>Tests may set this to stand for a promo on screen. A new scene starts with none.</summary>
    public static bool showing;
    public static void RequestKetchappPromo() => Host.Say("promo: ketchapp promo asked for, none to show");
    public static bool IsKetchappPromoShowing() => showing;
    public static void LockKetchappPromo() => Host.Say("promo: ketchapp promo locked");
    public static void RemoveKetchappSquare() => Host.Say("promo: ketchapp square removed");
}

public static class TelbetorPromo
{
    public static void FetchTelbetorSquare() => Host.Say("promo: telbetor square asked for, none to show");
    public static void RemoveTelbetorSquare() => Host.Say("promo: telbetor square removed");
}

public static class CustomNative
{
    public static bool CheckURLScheme(string scheme)
    {
        bool installed = (Environment.GetEnvironmentVariable("INSTALLED_APPS") ?? "").Split(',', ' ').Contains(scheme);
        Host.Say("native: " + scheme + (installed ? " is installed" : " is not installed"));
        return installed;
    }
}
