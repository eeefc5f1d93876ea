/*
 * Wraps the Chartboost SDK for a Unity scene. Awake sets SDK options, and OnEnable and OnDisable
 * attach and detach one handler per SDK event. The handlers log at mLogLevel, and the three
 * should-display handlers answer from the allow flags. The Show methods map the game's AdLocation
 * to the SDK location, then show the ad if one is cached or request one otherwise.
 */
using UnityEngine;

public class ChartboostManager : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Each member mirrors the SDK location of the same name, and GetChartboostLocation maps them
    /// one to one, so a new member needs a matching case there.
    /// </summary>
    public enum AdLocation
    {
        Default = 0,
        Startup = 1,
        HomeScreen = 2,
        MainMenu = 3,
        GameScreen = 4,
        Achievements = 5,
        Quests = 6,
        Pause = 7,
        LevelStart = 8,
        LevelComplete = 9,
        TurnComplete = 10,
        IAPStore = 11,
        ItemStore = 12,
        GameOver = 13,
        LeaderBoard = 14,
        Settings = 15,
        Quit = 16

    }
    /// <summary>
    /// Starts false and is passed to the SDK in Awake, so interstitials are not requested in the
    /// first session unless this is changed before Awake.
    /// </summary>
    bool mAllowAdsInFirstSession;

    /// <summary>
    /// Passed to the SDK in Awake; changing it later has no effect, because nothing sends it again.
    /// </summary>
    bool mAutocache = true;
    /// <summary>
    /// Returned from shouldDisplayInterstitial, so false stops every interstitial from showing even
    /// when one is cached.
    /// </summary>
    bool mAllowInterstitial = true;
    /// <summary>
    /// Returned from shouldDisplayMoreApps; false stops the more-apps page from being displayed.
    /// </summary>
    bool mAllowMoreApps = true;
    /// <summary>
    /// Returned from shouldDisplayRewardedVideo; false stops rewarded videos from being displayed.
    /// </summary>
    bool mAllowRewardedVideo = true;

    /// <summary>
    /// Defaults to 0 and is the level passed to Logger for every SDK callback message.
    /// </summary>
    int mLogLevel;


    /// <summary>
    /// Cached after the first successful lookup; stays null while no object named "Main" exists.
    /// </summary>
    static ChartboostManager _instance;
    public static ChartboostManager Instance
    {
        get
        {
            // Lookup is by object name, so the component must sit on the GameObject called "Main";
            // until it is found, every access repeats the Find and returns null.
            if (_instance == null && GameObject.Find("Main") != null)
                _instance = GameObject.Find("Main").GetComponent<ChartboostManager>();

            return _instance;
        }
    }
    #endregion
    #region Helpers

    /// <summary>
    /// Converts the game's location enum to the SDK's, falling back to the SDK Default location.
    /// </summary>
    ChartboostSDK.CBLocation GetChartboostLocation(ChartboostManager.AdLocation adLocation)
    {
        switch (adLocation)
        {
            case (AdLocation.Default): return ChartboostSDK.CBLocation.Default; break;
            case (AdLocation.Startup): return ChartboostSDK.CBLocation.Startup; break;
            case (AdLocation.HomeScreen): return ChartboostSDK.CBLocation.HomeScreen; break;
            case (AdLocation.MainMenu): return ChartboostSDK.CBLocation.MainMenu; break;
            case (AdLocation.GameScreen): return ChartboostSDK.CBLocation.GameScreen; break;
            case (AdLocation.Achievements): return ChartboostSDK.CBLocation.Achievements; break;
            case (AdLocation.Quests): return ChartboostSDK.CBLocation.Quests; break;
            case (AdLocation.Pause): return ChartboostSDK.CBLocation.Pause; break;
            case (AdLocation.LevelStart): return ChartboostSDK.CBLocation.LevelStart; break;
            case (AdLocation.LevelComplete): return ChartboostSDK.CBLocation.LevelComplete; break;
            case (AdLocation.TurnComplete): return ChartboostSDK.CBLocation.TurnComplete; break;
            case (AdLocation.IAPStore): return ChartboostSDK.CBLocation.IAPStore; break;
            case (AdLocation.ItemStore): return ChartboostSDK.CBLocation.ItemStore; break;
            case (AdLocation.GameOver): return ChartboostSDK.CBLocation.GameOver; break;
            case (AdLocation.LeaderBoard): return ChartboostSDK.CBLocation.LeaderBoard; break;
            case (AdLocation.Settings): return ChartboostSDK.CBLocation.Settings; break;
            case (AdLocation.Quit): return ChartboostSDK.CBLocation.Quit; break;
            // Reached only for values outside the named members, such as an integer cast to
            // AdLocation; it logs a warning at level 2 and still returns a usable location.
            default:
                Logger.Log("Warning! ChartboostManager.AdLocation didn't map to CBLocation! Using Default.", 2, LogTag.Default);
                return ChartboostSDK.CBLocation.Default;
        }
    }
    #endregion

    #region Unity Lifecycle

    /// <summary>
    /// Awake runs before OnEnable, so these options reach the SDK before any handlers are attached.
    /// </summary>
    void Awake()
    {
        // With auto-caching on, the SDK may refill its cache after an ad is shown, alongside the
        // explicit cache requests in the Show methods.
        ChartboostSDK.Chartboost.setAutoCacheAds(mAutocache);
        ChartboostSDK.Chartboost.setShouldRequestInterstitialsInFirstSession(mAllowAdsInFirstSession);
    }

    /// <summary>
    /// Pairs with OnDisable, so the handlers are attached only while the component is enabled.
    /// </summary>
    void OnEnable()
    {
        SetupDelegates();
    }

    /// <summary>
    /// The SDK events are static, so a disabled or destroyed component would otherwise keep
    /// receiving callbacks, and re-enabling would add duplicate handlers.
    /// </summary>
    void OnDisable()
    {
        RemoveDelegates();
    }

    /// <summary>
    /// Every subscription here must have a matching removal in RemoveDelegates, or a handler stays
    /// attached after the component is disabled.
    /// </summary>
    private void SetupDelegates()
    {
        ChartboostSDK.Chartboost.didInitialize += didInitialize;
        ChartboostSDK.Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didDismissInterstitial += didDismissInterstitial;
        ChartboostSDK.Chartboost.didCloseInterstitial += didCloseInterstitial;
        ChartboostSDK.Chartboost.didClickInterstitial += didClickInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial += didCacheInterstitial;
        ChartboostSDK.Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
        ChartboostSDK.Chartboost.didDisplayInterstitial += didDisplayInterstitial;

        ChartboostSDK.Chartboost.didFailToLoadMoreApps += didFailToLoadMoreApps;
        ChartboostSDK.Chartboost.didDismissMoreApps += didDismissMoreApps;
        ChartboostSDK.Chartboost.didCloseMoreApps += didCloseMoreApps;
        ChartboostSDK.Chartboost.didClickMoreApps += didClickMoreApps;
        ChartboostSDK.Chartboost.didCacheMoreApps += didCacheMoreApps;
        ChartboostSDK.Chartboost.shouldDisplayMoreApps += shouldDisplayMoreApps;
        ChartboostSDK.Chartboost.didDisplayMoreApps += didDisplayMoreApps;

        // Click-recording failures come through one event for all ad kinds.
        ChartboostSDK.Chartboost.didFailToRecordClick += didFailToRecordClick;

        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        ChartboostSDK.Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        ChartboostSDK.Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        ChartboostSDK.Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
        // In-play cache and load-failure events are grouped with the rewarded-video handlers but
        // only log.
        ChartboostSDK.Chartboost.didCacheInPlay += didCacheInPlay;
        ChartboostSDK.Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;

        // Fires before a video shows; here it only logs.
        ChartboostSDK.Chartboost.willDisplayVideo += willDisplayVideo;
    }

    /// <summary>
    /// Mirrors SetupDelegates entry for entry; removing a handler that was never added leaves the
    /// event unchanged.
    /// </summary>
    private void RemoveDelegates()
    {
        ChartboostSDK.Chartboost.didInitialize -= didInitialize;
        ChartboostSDK.Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didDismissInterstitial -= didDismissInterstitial;
        ChartboostSDK.Chartboost.didCloseInterstitial -= didCloseInterstitial;
        ChartboostSDK.Chartboost.didClickInterstitial -= didClickInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial -= didCacheInterstitial;
        ChartboostSDK.Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
        ChartboostSDK.Chartboost.didDisplayInterstitial -= didDisplayInterstitial;

        ChartboostSDK.Chartboost.didFailToLoadMoreApps -= didFailToLoadMoreApps;
        ChartboostSDK.Chartboost.didDismissMoreApps -= didDismissMoreApps;
        ChartboostSDK.Chartboost.didCloseMoreApps -= didCloseMoreApps;
        ChartboostSDK.Chartboost.didClickMoreApps -= didClickMoreApps;
        ChartboostSDK.Chartboost.didCacheMoreApps -= didCacheMoreApps;
        ChartboostSDK.Chartboost.shouldDisplayMoreApps -= shouldDisplayMoreApps;
        ChartboostSDK.Chartboost.didDisplayMoreApps -= didDisplayMoreApps;

        ChartboostSDK.Chartboost.didFailToRecordClick -= didFailToRecordClick;

        ChartboostSDK.Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        ChartboostSDK.Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
        ChartboostSDK.Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
        ChartboostSDK.Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
        ChartboostSDK.Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
        ChartboostSDK.Chartboost.shouldDisplayRewardedVideo -= shouldDisplayRewardedVideo;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;
        ChartboostSDK.Chartboost.didCacheInPlay -= didCacheInPlay;
        ChartboostSDK.Chartboost.didFailToLoadInPlay -= didFailToLoadInPlay;

        ChartboostSDK.Chartboost.willDisplayVideo -= willDisplayVideo;
    }
    #endregion



    #region Delegates
    /// <summary>
    /// Every handler in this region only writes a log line; none changes game state or grants
    /// anything.
    /// </summary>
    private void didInitialize(bool status)
    {
        Logger.Log("ChartBoost - didInitialize: " + status, mLogLevel);
    }

    /// <summary>
    /// Failure handlers log both the error value and the location, so failed loads can be traced
    /// per placement.
    /// </summary>
    private void didFailToLoadInterstitial(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Logger.Log("ChartBoost - didFailToLoadInterstitial: " + error + " at location " + location, mLogLevel);
    }

    private void didDismissInterstitial(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didDismissInterstitial: " + location, mLogLevel);
    }

    private void didCloseInterstitial(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didCloseInterstitial: " + location, mLogLevel);
    }

    private void didClickInterstitial(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didClickInterstitial: " + location, mLogLevel);
    }

    private void didCacheInterstitial(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didCacheInterstitial: " + location, mLogLevel);
    }

    /// <summary>
    /// The SDK asks before showing an interstitial, and the returned flag decides whether it is
    /// shown.
    /// </summary>
    private bool shouldDisplayInterstitial(ChartboostSDK.CBLocation location)
    {
        Logger.Log("shouldDisplayInterstitial @" + location + " : " + mAllowInterstitial, mLogLevel);
        return mAllowInterstitial;
    }

    private void didDisplayInterstitial(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didDisplayInterstitial: " + location, mLogLevel);
    }

    private void didFailToLoadMoreApps(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Logger.Log("ChartBoost - didFailToLoadMoreApps: " + error + " at location: " + location, mLogLevel);
    }

    private void didDismissMoreApps(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didDismissMoreApps at location: " + location, mLogLevel);
    }

    private void didCloseMoreApps(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didCloseMoreApps at location: " + location, mLogLevel);
    }

    private void didClickMoreApps(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didClickMoreApps at location: " + location, mLogLevel);
    }

    private void didCacheMoreApps(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didCacheMoreApps at location: " + location, mLogLevel);
    }

    /// <summary>
    /// Same gate as for interstitials, but for the more-apps page and its own flag.
    /// </summary>
    private bool shouldDisplayMoreApps(ChartboostSDK.CBLocation location)
    {
        Logger.Log("shouldDisplayMoreApps at location: " + location + ": " + mAllowMoreApps, mLogLevel);
        return mAllowMoreApps;
    }

    private void didDisplayMoreApps(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didDisplayMoreApps: " + location, mLogLevel);
    }

    /// <summary>
    /// Logs the click error and location; the click is not retried here.
    /// </summary>
    private void didFailToRecordClick(ChartboostSDK.CBLocation location, ChartboostSDK.CBClickError error)
    {
        Logger.Log("ChartBoost - didFailToRecordClick: " + error + " at location: " + location, mLogLevel);
    }

    private void didFailToLoadRewardedVideo(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Logger.Log("ChartBoost - didFailToLoadRewardedVideo: " + error + " at location " + location, mLogLevel);
    }

    private void didDismissRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didDismissRewardedVideo: " + location, mLogLevel);
    }

    private void didCloseRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didCloseRewardedVideo: " + location, mLogLevel);
    }

    private void didClickRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didClickRewardedVideo: " + location, mLogLevel);
    }

    private void didCacheRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didCacheRewardedVideo: " + location, mLogLevel);
    }

    /// <summary>
    /// Gates rewarded videos using mAllowRewardedVideo.
    /// </summary>
    private bool shouldDisplayRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Logger.Log("shouldDisplayRewardedVideo @" + location + " : " + mAllowRewardedVideo, mLogLevel);
        return mAllowRewardedVideo;
    }

    /// <summary>
    /// The reward amount is only logged; any in-game reward has to be granted elsewhere.
    /// </summary>
    private void didCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward)
    {
        Logger.Log("ChartBoost - didCompleteRewardedVideo: reward " + reward + " at location " + location, mLogLevel);
    }

    private void didDisplayRewardedVideo(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didDisplayRewardedVideo: " + location, mLogLevel);
    }

    private void didCacheInPlay(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - didCacheInPlay called: " + location, mLogLevel);
    }

    private void didFailToLoadInPlay(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Logger.Log("ChartBoost - didFailToLoadInPlay: " + error + " at location: " + location, mLogLevel);
    }

    /// <summary>
    /// Logs the location of the video about to be shown.
    /// </summary>
    private void willDisplayVideo(ChartboostSDK.CBLocation location)
    {
        Logger.Log("ChartBoost - willDisplayVideo: " + location, mLogLevel);
    }

    #endregion

    public void PrecacheAdContent()
    {
    }

    /// <summary>
    /// Shows an interstitial only if one is already cached at this location; otherwise it requests
    /// one, and nothing appears on this call, so a later call is needed to show it.
    /// </summary>
    public void ShowInterstitial(ChartboostManager.AdLocation adLocation)
    {
        ChartboostSDK.CBLocation location = GetChartboostLocation(adLocation);
        // The location is converted once and used for both the check and the show or cache call.
        if (ChartboostSDK.Chartboost.hasInterstitial(location))
        {
            ChartboostSDK.Chartboost.showInterstitial(location);
        }
        else
        {
            // The request is for this exact location, so a later ShowInterstitial with the same
            // AdLocation can find it.
            ChartboostSDK.Chartboost.cacheInterstitial(location);
        }
    }

    /// <summary>
    /// Follows the same show-or-cache pattern as ShowInterstitial, for rewarded videos.
    /// </summary>
    public void ShowRewardedVideo(ChartboostManager.AdLocation adLocation)
    {
        ChartboostSDK.CBLocation location = GetChartboostLocation(adLocation);
        if (ChartboostSDK.Chartboost.hasRewardedVideo(location))
        {
            ChartboostSDK.Chartboost.showRewardedVideo(location);
        }
        else
        {
            // Nothing plays on this call; the video becomes available to a later ShowRewardedVideo
            // once caching finishes.
            ChartboostSDK.Chartboost.cacheRewardedVideo(location);
        }
    }

    /// <summary>
    /// Calls showMoreApps whether or not content is cached, and in the uncached case also requests
    /// caching for that location.
    /// </summary>
    public void ShowMoreApps(ChartboostManager.AdLocation adLocation)
    {
        var location = GetChartboostLocation(adLocation);
        if (ChartboostSDK.Chartboost.hasMoreApps(location))
        {
            ChartboostSDK.Chartboost.showMoreApps(location);
        }
        else
        {
            ChartboostSDK.Chartboost.showMoreApps(location);
            ChartboostSDK.Chartboost.cacheMoreApps(location);
        }
    }
}
