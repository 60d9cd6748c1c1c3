namespace Com.Google.Android.Gms.Games.Stats {

using Com.Google.Android.Gms.Common.Api;

    /// <summary>
    /// P/Invoke interface to com::google::android::gms::games::stats::Stats
    /// </summary>
public interface Stats
{
    // C# handle for:
    // com::google::android::gms::games::stats::Stats::loadPlayerStats
    PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
}
}
