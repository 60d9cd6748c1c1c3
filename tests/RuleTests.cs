// The rules that the features rest on: scoring, perfects, revives, game over cadence, challenges and
// storage, each checked where a fault would change what the player gets.
using System;
using System.Collections.Generic;
using System.Linq;
using Heyzap;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from the state that Play's constructor prepares, then calls GameController and
/// the UI directly, so a rule can be checked without playing a run to reach it.
/// </summary>
public class RuleTests : Play
{
    /// <summary>
    /// The stair controller of the stair the game checks next; it changes after each scored
    /// landing, so PerfectZ always reads the current stair's mark.
    /// </summary>
    static StairController Checked => Game.stairToCheck.GetComponent<StairController>();
    static float PerfectZ => Checked.perfect.transform.position.z;

    /// <summary>A landing on the stair to check at z, as PlayerController reports one.</summary>
    static void Land(float z)
    {
        // Only z is written and no frames run, so the score comes from Score judging this position
        // rather than from ball movement.
        Game.player.playerPos.z = z;
        Game.Score();
    }

    static void GameOver()
    {
        // The game-over screen is entered directly, and three frames let it settle before tests
        // read buttons, ad lines or prefs.
        Game.UI.GameplayToGameover(false);
        Host.Frames(3);
    }

    [Fact]
    public void ALandingScoresComboPlusOneUpToFiveAndAMissResetsTheCombo()
    {
        Launch();
        Game.playing = true;
        // Combo 3 to 4 adds 5; a second perfect keeps combo at 4, moves the overflow into
        // comboExtra and adds 5 more, for 10; a landing two units off the mark resets both and
        // adds 1, for 11 over three stairs.
        Game.combo = 3;
        Land(PerfectZ);
        Assert.Equal((4, 0, 5), (Game.combo, Game.comboExtra, Game.score));
        Land(PerfectZ);
        Assert.Equal((4, 1, 10), (Game.combo, Game.comboExtra, Game.score));
        Land(PerfectZ + 2);
        Assert.Equal((0, 0, 11), (Game.combo, Game.comboExtra, Game.score));
        Assert.Equal(3, Game.stairsPassed);
        Assert.Equal("11", Text("GameplayScore"));
    }

    [Fact]
    public void InPerfectJumpsALandingOffTheMarkFails()
    {
        Launch();
        Click("ChallengesButton");
        // Perfects_1 is a challenge in which each landing must be a perfect: the first, on the
        // mark, keeps play going, and the second, off the mark, ends the run.
        Click("Perfects_1");
        Click("StartChallengeButton");
        Land(PerfectZ);
        Assert.True(Game.playing);
        Land(PerfectZ + 2);
        Assert.False(Game.playing);
        Assert.Equal("Challenge\nFailed!", Text("ChallengeStatus"));
    }

    [Fact]
    public void APerfectIsALandingLessThanHalfAUnitFromTheMark()
    {
        Launch();
        float z = PerfectZ;
        // The bound is strict: 0.5 off in either direction fails, and 0.49 passes.
        Assert.False(Checked.CheckPerfect(new Vector3(0, 0, z + 0.5f)));
        Assert.False(Checked.CheckPerfect(new Vector3(0, 0, z - 0.5f)));
        Assert.True(Checked.CheckPerfect(new Vector3(0, 0, z - 0.49f)));
        // A perfect hides the mark, so the same stair cannot give a second perfect, even dead on.
        Assert.False(Checked.perfect.activeSelf);
        Assert.False(Checked.CheckPerfect(new Vector3(0, 0, z)));
    }

    [Fact]
    public void APerfectAtComboThreeClearsTheStairsSpikesForAPointEach()
    {
        Launch();
        Game.playing = true;
        GameObject first = Game.stairToCheck, second = Game.stairs[4];
        // With the random seed fixed at 1, the first stair has two spikes and stairs[4] has three.
        Assert.Equal(2, Scene.Spikes(first.transform).Count());
        Assert.Equal(3, Scene.Spikes(second.transform).Count());
        Game.combo = 2;
        // Combo 2 to 3 adds 4, and combo 3 to 4 on the next checked stair adds 5, for 9.
        Land(PerfectZ);
        Game.combo = 3;
        Land(PerfectZ);
        // With play stopped, the three points added during the 60 frames can come only from the
        // second stair's spikes dropping to y -1, one point each; the first stair's spikes stay at
        // 0.5.
        Game.playing = false;
        Assert.Equal(4 + 5, Game.score);
        Host.Frames(60);
        Assert.All(Scene.Spikes(first.transform), s => Assert.Equal(0.5f, s.localPosition.y));
        Assert.All(Scene.Spikes(second.transform), s => Assert.Equal(-1f, s.localPosition.y));
        Assert.Equal(4 + 5 + 3, Game.score);
    }

    static bool OffersRevive(Action arrange)
    {
        // The scene is reloaded on each call because the scripts keep static state that would
        // carry over between calls.
        Scene.Load();
        Launch();
        Click("PlayButton");
        arrange();
        Game.Miss();
        Host.Frames(121);
        return Shown("ReviveContainer");
    }

    [Fact]
    public void AReviveIsOfferedOnceWithAVideoAtNinetyToAHundredPercentOfTheBestOrEightStairsShort()
    {
        // With a best of 10, scores 9 and 10 fall in the 90 to 100 percent band and 8 and 11 fall
        // outside it; the offer also needs an unused revive and a filled video.
        Assert.True(OffersRevive(() => { Storage.Save("bestScore", 10); Game.score = 9; }));
        Assert.True(OffersRevive(() => { Storage.Save("bestScore", 10); Game.score = 10; }));
        Assert.False(OffersRevive(() => { Storage.Save("bestScore", 10); Game.score = 8; }));
        Assert.False(OffersRevive(() => { Storage.Save("bestScore", 10); Game.score = 11; }));
        Assert.False(OffersRevive(() => Game.score = 0));
        Assert.False(OffersRevive(() => { Storage.Save("bestScore", 10); Game.score = 9; Game.reviveUsed = true; }));
        Assert.False(OffersRevive(() => { Storage.Save("bestScore", 10); Game.score = 9; HZIncentivizedAd.videoFilled = false; }));
        Action challenge = () =>
        {
            Game.gameMode = GameController.GameMode.CHALLENGE;
            Game.challengeCacheStairsCount = 40;
        };
        // In a 40-stair challenge, 32 passed is eight short and gets the offer, and 31 is nine
        // short and does not.
        Assert.True(OffersRevive(() => { challenge(); Game.stairsPassed = 32; }));
        Assert.False(OffersRevive(() => { challenge(); Game.stairsPassed = 31; }));
    }

    [Fact]
    public void TheReviveCountRunningOutSkippingOrALeftVideoEndInGameOver()
    {
        // There are three ways to decline: the countdown runs out after 300 frames, the skip
        // button, or a video that is left before it ends. Each one must reach game over exactly
        // once.
        foreach (Action end in new Action[] {
            () => Host.Frames(300),
            () => Click("SkipReviveButton"),
            () => { HZIncentivizedAd.videoCompleted = false; Click("ReviveButton"); Host.Frame(); } })
        {
            Assert.True(OffersRevive(() => { Storage.Save("bestScore", 10); Game.score = 10; }));
            end();
            Assert.False(Shown("ReviveContainer"));
            Assert.True(Shown("Gameover"));
            Assert.Equal(1, Game.gameoverCount);
        }
    }

    /// <summary>The game overs, counted from 1, at which an interstitial showed.</summary>
    static List<int> Interstitials(int gameOvers, Action<int> before = null)
    {
        var shown = new List<int>();
        for (int i = 1; i <= gameOvers; i++)
        {
            before?.Invoke(i);
            // The count is taken before the game over, so a rise shows that this game over in
            // particular showed an interstitial.
            int lines = Count("ads: interstitial shown");
            GameOver();
            if (Count("ads: interstitial shown") > lines) shown.Add(i);
            Assert.True(Shown("Gameover") || Shown("Challenges"));
            Game.Restart();
        }
        return shown;
    }

    [Fact]
    public void InterstitialsShowEveryThirdGameOverSixthAfterAChallengeAndLaterAfterAVideo()
    {
        Launch();
        Assert.Equal(new[] { 3, 6, 9 }, Interstitials(9));

        Scene.Load();
        Launch();
        // The third game over is played in a challenge and still shows one; the next comes six
        // game overs later, at 9.
        Assert.Equal(new[] { 3, 9 }, Interstitials(9, i => { if (i == 3) Game.gameMode = GameController.GameMode.CHALLENGE; }));

        Scene.Load();
        Launch();
        // A revive before the second game over moves the first interstitial to 4, and the next
        // comes three later, at 7.
        Assert.Equal(new[] { 4, 7 }, Interstitials(7, i => { if (i == 2) { Game.player.deadStair = Game.stairToCheck; Game.Revive(); } }));
    }

    [Fact]
    public void GameOverOffersTheRubiesButtonBeforeAnInterstitialElseAnAffordableBall()
    {
        // 200 rubies are set before the reload so the first game over can offer an affordable
        // ball.
        PlayerPrefs.SetInt("rubies", 200);
        Scene.Load();
        Launch();
        GameOver();
        Assert.False(Shown("RubiesButton"));
        Assert.True(Shown("BallButton"));
        Game.Restart();
        GameOver();
        // The second game over offers the rubies button instead of the ball, and taking it adds
        // 20, for 220.
        Assert.True(Shown("RubiesButton"));
        Assert.False(Shown("BallButton"));
        Click("RubiesButton");
        Host.Frame();
        Assert.Equal(220, PlayerPrefs.GetInt("rubies"));
        Game.Restart();
        GameOver();
        // After the rubies button was taken, the third game over shows no interstitial and goes
        // back to offering the ball.
        Assert.Equal(0, Count("ads: interstitial shown"));
        Assert.False(Shown("RubiesButton"));
        Assert.True(Shown("BallButton"));
    }

    [Fact]
    public void EveryThirdRecordAfterTheFirstApprovesAReviewRequest()
    {
        Launch();
        for (int record = 1; record <= 7; record++)
        {
            Game.score = record;
            GameOver();
            /// <summary>
            /// Scores 1 to 7 are each a new best; only the 4th and 7th records approve a review,
            /// and Restart clears both flags.
            /// </summary>
            Assert.Equal(record == 4 || record == 7, Game.reviewRequestApproved);
            Game.Restart();
            Assert.False(Game.reviewRequestApproved || Game.shouldRequestReview);
        }
        // A score of 3 is below the best of 7, so neither newRecords nor bestScore changes.
        Game.score = 3;
        GameOver();
        Assert.Equal(7, PlayerPrefs.GetInt("newRecords"));
        Assert.Equal(7, PlayerPrefs.GetInt("bestScore"));
    }

    [Fact]
    public void AChallengeSetsTheRunFromItsNumberAndCategory()
    {
        Launch();
        ChallengesController challenges = Game.UI.challengesController;
        // StartChallenge takes the category and then the number: category 0, number 6 gives 65
        // stairs, a 1.625 speed cap, a perfect distance of 1 and a spike density of 0.375;
        // category 1, number 12 gives 50, 1.5, 2 and 0.5.
        challenges.StartChallenge(0, 6);
        Assert.Equal((65, 1.625f, 1, 0.375f, false), (Game.challengeCacheStairsCount, Game.maxGameSpeedMultiplier,
            Game.challengeCacheMaxPerfectDistance, Game.challengeCacheMaxSpikesDensity, Game.player.reverseControls));
        challenges.StartChallenge(1, 12);
        Assert.Equal((50, 1.5f, 2, 0.5f), (Game.challengeCacheStairsCount, Game.maxGameSpeedMultiplier,
            Game.challengeCacheMaxPerfectDistance, Game.challengeCacheMaxSpikesDensity));
        challenges.StartChallenge(2, 12);
        Assert.Equal(100, Game.challengeCacheStairsCount);
        Assert.True(Game.player.reverseControls);
        challenges.StartChallenge(3, 3);
        Assert.Equal(-180f, Game.player.defaultCameraAngle.z);
        Assert.Equal(-180f, Game.player.gameOverCameraAngle.z);

        // None of the stairs built at launch is a finish stair, so the finish can only appear
        // through Generate.
        int finish = Game.stairs.FindIndex(s => s.GetComponent<StairController>().IsFinish());
        Assert.Equal(-1, finish);
        // With the count 12 stairs ahead of stairsPassed, regenerating stairs[11] makes the
        // finish, and one stair later it is regenerated as inactive.
        Game.stairsPassed = Game.challengeCacheStairsCount - 12;
        Game.stairs[11].GetComponent<StairController>().Generate();
        Assert.True(Game.stairs[11].GetComponent<StairController>().IsFinish());
        Game.stairsPassed++;
        Game.stairs[11].GetComponent<StairController>().Generate();
        Assert.False(Game.stairs[11].activeSelf);
    }

    static void Pass(string category, int number)
    {
        ChallengesController challenges = Game.UI.challengesController;
        // The result is staged on the candidate fields the way a finished challenge leaves it, and
        // Refresh then applies it.
        challenges.challengeCandidateCategory = challenges.challenges.FindIndex(c => c.name == category);
        challenges.challengeCandidateNumber = number;
        challenges.challengeCandidatePassed = true;
        challenges.Refresh();
    }

    [Fact]
    public void AChallengePaysFortyRubiesTheFirstTimeOnly()
    {
        Launch();
        Pass("Reverse", 3);
        // A second pass of Reverse_3 adds no rubies, and passed challenges are counted once.
        Pass("Reverse", 3);
        Assert.Equal(40, PlayerPrefs.GetInt("rubies"));
        Assert.True(Host.Find("Reverse_3").transform.GetChild(1).gameObject.activeSelf);
        Assert.Equal(1, Game.UI.challengesController.GetPassedCount());
    }

    [Fact]
    public void AThirdTwoThirdsAndAllChallengesUnlockTheThreeChallengeBalls()
    {
        string[] names = { "Common", "Perfects", "Reverse", "UpsideDown" };
        // There are 48 challenges in all, four categories of 12. Most passes are written straight
        // to PlayerPrefs; the 16th, 32nd and 48th go through Pass after a reload so that the
        // unlock runs. For example, passed 15 is Perfects_4, passed 31 is Reverse_8 and passed 47
        // is UpsideDown_12.
        for (int passed = 0, ball = 1; passed < 48; passed++)
        {
            // Before every step, this checks that the next ball is not yet unlocked, so each
            // unlock happens exactly at its boundary.
            Assert.False(Storage.GetBool("ChallengeBall_" + ball));
            if ((passed + 1) % 16 != 0)
            {
                PlayerPrefs.SetInt(names[passed / 12] + "_" + (passed % 12 + 1), 1);
                continue;
            }
            Scene.Load();
            Launch();
            Pass(names[passed / 12], passed % 12 + 1);
            Assert.True(Storage.GetBool("ChallengeBall_" + ball));
            Assert.Equal("unlocked!", Text("InfoText"));
            Assert.False(Shown("TryButton"));
            Click("EquipButton");
            Assert.Equal("ChallengeBall_" + ball, PlayerPrefs.GetString("ball"));
            ball++;
        }
        Game.UI.ChallengesToMenu();
        // With all 48 passed, the menu shows no attention marker for challenges.
        Assert.False(Shown("ChallengesAttention"));
    }

    [Fact]
    public void StorageStartsWithSoundVibrationAndTheTwoDefaultBallsAndReadsOnlyOneAsTrue()
    {
        Launch();
        Assert.Equal((1, 1, 0), (Storage.sound, Storage.vibration, Storage.bestScore));
        Assert.True(Storage.GetBool("Ball") && Storage.GetBool("WhiteBall"));
        Assert.False(Storage.GetBool("RedBall"));
        // Only a stored 1 reads as true; 2 reads as false.
        PlayerPrefs.SetInt("RedBall", 2);
        Assert.False(Storage.GetBool("RedBall"));
        Assert.Equal("Ball", Storage.GetString("ball", "Ball"));
    }

    [Fact]
    public void EachGameOverShufflesTheColoursButTheFirst()
    {
        Launch();
        List<Color> before = new List<Color>(Game.colors);
        bool moved = false;
        for (int i = 0; i < 6; i++)
        {
            GameOver();
            Assert.Equal(before[0], Game.colors[0]);
            // Sorting both lists by hash code compares them as multisets, so the colours must be
            // rearranged but never added or lost.
            Assert.Equal(before.OrderBy(c => c.GetHashCode()), Game.colors.OrderBy(c => c.GetHashCode()));
            moved |= !before.SequenceEqual(Game.colors);
            Game.Restart();
        }
        // Over six game overs, at least one shuffle must change the order.
        Assert.True(moved);
    }

    [Fact]
    public void SpeedRisesWithTheStairsPassedToItsCap()
    {
        Launch();
        Game.playing = true;
        Game.stairsPassed = 50;
        // One frame lets the controller recompute the speed: 50 stairs give 18.75, and 200 stairs
        // reach the cap of 22.5, checked to three decimal places.
        Host.Frame();
        Assert.Equal(18.75f, Game.gameSpeed, 3);
        Game.stairsPassed = 200;
        Host.Frame();
        Assert.Equal(22.5f, Game.gameSpeed, 3);
    }
}
