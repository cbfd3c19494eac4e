using Data;
using UnityEngine;

/// <summary>
/// Pause menu on its own canvas. Resume runs the countdown, whose end calls CountdownComplete to
/// restart time.
/// </summary>
public class PauseHandler : MonoBehaviour
{
    public CountDownHandler CountDownHandler;

    private Canvas _canvas;
    private bool _isPaused;

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();

        // Hidden until the game is paused.
        _canvas.enabled = false;
    }

    public void Init()
    {
        _canvas.enabled = false;
        _isPaused = false;
    }

    public void OnPausePressed()
    {
        // Only a run in progress pauses, and it stays paused through the countdown, so the player
        // is never parked twice.
        var player = GameController.Instance.Player;
        if (_isPaused || !player.IsAlive || player.CurrentState == Player.State.Waiting) return;
        _isPaused = true;

        Time.timeScale = 0f;
        player.Paused();
        GameController.Instance.CameraHandler.Paused();
        _canvas.enabled = true;
    }

    public void OnResumePressed()
    {
        _canvas.enabled = false;
        CountDownHandler.Init();
    }

    public void CountdownComplete()
    {
        _isPaused = false;
        Time.timeScale = 1f;
        GameController.Instance.Player.Resume();
        GameController.Instance.CameraHandler.Resume();
    }

    public void OnQuitPressed()
    {
        _canvas.enabled = false;
        GameController.Instance.Quit();
    }

    /// <summary>
    /// Losing focus saves, and pauses a run in progress.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus) return;
        DataManager.Data.OnAppLostFocus();

        if (GameController.Instance != null) OnPausePressed();
    }
}
