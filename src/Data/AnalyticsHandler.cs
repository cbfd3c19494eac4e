using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Data
{
    /// <summary>
    /// Sends the game's custom analytics events; lives on the persistent Data object.
    /// </summary>
    public class AnalyticsHandler : MonoBehaviour
    {
        public static AnalyticsHandler Instance;

        private void Awake()
        {
            // Only the first instance is used; later copies stay but do nothing.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void GameStarted()
        {
            Analytics.CustomEvent("gameStarted");
        }

        public void GameOver(Dictionary<string, object> values)
        {
            Analytics.CustomEvent("gameOver", values);
        }

        public void TutorialComplete()
        {
            Analytics.CustomEvent("tutorialComplete");
        }
    }
}
