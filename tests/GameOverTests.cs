/*
 * Plays runs to the game-over screen with scripted clicks and waits, then checks the saved
 * records, the prefs file, the analytics line and the screen. Continuing spends coins, clears the
 * track near the player and raises the next cost. Quit adds the round's coins to the total.
 * Pausing or losing focus stops time, and losing focus also writes the prefs file.
 */
using System.IO;
using System.Linq;
using Attract;
using Data;
using Obstacles;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;

public class GameOverTests : ScreenTest
{
    static int Score => int.Parse(GameController.Instance.HUD.Score.text);

    [Fact]
    public void GameOverSavesBeatenRecordsSendsAnalyticsAndShowsCoinsAndCost()
    {
        SaveReturningPlayer(40);
        // The run beats the saved score and distance, so both are replaced, the distance with 7.
        // Its 8 coins leave the saved 30 in place.
        PlayerPrefs.SetInt("HighScoreInOneRun", 20);
        PlayerPrefs.SetInt("LongestDistanceInOneRun", 3);
        PlayerPrefs.SetInt("MostCoinsInOneRun", 30);
        var log = Log(() =>
        {
            Play();
            Until(GameOverShown);
        });
        var data = DataManager.Data;
        Assert.Equal(Score, data.HighScoreInOneRun);
        Assert.Equal(7, data.LongestDistanceInOneRun);
        Assert.Equal(30, data.MostCoinsInOneRun);
        Assert.Contains($"Analytics: gameOver highScoreInOneRun={Score} longestDistanceInOneRun=7 mostCoinsInOneRun=8 zombiesKilledInOneRun=0 attemptNumber=0", log);
        var screen = Screen();
        Assert.Contains("RoundCoins: 8", screen);
        // Continue costs 50, more than the 40 coins held, so it is disabled.
        Assert.Contains("ContinueCost: 50", screen);
        Assert.Contains("[Continue] (disabled)", screen);
    }

    [Fact]
    public void ContinuePaysAndClearsTheTrackAheadAndQuitSavesTotalsBackToTheTitle()
    {
        SaveReturningPlayer(100);
        var gc = Play();
        Until(GameOverShown);
        int score = Score;
        Run("click Continue");
        // The first continue takes 50 of the 100 coins, and the prefs file holds the new total at
        // once.
        Assert.Equal(50, DataManager.Data.TotalCoins);
        Assert.Contains("int\tTotalCoins\t50\n", Prefs);
        Run("wait 1.5");
        Assert.Equal(Player.State.Running, Player.CurrentState);
        Assert.True(Score >= score);
        // Exactly one active segment may lie within 15 units of z = 0, and it must be the empty
        // one placed on continuing.
        var around = EngineLoop.Objects.SingleOrDefault(o => o.activeInHierarchy && o.GetComponent<Segment>() != null && Mathf.Abs(o.transform.position.z) < 15f);
        Assert.Equal("EmptySegment(Clone)", around?.name);
        Until(GameOverShown);
        // One continue raises the cost to GetCost(1), which is 98.
        Assert.Contains("ContinueCost: 98", Screen());
        Assert.Contains("[Continue] (disabled)", Screen());
        int coins = int.Parse(gc.HUD.Coins.text);
        score = Score;
        // Quit adds the round's HUD coins to the 50 left and saves this score as HighestScore.
        Run("click Quit", "wait 2");
        Assert.NotNull(Find<TitleScreen>());
        Assert.Contains("Coins: " + (50 + coins), Screen());
        Assert.Contains("int\tTotalCoins\t" + (50 + coins) + "\n", Prefs);
        Assert.Contains("int\tHighestScore\t" + score + "\n", Prefs);
    }

    [Fact]
    public void OnAFirstPlayAContinuePastTheEarlyStartBringsTheZombiesBack()
    {
        SaveReturningPlayer(100);
        PlayerPrefs.SetInt("IsFirstPlay", 1);
        var gc = Play();
        while (int.Parse(gc.HUD.Distance.text) < 22) gc.IncDistance();
        Until(GameOverShown);
        Run("click Continue");
        Until(() => Player.CurrentState == Player.State.Running);
        // No zombie is present right after continuing, and one must return within 5 seconds.
        Assert.Null(Find<Baddies.ZombieSkinnedMesh>());
        Until(() => Find<Baddies.ZombieSkinnedMesh>() != null, 5f);
    }

    [Fact]
    public void PauseStopsTheRunResumeCountsDownQuitLeavesAndLosingFocusPausesAndSaves()
    {
        Play();
        Run("click Pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("[Resume]", Screen());
        float z = Z("Easy3");
        Run("wait 1");
        Assert.Equal(z, Z("Easy3"));
        Run("click Resume", "wait 1");
        // Resume counts down while time stays stopped; two seconds later time runs and the
        // segment's z has fallen.
        Assert.Contains("2: 2", Screen());
        Assert.Equal(0f, Time.timeScale);
        Run("wait 2");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Z("Easy3") < z);
        // Deleting the file first shows that going to the background writes it anew.
        File.Delete(PrefsFile);
        Run("background");
        Assert.True(File.Exists(PrefsFile));
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("[Resume]", Screen());
        Run("click Quit", "wait 1.5");
        Assert.NotNull(Find<TitleScreen>());
        Assert.Equal(1f, Time.timeScale);
    }
}
