// Stand-in for the Chartboost SDK for Unity (ChartboostSDK): Chartboost with its delegates, CBLocation and the error
// enums. Ads always fill: a cache request caches the ad at once; a show request displays it (asking the game's
// shouldDisplay delegate first) and the user closes it at once; a rewarded video is watched to the end and pays
// RewardedVideoReward. Every ad displayed is kept in Chartboost.Impressions ("Interstitial Default", ...). The SDK
// starts at the game's first ad request and reports didInitialize(true) then. The stand-in keeps no sessions, so
// every run is the first session: while setShouldRequestInterstitialsInFirstSession(false) holds, interstitials
// fail to load with FirstSessionInterstitialsDisabled. Delegates are called at once, before the call returns.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");
		public static readonly CBLocation Startup = new CBLocation("Startup");
		public static readonly CBLocation HomeScreen = new CBLocation("HomeScreen");
		public static readonly CBLocation MainMenu = new CBLocation("MainMenu");
		public static readonly CBLocation GameScreen = new CBLocation("GameScreen");
		public static readonly CBLocation Achievements = new CBLocation("Achievements");
		public static readonly CBLocation Quests = new CBLocation("Quests");
		public static readonly CBLocation Pause = new CBLocation("Pause");
		public static readonly CBLocation LevelStart = new CBLocation("LevelStart");
		public static readonly CBLocation LevelComplete = new CBLocation("LevelComplete");
		public static readonly CBLocation TurnComplete = new CBLocation("TurnComplete");
		public static readonly CBLocation IAPStore = new CBLocation("IAPStore");
		public static readonly CBLocation ItemStore = new CBLocation("ItemStore");
		public static readonly CBLocation GameOver = new CBLocation("GameOver");
		public static readonly CBLocation LeaderBoard = new CBLocation("LeaderBoard");
		public static readonly CBLocation Settings = new CBLocation("Settings");
		public static readonly CBLocation Quit = new CBLocation("Quit");

		private readonly string mName;

		private CBLocation(string name)
		{
			mName = name;
		}

		public override string ToString()
		{
			return mName;
		}
	}

	public enum CBImpressionError
	{
		FirstSessionInterstitialsDisabled
	}

	/// <summary>Why a click could not be recorded; the stand-in's ads are never clicked.</summary>
	public enum CBClickError
	{
	}

	public static class Chartboost
	{
		/// <summary>The ads displayed, as "Type Location", in order.</summary>
		public static readonly List<string> Impressions = new List<string>();

		/// <summary>The reward that a rewarded video pays when watched to the end.</summary>
		public static int RewardedVideoReward = 1;

		private static readonly HashSet<string> sCached = new HashSet<string>();
		private static bool sInitialized;
		private static bool sAutoCacheAds = true;
		private static bool sRequestInterstitialsInFirstSession = true;

		public static event Action<bool> didInitialize;

		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;

		public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
		public static event Action<CBLocation> didDismissMoreApps;
		public static event Action<CBLocation> didCloseMoreApps;
		public static event Action<CBLocation> didClickMoreApps;
		public static event Action<CBLocation> didCacheMoreApps;
		public static event Func<CBLocation, bool> shouldDisplayMoreApps;
		public static event Action<CBLocation> didDisplayMoreApps;

		public static event Action<CBLocation, CBClickError> didFailToRecordClick;

		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation> didClickRewardedVideo;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;

		public static event Action<CBLocation> didCacheInPlay;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInPlay;

		public static event Action<CBLocation> willDisplayVideo;

		/// <summary>Whether an ad is cached again at its location once it was shown.</summary>
		public static void setAutoCacheAds(bool autoCacheAds)
		{
			sAutoCacheAds = autoCacheAds;
		}

		public static void setShouldRequestInterstitialsInFirstSession(bool shouldRequest)
		{
			sRequestInterstitialsInFirstSession = shouldRequest;
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return sCached.Contains("Interstitial " + location);
		}

		public static void cacheInterstitial(CBLocation location)
		{
			Start();
			if (!sRequestInterstitialsInFirstSession)
			{
				if (didFailToLoadInterstitial != null)
				{
					didFailToLoadInterstitial(location, CBImpressionError.FirstSessionInterstitialsDisabled);
				}
				return;
			}
			Cache("Interstitial", location, didCacheInterstitial);
		}

		public static void showInterstitial(CBLocation location)
		{
			Start();
			if (!sRequestInterstitialsInFirstSession)
			{
				if (didFailToLoadInterstitial != null)
				{
					didFailToLoadInterstitial(location, CBImpressionError.FirstSessionInterstitialsDisabled);
				}
				return;
			}
			Show("Interstitial", location, shouldDisplayInterstitial, didDisplayInterstitial, didDismissInterstitial, didCloseInterstitial, didCacheInterstitial);
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return sCached.Contains("RewardedVideo " + location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			Start();
			Cache("RewardedVideo", location, didCacheRewardedVideo);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			Start();
			Show("RewardedVideo", location, shouldDisplayRewardedVideo, didDisplayRewardedVideo, didDismissRewardedVideo, didCloseRewardedVideo, didCacheRewardedVideo);
		}

		public static bool hasMoreApps(CBLocation location)
		{
			return sCached.Contains("MoreApps " + location);
		}

		public static void cacheMoreApps(CBLocation location)
		{
			Start();
			Cache("MoreApps", location, didCacheMoreApps);
		}

		public static void showMoreApps(CBLocation location)
		{
			Start();
			Show("MoreApps", location, shouldDisplayMoreApps, didDisplayMoreApps, didDismissMoreApps, didCloseMoreApps, didCacheMoreApps);
		}

		/// <summary>Starts the SDK at the first ad request.</summary>
		private static void Start()
		{
			if (sInitialized)
			{
				return;
			}
			sInitialized = true;
			if (didInitialize != null)
			{
				didInitialize(true);
			}
		}

		private static void Cache(string type, CBLocation location, Action<CBLocation> didCache)
		{
			sCached.Add(type + " " + location);
			if (didCache != null)
			{
				didCache(location);
			}
		}

		/// <summary>Displays the ad, cached or not, unless the game's shouldDisplay says no; the user closes it at once
		/// (a rewarded video after watching it to the end).</summary>
		private static void Show(string type, CBLocation location, Func<CBLocation, bool> shouldDisplay, Action<CBLocation> didDisplay, Action<CBLocation> didDismiss, Action<CBLocation> didClose, Action<CBLocation> didCache)
		{
			bool rewarded = type == "RewardedVideo";
			if (shouldDisplay != null && !shouldDisplay(location))
			{
				return;
			}
			sCached.Remove(type + " " + location);
			if (rewarded && willDisplayVideo != null)
			{
				willDisplayVideo(location);
			}
			Impressions.Add(type + " " + location);
			if (didDisplay != null)
			{
				didDisplay(location);
			}
			if (rewarded && didCompleteRewardedVideo != null)
			{
				didCompleteRewardedVideo(location, RewardedVideoReward);
			}
			if (didDismiss != null)
			{
				didDismiss(location);
			}
			if (didClose != null)
			{
				didClose(location);
			}
			if (sAutoCacheAds)
			{
				Cache(type, location, didCache);
			}
		}
	}
}
