namespace Com.Google.Android.Gms.Games.Stats
{
    using Com.Google.Android.Gms.Common.Api;

    /// <summary>
    /// PI wrapper around
    /// com::google::android::gms::games::stats::Stats::LoadPlayerStatsResult
    /// </summary>
    public interface Stats_LoadPlayerStatsResult : Result
    {
        // C# handle for:
        // com::google::android::gms::games::stats::Stats::LoadPlayerStatsResult.getPlayerStats
        PlayerStats getPlayerStats();
    }
}
