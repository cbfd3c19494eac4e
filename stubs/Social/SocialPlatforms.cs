// Stand-in for the engine's social interfaces (UnityEngine.SocialPlatforms): plain, written from how the game calls them.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        void LoadScores(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        public string userName { get; } = "Player";
        public string id { get; } = "local-player";
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            // Always succeeds at once, with the fixed name and id above.
            authenticated = true;
            callback?.Invoke(true);
        }
    }

    public class Leaderboard : ILeaderboard
    {
        public string id { get; set; }

        /// <summary>
        /// Loads nothing and always reports success at once.
        /// </summary>
        public void LoadScores(Action<bool> callback)
        {
            callback?.Invoke(true);
        }
    }
}
