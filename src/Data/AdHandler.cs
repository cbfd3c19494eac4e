/*
 * Wraps Unity Ads. Start registers this object as the listener and initializes the SDK, banners
 * are shown once the banner placement is ready, and rewarded videos are shown on request. SDK
 * callbacks only store the result and set a flag; Update then turns that flag into the reward
 * events, so subscribers run from the frame loop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Audio;

namespace Data
{
	public class AdHandler : MonoBehaviour, IUnityAdsListener
	{
		private string _projectID = "YOUR_UNITY_ADS_GAME_ID";
		public bool TestMode = true;

		private string _rewardAdPlacement = "rewardedVideo";
		private string _bannerAdPlacement = "TitleScreen";

		public AudioMixer masterMixer;

		[HideInInspector]
		public bool IgnoreBannerAd;

		private ShowResult _result;
		/// <summary>
		/// Static, so every AdHandler shares the pending flag; Update clears it once it has raised
		/// the events for a result.
		/// </summary>
		private static bool _callbackCalled;

		public static AdHandler Instance;

		public bool IsRewardAdReady
		{
			get
			{
				return Advertisement.IsReady(_rewardAdPlacement);
			}
		}

		public delegate void RewardAdReady();
		public static event RewardAdReady OnRewardAdReady;

		public delegate void RewardWatched();
		public static event RewardWatched OnRewardWatched;

		public delegate void RewardAdComplete();
		public static event RewardAdComplete OnRewardAdComplete;

		#region UnityLifeCycle
		void Awake()
		{
			if(Instance == null)
			{
				Instance = this;

				// TestMode follows the build type and overrides the inspector value.
				TestMode = Debug.isDebugBuild;
			}
		}

		void Start()
		{
			Advertisement.AddListener(this);
			Advertisement.Initialize(_projectID, TestMode);
		}

		public void DisplayBannerAd()
		{
			StartCoroutine(ShowBannerWhenReady());
		}

		public void HideBannerAd()
		{
			IgnoreBannerAd = true;
			Advertisement.Banner.Hide(true);
		}

		IEnumerator ShowBannerWhenReady()
		{
			// Polls every half second; if HideBannerAd is called during the wait, the banner is
			// hidden instead of shown once the placement is ready.
			while (!Advertisement.IsReady(_bannerAdPlacement))
			{
				yield return new WaitForSeconds(.5f);
			}
			if (IgnoreBannerAd)
			{
				Advertisement.Banner.Hide(true);
			}
			else
			{
				Advertisement.Banner.Show(_bannerAdPlacement);
			}
		}

		public void DisplayRewardAd()
		{
			Advertisement.Show(_rewardAdPlacement);
		}

		void Update()
		{
			if (_callbackCalled)
			{
				_callbackCalled = false;

				// Only a Finished result grants the reward; Skipped or Failed still raise
				// OnRewardAdComplete so callers can resume.
				if (_result == ShowResult.Finished)
				{
					if (OnRewardWatched != null)
						OnRewardWatched();
				}

				if (OnRewardAdComplete != null)
					OnRewardAdComplete();
			}
		}


		public void OnUnityAdsReady(string placementId)
		{
			// Readiness of other placements, such as the banner, is not forwarded.
			if (placementId == _rewardAdPlacement && OnRewardAdReady != null)
				OnRewardAdReady();
		}

		public void OnUnityAdsDidFinish(string placementId, ShowResult showResult)
		{
			_result = showResult;
			_callbackCalled = true;
		}

		public void OnUnityAdsDidError(string message)
		{
			// An error counts as a failed ad, so an earlier Finished result grants no second reward.
			_result = ShowResult.Failed;
			_callbackCalled = true;
		}

		public void OnUnityAdsDidStart(string placementId)
		{

		}

#endregion UnityLifeCycle
	}
}
