/*
 * Static helpers for the platform's social API: sign-in, score reporting and the leaderboard UI.
 */
using UnityEngine;

public class ScoresController {

  	public static void Init(){
		// Activate the Google Play Games platform
		GooglePlayGames.PlayGamesPlatform.Activate();
		Social.localUser.Authenticate((bool success) => {
		});
	}

	public static void ReportScore(long score){
		// Scores are sent only after sign-in, and never from the macOS editor.
		if (Social.localUser.authenticated&&(Application.platform!=RuntimePlatform.OSXEditor)) {
			string leaderboardName = "LEADERBOARD_ID_IOS";
			leaderboardName = "LEADERBOARD_ID_ANDROID";
			Social.ReportScore (score, leaderboardName, (bool success) => {
			});
		}
	}

	public static void ShowLeaderboard(){
		if (Social.localUser.authenticated) {
			Social.ShowLeaderboardUI ();
		}
        else
		{
			// Without sign-in, this only starts authentication; the leaderboard is not shown
			// afterwards.
			Social.localUser.Authenticate((bool success) =>
			                              {
			}
			);
		}
		
	}
}
