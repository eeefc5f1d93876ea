using UnityEngine;
using System;
using System.Collections.Generic;
using TriggerActions;

public struct Line
{
    public Line(Vector3 s, Vector3 e)
    {
        this.Start = s;
        this.End = e;
    }

    /// <summary>
    /// Midpoint of the two ends.
    /// </summary>
    public Vector3 Center { get { return Vector3.Lerp(Start, End, 0.5f); } }
    public float Angle
    {
        get
        {
            // Horizontal wins whenever the x ends differ by more than 0.1. Right-to-left reads as
            // 180 and left-to-right as 0. Otherwise a start more than 0.1 above the end in y gives
            // 270. Everything else, including a zero-length line, gives 90.
            if (Start.x - End.x > 0.1f) return 180;
            if (Start.x - End.x < -0.1f) return 0;
            if (Start.y - End.y > 0.1f) return 270;
            return 90;
        }
    }
    public Vector3 Start;
    public Vector3 End;
}

public class Globals
{
	public const int kSaveDataVersion = 3;				// Save data version. Important to update when save data changes, because data on device is used
														// And a new app download does not remove save data.
	public const int MainVersion = 1;					// Version here only used for marketing stuff, this does not control save data version
	public const int SubVersion = 14;
    public const int RateVersion = 1001;
	
    public const string UnassignedTag = "u";

	/// <summary>
	/// The environment variable, when set, replaces the fallback host.
	/// </summary>
	public static string URL = Environment.GetEnvironmentVariable("GAME_CDN_URL") ?? "https://cdn.example/";	
	/// <summary>
	/// Built once during static initialisation, so assigning URL later leaves AssetURL unchanged.
	/// </summary>
	public static string AssetURL = (URL + "android_");
	
	
	// Cached here for convenience
	public static string EnvironmentOverride;
	public static string MapOverride;
	public static bool UseMapOverride 				= false;
	public static bool UseEnvironmentOverride 		= false;

	public static string DefaultEnvironment 		= "GrassEnvironment";
	public static string DefaultMap 				= "MountainLake";

	public static DateTime ServerLoginTime;			// To determine when next person meter will happen if no retention
	public static bool HasServerTime                = false;

    // The tag passed to us by the referal link
    public static string TrackingTag = string.Empty;
	
	public static int LastChapterEditorChapter 		= 0;

// Constants (regarding continues, lives)
	public static int ContinueCost
{
	get { return 9; }
}

    // Cost of continue when solving, not to be confused with 9 move continue
	public static int SolveContinueCost 
	{
	    get { 
	        return 25;
	} 
	}

    // Moves added per continue
public static int ContinueMoves
{
	get { return 5; }
}

    public static int ContinueTime
    {
        get { return 30; } // 30 seconds
    }


    /// <summary>
    /// The loaded tuning value wins, and 30 is used only while no tuning is available.
    /// </summary>
    public static int MinutesToGainLife
    {
        get
        {
            if( Game.Tuning != null )
            {
                return Game.Instance.Tuning.Lives.MinutesToGainLife;
            }

            return 30;
        }
    }

    /// <summary>
    /// The loaded tuning value wins, and 10 is used only while no tuning is available.
    /// </summary>
    public static int MinMinutesForGainLifeNotification
    {
        get
        {
            if( Game.Tuning != null )
            {
                return Game.Instance.Tuning.Lives.MinMinutesForGainLifeNotification;
            }

            return 10;
        }
    }

    /// <summary>
    /// True if this is our first time playing, and we should
    /// treat play specially
    /// </summary>
    /// <returns></returns>
    public static bool FirstPlay 
    {
        get;
        set;
    }


    public static bool QuickPlay
    {
        get
        {
            return Game.Instance.AutoPlayEngaged;
        }
    }

    /// <summary>
    /// Returns the suffix that's used on normal level tiles.
    /// </summary>
    /// <returns></returns>
    public static string NormalTileSuffix
    {
        get { return "_Normal"; }
    }

    private static bool mDebugTiles = false;
    /// <summary>
    /// This is a debug tool that adds a transparent box onto the center of each tile to see exact
    /// bounds of the shape.
    /// </summary>
    /// <param name="value"></param>
    public static bool DebugTiles 
    { 
        get { return mDebugTiles; } 
        // The grid scale switches before the pooled tiles are updated. Null tiles are logged and
        // skipped only when enabling. When disabling, each tile's indicator component is
        // destroyed.
        set 
        { 
            mDebugTiles = value;
            Game.Instance.SetInnerGridScale(mDebugTiles);
            var tiles = ResourceManager.Instance.GetAllPooledObjects("GameTile");

            for( int i = 0; i < tiles.Count; ++i )
            {
                if( mDebugTiles )
                {

                    if( tiles[i] == null )
                    {
                        Logger.Log( "Error! Pool is not returning the proper list of pooled tiles!", Severity.Error );
                        continue;
                    }
                    
                    tiles[i].AddComponent<TileLockIndicator>();
                }
                else
                {
                    var indicator = tiles[i].GetComponent<TileLockIndicator>();
                    UnityEngine.Object.Destroy( indicator );
                }
            }
        } 
    }
	
	// Update inf lives box on lives screen if true, needed for it to update when new server time comes back
	public static bool UpdateInfLivesTime 			= false;		
    
    /// <summary>
    /// One day, given as days, hours, minutes and seconds.
    /// </summary>
    public static TimeSpan TimeBetweenComeBackNotifications
    {
        get
        {
            return new TimeSpan( 1, 0, 0, 0);
        }
    }

	public static bool UnsavedLevelEdits 			= false;
    
    /// <summary>
    /// These shortcuts read the current level on every access, so they throw if there is no game
    /// instance or no current level.
    /// </summary>
    public static Grid Grid
    {
        get { return Game.Instance.CurrentLevel.Board.Grid; }
    }

    public static Layout Board
    {
        get { return Game.Instance.CurrentLevel.Board; }
    }

    public static Level Level
    {
        get { return Game.Instance.CurrentLevel; }
    }

    public static Phrase Quote
    {
        get { return Game.Instance.CurrentLevel.Quote; }
    }

    public static Game Game
    {
        get { return Game.Instance; }
    }

    public static ActionManager TileActions
    {
        get { return Game.Instance.TileActions; }
    }

    public static string BuildType
    {
        get { return "Normal"; }
    }
	
	// If we have downloaded the retention bundle yet or not during this session, checked in stores when download is finished
	public static bool DownloadedRetentionAssets = false;

    public static string LargeImageName;
    public static string SmallImageName;

}

[Serializable]
public class LikesData : DataFile
{
    public Dictionary<string, int> Likes;
}
