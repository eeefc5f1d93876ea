/*
 * Turns the telemetry events collected in TelemetryManager's lists into Facebook app events.
 * SendEvents walks the categories in a fixed order, and each helper loops over its own list. Every
 * entry is cast to the expected event subtype, its fields are put into the shared mParameters
 * dictionary, and one named event is logged through FB.LogAppEvent. Level results add one booster
 * event per power-up used. Purchase, spend and gain events also pass a value to sum with their
 * parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Facebook.Unity;
using GameAnalyticsSDK;

public class RedFacebookAnalyticsHandle : TelemetrySystemInterface
{
	//-----------------------------------------------
	// Private Variables
	//-----------------------------------------------
	Dictionary<string, int> mEventTally = null;
	/// <summary>
	/// Reused for every event; each helper clears it before adding keys, because Dictionary.Add
	/// throws on a key that is already present.
	/// </summary>
	Dictionary<string, object> mParameters = new Dictionary<string, object>();

	//-----------------------------------------------
	// Public Functions
	//-----------------------------------------------
	public override void SendEvents()
	{
		// The categories are logged in this order; each helper reads its own TelemetryManager list
		// and shares only mParameters with the others.
		SendRMTEvents();
		SendSocialEvents();
		SendLevelFailEvents();
		SendLevelWinEvents();
		SendSpendCreditEvents();
		SendGainedCreditEvents();
		SendGainedRewardEvents();
		SendBrowseStoreEvents();
		SendBrowseGemItemEvents();
		SendFirstTimeEvents();
		SendRewardTrackEvents();
		SendDevBuildEvents();
		SendNotificationEvents();
	}

	//-----------------------------------------------
	// Private Functions
	//-----------------------------------------------
	private string FormatDateString( DateTime datetime )
	{
		// The quoted hyphens are literal, so the result is a four-digit year, two-digit month and
		// two-digit day joined by hyphens, whatever the culture's date separator.
		return datetime.ToString( "yyyy'-'MM'-'dd" );
	}
	void SendFirstTimeEvents()
	{
		// Logs one first_use_funnel event per first-play entry, then one first_launch event per
		// recorded launch date.
		List<TelemetryEvent> firstPlays = TelemetryManager.FirstPlayEvents;
		for( int i=0; i<firstPlays.Count; i++ )
		{
			mParameters.Clear();
			// The as cast yields null for an entry of another type, and the next line would then
			// throw, so each list must hold only its matching subtype; the same holds in every
			// helper below.
			TelemetryFirstPlayEvent playEvent = firstPlays[i] as TelemetryFirstPlayEvent;
			mParameters.Add( "event", playEvent.Description );
			FB.LogAppEvent("first_use_funnel", null, mParameters);
		}
		
		List<TelemetryEvent> dateTimes = TelemetryManager.FirstLaunchDateEvents;
		for( int i=0; i<dateTimes.Count; i++ )
		{
			mParameters.Clear();
			TelemetryFirstLaunchDateEvent firstDateTime = dateTimes[i] as TelemetryFirstLaunchDateEvent;
			mParameters.Add( "first_launch_date", FormatDateString(firstDateTime.FirstLaunchDate) );
			FB.LogAppEvent("first_launch", null, mParameters);
		}
	}
	void SendRewardTrackEvents()
	{
		List<TelemetryEvent> rewardTracks = TelemetryManager.RewardTrackEvents;
		for( int i=0; i<rewardTracks.Count; i++ )
		{
			mParameters.Clear();
			TelemetryRewardTrackEvent trackEvent = rewardTracks[i] as TelemetryRewardTrackEvent;
			// D2 pads to at least two digits, so track 3 is sent as 03 and track 12 as 12.
			mParameters.Add( "reward_track", trackEvent.RewardTrack.ToString("D2") );
			FB.LogAppEvent("reward_track_assigned", null, mParameters);
		}
	}
	void SendSocialEvents()
	{
		//Social Login
		List<TelemetryEvent> loginEvents = TelemetryManager.SocialLoginEvents;
		for( int i = 0; i < loginEvents.Count; i++ )
		{
			mParameters.Clear();
			TelemetrySocialLoginEvent eventdata = loginEvents[i] as TelemetrySocialLoginEvent;

			mParameters.Add( "social_platform", eventdata.Platform.ToString() );
			mParameters.Add( "success", eventdata.Success );
			mParameters.Add( "path", eventdata.Path );

			int friendsCount = 0;
			// The friend count is read only for Facebook logins; any other platform reports 0.
			if( eventdata.Platform == SocialPlatform.Facebook )
			{
				friendsCount = FacebookManager.Instance.FriendsCount;
			}
			mParameters.Add( "friend_count", friendsCount );

			string friendsCountBin = string.Empty;
			// Buckets the count into a few ranges, for example 4 goes to 4-5, 7 to 6-9 and 12 to
			// 10+.
			if( friendsCount == 0 ) friendsCountBin = "0";
			else if( friendsCount == 1 ) friendsCountBin = "1";
			else if( friendsCount <= 3 ) friendsCountBin = "2-3";
			else if( friendsCount <= 5 ) friendsCountBin = "4-5";
			else if( friendsCount <= 9 ) friendsCountBin = "6-9";
			else friendsCountBin = "10+";

			mParameters.Add( "friend_count_bin", friendsCountBin );

			FB.LogAppEvent("social_login", null, mParameters);
		}
		
		//Social Share
		List<TelemetryEvent> shareEvents = TelemetryManager.ShareQuoteEvents;
		for( int i = 0; i < shareEvents.Count; i++ )
		{
			mParameters.Clear();
			TelemetryShareQuoteEvent eventdata = shareEvents[i] as TelemetryShareQuoteEvent;

			// Share fields are forwarded as they are, with only the platform converted to text.
			mParameters.Add( "social_platform", eventdata.Platform.ToString() );
			mParameters.Add( "social_activity", eventdata.SocialActivity );
			mParameters.Add( "level_id", eventdata.LevelID );
			mParameters.Add( "level_name", eventdata.LevelName );
			mParameters.Add( "theme", eventdata.ThemeName );
			mParameters.Add( "quote_id", eventdata.QuoteID );
			mParameters.Add( "quote_text", eventdata.QuoteText );
			mParameters.Add( "total_share_count", eventdata.TotalShareCount );
			mParameters.Add( "source", eventdata.Source );

			FB.LogAppEvent("share_quote", null, mParameters);
		}
		
		//Quote Browse
		List<TelemetryEvent> quoteFavEvents = TelemetryManager.FavoriteQuoteEvents;
		for( int i = 0; i < quoteFavEvents.Count; i++ )
		{
			mParameters.Clear();
			TelemetryFavoriteQuoteEvent eventdata = quoteFavEvents[i] as TelemetryFavoriteQuoteEvent;

			mParameters.Add( "quote_id", eventdata.QuoteId );
			mParameters.Add( "quote_text", eventdata.QuoteText );
			mParameters.Add( "favorited", eventdata.Favorited );

			FB.LogAppEvent("favorited_quote", null, mParameters);
		}

		// Each entry yields one view_quote_browser event with an empty parameter set, so only the
		// number of entries is reported.
		List<TelemetryEvent> quoteViewEvents = TelemetryManager.ViewQuoteBrowserEvents;
		for( int i = 0; i < quoteViewEvents.Count; i++ )
		{
			mParameters.Clear();

			FB.LogAppEvent("view_quote_browser", null, mParameters);
		}
	}
	void SendMoves()
	{
		List<TelemetryEvent> moveEvents = TelemetryManager.MoveEvents;
		for( int i = 0; i < moveEvents.Count; i++ )
		{
			mParameters.Clear();
			TelemetryMoveEvent eventdata = moveEvents[i] as TelemetryMoveEvent;
			mParameters.Add( "moveDuringCascade", eventdata.DuringCascade );
			mParameters.Add( "validMove", eventdata.MoveData.ValidMove );

			FB.LogAppEvent("fb_mobile_gameMove", null, mParameters);
		}
	}
	void SendRMTEvents()
	{
		List<TelemetryEvent> rmtEvents = TelemetryManager.RMTEvents;
		for( int i = 0; i < rmtEvents.Count; i++ )
		{
			mParameters.Clear();
			TelemetryRMTEvent eventdata = rmtEvents[i] as TelemetryRMTEvent;

			// The cost is stored in US pennies, so 499 becomes 4.99. The invariant culture keeps a
			// dot as the decimal separator in the string on any device locale.
			float price = eventdata.USPenniesCost / 100.0f;
			mParameters.Add( "price", price.ToString(System.Globalization.CultureInfo.InvariantCulture) );
			mParameters.Add( "identity", eventdata.Item.UniqueName );
			mParameters.Add( "path", eventdata.Path.ToString() );
			mParameters.Add( "level_name", eventdata.LevelName );
			// Lifetime spend is divided the same way but added as a float rather than as a string.
			mParameters.Add( "lifetime_spent", eventdata.LifeTimeSpent/100.0f );
			mParameters.Add( "lifetime_purchase_count", eventdata.LifeTimePurchaseCount );
			mParameters.Add( "purchase_tier", eventdata.PurchaseTier );
			mParameters.Add( "purchase_date", FormatDateString(eventdata.PurchaseDate) );
			mParameters.Add( "days_since_first_launch", eventdata.DaysSinceFirstLaunch );

			// The dollar price is also passed as the event's value to sum.
			FB.LogAppEvent("rmt_event", price, mParameters);
		}
	}
	void SendSpendCreditEvents()
	{
		List<TelemetryEvent> gemEvents = TelemetryManager.GemEvents;
		for( int i = 0; i < gemEvents.Count; i++ )
		{
			TelemetrySpendGemEvent gemEvent = gemEvents[i] as TelemetrySpendGemEvent;
			
			mParameters.Clear();
			mParameters.Add( "content_type", gemEvent.Item.UniqueName );
			mParameters.Add( "cost", gemEvent.GemCost );
			mParameters.Add( "how_I_got_here", gemEvent.Path.ToString() );
			mParameters.Add( "level_name", gemEvent.LevelName );
			
			// The gem cost doubles as the event's value to sum.
			FB.LogAppEvent("spend_currency_event", gemEvent.GemCost, mParameters);
		}
	}
	void SendGainedCreditEvents()
	{
		List<TelemetryEvent> gemEvents = TelemetryManager.GainedGemEvents;
		for( int i = 0; i < gemEvents.Count; i++ )
		{
			TelemetryGainedGemEvent gemEvent = gemEvents[i] as TelemetryGainedGemEvent;

			mParameters.Clear();
			string source = "Unknown";
			// Purchased is checked first. Any other non-zero source counts as Rewarded, and a zero
			// source stays Unknown.
			if( gemEvent.Source == ItemSource.Purchased ) source = "Purchased";
			else if( gemEvent.Source != 0 ) source = "Rewarded";
			
			mParameters.Add( "source", source );
			mParameters.Add( "amount", gemEvent.GemAmount );
			
			// The gained amount is passed as the value to sum.
			FB.LogAppEvent("gained_currency_event", gemEvent.GemAmount, mParameters);
		}
	}
	void SendGainedRewardEvents()
	{
		List<TelemetryEvent> rewardEvents = TelemetryManager.GainedRewardEvents;
		for( int i = 0; i < rewardEvents.Count; i++ )
		{
			TelemetryGainedRewardEvent rewardEvent = rewardEvents[i] as TelemetryGainedRewardEvent;
			mParameters.Clear();
			// The reward id and source are sent as text through ToString.
			mParameters.Add( "reward_id", rewardEvent.RewardID.ToString() );
			mParameters.Add( "reward_amount", rewardEvent.RewardAmount );
			mParameters.Add( "source", rewardEvent.Source.ToString() );
			mParameters.Add( "source_details", rewardEvent.SourceDetails );
			
			FB.LogAppEvent("gained_reward_event", null, mParameters);
		}
	}
	void SendBrowseStoreEvents()
	{
		List<TelemetryEvent> gemStoreEvents = TelemetryManager.BrowseGemStoreEvents;
		for( int i = 0; i < gemStoreEvents.Count; i++ )
		{
			TelemetryBrowseStoreEvent storeEvent = gemStoreEvents[i] as TelemetryBrowseStoreEvent;
			
			mParameters.Clear();
			mParameters.Add( "purchase_path", storeEvent.Path.ToString() );
			mParameters.Add( "browse_time", storeEvent.TimeSpent.ToString() );
			mParameters.Add( "gems_after_exiting", storeEvent.ResultingGems );
			mParameters.Add( "purchase_success", storeEvent.PurchaseSuccess );
			// GemItem is read only when the purchase succeeded, and TargetItem only when it is
			// non-null; otherwise the value none is sent.
			mParameters.Add( "gem_item_name", storeEvent.PurchaseSuccess ? storeEvent.GemItem.UniqueName : "none" );
			mParameters.Add( "target_item_name", storeEvent.TargetItem != null ? storeEvent.TargetItem.UniqueName : "none" );
			
			FB.LogAppEvent("browse_gemStore_event", null, mParameters);
		}
	}
	void SendBrowseGemItemEvents()
	{
		List<TelemetryEvent> gemItemEvents = TelemetryManager.BrowseGemItemEvents;
		for( int i = 0; i < gemItemEvents.Count; i++ )
		{
			TelemetryBrowseGemItemEvent itemEvent = gemItemEvents[i] as TelemetryBrowseGemItemEvent;
			
			mParameters.Clear();
			mParameters.Add( "purchase_path", itemEvent.Path.ToString() );
			mParameters.Add( "gems_after_exiting", itemEvent.ResultingGems );
			mParameters.Add( "purchase_success", itemEvent.PurchaseSuccess );
			mParameters.Add( "gem_item_name", itemEvent.PurchaseSuccess ? itemEvent.GemItem.UniqueName : "none" );
			mParameters.Add( "target_item_name", itemEvent.TargetItem != null ? itemEvent.TargetItem.UniqueName : "none" );
			
			FB.LogAppEvent("browse_gemItem_event", null, mParameters);
		}
	}

	int BinTime(float time)
	{
		// Rounds up to a multiple of ten: 23.4 gives ceil(2.34) = 3, then 30; exactly 20 stays 20,
		// and 0 stays 0.
		return (int)Math.Ceiling(time / 10.0f) * 10;
	}

	void SendLevelFailEvents()
	{
		List<TelemetryEvent> levelFailEvents = TelemetryManager.LevelFails;
		for( int i = 0; i < levelFailEvents.Count; i++ )
		{
			TelemetryLevelFailEvent failEvent = levelFailEvents[i] as TelemetryLevelFailEvent;
			mParameters.Clear();
			// The level_number key carries LevelName, and the win events use it the same way.
			mParameters.Add( "level_number", failEvent.LevelName );
			mParameters.Add( "level_id", failEvent.LevelID );
			mParameters.Add( "fail_type", failEvent.Fail.ToString() );
			// Lists are reported only by their counts here; the power-up entries get their own
			// events below.
			mParameters.Add( "letters_remaining", failEvent.LettersRemaining.Count );
			mParameters.Add( "score", failEvent.Score );
			mParameters.Add( "play_time", failEvent.PlayTime );
			mParameters.Add( "play_time_bin", BinTime(failEvent.PlayTime) );
			mParameters.Add( "solve_time", failEvent.SolveTime );
			mParameters.Add( "solve_time_bin", BinTime(failEvent.SolveTime) );
			mParameters.Add( "powerups_used", failEvent.PowerUpsUsed.Count );
			mParameters.Add( "already_beat", failEvent.AlreadyBeat );
			mParameters.Add( "level_continues", failEvent.LevelContinues );
			mParameters.Add( "solve_continues", failEvent.SolveContinues );
			
			FB.LogAppEvent("level_fail_event", null, mParameters);
			
			// After the level event, each power-up used yields its own booster_use_event that
			// repeats the level fields with level_success false. The dictionary is cleared first,
			// so level-only keys such as score are not carried into it.
			for( int p = 0; p < failEvent.PowerUpsUsed.Count; p++ )
			{
				TelemetryPowerUpEvent powerEvent = failEvent.PowerUpsUsed[p] as TelemetryPowerUpEvent;
				mParameters.Clear();
				mParameters.Add( "booster_used", powerEvent.Type );
				mParameters.Add( "level_number", failEvent.LevelName );
				mParameters.Add( "level_id", failEvent.LevelID );
				mParameters.Add( "fail_type", failEvent.Fail.ToString() );
				mParameters.Add( "level_success", false );
				mParameters.Add( "already_beat", failEvent.AlreadyBeat );
				
				FB.LogAppEvent("booster_use_event", null, mParameters);
			}
		}
	}
	void SendLevelWinEvents()
	{
		List<TelemetryEvent> levelWins = TelemetryManager.LevelWins;
		for( int i = 0; i < levelWins.Count; i++ )
		{
			TelemetryLevelSuccessEvent winEvent = levelWins[i] as TelemetryLevelSuccessEvent;
			mParameters.Clear();
			mParameters.Add( "level_number", winEvent.LevelName );
			mParameters.Add( "level_id", winEvent.LevelID );
			mParameters.Add( "score", winEvent.Score );
			mParameters.Add( "star_count", winEvent.StarCount );
			mParameters.Add( "moves_left", winEvent.RemainingMoves );
			mParameters.Add( "play_time", winEvent.PlayTime );
			mParameters.Add( "play_time_bin", BinTime(winEvent.PlayTime) );
			mParameters.Add( "solve_time", winEvent.SolveTime );
			mParameters.Add( "solve_time_bin", BinTime(winEvent.SolveTime) );
			mParameters.Add( "powerups_used", winEvent.PowerUpsUsed.Count );
			mParameters.Add( "already_beat", winEvent.AlreadyBeat );
			// Attempts appears only on wins, as previous_attempts.
			mParameters.Add( "previous_attempts", winEvent.Attempts );
			mParameters.Add( "level_continues", winEvent.LevelContinues );
			mParameters.Add( "solve_continues", winEvent.SolveContinues );

			FB.LogAppEvent("level_win_event", null, mParameters);

			// Win booster events carry moves_left and level_success true in place of the fail
			// booster's fail_type.
			for( int p = 0; p < winEvent.PowerUpsUsed.Count; p++ )
			{
				TelemetryPowerUpEvent powerEvent = winEvent.PowerUpsUsed[p] as TelemetryPowerUpEvent;
				mParameters.Clear();
				mParameters.Add( "booster_used", powerEvent.Type );
				mParameters.Add( "level_number", winEvent.LevelName );
				mParameters.Add( "level_id", winEvent.LevelID );
				mParameters.Add( "moves_left", winEvent.RemainingMoves );
				mParameters.Add( "level_success", true );
				mParameters.Add( "already_beat", winEvent.AlreadyBeat );
				
				FB.LogAppEvent("booster_use_event", null, mParameters);
			}

		}
	}
	void SendDevBuildEvents()
	{
		// One dev_build_event per entry, carrying only the IsDevBuild flag.
		List<TelemetryEvent> devBuildEvents = TelemetryManager.DevBuildEvents;
		for( int i = 0; i < devBuildEvents.Count; i++ )
		{
			mParameters.Clear();
			TelemetryDevBuildEvent devEvent = devBuildEvents[i] as TelemetryDevBuildEvent;
			mParameters.Add( "dev_build", devEvent.IsDevBuild );
			FB.LogAppEvent("dev_build_event", null, mParameters);
		}
	}

	void SendNotificationEvents()
	{
		// Logs one allow_notifications_event with its token per entry, then one
		// notification_opened_event per opened notification with Remote sent as text.
		List<TelemetryEvent> allowEvents = TelemetryManager.AllowNotificationsEvents;
		for( int i = 0; i < allowEvents.Count; i++ )
		{
			mParameters.Clear();
			TelemetryAllowNotificationsEvent allowEvent = allowEvents[i] as TelemetryAllowNotificationsEvent;
			mParameters.Add( "token", allowEvent.Token );
			FB.LogAppEvent("allow_notifications_event", null, mParameters);
		}
		
		List<TelemetryEvent> openedEvents = TelemetryManager.NotificationOpenedEvents;
		for( int i = 0; i < openedEvents.Count; i++ )
		{
			mParameters.Clear();
			TelemetryNotificationOpenedEvent openEvent = openedEvents[i] as TelemetryNotificationOpenedEvent;
			mParameters.Add( "message", openEvent.Message );
			mParameters.Add( "remote", openEvent.Remote.ToString() );
			FB.LogAppEvent("notification_opened_event", null, mParameters);
		}
	}
}
