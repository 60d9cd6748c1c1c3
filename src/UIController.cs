/*
 * Drives screen changes between the main menu, gameplay HUD, revive countdown, game over, shop,
 * challenges and info panel by toggling their canvases, moving the player camera sideways and
 * running DOTween scale animations. Init must run first: it picks the CanvasScaler matching,
 * initializes the shop and challenges controllers that later methods dereference, hides secondary
 * canvases and applies the stored color scheme; GameReady then builds the menu. Camera x is shared
 * state: leaving gameplay for the shop or challenges shifts it by +50 and the matching return
 * shifts it by -50, so opens and closes must stay paired. Sound, vibration and night mode are
 * persisted through Storage.
 */
using DG.Tweening;
using GameAnalyticsSDK;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    public GameObject menu;
    public GameObject tutorialFinger;
    public GameObject soundOff;
    public GameObject vibrationOff;
    public GameObject nightmodeOn;
    public GameObject nightmodeOff;
    public GameObject soundButton;
    public GameObject vibrationButton;
    public GameObject nightmodeButton;
    public GameObject settingsButton;
    public GameObject shopButton;
    public GameObject shopButtonProgress;
    public GameObject shopButtonAttention;
    public GameObject challengesButton;
    public GameObject challengesButtonProgress;
    public GameObject challengesButtonAttention;
    public GameObject logo;
    public Text menuBestScore;
    public GameObject menuBestScoreContainer;

    public Canvas gameplay;
    public Text gameplayScoreField;
    public GameObject reviveContainer;
    public Text startFromReviveCounter;
    public GameObject reviveButton;
    public Text reviveCounter;

    public GameObject gameover;
    public Text bestScoreText;
    public Sprite instagram;
    public Sprite fb;
    public Image socialIcon;
    public GameObject socialButton;
    public GameObject restartButton;
    public GameObject leaderboardButton;

    public GameObject rubiesButton;
    public GameObject ballButton;

    public Canvas overlay;
    public GameObject rubiesTextContainer;
    public Text rubiesText;

    public Canvas shop;
    public GameObject shopBackButton;
    public GameObject shopRubiesButton;
    [HideInInspector()]
    public ShopController shopController;

    public Canvas challenges;
    public GameObject challengesBackButton;
    [HideInInspector()]
    public ChallengesController challengesController;
    public Canvas challengesGameplay;
    public GameObject challengesGameplayStatupContainer;
    public GameObject challengesGameplayTutorialFinger;
    public Text challengesGameplayStatus;

    public Canvas info;
    public GameObject infoPanel;

    public PreloaderController preloader;

    public Color nightColor;
    public Color dayColor;
    public Color spikeNightColor;
    public Color spikeDayColor;
    public Color buttonShadowNightColor;
    public Color buttonShadowDayColor;

    public List<Image> colorAffectedImages;
    public List<Image> colorAffectedImagesInverted;
    public List<Text> colorAffectedText;
    public List<Text> colorAffectedTextInverted;

    /// <summary>
    /// Called once the game is ready: builds the menu and reveals the overlay that Init left
    /// hidden.
    /// </summary>
    public void GameReady()
    {
        InitMenu();
        overlay.gameObject.SetActive(true);
    }

    public void Init()
    {
        // Screens narrower than 9:16 match width instead of height; e.g. 1125x2436 gives about
        // 0.46, below 0.5625, so every canvas, this one included, scales to fit the narrow side.
        float desiredAspect = 9.0f / 16, currentAspect = 1.0f * Screen.width / Screen.height;
        if (currentAspect < desiredAspect)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
            gameplay.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
            shop.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
            overlay.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
            challenges.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
            challengesGameplay.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
            info.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        }

        info.gameObject.SetActive(false);
        challenges.gameObject.SetActive(false);

        // Both controllers are fetched and initialized here; InitMenu, OpenInfo, OpenShop and the
        // challenge screens use them, so Init must run before any of those.
        challengesController = challenges.GetComponent<ChallengesController>();
        challengesController.Init();

        challengesGameplay.gameObject.SetActive(false);

        shop.gameObject.SetActive(false);
        shopController = shop.GetComponent<ShopController>();
        shopController.Init();

        // Until GameReady, only this canvas and the preloader are visible; overlay, gameplay, game
        // over and revive stay hidden.
        gameObject.SetActive(true);
        preloader.gameObject.SetActive(true);

        overlay.gameObject.SetActive(false);
        gameplay.gameObject.SetActive(false);
        gameover.SetActive(false);
        reviveContainer.SetActive(false);

        // Reapplies the stored night mode without toggling it.
        InitColorScheme();
    }

    /// <summary>
    /// Rebuilds the menu each time it is shown: staggered pop-ins, best score, collapsed settings,
    /// a restarted finger loop, refreshed toggle icons, rubies, progress bars and a camera swing
    /// into place.
    /// </summary>
    private void InitMenu()
    {
        menu.SetActive(true);

        ShowUIElement(settingsButton, 0.5f);
        ShowUIElement(shopButton, 0.6f);
        ShowUIElement(challengesButton, 0.6f);
        ShowUIElement(logo, 0.7f);
        ShowUIElement(menuBestScoreContainer, 0.7f);

        menuBestScore.text = Storage.GetInt("bestScore").ToString();

        // Settings sub-buttons start collapsed, so the next ToggleSettings opens them.
        soundButton.SetActive(false);
        vibrationButton.SetActive(false);
        nightmodeButton.SetActive(false);

        // The finger is reset to x = -100 and then yoyos to 100 and back forever (-1 loops);
        // ResetMenu kills this tween when the menu is left.
        tutorialFinger.transform.localPosition = new Vector2(-100.0f, tutorialFinger.transform.localPosition.y);
        tutorialFinger.transform.DOLocalMoveX(100.0f, 0.75f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        ShowUIElement(tutorialFinger.transform.parent.gameObject, 0.7f);

        // Passing true only refreshes the icons from stored values without flipping them.
        ChangeSoundButtonState(true);
        ChangeVibrationButtonState(true);

        // The review prompt needs both flags; both are cleared first so the next InitMenu does not
        // ask again.
        if (GameController.instance.shouldRequestReview && GameController.instance.reviewRequestApproved)
        {
            GameController.instance.shouldRequestReview = false;
            GameController.instance.reviewRequestApproved = false;

            NativeReviewRequest.RequestReview();
        }

        // The label shows the stored total directly; RefreshRubies later parses this text as the
        // previous count and animates from it.
        rubiesText.text = string.Empty + Storage.GetInt("rubies");

        // Each bar starts at zero width and grows to its fraction after 1.2 s; e.g. an unlocked
        // percent of 0.25 ends at x scale 0.25. The sound plays only if the menu is still active
        // when the tween starts.
        shopButtonAttention.SetActive(shopController.ShouldVisitShop());
        shopButtonProgress.transform.localScale = new Vector3(0, 1, 1);
        if (shopController.GetUnlockedPercent() > 0)
        {
            shopButtonProgress.transform.DOScaleX(shopController.GetUnlockedPercent(), 0.3f).SetDelay(1.2f).OnStart(delegate
            {
                if (gameObject.activeSelf)
                {
                    GameController.instance.soundController.PlayPitch(SoundController.Sounds.BUTTON_FEATURE, 1.25f, 0.5f);
                }
            });
        }

        // The attention badge stays on until challenge progress reaches 1.
        challengesButtonAttention.SetActive(challengesController.GetProgress() < 1);
        challengesButtonProgress.transform.localScale = new Vector3(0, 1, 1);
        if (challengesController.GetProgress() > 0)
        {
            challengesButtonProgress.transform.DOScaleX(challengesController.GetProgress(), 0.3f).SetDelay(1.2f).OnStart(delegate
            {
                // Both bars start after the same delay, so the challenges bar only plays its sound
                // when the shop bar has none to play.
                if (gameObject.activeSelf && shopController.GetUnlockedPercent() == 0)
                {
                    GameController.instance.soundController.PlayPitch(SoundController.Sounds.BUTTON_FEATURE, 1.25f, 0.5f);
                }
            });
        }

        // The camera snaps to the game-over angle, then rotates to the default angle over 0.75 s.
        GameController.instance.player.cam.transform.rotation = Quaternion.Euler(GameController.instance.player.gameOverCameraAngle);
        GameController.instance.player.cam.transform.DORotate(GameController.instance.player.defaultCameraAngle, 0.75f).SetEase(Ease.InOutCubic);
    }

    /// <summary>
    /// Shows the ball info panel for the shop's try candidate, or for the won item when unlocked is
    /// true. Child 0 gets the ball's mesh and materials, child 1 the text, and children 2 and 3 are
    /// shown only in the unlocked and locked cases respectively.
    /// </summary>
    public void OpenInfo(bool unlocked = false)
    {
        info.gameObject.SetActive(true);
        GameObject ball = shopController.tryCandidate;
        if (unlocked) ball = shopController.wonItem;
        infoPanel.transform.GetChild(0).GetComponent<MeshFilter>().mesh = ball.GetComponent<MeshFilter>().sharedMesh;
        infoPanel.transform.GetChild(0).GetComponent<MeshRenderer>().materials = ball.GetComponent<MeshRenderer>().sharedMaterials;
        if (!unlocked)
        {
            // Locked challenge balls show the passed count against their threshold, e.g. "complete
            // 32 challenges 20 / 32" for ChallengeBall_2.
            if (ball.name.Equals("ChallengeBall_1")) infoPanel.transform.GetChild(1).GetComponent<Text>().text = "complete\n16 challenges\n" + challengesController.GetPassedCount() + " / 16";
            if (ball.name.Equals("ChallengeBall_2")) infoPanel.transform.GetChild(1).GetComponent<Text>().text = "complete\n32 challenges\n" + challengesController.GetPassedCount() + " / 32";
            if (ball.name.Equals("ChallengeBall_3")) infoPanel.transform.GetChild(1).GetComponent<Text>().text = "complete\n48 challenges\n" + challengesController.GetPassedCount() + " / 48";
        }
        else infoPanel.transform.GetChild(1).GetComponent<Text>().text = "unlocked!";
        infoPanel.transform.GetChild(2).gameObject.SetActive(unlocked);
        infoPanel.transform.GetChild(3).gameObject.SetActive(!unlocked);

        infoPanel.transform.localScale = Vector3.one * 0.5f;
        infoPanel.transform.DOScale(1, 0.2f).SetEase(Ease.OutExpo);

        GameController.instance.soundController.PlayPitch(SoundController.Sounds.STARTUP, 1.5f, 0.5f);
    }

    public void CloseInfo()
    {
        info.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes the info panel, then applies the won item by name through the shop.
    /// </summary>
    public void Equip()
    {
        CloseInfo();
        shopController.Apply(shopController.wonItem.name);
    }

    /// <summary>
    /// selectedBall points at the candidate only while ApplyBall runs, then is restored, so the
    /// saved selection stays untouched and ResetTry can reapply it once the trial is FINISHED.
    /// </summary>
    public void Try()
    {
        GameAnalytics.NewDesignEvent("Game:TryCompleted");
        GameObject old = shopController.selectedBall;
        shopController.selectedBall = shopController.tryCandidate;
        GameController.instance.ApplyBall();
        shopController.selectedBall = old;
        shopController.tryState = ShopController.TryAttemptState.STARTED;
        CloseInfo();
        CloseShop();
    }

    /// <summary>
    /// Only a finished trial is undone: ApplyBall runs with the real selection again and the state
    /// returns to NONE. Called on both paths out of gameplay.
    /// </summary>
    private void ResetTry()
    {
        if (shopController.tryState == ShopController.TryAttemptState.FINISHED)
        {
            GameController.instance.ApplyBall();
            shopController.tryState = ShopController.TryAttemptState.NONE;
        }
    }

    /// <summary>
    /// Hides the menu canvas and shifts the camera +50; ResetMenu stops the finger loop.
    /// </summary>
    public void MenuToChallenges()
    {
        gameObject.SetActive(false);
        challenges.gameObject.SetActive(true);
        ToggleGameplay(false);
        ResetMenu();
    }

    public void ChallengesToMenu()
    {
        gameObject.SetActive(true);
        challenges.gameObject.SetActive(false);
        ToggleGameplay(true);
        InitMenu();
    }

    /// <summary>
    /// Enters challenge play: the camera shifts back -50 and swings down, the score field and
    /// overlay hide, and the startup container shows until play begins.
    /// </summary>
    public void ChallengesToGameplay()
    {
        ToggleGameplay(true);
        challenges.gameObject.SetActive(false);
        challengesGameplay.gameObject.SetActive(true);

        challengesGameplayStatupContainer.SetActive(true);
        challengesGameplayStatus.gameObject.SetActive(false);


        gameplay.gameObject.SetActive(true);
        gameplayScoreField.gameObject.SetActive(false);
        overlay.gameObject.SetActive(false);
        GameController.instance.player.cam.transform.rotation = Quaternion.Euler(GameController.instance.player.gameOverCameraAngle);
        GameController.instance.player.cam.transform.DORotate(GameController.instance.player.defaultCameraAngle, 0.75f).SetEase(Ease.InOutCubic);

        // Mode is set before the stair reset.
        GameController.instance.gameMode = GameController.GameMode.CHALLENGE;
        GameController.instance.ResetStair();

        challengesGameplayTutorialFinger.transform.localPosition = new Vector2(-100.0f, challengesGameplayTutorialFinger.transform.localPosition.y);
        challengesGameplayTutorialFinger.transform.DOLocalMoveX(100.0f, 0.75f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        ShowUIElement(challengesGameplayTutorialFinger.transform.parent.gameObject, 0.3f);

    }

    /// <summary>
    /// Resets the game and any finished trial, shifts the camera +50, swaps back to the challenges
    /// canvas and shows the score field again for default play.
    /// </summary>
    public void GameplayToChallenges()
    {
        GameController.instance.ResetGame();
        ResetTry();
        ToggleGameplay(false);

        challenges.gameObject.SetActive(true);
        challengesGameplay.gameObject.SetActive(false);
        overlay.gameObject.SetActive(true);
        gameplay.gameObject.SetActive(false);
        gameplayScoreField.gameObject.SetActive(true);

        challengesController.Refresh();

        // Animates the rubies label from its shown value up to the stored total.
        RefreshRubies();

        // Moves the status label to y = -300.
        Vector2 upPos = challengesGameplayStatus.GetComponent<RectTransform>().anchoredPosition;
        upPos.y = -300;
        challengesGameplayStatus.GetComponent<RectTransform>().anchoredPosition = upPos;
    }

    /// <summary>
    /// From game over, opening the shop counts as accepting the suggested ball: the event is sent
    /// and the ball button and gameplay canvas are hidden. The camera shifts +50; CloseShop undoes
    /// it.
    /// </summary>
    public void OpenShop()
    {
        if (gameover.activeSelf)
        {
            GameAnalytics.NewDesignEvent("Game:BallAccepted");
            ballButton.SetActive(false);
            gameplay.gameObject.SetActive(false);
            KetchappPromo.RemoveKetchappSquare();
        }
        if (menu.activeSelf) ResetMenu();
        gameObject.SetActive(false);
        shop.gameObject.SetActive(true);
        shopController.RefreshShop();
        Vector3 newPos = GameController.instance.player.cam.transform.position;
        newPos.x += 50;
        GameController.instance.player.cam.transform.position = newPos;
    }

    /// <summary>
    /// visible = true shifts the camera x by -50, false by +50; callers pair the two.
    /// </summary>
    private void ToggleGameplay(bool visible)
    {
        Vector3 newPos = GameController.instance.player.cam.transform.position;
        newPos.x += (visible ? -1 : 1) * 50;
        GameController.instance.player.cam.transform.position = newPos;
    }

    /// <summary>
    /// Restores the gameplay canvas if the game-over screen is open, or rebuilds the menu if the
    /// menu is, then shifts the camera back by -50.
    /// </summary>
    public void CloseShop()
    {
        shop.gameObject.SetActive(false);
        if (gameover.activeSelf) gameplay.gameObject.SetActive(true);
        if (menu.activeSelf) InitMenu();
        gameObject.SetActive(true);
        Vector3 newPos = GameController.instance.player.cam.transform.position;
        newPos.x -= 50;
        GameController.instance.player.cam.transform.position = newPos;
    }

    /// <summary>
    /// soundButton's active state serves as the open flag for all three settings buttons.
    /// </summary>
    public void ToggleSettings()
    {
        if (soundButton.activeSelf)
        {
            soundButton.SetActive(false);
            vibrationButton.SetActive(false);
            nightmodeButton.SetActive(false);

            // Killing with complete = true snaps the pop-in tweens to full scale before hiding, so
            // the next ShowUIElement captures full size as its target.
            DOTween.Kill(soundButton.transform, true);
            DOTween.Kill(vibrationButton.transform, true);
            DOTween.Kill(nightmodeButton.transform, true);
        }
        else
        {
            soundButton.SetActive(true);
            vibrationButton.SetActive(true);
            nightmodeButton.SetActive(true);

            ShowUIElement(soundButton, 0.0f);
            ShowUIElement(vibrationButton, 0.1f);
            ShowUIElement(nightmodeButton, 0.2f);
        }
    }

    private void InitColorScheme()
    {
        SwitchNightmode(true);
    }

    /// <summary>
    /// flush = true reapplies the stored mode unchanged; false inverts it. The result is saved,
    /// then applied to the camera background, fog and all four color lists.
    /// </summary>
    public void SwitchNightmode(bool flush = false)
    {
        bool isNightmode = Storage.GetBool("nightmode");
        if (!flush) isNightmode = !isNightmode;
        Storage.Save("nightmode", isNightmode);
        nightmodeOn.SetActive(isNightmode);
        nightmodeOff.SetActive(!isNightmode);
        GameController.instance.player.cam.backgroundColor = isNightmode ? nightColor : dayColor;
        RenderSettings.fogColor = isNightmode ? nightColor : dayColor;
        foreach (Image image in colorAffectedImages)
        {
            // Regular images take the opposite of the background color (day color at night) but
            // keep their own alpha; a Shadow, if present, gets the matching shadow color.
            Color tintedColor = isNightmode ? dayColor : nightColor;
            tintedColor.a = image.color.a;
            image.color = tintedColor;
            if (image.gameObject.GetComponent<Shadow>() != null)
            {
                image.GetComponent<Shadow>().effectColor = isNightmode ? buttonShadowNightColor : buttonShadowDayColor;
            }
        }
        foreach (Image image in colorAffectedImagesInverted)
        {
            // Inverted images and texts follow the background color instead.
            image.color = isNightmode ? nightColor : dayColor;
        }
        foreach (Text text in colorAffectedText)
        {
            text.color = isNightmode ?  dayColor : nightColor;
        }
        foreach (Text text in colorAffectedTextInverted)
        {
            text.color = !isNightmode ? dayColor : nightColor;
        }

        // Only a real toggle swaps the default ball: "Ball" becomes "WhiteBall" at night and back
        // by day.
        if (!flush)
        {
            if (Storage.GetString("ball", string.Empty).Equals("Ball") && isNightmode)
            {
                shopController.Apply("WhiteBall");
            }
            else if (Storage.GetString("ball", string.Empty).Equals("WhiteBall") && !isNightmode)
            {
                shopController.Apply("Ball");
            }
        }

        GameAnalytics.NewDesignEvent("Game:ColorScheme:" + (isNightmode ? "Night" : "Default"));
    }

    /// <summary>
    /// Counts the rubies label up from its shown number to the stored total, with sound and a punch
    /// on each new value; returns at once when they already match.
    /// </summary>
    public void RefreshRubies()
    {
        int prevRubies = int.Parse(rubiesText.text);
        int totalRubies = Storage.GetInt("rubies");

        if (prevRubies == totalRubies) return;

        int step = 1, maxDuration = 1;
        // 0.1 s per ruby, capped at 1 s: 3 to 8 takes 0.5 s, 3 to 40 takes 1 s.
        float duration = Mathf.Min((totalRubies - prevRubies) * 0.1f, maxDuration);

        int lastValue = 0;
        DOVirtual.Float(prevRubies, totalRubies, duration, delegate (float value)
        {
            int intVal = (int)value;
            // step = 1 lets every integer above the start count; the final total is always
            // accepted, and lastValue stops one integer from firing twice across frames.
            bool predicate = intVal > prevRubies && intVal % step == 0;
            if (totalRubies == intVal) predicate = true;
            if (predicate && intVal > lastValue)
            {
                lastValue = intVal;
                GameController.instance.soundController.Play(SoundController.Sounds.COLLECT, 0.5f);
                // Completing the previous punch first keeps repeated punches from adding up on the
                // container's scale.
                DOTween.Kill(rubiesTextContainer.transform, true);
                rubiesTextContainer.transform.DOPunchScale(Vector3.one * 0.25f, 0.5f);
                rubiesText.text = intVal.ToString();
            }
        }).SetEase(Ease.InOutSine);
    }

    /// <summary>
    /// Stops the menu finger loop.
    /// </summary>
    private void ResetMenu()
    {
        DOTween.Kill(tutorialFinger.transform);
    }

    /// <summary>
    /// Hides the menu, overlay and this canvas, shows the HUD and starts a default game.
    /// </summary>
    public void MenuToGameplay()
    {
        ResetMenu();

        menu.SetActive(false);
        overlay.gameObject.SetActive(false);
        gameObject.SetActive(false);
        gameplay.gameObject.SetActive(true);

        GameController.instance.StartGame(GameController.GameMode.DEFAULT);
    }

    /// <summary>
    /// Five-second revive countdown. Ten 0.5 s yoyo steps alternate between scales 1.2 and 1; only
    /// the steps ending back near 1 decrement, giving 5 to 0 in five ticks. When the tween
    /// completes, the game ends through GameplayToGameover(true).
    /// </summary>
    public void GameplayToRevive()
    {
        reviveContainer.SetActive(true);
        reviveCounter.text = "5";
        reviveButton.transform.localScale = Vector2.one;

        reviveButton.transform.DOScale(1.2f, 0.5f).SetEase(Ease.OutCubic).SetLoops(10, LoopType.Yoyo).OnStepComplete(delegate {
            if (Mathf.Abs(1 - reviveButton.transform.localScale.x) < 0.1f)
            {
                int val = int.Parse(reviveCounter.text);
                val--;
                reviveCounter.text = val + string.Empty;
                // Clock pitch rises as time runs out: 4 plays at 1.1, 1 plays at 1.4.
                if (val > 0) GameController.instance.soundController.PlayPitch(SoundController.Sounds.CLOCK, 1 + (5 - val) * 0.1f, 1);
            }
        }).OnComplete(delegate {
            GameplayToGameover(true);
        }).OnStart(delegate {
            GameController.instance.soundController.Play(SoundController.Sounds.CLOCK, 1);
        });
    }

    /// <summary>
    /// Pops obj in from a scale of 0.01 to its current scale over 0.5 s with an overshooting ease,
    /// after delay seconds.
    /// </summary>
    public void ShowUIElement(GameObject obj, float delay = 0.0f)
    {
        // Running tweens are completed first, so the full scale becomes the target even when this
        // is called mid-tween.
        DOTween.Kill(obj.transform, true);
        Vector3 initScale = obj.transform.localScale;

        obj.transform.localScale = Vector3.one * 0.01f;

        obj.transform.DOScale(initScale, 0.5f).SetEase(Ease.OutBack).SetDelay(delay);
    }

    /// <summary>
    /// Killing without completion keeps OnComplete from firing, so the expired-revive game over
    /// does not run.
    /// </summary>
    public void ResetRevive()
    {
        DOTween.Kill(reviveButton.transform);
    }

    /// <summary>
    /// Three-second resume countdown: six yoyo steps, three of them decrementing 3 to 0. At 0 it
    /// hides the counter, shows the score only in default mode and resumes play.
    /// </summary>
    public void ReviveToGameplay()
    {
        reviveContainer.SetActive(false);
        gameplayScoreField.gameObject.SetActive(false);
        startFromReviveCounter.gameObject.SetActive(true);
        startFromReviveCounter.text = "3";
        startFromReviveCounter.transform.localScale = Vector2.one;
        startFromReviveCounter.transform.DOScale(1.2f, 0.5f).SetEase(Ease.OutCubic).SetLoops(6, LoopType.Yoyo).OnStepComplete(delegate {
            if (Mathf.Abs(1 - startFromReviveCounter.transform.localScale.x) < 0.1f)
            {
                int val = int.Parse(startFromReviveCounter.text);
                val--;
                startFromReviveCounter.text = val + string.Empty;
                if (val == 0)
                {
                    startFromReviveCounter.gameObject.SetActive(false);
                    if (GameController.instance.gameMode == GameController.GameMode.DEFAULT)
                    {
                        gameplayScoreField.gameObject.SetActive(true);
                    }
                    GameController.instance.StartFromRevive();
                }
            }
        }).SetUpdate(true);
    }

    /// <summary>
    /// revive = true comes from the expired countdown and hides the revive container as well.
    /// </summary>
    public void GameplayToGameover(bool revive)
    {
        GameController.instance.Gameover();
        if (revive) reviveContainer.SetActive(false);
    }

    /// <summary>
    /// Shows the game-over screen. Suggestion buttons that are active pop in at once and pulse
    /// after 0.6 s, pushing the social, leaderboard and restart buttons and the rubies refresh back
    /// by 1 s; e.g. restart appears at 1.6 s instead of 0.6 s.
    /// </summary>
    public void GameplayToGameOverVisual()
    {
        gameObject.SetActive(true);
        gameover.SetActive(true);
        overlay.gameObject.SetActive(true);
        bestScoreText.text = Storage.bestScore + string.Empty;
        RandomizeSocialButtonState();

        float delay = 0;

        if (rubiesButton.activeSelf)
        {
            GameAnalytics.NewDesignEvent("Game:RubiesSuggested");
            ShowUIElement(rubiesButton, 0);
            DOVirtual.DelayedCall(0.6f, delegate {
                FeatureUIElement(rubiesButton);
            });
            delay = 1;
        }

        if (ballButton.activeSelf)
        {
            GameAnalytics.NewDesignEvent("Game:BallSuggested");
            ShowUIElement(ballButton, 0);
            DOVirtual.DelayedCall(0.6f, delegate {
                FeatureUIElement(ballButton);
            });
            delay = 1;
        }

        ShowUIElement(socialButton, 0.2f + delay);
        ShowUIElement(leaderboardButton, 0.4f + delay);
        ShowUIElement(restartButton, 0.6f + delay);

        DOVirtual.DelayedCall(delay, RefreshRubies);
    }

    /// <summary>
    /// Punch-scales obj once with five vibrations and plays the feature sound.
    /// </summary>
    public void FeatureUIElement(GameObject obj)
    {
        obj.transform.DOPunchScale(Vector3.one * 0.1f, 0.5f, 5);
        GameController.instance.soundController.Play(SoundController.Sounds.BUTTON_FEATURE, 1);
    }

    /// <summary>
    /// refresh = true only syncs the icon; false flips the stored value first. The icon reads
    /// PlayerPrefs with default 1, so a missing key shows sound on.
    /// </summary>
    public void ChangeSoundButtonState(bool refresh = false)
    {
        if (!refresh)
        {
            Storage.Save("sound", Storage.sound == 1 ? 0 : 1);
        }
        soundOff.SetActive(PlayerPrefs.GetInt("sound", 1) == 0);
    }

    public void ChangeVibrationButtonState(bool refresh = false)
    {
        // A real toggle also triggers a vibration.
        if (!refresh)
        {
            Storage.Save("vibration", Storage.vibration == 1 ? 0 : 1);
            GameController.instance.Vibrate();
        }
        vibrationOff.SetActive(PlayerPrefs.GetInt("vibration", 1) == 0);
    }

    /// <summary>
    /// Resets the game and any finished trial, hides the game-over and gameplay canvases and
    /// rebuilds the menu.
    /// </summary>
    public void GameoverToMenu()
    {
        GameController.instance.ResetGame();
        ResetTry();
        gameover.SetActive(false);
        gameplay.gameObject.SetActive(false);
        InitMenu();
    }

    /// <summary>
    /// Picks the Instagram or Facebook icon with about even odds; the Is*Button checks compare
    /// against the chosen sprite.
    /// </summary>
    public void RandomizeSocialButtonState()
    {
        socialIcon.sprite = Random.value > 0.5f ? instagram : fb;
    }

    public bool IsFacebookButton()
    {
        return socialIcon.sprite == fb;
    }

    public bool IsInstagramButton()
    {
        return socialIcon.sprite == instagram;
    }
}
