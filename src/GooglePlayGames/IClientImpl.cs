namespace GooglePlayGames
{
    using System;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.Native.PInvoke;
    using UnityEngine;

    /// <summary>
    /// Service interface that describes the actual implementation of the Games API.
    ///
    /// All inputs and outputs need to conform to the basic API
    /// </summary>
    internal interface IClientImpl
    {
        /// <summary>
        /// Create a configuration used to construct the PlayGamesPlatform.
        /// </summary>
        /// <returns>The platform configuration.</returns>
        /// <param name="clientConfig">Configuration object built by the PlayGamesClientConfiguration.Builder</param>
        PlatformConfiguration CreatePlatformConfiguration(
            PlayGamesClientConfiguration clientConfig);


        /// <summary>
        /// Creates a token client.
        /// </summary>
        /// <returns>A <see cref="TokenClient"/>.</returns>
        /// <param name="reset">If set to <c>true</c>, resets the current token client (if any).</param>
        TokenClient CreateTokenClient(bool reset);

        /// <summary>
        /// Retrieve current user's statistics and invoke the given handler callback
        ///
        /// </summary>
        /// <returns> Nothing; asynchronously the callback is invoked with the player stats.</returns>
        /// <param name="apiClientPtr">Valid API client pointer (connected).</param>
        /// <param name="callback">Callback to invoke with the player stats.</param>
        void GetPlayerStats(
            IntPtr apiClientPtr,
            Action<CommonStatusCodes, PlayerStats> callback);

        /// <summary>
        /// Set the Gravity for popups.
        /// </summary>
        /// <remarks>Windows and Desktop are no-op as GPGS is
        /// not displayed in game for those platforms.</remarks>
        /// <param name="gravity">What direction to set the Gravity to:
        /// i.e. TOP, LEFT, RIGHT, BOTTOM, CENTER_HORIZONAL</param>
        /// <param name="apiClient">Api client.</param>
        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
    }

    /// <summary>
    /// Progress is passed as a double. The bool callback reports whether the report succeeded.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
