/*
 * Sends one session's telemetry to GameAnalytics. SendEvents runs moves, matches, guesses, the
 * level end and purchases in that order. Moves and matches are turned into colon-separated design
 * event names and tallied, so each distinct name is sent once with its count as the value.
 * Guesses, the level result and purchases are sent with one call per event. The tally dictionary
 * is rebuilt at the start of each tallied pass and cleared after it is sent.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using GameAnalyticsSDK;

public class RedGameAnalyticsHandle : TelemetrySystemInterface
{
	// Private Variables
	Dictionary<string, int> mEventTally = null;

	//-------------------------------
	// Public Functions
	//-------------------------------
	public override void SendEvents()
	{
		SendMoves();
		SendMatches();
		SendGuesses();
		SendLevelEnd();
		SendRMTEvents();
		SendSocialEvents();
	}

	//-------------------------------
	// Private Functions
	//-------------------------------
	void CreateDesignTally()
	{
		// Replaces any existing tally with an empty one.
		mEventTally = new Dictionary<string, int>();
	}
	void TallyDesignEvent( string s )
	{
		// Builds the tally on first use if no pass has created it yet.
		if( mEventTally == null ) { CreateDesignTally(); }
		
		if( !mEventTally.ContainsKey(s) )
		{
			mEventTally.Add( s, 1 );
		}
		else
		{
			mEventTally[s]++;
		}
	}
	/// <summary>
	/// Sends each distinct name once with its count as the value, then empties the tally. It needs
	/// mEventTally to exist, which SendMoves and SendMatches ensure by creating it first.
	/// </summary>
	void SendDesignTally()
	{
		foreach( string key in mEventTally.Keys )
		{
			GameAnalytics.NewDesignEvent( key, mEventTally[key] );
		}
		mEventTally.Clear();
	}
	void SendSocialEvents()
	{
	}
	void SendMoves()
	{
		List<TelemetryEvent> moveEvents = TelemetryManager.MoveEvents;
		CreateDesignTally();
		
		for( int i=0; i<moveEvents.Count; i++ )
		{
			string eventStr = string.Empty;
			
			TelemetryMoveEvent moveEvent = moveEvents[i] as TelemetryMoveEvent;
			
			Move data = moveEvent.MoveData;
			
			//Color tiles
			if( Game.Instance.Tiles.IsColor(data.SelectedTile) &&
			   Game.Instance.Tiles.IsColor(data.TargetTile) )
			{
				eventStr = @"Move:";
				eventStr += moveEvent.DuringCascade ? @"MidCascade:" : @"BoardSettled:";
				eventStr += data.ValidMove ? @"Valid" : @"Invalid";
				eventStr += @":Normal";
			}
			//Special color tile
			else if( Game.Instance.Tiles.IsSpecial(data.SelectedTile) ^
			        Game.Instance.Tiles.IsSpecial(data.TargetTile) )
			{
				eventStr = @"Move:";
				eventStr += moveEvent.DuringCascade ? @"MidCascade:" : @"BoardSettled:";
				eventStr += data.ValidMove ? @"Valid" : @"Invalid";
				eventStr += @":SpecialNormal";
			}
			//Both special tiles
			else if( Game.Instance.Tiles.IsSpecial(data.SelectedTile) &&
			        Game.Instance.Tiles.IsSpecial(data.TargetTile) )
			{
				eventStr = @"Move:";
				eventStr += moveEvent.DuringCascade ? @"MidCascade:" : @"BoardSettled:";
				eventStr += data.ValidMove ? @"Valid" : @"Invalid";
				eventStr += @":Combo";
			}
			else
			{
				eventStr = @"error";
			}
			
			TallyDesignEvent(eventStr);
		}
		SendDesignTally();
	}
	void SendMatches()
	{
		List<TelemetryEvent> matchEvents = TelemetryManager.MatchEvents;
		CreateDesignTally();
		
		for( int i=0; i<matchEvents.Count; i++ )
		{
			TelemetryMatchEvent matchEvent = matchEvents[i] as TelemetryMatchEvent;
			MatchGroup matchData = matchEvent.MatchData;
			
			string eventStr = string.Empty;
			if( matchData.PlayerMatch )
			{
				eventStr = @"Match:PlayerMade:" + matchData.Indices.Count.ToString() + @"Tiles";
			}
			else
			{
				eventStr = @"Match:Cascade:" + matchData.Indices.Count.ToString() + @"Tiles";
			}
			
			// Expects one award per started group of five tiles. 7 tiles need 7/5 + 1 = 2 awards,
			// so a match with only one award is tagged MissedReward, while 10 tiles need exactly
			// 2.
			if( matchData.Indices.Count/5 + (matchData.Indices.Count%5 > 0 ? 1 : 0) > matchData.Awards.Count )
			{
				eventStr += @":MissedReward";
			}
			else
			{
				eventStr += @":MaxReward";
			}
			TallyDesignEvent(eventStr);
		}
		
		SendDesignTally();
	}
	void SendGuesses()
	{
		List<TelemetryEvent> guessEvents = TelemetryManager.GuessEvents;
		
		for( int i=0; i<guessEvents.Count; i++ )
		{
			TelemetryGuessEvent guessEvent = guessEvents[i] as TelemetryGuessEvent;
			
			// The event value is the integer value of Letter, and the name embeds the level id,
			// for example Guess:Correct:Level12.
			float amount = (int)guessEvent.Letter;
			long levelID = guessEvent.LevelID;
			
			bool correct = guessEvent.Correct;
			
			string eventStr = @"Guess:";
			
			eventStr += correct ? @"Correct" : @"Incorrect";
			eventStr += ":Level" + levelID.ToString();
			
			GameAnalytics.NewDesignEvent(eventStr, amount);
		}
	}
	void SendPowerups()
	{
		Dictionary<PowerUpType, int> data = new Dictionary<PowerUpType, int>();
		IEnumerable<PowerUpType> types = Utils.GetEnumValues<PowerUpType>();
		foreach( PowerUpType type in types )
		{
			data.Add( type, 0 );
		}
		for( int i = 0; i < TelemetryManager.PowerupEvents.Count; i++ )
		{
			TelemetryPowerUpEvent powerUpEvent = TelemetryManager.PowerupEvents[i] as TelemetryPowerUpEvent;
			data[powerUpEvent.Type]++;
		}
		foreach( PowerUpType type in data.Keys )
		{
			if( data[type] > 0 )
			{
				GameAnalytics.NewResourceEvent( GAResourceFlowType.Sink, "PowerUpUse", (int)data[type], type.ToString(), type.ToString() );
			}
		}
	}
	void SendLevelEnd()
	{
		// Exactly one win or fail must be recorded; with none or with several, nothing at all is
		// sent.
		if( TelemetryManager.LevelFails.Count + TelemetryManager.LevelWins.Count != 1 )
		{
			Logger.Log( "Telemetry Error! More than one level ending was recorded for a single session!" );
			return;
		}

		bool won = false;
		float time = 0.0f;
		long levelID = 0;
		float tilesCleared = 0;

		// Because the combined count is exactly one, only one of these two blocks runs, and that
		// block supplies won, levelID, time and tilesCleared for the design events at the end.
		if( TelemetryManager.LevelWins.Count == 1 )
		{
			TelemetryLevelSuccessEvent winEvent = TelemetryManager.LevelWins[0] as TelemetryLevelSuccessEvent;
			string powerups = TelemetryManager.PowerupEvents.Count > 0 ? "UsedPowerups" : "NoPowerups";
			GameAnalytics.NewProgressionEvent( GAProgressionStatus.Complete, winEvent.LevelName, powerups, winEvent.StarCount.ToString(), winEvent.RemainingMoves );
			won = true;
			levelID = winEvent.LevelID;
			time = winEvent.PlayTime;
			// The level score is what gets reported as tilesCleared.
			tilesCleared = winEvent.Score;

		}

		if( TelemetryManager.LevelFails.Count == 1 )
		{
			TelemetryLevelFailEvent failEvent = TelemetryManager.LevelFails[0] as TelemetryLevelFailEvent;
			string powerups = TelemetryManager.PowerupEvents.Count > 0 ? "UsedPowerups" : "NoPowerups";
			GameAnalytics.NewProgressionEvent( GAProgressionStatus.Fail, failEvent.LevelName, failEvent.Fail.ToString(), powerups, failEvent.LettersRemaining.Count );
			won = false;
			levelID = failEvent.LevelID;
			time = failEvent.PlayTime;
			tilesCleared = failEvent.Score;
		}

		GameAnalytics.NewDesignEvent( "LevelTime:" + (won?"Won:":"Lost:") + levelID.ToString(), time );
		GameAnalytics.NewDesignEvent( @"TilesCleared(StarDustCount):" + (won?@"Won:":@"Lost:") + levelID.ToString(), tilesCleared );
	}

	void SendRMTEvents()
	{
		for( int i = 0; i < TelemetryManager.RMTEvents.Count; i++ )
		{
			TelemetryRMTEvent rmtEvent = TelemetryManager.RMTEvents[i] as TelemetryRMTEvent;
			
			// GameAnalytics receives the raw penny amount, while the design name shows dollars
			// with two decimals, so 499 pennies gives RMTEvent:<path>:USDSpent_4.99.
			GameAnalytics.NewBusinessEvent("USD", rmtEvent.USPenniesCost, "GemPack", rmtEvent.Item.UniqueName, rmtEvent.Path.ToString() );

			string eventDesign = "RMTEvent:" + rmtEvent.Path.ToString();
			eventDesign += ":USDSpent_" + (rmtEvent.USPenniesCost/100.0f).ToString("F2");
			
			GameAnalytics.NewDesignEvent( eventDesign );
		}
	}
}
