// Stand-in for the ad service (UnityEngine.Advertisements): plain, every ad finishes at once and its placement reloads in 1 s.
using System.Collections.Generic;
using UnityEngine.PlayerLoop;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public interface IUnityAdsListener
    {
        void OnUnityAdsReady(string placementId);
        void OnUnityAdsDidError(string message);
        void OnUnityAdsDidStart(string placementId);
        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    public static class Advertisement
    {
        private const float ReloadSeconds = 1f;
        private static readonly List<IUnityAdsListener> Listeners = new List<IUnityAdsListener>();
        private static readonly Dictionary<string, float> Reloading = new Dictionary<string, float>();
        private static bool _initialized;
        private static AdRunner _runner;

        static Advertisement()
        {
            EngineLoop.OnReset += Reset;
        }

        public static void AddListener(IUnityAdsListener listener)
        {
            if (!Listeners.Contains(listener))
            {
                Listeners.Add(listener);
            }
        }

        public static void Initialize(string gameId, bool testMode)
        {
            // Every placement, even an unknown id, is ready as soon as this runs, and no
            // OnUnityAdsReady is sent. The ad service instead readies placements only after
            // loading them and then tells its listeners.
            _initialized = true;
            Debug.Log("Ads: initialized " + gameId + (testMode ? " (test mode)" : ""));
        }

        public static bool IsReady(string placementId)
        {
            return _initialized && !Reloading.ContainsKey(placementId);
        }

        public static void Show(string placementId)
        {
            if (!IsReady(placementId))
            {
                Debug.Log("Ads: " + placementId + " not ready");
                foreach (var listener in LiveListeners())
                {
                    listener.OnUnityAdsDidError("Placement " + placementId + " is not ready");
                }
                return;
            }
            Debug.Log("Ads: showing " + placementId);
            foreach (var listener in LiveListeners())
            {
                listener.OnUnityAdsDidStart(placementId);
            }
            foreach (var listener in LiveListeners())
            {
                // Finish is reported in the same call as start, and always as Finished. The
                // service shows the ad first and may report Skipped or Failed.
                listener.OnUnityAdsDidFinish(placementId, ShowResult.Finished);
            }
            Reloading[placementId] = Time.unscaledTime + ReloadSeconds;
            if (_runner == null)
            {
                var go = new GameObject("[Advertisement]");
                go.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<AdRunner>();
            }
        }

        // Stand-in only: forgets listeners, initialization and reloads (tests start clean).
        public static void Reset()
        {
            Listeners.Clear();
            Reloading.Clear();
            _initialized = false;
            _runner = null;
        }

        internal static void Tick()
        {
            var ready = new List<string>();
            foreach (var pair in Reloading)
            {
                if (Time.unscaledTime >= pair.Value)
                {
                    ready.Add(pair.Key);
                }
            }
            foreach (var placementId in ready)
            {
                Reloading.Remove(placementId);
                foreach (var listener in LiveListeners())
                {
                    listener.OnUnityAdsReady(placementId);
                }
            }
        }

        private static List<IUnityAdsListener> LiveListeners()
        {
            // A destroyed engine object is skipped; the list is a copy so callbacks may add listeners.
            return Listeners.FindAll(l => !(l is Object o) || o != null);
        }

        public static class Banner
        {
            public static void Show(string placementId)
            {
                // Only logs here; the service would put a banner on screen.
                Debug.Log("Ads: banner " + placementId + " shown");
            }

            public static void Hide(bool destroy = false)
            {
                Debug.Log("Ads: banner hidden");
            }
        }
    }

    // Hidden behaviour that tells listeners when a reloading placement is ready again.
    internal sealed class AdRunner : MonoBehaviour
    {
        private void Update()
        {
            Advertisement.Tick();
        }
    }
}
