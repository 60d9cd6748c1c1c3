/// <summary>
/// Holds the leaderboard identifier string as a compile-time constant for lookup.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_score = "YOUR_LEADERBOARD_ID";
}
