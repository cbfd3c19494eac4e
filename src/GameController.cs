/*
 * Runs one endless-run scene as a singleton. Awake keeps the first instance, and Start finds the
 * scene handlers and runs PreGame, whose cover fade calls gameStarted. Per-frame speed-up, coin,
 * kill, score and distance calls update the HUD and raise the speed, difficulty and player-killed
 * events. A continue goes through ContinueGame, resetGame and then gameStarted again. Game over
 * writes the run's bests into DataManager.Data, and Quit saves lifetime totals before loading the
 * title scene.
 */
using System;
using System.Collections.Generic;
using Baddies;
using Collectables;
using Data;
using DG.Tweening;
using Effects;
using LevelHandler;
using Obstacles;
using SocialData;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Utils;

public class GameController : MonoBehaviour
{
    public enum DifficultySettings
    {
        Easy,
        Medium,
        Hard
    }

    public DifficultySettings Difficulty;
    /// <summary>
    /// Each entry is a modulus that IncDistance tests in turn, with _difficultyOffset pointing at
    /// the next one. For example, entries {40, 30} fire at distance 40, then at 60, the next
    /// multiple of 30 after 40.
    /// </summary>
    public int[] DifficultyDistances;
    private int _difficultyOffset;
    public AudioSource Music;

    public AudioMixer masterMixer;
    private int _score;
    private int _coins;
    private int _distance;
    private float _speed;
    private const float DEFAULTSPEED = 13.0f;
    private float _baseSpeed;
    // control how fast the speed increases.
    private float lerpTime = 45.0f;

    private float _prevSpeed;
    private float currentLerpTime = 0;

    //we need to keep track of the values for this run only, then compare against the historical values, display a message if these values have been beaten during his run
    private int _highScoreInOneRun;
    private int _longestDistanceInOneRun;
    private int _mostCoinsInOneRun;
    private int _zombiesKilledInOneRun;

    //placeholders for the loaded highs scores
    private int _savedHighScoreInOneRun;
    private int _savedLongestDistanceInOneRun;
    private int _savedMostCoinsInOneRun;

    //used for making sure we only show the event messages once per run
    private bool _setHighScoreInOneRun;
    private bool _setLongestDistanceInOneRun;
    private bool _setMostCoinsInOneRun;

    /// <summary>
    /// Counts coins since the last ContinueGame, which zeroes it.
    /// </summary>
    public int CoinsThisRound => _coins;

    /// <summary>
    /// The setter raises OnChangeSpeed on every assignment, even when the value is unchanged.
    /// </summary>
    public float Speed
    {
        get => _speed;
        set
        {
            _speed = value;
            if (OnChangeSpeed != null) OnChangeSpeed(_speed);
        }
    }

    public delegate void ChangeSpeed(float speed);

    public static event ChangeSpeed OnChangeSpeed;

    public delegate void DifficultyChanged(DifficultySettings difficulty);

    public static event DifficultyChanged OnDifficultyChanged;

    //track kill timing, if player kills zombies quickly one after another show combo score.
    private float timeOfLastKill;
    private float comboWindow = 4f;
    private int _combo;

    [HideInInspector] public Player Player;
    [HideInInspector] public HUD HUD;
    [HideInInspector] public WorldHandler WorldHandler;
    [HideInInspector] public CoinHandler CoinHandler;
    [HideInInspector] public ZombieHandler ZombieHandler;
    [HideInInspector] public CameraHandler CameraHandler;
    [HideInInspector] public ObstacleHandler ObstacleHandler;
    [HideInInspector] public CountDownHandler CountDownHandler;
    [HideInInspector] public GameOverHandler GameOverHandler;
    [HideInInspector] public ExplosionHandler ExplosionHandler;
    [HideInInspector] public PointsPlotter PointsPlotter;
    [HideInInspector] public AmbientEffects AmbientEffects;
    private PauseHandler _pauseHandler;
    [HideInInspector] public FlyBy FlyBy;
    /// <summary>
    /// Fly-by distances are tested in order by modulus against the ever-growing _distance. The
    /// offset is never reset on continue, so each fly-by plays once per scene.
    /// </summary>
    private int[] _flyByTriggerDistances;
    private int _flyByOffset;
    public static GameController Instance;

    private bool _beatenHighScore;

    /// <summary>
    /// The first instance becomes Instance and makes DOTween tweens ignore Time.timeScale. Any
    /// later copy destroys its own game object.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DOTween.defaultTimeScaleIndependent = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Finds each handler in the scene and hands back a reference where needed. It must run before
    /// PreGame, which calls into these handlers.
    /// </summary>
    private void init()
    {
        Player = (Player) FindObjectOfType(typeof(Player));
        Player.GameController = this;
        HUD = (HUD) FindObjectOfType(typeof(HUD));
        WorldHandler = (WorldHandler) FindObjectOfType(typeof(WorldHandler));
        ObstacleHandler = (ObstacleHandler) FindObjectOfType(typeof(ObstacleHandler));
        ObstacleHandler.GameController = this;
        CoinHandler = (CoinHandler) FindObjectOfType(typeof(CoinHandler));
        CoinHandler.GameController = this;
        ZombieHandler = (ZombieHandler) FindObjectOfType(typeof(ZombieHandler));
        ZombieHandler.GameController = this;
        CameraHandler = (CameraHandler) FindObjectOfType(typeof(CameraHandler));
        CameraHandler.PreInit();
        ExplosionHandler = (ExplosionHandler) FindObjectOfType(typeof(ExplosionHandler));
        ExplosionHandler.Init(WorldHandler);
        CountDownHandler = (CountDownHandler) FindObjectOfType(typeof(CountDownHandler));
        PointsPlotter = (PointsPlotter) FindObjectOfType(typeof(PointsPlotter));
        AmbientEffects = (AmbientEffects) FindObjectOfType(typeof(AmbientEffects));
        GameOverHandler = (GameOverHandler) FindObjectOfType(typeof(GameOverHandler));
        _pauseHandler = (PauseHandler) FindObjectOfType(typeof(PauseHandler));
        FlyBy = (FlyBy) FindObjectOfType(typeof(FlyBy));
        
        FlyBy.gameObject.SetActive(false);
        _flyByOffset = 0;
        _flyByTriggerDistances = new int[3];
        _flyByTriggerDistances[0] = 24;
        _flyByTriggerDistances[1] = 47;
        _flyByTriggerDistances[2] = 121;

        currentLerpTime = 0;

        Difficulty = DifficultySettings.Easy;

        //if first play then force zombie earlier
        if (DataManager.Data.IsFirstPlay)
        {
            //first run
            DifficultyDistances[0] = 40;
        }

        // Zeroed on each scene load, so attempt counts cover only this session of play.
        DataManager.Data.ContinueAttempts = 0;
    }

    void Start()
    {
        init();
        PreGame();
    }

    /// <summary>
    /// Sets up a fresh run at base speed 13 and plots the world and obstacles. It applies the saved
    /// mixer levels and starts the music.
    /// </summary>
    public void PreGame()
    {
        _baseSpeed = DEFAULTSPEED;

        Speed = _baseSpeed;

        currentLerpTime = 0;
        lerpTime = 35.0f;

        WorldHandler.PrePlot();
        ObstacleHandler.PrePlot();
        Player.Init();
        HUD.Init();

        masterMixer.SetFloat("MusicVolume", linearToDecibel(DataManager.Data.MusicVolume));
        masterMixer.SetFloat("SFXVolume", linearToDecibel(DataManager.Data.SFXVolume));
        masterMixer.SetFloat("VOVolume", linearToDecibel(DataManager.Data.VOVolume));
        // Music starts silent and fades up to full over 7 seconds; the mixer group holds the saved
        // level.
        Music.volume = 0;
        Music.Play();
        Music.DOFade(1.0f, 7.0f);

        // gameStarted is passed as the fade's callback, so zombies, coins and the player start
        // only through it.
        CoverAll.Instance.FadeDown(0.3f, 0.5f, gameStarted);

        AnalyticsHandler.Instance.GameStarted();
    }

    /// <summary>
    /// The attempt is counted and saved before the fade. resetGame runs as the fade-up callback.
    /// </summary>
    public void ContinueGame()
    {
        DataManager.Data.ContinueAttempts++;
        DataManager.Data.Save();
        _coins = 0;
        System.GC.Collect();
        CoverAll.Instance.FadeUp(0.3f, resetGame);
    }

    /// <summary>
    /// Unlike PreGame, this does not re-plot the world. It resets obstacles, clears zombies and
    /// restarts the cover fade with gameStarted.
    /// </summary>
    private void resetGame()
    {
        CameraHandler.PreInit();
        Player.Init();
        HUD.Init();
        ObstacleHandler.Reset();
        ZombieHandler.Dispose();
        _pauseHandler.Init();

        //restart the speed up... although I'd like to scale this down slightly
        currentLerpTime = 0;
        lerpTime = 10.0f;
        // Base speed drops one step on each continue, floored at 13. For example, 16 becomes 15,
        // while 13 becomes 12 and is put back to 13.
        if (--_baseSpeed < DEFAULTSPEED)
        {
            _baseSpeed = DEFAULTSPEED;
        }

        Speed = _baseSpeed;
        // RunSpeed is kept equal to Speed here and in IncSpeed.
        ExplosionHandler.RunSpeed = _speed;
        CoverAll.Instance.FadeDown(0.3f, 0.5f, gameStarted);
    }

    /// <summary>
    /// Runs at the start of every attempt. Saved records are re-read from DataManager.Data, so
    /// after a continue they include any best that TriggerGameOver wrote earlier.
    /// </summary>
    private void gameStarted()
    {
        // On first play zombies are held back here and started at distance 22 instead, or here
        // again on a continue past it.
        if (!DataManager.Data.IsFirstPlay || _distance >= 22) ZombieHandler.Init();
        CoinHandler.GameStarted();
        Player.GameStarted();

        //load saved high scores
        _savedHighScoreInOneRun = DataManager.Data.HighScoreInOneRun;
        _savedLongestDistanceInOneRun = DataManager.Data.LongestDistanceInOneRun;
        _savedMostCoinsInOneRun = DataManager.Data.MostCoinsInOneRun;

        // initialize current run scores
        _highScoreInOneRun = 0;
        _longestDistanceInOneRun = 0;
        _mostCoinsInOneRun = 0;
        _zombiesKilledInOneRun = 0;

        //used for making sure we only show the event messages once per run
        _setHighScoreInOneRun = false;
        _setLongestDistanceInOneRun = false;
        _setMostCoinsInOneRun = false;
        _combo = 0;
        
        VOHandler.Instance.PlayLetsPlay();
    }

    /// <summary>
    /// Reads Time.deltaTime, so it expects one call per frame. It eases speed up by one unit per
    /// step with t = 1 - cos(fraction * PI/2). For example, with lerpTime 35, after 17.5 s t is
    /// about 0.29, so Speed is base + 0.29.
    /// </summary>
    public void IncSpeed()
    {
        // Once base speed reaches 18, Speed stays at the last value set.
        if (_baseSpeed >= 18.0f) return;

        currentLerpTime += Time.deltaTime;
        if (currentLerpTime > lerpTime)
        {
            currentLerpTime = lerpTime;
        }

        //lerp!
        float t = 1.0f - Mathf.Cos((currentLerpTime / lerpTime) * Mathf.PI * 0.5f);
        Speed = _baseSpeed + t;
        ExplosionHandler.RunSpeed = _speed;
        // At the end of a step Speed equals base + 1. Raising the base by one lets the next step
        // start from that same speed with t near 0.
        if (t >= 1.0f)
        {
            currentLerpTime = 0;
            _baseSpeed++;
            if(--lerpTime < 5.0f) lerpTime = 5.0f;
            Player.BaseSpeedIncreased(_baseSpeed);
            ZombieHandler.BaseSpeedIncreased();
        }
    }

    /// <summary>
    /// The record message appears only when a saved record above zero exists, and only once per
    /// attempt.
    /// </summary>
    public void CoinCollected()
    {
        _coins++;
        HUD.UpdateCoins(_coins);

        // track records
        _mostCoinsInOneRun++;
        if (!_setMostCoinsInOneRun)
        {
            // check
            if (_mostCoinsInOneRun > _savedMostCoinsInOneRun && _savedMostCoinsInOneRun > 0)
            {
                _setMostCoinsInOneRun = true;
                HUD.DisplayEvent("Record Coin Collection!");
            }
        }
    }

    /// <summary>
    /// Kill scores are 500 for an isolated kill. Kills within 4 s of the previous one score 1000,
    /// then 1500, then 2000 from the third chained kill on. For example, kills at 10, 12, 15, 18
    /// and 23 s score 500, 1000, 1500, 2000 and 500.
    /// </summary>
    public void ZombieKilled(Vector3 pos)
    {
        _zombiesKilledInOneRun++;
        var scorePoints = 500;
        if (Time.time - timeOfLastKill < comboWindow)
        {
            _combo++;
            if (_combo == 1)
            {
                scorePoints = 1000;
            }
            else if (_combo == 2)
            {
                scorePoints = 1500;
            }
            else
            {
                scorePoints = 2000;
            }
        }
        else
        {
            _combo = 0;
        }

        // The window is measured from the latest kill, so a chain can run on for as long as kills
        // stay under 4 s apart.
        timeOfLastKill = Time.time;
        PointsPlotter.RequestPoints(scorePoints, pos);
        IncScore(scorePoints);
    }

    /// <summary>
    /// _score is the running total across continues and goes to the HUD. _highScoreInOneRun counts
    /// only this attempt and is the value checked against the saved record.
    /// </summary>
    public void IncScore(int amount)
    {
        _score += amount;
        HUD.UpdateScore(_score);

        _highScoreInOneRun += amount;

        if (_savedHighScoreInOneRun > 0 && !_setHighScoreInOneRun && _highScoreInOneRun > _savedHighScoreInOneRun)
        {
            _setHighScoreInOneRun = true;
            HUD.DisplayEvent("New Score Record!");
        }
    }

    /// <summary>
    /// Advances one distance unit and checks, in order, fly-by triggers, difficulty thresholds, the
    /// distance record, the building switch at 75, early zombies on first play and ambient effects.
    /// </summary>
    public void IncDistance()
    {
        _distance++;
        HUD.UpdateDistance(_distance);
        //test for flyby
        if (_flyByOffset < _flyByTriggerDistances.Length && _distance % _flyByTriggerDistances[_flyByOffset] == 0)
        {
            FlyBy.Init();
            _flyByOffset++;
        }

        //test if Baddy speed should increase
        if (_difficultyOffset < DifficultyDistances.Length && _distance % DifficultyDistances[_difficultyOffset] == 0)
        {
            _difficultyOffset++;
            // Only Easy moves to Medium here. Every later threshold still raises
            // OnDifficultyChanged with the current difficulty.
            if (Difficulty == DifficultySettings.Easy)
            {
                //force to medium
                Difficulty = DifficultySettings.Medium;
                ExplosionHandler.enabled = true;
            }

            if (OnDifficultyChanged != null) OnDifficultyChanged(Difficulty);
        }

        // track records
        _longestDistanceInOneRun++;
        if (!_setLongestDistanceInOneRun)
        {
            // check
            if (_longestDistanceInOneRun > _savedLongestDistanceInOneRun && _savedLongestDistanceInOneRun > 0)
            {
                _setLongestDistanceInOneRun = true;
                HUD.DisplayEvent("New Record Distance!");
            }
        }

        //test if the World should go hi-res
        if (_distance == 75)
        {
            
            WorldHandler.StartDisplayingMedBuildings(Difficulty);
        }

        //test if we spawn early
        if (DataManager.Data.IsFirstPlay && _distance == 22)
        {
            ZombieHandler.Init();
        }

        // Ambient effects are tested only after difficulty has left Easy.
        if (Difficulty != DifficultySettings.Easy)
        {
            AmbientEffects.TestForTrigger(_distance);
        }
    }

    /// <summary>
    /// Lanes 0, 1 and 2 tilt the camera by 4, 0 and -4. Any other lane starts the slide without
    /// setting an angle.
    /// </summary>
    public void PlayerSliding(int CurrentLane)
    {
        CameraHandler.StartSliding();

        if (CurrentLane == 0)
        {
            CameraHandler.SetUpDutchAngle(4);
        }
        else if (CurrentLane == 1)
        {
            CameraHandler.SetUpDutchAngle(0);
        }
        else if (CurrentLane == 2)
        {
            CameraHandler.SetUpDutchAngle(-4);
        }
    }

    public void PlayerStoppedSliding()
    {
        CameraHandler.EndSliding();
    }

    public void SlidingSpeedBoost()
    {
        CameraHandler.StartSlidingUnder();
        IncScore(200);
    }

    public void SlidingSpeedBoostComplete()
    {
    }

    /// <summary>
    /// The three death paths raise OnPlayerKilled first. They differ only in the Player reaction
    /// and the camera call.
    /// </summary>
    public void PlayerHitJumpCollider()
    {
        if (OnPlayerKilled != null) OnPlayerKilled();

        Player.PlayerHitJumpCollider();
        ZombieHandler.PlayerKilled();
        CameraHandler.Killed();
        VOHandler.Instance.PlayKilled();
    }

    public void PlayerHitSlideCollider()
    {
        if (OnPlayerKilled != null) OnPlayerKilled();

        Player.PlayerHitSlideCollider();
        ZombieHandler.PlayerKilled();
        CameraHandler.KilledByTripping();
        VOHandler.Instance.PlayKilled();
    }

    public delegate void PlayerKilled();

    public static event PlayerKilled OnPlayerKilled;

    public void PlayerKilledByZombie()
    {
        if (OnPlayerKilled != null) OnPlayerKilled();

        Player.PlayerKilledByZombie();
        ZombieHandler.PlayerKilled();
        CameraHandler.Killed();
        VOHandler.Instance.PlayKilled();
    }

    /// <summary>
    /// Bests are written into DataManager.Data without saving here. A later Save in ContinueGame or
    /// loadTitleScreen persists them. The leaderboard gets the cumulative _score rather than this
    /// attempt's score.
    /// </summary>
    public void TriggerGameOver()
    {
        // check whether the new scores are higher, and if so, store them
        if (_highScoreInOneRun > _savedHighScoreInOneRun)
        {
            DataManager.Data.HighScoreInOneRun = _highScoreInOneRun;
        }

        if (_longestDistanceInOneRun > _savedLongestDistanceInOneRun)
        {
            DataManager.Data.LongestDistanceInOneRun = _longestDistanceInOneRun;
        }

        if (_mostCoinsInOneRun > _savedMostCoinsInOneRun)
        {
            DataManager.Data.MostCoinsInOneRun = _mostCoinsInOneRun;
        }

        //track all the achievements AND general game over stats
        var analyticValues = new Dictionary<string, object>
        {
            {"highScoreInOneRun", _highScoreInOneRun},
            {"longestDistanceInOneRun", _longestDistanceInOneRun},
            {"mostCoinsInOneRun", _mostCoinsInOneRun},
            {"zombiesKilledInOneRun", _zombiesKilledInOneRun},
            {"attemptNumber", DataManager.Data.ContinueAttempts}
        };
        AnalyticsHandler.Instance.GameOver(analyticValues);

        SocialHandler.Instance.SubmitScoreToLeaderboard(_score);

        GameOverHandler.Init();
    }

    /// <summary>
    /// Adds this round's coins to the lifetime total and raises lifetime bests, then saves before
    /// fading out.
    /// </summary>
    public void Quit()
    {
        var data = DataManager.Data;
        data.TotalCoins += _coins;
        if (_score > data.HighestScore) data.HighestScore = _score;
        if (_distance > data.LongestDistance) data.LongestDistance = _distance;
        data.Save();

        CoverAll.Instance.FadeUp(0.3f, loadTitleScreen);
    }

    /// <summary>
    /// Restores normal time scale, clears the attempt count and frees memory. It then goes through
    /// the LoadingScreen scene, with SceneToLoad naming Attract as the target.
    /// </summary>
    private void loadTitleScreen()
    {
        Time.timeScale = 1.0f;
        DataManager.Data.ContinueAttempts = 0;
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        DataManager.Data.Save();
        DataManager.Data.SceneToLoad = "Attract";
        SceneManager.LoadScene("LoadingScreen");
    }


    /// <summary>
    /// Maps a 0 to 1 slider to mixer decibels. 1.0 gives 0 dB, 0.5 about -6 dB and 0.1 gives -20
    /// dB. Anything below 0.1 jumps to -144 dB, which is effectively silent.
    /// </summary>
    float linearToDecibel(float linear)
    {
        if (linear >= 0.1f)
            return 20.0f * Mathf.Log10(linear);
        else
            return -144.0f;
    }
}
