using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Leaderboard;

/// <summary>
/// Object that sets up the Game and kicks everything off.
/// </summary>
public class GameControl : MonoBehaviour
{
	public int LogLevel;							// What log level should we use for the game.
	public string EnvironmentOverride;				// Which environment should we use for this build
	public string MapOverride;						// The map for this build - will not affect stable build but should affect dev, etc.
	public int TargetFrameRate;					// For mobile devices we must cap the frame rate to around 30fps, upping to 60 on PC
	
	private bool mInitialized;					// Whether the game is initialized or not.
	private bool mCoreInitialized;				// Whether the platform core is initialized.
	
	private static GameControl _instance;		// The singleton instance of the game control.
	
	private List<StateMachine> stateMachines = new List<StateMachine>();	// The state machines updated by this object.
	
	/// <summary>
	/// The current game time.
	/// </summary>
	public float Time
	{
		get
		{
			// Seconds since startup at the start of this frame, scaled by Time.timeScale.
			return UnityEngine.Time.time;
		}
	}
	
	#region Singleton methods
	/// <summary>
	/// The singleton Game Control Object itself.
	/// </summary>
	public static GameControl Instance
	{
		get
		{
			// Lazy lookup for callers that run before Awake. It returns null when no object named
			// "Main" exists, and the lookup is tried again on the next access.
			if (_instance == null)
			{
				if (GameObject.Find("Main") != null)
				{
					_instance = GameObject.Find("Main").GetComponent<GameControl>();
				}
			}
			
			return _instance;
		}
	}
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// The first instance to wake wins. Later instances keep running but never replace the
		// singleton.
		if (_instance == null)
		{
			_instance = this;
		}
	}
	#endregion
	
	#region Unity methods
	
	/// <summary>
	/// When the Game Object is activated we set the frame rate and start the game.
	/// </summary>
	private void Start()
	{
		// Set this once to the frame rate.
		Application.targetFrameRate = TargetFrameRate;
		
		// Start game.
		StartCoroutine(StartGame());
	}
	
	/// <summary>
	/// Update loop.  This provides us a single hook to do all updating in a clear and consistent manner.
	/// </summary>
	private void Update()
	{
		for (int i = 0; i < stateMachines.Count; i++)
		{
			stateMachines[i].Update();
		}
		
		// Only true when PlatformCore.InitializeCore succeeded in Init, so a failed core start is
		// never updated.
		if (mCoreInitialized)
		{
			PlatformCore.UpdateCore();
		}
		
		// Call the Thread manager update.
		ThreadManager.Instance.Update();
		
		// Call the server manager update
		ServerManager.Instance.Update();
		
		// Ping the job queue after the server manager update.
		JobQueue.Instance.Update();

		// Stop here if the game is not initialized.
		if (!Game.Instance.Initialized)
		{
			// Everything above this return runs every frame even while loading, so the job queue
			// keeps pumping the background jobs queued in Parse. Everything below waits until the
			// game reports itself initialized.
			return;
		}
		
		// Update the particle manager
		ParticleSystemManager.Instance.Update();
	
		// Call the game update.
		Game.Instance.Update();

		// Update the save manager.
		SaveLoadManager.Instance.Update();

		// Update MusicManager.
		MusicManager.Instance.Update();

		// Let NotificationManager update.
		NotificationManager.Instance.Update();

		// Update the Wait class.  This is after the game update.
		Wait.Update();
	}
	
	/// <summary>
	/// Lates the update, ala Update but after Update().  For anything dependent on the Camera or Render series.
	/// </summary>
	private void LateUpdate()
	{
		for (int i = 0; i < stateMachines.Count; i++)
		{
			stateMachines[i].LateUpdate();
		}
	}
	
	/// <summary>
	/// Unity may call this zero or several times per frame, so state machines get fixed steps
	/// independent of Update.
	/// </summary>
	private void FixedUpdate()
	{
		for (int i = 0; i < stateMachines.Count; i++)
		{
			stateMachines[i].FixedUpdate();
		}
	}
	
	/// <summary>
	/// When the object is destroyed we shut everything down to ensure we clean up nicely.
	/// </summary>
	private void OnDestroy()
	{
		// Called whether or not the core initialized successfully.
		PlatformCore.ShutdownCore();
		JobQueue.Instance.Shutdown();
		
		// Ensure any left over threads are exterminated.
		ThreadManager.Instance.KillAllThreads();
	}
	
	/// <summary>
	/// Called when the application is quitting.
	/// </summary>
	private void OnApplicationQuit()
	{
		// Skipped when quitting during loading, so the leaderboard is only saved once it has been
		// through the full startup.
		if (mInitialized)
		{
			// Call the game class.
			Game.Instance.OnApplicationQuit();
			
			// Save the leaderboard
			LeaderboardManager.Save();
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (mInitialized)
		{
			Game.Instance.OnApplicationPause(pauseStatus);
		}

		// Let the Facebook manager know about the pause state.
		FacebookManager.Instance.OnApplicationPause(pauseStatus);
	}
		
	/// <summary>
	/// Initializes the managers needed for the intro screen and shows it.
	/// </summary>
	private IntroScreenController InitializeIntroScreen()
	{			
		// Initialize the Scene Manager bit, this way things will be ready to go.
		SceneManager.Instance.Initialize();
		
		// Initialize the CameraManager.
		CameraManager.Instance.Initialize();
		
		// Show the intro screen dialog.
		return DialogManager.Instance.Show<IntroScreenController>("IntroScreenDialog");
	}
	#endregion
	
	#region Loading Methods
	/// <summary>
	/// Starts the game.
	/// </summary>
	private IEnumerator StartGame()
	{
		IntroScreenController loadingScreen = InitializeIntroScreen();

		// Gives the intro screen one frame to draw before any loading work starts.
		yield return null; //to allow placeholder text in intro screen to load
									 
		loadingScreen.SetText("Getting things setup");
		yield return Init(loadingScreen);

		loadingScreen.SetText("Pre-load data");
		yield return Parse(loadingScreen);

		loadingScreen.SetText("Game initializing");
		yield return Game.Instance.Init(loadingScreen);

		loadingScreen.SetText("Game loading");
		yield return Game.Instance.Parse(loadingScreen);

		loadingScreen.SetText("Game setup");
		yield return Game.Instance.Setup(loadingScreen);

        loadingScreen.SetText("Downloading Assets");
        yield return Game.Instance.DownloadSetup(loadingScreen);

		loadingScreen.SetText("Finished Initializing");
		Game.Instance.FinishInitialization(loadingScreen);
		loadingScreen.SetText(null);

		// Set after FinishInitialization but before AfterSetup, so quit and pause are forwarded to
		// the game from this point on, even while AfterSetup is still running.
		mInitialized = true;
					
		yield return Game.Instance.AfterSetup();
	}
	
	/// <summary>
	/// Initializes the game
	/// </summary>
	/// <remarks>Note that even though we Init everything else before we cannot use any managers
	/// as we haven't loaded any data yet!.</remarks>
	private IEnumerator Init(IntroScreenController i_loading)
	{
		i_loading.Progress(0.0f);
		// Init Logger
		Logger.Initialize(LogLevel, LogTag.Default);
		
		// Init Core and JobQueue
		mCoreInitialized = PlatformCore.InitializeCore();
		// Each step yields a frame so the intro screen can redraw its progress. Init covers 0.0 to
		// 0.09 and Parse carries on from 0.1 to 0.14.
		yield return null;
		i_loading.Progress(0.01f);
		
		// Init SignalHandler.
		Signal.Initialize();
		yield return null;
		i_loading.Progress(0.02f);
		
		// Init SaveLoad Manager
		SaveLoadManager.Instance.Initialize();
		yield return null;
		i_loading.Progress(0.03f);
		
		// Init the Job queue, this is used for all kinds of threading purposes.
		JobQueue.Instance.Initialize();
		yield return null;
		i_loading.Progress(0.04f);

		// Init Notification Manager
		NotificationManager.Instance.Initialize();
		yield return null;
		i_loading.Progress(0.05f);
		
		// Initialize the Data Manager
		DataManager.Instance.Init();
		
		// Initialize the Facebook Manager: its saved data (in the Data Manager's folder), then the SDK, whose answer reads that data
		FacebookManager.Instance.Parse();
		FacebookManager.Instance.Initialize();
		yield return null;
		i_loading.Progress(0.06f);
		
		// Init GameUtils
		GameUtils.Initialize();
		yield return null;
		i_loading.Progress(0.07f);
		
		// Init Particle Manager, Resource Manager
		ParticleSystemManager.Instance.Initialize();
		ResourceManager.Instance.Initialize();
		yield return null;
		i_loading.Progress(0.08f);
		
		// Init Telemetry Manager and Music Manager.
		TelemetryManager.Initialize();
		MusicManager.Instance.Initialize();
		yield return null;
		i_loading.Progress(0.09f);
		
		// Init Tunabale Manager, etc.
		TuningManager.Instance.Initialize();
		SpineAnimManager.Instance.Initialize();		
		InputManager.Instance.Initialize();
		
		// Initialize the Wait class.
		Wait.Initialize();
	}

	/// <summary>
	/// Parses any initial data that doesn't rely on parsing tuning data.
	/// </summary>
	private IEnumerator Parse(IntroScreenController i_loading)
	{	
		// Collects garbage left from initialization before the heavier parsing starts.
		System.GC.Collect();
		
		// Yield for a frame.
		yield return null;
		i_loading.Progress(0.1f);

		// Parse the save data in a background thread.
		JobQueue.Instance.AddBackgroundJob(new DelegateJob( () => { SaveLoadManager.Instance.Parse(); }));
		
		// Yield for a frame.
		yield return null;
		i_loading.Progress(0.12f);
		
		// Yield for a frame.
		yield return null;
		i_loading.Progress(0.14f);
		
		// Parse the Leaderboard data in a background thread.
		JobQueue.Instance.AddBackgroundJob(new DelegateJob( () => { LeaderboardManager.Load(); }));
	}
	#endregion Loading Methods
	
	#region Unity Wrappers For External
	/// <summary>
	/// Call this to register a method with the Unity Game Object for state machine purposes.
	/// </summary>
	/// <param name="sm">The state machine to register with Unity.</param>
	public void RegisterStateMachine(StateMachine sm)
	{
		// No duplicate check. A state machine added twice is updated twice per frame.
		stateMachines.Add(sm);
	}
	
	/// <summary>
	/// Call this to remove a method with the Unity Game Object for state machine purposes.
	/// </summary>
	/// <param name="sm">The state machine to remove with Unity.</param>
	public void RemoveStateMachine(StateMachine sm)
	{
		// Removes only the first matching entry and does nothing if the state machine is not
		// registered.
		stateMachines.Remove(sm);
	}
	
	/// <summary>
	/// Pauses the game. A wrapper around OnApplicationPause.
	/// </summary>
	/// <param name="pause">true, if the game is to be paused, false if we unpause.</param>
	public void PauseApplication(bool pause)
	{
		// Same path as a real pause, so it is only forwarded to the game once it is initialized.
		OnApplicationPause(pause);
	}
	#endregion
}
