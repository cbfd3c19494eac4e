/*
 * These tests play a run through the scripted harness and check its outcome. Play starts a run,
 * Run feeds commands such as "wait", "key" and "swipe", and the asserts then read the HUD, the
 * Player and the live engine objects. Timing waits are tied to the fixed track, because Z reports
 * where named segments such as Easy8 sit relative to the runner. Every test begins from a fresh
 * Play, and the helpers it uses come from ScreenTest.
 */
using System;
using System.Linq;
using Baddies;
using Collectables;
using Data;
using Effects;
using LevelHandler;
using Obstacles;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;

public class RunTests : ScreenTest
{
    /// <summary>
    /// Any HUD label that holds more than a bare integer makes this throw, so a change to the label
    /// format fails the test outright.
    /// </summary>
    static int Number(string text) => int.Parse(text);

    /// <summary>
    /// A prefix match also counts the "(Clone)" copies and any numbered variants, but only while
    /// they are live in the hierarchy.
    /// </summary>
    static bool Active(string prefix) => EngineLoop.Objects.Any(o => o.name.StartsWith(prefix) && o.activeInHierarchy);

    [Fact]
    public void TheRunScoresDistanceSpeedsUpRecyclesTheTrackAndTurnsMedium()
    {
        var gc = Play();
        // With its box off the runner meets nothing, so the run goes on.
        Player.RunningCollider.enabled = false;
        var world = Find<WorldHandler>();
        // Keeping the first tile lets the later NotSame prove that the track's last segment has
        // been replaced within five seconds.
        var firstTile = world.LastSegment;
        Run("wait 5");
        Assert.InRange(Number(gc.HUD.Score.text), 50, 60);
        Assert.InRange(Number(gc.HUD.Distance.text), 6, 7);
        // After five seconds the speed must fall in a narrow band just above 13.
        Assert.InRange(gc.Speed, 13.001f, 13.1f);
        Assert.NotSame(firstTile, world.LastSegment);
        Assert.True(Active("Easy8"));
        // The counts the obstacle handler makes every 12 units, up to the medium buildings at 75.
        while (Number(gc.HUD.Distance.text) < 75) gc.IncDistance();
        Assert.Equal(GameController.DifficultySettings.Medium, gc.Difficulty);
        Assert.True(Active("FlyBy"));
        var ambient = Find<AmbientEffects>();
        Assert.All(new[] { ambient.Smoke1, ambient.Smoke2, ambient.Smoke3, ambient.Embers }, p => Assert.True(p.isPlaying));
        // Each wait has its own timeout: the medium blocks must appear within 5 s, then the medium
        // segments and an explosion within 15 s each.
        Until(() => Active("MedBlock"), 5f);
        Until(() => Active("Medium"), 15f);
        Until(() => Find<Explosion>() != null, 15f);
    }

    [Fact]
    public void KeysAndSwipesChangeLaneJumpAndSlideAMoveQueuesAndTheJumpWindowTakesAnySwipe()
    {
        Play();
        var p = Player;
        // Lanes are one unit apart, with lane 1 at x = 0, so lane 0 sits at x = -1.
        Run("key left", "wait 0.3");
        Assert.Equal(0, p.CurrentLane);
        Assert.Equal(-1f, p.transform.position.x);
        Run("swipe right", "wait 0.4");
        Assert.Equal(1, p.CurrentLane);
        Assert.Equal(0f, p.transform.position.x);
        // The up key, pressed while the slide is still running, becomes NextMove instead of acting
        // at once, and the jump fires only when the slide ends.
        Run("swipe down", "wait 0.6", "key up", "wait 0.1");
        Assert.True(p.IsSliding);
        Assert.Equal(Player.QueuedMovement.Up, p.NextMove);
        Run("wait 0.3");
        Assert.False(p.IsSliding);
        Assert.True(p.transform.position.y > 0.3f);
        Run("wait 1.5");
        Assert.False(p.IsJumping);
        // A normal landing must not play the sound used after being eaten.
        Assert.False(p.FallenAfterBeingEatenSFX.isPlaying);
        // Near Easy3, a left swipe leaves the lane unchanged while the runner is still up in the
        // air, and the runner must survive the segment.
        Until(() => Z("Easy3") < 4.7f);
        Run("swipe left", "wait 0.3");
        Assert.Equal(1, p.CurrentLane);
        Assert.True(p.transform.position.y > 0.3f);
        Run("wait 1.5");
        Assert.True(p.IsAlive);
    }

    [Fact]
    public void CoinsCountWithARisingPitchAndARecordAndSixLettersRestartTheWord()
    {
        SaveReturningPlayer();
        // A saved record of 2 lets the run's later coin count beat it.
        PlayerPrefs.SetInt("MostCoinsInOneRun", 2);
        var gc = Play();
        var coins = Find<CoinHandler>();
        for (int i = 1; i <= 6; i++)
        {
            // Due, and placed on the runner as a segment with a letter spot would.
            coins._triggerLetterTime = -1f;
            coins.SetLetterPositions(1, 0f, null);
            Run("wait 0.1");
            // The count wraps at six. With i = 6 it is 6 % 6 = 0, so no letter shows and the word
            // has restarted.
            Assert.Equal(i % 6, gc.HUD.Letters.Count(l => l.enabled));
        }
        Assert.Contains("Event: ZOMBIE!", Screen());
        Until(() => gc.HUD.Coins.text == "6");
        // The highest pitch among collected coins must equal 1.6 to three places.
        Assert.Equal(1.6f, UnityEngine.Object.FindObjectsOfType<CollectedCoin>().Max(c => c.GetComponent<AudioSource>().pitch), 3);
        Run("wait 1");
        // The count of 8 beats the saved record of 2, which brings up the record event.
        Assert.Equal("8", gc.HUD.Coins.text);
        Assert.Contains("Event: Record Coin Collection!", Screen());
    }

    [Fact]
    public void AZombieChasesDownItsLaneAndASlideIntoItKillsItForPoints()
    {
        SaveReturningPlayer();
        var gc = Play();
        ZombieSkinnedMesh zombie = null;
        // The assignment inside the lambda keeps the zombie that was found once the wait ends.
        Until(() => (zombie = Find<ZombieSkinnedMesh>()) != null);
        // With seed 7 the first zombie comes down the left lane, behind that lane's first truck.
        Assert.Equal(-1f, zombie.transform.position.x);
        float z = zombie.transform.position.z;
        Run("wait 0.5");
        // At 18 units a second, half a second brings the zombie 9 units closer; the check is to
        // one decimal.
        Assert.Equal(18f * 0.5f, z - zombie.transform.position.z, 1);
        Until(() => Z("Easy8") < 1f);
        // The runner steps into the zombie's left lane past Easy8, then slides as Easy9 nears,
        // meeting the zombie mid-slide.
        Run("key left");
        Until(() => Z("Easy9") < 3f);
        Run("key down");
        Until(() => !zombie.IsAlive, 2f);
        Assert.True(Player.IsAlive);
        int score = Number(gc.HUD.Score.text);
        // Flying off, it meets an obstacle's collider: still one kill.
        zombie.Stunned();
        Until(() => !zombie.gameObject.activeSelf, 2f);
        Assert.Contains(": +500", Screen());
        // The upper bound leaves 20 points for distance scored while waiting.
        Assert.InRange(Number(gc.HUD.Score.text), score + 500, score + 520);
    }

    [Fact]
    public void AZombieStunnedInTheMiddleOfALaneChangeStaysHarmless()
    {
        SaveReturningPlayer();
        Play();
        ZombieSkinnedMesh zombie = null;
        Until(() => (zombie = Find<ZombieSkinnedMesh>()) != null);
        // The zombie is stunned straight after a lane change begins, so the change has not
        // finished.
        zombie.ChangeLanes(zombie.transform.position.x > 0f);
        zombie.Stunned();
        Run("wait 0.5");
        Assert.False(zombie.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void AJumpClearsATruckASlideUnderABarrierScoresAndAnUnjumpedTruckKills()
    {
        SaveReturningPlayer();
        var gc = Play();
        Until(() => Z("Easy9") < 6f);
        // A jump as Easy9 nears carries the runner past Easy10, and that segment's sound trigger
        // must have fired.
        Run("key up");
        Until(() => Z("Easy10") < -1f);
        Assert.True(Player.IsAlive);
        Assert.True(Segment("Easy10").GetComponentInChildren<SFXTriggerCollider>().SFX.isPlaying);
        Until(() => Z("Easy1") < 3f);
        int score = Number(gc.HUD.Score.text);
        Run("key down", "wait 0.5");
        Assert.True(Player.IsAlive);
        // Sliding under the barrier in Easy1 gives 200 points, with 10 to spare for distance.
        Assert.InRange(Number(gc.HUD.Score.text), score + 200, score + 210);
        // With no further input, the next truck ends the run.
        Until(() => !Player.IsAlive, 5f);
        Assert.Equal(Player.State.KilledHitObstacle, Player.CurrentState);
    }

    [Fact]
    public void TheFirstPlayHintsEachMoveOnTheTutorialTrackStartsZombiesEarlyAndSavesCompletion()
    {
        Play();
        // On a first play the tutorial order puts Easy3 ahead of Easy0, and zombies stay off until
        // the tutorial completes.
        Assert.True(Z("Easy3") < Z("Easy0"));
        Assert.False(Find<ZombieHandler>().enabled);
        Run("wait 0.8");
        Assert.Contains("HorizontalHint: Swipe left or right", Screen());
        Run("key left", "wait 0.5");
        Assert.DoesNotContain("HorizontalHint", Screen());
        Until(() => Z("Easy0") < 6f);
        Run("key up", "wait 0.2");
        Assert.Contains("JumpHint", Screen());
        Until(() => Z("Easy0") < -2f);
        Run("key right");
        Until(() => Z("Easy9") < 6f);
        Run("key up");
        Until(() => Z("Easy7") < 0f);
        Run("key up");
        Until(() => Z("Easy2") < 3f);
        Run("key down");
        Until(() => Z("Easy1") < 3f);
        // The console log is captured so that the analytics line can be found.
        var log = Log(() => Run("key down", "wait 0.3"));
        Assert.Contains("SlideHint", Screen());
        log += Log(() => Run("wait 1.5"));
        Assert.True(Player.IsAlive);
        Assert.False(DataManager.Data.IsFirstPlay);
        Assert.Contains("Analytics: tutorialComplete", log);
        Assert.True(Find<ZombieHandler>().enabled);
        // Only after "background" must the prefs file hold the cleared first-play flag.
        Run("background");
        Assert.Contains("int\tIsFirstPlay\t0\n", Prefs);
    }

    [Fact]
    public void TheFpsCounterShowsTheFrameRate()
    {
        Play();
        Run("wait 0.5");
        // The harness runs at 60 frames a second.
        Assert.Contains("FPS: 60 FPS", Screen());
    }

    [Fact]
    public void FmaaJittersTheProjectionEachFrameAndRunsTheEdgeBlur()
    {
        Play();
        var fmaa = Find<FMAA>();
        var camera = fmaa.GetComponent<Camera>();
        float jitter = camera.projectionMatrix.m02;
        Run("wait 0.02");
        // The jitter is a quarter pixel in projection units. At a width of 800 that is 0.25 / 800
        // = 0.0003125, and a wait of one frame flips its sign.
        Assert.Equal(0.25f / camera.pixelWidth, MathF.Abs(jitter), 6);
        Assert.Equal(-jitter, camera.projectionMatrix.m02, 6);
        Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);
        Assert.Equal(2f, fmaa.edgeBlurMaterial.GetFloat("_Strength"));
    }
}
