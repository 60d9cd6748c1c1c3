/*
 * Runs the core loop of a stair-hopping game in one Unity scene. Start fills pools of spikes,
 * rubies and twelve stairs, then resets the board, and Update raises gameSpeed along the
 * difficulty curve while playing and drives the player each frame. Score judges each landing on
 * stairToCheck, updates combo and score, and moves the bottom stair to the top through LoopStairs.
 * A failed run passes through Miss, an optional revive paid for with a rewarded video, and
 * Gameover, which counts runs to time interstitials, the banner and review requests. Video results
 * come back through the Heyzap listeners set in InitAds, and currentVideoAdTarget, set just before
 * each Show, decides what they unlock.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GameAnalyticsSDK;
using Heyzap;

public class GameController : MonoBehaviour {

	/// <summary>
	/// Assigned in Start, so it stays null until this component's Start has run.
	/// </summary>
	public static GameController instance;

    /// <summary>
    /// Update scales defaultGameSpeed by up to this factor: 1.5 times 15 gives a top speed of 22.5.
    /// Each non-challenge StartGame overwrites it with minimumGameSpeedMultiplier.
    /// </summary>
    public float maxGameSpeedMultiplier = 1.5f;
    public float minimumGameSpeedMultiplier = 1.5f;
    public float defaultGameSpeed = 15f;
    /// <summary>
    /// The gameoverCount at which Gameover next shows an interstitial. Start sets it to
    /// gameoversPerAd, and it moves 3 further each time it is reached, or 6 in challenge mode. A
    /// revive or a rubies video sets it to gameoverCount plus 3.
    /// </summary>
    private int interstitielGameoverCount = 3;
    private int gameoversPerAd = 3;
    /// <summary>
    /// Spacing for telbetorSquareGameoverCount. Gameover fetches one gameover before that threshold
    /// is reached.
    /// </summary>
    private int gameoversPerTelbetorSquare = 7;
    private int rubiesPerVideo = 20;
    /// <summary>
    /// Index in stairs of the stair judged on the next landing. ResetStair generates the stairs
    /// below this index with the first Generate flag and the rest with the second.
    /// </summary>
    private int defaultStairToCheck = 3;
    
    public UIController UI;

    [HideInInspector]
    public SoundController soundController;

    public GameObject stairPrefab;
    public GameObject spikePrefab;
    public GameObject rubyPrefab;

    [HideInInspector]
    public float stairWidth;
    [HideInInspector]
    public float stairHeight;
    public Vector3 defaultStairSpawnPosition;
    public PlayerController player;
	public List<GameObject> stairs;
    /// <summary>
    /// The stair objects are only repositioned and regenerated, never destroyed, so exactly this
    /// many exist.
    /// </summary>
    private const int POOL_SIZE = 12;
    /// <summary>
    /// Holds only idle objects: Rent takes from the front and activates, Free appends and
    /// deactivates.
    /// </summary>
    public List<GameObject> spikesPool;
    public List<GameObject> rubiesPool;

    [HideInInspector]
    public float gameSpeed;

    [HideInInspector]
    public int combo;
    [HideInInspector]
    public int comboExtra;
    [HideInInspector]
    public int score;
    [HideInInspector]
    public bool newRecord;
    [HideInInspector]
    public int stairsPassed;
    [HideInInspector]
    public bool playing;
    [HideInInspector]
    public bool reviveUsed;
    [HideInInspector]
    public int gameoverCount;
    int telbetorSquareGameoverCount;
    public AnimationCurve difficulty;

    /// <summary>
    /// Written by TryTry, TryRevive and TryRubies right before HZIncentivizedAd.Show; the video
    /// listeners switch on it.
    /// </summary>
    private VideoAdTarget currentVideoAdTarget;
    private enum VideoAdTarget
    {
        NONE,
        REVIVE,
        RUBIES,
        TRY
    }

    [HideInInspector]
    public bool shouldRequestReview;
    [HideInInspector]
    public bool reviewRequestApproved;

    /// <summary>
    /// Repaint steps through these colours in order. Gameover shuffles every entry except the
    /// first.
    /// </summary>
    public List<Color> colors;
    /// <summary>
    /// Reset sets this to colors.Count-1 so that the initial Repaint wraps it to 0 and starts on
    /// the first colour.
    /// </summary>
    int currentColorStep;

    public enum GameMode
    {
        DEFAULT, CHALLENGE, GOLD_RUSH
    }

    [HideInInspector]
    public GameObject stairToCheck;
    public GameMode gameMode;

    public Gradient rainbow;

    public float challengeCacheMaxSpeedMultiplier;
    public int challengeCacheMaxPerfectDistance;
    /// <summary>
    /// Update and Miss read these challenge values; they are not assigned in this class.
    /// </summary>
    public float challengeCacheMaxSpikesDensity = 0;
    public int challengeCacheStairsCount = 0;
    public bool hasCompleteStair = false;
    public ParticleSystem challengeCompleteParticles;

    /// <summary>
    /// True only when the Taptic plugin reports support and the device model string has one of the
    /// two prefixes checked in Start. Otherwise vibration falls back to Handheld.Vibrate.
    /// </summary>
    bool tapticSupported = false;

    private void Start()
    {
        instance = this;

        soundController = GetComponent<SoundController>();
        // Storage must be initialised before the shop reads the saved "ball" value below.
        Storage.Init();
        
        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;

        if(TapticPlugin.TapticManager.IsSupport())
        {
            if(SystemInfo.deviceModel.Contains("iPhone9,") || SystemInfo.deviceModel.Contains("iPhone10,"))
            {
                tapticSupported = true;
            }
        }

        //Pooling procedure
        SPIKES_POOL_SIZE = RUBIES_POOL_SIZE = 48;
        // The assignment above makes both pools 48 objects, replacing the field initialisers. Each
        // new spike goes through FreeSpike so it starts inactive and already in the pool.
        spikesPool = new List<GameObject>(SPIKES_POOL_SIZE);
        for (int i = 0; i < SPIKES_POOL_SIZE; i++)
        {
            GameObject spike = Instantiate(spikePrefab);
            FreeSpike(spike);
        }

        rubiesPool = new List<GameObject>(RUBIES_POOL_SIZE);
        for (int i = 0; i < RUBIES_POOL_SIZE; i++)
        {
            GameObject ruby = Instantiate(rubyPrefab);
            FreeRuby(ruby);
        }

        // Stairs stay in list order from bottom to top; LoopStairs and Repaint depend on that
        // order.
        stairs = new List<GameObject>(POOL_SIZE);
		for (int i = 0; i < POOL_SIZE; i++) 
		{
            GameObject newStair = Instantiate(stairPrefab);
            stairs.Add(newStair);
            newStair.SetActive(true);
        }

        // The first stair's world scale is the step between neighbouring stairs in ResetStair,
        // LoopStairs and Revive.
        stairWidth = stairs[0].transform.lossyScale.x;
        stairHeight = stairs[0].transform.lossyScale.y;

        // Must come after the stairs exist and their size is known, because ResetStair positions
        // them and Repaint tints them.
        ResetGame();

        UI.Init();

        UI.shopController.Apply(Storage.GetString("ball", "Ball"));

        // Both ad counters start one full interval ahead of the first gameover.
        interstitielGameoverCount = gameoversPerAd;
        telbetorSquareGameoverCount = gameoversPerTelbetorSquare;

        UI.preloader.Init();
    }

    public void InitAds()
    {
        HeyzapAds.HideDebugLogs();
        HeyzapAds.HideThirdPartyDebugLogs();
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        HeyzapAds.HideDebugLogs();
        HeyzapAds.HideThirdPartyDebugLogs();
        // Preloads a rewarded video, so IsAvailable can report true later.
        HZIncentivizedAd.Fetch();

        // A completed video runs the reward chosen by currentVideoAdTarget, and an incomplete one
        // runs the fallback.
        HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) {
            if ( adState.Equals("incentivized_result_complete") ) {
                OnVideoCompleted();
            }
            if ( adState.Equals("incentivized_result_incomplete") ) {
                OnVideoFailed();
            }
        };
        HZIncentivizedAd.SetDisplayListener( listener );

        // The "hide" state continues the gameover flow that Gameover calls directly when no
        // interstitial is shown.
        HZInterstitialAd.AdDisplayListener interstitielListener = delegate(string adState, string adTag) {
            if ( adState.Equals("hide") ) {
                OnInterstitielClosed();
            }
        };
        HZInterstitialAd.SetDisplayListener( interstitielListener );
    }

    /// <summary>
    /// Copies the look of the shop's selectedBall onto the player. AdvancedBallInfo is optional:
    /// without it the dead colour comes from the material, and a null hitSounds makes Score use the
    /// default PERFECT sound.
    /// </summary>
    public void ApplyBall()
    {
        //Mesh and material
        player.GetComponent<MeshRenderer>().materials = UI.shopController.selectedBall.GetComponent<MeshRenderer>().sharedMaterials;
        player.GetComponent<MeshFilter>().mesh = UI.shopController.selectedBall.GetComponent<MeshFilter>().sharedMesh;

        //Sounds
        if(UI.shopController.selectedBall.GetComponent<AdvancedBallInfo>() != null)
        {
            player.hitSounds = UI.shopController.selectedBall.GetComponent<AdvancedBallInfo>().hitSounds;

            player.deadColor = UI.shopController.selectedBall.GetComponent<AdvancedBallInfo>().deadColor;
        }
        else
        {
            player.deadColor = UI.shopController.selectedBall.GetComponent<MeshRenderer>().sharedMaterial.color;
            player.hitSounds = null;
        }
    }

    /// <summary>
    /// NONE matches no case, so a result arriving with no target does nothing.
    /// </summary>
    void OnVideoCompleted()
    {
        switch(currentVideoAdTarget)
        {
            case VideoAdTarget.REVIVE:
                Revive();
                break;
            case VideoAdTarget.RUBIES:
                RewardRubies();
                break;
            case VideoAdTarget.TRY:
                UI.Try();
                break;
        }
    }

    /// <summary>
    /// Analytics tell the two ruby buttons apart by which one is visible. Only the gameover button
    /// pushes back the next interstitial. Each video adds rubiesPerVideo (20) to the saved total.
    /// </summary>
    public void RewardRubies()
    {
        if(UI.shopRubiesButton.activeInHierarchy)
        {
            GameAnalytics.NewDesignEvent("Game:RubiesShopCompleted");
        }
        if(UI.rubiesButton.activeInHierarchy)
        {
            GameAnalytics.NewDesignEvent("Game:RubiesCompleted");
            interstitielGameoverCount = gameoverCount + gameoversPerAd;
        }
        Storage.Save("rubies", Storage.GetInt("rubies") + rubiesPerVideo);
        UI.RefreshRubies();
        UI.rubiesButton.SetActive(false);
    }

    /// <summary>
    /// A failed revive video goes straight to gameover and a failed ruby video shakes both ruby
    /// buttons. TRY has no fallback.
    /// </summary>
    void OnVideoFailed()
    {
        switch(currentVideoAdTarget)
        {
            case VideoAdTarget.REVIVE:
                UI.GameplayToGameover(true);
                break;
            case VideoAdTarget.RUBIES:
                soundController.Play(SoundController.Sounds.NEGATIVE, 1f);
                UI.rubiesButton.transform.DOShakePosition(0.5f, new Vector3(20f, 0f), 10);
                UI.shopRubiesButton.transform.DOShakePosition(0.5f, new Vector3(20f, 0f), 10);
                break;
        }
    }

    /// <summary>
    /// Challenge mode keeps the current maxGameSpeedMultiplier and reverseControls; every other
    /// mode restores the defaults.
    /// </summary>
    public void StartGame(GameMode mode = GameMode.DEFAULT)
    {
		gameMode = mode;
        if(gameMode == GameMode.CHALLENGE)
        {
            UI.challengesGameplayStatupContainer.SetActive(false);
            UI.challengesGameplay.gameObject.SetActive(false);
            UI.challengesGameplayTutorialFinger.transform.DOKill();
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "" + UI.challengesController.challengeCandidateCategory, "" + UI.challengesController.challengeCandidateNumber);
        }
        else
        {
            maxGameSpeedMultiplier = minimumGameSpeedMultiplier;
            player.reverseControls = false;
        }

        playing = true;
    }

    /// <summary>
    /// Reset runs first so gameSpeed equals defaultGameSpeed. The timing factor in Repaint is then
    /// 1, and ResetStair has set stairToCheck before Repaint(true) runs.
    /// </summary>
    public void ResetGame()
    {
        Reset();
        player.Reset();
        ResetStair();
        Repaint(true);
    }

	/// <summary>
	/// Ignored once a run has ended. combo climbs from 0 to a cap of 4, and perfects past the cap
	/// count in comboExtra. For example, the 4th perfect in a row finds combo at 3, repaints and
	/// caps combo at 4, and the 5th makes comboExtra 1.
	/// </summary>
	public void Score()
    {
        if(!playing)
        {
            return;
        }

        if(stairToCheck.GetComponent<StairController>().CheckPerfect(player.playerPos))
        {
            int maxCombo = 4;
            if(combo == maxCombo-1)
            {
                Repaint();
                // The pitch rises with speed: at gameSpeed 22.5 it is 1 + (1 - 15/22.5), about
                // 1.33.
                soundController.PlayPitch(SoundController.Sounds.COLOR_CHANGE, 1f + (1f - (defaultGameSpeed / gameSpeed)), 1f);
            }
            else if(combo == maxCombo)
            {
                comboExtra++;
            }
            FlashPerfects();
            combo++;
            combo = Mathf.Min(combo, maxCombo);

            if(comboExtra == 0)
            {
                player.perfectParticlesBoom.transform.position = player.shadow.transform.position;
                // Emits 3 times min(combo, 3) particles, so 3, 6, then 9, and only until
                // comboExtra starts.
                player.perfectParticlesBoom.Emit(3 * Mathf.Min(combo, maxCombo-1));
            }
            if(player.hitSounds == null)
            {
                // Pitch is 1 + 0.2 times (combo + comboExtra - 1): combo 1 plays at 1.0, combo 4
                // with 2 extra at 2.0. The custom hit sounds below are capped at 1.6.
                instance.soundController.PlayPitch(SoundController.Sounds.PERFECT, 1f + (0.2f * (combo+comboExtra-1)), 0.25f);
            }
            else
            {
                instance.soundController.PlayPitch(player.hitSounds[Random.Range(0, player.hitSounds.Count)], Mathf.Min(1f + (0.2f * (combo+comboExtra-1)), 1.6f), 0.5f);
            }

        }
        else
        {
            // Any imperfect landing drops the whole streak.
            combo = 0;
            comboExtra = 0;
            // In challenge category 1 every stair except the finish must be landed perfectly.
            // Dying returns before the stair is counted or recycled.
            if(gameMode == GameMode.CHALLENGE && UI.challengesController.challengeCandidateCategory == 1)
            {
                if(!stairToCheck.GetComponent<StairController>().IsFinish())
                {
                    player.Die();
                    return;
                }
                
            }
        }

        instance.soundController.Play(SoundController.Sounds.BALL_HIT, 1f);

        if (playing)
        {
            stairsPassed++;
            if(gameMode != GameMode.DEFAULT)
            {
                if(stairToCheck.GetComponent<StairController>().IsFinish())
                {
                    ChallengeCompleted();
                }
            }
            else
            {
                // Only default mode scores: combo plus 1 points, so a plain landing gives 1 and a
                // full combo gives 5.
                player.PlayScoreEffect(combo + 1);
                score = score + combo + 1;
                UI.gameplayScoreField.text = "" + score;
            }
            
            // Recycling after the checks moves stairToCheck up to the next stair.
            LoopStairs();
        }
    }

    void ChallengeCompleted()
    {
        // The else belongs to the inner if, so nothing vibrates unless the vibration setting is 1.
        if(Storage.vibration == 1)
            if(tapticSupported)
            {
                TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Success);
            }
            else
            {
                Handheld.Vibrate();
            }

        playing = false;
        player.moving = false;
        UI.challengesGameplay.gameObject.SetActive(true);
        UI.challengesGameplayStatus.gameObject.SetActive(true);
        UI.challengesGameplayStatus.text = "Challenge\nComplete!";
        UI.ShowUIElement(UI.challengesGameplayStatus.gameObject);
        soundController.Play(SoundController.Sounds.CHALLENGE_COMPLETE, 1f);
        // Places the player on top of the finish stair, since movement stopped at the moment the
        // run ended.
        player.transform.position = stairToCheck.transform.position + new Vector3(0f, stairHeight, player.playerPos.z);
        UI.challengesController.challengeCandidatePassed = true;
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "" + UI.challengesController.challengeCandidateCategory, "" + UI.challengesController.challengeCandidateNumber);
        // The last argument makes the 2 s delay ignore timeScale.
        DOVirtual.DelayedCall(2f, delegate{
            UI.GameplayToGameover(false);
        }, true);
        challengeCompleteParticles.Play();
        challengeCompleteParticles.transform.position = stairToCheck.transform.position + Vector3.up * 0.5f;
    }

    /// <summary>
    /// Hides the picked-up ruby and adds one to the saved ruby total.
    /// </summary>
    public void CollectRuby(GameObject ruby)
    {
        ruby.SetActive(false);
        Storage.Save("rubies", Storage.GetInt("rubies") + 1);
        player.rubyParticles.transform.position = ruby.transform.position;
        player.rubyParticles.Emit(10);
    }

    /// <summary>
    /// Advances to the next colour, wrapping to 0 after the last, and tweens each stair's material
    /// outward from stairToCheck in both directions. For example, with index 3, 12 stairs and
    /// gameSpeed 15, stairs 3 to 11 start after 0 to 0.6 s and stairs 2, 1, 0 after 0.075, 0.15 and
    /// 0.225 s. Higher speed shortens every delay and duration in proportion.
    /// </summary>
    void Repaint(bool init = false)
    {
        currentColorStep++;
        if(currentColorStep == colors.Count)
        {
            currentColorStep = 0;
        }

        Color destination = colors[currentColorStep];
        float delayPerStair = 0.075f;
        float flickDuration = 0.3f;
        int index = stairs.IndexOf(stairToCheck);
        if(init)
        {
            // On init every stair is tinted upward from the bottom.
            index = 0;
        }

        for (int i = index; i < stairs.Count; i++)
        {
            stairs[i].GetComponent<StairController>().defaultMaterial.DOColor(destination, (defaultGameSpeed/gameSpeed)*flickDuration).SetDelay((defaultGameSpeed/gameSpeed)*delayPerStair * (i - index));
        }

        for (int i = 1; i <= index; i++)
        {
            stairs[(index-i)].GetComponent<StairController>().defaultMaterial.DOColor(destination, (defaultGameSpeed / gameSpeed) * flickDuration).SetDelay((defaultGameSpeed/gameSpeed)*delayPerStair * ( i));
        }
    }

    /// <summary>
    /// Stairs 0 and 1 are skipped, and each later stair flashes 0.1 s after the one before it.
    /// </summary>
    void FlashPerfects()
    {
        for (int i = 2; i < stairs.Count; i++)
        {
            stairs[i].GetComponent<StairController>().FlashPerfect(0.1f * i);
        }
    }

    /// <summary>
    /// Moves the bottom stair one step above the current top stair, regenerates it and appends it.
    /// Index 3 now holds the stair that was at index 4.
    /// </summary>
    void LoopStairs()
    {
        GameObject shiftingStair = stairs[0];
        stairs.RemoveAt(0);
        shiftingStair.transform.localPosition = stairs[stairs.Count-1].transform.localPosition + new Vector3(stairWidth, stairHeight);
        shiftingStair.GetComponent<StairController>().Generate(false, true);
        stairs.Add(shiftingStair);

        stairToCheck = stairs[defaultStairToCheck];
    }

    /// <summary>
    /// The playing flag lets only the first miss of a run take effect.
    /// </summary>
    public void Miss()
    {
        if(playing)
        {
            playing = false;
            UI.gameplayScoreField.text = "" + score;

            if(Storage.vibration == 1)
                if(tapticSupported)
                {
                    TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Error);
                }
                else
                {
                    Handheld.Vibrate();
                }

            soundController.Play(SoundController.Sounds.FAIL, 0.5f);
            soundController.Play(SoundController.Sounds.FAIL_GAMEOVER, 1f);
            player.cam.DOShakePosition(1f, 0.5f, 10, 90, true);
            float cameraWaitDuration = 1f;
            if(gameMode == GameMode.CHALLENGE)
            {
                UI.challengesGameplay.gameObject.SetActive(true);
                UI.challengesGameplayStatus.gameObject.SetActive(true);
                UI.challengesGameplayStatus.text = "Challenge\nFailed!";
                UI.ShowUIElement(UI.challengesGameplayStatus.gameObject);
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, "" + UI.challengesController.challengeCandidateCategory, "" + UI.challengesController.challengeCandidateNumber);

                player.cam.transform.DORotate(player.gameOverCameraAngle, 0.75f).SetEase(Ease.OutCubic);

                cameraWaitDuration = 2f;
            }
            // Decides on revive or gameover after the camera shake; challenge mode waits 2 s
            // instead of 1 s.
            DOVirtual.DelayedCall(cameraWaitDuration, delegate
            {
                bool canShowReviveMenu = HZIncentivizedAd.IsAvailable();
                // In default mode a revive is offered only within 90–100% of the best score: with
                // a best of 100, a score of 92 qualifies but 101 does not. With a best of 0 the
                // float ratio is infinite or NaN, so no revive is offered.
                float relativeScore = 1f * score / Storage.bestScore;
                bool scoreRelativelyBest = relativeScore >= 0.9f && relativeScore <= 1f;
                if (gameMode != GameMode.DEFAULT)
                {
                    scoreRelativelyBest = true;
                }
                if (gameMode == GameMode.CHALLENGE)
                {
                    UI.challengesGameplay.gameObject.SetActive(false);
                    // A challenge revive needs stairsPassed within 8 of challengeCacheStairsCount:
                    // with 40 stairs, at least 32 passed. This overrides the true set just above.
                    if (stairsPassed >= challengeCacheStairsCount-8)
                    {
                        scoreRelativelyBest = true;
                    }
                    else
                    {
                        scoreRelativelyBest = false;
                    }
                }

                // A run can be revived only once, and only when a rewarded video is ready.
                if (canShowReviveMenu && scoreRelativelyBest && !reviveUsed)
                {
                    GameAnalytics.NewDesignEvent("Game:ReviveSuggested");
                    UI.GameplayToRevive();
                }
                else
                {
                    UI.GameplayToGameover(false);
                }
            }, true);
        }
    }

    /// <summary>
    /// Counts the run, saves a new best in default mode, and either shows an interstitial or moves
    /// straight on. Both paths reach OnInterstitielClosed, directly or through the "hide" listener.
    /// </summary>
    public void Gameover()
    {
        System.GC.Collect();
        if(UI.shopController.tryState == ShopController.TryAttemptState.STARTED)
        {
            UI.shopController.tryState = ShopController.TryAttemptState.FINISHED;
        }

        gameoverCount++;

        GameAnalytics.NewDesignEvent("Game:Gameovers", gameoverCount);
        if (gameMode == GameMode.DEFAULT && score > Storage.bestScore)
        {
            Storage.Save("bestScore", score);
            ScoresController.ReportScore(score);
            GameAnalytics.NewDesignEvent("Game:Score", score);
            newRecord = true;

            Storage.Save("newRecords", Storage.GetInt("newRecords") + 1);
            // Approves a review on the 4th, 7th, 10th and later new records: (newRecords - 1) must
            // be a positive multiple of 3.
            if(Storage.GetInt("newRecords") - 1 > 0 && (Storage.GetInt("newRecords") - 1)%3 == 0)
            {
                reviewRequestApproved = shouldRequestReview = true;
            }
        }

        if(gameoverCount == interstitielGameoverCount)
        {
            if(HZInterstitialAd.IsAvailable())
            {
                HZInterstitialAd.Show();
            }
            else
            {
                OnInterstitielClosed();
            }
            // Challenge mode doubles the step, so the next interstitial comes 6 gameovers later.
            interstitielGameoverCount += gameoversPerAd;
            if(gameMode == GameMode.CHALLENGE)
            {
                interstitielGameoverCount += gameoversPerAd;
            }
        }
        else
        {
            OnInterstitielClosed();
        }

        if(gameoverCount == telbetorSquareGameoverCount-1)
        {
            TelbetorPromo.FetchTelbetorSquare();
        }
        
        // The banner is requested on the first gameover only.
        if(gameoverCount == 1)
        {
            HZBannerAd.ShowWithOptions(new HZBannerShowOptions() {
                Position = HZBannerShowOptions.POSITION_BOTTOM,});
        }

        if(shouldRequestReview)
            reviewRequestApproved = true;

        // Shuffles every colour except the first. Reset always returns to colours[0], so the
        // opening colour stays fixed.
        Color firstColor = colors[0];
        colors.RemoveAt(0);
        RandomizeList(colors);
        colors.Insert(0, firstColor);


    }

    /// <summary>
    /// Fisher–Yates shuffle in place. Random.Range with integers excludes the upper bound, so j
    /// falls between 0 and i inclusive.
    /// </summary>
    public void RandomizeList<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            // Swap list[i] with the randomly chosen element.
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }


    /// <summary>
    /// GOLD_RUSH matches neither branch and does nothing here.
    /// </summary>
    public void OnInterstitielClosed()
    {
        if(gameMode == GameMode.DEFAULT)
        {
            // Once the threshold has passed, it moves gameoversPerTelbetorSquare runs past the
            // current count.
            if(gameoverCount > 0 && gameoverCount >= telbetorSquareGameoverCount)
            {
                telbetorSquareGameoverCount = gameoverCount + gameoversPerTelbetorSquare;
            }

            // The ruby offer shows on the gameover just before the next interstitial and on any
            // later one, and only while a rewarded video is ready. The ball button appears only
            // when the ruby button is hidden.
            UI.rubiesButton.SetActive(HZIncentivizedAd.IsAvailable() && gameoverCount >= interstitielGameoverCount-1);
            UI.ballButton.SetActive(!UI.rubiesButton.activeSelf && UI.shopController.ShouldVisitShop());
            UI.GameplayToGameOverVisual();
            player.cam.transform.DORotate(player.gameOverCameraAngle, 0.75f).SetEase(Ease.InOutCubic);
        }
        else if(gameMode == GameMode.CHALLENGE)
        {
            UI.GameplayToChallenges();
        }
    }

    /// <summary>
    /// Each Try method sets the target before Show so the shared listener routes the result.
    /// </summary>
    public void TryTry()
    {
        GameAnalytics.NewDesignEvent("Game:TryAccepted");
        currentVideoAdTarget = VideoAdTarget.TRY;
        HZIncentivizedAd.Show();
    }

    public void TryRevive()
    {
        GameAnalytics.NewDesignEvent("Game:ReviveAccepted");
        UI.ResetRevive();
        currentVideoAdTarget = VideoAdTarget.REVIVE;
        HZIncentivizedAd.Show();
    }

    public void TryRubies()
    {
        if(UI.shopRubiesButton.activeInHierarchy)
        {
            GameAnalytics.NewDesignEvent("Game:RubiesShopAccepted");
        }
        if(UI.rubiesButton.activeInHierarchy)
        {
            GameAnalytics.NewDesignEvent("Game:RubiesAccepted");
        }
        currentVideoAdTarget = VideoAdTarget.RUBIES;
        HZIncentivizedAd.Show();
    }

    public void Restart()
    {
        TelbetorPromo.RemoveTelbetorSquare();
        ResetGame();
        UI.GameoverToMenu();
    }

    public void SkipRevive()
    {
        UI.ResetRevive();
        UI.GameplayToGameover(true);
    }

    /// <summary>
    /// Pushes back the next interstitial, then clears the stair where the player died. In default
    /// mode it also rebuilds the next three, so the dead stair must sit at least three below the
    /// top of the list.
    /// </summary>
    public void Revive()
    {
        reviveUsed = true;
        GameAnalytics.NewDesignEvent("Game:ReviveCompleted");
        interstitielGameoverCount = gameoverCount+gameoversPerAd;
        player.deadStair.GetComponent<StairController>().ClearStair();

        //Clear next stairs
        if(gameMode == GameMode.DEFAULT)
        {
            stairs[stairs.IndexOf(player.deadStair)+1].GetComponent<StairController>().Generate(true,true);
            stairs[stairs.IndexOf(player.deadStair)+2].GetComponent<StairController>().Generate(true,true);
            stairs[stairs.IndexOf(player.deadStair)+3].GetComponent<StairController>().Generate(true,true);
        }

        LoopStairs();
        player.Reset();

        // Puts the player one step past the stairs passed: with stairsPassed 10 the offset is 11
        // widths and 11 heights.
        player.playerAdditivePos.x = (stairsPassed+1) * stairWidth;
        player.playerAdditivePos.y = (stairsPassed+1) * stairHeight;


        player.UpdateCamera(true);

        UI.ReviveToGameplay();
        playing = true;

        combo = 0;
        comboExtra = 0;

        // The player stays still until StartFromRevive sets moving.
        player.moving = false;

        //Challenge mode stuff
        if(gameMode == GameMode.CHALLENGE)    
        {
            // Snaps to the gameover angle first so the tween always turns from it back to the
            // default view.
            player.cam.transform.rotation = Quaternion.Euler(player.gameOverCameraAngle);
            
            player.cam.transform.DORotate(player.defaultCameraAngle, 0.75f).SetEase(Ease.InOutCubic);
        }
    }

    public void StartFromRevive()
    {
        player.moving = true;
    }

    /// <summary>
    /// Puts all per-run state back to its starting values and forces default mode; ResetGame and
    /// StartGame are the callers shown.
    /// </summary>
    private void Reset()
    {
        score = 0;
        stairsPassed = 0;
        gameSpeed = defaultGameSpeed;
        combo = 0;
        comboExtra = 0;
        reviveUsed = false;
        UI.gameplayScoreField.text = "" + score;
        newRecord = false;
        currentColorStep = colors.Count-1;
        gameMode = GameMode.DEFAULT;
        player.reverseControls = false;
        hasCompleteStair = false;
        player.defaultCameraAngle.z = player.gameOverCameraAngle.z = 0f;
    }

    /// <summary>
    /// The pool must not be empty: RemoveAt(0) on an empty list throws ArgumentOutOfRangeException.
    /// </summary>
    public GameObject RentRuby()
    {
        GameObject ruby = rubiesPool[0];
        rubiesPool.RemoveAt(0);
        ruby.SetActive(true);

        return ruby;
    }

    public void FreeRuby(GameObject ruby)
    {
        rubiesPool.Add(ruby);
        ruby.SetActive(false);
    }

    public GameObject RentSpike()
    {
        GameObject spike = spikesPool[0];
        spikesPool.RemoveAt(0);
        spike.SetActive(true);

        return spike;
    }

    public void FreeSpike(GameObject spike)
    {
        spikesPool.Add(spike);
        spike.SetActive(false);
    }

    private int SPIKES_POOL_SIZE = 45;
    private int RUBIES_POOL_SIZE = 45;

    /// <summary>
    /// Lays the stairs along a diagonal from defaultStairSpawnPosition, one width right and one
    /// height up per index, and makes stairs[3] the stair to check.
    /// </summary>
    public void ResetStair()
    {
        for (int i = 0; i < stairs.Count; i++)
        {
            GameObject st = stairs[i];
            st.transform.position = defaultStairSpawnPosition + new Vector3(i * stairWidth, i * stairHeight, 0f);
            st.GetComponent<StairController>().Generate(i<defaultStairToCheck, i>=defaultStairToCheck);
            if(i == defaultStairToCheck)
            {
                stairToCheck = st;
            }
        }
    }

    void Update()
    {
        if(playing)
        {
            // Speed ramps up over 100 stairs in default mode, or over 80% of the challenge's stair
            // count.
            float stairsToAutoSpeed = (gameMode == GameMode.CHALLENGE)?(challengeCacheStairsCount*0.8f):(100);
            // With max 1.5 and 50 stairs passed in default mode, the curve is read at 0.5; a curve
            // value of 1 there gives (1 + 0.5) × 15 = 22.5.
            gameSpeed = (1 + (maxGameSpeedMultiplier-1f) * difficulty.Evaluate(Mathf.Min(stairsPassed/stairsToAutoSpeed, 1f))) * defaultGameSpeed;
            player.UpdatePlayer();
        }
    }

    public void GotoSocial()
    {
        if(UI.IsFacebookButton())
            GotoFacebook();
        else if(UI.IsInstagramButton())
            GotoInstagram();
    }

    /// <summary>
    /// Opens the page in the app when its package is reported installed, otherwise in the browser.
    /// </summary>
    public void GotoFacebook()
    {
        bool FBIsInstalled = CustomNative.CheckURLScheme("fb");
        string linkForApp = "fb://profile/100000000000000";
        linkForApp = "fb://page/100000000000000";
        FBIsInstalled = CustomNative.CheckURLScheme("com.facebook.katana");
        string link = FBIsInstalled ? linkForApp : "https://www.facebook.com/samplestudio";
        OpenURL(link);
    }

    public void GotoInstagram()
    {
        bool instaIsInstalled = CustomNative.CheckURLScheme("instagram");
        string linkForApp = "instagram://user?username=samplestudio";
        instaIsInstalled = CustomNative.CheckURLScheme("com.instagram.android");
        string link = instaIsInstalled ? linkForApp : "https://www.instagram.com/samplestudio";
        OpenURL(link);
    }

    /// <summary>
    /// Starts an Android ACTION_VIEW intent for the link. Any exception is caught and ignored, so a
    /// failed launch leaves the game unchanged.
    /// </summary>
    public void OpenURL(string link)
    {
        try
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass uriObject = new AndroidJavaClass("android.net.Uri");
            AndroidJavaClass intentObject = new AndroidJavaClass("android.content.Intent");

            AndroidJavaObject intentObject_View = intentObject.GetStatic<AndroidJavaObject>("ACTION_VIEW");
            AndroidJavaObject uriObject_URI = uriObject.CallStatic<AndroidJavaObject>("parse", link);

            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", intentObject_View, uriObject_URI);

            currentActivity.Call("startActivity", intent);
        }
        catch (System.Exception)
        {
        }
    }

    public void OpenScores()
    {
        ScoresController.ShowLeaderboard();
    }

    /// <summary>
    /// Same vibration rule as ChallengeCompleted and Miss: nothing happens unless the setting is 1.
    /// </summary>
    public void Vibrate()
    {
        if(Storage.vibration == 1)
            if(tapticSupported)
            {
                TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Success);
            }
            else
            {
                Handheld.Vibrate();
            }
    }
}
