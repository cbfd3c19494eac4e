/*
 * Each test starts the game or a run from saved prefs, then drives one rule directly, by calling
 * game and handler methods, queuing touches, clicking scripted commands or stepping the engine
 * loop at 60 frames a second. Results are read from the HUD, the handlers' fields, the audio mixer
 * and the prefs file.
 */
using System;
using System.IO;
using Baddies;
using Collectables;
using Data;
using Options;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;
using Swipe = SwipeHandler.SwipeDirection;

// The rules the game rests on, each driven through the objects the host's scenes make.
public class RuleTests : GameTest
{
    /// <summary>
    /// Counts what FindObjectsOfType returns for a type; the pool tests use it as the number in
    /// use.
    /// </summary>
    static int Active<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;

    [Fact]
    public void ContinueCostAddsTwentyAnAttemptAndTheCurveUpToTenAttempts()
    {
        SaveReturningPlayer();
        Play();
        var calculator = Find<ContinueCostCalculator>();
        // Checks 50, plus 20 per attempt, plus the scene's curve times 1000. Attempt 10 gives 50 +
        // 200 + 1000 = 1250, and the asserts below expect no more for larger counts.
        for (int attempts = 0; attempts <= 10; attempts++)
        {
            int curve = Mathf.RoundToInt(calculator.CostCurve.Evaluate(attempts / 10f) * 1000f);
            Assert.Equal(50 + 20 * attempts + curve, calculator.GetCost(attempts));
        }
        // The scene's curve eases from 0 to 1: 3 attempts cost 110 + 216.
        Assert.Equal(326, calculator.GetCost(3));
        Assert.Equal(1250, calculator.GetCost(10));
        Assert.Equal(1250, calculator.GetCost(11));
        Assert.Equal(1250, calculator.GetCost(40));
    }

    [Fact]
    public void VolumeStepsInExactTenthsBetweenZeroAndOne()
    {
        SaveReturningPlayer();
        Start();
        Run("wait 1", "click Settings");
        var music = Find<OptionsHandler>().MusicVolumeHandler;
        int tenths = 7;
        // The slots fill from the last one down, so 7 tenths lights slots 9 to 3. The mixer holds
        // 20·log10 of the volume in decibels, and -144 at zero, so 0.5 would be about -6.02.
        void Check()
        {
            Assert.Equal(tenths / 10f, music.Volume);
            for (int i = 0; i < 10; i++) Assert.Equal(i < tenths, music.FilledSlots[9 - i].enabled);
            Assert.True(Scenes.Mixer.GetFloat("MusicVolume", out float db));
            Assert.Equal(tenths == 0 ? -144f : 20f * MathF.Log10(tenths / 10f), db, 3);
        }
        Check();
        // Nine clicks down from 7 reach 0 after seven and stay there. Thirteen up stop at 10, then
        // 4 down gives 6 and 2 up gives 8, so both clamps are hit.
        foreach (var (button, step, times) in new[] { ("MusicDown", -1, 9), ("MusicUp", 1, 13), ("MusicDown", -1, 4), ("MusicUp", 1, 2) })
        {
            for (int i = 0; i < times; i++)
            {
                Run("click " + button);
                tenths = Math.Clamp(tenths + step, 0, 10);
                Check();
            }
        }
    }

    [Fact]
    public void KillsUnderFourSecondsApartChainTo2000AndAGapResetsTo500()
    {
        SaveReturningPlayer();
        var game = Play();
        var score = Find<HUD>().Score;
        var plotter = Find<PointsPlotter>();
        // Steps the given seconds at 60 frames a second and reports a kill. It expects that exact
        // score gain and a visible "+points" text.
        void Kill(float secondsLater, int points)
        {
            EngineLoop.Step((int)Math.Round(secondsLater * 60f));
            int before = int.Parse(score.text);
            game.ZombieKilled(Vector3.zero);
            Assert.Equal(points, int.Parse(score.text) - before);
            Assert.Contains(plotter.Texts, t => t.enabled && t.text == "+" + points);
        }
        // A kill within 4 s of the last adds 500 more, up to a cap of 2000; a 4.05 s gap starts
        // again at 500.
        Kill(5f, 500);
        Kill(1f, 1000);
        Kill(3.95f, 1500);
        Kill(0.5f, 2000);
        Kill(0.5f, 2000);
        Kill(4.05f, 500);
        Kill(2f, 1000);
    }

    [Fact]
    public void RecordEventsShowOncePerRunAndOnlyOverASavedRecord()
    {
        SaveReturningPlayer();
        var game = Play();
        var hud = Find<HUD>();
        for (int i = 0; i < 3; i++)
        {
            game.CoinCollected();
            game.IncScore(1000);
            game.IncDistance();
        }
        Assert.False(hud.Event.enabled);

        // The next run starts from saved records; paused, nothing but these calls moves them.
        Run("click Pause", "click Quit", "wait 3");
        // Records set straight into DataManager.Data before the next Play become the saved ones
        // that run must beat.
        DataManager.Data.MostCoinsInOneRun = 20;
        DataManager.Data.HighScoreInOneRun = 5000;
        DataManager.Data.LongestDistanceInOneRun = 100;
        Run("click Play", "wait 2", "click Pause");
        game = GameController.Instance;
        hud = Find<HUD>();
        // Raises a value to its saved record with no message, then passes it with one more call to
        // show the message. After 3 s the message hides, and a further gain in the same run shows
        // nothing.
        void BeatOnce(Func<int> current, int saved, Action add, string message)
        {
            while (current() < saved) add();
            Assert.False(hud.Event.enabled);
            add();
            Assert.True(hud.Event.enabled);
            Assert.Equal(message, hud.Event.text);
            Run("wait 3");
            Assert.False(hud.Event.enabled);
            add();
            Assert.False(hud.Event.enabled);
        }
        BeatOnce(() => game.CoinsThisRound, 20, game.CoinCollected, "Record Coin Collection!");
        BeatOnce(() => int.Parse(hud.Score.text), 5000, () => game.IncScore(10), "New Score Record!");
        BeatOnce(() => int.Parse(hud.Distance.text), 100, game.IncDistance, "New Record Distance!");
    }

    [Fact]
    public void SwipeNeedsAnEighthOfTheWidthWithinHalfASecondAndTiesGoVertical()
    {
        SaveReturningPlayer();
        Play();
        var handler = Find<SwipeHandler>();
        float w = Screen.width;
        // Queues a Began touch and, the given number of frames later, an Ended one. Nothing may be
        // read after the first frame, and the handler's result is returned once the touch has
        // ended.
        Swipe Touch(float dx, float dy, int frames = 6)
        {
            // Both axes in screen widths, from a start the same in x and y so a tie is exact.
            var start = new Vector2(w / 2f, w / 2f);
            Input.QueueTouch(start, TouchPhase.Began, 1);
            Input.QueueTouch(start + new Vector2(dx, dy) * w, TouchPhase.Ended, 1 + frames);
            EngineLoop.Step();
            Assert.Equal(Swipe.None, handler.TestForSwipe());
            EngineLoop.Step(frames);
            return handler.TestForSwipe();
        }
        Assert.Equal(Swipe.Right, Touch(0.3f, 0f));
        Assert.Equal(Swipe.Left, Touch(-0.3f, 0f));
        Assert.Equal(Swipe.Up, Touch(0f, 0.3f));
        Assert.Equal(Swipe.Down, Touch(0f, -0.3f));
        // An eighth is 0.125 of the width, so 0.11 is too short and 0.13 is enough.
        Assert.Equal(Swipe.None, Touch(0.11f, 0f));
        Assert.Equal(Swipe.Right, Touch(0.13f, 0f));
        Assert.Equal(Swipe.Up, Touch(0f, 0.13f));
        // Equal moves on both axes are read as vertical.
        Assert.Equal(Swipe.Up, Touch(0.2f, 0.2f));
        Assert.Equal(Swipe.Down, Touch(-0.2f, -0.2f));
        // 29 frames is under half a second and counts; 31 frames is over it and gives no swipe.
        Assert.Equal(Swipe.Right, Touch(0.3f, 0f, 29));
        Assert.Equal(Swipe.None, Touch(0.3f, 0f, 31));
    }

    [Fact]
    public void SpeedRampsFrom13InShorterStepsAndStopsAt18()
    {
        SaveReturningPlayer();
        var game = Play();
        Assert.InRange(game.Speed, 13f, 13.01f);
        var steps = new System.Collections.Generic.List<int>();
        float last = game.Speed;
        // Each call stands for one 1/60 s frame. 12000 calls cover the five steps, which need
        // about 2100 + 2040 + 1980 + 1920 + 1860 = 9900.
        for (int call = 1; call <= 12000; call++)
        {
            game.IncSpeed();
            Assert.InRange(game.Speed, last, 18f);
            if (MathF.Floor(game.Speed) > MathF.Floor(last)) steps.Add(call);
            last = game.Speed;
        }
        Assert.Equal(18f, game.Speed);
        Assert.Equal(5, steps.Count);
        // A ramp of 35 s, then each one a second shorter: 34, 33, 32, 31 s of 1/60 s frames.
        Assert.InRange(steps[0], 1900, 2100);
        // For i = 1 the gap is 34 * 60 = 2040 calls, give or take one.
        for (int i = 1; i < 5; i++) Assert.InRange(steps[i] - steps[i - 1], (35 - i) * 60 - 1, (35 - i) * 60 + 1);
    }

    [Fact]
    public void NewPlayerSavesDefaultsAndANewVersionIsAFirstPlayAgain()
    {
        // Resets the engine and rereads the prefs file, so Start sees only what was saved to disk.
        void Restart()
        {
            EngineLoop.Reset();
            PlayerPrefs.FilePath = PrefsFile;
            Start();
        }
        Start();
        Assert.True(DataManager.Data.IsFirstPlay);
        // Setting the path clears memory and rereads the file, so these checks see only what Start
        // wrote to disk.
        PlayerPrefs.FilePath = PrefsFile;
        Assert.Equal(DataManager.Data.Version, PlayerPrefs.GetString("Version"));
        Assert.Equal(1, PlayerPrefs.GetInt("IsFirstPlay"));
        Assert.Equal(0.7f, PlayerPrefs.GetFloat("MusicVolume"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("SFXVolume"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("VOVolume"));
        Assert.Equal(1, PlayerPrefs.GetInt("AreGraphicsHigh"));

        PlayerPrefs.SetInt("IsFirstPlay", 0);
        PlayerPrefs.SetInt("TotalCoins", 123);
        PlayerPrefs.SetInt("HighScoreInOneRun", 4000);
        PlayerPrefs.SetFloat("MusicVolume", 0.3f);
        Restart();
        Assert.False(DataManager.Data.IsFirstPlay);

        // A saved version other than the game's makes this a first play again, while the coins,
        // the record and the volume are kept.
        PlayerPrefs.SetString("Version", "0.0.1");
        Restart();
        var data = DataManager.Data;
        Assert.True(data.IsFirstPlay);
        Assert.Equal(123, data.TotalCoins);
        Assert.Equal(4000, data.HighScoreInOneRun);
        Assert.Equal(0.3f, data.MusicVolume);
    }

    [Fact]
    public void FullCoinAndZombiePoolsSkipWithoutError()
    {
        SaveReturningPlayer();
        Play();
        var stderr = Console.Error;
        var errors = new StringWriter();
        Console.SetError(errors);
        try
        {
            // The world stands still: no obstacle reaches the player, no coins or zombies pass.
            Find<Player>().enabled = false;
            var coins = Find<CoinHandler>();
            var full = ScriptableObject.CreateInstance<CoinData_SO>();
            // Fills all 3 by 10 positions, so the three requests below ask for 90 coins.
            for (int x = 0; x < 3; x++) for (int z = 0; z < 10; z++) full.Positions[x, z] = true;
            var segment = new GameObject("Segment").transform;
            int inUse = Active<Coin>();
            for (int i = 0; i < 3; i++) coins.RequestCoins(full, segment);
            // The pool holds 64 coins: those already in use stay, and only the rest go under the
            // segment.
            Assert.Equal(64, Active<Coin>());
            Assert.Equal(64 - inUse, segment.GetComponentsInChildren<Coin>().Length);

            // Spawned zombies stand where they spawn, so all 16 stay in use.
            var zombies = Find<ZombieHandler>();
            zombies.RunSpeed = 0f;
            for (int i = 0; i < 40 * 60 && Active<ZombieSkinnedMesh>() < 16; i++) EngineLoop.Step();
            Assert.Equal(16, Active<ZombieSkinnedMesh>());
            // With the pool full, five more seconds spawn nothing: the flag stays false and no
            // error is written.
            zombies.ZombieSpawned = false;
            EngineLoop.Step(5 * 60);
            Assert.Equal(16, Active<ZombieSkinnedMesh>());
            Assert.False(zombies.ZombieSpawned);
            Assert.Equal("", errors.ToString());
        }
        finally
        {
            // Restores the error stream even when an assert fails.
            Console.SetError(stderr);
        }
    }

    [Fact]
    public void SixLettersLightTheWordInOrderThenItRestartsAfter45Seconds()
    {
        SaveReturningPlayer();
        Play();
        Find<Player>().enabled = false;
        var coins = Find<CoinHandler>();
        var hud = Find<HUD>();
        var segment = new GameObject("Segment").transform;
        for (int round = 0; round < 2; round++)
        {
            // Letters come in the order of the handler's array, copied before each round.
            var order = (Letter[])coins.Letters.Clone();
            for (int i = 0; i < 6; i++)
            {
                if (round == 0 || i > 0) coins._triggerLetterTime = -1f; // skips the wait between letters
                // Placed on the player, so the trigger collects it on the next frame.
                coins.SetLetterPositions(1, 0f, segment);
                Assert.Same(order[i], coins._currentLetter);
                EngineLoop.Step();
                Assert.Null(coins._currentLetter);
                // After each of the first five letters the HUD lights those collected so far; the
                // sixth completes the word and all go dark.
                for (int k = 0; k < 6; k++) Assert.Equal(i < 5 && k <= i, hud.Letters[(int)order[k].LetterType].enabled);
            }
            Assert.True(hud.Event.enabled);
            Assert.Equal("ZOMBIE!", hud.Event.text);
            if (round == 0)
            {
                // 44 s after the word a new letter is still refused. The 61 more frames pass 45 s
                // (2700 frames), so round 1's first letter needs no skipped wait.
                EngineLoop.Step(44 * 60);
                coins.SetLetterPositions(1, 0f, segment);
                Assert.Null(coins._currentLetter);
                EngineLoop.Step(61);
            }
        }
    }
}
