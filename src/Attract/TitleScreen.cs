/*
 * Runs the title menu. Start shows the saved coin total, sends the saved music, SFX and voice
 * volumes to the mixer in decibels, starts the music fading in and fades the full-screen cover
 * away. The banner ad appears only when that fade completes. OnEnable subscribes to static events
 * from the social, purchase and ad handlers, and OnDisable removes them; these events enable the
 * leaderboard and reward-ad buttons as each service becomes ready. Pressing Play hides the banner
 * and fades out the music and the cover. Only after that does it free memory and load the loading
 * scene, with GameScene recorded as the scene to open next.
 */
using System;
using Data;
using DG.Tweening;
using SocialData;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;

namespace Attract
{
    public class TitleScreen : MonoBehaviour
    {
        // References
        public AudioMixer masterMixer;
        public Options.OptionsHandler OptionsHandler;
        public Button LeaderBoardButton;
        public Button RewardAdButton;
        public AudioSource Music;
        private bool _leaderboardAvailable;
        private Canvas _canvas;
        private CanvasGroup _canvasGroup;
        public TextMeshProUGUI Coins;

        private void Awake()
        {
            _canvas = GetComponent<Canvas>();
            _canvasGroup = GetComponent<CanvasGroup>();
            // The button starts disabled. It becomes usable through OnRewardAdReady, or when
            // displayBannerAd finds a reward ad already ready.
            RewardAdButton.interactable = false;
        }

        private void Start()
        {
            Coins.text = DataManager.Data.TotalCoins.ToString();
            // The music group is set to the saved volume while the source itself fades from 0 up to
            // full over 7 s, so the volume is applied once.
            masterMixer.SetFloat("MusicVolume", linearToDecibel(DataManager.Data.MusicVolume));
            masterMixer.SetFloat("SFXVolume", linearToDecibel(DataManager.Data.SFXVolume));
            masterMixer.SetFloat("VOVolume", linearToDecibel(DataManager.Data.VOVolume));
            Music.volume = 0f;
            Music.Play();
            Music.DOFade(1f, 7f);
            // This catches leaderboards that finished loading before the scene started.
            // Leaderboards that load later arrive through OnLeaderBoardAvailable.
            _leaderboardAvailable = SocialHandler.Instance.AreLeaderBoardsLoaded;
            LeaderBoardButton.gameObject.SetActive(_leaderboardAvailable);
            AdHandler.Instance.IgnoreBannerAd = false;
            // displayBannerAd is passed as the fade's callback, so the banner and the reward
            // button state are set after the cover has lifted.
            CoverAll.Instance.FadeDown(0.2f, 0.3f, displayBannerAd);
        }

        private void OnEnable()
        {
            SocialHandler.OnLeaderBoardAvailable += OnLeaderBoardAvailable;
            SoftPurchaseHandler.OnCurrencyIncreased += OnCurrencyIncreased;
            AdHandler.OnRewardAdReady += OnRewardAdReady;
            AdHandler.OnRewardWatched += OnRewardWatched;
        }

        private void OnDisable()
        {
            SocialHandler.OnLeaderBoardAvailable -= OnLeaderBoardAvailable;
            SoftPurchaseHandler.OnCurrencyIncreased -= OnCurrencyIncreased;
            AdHandler.OnRewardAdReady -= OnRewardAdReady;
            AdHandler.OnRewardWatched -= OnRewardWatched;
        }

        private void OnRewardAdReady()
        {
            RewardAdButton.interactable = true;
        }

        private void OnRewardWatched()
        {
            // The button stays disabled after a watched ad until OnRewardAdReady reports that
            // another ad is loaded.
            RewardAdButton.interactable = false;
            SoftPurchaseHandler.Instance.RewardAdViewed();
        }

        private void OnLeaderBoardAvailable()
        {
            _leaderboardAvailable = true;
            LeaderBoardButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// The value passed in becomes the whole coin text, and the data is saved each time the
        /// event fires.
        /// </summary>
        private void OnCurrencyIncreased(int amount)
        {
            Coins.text = amount.ToString();
            DataManager.Data.Save();
        }

        public void OnSettingsPressed()
        {
            OptionsHandler.Init();
        }

        public void OnWatchAdPressed()
        {
            AdHandler.Instance.DisplayRewardAd();
        }

        public void OnPlayPressed()
        {
            AdHandler.Instance.HideBannerAd();
            Music.DOFade(0f, 0.3f);
            CoverAll.Instance.FadeUp(0.3f, loadGameScene);
        }

        public void OnLeaderBoardPressed()
        {
            SocialHandler.Instance.ShowLeaderboard();
        }

        private void loadGameScene()
        {
            // Garbage collection and the unloading of unused assets run here, after the cover has
            // faded up over the screen and before the scene switch.
            GC.Collect();
            Resources.UnloadUnusedAssets();
            // SceneToLoad is set before LoadScene, so it already holds GameScene when the loading
            // scene starts.
            DataManager.Data.SceneToLoad = "GameScene";
            SceneManager.LoadScene("LoadingScreen", LoadSceneMode.Single);
        }

        private void displayBannerAd()
        {
            AdHandler.Instance.DisplayBannerAd();
            RewardAdButton.interactable = AdHandler.Instance.IsRewardAdReady;
        }

        /// <summary>
        /// Converts a 0 to 1 slider value into mixer decibels. A value of 1 gives 0 dB, 0.5 gives
        /// about -6 dB and 0.1 gives -20 dB. Anything below 0.1, including 0, drops to -144 dB,
        /// which keeps Log10 away from zero.
        /// </summary>
        private float linearToDecibel(float linear)
        {
            if (linear >= 0.1f) return 20f*Mathf.Log10(linear);
            return -144.0f;
        }
    }
}
