/*
 * A settings and statistics holder that persists across scenes through a static singleton. The
 * first instance survives scene loads, sets upload, frame-rate and resolution options, lowers
 * graphics on OpenGL ES 2 devices and loads saved values; any later instance destroys its own
 * object. Load and Save both mirror the values to PlayerPrefs keys and push the three volumes to
 * the audio mixer.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Data
{
    public class DataManager : MonoBehaviour
    {
        public string Version = "5.8.19b";
        public float MusicVolume = 0.7f;
        public float SFXVolume = 1f;
        public float VOVolume = 1f;
        public bool IsFirstPlay = true;
        public bool AreGraphicsHigh = true;

        public AudioMixer masterMixer;
        public int LoadingTipsOffset = 0;

        public bool IsOpenGLES2;

        public int TotalCoins;
        public int HighestScore;
        public int LongestDistance;
        public int ContinueAttempts;
        public int HighScoreInOneRun;
        public int LongestDistanceInOneRun;
        public int MostCoinsInOneRun;

        public string SceneToLoad;

        /// <summary>
        /// Set by the first Awake; later copies destroy themselves.
        /// </summary>
        public static DataManager Data;

        private void Awake()
        {
            if (Data == null)
            {
                DontDestroyOnLoad(gameObject);
                Data = this;

                QualitySettings.asyncUploadTimeSlice = 4;
                QualitySettings.asyncUploadBufferSize = 16;
                QualitySettings.asyncUploadPersistentBuffer = true;
                // vSync is turned off so that the 60 fps Application.targetFrameRate takes effect.
                QualitySettings.vSyncCount = 0;

                Application.targetFrameRate = 60;
                if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2)
                {
                    IsOpenGLES2 = true;
                    AreGraphicsHigh = false;
                    QualitySettings.SetQualityLevel(1);
                }

                Screen.SetResolution(720, 1280, true);

                Load();
            }
            else if (Data != this)
            {
                Destroy(gameObject);
            }
        }

        public void OnAppLostFocus()
        {
            Save();
        }

        public void Load()
        {
            // When no Version has been saved, the current defaults are written out at once instead
            // of being read.
            if (!PlayerPrefs.HasKey("Version"))//new player
            {
                if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2)
                {
                    AreGraphicsHigh = false;
                }

                Save();
                return;
            }

            // A saved Version that differs from the current one forces IsFirstPlay back to true.
            if(PlayerPrefs.GetString("Version") != Version)
            {
                IsFirstPlay = true;
            }
            else
            {
                IsFirstPlay = PlayerPrefs.GetInt("IsFirstPlay") == 1;
            }

            TotalCoins = PlayerPrefs.GetInt("TotalCoins");
            HighestScore = PlayerPrefs.GetInt("HighestScore");
            LongestDistance = PlayerPrefs.GetInt("LongestDistance");
            HighScoreInOneRun = PlayerPrefs.GetInt("HighScoreInOneRun");
            LongestDistanceInOneRun = PlayerPrefs.GetInt("LongestDistanceInOneRun");
            MostCoinsInOneRun = PlayerPrefs.GetInt("MostCoinsInOneRun");

            MusicVolume = PlayerPrefs.GetFloat("MusicVolume");
            SFXVolume = PlayerPrefs.GetFloat("SFXVolume");
            VOVolume = PlayerPrefs.GetFloat("VOVolume");
            // For returning players, the saved setting overrides the OpenGL ES 2 choice made in
            // Awake.
            AreGraphicsHigh = PlayerPrefs.GetInt("AreGraphicsHigh") == 1;

            setVolumes();
        }

        public void Save()
        {
            PlayerPrefs.SetString("Version", Version);
            PlayerPrefs.SetInt("IsFirstPlay", IsFirstPlay ? 1 : 0);

            PlayerPrefs.SetInt("TotalCoins", TotalCoins);
            PlayerPrefs.SetInt("HighestScore", HighestScore);
            PlayerPrefs.SetInt("LongestDistance", LongestDistance);
            PlayerPrefs.SetInt("HighScoreInOneRun", HighScoreInOneRun);
            PlayerPrefs.SetInt("LongestDistanceInOneRun", LongestDistanceInOneRun);
            PlayerPrefs.SetInt("MostCoinsInOneRun", MostCoinsInOneRun);

            PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
            PlayerPrefs.SetFloat("SFXVolume", SFXVolume);
            PlayerPrefs.SetFloat("VOVolume", VOVolume);
            PlayerPrefs.SetInt("AreGraphicsHigh", AreGraphicsHigh ? 1 : 0);

            setVolumes();
        }

        /// <summary>
        /// The mixer must expose parameters with these exact names.
        /// </summary>
        private void setVolumes()
        {
            masterMixer.SetFloat("MusicVolume", linearToDecibel(MusicVolume));
            masterMixer.SetFloat("SFXVolume", linearToDecibel(SFXVolume));
            masterMixer.SetFloat("VOVolume", linearToDecibel(VOVolume));
        }
        /// <summary>
        /// Converts linear gain to decibels as 20 times log10: 1 gives 0 dB, 0.7 gives about -3.1
        /// dB and 0.5 about -6 dB. Zero maps to -144 dB because log10(0) is negative infinity.
        /// </summary>
        private float linearToDecibel(float linear)
        {
            if (linear != 0)
                return 20.0f * Mathf.Log10(linear);
            else
                return -144.0f;
        }
    }
}
