// Console host standing in for the engine's scenes and player: the game scene.
using Baddies;
using Cinemachine;
using Collectables;
using Effects;
using TMPro;
using UnityEngine;
using static Build;

public static partial class Scenes
{
    static void BuildGameScene()
    {
        // Common runs first so Mixer is set before the controller and the other builders read it.
        Common();
        RenderSettings.skybox = new Material();

        var gc = Obj("GameController").AddComponent<GameController>();
        // These distances are in ascending order.
        gc.DifficultyDistances = new[] { 40, 80, 120 };
        gc.Music = Source(gc.gameObject, "GameMusic", 120f, true);
        gc.masterMixer = Mixer;

        // The player is built before the cameras, which take its blob shadow. The sun is shared by
        // the camera handler and the ambient effects. BuildObstacles must run before BuildCoins,
        // because it fills the pattern fields that the coin handler's CoinPatterns reads.
        var player = BuildPlayer();
        var sun = Obj("Sun", null, 0f, 10f, 0f).AddComponent<Light>();
        BuildCameras(player.BlobShadow, sun);
        BuildHud();
        BuildWorld();
        BuildObstacles();
        BuildCoins();
        BuildZombies();
        BuildEffects(sun);
    }

    static Player BuildPlayer()
    {
        var go = Obj("Player");
        go.layer = 9;
        go.AddComponent<Rigidbody>();
        var p = go.AddComponent<Player>();
        var t = go.transform;
        // The running box is 1.6 tall, centred at 0.8, so it spans y 0 to 1.6. The sliding box
        // spans y 0 to 0.6 and starts disabled, so only the running box is live at first.
        p.RunningCollider = Box(go, V(0f, 0.8f, 0f), V(0.5f, 1.6f, 0.5f));
        p.SlidingCollider = Box(go, V(0f, 0.3f, 0f), V(0.5f, 0.6f, 0.5f));
        p.SlidingCollider.enabled = false;
        // The lanes at x -1, 0 and 1 match the lane minus 1 offsets the track builders use for
        // obstacles.
        p.LanePositions = new[] { V(-1f, 0f, 0f), V(0f, 0f, 0f), V(1f, 0f, 0f) };
        p.JumpSpeed = 7f;
        p.RunningDustLeft = Particles("DustLeft", t, -0.15f);
        p.RunningDustRight = Particles("DustRight", t, 0.15f);
        p.Worried = new Material();
        p.Pain = new Material();
        p.Melee = new Material();
        p.FallenAfterBeingEatenSFX = Sfx("FallenSFX", t);
        p.FacePlant = Sfx("FacePlantSFX", t);
        // Three pain sources, PainSFX0 to PainSFX2, each with a 0.5-second clip.
        p.PainSFX = Sfxs("PainSFX", t, 3, 0.5f);
        p.Cough = Sfx("CoughSFX", t);
        p.BlobShadow = Obj("BlobShadow", t);
        go.AddComponent<SwipeHandler>();

        // The model: tilts while changing lanes and holds the animator whose events the callback relays.
        var hank = Obj("Hank", t);
        p.Hank = hank.transform;
        p.FaceDecal = Mesh<SkinnedMeshRenderer>("Face", hank.transform);
        hank.AddComponent<PlayerAnimationCallBack>();
        var anim = hank.AddComponent<Animator>();
        // The Animator sits on Hank, not on the player, so the handler on the player is given the
        // reference.
        go.AddComponent<PlayerAnimationHandler>().Animator = anim;
        anim.AddClip(0, 1f, true);
        anim.AddClip(1, 0.7f, true, Ev(0.1f, "OnLeftFootDown"), Ev(0.45f, "OnRightFootDown"));
        anim.AddClip(2, 1.3f, false, Ev(1.28f, "OnJumpComplete"));
        anim.AddClip(3, 0.8f, false, Ev(0.4f, "OnNextMoveReady"), Ev(0.78f, "OnSlideComplete"));
        // Clips 4 and 5 differ only in when OnFacePlant fires (0.5 and 0.4); clip 6 calls
        // OnFallenBackEaten instead. All three call OnKilled at 2.
        anim.AddClip(4, 2.2f, false, Ev(0.5f, "OnFacePlant"), Ev(2f, "OnKilled"));
        anim.AddClip(5, 2.2f, false, Ev(0.4f, "OnFacePlant"), Ev(2f, "OnKilled"));
        anim.AddClip(6, 2.2f, false, Ev(0.8f, "OnFallenBackEaten"), Ev(2f, "OnKilled"));
        return p;
    }

    static void BuildCameras(GameObject blobShadow, Light sun)
    {
        // The main camera starts at (0, 3, -5).
        var cam = Obj("Camera", null, 0f, 3f, -5f);
        cam.AddComponent<Camera>();
        // All three options are switched on, and each material is a new one of its own.
        var fmaa = cam.AddComponent<FMAA>();
        fmaa.temporal = true;
        fmaa.edgeBlur = true;
        fmaa.fxaa = true;
        fmaa.temporalMaterial = new Material();
        fmaa.temporalCopySourceMaterial = new Material();
        fmaa.edgeBlurMaterial = new Material();
        fmaa.fxaaMaterial = new Material();

        var ch = Obj("CameraHandler").AddComponent<CameraHandler>();
        var t = ch.transform;
        // The four virtual cameras are children of the handler, named VCamDefault to VCamKilled.
        ch.vcam_default = Obj("VCamDefault", t).AddComponent<CinemachineVirtualCamera>();
        ch.vcam_sliding = Obj("VCamSliding", t).AddComponent<CinemachineVirtualCamera>();
        ch.vcam_sliding_under = Obj("VCamSlidingUnder", t).AddComponent<CinemachineVirtualCamera>();
        ch.vcam_killed = Obj("VCamKilled", t).AddComponent<CinemachineVirtualCamera>();
        ch.Light = sun;
        ch.BlobShadow = blobShadow;
        // These effects sit on the main camera object, not on the handler.
        ch._prisim = cam.AddComponent<PrismEffects>();
        ch.MangaFlash = cam.AddComponent<CameraFilterPack_Drawing_Manga_FlashWhite>();
        ch.Blur = cam.AddComponent<CameraFilterPack_Blur_Movie>();
    }

    static void BuildHud()
    {
        var pauseCanvas = Canvas("PauseHandler");
        var pause = pauseCanvas.AddComponent<PauseHandler>();
        // The game over canvas also has a button named Quit; the click command picks whichever is
        // shown.
        Button("Resume", pauseCanvas.transform, pause.OnResumePressed);
        Button("Quit", pauseCanvas.transform, pause.OnQuitPressed);

        var countCanvas = Canvas("CountDownHandler");
        var count = countCanvas.AddComponent<CountDownHandler>();
        count.Text3 = Text("3", countCanvas.transform, "3");
        count.Text2 = Text("2", countCanvas.transform, "2");
        count.Text1 = Text("1", countCanvas.transform, "1");
        count.TextGo = Text("Go", countCanvas.transform, "Go!");
        // The countdown and the pause handler hold references to each other, so both are set here
        // once both exist.
        count.PauseHandler = pause;
        pause.CountDownHandler = count;

        var hudCanvas = Canvas("HUD");
        var hud = hudCanvas.AddComponent<HUD>();
        var h = hudCanvas.transform;
        hud.Score = Text("Score", h, "0");
        hud.Coins = Text("Coins", h, "0");
        hud.Distance = Text("Distance", h, "0");
        hud.Event = Text("Event", h, "");
        hud.Letters = new UnityEngine.UI.Image[6];
        for (int i = 0; i < 6; i++)
        {
            // Each image is named HudLetter plus the name of the LetterTypes value for its index 0
            // to 5. Each starts disabled, so the screen listing skips it until it is enabled.
            hud.Letters[i] = Image("HudLetter" + (CoinHandler.LetterTypes)i, h);
            hud.Letters[i].enabled = false;
        }
        Button("Pause", h, pause.OnPausePressed);

        var overCanvas = Canvas("GameOverHandler");
        var over = overCanvas.AddComponent<GameOverHandler>();
        var o = overCanvas.transform;
        over.CostCalculator = overCanvas.AddComponent<ContinueCostCalculator>();
        // The curve is straight from (0,0) to (1,1), so on 0 to 1 its value equals its input.
        over.CostCalculator.CostCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        over.CoinsText = Text("RoundCoins", o, "0");
        over.CostText = Text("ContinueCost", o, "0");
        over.ContinueButton = Button("Continue", o, over.OnContinuePressed);
        Button("Quit", o, over.OnQuitPressed);

        var pointsCanvas = Canvas("PointsPlotter");
        var points = pointsCanvas.AddComponent<PointsPlotter>();
        points.Texts = new TextMeshProUGUI[4];
        // Four empty texts, Points0 to Points3.
        for (int i = 0; i < 4; i++) points.Texts[i] = Text("Points" + i, pointsCanvas.transform, "");

        var tutorialCanvas = Canvas("ControlsTutorial");
        var tutorial = tutorialCanvas.AddComponent<ControlsTutorial>();
        // Each control group holds its arrow images and hint text as children, so one group can be
        // shown or hidden as a whole.
        tutorial.HorizontalControls = Ui("HorizontalControls", tutorialCanvas.transform);
        tutorial.LeftArrow = Image("LeftArrow", tutorial.HorizontalControls.transform);
        tutorial.RightArrow = Image("RightArrow", tutorial.HorizontalControls.transform);
        Text("HorizontalHint", tutorial.HorizontalControls.transform, "Swipe left or right");
        tutorial.JumpControls = Ui("JumpControls", tutorialCanvas.transform);
        tutorial.UpArrow = Image("UpArrow", tutorial.JumpControls.transform);
        Text("JumpHint", tutorial.JumpControls.transform, "Swipe up to jump");
        tutorial.SlideControls = Ui("SlideControls", tutorialCanvas.transform);
        tutorial.DownArrow = Image("DownArrow", tutorial.SlideControls.transform);
        Text("SlideHint", tutorial.SlideControls.transform, "Swipe down to slide");

        var fpsCanvas = Canvas("FPSCounter");
        fpsCanvas.AddComponent<FPSCounter>().FPSText = Text("FPS", fpsCanvas.transform, "");
    }

    static void BuildZombies()
    {
        var zh = Obj("ZombieHandler").AddComponent<ZombieHandler>();
        var t = zh.transform;
        zh.HairColour = Gradient(new Color(0.2f, 0.1f, 0.05f), new Color(0.6f, 0.6f, 0.5f));
        zh.BloodParticles = Particles("BloodParticles", t);
        zh.KilledParticlesRef = Particles("KilledParticles", t);
        // The killed particles are built inactive.
        zh.KilledParticlesRef.gameObject.SetActive(false);
        zh.PunchSFX = Sfx("PunchSFX", t, 0.5f);
        zh.AttackSFX = Sfxs("AttackSFX", t, 3);
        zh.PlayerBittenSFX = Sfxs("BittenSFX", t, 2);
        zh.HurtClips = Clips("Hurt", 3);
        zh.KilledSFX = Sfxs("KilledSFX", t, 3);
        zh.Zombies = new ZombieSkinnedMesh[3];
        for (int i = 0; i < 3; i++)
        {
            // Facing -z; the hit area is thin in z so it meets the player at z <= 0.4.
            var go = Obj("Zombie" + i, t);
            // A turn of 180 degrees about y makes the zombie's forward point to -z.
            go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            go.layer = 20;
            // Zombies are built inactive.
            go.SetActive(false);
            var z = go.AddComponent<ZombieSkinnedMesh>();
            z.Body = Mesh<SkinnedMeshRenderer>("Body", go.transform).gameObject;
            z.Head = Mesh<SkinnedMeshRenderer>("Head", go.transform).gameObject;
            z.Hair = Mesh<SkinnedMeshRenderer>("Hair", go.transform).gameObject;
            z.SFXSource = Source(go, "ZombieSFX");
            // The hit box spans y 0 to 1.8 and only z -0.1 to 0.1 around the zombie.
            Box(go, V(0f, 0.9f, 0f), V(0.5f, 1.8f, 0.2f));
            // Kinematic, so physics does not move the zombie.
            go.AddComponent<Rigidbody>().isKinematic = true;
            var anim = go.AddComponent<Animator>();
            anim.AddClip(0, 0.7f, true);
            anim.AddClip(1, 1f, false, Ev(0.4f, "OnPunchLanded"));
            anim.AddClip(2, 1.2f, false, Ev(0.5f, "OnBiting"));
            anim.AddClip(3, 1f, false);
            anim.AddClip(4, 1f, true);
            anim.AddClip(5, 1.3f, false, Ev(0.2f, "OnCollided"));
            // A child box on the same layer that spans y 0 to 0.5.
            var low = Obj("SlideBox", go.transform);
            low.layer = 20;
            Box(low, V(0f, 0.25f, 0f), V(0.5f, 0.5f, 0.2f));
            low.AddComponent<ZombieSlideCollider>();
            zh.Zombies[i] = z;
        }
    }

    static void BuildEffects(Light sun)
    {
        // The handler gets three 2-second clips, and its single Explosion child is built inactive.
        var eh = Obj("ExplosionHandler").AddComponent<ExplosionHandler>();
        eh.SFX = Clips("ExplosionSFX", 3, 2f);
        var exp = Obj("Explosion", eh.transform);
        exp.SetActive(false);
        var e = exp.AddComponent<Explosion>();
        e.SFX = Source(exp, "ExplosionSFX", 2f);
        e.Impulse = exp.AddComponent<CinemachineImpulseSource>();
        eh.ExplosionRef = e;

        var ambient = Obj("AmbientEffects").AddComponent<AmbientEffects>();
        var a = ambient.transform;
        ambient.Embers = Particles("Embers", a);
        ambient.Smoke1 = Particles("Smoke1", a);
        ambient.Smoke2 = Particles("Smoke2", a);
        ambient.Smoke3 = Particles("Smoke3", a);
        // Ascending distances, from 42 to 70.
        ambient.Distances = new[] { 42, 50, 60, 70 };
        ambient.DefaultSkyBox = new Color(0.5f, 0.6f, 0.8f);
        ambient.BurningSkyBox = new Color(0.8f, 0.3f, 0.1f);
        ambient.Light = sun;
        ambient.DefaultLightColour = Color.white;
        ambient.BurningLightColour = new Color(1f, 0.5f, 0.3f);

        var flyBy = Obj("FlyBy").AddComponent<FlyBy>();
        flyBy.SFX = Source(flyBy.gameObject, "FlyBySFX", 4f);

        var vo = Obj("VOHandler").AddComponent<VOHandler>();
        // Each voice source is paired with its own set of clips: two for LetsPlay, three for
        // Killed and three for Awesome.
        vo.LetsPlayAudioSource = Sfx("LetsPlayVO", vo.transform);
        vo.LetsPlaySFX = Clips("LetsPlay", 2);
        vo.KilledAudioSource = Sfx("KilledVO", vo.transform);
        vo.KilledSFX = Clips("KilledVO", 3);
        vo.AwesomeAudioSource = Sfx("AwesomeVO", vo.transform);
        vo.AwesomeSFX = Clips("Awesome", 3);
    }
}
