/*
 * ScreenTest gathers the helpers shared by the play tests, and TitleTests drives the title screen,
 * options, ads, leaderboard and restarts. Screen returns the harness's screen text, Prefs reads
 * the saved prefs file, and Log captures console output written during an action. Z and Segment
 * find live track segments, and Until steps the game in 0.02 s waits until a condition holds.
 * Restart resets the engine loop and the Play Games platform before Start, so a restart reloads
 * only what was saved.
 */
using System;
using System.IO;
using System.Linq;
using Attract;
using Data;
using GooglePlayGames;
using SocialData;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;

// What the tests that play from the title screen share: the screen, the log, the prefs file and the track.
public abstract class ScreenTest : GameTest
{
    protected string Screen() => Run("screen");

    protected string Prefs => File.ReadAllText(PrefsFile);

    protected static Player Player => GameController.Instance.Player;

    /// <summary>
    /// This converts a linear volume to decibels for comparison with mixer values; for example, 0.7
    /// gives 20 × log10(0.7) ≈ -3.098.
    /// </summary>
    protected static float Db(float volume) => 20f * MathF.Log10(volume);

    protected static float Mixer(string name)
    {
        // GetFloat reports false for a parameter the mixer does not expose, and the assert turns
        // that into a failure instead of returning 0.
        Assert.True(Scenes.Mixer.GetFloat(name, out float value));
        return value;
    }

    protected static string Log(Action act)
    {
        var old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            act();
        }
        finally
        {
            // Restoring in finally means a failing action cannot leave the console captured for
            // later tests.
            Console.SetOut(old);
        }
        return log.ToString();
    }

    /// <summary>
    /// First throws when no live copy exists, so callers must know the segment is on the track.
    /// </summary>
    protected static GameObject Segment(string name) =>
        EngineLoop.Objects.First(o => o.name == name + "(Clone)" && o.activeInHierarchy);

    // Infinitely far while that segment is not on the track.
    protected static float Z(string segment) =>
        EngineLoop.Objects.FirstOrDefault(o => o.name == segment + "(Clone)" && o.activeInHierarchy)?.transform.position.z ?? float.PositiveInfinity;

    protected static bool GameOverShown() => Find<GameOverHandler>().GetComponent<Canvas>().enabled;

    protected void Until(Func<bool> done, float seconds = 15f)
    {
        // The condition is checked before any wait, so a condition that already holds returns at
        // once. Because t grows by 1/60 per step while each step waits 0.02 s, the default 15
        // allows 900 steps, about 18 s of game time.
        for (float t = 0f; !done(); t += 1f / 60f)
        {
            Assert.True(t < seconds, "timed out");
            Run("wait 0.02");
        }
    }

    protected void Restart()
    {
        EngineLoop.Reset();
        PlayGamesPlatform.Reset();
        Start();
    }
}

public class TitleTests : ScreenTest
{
    [Fact]
    public void TitleShowsSavedCoinsAndVolumesFadesTheMusicInAndShowsBannerBoardAndPosedZombies()
    {
        // The saved player has 120 coins, which the title must show.
        SaveReturningPlayer(120);
        var log = Log(() =>
        {
            Start();
            Run("wait 1");
        });
        var screen = Screen();
        Assert.Contains("Coins: 120", screen);
        Assert.Contains("[LeaderBoard]", screen);
        Assert.Contains("Ads: banner TitleScreen shown", log);
        Assert.Equal(Db(0.7f), Mixer("MusicVolume"), 3);
        var music = Find<TitleScreen>().Music;
        // The music source fades up from a low volume to 1 over about seven seconds, while the
        // mixer's music level stays at 0.7.
        Assert.InRange(music.volume, 0.05f, 0.2f);
        Run("wait 7");
        Assert.Equal(1f, music.volume, 3);
        Assert.Equal(Db(0.7f), Mixer("MusicVolume"), 3);
        var zombies = Find<AttractZombieHandler>().Zombies;
        Assert.All(zombies, z => Assert.Equal(10, z.GetComponent<Animator>().GetInteger("Action")));
        // All the posed zombies share Action 10, but only the middle one animates.
        Assert.Equal(new[] { 0f, 1f, 0f }, zombies.Select(z => z.GetComponent<Animator>().speed));
    }

    [Fact]
    public void PlayGoesThroughTheLoadingSceneAndTheRunStartsOnceTheCoverFades()
    {
        Start();
        // After Play, the title is gone and the runner waits under the cover; a second later the
        // cover is off and the run has started.
        Run("wait 1", "click Play", "wait 0.5");
        Assert.Null(Find<TitleScreen>());
        Assert.Equal("GameScene", DataManager.Data.SceneToLoad);
        Assert.Equal(Player.State.Waiting, Player.CurrentState);
        Assert.True(Utils.CoverAll.Instance.GetComponent<Canvas>().enabled);
        Run("wait 1");
        Assert.Equal(Player.State.Running, Player.CurrentState);
        Assert.False(Utils.CoverAll.Instance.GetComponent<Canvas>().enabled);
        Assert.Contains("[Pause]", Screen());
        Run("wait 7");
        Assert.Equal(1f, GameController.Instance.Music.volume, 3);
    }

    [Fact]
    public void OptionsStepVolumesOnTheMixerSwitchGraphicsApplySavesAndCloseRestores()
    {
        SaveReturningPlayer();
        Start();
        // Each click moves a volume by 0.1 on the mixer at once, before Apply.
        Run("wait 1", "click Settings", "click MusicDown", "click SFXDown", "click SFXDown", "click VODown");
        Assert.Equal(Db(0.6f), Mixer("MusicVolume"), 3);
        Assert.Equal(Db(0.8f), Mixer("SFXVolume"), 3);
        Assert.Equal(Db(0.9f), Mixer("VOVolume"), 3);
        var camera = Find<TitleScreenCamera>();
        // Low graphics cut the far clip plane to 100 and turn Prisim off.
        Run("toggle HighGraphics");
        Assert.Equal(100f, camera.Camera.farClipPlane);
        Assert.False(camera.Prisim.enabled);
        Run("click Apply", "wait 1");
        Assert.Contains("float\tMusicVolume\t0.6\n", Prefs);
        Assert.Contains("float\tSFXVolume\t0.8\n", Prefs);
        Assert.Contains("int\tAreGraphicsHigh\t0\n", Prefs);
        // Changes made after Apply and then dismissed with Close fall back to the applied values.
        Run("click Settings", "click MusicUp", "click SFXUp", "toggle HighGraphics", "click Close");
        Assert.Equal(Db(0.6f), Mixer("MusicVolume"), 3);
        Assert.Equal(Db(0.8f), Mixer("SFXVolume"), 3);
        Assert.Equal(100f, camera.Camera.farClipPlane);
        Assert.False(camera.Prisim.enabled);
    }

    [Fact]
    public void WatchingTheRewardAdAddsAndSavesCoinsAndTheButtonReturnsWithTheNextAd()
    {
        SaveReturningPlayer(10);
        Start();
        // The ad adds 50 coins (10 to 60) and saves them at once, and the button stays disabled
        // while the next ad loads.
        Run("wait 1", "click WatchAd", "wait 0.1");
        var screen = Screen();
        Assert.Contains("Coins: 60", screen);
        Assert.Contains("[WatchAd] (disabled)", screen);
        Assert.Contains("int\tTotalCoins\t60\n", Prefs);
        // Pressed while the next ad loads, the ad service reports an error.
        Find<TitleScreen>().OnWatchAdPressed();
        Run("wait 0.1");
        Assert.Contains("Coins: 60", Screen());
        Run("wait 1");
        // Splitting into lines checks for the exact "[WatchAd]" line, without the disabled mark.
        Assert.Contains("[WatchAd]", Screen().Split('\n'));
    }

    [Fact]
    public void TheScoreAtGameOverReachesTheBoardThatTheTitleButtonShows()
    {
        int signedIn = 0;
        SocialHandler.UserAuthenticated count = () => signedIn++;
        SocialHandler.OnUserAuthenticated += count;
        try
        {
            Play();
        }
        finally
        {
            // Unsubscribing in finally keeps the counter from seeing sign-ins in other tests.
            SocialHandler.OnUserAuthenticated -= count;
        }
        Assert.Equal(1, signedIn);
        Until(GameOverShown);
        long score = long.Parse(GameController.Instance.HUD.Score.text);
        // Exactly one score must have been reported, and it must equal the HUD score.
        Assert.Equal(score, Assert.Single(PlayGamesPlatform.Instance.ReportedScores).Value);
        Run("click Quit", "wait 2");
        var shown = Log(() => Run("click LeaderBoard"));
        Assert.Contains(": Player " + score, shown);
    }

    [Fact]
    public void SettingsCoinsAndRecordsSurviveARestartAndANewVersionReplaysTheTutorial()
    {
        Start();
        // After Apply sets low graphics, the run is played with a left key press until it ends in
        // game over.
        Run("wait 1", "click Settings", "toggle HighGraphics", "click Apply", "click Play", "wait 2", "key left");
        Until(GameOverShown);
        var hud = GameController.Instance.HUD;
        int coins = int.Parse(hud.Coins.text), score = int.Parse(hud.Score.text);
        Assert.True(coins > 0);
        Run("click Quit", "wait 2");
        Restart();
        Run("wait 1");
        Assert.Contains("Coins: " + coins, Screen());
        Assert.Equal(100f, Find<TitleScreenCamera>().Camera.farClipPlane);
        Assert.Equal(score, DataManager.Data.HighestScore);
        // The run did not finish the tutorial, so the next start still counts as a first play.
        Assert.True(DataManager.Data.IsFirstPlay);
        PlayerPrefs.SetInt("IsFirstPlay", 0);
        Restart();
        Assert.False(DataManager.Data.IsFirstPlay);
        // A different stored Version makes the next start bring back the first play, while the
        // coins are kept.
        PlayerPrefs.SetString("Version", "0.1");
        Restart();
        Assert.True(DataManager.Data.IsFirstPlay);
        Assert.Equal(coins, DataManager.Data.TotalCoins);
    }
}
