// Stand-in for the sign-in and leaderboard service (GooglePlayGames): plain, signs in at once and keeps scores in memory.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform _instance;

        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        public ILocalUser localUser { get; } = new LocalUser();

        // Stand-in only: the best score reported per board id.
        public Dictionary<string, long> ReportedScores { get; } = new Dictionary<string, long>();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (_instance == null)
            {
                _instance = new PlayGamesPlatform();
            }
        }

        public static PlayGamesPlatform Activate()
        {
            // Only returns the instance; the real Activate also makes the platform Social.Active.
            return Instance;
        }

        // Stand-in only: forgets the signed-in user and every reported score (tests start clean).
        public static void Reset()
        {
            _instance = null;
            DebugLogEnabled = false;
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard();
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            // Keeps the best score in memory and always reports success, where the service sends
            // the score to its server and can fail.
            if (!ReportedScores.TryGetValue(board, out best) || score > best)
            {
                ReportedScores[board] = best = score;
            }
            Debug.Log("Leaderboard " + board + ": reported " + score + ", best " + best);
            callback?.Invoke(true);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            long best;
            Debug.Log(ReportedScores.TryGetValue(leaderboardId, out best)
                ? "Leaderboard " + leaderboardId + ": " + localUser.userName + " " + best
                : "Leaderboard " + leaderboardId + ": no scores");
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
