// One test for each thing the game offers, driven through the example's scene as a player does.
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives the example scene by clicking buttons by name, stepping Host frames and moving
/// the pointer. It then checks what is shown, the texts, the values stored in PlayerPrefs, the
/// fields on Game and the log lines in Host.said.
/// </summary>
public class FeatureTests : Play
{
    /// <summary>With seed 1 the first stair has a spike in the middle: a run left alone lands once
    /// (score 1) and dies on it.</summary>
    static void DieOnFirstStair()
    {
        Click("PlayButton");
        Host.Frames(9);
        // Callers depend on this assert: their later checks (a best of 1, the revive panel, the
        // game over screen) assume the run ended on the first stair with a score of 1.
        Assert.False(Game.playing);
    }

    [Fact]
    public void LaunchWaitsForThePreloaderThenShowsTheMenu()
    {
        // These are stored before Scene.Load, so the launch reads them back. The 42 and 250
        // reappear below as the menu's best score and rubies texts.
        PlayerPrefs.SetInt("bestScore", 42);
        PlayerPrefs.SetInt("rubies", 250);
        PlayerPrefs.SetInt("RedBall", 1);
        Scene.Load();
        // The preloader is still up after 200 frames and gone after 420 in all, so it must end
        // between these two counts.
        Host.Frames(200);
        Assert.True(Shown("Preloader"));
        Assert.False(Shown("Menu"));
        Host.Frames(220);
        Assert.False(Shown("Preloader"));
        Assert.True(Shown("Menu"));
        Assert.Equal("42", Text("MenuBestScore"));
        Assert.Equal("250", Text("Rubies"));
        Assert.True(Shown("ShopAttention"));
        Assert.True(Shown("ChallengesAttention"));
        // The precision of 3 rounds both values to three decimals, so the scale must be 0.125 give
        // or take 0.0005.
        Assert.Equal(1f / 8, Host.Find("ShopProgress").transform.localScale.x, 3);
        // These are fixed counts from the example scene: 12 stairs laid out before play, 11 ball
        // entries in the shop and 52 challenge entries. Changing the content changes them.
        Assert.Equal(12, Game.stairs.Count);
        Assert.Equal(11, Host.Find("BallsContent").transform.childCount);
        Assert.Equal(52, Host.Find("ChallengesContainer").transform.childCount);
        Assert.True(Said("ads: started") && Said("ads: video fetched") && Said("play games: signed in"));
        Assert.True(Said("promo: ketchapp promo asked for, none to show"));

        // A promo that shows and closes, with no video to fill, still lets the timeout end.
        Scene.Load();
        // With no video filled and a promo kept open for 130 frames, the preloader must still be
        // gone 400 frames after the promo closes.
        HZIncentivizedAd.videoFilled = false;
        KetchappPromo.showing = true;
        Host.Frames(130);
        KetchappPromo.showing = false;
        Host.Frames(400);
        Assert.False(Shown("Preloader"));
        Assert.True(Shown("Menu"));
    }

    [Fact]
    public void PlayRunsTheBallUpTheStairsScoringEachLanding()
    {
        Launch();
        Click("PlayButton");
        Assert.False(Shown("Menu"));
        Assert.True(Shown("GameplayScore"));
        Steer(200);
        Assert.True(Game.playing);
        // Over 200 steered frames the ball must land at least 20 times, and the score may run
        // ahead of the landings but never fall behind them.
        Assert.True(Game.stairsPassed >= 20);
        Assert.True(Game.score >= Game.stairsPassed);
        Assert.Equal(Game.score.ToString(), Text("GameplayScore"));
        Assert.True(Game.gameSpeed > Game.defaultGameSpeed);
        // Each landing is expected to put the ball 2 units further along x from its start at x =
        // 4. After 20 landings it is near 44, and the precision of 0 rounds both values to whole
        // numbers.
        Assert.Equal(4 + 2 * Game.stairsPassed, Game.player.transform.position.x, 0);
    }

    [Fact]
    public void DraggingSteersTheBallSidewaysAndReversedInTheReverseChallenge()
    {
        Launch();
        Click("PlayButton");
        Host.Press(0.5f);
        Host.Frame();
        // A move of -0.25 from the press point is expected to carry the ball toward z = 3. It is
        // part way there (1.5 to 3) after 5 frames.
        Host.Move(0.25f);
        Host.Frames(5);
        Assert.InRange(Game.player.transform.position.z, 1.5f, 3f);
        Host.Release();
        Host.Frames(30);
        // The ball is still at z = 3, to one decimal, 30 frames after release, so it holds its
        // place once the finger lifts.
        Assert.Equal(3, Game.player.transform.position.z, 1);

        // A fresh scene keeps the first half's run from carrying into the challenge.
        Scene.Load();
        Launch();
        Click("ChallengesButton");
        Click("Reverse_1");
        Click("StartChallengeButton");
        Host.Press(0.5f);
        Host.Frame();
        Host.Move(0.25f);
        Host.Frames(5);
        // In Reverse_1 the same drag must give the mirror result, a z between -3 and -1.5.
        Assert.InRange(Game.player.transform.position.z, -3f, -1.5f);
    }

    [Fact]
    public void PerfectsRaiseTheComboRepaintAndClearSpikesAndRubies()
    {
        Launch();
        Click("PlayButton");
        int best = 0;
        // The callback runs during the steering and keeps the highest combo reached, which must be
        // 4.
        Steer(200, () => best = System.Math.Max(best, Game.combo));
        // Each ruby its perfects cleared played the collect sound and was added to the stored rubies.
        Assert.Equal(5, Host.said.Count(l => l.StartsWith("sound COLLECT")));
        Assert.Equal(5, PlayerPrefs.GetInt("rubies"));
        Assert.Equal(4, best);
        Assert.Contains(Host.said, l => l.StartsWith("sound COLOR_CHANGE pitch"));
        // Sound lines read "sound NAME pitch P volume V", so this checks PERFECT at pitch 1.6 and
        // volume 0.25 exactly.
        Assert.Contains("sound PERFECT pitch 1.6 volume 0.25", Host.said);
        Assert.Contains(Host.said, l => l.StartsWith("sound SpikeRemoval pitch 1 "));
    }

    [Fact]
    public void ASpikeOrTheStairsEdgeEndsTheRun()
    {
        Launch();
        // The dead colour is read before the run, so the particles must carry the colour the ball
        // had at launch.
        Color dead = Game.player.deadColor;
        DieOnFirstStair();
        Assert.False(Game.player.GetComponent<MeshRenderer>().enabled);
        Assert.False(Game.player.shadow.gameObject.activeSelf);
        Assert.Equal(dead, Game.player.dieParticles.main.startColor);
        Assert.True(Said("vibrate"));
        Assert.True(Said("sound FAIL pitch 1 volume 0.5") && Said("sound FAIL_GAMEOVER pitch 1 volume 1"));

        Scene.Load();
        Launch();
        Click("PlayButton");
        Host.Press(0.5f);
        Host.Frame();
        // A drag of a full -1 from the press point is expected to end the run within 20 frames,
        // with the ball between z = 5.5 and 6.
        Host.Move(-1f);
        Host.Frames(20);
        Assert.False(Game.playing);
        Assert.InRange(Game.player.transform.position.z, 5.5f, 6f);

        // A spike of a later stair, where the ball passes its low point faster.
        Scene.Load();
        Launch();
        Click("PlayButton");
        Steer(600, spikeAt: 33);
        Assert.False(Game.playing);
        // The run must end with 34 stairs passed and the ball still between z = -4.5 and 4.5.
        Assert.Equal(34, Game.stairsPassed);
        Assert.InRange(Game.player.transform.position.z, -4.5f, 4.5f);
    }

    [Fact]
    public void TheRevivePanelCountsDownAndAVideoRevives()
    {
        // Without this stored best, the same death shows Gameover after 61 frames (see
        // GameOverSavesTheBestAndReportsIt). With a best of 1 already stored, the revive panel is
        // expected instead.
        PlayerPrefs.SetInt("bestScore", 1);
        Scene.Load();
        Launch();
        DieOnFirstStair();
        Host.Frames(61);
        Assert.True(Shown("ReviveContainer"));
        // The counter reads 5 after 61 frames and 4 after 60 more, so it counts down once every 60
        // frames.
        Assert.Equal("5", Text("ReviveCounter"));
        Host.Frames(60);
        Assert.Equal("4", Text("ReviveCounter"));
        Click("ReviveButton");
        Assert.True(Said("ads: video shown"));
        Host.Frame();
        Assert.False(Shown("ReviveContainer"));
        // One frame after the video, the start countdown reads 3 and the ball stays still. It
        // reads 1 after 120 frames, two counts later.
        Assert.Equal("3", Text("StartFromReviveCounter"));
        Assert.False(Game.player.moving);
        Host.Frames(120);
        Assert.Equal("1", Text("StartFromReviveCounter"));
        Host.Frames(62);
        // After 62 more frames the countdown is gone and the ball moves again in a live run.
        Assert.False(Shown("StartFromReviveCounter"));
        Assert.True(Game.playing && Game.player.moving);
        Assert.True(Game.reviveUsed);
    }

    [Fact]
    public void GameOverSavesTheBestAndReportsIt()
    {
        Launch();
        DieOnFirstStair();
        Host.Frames(61);
        Assert.True(Shown("Gameover"));
        Assert.Equal("1", Text("BestScore"));
        Assert.Equal(1, PlayerPrefs.GetInt("bestScore"));
        // The score of 1 must be reported once the game over screen is up.
        Assert.True(Said("play games: score 1 reported to LEADERBOARD_ID_ANDROID"));
        Assert.True(Said("ads: banner shown at the bottom"));
        // Both buttons stay hidden on this first game over. The next test only sees RubiesButton
        // after a second death and a skipped revive.
        Assert.False(Shown("RubiesButton"));
        Assert.False(Shown("BallButton"));
        Image icon = Host.Find("SocialIcon").GetComponent<Image>();
        // The icon may be either sprite, so the test accepts both.
        Assert.True(icon.sprite == Game.UI.fb || icon.sprite == Game.UI.instagram);
    }

    [Fact]
    public void RestartGoesBackToTheMenuWithFreshStairs()
    {
        Launch();
        // Restart must rebuild from the same first colour, so colors[0] captured at launch must
        // match after the restart.
        Color first = Game.colors[0];
        DieOnFirstStair();
        Host.Frames(61);
        Click("RestartButton");
        Assert.True(Shown("Menu"));
        Assert.False(Shown("Gameover"));
        // The stairs are expected to start again from x = 0, with the ball back at (4, 3, 0) and
        // the score text at 0.
        Assert.Equal(0, Game.stairs[0].transform.position.x);
        Assert.Equal(new Vector3(4, 3, 0), Game.player.transform.position);
        Assert.Equal(first, Game.colors[0]);
        Assert.Equal("0", Text("GameplayScore"));
    }

    [Fact]
    public void AVideoGivesTwentyRubiesAndAFailedOneShakesTheButtons()
    {
        Launch();
        DieOnFirstStair();
        Host.Frames(61);
        Click("RestartButton");
        // The second death happens with a best of 1 now stored, which brings the revive panel.
        // Skipping it leads to the game over with RubiesButton.
        DieOnFirstStair();
        Host.Frames(61);
        Click("SkipReviveButton");
        Assert.True(Shown("RubiesButton"));
        Click("RubiesButton");
        Host.Frame();
        Assert.True(Said("ads: video completed"));
        // The stored count is 20 one frame after the video, while the Rubies text only reads 20
        // after 90 more frames.
        Assert.Equal(20, PlayerPrefs.GetInt("rubies"));
        Host.Frames(90);
        Assert.Equal("20", Text("Rubies"));
        Assert.False(Shown("RubiesButton"));

        // From here videos end without completing, so the shop's video must leave rubies at 20 and
        // play NEGATIVE.
        HZIncentivizedAd.videoCompleted = false;
        Click("RestartButton");
        Click("ShopButton");
        Click("ShopRubiesButton");
        Host.Frame();
        Assert.Equal(20, PlayerPrefs.GetInt("rubies"));
        Assert.True(Said("sound NEGATIVE pitch 1 volume 1"));

        HZIncentivizedAd.videoFilled = false;
        Click("ShopBackButton");
        Click("ShopButton");
        // With no video filled, Host.Click must return false for the shop's rubies button, and the
        // button must show its lockedColor.
        Assert.False(Host.Click("ShopRubiesButton"));
        Assert.Equal(Host.Find("ShopRubiesButton").GetComponent<VideoAdsButton>().lockedColor, Host.Find("ShopRubiesButton").GetComponent<Image>().color);
    }

    [Fact]
    public void TheShopSellsAndEquipsBalls()
    {
        Launch();
        Click("ShopButton");
        Assert.True(Shown("Shop"));
        Click("RedBall");
        // RedBall must stay unowned when bought without enough rubies, and NEGATIVE must play.
        Assert.False(Storage.GetBool("RedBall"));
        Assert.True(Said("sound NEGATIVE pitch 1 volume 1"));

        PlayerPrefs.SetInt("rubies", 250);
        Click("ChimeBall");
        // ChimeBall costs 200 (250 becomes 50), and buying it also equips it.
        Assert.True(Storage.GetBool("ChimeBall"));
        Assert.Equal(50, PlayerPrefs.GetInt("rubies"));
        Assert.Equal("ChimeBall", PlayerPrefs.GetString("ball"));
        GameObject chime = Game.UI.shopController.GetItemPrefabById("ChimeBall");
        // The equipped ball takes the prefab's shared material, hit sounds and dead colour.
        Assert.Equal(chime.GetComponent<MeshRenderer>().sharedMaterial, Game.player.GetComponent<MeshRenderer>().sharedMaterial);
        Assert.Equal(chime.GetComponent<AdvancedBallInfo>().hitSounds, Game.player.hitSounds);
        Assert.Equal(chime.GetComponent<AdvancedBallInfo>().deadColor, Game.player.deadColor);
        // Once ChimeBall is owned, child 0 of its shop entry is hidden.
        Assert.False(Host.Find("ChimeBall").transform.GetChild(0).gameObject.activeSelf);

        // The first click on Ball equips it, which leaves hitSounds null. A second click on the
        // equipped ball leaves the shop for the menu.
        Click("Ball");
        Assert.Equal("Ball", PlayerPrefs.GetString("ball"));
        Assert.Null(Game.player.hitSounds);
        Click("Ball");
        Assert.False(Shown("Shop"));
        Assert.True(Shown("Menu"));

        // Back from the shop before the menu has popped in, it still pops in to full size.
        Click("ShopButton");
        Click("ShopBackButton");
        Host.Frames(90);
        Assert.Equal(1, Host.Find("Logo").transform.localScale.x, 3);
    }

    [Fact]
    public void ASocialBallOpensItsPageAndUnlocks()
    {
        Launch();
        Click("ShopButton");
        Click("Instagram");
        // The page opens through a startActivity line in the log, and the ball is then owned and
        // equipped.
        Assert.Contains(Host.said, l => l.StartsWith("android: ") && l.Contains("startActivity") && l.Contains("https://www.instagram.com/samplestudio"));
        Assert.True(Storage.GetBool("Instagram"));
        Assert.Equal("Instagram", PlayerPrefs.GetString("ball"));
    }

    [Fact]
    public void AChallengeBallCanBeTriedForOneRun()
    {
        Launch();
        Mesh ballMesh = Game.player.GetComponent<MeshFilter>().sharedMesh;
        Click("ShopButton");
        Click("ChallengeBall_1");
        Assert.True(Shown("InfoPanel"));
        // The info text counts finished challenges against the 16 needed, so with none finished
        // there is no EquipButton.
        Assert.Equal("complete\n16 challenges\n0 / 16", Text("InfoText"));
        Assert.False(Shown("EquipButton"));
        Click("TryButton");
        // One frame lets the tried ball's mesh reach the player.
        Host.Frame();
        Mesh tried = Game.UI.shopController.GetItemPrefabById("ChallengeBall_1").GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(tried, Game.player.GetComponent<MeshFilter>().sharedMesh);
        Assert.True(Shown("Menu"));
        DieOnFirstStair();
        Host.Frames(61);
        Click("RestartButton");
        // After one run and a restart, the mesh and the stored ball go back to Ball.
        Assert.Equal(ballMesh, Game.player.GetComponent<MeshFilter>().sharedMesh);
        Assert.Equal("Ball", PlayerPrefs.GetString("ball"));
    }

    [Fact]
    public void AChallengeRunsToItsFinishAndPaysOnce()
    {
        // Seed 4 is set before Scene.Load, which fixes the challenge stairs. The 600-frame Steer
        // must reach the finish with this seed.
        UnityEngine.Random.InitState(4);
        Scene.Load();
        Launch();
        Click("ChallengesButton");
        Assert.True(Shown("Challenges"));
        Assert.False(Shown("Menu"));
        Click("Common_1");
        Assert.True(Shown("ChallengeStartup"));
        Assert.Equal(35, Game.challengeCacheStairsCount);
        Click("StartChallengeButton");
        Assert.Equal(GameController.GameMode.CHALLENGE, Game.gameMode);
        Steer(600);
        Assert.Equal("Challenge\nComplete!", Text("ChallengeStatus"));
        // The status shows first. 125 frames later the challenge list is back, Common_1 is stored
        // as done and 40 rubies are paid from none.
        Host.Frames(125);
        Assert.True(Shown("Challenges"));
        Assert.True(Storage.GetBool("Common_1"));
        Assert.Equal(40, PlayerPrefs.GetInt("rubies"));
        // Child 1 of an entry is shown only for a finished challenge.
        Assert.True(Host.Find("Common_1").transform.GetChild(1).gameObject.activeSelf);
        Assert.False(Host.Find("Common_2").transform.GetChild(1).gameObject.activeSelf);
        Click("ChallengesBackButton");
        Assert.True(Shown("Menu"));

        Click("ChallengesButton");
        Click("Common_2");
        Click("StartChallengeButton");
        Host.Press(0.5f);
        Host.Frame();
        // The same full drag used in ASpikeOrTheStairsEdgeEndsTheRun must now fail the challenge.
        Host.Move(-1f);
        Host.Frames(20);
        Assert.True(Shown("ChallengeStatus"));
        Assert.Equal("Challenge\nFailed!", Text("ChallengeStatus"));
    }

    [Fact]
    public void SettingsToggleSoundVibrationAndNightMode()
    {
        Launch();
        Click("SettingsButton");
        Assert.True(Shown("SoundButton") && Shown("VibrationButton") && Shown("NightmodeButton"));
        Assert.False(Shown("SoundOff"));
        Assert.False(Shown("VibrationOff"));
        Click("VibrationButton");
        Assert.True(Shown("VibrationOff"));
        // Turning vibration off must not vibrate, and turning it back on vibrates once, so the
        // count is 1.
        Assert.False(Said("vibrate"));
        Click("VibrationButton");
        Assert.False(Shown("VibrationOff"));
        Assert.Equal(1, Count("vibrate"));

        Click("SoundButton");
        Assert.True(Shown("SoundOff"));
        // With sound off, toggling night mode must add no sound lines.
        int lines = Host.said.Count(l => l.StartsWith("sound "));
        Click("NightmodeButton");
        Assert.Equal(lines, Host.said.Count(l => l.StartsWith("sound ")));
        Assert.True(Shown("NightmodeOn"));
        Assert.Equal(Game.UI.nightColor, Game.player.cam.backgroundColor);
        Assert.Equal(Game.UI.nightColor, RenderSettings.fogColor);
        // While night mode is on, the settings button takes dayColor.
        Assert.Equal(Game.UI.dayColor, Host.Find("SettingsButton").GetComponent<Image>().color);
        // After night mode is switched on, WhiteBall is the stored ball.
        Assert.Equal("WhiteBall", PlayerPrefs.GetString("ball"));

        Click("SettingsButton");
        Assert.False(Shown("SoundButton"));
    }

    [Fact]
    public void TheLeaderboardOpensWhenSignedInElseSignInStarts()
    {
        System.Environment.SetEnvironmentVariable("PLAY_GAMES_SIGNIN", "refused");
        Launch();
        DieOnFirstStair();
        Host.Frames(61);
        Click("LeaderboardButton");
        // By now two refusals are logged, one of them from the button, with no score reported and
        // no board opened.
        Assert.Equal(2, Count("play games: sign-in refused"));
        Assert.DoesNotContain(Host.said, l => l.StartsWith("play games: score") || l.StartsWith("play games: leaderboard"));

        // Clearing the variable lets the next sign-in succeed. The first click only signs in, and
        // the second opens the board, which is empty here.
        System.Environment.SetEnvironmentVariable("PLAY_GAMES_SIGNIN", null);
        Click("LeaderboardButton");
        Assert.True(Said("play games: signed in"));
        Assert.DoesNotContain(Host.said, l => l.StartsWith("play games: leaderboard"));
        Click("LeaderboardButton");
        Assert.True(Said("play games: leaderboard empty"));
    }

    [Fact]
    public void TheSocialButtonOpensThePageOfItsIcon()
    {
        Launch();
        DieOnFirstStair();
        Host.Frames(61);
        bool facebook = Host.Find("SocialIcon").GetComponent<Image>().sprite == Game.UI.fb;
        Click("SocialButton");
        // The expected web page depends on which icon the game over screen drew.
        string page = facebook ? "https://www.facebook.com/samplestudio" : "https://www.instagram.com/samplestudio";
        Assert.Contains(Host.said, l => l.Contains("startActivity") && l.Contains(page));

        // With both apps listed as installed, the button must open the app's own link instead of
        // the web page.
        System.Environment.SetEnvironmentVariable("INSTALLED_APPS", "com.facebook.katana,com.instagram.android");
        Click("SocialButton");
        string app = facebook ? "fb://page/100000000000000" : "instagram://user?username=samplestudio";
        Assert.Contains(Host.said, l => l.Contains("startActivity") && l.Contains(app));
    }

    [Fact]
    public void StorageIsReadBackOnTheNextLaunch()
    {
        Launch();
        Click("SettingsButton");
        Click("SoundButton");
        Click("VibrationButton");
        Click("NightmodeButton");
        DieOnFirstStair();
        Host.Frames(61);

        Scene.Load();
        Launch();
        // Sound and vibration read back as 0 on the next launch after being switched off.
        Assert.Equal(0, Storage.sound);
        Assert.Equal(0, Storage.vibration);
        Assert.Equal("1", Text("MenuBestScore"));
        Assert.True(Host.Find("NightmodeOn").activeSelf);
        Assert.Equal(Game.UI.nightColor, Game.player.cam.backgroundColor);
        GameObject white = Game.UI.shopController.GetItemPrefabById("WhiteBall");
        // The night mode ball, WhiteBall, is still equipped after the relaunch.
        Assert.Equal(white.GetComponent<MeshFilter>().sharedMesh, Game.player.GetComponent<MeshFilter>().sharedMesh);
        Click("SettingsButton");
        Assert.True(Shown("SoundOff") && Shown("VibrationOff"));
    }
}
