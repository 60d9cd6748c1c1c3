namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Where the SDK should look for data.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Give preference to a cached copy on the device (if the data
        /// is cached and not too old). Otherwise, fetch a live
        /// copy from the network (fail if the network is not available).
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Always fetch fresh data from the network. Don't fall back to
        /// cached data (fail if the network is not available).
        /// </summary>
        ReadNetworkOnly = 1
    }
}
