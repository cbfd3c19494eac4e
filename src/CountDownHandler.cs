/*
 * Plays a "3, 2, 1, Go" countdown on this object's Canvas. Each label starts invisible at ten
 * times its size, fades in over 0.5 s and shrinks to normal size over 1 s. The end of each fade
 * starts the next label, so each step starts 0.5 s after the one before: 3 at 0 s, 2 at 0.5 s, 1
 * at 1.0 s, Go at 1.5 s. When Go finishes shrinking, at 2.5 s, the canvas is hidden and
 * PauseHandler is told the countdown is complete.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

public class CountDownHandler : MonoBehaviour
{
    /// <summary>
    /// Labels start at this size and shrink down to a scale of 1.
    /// </summary>
    private float _maxScale = 10.0f;
    public TextMeshProUGUI Text3;
    public TextMeshProUGUI Text2;
    public TextMeshProUGUI Text1;
    public TextMeshProUGUI TextGo;

    public PauseHandler PauseHandler;
    
    private Canvas _canvas;
    private CanvasGroup _canvasGroup;

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();
        _canvasGroup = GetComponent<CanvasGroup>();

        // The canvas stays hidden until Init is called, so Awake must run first.
        _canvas.enabled = false;
    }

    public void Init()
    {
        Text3.enabled = true;
        Text2.enabled = false;
        Text1.enabled = false;
        TextGo.enabled = false;

        // Zero-length tweens reset each label's fade and scale at once, so a repeated Init starts
        // every label from the same point.
        Text3.DOFade(0.0f, 0.0f);
        Text3.DOScale(_maxScale, 0.0f);
        
        Text2.DOFade(0.0f, 0.0f);
        Text2.DOScale(_maxScale, 0.0f);
        
        Text1.DOFade(0.0f, 0.0f);
        Text1.DOScale(_maxScale, 0.0f);
        
        TextGo.DOFade(0.0f, 0.0f);
        TextGo.DOScale(_maxScale, 0.0f);

        _canvas.enabled = true;
        
        Text3.DOFade(1.0f, 0.5f).OnComplete(startCountDown2);
        // Each label is turned off once it has shrunk, while the next label is already fading in.
        Text3.DOScale(1.0f, 1.0f).SetEase(Ease.InCubic).OnComplete(() =>
        {
            Text3.enabled = false;
        });
    }

    private void startCountDown2()
    {
        Text2.enabled = true;
        
        Text2.DOFade(1.0f, 0.5f).OnComplete(startCountDown1);
        Text2.DOScale(1.0f, 1.0f).SetEase(Ease.InCubic).OnComplete(() =>
        {
            Text2.enabled = false;
        });
    }

    private void startCountDown1()
    {
        Text1.enabled = true;
        
        Text1.DOFade(1.0f, 0.5f).OnComplete(startCountDownGo);
        Text1.DOScale(1.0f, 1.0f).SetEase(Ease.InCubic).OnComplete(() =>
        {
            Text1.enabled = false;
        });
    }

    private void startCountDownGo()
    {
        TextGo.enabled = true;
        
        TextGo.DOFade(1.0f, 0.5f);
        TextGo.DOScale(1.0f, 1.0f).SetEase(Ease.InCubic).OnComplete(() =>
        {
            TextGo.enabled = false;
            _canvas.enabled = false;
            // This is the only place that tells PauseHandler the countdown has finished.
            PauseHandler.CountdownComplete();
        });
    }
}
