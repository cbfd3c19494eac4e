using System;
using System.IO;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.PlayerLoop;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine, its own prefs file and a fixed seed, and drives the host's scenes.
public abstract class GameTest : IDisposable
{
    protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected GameTest()
    {
        EngineLoop.Reset();
        PlayGamesPlatform.Reset();
        Advertisement.Reset();
        PlayerPrefs.FilePath = PrefsFile;
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        File.Delete(PrefsFile);
    }

    // A returning player: saved under the current Version with the tutorial done.
    protected void SaveReturningPlayer(int coins = 0)
    {
        PlayerPrefs.SetString("Version", new Data.DataManager().Version);
        PlayerPrefs.SetInt("IsFirstPlay", 0);
        PlayerPrefs.SetInt("TotalCoins", coins);
        PlayerPrefs.SetFloat("MusicVolume", 0.7f);
        PlayerPrefs.SetFloat("SFXVolume", 1f);
        PlayerPrefs.SetFloat("VOVolume", 1f);
        PlayerPrefs.SetInt("AreGraphicsHigh", 1);
    }

    protected string Run(params string[] commands)
    {
        var output = new StringWriter();
        foreach (var c in commands) Host.Run(c, output);
        return output.ToString();
    }

    protected void Start() => Host.Start(PrefsFile);

    // Title screen -> loading scene -> game scene, until the run has started.
    protected GameController Play()
    {
        Start();
        Run("wait 1", "click Play", "wait 2");
        return GameController.Instance;
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}
