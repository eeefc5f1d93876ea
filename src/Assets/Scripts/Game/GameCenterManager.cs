/*
 * A lazily created singleton that wraps Unity's Social API and makes Google Play Games the active
 * platform the first time it is used. Authenticate leads through callbacks to a fixed chain: login
 * state and ID are set, achievement descriptions load, then progress loads, then a login
 * achievement may be unlocked. Every unlock, increment, decrement, update and report method first
 * requires mIsLoggedIn and a tracked ID, updates the local AchievementTracker, and only then
 * reports to the platform. Locally, progress is held as a fraction from 0 to 1, while the Social
 * calls take percentages from 0 to 100.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

/// <summary>
/// GameCenter interface manager - Simplifies primary calls
/// </summary>
public class GameCenterManager
{
	//--------------------------------------------------------
	#region Properties
	public string ID
	{
		// Null until a successful authentication callback copies the local user's id.
		get { return mAccountID; }
	}

	public bool IsLoggedIn
	{
		get { return mIsLoggedIn; }
	}
	
	/// <summary>
	/// Created on first access. The constructor activates Play Games, so this first access is also
	/// what makes Play Games the Social platform.
	/// </summary>
	public static GameCenterManager Instance
	{
		get
		{
		    if (_instance == null)
		    {
		        _instance = new GameCenterManager();
		    }
		    return _instance;
		}
	}
	#endregion //Properties
	
	//--------------------------------------------------------
	#region Public Methods
	public void OnApplicationPause(bool i_pause)
	{
	}

	public void Authenticate()
	{
		// ConfirmAuthenticate ignores the bool it receives and checks
		// Social.localUser.authenticated instead.
		Social.localUser.Authenticate( ConfirmAuthenticate );
	}

	public void ResetAchievements()
	{
		// The progress kept here is what is reported: it starts again from nothing
		mTracker = new AchievementTracker();
		// The confirmation runs at once with true, so the log always reports success; no platform
		// request is made.
		ConfirmResetAllAchievements( true );
	}

	public void LoadFriends()
	{
		Social.localUser.LoadFriends( ConfirmLoadFriends );
	}

	public void UnlockAchievement( string i_achievementID )
	{
		if( mIsLoggedIn == false )
		{
			Debug.LogWarning( "Unable to unlock achievement, not logged in -- " + i_achievementID );
			return;
		}

		// IDs that are not tracked, or are already complete, are passed over silently. A repeated
		// unlock therefore reports nothing.
		if( mTracker.Contains( i_achievementID ) )
		{
			if( mTracker.AchievementComplete( i_achievementID ) == false )
			{
				Debug.Log(" ---- Unlocking achievement: " + i_achievementID);
				mTracker.Unlock( i_achievementID );

				// Reports the absolute value 100 percent rather than a step count.
				Social.ReportProgress( i_achievementID, 100.0, ConfirmReportProgress );
			}
		}
	}

	public void IncrementAndReportProgress( string i_achievementID )
	{
		//-- Not logged into GC
		if( mIsLoggedIn == false )
		{
			Logger.Log( "Unable to increment since not logged in: " + i_achievementID, 1, LogTag.Data );
			return;
		}

		// Completed achievements also fall through to the else branch, even though that message
		// speaks only of a missing ID.
		if( mTracker.Contains( i_achievementID ) && mTracker.AchievementComplete( i_achievementID ) == false )
		{
			mTracker.IncrementAchievement( i_achievementID );

			Logger.Log("----- Increment Achievement " + i_achievementID + " to Progress: " + mTracker.Progress(i_achievementID) * 100f, 1, LogTag.Data );

			// This cast throws InvalidCastException unless Social.Active is the PlayGamesPlatform
			// that the constructor activated.
			GooglePlayGames.PlayGamesPlatform gpgPlatform = (GooglePlayGames.PlayGamesPlatform)Social.Active;
			// Play Games receives a step of 1 here, not a percentage.
			gpgPlatform.IncrementAchievement(i_achievementID, 1, ConfirmReportProgress);
		}
		else
		{
			Logger.Log( "Achievements does not contain " + i_achievementID, 2, LogTag.Data );
		}
	}

	public void DecrementAndReportProgress( string i_achievementID )
	{
		if( mIsLoggedIn == false )
		{
			return;
		}

		// Unlike increment, there is no completion check, so a completed achievement can be
		// stepped back.
		if( mTracker.Contains( i_achievementID ) )
		{
			mTracker.DecrementAchievement( i_achievementID );

			Logger.Log( "Achievement " + i_achievementID + " Progress: " + mTracker.Progress( i_achievementID ) * 100f, 1, LogTag.Default );

			// Reports the absolute percentage, for example a fraction of 0.4 is sent as 40.
			Social.ReportProgress( i_achievementID, mTracker.Progress( i_achievementID ) * 100f, ConfirmReportProgress );
		}
		else
		{
			Logger.Log( "Achievements does not contain " + i_achievementID, 1, LogTag.Default );
		}
	}

	/// <summary>
	/// For achievements that track multiple events such as friends invited or butterflies collected
	/// </summary>
	public void UpdateAndReportProgress( string i_achievementID, int i_amount )
	{
		if( mIsLoggedIn == false )
		{
			Debug.LogWarning( "Unable to update and report, not logged in -- " + i_achievementID + " Amount: " + i_amount );
			return;
		}

		if( mTracker.Contains( i_achievementID ) )
		{
			// The tracker applies i_amount, and the platform is then told to add i_amount steps.
			// The platform therefore receives a delta, not a total.
			mTracker.UpdateAchievement( i_achievementID, i_amount );

			// This log shows the tracker's fraction without scaling it to a percentage.
			Debug.Log( "----- Update Achievement " + i_achievementID + " to Progress: " + mTracker.Progress( i_achievementID ) );

			GooglePlayGames.PlayGamesPlatform gpgPlatform = (GooglePlayGames.PlayGamesPlatform)Social.Active;
			gpgPlatform.IncrementAchievement(i_achievementID, i_amount, ConfirmReportProgress);
		}
		else
		{
			Debug.LogWarning( "Achievements does not contain " + i_achievementID );
		}
	}

	public void ReportProgress( string i_achievementId, double i_progress )
	{
		if( mIsLoggedIn == false )
		{
			return;
		}
		
		Logger.Log( "---- Reporting achievement progress: " + i_achievementId + " : " + i_progress, 1, LogTag.Default );
		
		if( mTracker.Contains( i_achievementId ) && mTracker.AchievementComplete( i_achievementId ) == false )
		{
			// i_progress adds percentage points to the stored progress. For example, a stored 0.25
			// plus 30 gives 55, which is stored as 0.55 and reported as 55.
			float prog = mTracker.Progress( i_achievementId ) * 100f + ( ( float )i_progress );
			
			// Clamps overshoot. For example, a stored 0.9 plus 20 gives 110, which becomes 100 and
			// is stored as 1.0.
			if( prog > 100f )
			{
				prog = 100f;
			}
			
			mTracker.Progress( i_achievementId, prog * 0.01f );
			
			Social.ReportProgress( i_achievementId, prog, ConfirmReportProgress );
		}
		else
		{
			Logger.Log( "Achievements does not contain " + i_achievementId, 1, LogTag.Default );
		}
	}

	/// <summary>
	/// Load achievements description - gets the achievements description for the current logged in account
	/// </summary>
	public void LoadAchievementsDescriptions()
	{
		Logger.Log( "Load Achievements", 1, LogTag.Default );

		Social.LoadAchievementDescriptions( ConfirmLoadAchievementsDescriptions );
	}

	public void LoadAchievementsProgress()
	{
		// Only a warning: the load below still runs when logged out.
		if( IsLoggedIn == false )
		{
			Debug.LogWarning( "Not logged in, cannot get achievements progress" );
		}

		Social.LoadAchievements( ConfirmLoadAchievenmentsProgress );
	}
	
	public void ShowAchievementsUIDefault()
	{
		if (IsLoggedIn == false)
		{
			Debug.LogWarning("Not logged in, cannot show achievements");
			return;
		}

		Social.ShowAchievementsUI();
	}
    
    public void ShowLeaderboardUIDefault()
    {
        // Unlike the achievements UI, this is called with no login check.
        Social.ShowLeaderboardUI();
    }
	#endregion //Public Methods
	
	//--------------------------------------------------------
	#region Private Members
	
	//-- Properties
	private static GameCenterManager _instance;
	/// <summary>
	/// Local progress per achievement ID, held as a fraction. Progress(id) reads the value and
	/// Progress(id, value) writes it.
	/// </summary>
	private AchievementTracker mTracker;
	private string mAccountID;
	private bool mIsLoggedIn;
	
	//-- Methods
	private GameCenterManager()
	{
		mTracker = new AchievementTracker();

		//setup of play games services API
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.
			Builder().EnableSavedGames().Build();
		// InitializeInstance has to come before Activate. After Activate, Social.* calls go to
		// Play Games, which is what the casts above depend on.
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.PlayGamesPlatform.Activate();
	}

	private void ConfirmAuthenticate( bool i_result )
	{
		//-- Success
		if( Social.localUser.authenticated == true )
		{
			mAccountID = Social.localUser.id;
			mIsLoggedIn = true;

			Logger.Log( "GC authenticate complete -- ID: " + mAccountID, 1, LogTag.Server);

			// Starts the load chain: descriptions, then progress in their callback, then the login
			// achievement.
			LoadAchievementsDescriptions();
			LoadFriends();
		}
		else
		{
			mIsLoggedIn = false;
			Debug.LogWarning( "GC authenticate failure" );
		}
	}

	private void ConfirmResetAllAchievements( bool i_result )
	{
		if( i_result == true )
		{
			Debug.Log( "Reset all achievements" );
		}
		else
		{
			Debug.Log( "Failed to reset all achievements" );
		}
	}

	private void ConfirmLoadFriends( bool i_result )
	{
		if( i_result == true )
		{
			Logger.Log( "GC load friends complete", 1, LogTag.Default );
		}
		else
		{
			Logger.Log( "GC load friends failure", 2, LogTag.Default );
		}
	}

	private void ConfirmReportProgress( bool i_result )
	{
		if( i_result == true )
		{
			Debug.Log( "GC report progress complete" );
		}
		else
		{
			Debug.LogWarning( "GC report progress failure" );
		}
	}

	private void ConfirmLoadAchievementsDescriptions( IAchievementDescription[] i_achievements )
	{
		string work = "---- Achievement Descriptions length: " + i_achievements.Length + " ----\n";

		if( i_achievements.Length > 0 )
		{
			foreach( IAchievementDescription ach in i_achievements )
			{
				// Only descriptions for IDs the tracker already knows are copied into it.
				if( mTracker.Contains( ach.id ) )
				{
					mTracker.Descriptions( ach.id, ach.achievedDescription, ach.unachievedDescription );
				}

				work = work + ( "\t---- " + ach.id + " : " + ach.title + "\n" +
					"Unachieved: " + ach.unachievedDescription + "\n" +
					"Achieved: " + ach.achievedDescription + "\t----\n" );

			}
		}

		// Progress is loaded only after descriptions have arrived, whether or not any were
		// returned.
		LoadAchievementsProgress();
	}
	
	private void ConfirmLoadAchievenmentsProgress( IAchievement[] i_achievements )
	{			
		string work = "---- Achievements progress length: " + i_achievements.Length + " ----\n";
		
		if( i_achievements.Length > 0 )
		{
			foreach( IAchievement ach in i_achievements )
			{
				if( mTracker.Contains( ach.id ) )
				{
					// percentCompleted is 0 to 100, so for example 50 becomes 0.5.
					float progress = ( ( float )ach.percentCompleted ) * 0.01f;
					
					// A server value of zero never overwrites local progress. Anything counted
					// locally before this load is kept.
					if( progress > 0 )
					{
						mTracker.Progress( ach.id, progress );

						work = work + ( "\n\t\t---- Updating achievement " + ach.id + " to Progress: " + progress + "\n" );

					}
				}
				
				work = work + ( "\tID: " + ach.id + "\t%:" + ach.percentCompleted + "\tC:" + ach.completed + "\n" );
			}
		}
		
		// Runs after progress is loaded, so an already completed login achievement is recognised
		// and UnlockAchievement does nothing.
		if (FacebookManager.Instance.IsLoggedIn)
		{
			UnlockAchievement("YOUR_LOGIN_ACHIEVEMENT_ID");
		}
	}
	#endregion //Private Members
}
