/*
 * Signs the user into Google Play Games and loads one leaderboard. In Awake, the first instance
 * configures and activates the platform and starts authentication. On success it records the
 * user's name and id, raises OnUserAuthenticated, and then loads scores; that load's callback
 * raises OnLeaderBoardAvailable. Showing the leaderboard and submitting scores do nothing until
 * the load reports success.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

namespace SocialData
{
    public class SocialHandler : MonoBehaviour
    {
        public static event UserAuthenticated OnUserAuthenticated;
        public delegate void UserAuthenticated();

        public static event LeaderBoardAvailable OnLeaderBoardAvailable;
        public delegate void LeaderBoardAvailable();

        /// <summary>
        /// Set by the first instance to wake. Later instances skip platform setup but are not
        /// destroyed.
        /// </summary>
        public static SocialHandler Instance;

        private string _userName;
        private string _userID;
        /// <summary>
        /// Gates ShowLeaderboard and SubmitScoreToLeaderboard. It stays false when authentication
        /// fails, because loading is never started in that case.
        /// </summary>
        public bool AreLeaderBoardsLoaded;

        private ILeaderboard _leaderboard;
        /// <summary>
        /// The same id is used to create the leaderboard and for the show and report calls.
        /// </summary>
        private string _leaderboardID = "YOUR_LEADERBOARD_ID";

        public bool IsUserAuthenticated;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
                PlayGamesPlatform.DebugLogEnabled = true;
                PlayGamesPlatform.Activate();
                PlayGamesPlatform.Instance.localUser.Authenticate(ProcessAuthentication);
            }
        }

        void ProcessAuthentication(bool success)
        {
            IsUserAuthenticated = success;
            if (success)
            {
                _userName = PlayGamesPlatform.Instance.localUser.userName;
                _userID = PlayGamesPlatform.Instance.localUser.id;
                OnUserAuthenticated?.Invoke();

                _leaderboard = PlayGamesPlatform.Instance.CreateLeaderboard();
                _leaderboard.id = _leaderboardID;
                // LoadScores completes asynchronously and passes its result to leaderBoardLoaded.
                _leaderboard.LoadScores(leaderBoardLoaded);
            }
        }

        private void leaderBoardLoaded(bool success)
        {
            AreLeaderBoardsLoaded = success;
            // Raised even when loading fails, so listeners should read AreLeaderBoardsLoaded
            // before relying on the leaderboard.
            OnLeaderBoardAvailable?.Invoke();
        }

        public void ShowLeaderboard()
        {
            if (AreLeaderBoardsLoaded)
            {
                PlayGamesPlatform.Instance.ShowLeaderboardUI(_leaderboardID);
            }
        }

        public void SubmitScoreToLeaderboard(int scoreToSubmit)
        {
            if (!AreLeaderBoardsLoaded)
            {
                return;
            }
            // The score is reported asynchronously, and completion goes to OnSubmitScoreComplete.
            PlayGamesPlatform.Instance.ReportScore(scoreToSubmit, _leaderboardID, this.OnSubmitScoreComplete);
        }

        void OnSubmitScoreComplete(bool success)
        {
            
        }
    }
}
