/*
 * Drives an options window that slides in and out. Init loads saved settings into the toggle and
 * the three VolumeHandlers, then tweens the window in with DOTween. Apply and Close both slide the
 * window out and hide the canvas once the tween completes. Graphics changes reach listeners only
 * through the static OnGraphicsQualityChanged event, while volume changes go straight to the
 * shared AudioMixer. Awake must run before Init, because Init uses the cached canvas and the
 * window position that Awake records.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;

namespace Options
{
    /// <summary>
    /// Volume steppers and the graphics toggle change the mixer and cameras live. Apply saves
    /// those values, and Close puts the mixer and graphics back to the saved values.
    /// </summary>
    public class OptionsHandler : MonoBehaviour
    {
        /// <summary>
        /// The event is static, so subscribers need no reference to this handler. It is raised on
        /// every toggle change, and again on Close with the saved value.
        /// </summary>
        public static event GraphicsQualityChanged OnGraphicsQualityChanged;
        public delegate void GraphicsQualityChanged(bool isHighQuality);

        public AudioMixer masterMixer;
        public RectTransform OptionsWindow;
        public VolumeHandler MusicVolumeHandler;
        public VolumeHandler SFXVolumeHandler;
        public VolumeHandler VOVolumeHandler;
        public Toggle HighGraphicsToggle;

        /// <summary>
        /// This is the off-screen anchored position. Awake snaps the window there with a
        /// zero-duration tween.
        /// </summary>
        private Vector2 _windowHiddenPos = new Vector2(0, 1300);
        private Vector2 _windowOriginalPos;

        /// <summary>
        /// Holds the working graphics choice. Init copies it from saved data, OnToggleChanged
        /// changes it, and only OnApplyPressed writes it back.
        /// </summary>
        public bool _areGraphicsHigh;
        
        private Canvas _canvas;
        private CanvasGroup _canvasGroup;

        public AudioSource ToggleClickSFX;
        
        private void Awake()
        {
            _canvas = GetComponent<Canvas>();
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvas.enabled = false;
            // The position is captured before the snap below so that Init can bring the window
            // back to where it was laid out.
            _windowOriginalPos = OptionsWindow.anchoredPosition;
            OptionsWindow.DOAnchorPos(_windowHiddenPos, 0);
        }

        public void Init()
        {
            _areGraphicsHigh = Data.DataManager.Data.AreGraphicsHigh;
            HighGraphicsToggle.isOn = _areGraphicsHigh;
            MusicVolumeHandler.Init();
            SFXVolumeHandler.Init();
            VOVolumeHandler.Init();

            _canvas.enabled = true;
            // OutBack overshoots slightly past the original position before it settles.
            OptionsWindow.DOAnchorPos(_windowOriginalPos, .5f).SetEase(Ease.OutBack);
        }

        /// <summary>
        /// Needed because each VolumeHandler step already wrote to the mixer, and each toggle was
        /// already broadcast.
        /// </summary>
        public void OnClosePressed()
        {
            //restore the options to what they were before
            masterMixer.SetFloat("MusicVolume",linearToDecibel(Data.DataManager.Data.MusicVolume));
            masterMixer.SetFloat("SFXVolume", linearToDecibel(Data.DataManager.Data.SFXVolume));
            masterMixer.SetFloat("VOVolume",linearToDecibel(Data.DataManager.Data.VOVolume));
            // Any unsaved toggle choice is dropped here, and the toggle itself is reset from saved
            // data on the next Init.
            _areGraphicsHigh = Data.DataManager.Data.AreGraphicsHigh;
            OnGraphicsQualityChanged?.Invoke(_areGraphicsHigh);
            // The canvas is disabled only after the half-second slide finishes, so the window
            // stays visible while it moves.
            OptionsWindow.DOAnchorPos(_windowHiddenPos, .5f).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                _canvas.enabled = false;
            });
        }

        public void OnApplyPressed()
        {
            // The mixer already holds these values from the handlers' steps. Setting them again
            // keeps the mixer and the saved data matched.
            masterMixer.SetFloat("MusicVolume", linearToDecibel(MusicVolumeHandler.Volume));
            Data.DataManager.Data.MusicVolume = MusicVolumeHandler.Volume;
            masterMixer.SetFloat("SFXVolume", linearToDecibel(SFXVolumeHandler.Volume));
            Data.DataManager.Data.SFXVolume = SFXVolumeHandler.Volume;
            masterMixer.SetFloat("VOVolume", linearToDecibel(VOVolumeHandler.Volume));
            Data.DataManager.Data.VOVolume = VOVolumeHandler.Volume;
            // Only Apply saves the graphics choice. Save is called once, after all four fields are
            // set.
            Data.DataManager.Data.AreGraphicsHigh = _areGraphicsHigh;
            Data.DataManager.Data.Save();
            OptionsWindow.DOAnchorPos(_windowHiddenPos, .5f).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                _canvas.enabled = false;
            });
        }

        public void OnToggleChanged()
        {
            _areGraphicsHigh = HighGraphicsToggle.isOn;
            OnGraphicsQualityChanged?.Invoke(_areGraphicsHigh);
        }
        
        
        
        /// <summary>
        /// Converts a 0 to 1 gain to decibels as 20 times log10. For example, 0.5 gives about -6.02
        /// dB and 1 gives 0 dB. Zero would give negative infinity, so it maps to -144 dB instead.
        /// Unlike the VolumeHandler version, values between 0 and 0.1 still go through the log.
        /// </summary>
        float linearToDecibel(float linear)
        {
            if (linear != 0)
            {
                return 20f * Mathf.Log10(linear);
            }

            return -144.0f;
        }
    }
}
