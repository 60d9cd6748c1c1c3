// Stand-in for the Google Play Games plug-in, which can't be had here. Activate makes it the
// platform that Social reaches: sign-in succeeds, unless the environment variable PLAY_GAMES_SIGNIN
// is "refused", each board keeps its best score, and the leaderboard is written as a line. The
// types that IClientImpl.cs and the Com.Google.Android.Gms interfaces in src/ name stay empty:
// nothing calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        bool signedIn;
        readonly Dictionary<string, long> boards = new Dictionary<string, long>();

        public static void Activate()
        {
            Social.Active = new PlayGamesPlatform();
            Host.Say("play games: activated");
        }

        public ILocalUser localUser => this;
        public bool authenticated => signedIn;

        public void Authenticate(Action<bool> callback)
        {
            signedIn = Environment.GetEnvironmentVariable("PLAY_GAMES_SIGNIN") != "refused";
            Host.Say(signedIn ? "play games: signed in" : "play games: sign-in refused");
            callback(signedIn);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!signedIn)
            {
                callback(false);
                return;
            }
            boards[board] = Math.Max(score, boards.TryGetValue(board, out long best) ? best : 0);
            Host.Say($"play games: score {score} reported to {board}");
            callback(true);
        }

        public void ShowLeaderboardUI() =>
            Host.Say("play games: leaderboard " + (boards.Count == 0 ? "empty" : string.Join(", ", boards.Select(b => b.Key + " " + b.Value))));
    }

    public class TokenClient { }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration { }
    public enum CommonStatusCodes { }
    public class PlayerStats { }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration { }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class GoogleApiClient { }
    public class PendingResult<R> { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats { }
    public class Stats_LoadPlayerStatsResultObject { }
}
