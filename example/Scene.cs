// Unity's part: the scene, built in code as the editor would have saved it. Every serialized field
// of every script is set and every button is wired; the art is blank placeholders (eight-corner
// meshes, plain colours, empty sprites and sounds that are only names).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the whole game scene in code. Load opens an empty scene through Host, runs Build, then
/// calls Host.Load. Build works in order: the camera and player, then the UI canvas with its menu
/// and game-over panels, then the other canvases, then the GameController with its sounds, and last
/// the objects handed to Host.Prefab (stair, spike, ruby, shop item, separators, challenge button
/// and ten balls). Small helpers build each kind of object, each adding its fixed components before
/// the ones the caller names. Spikes lets the display code find a stair's spike children.
/// </summary>
public static class Scene
{
    /// <summary>A new launch: an empty scene, built and loaded. PlayerPrefs are kept.</summary>
    public static void Load()
    {
        Host.NewScene();
        Build();
        // Host.Load comes only after Build has set every serialized field and added every button
        // listener, so all of them are in place when loading happens.
        Host.Load();
    }

    /// <summary>The spikes standing on a stair: its active children tagged "Die".</summary>
    public static IEnumerable<Transform> Spikes(Transform stair) =>
        stair.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.CompareTag("Die"));

    static void Build()
    {
        // day is the colour of the player, its deadColor, the UI's dayColor and the plain Ball
        // prefab; night is used only as the UI's nightColor.
        Color day = new Color(0.95f, 0.95f, 0.9f), night = new Color(0.12f, 0.12f, 0.16f);

        // The player and what moves with it. Its Start must come before GameController's.
        Camera cam = Make("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
        // The camera sits 8 up and 10 back from the origin, with no parent, so it does not move
        // with the player by hierarchy.
        cam.transform.position = new Vector3(0, 8, -10);
        GameObject playerObject = Make("Player", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(SphereCollider), typeof(PlayerController));
        // This is the same point as defaultPlayerPos, so the player starts exactly where that
        // field says.
        playerObject.transform.position = new Vector3(4, 3, 0);
        // The sphere is a trigger, as are the colliders of the spike and ruby pickups made by
        // Pickup.
        playerObject.GetComponent<SphereCollider>().isTrigger = true;
        Shape(playerObject, "Player", day);
        PlayerController player = playerObject.GetComponent<PlayerController>();
        player.defaultPlayerPos = new Vector3(4, 3, 0);
        player.cam = cam;
        player.defaultCameraAngle = new Vector3(30, 0, 0);
        player.gameOverCameraAngle = new Vector3(50, 0, 0);
        // ScoreEffect is a child of the player and ScoreEffectText a child of ScoreEffect, so both
        // follow the player's transform.
        player.scoreField = Make("ScoreEffect", playerObject.transform).transform;
        player.scoreFieldText = Make("ScoreEffectText", player.scoreField, typeof(TextMesh), typeof(MeshRenderer)).transform;
        player.scoreFieldText.GetComponent<MeshRenderer>().sharedMaterial = Paint("ScoreEffectText", Color.white);
        player.defaultScoreTextColor = Color.white;
        // Keyframes are (time, value, in tangent, out tangent): the curve rises from 0 with slope
        // 4, peaks at 1 at time 0.5 with a flat tangent, and falls back to 0 at time 1 with slope
        // -4, a single hop.
        player.jumpCurve = new AnimationCurve(new Keyframe(0, 0, 4, 4), new Keyframe(0.5f, 1, 0, 0), new Keyframe(1, 0, -4, -4));
        // The shadow is made at the root, not under the player, and has only a renderer.
        player.shadow = Make("Shadow", null, typeof(MeshRenderer)).transform;
        player.defaultShadowPos = new Vector3(0, -0.49f, 0);
        // The four particle systems are separate root objects, not children of the player.
        player.dieParticles = Particles("DieParticles");
        player.perfectParticlesBoom = Particles("PerfectParticles");
        player.rubyParticles = Particles("RubyParticles");
        player.plusOneParticles = Particles("PlusOneParticles");
        player.deadColor = day;

        // The UI canvas: menu and game over.
        GameObject uiCanvas = Canvas("UI", typeof(UIController), typeof(iPhoneXPanelFix));
        UIController ui = uiCanvas.GetComponent<UIController>();
        // Starts null and is assigned only once the GameController object is made further down.
        GameObject gameControllerObject = null;
        // The button lambdas below call Game() only when clicked, which happens after Build has
        // assigned gameControllerObject. A call during Build before that assignment would
        // dereference null.
        GameController Game() => gameControllerObject.GetComponent<GameController>();

        ui.menu = Panel("Menu", uiCanvas.transform);
        // Only the menu starts inactive here; the game-over panel is left active.
        ui.menu.SetActive(false);
        Panel("PlayButton", ui.menu.transform, typeof(Image), typeof(StartGameButton));
        // The finger sits two levels down: Menu, then TutorialHint, then TutorialFinger.
        ui.tutorialFinger = Panel("TutorialFinger", Panel("TutorialHint", ui.menu.transform).transform, typeof(Image));
        ui.settingsButton = Button("SettingsButton", ui.menu.transform, () => ui.ToggleSettings());
        // The false passed to these three handlers is fixed when the listener is added, not read
        // at click time.
        ui.soundButton = Button("SoundButton", ui.menu.transform, () => ui.ChangeSoundButtonState(false));
        ui.soundOff = Panel("SoundOff", ui.soundButton.transform, typeof(Image));
        ui.vibrationButton = Button("VibrationButton", ui.menu.transform, () => ui.ChangeVibrationButtonState(false));
        ui.vibrationOff = Panel("VibrationOff", ui.vibrationButton.transform, typeof(Image));
        ui.nightmodeButton = Button("NightmodeButton", ui.menu.transform, () => ui.SwitchNightmode(false));
        ui.nightmodeOn = Panel("NightmodeOn", ui.nightmodeButton.transform, typeof(Image));
        ui.nightmodeOff = Panel("NightmodeOff", ui.nightmodeButton.transform, typeof(Image));
        ui.shopButton = Button("ShopButton", ui.menu.transform, () => ui.OpenShop());
        ui.shopButtonProgress = Panel("ShopProgress", ui.shopButton.transform, typeof(Image));
        ui.shopButtonAttention = Panel("ShopAttention", ui.shopButton.transform, typeof(Image), typeof(AttentionSignController));
        ui.challengesButton = Button("ChallengesButton", ui.menu.transform, () => ui.MenuToChallenges());
        ui.challengesButtonProgress = Panel("ChallengesProgress", ui.challengesButton.transform, typeof(Image));
        ui.challengesButtonAttention = Panel("ChallengesAttention", ui.challengesButton.transform, typeof(Image), typeof(AttentionSignController));
        ui.logo = Panel("Logo", ui.menu.transform, typeof(Image));
        ui.menuBestScoreContainer = Panel("MenuBestScoreContainer", ui.menu.transform);
        ui.menuBestScore = Label("MenuBestScore", ui.menuBestScoreContainer.transform);

        ui.gameover = Panel("Gameover", uiCanvas.transform);
        ui.bestScoreText = Label("BestScore", ui.gameover.transform);
        // Both sprites are blank and carry only a name.
        ui.instagram = new Sprite { name = "InstagramIcon" };
        ui.fb = new Sprite { name = "FacebookIcon" };
        ui.socialButton = Button("SocialButton", ui.gameover.transform, () => Game().GotoSocial());
        ui.socialIcon = Panel("SocialIcon", ui.socialButton.transform, typeof(Image)).GetComponent<Image>();
        ui.restartButton = Button("RestartButton", ui.gameover.transform, () => Game().Restart());
        ui.leaderboardButton = Button("LeaderboardButton", ui.gameover.transform, () => Game().OpenScores());
        // The game-over RubiesButton and the shop's ShopRubiesButton both call TryRubies.
        ui.rubiesButton = VideoButton("RubiesButton", ui.gameover.transform, () => Game().TryRubies());
        ui.ballButton = Button("BallButton", ui.gameover.transform, () => ui.OpenShop());

        // Gameplay, overlay, shop, challenges, challenge run, info and preloader canvases.
        GameObject gameplay = Canvas("Gameplay");
        ui.gameplay = gameplay.GetComponent<Canvas>();
        ui.gameplayScoreField = Label("GameplayScore", gameplay.transform);
        ui.reviveContainer = Panel("ReviveContainer", gameplay.transform);
        ui.reviveButton = Button("ReviveButton", ui.reviveContainer.transform, () => Game().TryRevive());
        ui.reviveCounter = Label("ReviveCounter", ui.reviveButton.transform);
        // SkipReviveButton is kept in no field; it is reached only through its listener.
        Button("SkipReviveButton", ui.reviveContainer.transform, () => Game().SkipRevive());
        ui.startFromReviveCounter = Label("StartFromReviveCounter", gameplay.transform);
        // The start-from-revive counter begins hidden, unlike the revive container.
        ui.startFromReviveCounter.gameObject.SetActive(false);

        GameObject overlay = Canvas("Overlay");
        ui.overlay = overlay.GetComponent<Canvas>();
        ui.rubiesTextContainer = Panel("RubiesContainer", overlay.transform);
        // The ruby label starts at "0"; other labels start empty.
        ui.rubiesText = Label("Rubies", ui.rubiesTextContainer.transform, "0");

        GameObject shop = Canvas("Shop", typeof(ShopController));
        ui.shop = shop.GetComponent<Canvas>();
        ui.shopBackButton = Button("ShopBackButton", shop.transform, () => ui.CloseShop());
        ui.shopRubiesButton = VideoButton("ShopRubiesButton", shop.transform, () => Game().TryRubies());
        ShopController shopController = shop.GetComponent<ShopController>();
        shopController.ballsTab = Panel("BallsTab", shop.transform);
        Panel("BallsContent", shopController.ballsTab.transform);
        shopController.selectedColor = new Color(1, 0.85f, 0.3f);
        shopController.defaultColor = Color.white;
        shopController.itemLockedColor = new Color(0.5f, 0.5f, 0.5f);

        GameObject challenges = Canvas("Challenges", typeof(ChallengesController));
        ui.challenges = challenges.GetComponent<Canvas>();
        ui.challengesBackButton = Button("ChallengesBackButton", challenges.transform, () => ui.ChallengesToMenu());
        ChallengesController challengesController = challenges.GetComponent<ChallengesController>();
        challengesController.container = Panel("ChallengesContainer", challenges.transform);
        challengesController.difficultyCurve = Linear();
        challengesController.defaultColor = Color.white;
        challengesController.completedColor = new Color(0.4f, 0.9f, 0.4f);
        // Twelve is the default number of challenges in a category.
        challengesController.defaultChallengesInCategoryCount = 12;

        GameObject challengeRun = Canvas("ChallengeRun");
        ui.challengesGameplay = challengeRun.GetComponent<Canvas>();
        ui.challengesGameplayStatupContainer = Panel("ChallengeStartup", challengeRun.transform);
        Panel("StartChallengeButton", ui.challengesGameplayStatupContainer.transform, typeof(Image), typeof(StartChallengeButton));
        ui.challengesGameplayTutorialFinger = Panel("ChallengeFinger", Panel("ChallengeHint", ui.challengesGameplayStatupContainer.transform).transform, typeof(Image));
        ui.challengesGameplayStatus = Label("ChallengeStatus", challengeRun.transform);

        GameObject info = Canvas("Info");
        ui.info = info.GetComponent<Canvas>();
        ui.infoPanel = Panel("InfoPanel", info.transform, typeof(Image));
        // InfoBall has a MeshFilter and MeshRenderer, but no mesh or material is set on them here.
        Make("InfoBall", ui.infoPanel.transform, typeof(MeshFilter), typeof(MeshRenderer));
        Label("InfoText", ui.infoPanel.transform);
        Button("EquipButton", ui.infoPanel.transform, () => ui.Equip());
        Button("TryButton", ui.infoPanel.transform, () => Game().TryTry());
        Button("CloseInfoButton", info.transform, () => ui.CloseInfo());

        GameObject preloader = Canvas("Preloader", typeof(Image), typeof(PreloaderController));
        ui.preloader = preloader.GetComponent<PreloaderController>();
        ui.preloader.loadingIndicator = Panel("LoadingIndicator", preloader.transform, typeof(Image));

        ui.dayColor = day;
        ui.nightColor = night;
        ui.spikeDayColor = new Color(0.3f, 0.3f, 0.3f);
        ui.spikeNightColor = new Color(0.8f, 0.8f, 0.8f);
        ui.buttonShadowDayColor = new Color(0, 0, 0, 0.3f);
        ui.buttonShadowNightColor = new Color(1, 1, 1, 0.3f);
        ui.colorAffectedImages = new List<Image>();
        // The Image of each of these seven buttons goes into colorAffectedImages; the logo and the
        // ruby text go into the inverted lists.
        foreach (GameObject b in new[] { ui.settingsButton, ui.soundButton, ui.vibrationButton, ui.nightmodeButton, ui.shopButton, ui.challengesButton, ui.rubiesButton })
            ui.colorAffectedImages.Add(b.GetComponent<Image>());
        ui.colorAffectedImagesInverted = new List<Image> { ui.logo.GetComponent<Image>() };
        ui.colorAffectedText = new List<Text> { ui.menuBestScore, ui.bestScoreText, ui.gameplayScoreField };
        ui.colorAffectedTextInverted = new List<Text> { ui.rubiesText };

        // GameController with its sounds.
        gameControllerObject = Make("GameController", null, typeof(GameController), typeof(SoundController),
            typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));
        GameController game = gameControllerObject.GetComponent<GameController>();
        SoundController sound = gameControllerObject.GetComponent<SoundController>();
        // This relies on GetComponents returning the sources in the order they were added: the
        // first two become players and the last two pitchPlayers.
        AudioSource[] sources = gameControllerObject.GetComponents<AudioSource>();
        sound.players = new[] { sources[0], sources[1] };
        sound.pitchPlayers = new[] { sources[2], sources[3] };
        var clips = new List<AudioClip>();
        // One clip per name of SoundController.Sounds, in the enum's declared order, so the clip
        // at index 0 is named after the first member.
        foreach (string clip in Enum.GetNames(typeof(SoundController.Sounds))) clips.Add(new AudioClip { name = clip });
        // sounds is a non-public instance field, so it is set by reflection.
        typeof(SoundController).GetField("sounds", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sound, clips.ToArray());
        game.UI = ui;
        game.player = player;
        game.stairs = new List<GameObject>();
        game.spikesPool = new List<GameObject>();
        game.rubiesPool = new List<GameObject>();
        game.difficulty = Linear();
        // Four stair colours.
        game.colors = new List<Color> { new Color(0.9f, 0.3f, 0.4f), new Color(0.3f, 0.6f, 0.9f), new Color(0.4f, 0.8f, 0.5f), new Color(0.95f, 0.7f, 0.3f) };
        game.rainbow = new Gradient();
        game.challengeCompleteParticles = Particles("ChallengeCompleteParticles");

        // Prefabs: assets outside the scene.
        GameObject stair = Make("Stair", null, typeof(MeshRenderer), typeof(StairController));
        // The stair is 2 wide on x, 1 high and 11 long on z.
        stair.transform.localScale = new Vector3(2, 1, 11);
        stair.GetComponent<MeshRenderer>().sharedMaterial = Paint("Stair", Color.white);
        StairController stairController = stair.GetComponent<StairController>();
        stairController.perfect = Make("Perfect", stair.transform, typeof(SpriteRenderer));
        // In the stair's local space y 0.51, scaled by the y scale of 1, is 0.01 above the unit
        // cube's top face at 0.5.
        stairController.perfect.transform.localPosition = new Vector3(0, 0.51f, 0);
        stairController.perfect.GetComponent<SpriteRenderer>().sharedMaterial = Paint("Perfect", Color.white);
        stairController.perfectRight = Make("PerfectRight", stair.transform, typeof(MeshRenderer)).transform;
        stairController.perfectLeft = Make("PerfectLeft", stair.transform, typeof(MeshRenderer)).transform;
        stairController.perfectFrontRight = Make("PerfectFrontRight", stair.transform, typeof(MeshRenderer)).transform;
        stairController.perfectFrontLeft = Make("PerfectFrontLeft", stair.transform, typeof(MeshRenderer)).transform;
        stairController.spikeRemoval = new AudioClip { name = "SpikeRemoval" };
        stairController.finishMaterial = Paint("Finish", new Color(1, 0.85f, 0.2f));
        stairController.spikeRemovalCurve = Linear();
        game.stairPrefab = Prefab(stair);
        // Spikes are tagged "Die", the tag Spikes filters on; rubies are tagged "Score", the tag
        // Show searches for.
        game.spikePrefab = Prefab(Pickup("Spike", "Die", new Color(0.3f, 0.3f, 0.3f)));
        // With the default unit size, moving the centre up 0.5 makes the box span y 0 to 1 above
        // the spike's pivot.
        game.spikePrefab.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        game.rubyPrefab = Prefab(Pickup("Ruby", "Score", new Color(0.9f, 0.1f, 0.3f)));

        GameObject shopItem = Panel("ShopItem", null, typeof(Image), typeof(CustomButtonScript));
        GameObject itemLock = Panel("Lock", shopItem.transform, typeof(Image));
        Panel("Padlock", itemLock.transform, typeof(Image));
        // The price label reads 200; the Instagram and Facebook lock panels start hidden.
        Label("Price", itemLock.transform, "200");
        Panel("InstagramLock", itemLock.transform, typeof(Image)).SetActive(false);
        Panel("FacebookLock", itemLock.transform, typeof(Image)).SetActive(false);
        shopController.shopButtonPrefab = Prefab(shopItem);
        // Two separate Separator objects are built, one for the shop and one for the challenges
        // screen.
        shopController.separatorPrefab = Prefab(Separator());
        challengesController.categorySeparator = Prefab(Separator());
        GameObject challengeButton = Panel("ChallengeButton", null, typeof(Image), typeof(CustomButtonScript));
        Label("Number", challengeButton.transform);
        Panel("CompletedSign", challengeButton.transform, typeof(Image));
        challengesController.challengeButton = Prefab(challengeButton);

        shopController.balls = new List<GameObject>();
        // Ten ball prefabs in listed order, each with a placeholder mesh and a material named
        // after the ball.
        foreach (var (name, color) in new[] {
            ("Facebook", new Color(0.25f, 0.4f, 0.7f)), ("Instagram", new Color(0.8f, 0.3f, 0.6f)), ("Ball", day), ("WhiteBall", Color.white),
            ("RedBall", new Color(0.9f, 0.2f, 0.2f)), ("GoldBall", new Color(1, 0.8f, 0.2f)), ("ChimeBall", new Color(0.5f, 0.9f, 0.9f)),
            ("ChallengeBall_1", new Color(0.6f, 0.4f, 0.9f)), ("ChallengeBall_2", new Color(0.2f, 0.8f, 0.4f)), ("ChallengeBall_3", new Color(0.95f, 0.5f, 0.1f)) })
        {
            GameObject ball = Make(name, null, typeof(MeshFilter), typeof(MeshRenderer));
            Shape(ball, name, color);
            // Only ChimeBall gets an AdvancedBallInfo, with two hit sounds and its own deadColor.
            if (name == "ChimeBall")
            {
                AdvancedBallInfo advanced = ball.AddComponent<AdvancedBallInfo>();
                advanced.hitSounds = new List<AudioClip> { new AudioClip { name = "Chime1" }, new AudioClip { name = "Chime2" } };
                advanced.deadColor = new Color(0.2f, 0.5f, 0.5f);
            }
            shopController.balls.Add(Prefab(ball));
        }
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        // A null parent leaves the object at the scene root.
        go.transform.parent = parent;
        return go;
    }

    static GameObject Panel(string name, Transform parent, params Type[] components) =>
        Make(name, parent, new List<Type>(components) { typeof(RectTransform) }.ToArray());

    static GameObject Canvas(string name, params Type[] components)
    {
        // Canvas and CanvasScaler come first, then the caller's types, then RectTransform through
        // Panel; for example Canvas("UI", UIController, iPhoneXPanelFix) gives Canvas,
        // CanvasScaler, UIController, iPhoneXPanelFix, RectTransform.
        var types = new List<Type> { typeof(Canvas), typeof(CanvasScaler) };
        types.AddRange(components);
        return Panel(name, null, types.ToArray());
    }

    static GameObject Button(string name, Transform parent, UnityAction onClick)
    {
        GameObject go = Panel(name, parent, typeof(Image), typeof(CustomButtonScript));
        // The click action goes on CustomButtonScript's onClick.
        go.GetComponent<CustomButtonScript>().onClick.AddListener(onClick);
        return go;
    }

    static GameObject VideoButton(string name, Transform parent, UnityAction onClick)
    {
        // Like Button, but it also adds a Shadow and a VideoAdsButton, whose locked colours are
        // set below.
        GameObject go = Panel(name, parent, typeof(Image), typeof(Shadow), typeof(CustomButtonScript), typeof(VideoAdsButton));
        go.GetComponent<CustomButtonScript>().onClick.AddListener(onClick);
        VideoAdsButton video = go.GetComponent<VideoAdsButton>();
        video.lockedColor = new Color(0.6f, 0.6f, 0.6f);
        video.lockedShadowColor = new Color(0.3f, 0.3f, 0.3f);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        // Text defaults to the empty string.
        Text label = Panel(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Separator()
    {
        GameObject separator = Panel("Separator", null, typeof(Image));
        Label("Title", separator.transform);
        return separator;
    }

    static GameObject Pickup(string name, string tag, Color color)
    {
        GameObject go = Make(name, null, typeof(MeshRenderer), typeof(BoxCollider));
        go.tag = tag;
        // The pickup's box is a trigger and its material takes the object's name.
        go.GetComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<MeshRenderer>().sharedMaterial = Paint(name, color);
        return go;
    }

    static ParticleSystem Particles(string name) => Make(name, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

    static GameObject Prefab(GameObject go)
    {
        // The same object is returned after registration, so the fields assigned from Prefab hold
        // that object itself.
        Host.Prefab(go);
        return go;
    }

    /// <summary>
    /// Each call makes a new Material, so no two objects share one.
    /// </summary>
    static Material Paint(string name, Color color) => new Material { name = name, color = color };

    /// <summary>A placeholder mesh, the eight corners of a unit cube, and one coloured material.</summary>
    static void Shape(GameObject go, string name, Color color)
    {
        Mesh mesh = new Mesh { name = name };
        var corners = new List<Vector3>();
        // Bit 0 of i gives x, bit 1 gives y and bit 2 gives z, each as -0.5 or 0.5. For example i
        // = 5, binary 101, gives (0.5, -0.5, 0.5). No triangles are set.
        for (int i = 0; i < 8; i++) corners.Add(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
        mesh.vertices = corners.ToArray();
        // Bounds become the box from -0.5 to 0.5 on each axis.
        mesh.RecalculateBounds();
        go.GetComponent<MeshFilter>().sharedMesh = mesh;
        go.GetComponent<MeshRenderer>().sharedMaterial = Paint(name, color);
    }

    /// <summary>
    /// A straight line from (0,0) to (1,1) with slope 1 at both ends, so it gives back its input:
    /// 0.3 yields 0.3.
    /// </summary>
    static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
}
