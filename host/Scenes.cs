// Console host standing in for the engine's scenes and player: the title and loading scenes, and what every scene holds.
using System.Linq;
using Attract;
using Data;
using Options;
using SocialData;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Utils;
using static Build;

public static partial class Scenes
{
    // The one mixer every masterMixer field gets; it lives on with the persistent Data object.
    public static AudioMixer Mixer;

    /// <summary>
    /// The names the builders are loaded under; Host.Start loads "Attract" first.
    /// </summary>
    public static void Register()
    {
        SceneManager.Register("Attract", BuildAttract);
        SceneManager.Register("LoadingScreen", BuildLoadingScreen);
        SceneManager.Register("GameScene", BuildGameScene);
    }

    // The persistent Data object and the cover; the copies a later scene brings destroy themselves.
    static void Common()
    {
        // In the first scene there is no Data yet, so a new mixer is made. Later scenes reuse the
        // mixer of the Data object that survived, so every masterMixer field in every scene points
        // to the same mixer. This must run before any builder reads Mixer.
        Mixer = DataManager.Data != null ? DataManager.Data.masterMixer : new AudioMixer();
        var data = Obj("Data");
        data.AddComponent<DataManager>().masterMixer = Mixer;
        data.AddComponent<AdHandler>().masterMixer = Mixer;
        data.AddComponent<SocialHandler>();
        data.AddComponent<AnalyticsHandler>();
        data.AddComponent<SoftPurchaseHandler>().RewardAmount = 50;
        Canvas("CoverAll").AddComponent<CoverAll>();
    }

    static void BuildAttract()
    {
        Common();
        // The options are built first because the title screen keeps a reference to them.
        var options = BuildOptions();

        var canvas = Canvas("TitleScreen");
        var title = canvas.AddComponent<TitleScreen>();
        var t = canvas.transform;
        title.masterMixer = Mixer;
        title.OptionsHandler = options;
        title.Coins = Text("Coins", t, "0");
        // Play and Settings are kept in no field; LeaderBoard and WatchAd are stored on the title
        // screen.
        Button("Play", t, title.OnPlayPressed);
        Button("Settings", t, title.OnSettingsPressed);
        title.LeaderBoardButton = Button("LeaderBoard", t, title.OnLeaderBoardPressed);
        title.RewardAdButton = Button("WatchAd", t, title.OnWatchAdPressed);
        // The title music is a 120-second clip that loops.
        title.Music = Source(Obj("Music", t), "TitleMusic", 120f, true);

        var cam = Obj("TitleScreenCamera", null, 0f, 2f, -6f);
        var tc = cam.AddComponent<TitleScreenCamera>();
        tc.Camera = cam.AddComponent<Camera>();
        tc.Light = cam.AddComponent<Light>();
        tc.Prisim = cam.AddComponent<PrismEffects>();
        tc.Blur = cam.AddComponent<CameraFilterPack_Blur_Movie>();

        var handler = Obj("AttractZombieHandler").AddComponent<AttractZombieHandler>();
        handler.HairColour = Gradient(new Color(0.2f, 0.1f, 0.05f), new Color(0.6f, 0.6f, 0.5f));
        handler.Zombies = new AttractZombie[3];
        for (int i = 0; i < 3; i++)
        {
            // The three zombies stand at x -1, 0 and 1 and at z 4, 5 and 6.
            var go = Obj("AttractZombie" + i, handler.transform, i - 1f, 0f, 4f + i);
            var z = go.AddComponent<AttractZombie>();
            z.Head = Mesh<SkinnedMeshRenderer>("Head", go.transform).gameObject;
            z.Hair = Mesh<SkinnedMeshRenderer>("Hair", go.transform).gameObject;
            z.Body = Mesh<SkinnedMeshRenderer>("Body", go.transform).gameObject;
            // The offsets are 0.1, 0.4 and 0.7; only the middle zombie has SetSpecificFrame false.
            z.AnimOffset = 0.1f + 0.3f * i;
            z.SetSpecificFrame = i != 1;
            go.AddComponent<Animator>().AddClip(10, 0.7f, true);
            handler.Zombies[i] = z;
        }
    }

    static OptionsHandler BuildOptions()
    {
        var canvas = Canvas("OptionsHandler");
        var options = canvas.AddComponent<OptionsHandler>();
        options.masterMixer = Mixer;
        var window = Ui("Window", canvas.transform);
        options.OptionsWindow = (RectTransform)window.transform;
        var w = window.transform;
        options.MusicVolumeHandler = BuildVolume("Music", VolumeHandler.VolumeType.Music, w);
        options.SFXVolumeHandler = BuildVolume("SFX", VolumeHandler.VolumeType.SFX, w);
        options.VOVolumeHandler = BuildVolume("VO", VolumeHandler.VolumeType.VO, w);
        options.HighGraphicsToggle = Ui("HighGraphics", w).AddComponent<UnityEngine.UI.Toggle>();
        // The listener ignores the new value and always calls OnToggleChanged.
        options.HighGraphicsToggle.onValueChanged.AddListener(on => options.OnToggleChanged());
        options.ToggleClickSFX = Source(Obj("ToggleClick", w), "ToggleClick", 0.2f);
        Button("Apply", w, options.OnApplyPressed);
        Button("Close", w, options.OnClosePressed);
        return options;
    }

    static VolumeHandler BuildVolume(string name, VolumeHandler.VolumeType type, Transform parent)
    {
        // The buttons are named from the volume name, for example MusicUp and MusicDown, which are
        // the names the click command uses.
        var go = Ui(name + "Volume", parent);
        var v = go.AddComponent<VolumeHandler>();
        v.masterMixer = Mixer;
        v.CurrentVolumeType = type;
        // Wired right to left, as VolumeHandler reverses them: slot 0 is the last.
        v.FilledSlots = Enumerable.Reverse(Images(name + "Slot", go.transform, 10)).ToArray();
        Button(name + "Up", go.transform, v.OnVolumeIncreased);
        Button(name + "Down", go.transform, v.OnVolumeDecreased);
        return v;
    }

    static void BuildLoadingScreen()
    {
        // The loading scene also calls Common, so it brings its own Data and cover like every
        // other scene.
        Common();
        var canvas = Canvas("LoadingScreen");
        canvas.AddComponent<LoadingScreen>();
        Text("Loading", canvas.transform, "Loading...");
    }
}
