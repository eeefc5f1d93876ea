/*
 * Collects gameplay, store, social and notification telemetry into per-category lists and hands
 * them to the analytics handles. Initialize must run first: it creates one empty list per
 * TelemetryType value, subscribes to move, match and login signals, and reloads any events left on
 * disk from a run without network. Each Process method drops its event when tracking is inactive,
 * and the in-level ones also need an open level session. Accepted events go through
 * AddTelemetryEvent into mEvents. StartLevelSession and EndLevelSession both call SendEvents,
 * which either flushes and clears every list or, when offline, writes them all to a binary file
 * for later.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Net.NetworkInformation;
using System;
using Facebook.Unity;

using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class TelemetryManager
{

	/// <summary>
	/// Completed level sessions in the order they ended; its count becomes the SessionID of the
	/// next one, so the first level played gets 0 and the second gets 1.
	/// </summary>
	public static List<PlaySession> Sessions;
	/// <summary>
	/// Keyed by each event's TelemetryCategory; Initialize fills one list per enum value, and the
	/// accessor properties below depend on those keys.
	/// </summary>
	private static Dictionary<TelemetryType,List<TelemetryEvent>> mEvents = new Dictionary<TelemetryType, List<TelemetryEvent>>();
	/// <summary>
	/// Descriptions of first-play events already recorded, kept only in memory, so the duplicate
	/// check starts empty on each launch.
	/// </summary>
	private static List<string> mFirstPlayEvents = new List<string>();
	/// <summary>
	/// Recomputed on every read; SaveEvents creates the folder if it is missing.
	/// </summary>
	private static string PATH { get { return Application.persistentDataPath + "/Telemetry/"; } }
	private const string FILE_NAME = "Events.bin";
	public static PlaySession CurrentSession;
	public static GameSession CurrentGame;
	static bool Active;
	public static int LevelCompleteCount = 0;

	/// <summary>
	/// False before Initialize and between EndLevelSession and the next StartLevelSession, which is
	/// when level-only events are dropped.
	/// </summary>
	public static bool LevelActive { get { return Active && CurrentSession != null; } }

	/// <summary>
	/// These index mEvents directly, so reading one before Initialize has added the keys throws
	/// KeyNotFoundException.
	/// </summary>
	public static List<TelemetryEvent> MoveEvents { get { return mEvents[TelemetryType.Move]; } }
	public static List<TelemetryEvent> MatchEvents { get { return mEvents[TelemetryType.Match]; } }
	public static List<TelemetryEvent> GuessEvents { get { return mEvents[TelemetryType.Guess]; } }
	public static List<TelemetryEvent> LevelFails { get { return mEvents[TelemetryType.LevelFail]; } }
	public static List<TelemetryEvent> LevelWins { get { return mEvents[TelemetryType.LevelSuccess]; } }
	public static List<TelemetryEvent> PowerupEvents { get { return mEvents[TelemetryType.UsePowerup]; } }
	public static List<TelemetryEvent> PauseEvents { get { return mEvents[TelemetryType.GamePause]; } }
	public static List<TelemetryEvent> RMTEvents { get { return mEvents[TelemetryType.RMT]; } }
	public static List<TelemetryEvent> GemEvents { get { return mEvents[TelemetryType.SpendGems]; } }
	public static List<TelemetryEvent> GainedGemEvents { get { return mEvents[TelemetryType.GainedGems]; } }
	public static List<TelemetryEvent> GainedRewardEvents { get { return mEvents[TelemetryType.GainedReward]; } }
	public static List<TelemetryEvent> BrowseGemStoreEvents { get { return mEvents[TelemetryType.BrowseGemStore]; } }
	public static List<TelemetryEvent> BrowseGemItemEvents { get { return mEvents[TelemetryType.BrowseGemItem]; } }
	public static List<TelemetryEvent> FirstPlayEvents { get { return mEvents[TelemetryType.FirstPlay]; } }
	public static List<TelemetryEvent> FirstLaunchDateEvents { get { return mEvents[TelemetryType.FirstLaunchDate]; } }
	public static List<TelemetryEvent> SocialLoginEvents { get { return mEvents[TelemetryType.SocialLogin]; } }
	public static List<TelemetryEvent> ShareQuoteEvents { get { return mEvents[TelemetryType.ShareQuote]; } }
	public static List<TelemetryEvent> FavoriteQuoteEvents { get { return mEvents[TelemetryType.FavoriteQuote]; } }
	public static List<TelemetryEvent> ViewQuoteBrowserEvents { get { return mEvents[TelemetryType.ViewQuoteBrowser]; } }
	public static List<TelemetryEvent> RewardTrackEvents { get { return mEvents[TelemetryType.RewardTrack]; } }
	public static List<TelemetryEvent> DevBuildEvents { get { return mEvents[TelemetryType.DevBuild]; } }
	public static List<TelemetryEvent> AllowNotificationsEvents { get { return mEvents[TelemetryType.AllowNotifications]; } }
	public static List<TelemetryEvent> NotificationOpenedEvents { get { return mEvents[TelemetryType.NotificationOpened]; } }

	static RedGameAnalyticsHandle GAHandle;
	static RedFacebookAnalyticsHandle FBHandle;
	// Initialization
	public static void Initialize ()
	{
		Sessions = new List<PlaySession>();
		CurrentGame = new GameSession();
		CurrentGame.Initialize();
		// Listeners are attached before Active is set, but ProcessMove and ProcessMatch still need
		// a level session, so signals raised before StartLevelSession record nothing.
		AttachListeners();
		Active = true;
		InitializeFacebook();
		InitializeGameAnalytics();

		// Keys must exist before LoadEvents, whose merge indexes mEvents[key] for every saved
		// category; a second Initialize would throw here because Dictionary.Add rejects keys that
		// already exist.
		var vals = Utils.GetEnumValues<TelemetryType>();
		foreach ( var val in vals )
		{
			mEvents.Add(val, new List<TelemetryEvent>());
		}
		LoadEvents();
	}

	static void InitializeFacebook()
	{
		FBHandle = new RedFacebookAnalyticsHandle();
		TrackGameBegin();
	}

	public static void TrackGameBegin()
	{
		ActivateFacebook();
	}

	/// <summary>
	/// Only tells the Facebook SDK the app is active and never initializes the SDK itself; if the
	/// SDK is not ready, the call is skipped and an error is logged at level 3.
	/// </summary>
	static void ActivateFacebook()
	{
		if ( FB.IsInitialized )
		{
			FB.ActivateApp();
		}
		else
		{
			Logger.Log("Error! Facebook did not initialize properly!", 3, LogTag.Default );
		}
	}

	static void InitializeGameAnalytics()
	{
		GAHandle = new RedGameAnalyticsHandle();
	}

	// Terminate
	public static void Terminate ()
	{
		// Only unsubscribes from signals; stored events are neither sent nor saved here.
		DetachListeners();
	}

	public static void StartLevelSession ()
	{
		// Flushing first sends whatever built up outside the level, so when the network is up the
		// session starts with empty lists.
		SendEvents();
		CurrentSession = new PlaySession();
		// Sessions.Count becomes the ID: with two finished sessions, this one gets 2.
		CurrentSession.Initialize(CurrentGame, Sessions.Count, Game.Instance.CurrentLevel.Data.ID);
		Logger.Log( "Current Session = " + CurrentSession.LevelID );

		//first play analytics
		if ( Globals.FirstPlay )
		{
			// D4 pads the level order to four digits, so order 7 yields "Level0007_begin";
			// ProcessFirstPlayEvent then ignores any repeat of that exact string.
			ProcessFirstPlayEvent("Level" + Game.Instance.GetUltimateLevelOrder(CurrentSession.LevelID).ToString ("D4") + "_begin");
		}
	}

	public static void EndLevelSession ()
	{
		// The finished session is kept before CurrentSession is cleared. Clearing it makes
		// LevelActive false, so in-level events after this point are dropped.
		Sessions.Add(CurrentSession);
		Logger.Log( "Sesions Count " + Sessions.Count );
		CurrentSession = null;
		SendEvents();
	}

	public static void AttachListeners ()
	{
		Signal.AddListener<Move>(SigType.Move, ProcessMove);
		Signal.AddListener<MatchGroup>(SigType.MatchGroup, ProcessMatch);
		Signal.AddListener<bool, string>(SigType.FBLogin, ProcessFBLogin);
	}

	public static void DetachListeners ()
	{
		Signal.RemoveListener<Move>(SigType.Move, ProcessMove);
		Signal.RemoveListener<MatchGroup>(SigType.MatchGroup, ProcessMatch);
		Signal.RemoveListener<bool, string>(SigType.FBLogin, ProcessFBLogin);
	}

	/// <summary>
	/// Bound to the FBLogin signal. It records the outcome whether or not the login succeeded, and
	/// needs no level session.
	/// </summary>
	public static void ProcessFBLogin (bool success, string path)
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetrySocialLoginEvent(SocialPlatform.Facebook, success, path));
	}

	public static void ProcessShareQuote (PhraseData phraseData, SocialPlatform platform, string socialActivity = "", string source = "")
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryShareQuoteEvent(phraseData, platform, socialActivity, source));
	}

	public static void ProcessFavoriteQuote(long quoteId, bool favorited)
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryFavoriteQuoteEvent(quoteId, favorited));
	}

	public static void ProcessViewQuoteBrowser()
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryViewQuoteBrowserEvent());
	}

	// Process Move
	public static void ProcessMove ( Move m )
	{
		if ( !Active || !LevelActive )
		{
			return;
		}

		// Captures whether a cascade is running at the moment the move is recorded.
		AddTelemetryEvent(new TelemetryMoveEvent(m, CascadeUtil.CascadeInProgress));
	}

	// Process Match
	public static void ProcessMatch ( MatchGroup m )
	{
		if ( !Active || !LevelActive )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryMatchEvent(m));
	}

	// Process Letter Guess
	public static void ProcessLetterGuess ( LetterType letter, long levelID, bool correct )
	{
		if ( !Active || !LevelActive )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryGuessEvent(letter, levelID, correct));
	}

	// Process Level Win
	public static void ProcessLevelSuccess ()
	{
		if ( !Active || !LevelActive )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryLevelSuccessEvent());
	}

	// Process Level Loss
	public static void ProcessLevelFail ( FailType fail )
	{
		if ( !Active || !LevelActive )
		{
			return;
		}

		// The attempt counter in save data is raised for the level in Globals.Level before the
		// event is recorded.
		SaveUtils.IncrementAttempts(Globals.Level.Data.ID);

		AddTelemetryEvent(new TelemetryLevelFailEvent(fail));
	}

	// Process Powerup Use
	public static void ProcessUsePowerup ( PowerUpType type )
	{
		if ( !Active || !LevelActive )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryPowerUpEvent(type));
	}

	public static void ProcessBrowseStoreEvent ( float timeSpent, SpendPath path, StoreItem targetItem, StoreItem purchasedItem )
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryBrowseStoreEvent(timeSpent, path, targetItem, purchasedItem));
	}

	public static void ProcessBrowseGemItemEvent ( SpendPath path, StoreItem targetItem, StoreItem purchasedItem )
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryBrowseGemItemEvent(path, targetItem, purchasedItem));
	}

	public static void ProcessRMTEvent ( StoreItem item, SpendPath type, string receipt )
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryRMTEvent(item, type, receipt));
	}

	public static void ProcessSpendGemEvent ( StoreItem item, SpendPath path, long levelID = -1 )
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetrySpendGemEvent(item, path, levelID));
	}

	public static void ProcessGainedGemEvent ( int amount, ItemSource source )
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryGainedGemEvent(amount, source));
	}

	public static void ProcessGainedRewardEvent ( RCRID id, int amount, ItemSource source, string sourceDetails = "" )
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryGainedRewardEvent(id, amount, source, sourceDetails));
	}

	// Process Guess
	public static void ProcessUseGuess ( float time )
	{
		if ( !Active || !LevelActive )
		{
			return;
		}

		// The time is written with two decimals, so 3.456 becomes "Active for 3.46 seconds".
		AddTelemetryEvent(new TelemetryEvent(TelemetryType.UseGuess, "Active for " + time.ToString("F2") + " seconds", 1f));
	}

	// Process Collect Color Letter
	public static void ProcessCollectColorLetter ( LetterType t, int index )
	{
		if ( !Active || !LevelActive )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryEvent(TelemetryType.CollectColorLetter, t.ToString() + " at index " + index, 1f));
	}

	// Process Collect Letter Item
	public static void ProcessCollectLetterItem ( LetterType t, int index )
	{
		if ( !Active || !LevelActive )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryEvent(TelemetryType.CollectLetterItem, t.ToString () + " at index " + index, 1f));
	}

	// Process Collect Rock Letter
	public static void ProcessCollectRockLetter ( LetterType t, int index )
	{
		if ( !Active || !LevelActive )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryEvent(TelemetryType.CollectLetterItem, t.ToString() + " at index " + index, 1f));
	}

	// Process First Play event
	public static void ProcessFirstPlayEvent ( string description )
	{
		if ( !Active )
		{
			return;
		}

		// Matching is by exact description, so a milestone flagged twice in one run is recorded
		// once and then warned about.
		if ( mFirstPlayEvents.Contains(description) )
		{
			Logger.Log( "First-time user flagged the " + description + " event more than once!", 2, LogTag.Default );
			return;
		}

		mFirstPlayEvents.Add(description);

		AddTelemetryEvent(new TelemetryFirstPlayEvent(description));

		// Time.time counts seconds since the game started, so 3600 is one hour of this run. The
		// check comes after recording, so the event that crosses the mark is still kept.
		if ( Time.time > 3600 )
		{
			Logger.Log( "First-time user has exceeded the one-hour mark! Turning off first-time tracking!", 2, LogTag.Default );
			// Saving AfterFirstPlay ends first-play tracking in later runs as well. Clearing
			// Globals.FirstPlay stops StartLevelSession from adding begin events in this run.
			SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player").GetSaveLoadField("AfterFirstPlay").Boolean = true;
			Globals.FirstPlay = false;
		}
	}

	public static void ProcessFirstLaunchDate ( DateTime firstLaunchDate )
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryFirstLaunchDateEvent(firstLaunchDate));
	}

	public static void ProcessRewardTrackAssigned ( int rewardTrack )
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryRewardTrackEvent(rewardTrack));
	}

	public static void ProcessDevBuild ()
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryDevBuildEvent(Debug.isDebugBuild));
	}

	public static void ProcessAllowNotifications ( string token )
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryAllowNotificationsEvent(token));
	}

	public static void ProcessNotificationOpened ( string message, bool remote )
	{
		if ( !Active )
		{
			return;
		}

		AddTelemetryEvent(new TelemetryNotificationOpenedEvent(message, remote));
	}

	static void AddTelemetryEvent ( TelemetryEvent t )
	{
		// A category missing from the enum-filled dictionary gets a list on first use instead of
		// throwing.
		if ( !mEvents.ContainsKey(t.TelemetryCategory) )
		{
			mEvents.Add(t.TelemetryCategory, new List<TelemetryEvent>());
		}

		mEvents[t.TelemetryCategory].Add(t);
	}

	// Send Events
	public static void SendEvents ()
	{
		// When offline, the lists are kept and the whole set is written to disk. Nothing is
		// cleared, so each offline call rewrites the file with everything gathered so far.
		if ( !NetworkInterface.GetIsNetworkAvailable() )
		{
			SaveEvents();
			return;
		}

		GAHandle.SendEvents();
		FBHandle.SendEvents();

		// Lists are cleared only after both handles' SendEvents calls return. The file is deleted
		// because its contents were loaded into these lists at startup, or written from them
		// later, and are cleared along with them.
		foreach ( var key in mEvents.Keys )
		{
			mEvents[key].Clear();
		}
		if ( File.Exists(PATH + FILE_NAME) )
		{
			File.Delete(PATH + FILE_NAME);
		}
	}

	// The events not yet sent wait in PATH while there is no network, and go with the next events sent, in this run or the next.
	static void SaveEvents ()
	{
		try
		{
			// FileMode.Create truncates an existing file, so the file always mirrors the full
			// in-memory set, including events reloaded from it, and no event is stored twice.
			Directory.CreateDirectory(PATH);
			BinaryFormatter bf = new BinaryFormatter();
			using (FileStream file = new FileStream(PATH + FILE_NAME, FileMode.Create))
				bf.Serialize(file, mEvents);
		}
		catch ( Exception e )
		{
			Logger.Log("Telemetry save failure: " + e.Message, 2, LogTag.Default);
		}
	}

	static void LoadEvents ()
	{
		if ( !File.Exists(PATH + FILE_NAME) )
		{
			return;
		}

		try
		{
			BinaryFormatter bf = new BinaryFormatter();
			using (FileStream file = new FileStream(PATH + FILE_NAME, FileMode.Open))
			{
				// Saved events are appended to the lists Initialize just created, keeping their
				// categories. A read or cast failure is only logged, and startup carries on.
				var saved = (Dictionary<TelemetryType,List<TelemetryEvent>>) bf.Deserialize(file);
				foreach ( var key in saved.Keys )
				{
					mEvents[key].AddRange(saved[key]);
				}
			}
		}
		catch ( Exception e )
		{
			Logger.Log("Telemetry load failure: " + e.Message, 2, LogTag.Default);
		}
	}
}

/*******************
  * Helper classes
 * *****************/
// App Session Class
public class GameSession
{
	public string DeviceModel;
	public string OS;
	public DateTime LaunchTime;

	public GameSession ()
	{
	}

	/// <summary>
	/// The constructor leaves these fields at their defaults; only this call stamps the UTC launch
	/// time and the device and OS reported by SystemInfo.
	/// </summary>
	public void Initialize ()
	{
		LaunchTime = DateTime.UtcNow;
		DeviceModel = SystemInfo.deviceModel;
		OS = SystemInfo.operatingSystem;
	}
}

// Level Session Class
public class PlaySession
{
	public GameSession GameRef;
	public int SessionID;
	public long LevelID;

	/// <summary>
	/// Seconds since the game started (Time.time) when Initialize ran, not a wall-clock time.
	/// </summary>
	public float StartTime;

	int IdCount;
	public PlaySession ()
	{

	}
	public void Initialize ( GameSession game, int id, long level )
	{
		SessionID = id;
		LevelID = level;
		StartTime = Time.time;
		GameRef = game;
	}

	/// <summary>
	/// The counter belongs to each session and starts at zero, so successive calls return 1, 2, 3
	/// and so on.
	/// </summary>
	public int GetID ()
	{
		IdCount++;
		return IdCount;
	}
}
