/*
 * Central game singleton that loads all game data behind a loading bar, runs the active level and
 * routes play between the world map and levels. The Init, Parse and Setup coroutines fill the data
 * holders and create the managers, and AfterSetup and FinishInitialization complete startup; most
 * getters dereference objects created there. Levels start, restart and complete through named
 * action groups on LevelTransitionActions, and Update drives the running Level each frame. Map
 * travel goes through ManageWorldMap and the scene-load callbacks, which consume a pending
 * mDestination. The static sync helpers merge server score tables keyed by 1-based level position
 * and by "pie:slice" into local save data, and collect what the server lacks.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Text;
using UnityEngine;
using System.IO;
using Facebook.Unity;

/// <summary>
/// Lazily created singleton that owns the loaded data, the per-level timers and the active Level.
/// mLevel, mLevelIndex and CurrentArea are shared by the start, restart, map and sync paths below,
/// so changing one of them affects all of those paths.
/// </summary>
public class Game
{
    /// <summary>
    /// Index into LevelsList of the level last started through StartLevel; -1 means none, which
    /// makes LastLevel fall back to scanning save scores. RestartLevel reloads whatever level this
    /// index points at.
    /// </summary>
    private int mLevelIndex = -1;

    // Holds the current Level (game logic encapsulated in this object)
    private Level mLevel;
    public Level CurrentLevel
    {
        get 
        {   
            if( mLevel == null )
            {
                return null;
            }
            else
            {
                return mLevel;
            }
        }
        set { mLevel = value; }
    }

    // Singleton
    private static Game _instance;

    // All the data for the game all in one object
    private LevelsData mLevels;
    /// <summary>
    /// Exposes mLevels directly, so it stays null until the levels job in Parse and CheckLevelsData
    /// have run.
    /// </summary>
    public LevelsData FullLevelsData{get{return mLevels;}}
    /// <summary>
    /// With no levels data loaded, LevelsList and the other list getters below return a new empty
    /// list that is not stored anywhere, so anything added to it is dropped; LevelCount therefore
    /// reads 0 before loading.
    /// </summary>
    public List<LevelData> LevelsList{get { return ( mLevels != null ? mLevels.LevelsList : new List<LevelData>()); }}
    public List<long> LevelSequence{ get
        {
            return ( mLevels != null ? mLevels.LevelSequence : new List<long>() );
        } 
        // The setter writes through mLevels without a null check, so it may only be used once
        // level data exists.
        set { mLevels.LevelSequence = value; }
    }

    /// <summary>
    /// Chapters come from the ProgressManager, so this list is only usable after Init has created
    /// mProgress; CurrentArea is an index into it.
    /// </summary>
    public List<Chapter> ChapterList
    {
        get
        {
            return Progress.Chapters;
        }
    }

    private ContentData mContent;
    /// <summary>
    /// Areas live in the levels data, while Packs and EventPacks live in the content data read
    /// later in Parse; each setter writes through its source object and so needs that object
    /// loaded.
    /// </summary>
    public List<AreaData> Areas { get { return (mLevels != null ? mLevels.AreasList : new List<AreaData>()); } set { mLevels.AreasList = value; } }
    public List<PackGroupData> Packs { get { return (mContent != null ? mContent.PackGroups : new List<PackGroupData>()); } private set { mContent.PackGroups = value; } }
    public List<EventPackData> EventPacks { get { return (mContent != null ? mContent.EventPacks : new List<EventPackData>()); } private set { mContent.EventPacks = value; } }
    /// <summary>
    /// Reset to a new empty list at the end of Init.
    /// </summary>
    public List<long> UnassignedList { get; set; }
    private TilesReference mTiles;
    private NotificationsData mNotifs;
    private PowerUpManager mPowerUps;
    private HintManager mHint;
    private ProgressManager mProgress;
    private RateAppManager mRateApp;
    private RetentionManager mRetention;

    private RewardsData mRewards;

    private PhrasesData mPhrases;
    private LikesData mLikes;

    /// <summary>
    /// Background scene name for the current chapter; Setup sets it to chapter 0's scene and
    /// StartLevelInitSequence replaces it with the scene of the level's chapter before loading.
    /// </summary>
    private string mScene;

    /// <summary>
    /// Grows with frame time during play and is pulled back by one second each time it reaches 1.0,
    /// so it stays between 0 and just over 1.
    /// </summary>
    private float secondTicker = 0.0f;
    /// <summary>
    /// Seconds of play since the level began; StartLevel, StartNewLevel, RestartLevel and
    /// ResetGameTime set it back to 0, and Update only advances it in the Playing or Selecting
    /// states.
    /// </summary>
    private float mGameTime = 0;
    /// <summary>
    /// Accumulates whenever the level reports Solving, whatever its state; nothing here resets it.
    /// </summary>
    private float mSolveTime = 0;
    /// <summary>
    /// Snapshot of GameTime taken when a level finishes initializing and each time the board
    /// settles.
    /// </summary>
    private float mLastMoveTime = 0;
    private bool mVirusTileDestroyed = false;
    /// <summary>
    /// Parent for registered removeable objects; created on demand by AddRemoveableObject and
    /// destroyed with its children by RemoveAllGameobjects.
    /// </summary>
    private GameObject mParentRemoveableObjects = null;
    private BaseTitleController mTitleScreen;
    /// <summary>
    /// Index into LevelsList stored by TransitionToLevel for the screen transition to read later;
    /// mLevelToView is stored the same way by PreviewLevel.
    /// </summary>
    private int mLevelToLoad;
    private int mLevelToView;

    private int mArea = 0;
    /// <summary>
    /// Chapter shown when the map was last entered; HandleFailedMapLoad falls back to this
    /// chapter's scene if the requested one cannot load.
    /// </summary>
    private int mLastChapterIndex = 0;
    /// <summary>
    /// Created in InitializeStates; CurrentState reports Intro while it is still null.
    /// </summary>
    private StateMachine mState;

    private bool mInitialized = false;

    /// <summary>
    /// Pending map target read by HandleSuccessMapLoad: a level id, a pie and slice, or a percent,
    /// where null or Current means the player's current marker. Every successful map load clears
    /// it.
    /// </summary>
    public MapTransitionDestination mDestination;
    /// <summary>
    /// Marks that mDestination was built from a pie and slice, so a slice of 0 still routes to
    /// AnimateToSlice.
    /// </summary>
    private bool mDestinationIsSlice = false;

    public float FPS;
    /// <summary>
    /// TileActions and LevelTransitionActions are components added in InitActionManagers during
    /// Init; the level start, restart and completion sequences are all built as groups on
    /// LevelTransitionActions.
    /// </summary>
    public ActionManager TileActions;
    public ActionManager LevelTransitionActions;
    public TutorialManager Tutorials;
    public GameObject SolveQuoteEffect;
    public TuningData Tuning;
    public int MenuMusicID;
    public int MenuAmbienceID;

    /// <summary>
    /// Objects registered through AddRemoveableObject, kept without duplicates.
    /// </summary>
    private List<GameObject> mRemoveableGameObjects = new List<GameObject>();
    /// <summary>
    /// -1 means the theme has not yet been read from save data; the MusicTheme getter fills it on
    /// first use.
    /// </summary>
    private int mMusicTheme = -1;
    private Stack<string> mLevelMusicStack = new Stack<string>();
    public Dictionary<MatchType, float> BaseMatchValues = new Dictionary<MatchType, float>();
    private Dictionary<long, int> mLevelOrderNumbers = new Dictionary<long, int>();

    public bool DeepPlayData{ get; set; }
    // Properties -----------------------------------------------

    public int RewardTrackCount { get { return mRewards.Tracks.Count; } }

    public GameObject ParentRemoveableObjects { get { return mParentRemoveableObjects; } }
    public NotificationsData Notifications { get { return mNotifs; } }
    public PowerUpManager PowerUps
    {
        get { return mPowerUps; }
    }
    public HintManager MovesManager
    {
        get { return mHint; }
    }

    public ProgressManager Progress{get{return mProgress;}}
    public RateAppManager RateApp { get { return mRateApp; } }
    public RetentionManager Retention { get { return mRetention; } }

    public int LevelCount { get { return LevelsList.Count; } }
    /// <summary>
    /// Reports "Stopped" when there is no level, otherwise the level's own state string, the same
    /// strings Update compares against.
    /// </summary>
    public string LevelState { get { return ( mLevel == null ? "Stopped" : mLevel.LevelState ); }  }
    public string Scene { get { return mScene; } }
    /// <summary>
    /// Set once in Setup from the camera size and tuning. InnerGridDimensions scales it by
    /// InnerGridScale, for example a 6 by 6 grid with scale 0.9 gives 5.4 by 5.4.
    /// </summary>
    public Vector2 GridDimensions { get; private set; }
    public Vector2 InnerGridDimensions { get { return GridDimensions * InnerGridScale; } }
    public float InnerGridScale { get; private set; }
    public float GameTime { get { return mGameTime; } }
    public float SolveTime { get { return mSolveTime; } }
    public float LastMoveTime { get { return mLastMoveTime; } }

    public TilesReference Tiles { get { return mTiles; } }

    public PhrasesData Phrases { get { return mPhrases; } }
    public LikesData Likes { get { return mLikes; } }

    public AutoPlayerManager AutoPlay { get; set; }

    /// <summary>
    /// Checks AutoPlayerManager.Initialized first so AutoPlayerManager.Instance is never read
    /// before that manager is set up; it reads false until then.
    /// </summary>
    public bool AutoPlayEngaged
    {
        get 
        {
            if( !AutoPlayerManager.Initialized )
            {
                return false;
            }

            return AutoPlayerManager.Instance.AutoPlayerEngaged;
        }
    }

    public int LevelToLoad { get { return mLevelToLoad; } }
    public int LevelToView { get{ return mLevelToView; } }

    /// <summary>
    /// Stored inside the levels data, so both accessors need mLevels loaded.
    /// </summary>
    public int LastChapter { get { return mLevels.LastAreaIndex; } set { mLevels.LastAreaIndex = value; } }
    /// <summary>
    /// Values outside 0 to ChapterList.Count-1 are ignored and leave the previous area in place;
    /// with 4 chapters, setting 4 or -1 changes nothing.
    /// </summary>
    public int CurrentArea { get { return mArea; } set
        {
            if( value >= 0 && value < ChapterList.Count )
            {
                mArea = value;
            }

        } 
    }

    /// <summary>
    /// False from HandleMove until PriorityHandleBoardSettled; while false, Update skips hint
    /// updates and BoardSettled reports false.
    /// </summary>
    private bool mTilesSettled = true;
    public bool BoardSettled { get { return mTilesSettled; } }

    /// <summary>
    /// Running total per tile type, added to by CollectTile; a type gets an entry at 0 the first
    /// time it is collected.
    /// </summary>
    private Dictionary<GameTileType, int> CollectedTiles = new Dictionary<GameTileType, int>();

    /// <summary>
    /// True only after FinishInitialization has registered the move and four-finger listeners.
    /// </summary>
    public bool Initialized { get { return mInitialized; } }

    public bool VirusTileDestroyed { get { return mVirusTileDestroyed; } }

    public int LevelsDataListIndex { get { return mLevelIndex; } set{mLevelIndex = value;} }

    public AutoPlayerHistoryData AutoPlayHistory { get; set; }

    /// <summary>
    /// With a level started this session, this is that level's ID. Otherwise it scans the current
    /// chapter's save scores: if marker levels score 500, 300 and 0, the second level is the last
    /// completed, GetNextLevelIndexFromCurrentArea finds the next level marker after it, and that
    /// marker's Id is returned. -1 means nothing in this chapter has a score.
    /// </summary>
    public long LastLevel
    {
        get
        {
            if( mLevelIndex >= 0 )
            {
                return Game.Instance.GetLevelDataFromUnorderedList(mLevelIndex).ID;
            }
            else
            {
                // We may have backed onto the map from the last level completion, so look for the last id...
                long s_lastID = GetLastCompletedLevelID();

                // -1 goes back to callers unchanged; PlayNextLevel then finds it in no marker of
                // the chapter unless a marker carries that id, and starts the chapter's first
                // level marker.
                if( s_lastID == -1 )
                {
                    // We never completed a level?? Just return that id... the status is responsible for sorting out the level load instead of the map...
                    return s_lastID;
                }
                else
                {
                    // We got a valid level ID, so look it up and get the next level index...
                    int nextLevelIndex = Game.Instance.GetNextLevelIndexFromCurrentArea( s_lastID );

                    // Now that we have the next index, let's use it to get the next level id...
                    long nextLevelID = Instance.ChapterList[Instance.CurrentArea].Markers[nextLevelIndex].Id;

                    return nextLevelID;
                }
            }
        }
    }

    /// <summary>
    /// Parses the state machine's current state name into GameState with Utils.ParseEnum, so the
    /// names created in InitializeStates must match GameState members. Before InitializeStates has
    /// run it reports Intro.
    /// </summary>
    public GameState CurrentState
    {
        get
        {
            if( mState == null )
            {
                return GameState.Intro;
            }
            else
            {
                return Utils.ParseEnum<GameState>(mState.CurrentState, true);
            }
        }
    }

    public MapManager CurrentMapManager { get; set; }

    /// <summary>
    /// Reads the "MusicTheme" field of the "Sound" save record once and caches it in mMusicTheme.
    /// The setter updates the cache, writes the same field and requests a save, so later reads come
    /// from the cache and not from the file.
    /// </summary>
    public int MusicTheme
    {
        get
        {
            if( mMusicTheme < 0 )
            {
                SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();

                // Get Meta
                SaveLoadManager.SaveLoadRecord soundVersion = file.GetSaveLoadRecord("Sound", true);
                SaveLoadManager.SaveLoadField theme = soundVersion.GetSaveLoadField( "MusicTheme", true );
                mMusicTheme = theme.Integer;
            }
            return mMusicTheme;
        }
        set
        {
            mMusicTheme = value;

            SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();

            // Get Meta
            SaveLoadManager.SaveLoadRecord soundVersion = file.GetSaveLoadRecord("Sound", true);
            SaveLoadManager.SaveLoadField theme = soundVersion.GetSaveLoadField( "MusicTheme", true );
            theme.Integer = mMusicTheme;
            SaveLoadManager.Instance.RequestSave();
        }
    }

    /// <summary>
    /// Gets the singleton game instance.
    /// </summary>
    public static Game Instance
    {
        get
        {
            // Created on first access. The static sync helpers and many instance methods reach
            // state through Instance, so they all share this one object.
            if (_instance == null)
            {
                _instance = new Game();
            }
            return _instance;
        }
    }
    // Methods  --------------------------------------------------

    public void Update()
    {
        // Only update while we are playing
        if( mLevel != null )
        {
            // Per-frame tick that does nothing without a level. Solve time grows whenever the
            // level is solving, but level updates, game time and the second ticker only advance in
            // the Playing or Selecting states.
            if( mLevel.Solving )
            {
                mSolveTime += Time.deltaTime;
            }

            if( mLevel.LevelState == "Playing" || mLevel.LevelState == "Selecting" )
            {
                mLevel.Update();
                mGameTime += Time.deltaTime;

                secondTicker += Time.deltaTime;
                if( secondTicker >= 1.0f )
                {
                    secondTicker -= 1.0f;
                }

                // The hint manager updates only when the board is settled, no tutorial is active,
                // no tile is selected (ActiveTileIndex -1) and no power-up is in use, so it stays
                // idle during moves, tutorials, selection and power-up use.
                if( mTilesSettled
                   && !Tutorials.IsActive
                   && CurrentLevel.ActiveTileIndex == -1
                   && PowerUps.State == "None")
                {
                    mHint.Update();
                }
            }
        }
    }

    public void ConvertToNewLevels()
    {
    }

    private void SetImageSizesForThisDevice()
    {
        // Screens wider than 749 pixels use the "LG" and "MD" image names, narrower ones "MD" and
        // "SM": a 750-pixel-wide screen takes the first pair and a 749-pixel one the second.
        if( Screen.width > 749 )
        {
            Globals.LargeImageName = "LG";
            Globals.SmallImageName = "MD";
        }
        else
        {
            Globals.LargeImageName = "MD";
            Globals.SmallImageName = "SM";
        }
    }

    // Called by unity -- when the app quits.
    public void OnApplicationQuit()
    {
        // Runs the same server sync as backgrounding, with false passed.
        ServerManager.Instance.CheckDirty(false);
    }

    // Called by unity -- when the app moves to the background, or comes back.
    public void OnApplicationPause( bool pauseStatus )
    {
        // On pause this reschedules notifications, syncs with the server, pauses any running level
        // and freezes Unity time. On resume it reverses these steps and may end first play.
        if( pauseStatus )
        {
            NotificationManager.Instance.RescheduleNotifications();

            // Track when the app was backgrounded instead of passing notifications
            if( Globals.FirstPlay && Time.time > 5f)
            {
                // The background time is stored through DateTime.ToBinary so resume can rebuild it
                // with FromBinary. It is only written during first play and once Time.time exceeds
                // 5 seconds, so a pause right at startup is not recorded.
                DateTime now = DateTime.UtcNow;
                SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("FirstPlayBackgroundedTimestamp", true).Int64 = now.ToBinary();
            }

            // synchronize our file changes (for multiple processes) before going to the background...
            ServerManager.Instance.CheckDirty(false);

            // The level is paused and, if the game HUD is showing, its pause button handling runs
            // as though the player had pressed it.
            if( Instance.CurrentLevel != null )
            {
                Instance.CurrentLevel.Pause();
                if (DialogManager.Instance.IsActiveUI("GameHUD")) {
                    DialogManager.Instance.GetDialog<GameHudController> ("GameHUD").HandlePauseButton ();
                }
                
            }

            // Stop time
            Time.timeScale = 0.0f;
        }
        else
        {
            // Resume path: telemetry records a game start, the notification unpause time is reset
            // and pending notifications are cancelled before the lives count binding is refreshed.
            TelemetryManager.TrackGameBegin();
            NotificationManager.Instance.SetUnpausedTime();
            NotificationManager.Instance.CancelAllNotifications();

            // Refresh the game hud if available
            UIBindings.Instance.Refresh( "LivesCount" );

            // First play ends when the app comes back after more than 120 seconds in the
            // background. A gap of 121 seconds saves AfterFirstPlay and clears Globals.FirstPlay,
            // while a gap of 120 seconds or less keeps first play.
            if( Globals.FirstPlay && Time.time > 5f)
            {
                // Verify that the difference between the background and foreground is greater than 2 minutes
                SaveLoadManager.SaveLoadField prevLaunchValue = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("FirstPlayBackgroundedTimestamp", false);

                // If no background timestamp was ever stored, the check is skipped.
                if (prevLaunchValue != null)
                {

                    DateTime launch = DateTime.FromBinary(prevLaunchValue.Int64);

                    TimeSpan span = DateTime.UtcNow - launch;
                    if (span.TotalSeconds > 120.0)
                    {
                        SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("AfterFirstPlay", true).Boolean = true;
                        Globals.FirstPlay = false;
                    }
                }
            }

            // CheckDirty gets true on resume and false on pause. The level resumes with
            // Resume(true, false) before time scale goes back to 1.
            ServerManager.Instance.CheckDirty(true);
            if( Instance.CurrentLevel != null )
            {
                Instance.CurrentLevel.Resume(true, false);
            }

            // Restart time
            Time.timeScale = 1.0f;
        }

    }


    // Called by Unity
    public IEnumerator Init( IntroScreenController i_loadingScreen )
    {
        // First loading coroutine, moving the bar from 0.16 to 0.28. Each yield return null lets a
        // frame render between steps. It builds the state machine, events, match values, the
        // power-up, hint, rate-app and progress managers, the inventory and the action managers;
        // Parse, Setup and AfterSetup call into these objects, so this must finish first.
        GC.Collect();
        yield return null;
        i_loadingScreen.Progress( 0.16f );

        InitializeStates();
        yield return null;
        i_loadingScreen.Progress( 0.18f );

        GameEventManager.Instance.Initialize();
        Match.InitializeMatchValues();
        yield return null;
        i_loadingScreen.Progress( 0.20f );

        mPowerUps = new PowerUpManager();
        mPowerUps.Initialize();

        mHint = new HintManager();
        mHint.Initialize();
        yield return null;
        i_loadingScreen.Progress( 0.22f );

        mRateApp = new RateAppManager();
        mRateApp.Initialize();

        mProgress = new ProgressManager();
        mProgress.Initialize();
        yield return null;
        i_loadingScreen.Progress( 0.24f );

        Inventory.Instance.Initialize();
        yield return null;
        i_loadingScreen.Progress( 0.26f );

        // Also creates Tutorials, which Parse later calls.
        InitActionManagers();
        yield return null;
        i_loadingScreen.Progress( 0.28f );

        UnassignedList = new List<long>();
    }

    // Called by unity- Yield Parse some levels
    public IEnumerator Parse( IntroScreenController i_loadingScreen )
    {
        // Second loading coroutine, moving the bar from 0.30 to 0.71. Levels, inventory, power-ups
        // and hints parse on background jobs while the other data loads on the main thread. A
        // shared counter tracks the outstanding jobs, and the coroutine spins frame by frame until
        // it reaches zero.
        GC.Collect();
        yield return null;
        i_loadingScreen.Progress( 0.30f );
        
        DataManager.Instance.Parse();
        yield return null;
        i_loadingScreen.Progress( 0.32f );

        AssetBundleManager.Instance.Parse();
        yield return null;
        
        // Final init of things (probably after server returns)
        int threads = 0;

        i_loadingScreen.Progress( 0.34f );

        // The levels job counts as one outstanding job. It is decremented only in the main-thread
        // follow-up after CheckLevelsData, so the wait loop below cannot finish before mLevels has
        // had its fallback.
        threads++;
        // True loads the levels through GetFromLocal and false through GetFromServer; either may
        // leave mLevels null, which CheckLevelsData handles.
        if( DataManager.Instance.ThreadSafeUpdateCheck( DataType.Levels ) )
        {
            JobQueue.Instance.AddBackgroundJob( new DelegateJob( ()=>{ 
                mLevels = DataManager.Instance.GetFromLocal<LevelsData>( DataType.Levels, "x" );
                JobQueue.Instance.AddMainThreadJob( new DelegateJob( ()=>{
                    
                        CheckLevelsData();
                        System.Threading.Interlocked.Decrement( ref threads );

                    }), false );
                }
            ));
        }
        else
        {
            JobQueue.Instance.AddBackgroundJob( new DelegateJob( ()=>{
                        
                        mLevels = DataManager.Instance.GetFromServer<LevelsData>( DataType.Levels, "x" );

                        JobQueue.Instance.AddMainThreadJob( new DelegateJob( ()=>{

                            CheckLevelsData();
                            System.Threading.Interlocked.Decrement( ref threads );

                        }), false );
                })
            );
        }
	    yield return null;
        
        i_loadingScreen.Progress( 0.36f );
        // Tuning data is also in levelinfo, but probably doesn't need a thread since it does not fill lists.
        Tuning = DataManager.Instance.GetData<TuningData>( DataType.Tuning, "x" );
        yield return null;
        i_loadingScreen.Progress( 0.38f );
        
        // Get the store data next, because it could affect our coin generator.
        StoreManager.Instance.Parse();
        yield return null;
        i_loadingScreen.Progress( 0.40f );
        
        // Get the set data lists (both have lists)
        mContent = DataManager.Instance.GetData<ContentData>( DataType.Content, "x" );
	    yield return null;
        i_loadingScreen.Progress( 0.42f );
	    
        mTiles = new TilesReference();
        yield return null;
        i_loadingScreen.Progress( 0.44f );
        
        mRewards = DataManager.Instance.GetData<RewardsData>( DataType.Rewards, "x" );
        yield return null;
        i_loadingScreen.Progress( 0.48f );

        mNotifs = DataManager.Instance.GetData<NotificationsData>(DataType.Notifications, "x");
        yield return null;
        i_loadingScreen.Progress( 0.50f );

        mPhrases = DataManager.Instance.GetData<PhrasesData>( DataType.Phrases, "x" );
        mLikes = DataManager.Instance.GetData<LikesData>( DataType.Likes, "x" );
        yield return null;
        i_loadingScreen.Progress( 0.52f );

        mRateApp.Parse();
        yield return null;
        i_loadingScreen.Progress( 0.54f );

        Tutorials.Parse();
        yield return null;
        i_loadingScreen.Progress( 0.56f );

        // Need to do an inventory check: The pregame powerups require it!
        System.Threading.Interlocked.Increment( ref threads );
        // Inventory, power-ups and hints each parse on their own background job. Each increments
        // the counter before queuing and decrements it on the job's own thread, which is why
        // Interlocked is used.
        JobQueue.Instance.AddBackgroundJob( new DelegateJob( ()=>{
            Inventory.Instance.Parse();
            System.Threading.Interlocked.Decrement( ref threads );
            }
        ));

        System.Threading.Interlocked.Increment( ref threads );
        JobQueue.Instance.AddBackgroundJob( new DelegateJob( ()=>{
            mPowerUps.Parse();
            System.Threading.Interlocked.Decrement( ref threads );
            }
            ));

        System.Threading.Interlocked.Increment( ref threads );
        JobQueue.Instance.AddBackgroundJob( new DelegateJob( ()=>{
            mHint.Parse();
            System.Threading.Interlocked.Decrement( ref threads );
            }
        ));


        yield return null;

        // Wait for JSON parsing for this file AND for Levels to be parsed
        int ticks = 0;
        float percent = 0.57f;
        // Every 11th frame (ticks must exceed 10) the bar shows the current percent and then adds
        // 0.01, starting at 0.57 and holding once percent reaches about 0.7, so a long wait shows
        // roughly 13 steps before the bar stops.
        while( threads > 0 )
        {
            ticks++;
            // Keep the loading bar moving while the background jobs finish
            if( ticks > 10 && percent < 0.7f )
            {
                i_loadingScreen.Progress( percent );
                percent+=0.01f;
                ticks = 0;
            }

            yield return null;
        }

        // Progress.Parse is queued on a background job and not awaited; it reads mContent, which
        // was assigned earlier in this coroutine.
        JobQueue.Instance.AddBackgroundJob( new DelegateJob( ()=>{ Progress.Parse(mContent); }));
        i_loadingScreen.Progress( 0.70f );

        // The auto-play history and the animation paths load last, on the main thread.
        LoadAutoPlayHistory();
        yield return null;
        i_loadingScreen.Progress( 0.71f );

        LoadAnimations();
        yield return null;
    }

    /// <summary>
    /// Runs on the main thread after the levels job. If the chosen source returned null, it falls
    /// back to GetFromResources, so mLevels is only null afterwards if that also returns null.
    /// </summary>
    private void CheckLevelsData()
    {
        // Levels data still null - will have to assume there is no document to work off
        if( mLevels == null )
        {
            // Fall back to the bundled resources
            mLevels = DataManager.Instance.GetFromResources<LevelsData>( DataType.Levels, "x" );
        }

        Logger.Log("Levels Data done on other thread", 1, LogTag.Default);
    }

    // Called by unity
    public IEnumerator Setup( IntroScreenController i_loadingScreen )
    {
        // Third loading coroutine, moving the bar from 0.715 to 1.0. It waits on the profile
        // verification coroutine, starts the server login and Game Center authentication, applies
        // device and override settings, reads the save flags and sizes the board. Finally it
        // blocks until ServerManager.CanMoveOn before creating the retention manager.
        GC.Collect();
        yield return null;
        i_loadingScreen.Progress(0.715f);

        yield return FacebookManager.Instance.VerifyProfile();

        i_loadingScreen.Progress( 0.72f );
        
        ServerManager.Instance.LoginToServer( null, null );
        
        // Auth to Game Center
        GameCenterManager.Instance.Authenticate();
        
        ResourceManager.Instance.Parse();
        yield return null;
        i_loadingScreen.Progress( 0.73f );
        
        SetImageSizesForThisDevice();
        yield return null;
        i_loadingScreen.Progress( 0.74f );
        
        SetMapOverrides();
        yield return null;
        i_loadingScreen.Progress( 0.75f );

        // Need these for Globals to build on
        SaveUtils.GetSoundMuted();
        SaveUtils.GetMusicMuted();

        yield return null;
        i_loadingScreen.Progress( 0.76f );
        NotificationManager.Instance.SetUnpausedTime();
        yield return null;
        i_loadingScreen.Progress( 0.80f );

        Progress.Setup();
        yield return null;
        i_loadingScreen.Progress( 0.82f );

        yield return null;
        i_loadingScreen.Progress( 0.84f );
        // Need rewards saved up!
        SaveUtils.GetRewardTrack();
        yield return null;
        i_loadingScreen.Progress( 0.86f );

        // Reset the save data on a fresh save, otherwise the current build could break it
        if(SaveUtils.FreshSaveData())
        {
            // Only runs when SaveUtils reports the save data as fresh.
            FreshDataLoad();
        }
        yield return null;
        i_loadingScreen.Progress( 0.88f );
        // For Onboarding logic
        Globals.FirstPlay = !SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player",true).GetSaveLoadField("AfterFirstPlay",true).Boolean;
        yield return null;
        i_loadingScreen.Progress( 0.90f );

        // The first launch date is stored and sent to telemetry only once, when none exists yet.
        if (!SaveUtils.HasFirstLaunchDate())
        {
            DateTime firstLaunchDate = SaveUtils.SetFirstLaunchDate(DateTime.UtcNow);
            TelemetryManager.ProcessFirstLaunchDate(firstLaunchDate);
        }

        TelemetryManager.ProcessDevBuild();

        yield return null;
        i_loadingScreen.Progress( 0.92f );
        // Applies any pending life loss marked by SetDoom in an earlier session.
        CheckDoom();

        GridEvaluator.TotalEvaluates = 0;

        // With an orthographic size of 5 and a desired world width of 10, the ratio is 5*2/10 = 1
        // and the grid becomes BoardSizeScalar by BoardSizeScalar. Both axes use the same value,
        // so the grid is always square.
        float screenRatio = CameraManager.Instance.OrthographicViewSize * 2.0f / CameraManager.Instance.DesiredWorldWidth;
        GridDimensions = new Vector2(screenRatio * Tuning.Board.BoardSizeScalar, screenRatio * Tuning.Board.BoardSizeScalar);

        // False selects the 0.9 inner scale.
        SetInnerGridScale(false);
        yield return null;
        i_loadingScreen.Progress( 0.94f );

        // Set the default Chapter
        CurrentArea = 0;
        // Chapter 0 is the default; if the chapter list were empty, the CurrentArea setter would
        // ignore the 0 and keep the previous area.
        mScene = GameUtils.GetBackgroundSceneNameForChapter(0);
        yield return null;
        i_loadingScreen.Progress( 0.96f );

        // Wait for server check to complete.
        while (!ServerManager.Instance.CanMoveOn)
        {
            // Waits a frame at a time, with no timeout, until the server check reports CanMoveOn.
            yield return null;
        }

        i_loadingScreen.Progress( 0.98f );

        // Retention is null until this point, so anything calling Retention before Setup finishes
        // gets null.
        mRetention = new RetentionManager();
        mRetention.Initialize();
        yield return null;
        i_loadingScreen.Progress( 1.0f );
    }

    public IEnumerator DownloadSetup( IntroScreenController i_loadingScreen )
    {
        // Only players whose first level in LevelSequence has a score get the retention asset
        // preloaded. Both the success and the failure callback set cancontinue and record the
        // outcome in Globals.DownloadedRetentionAssets, so the loop below waits until either
        // fires. LevelSequence must be non-empty here.
        i_loadingScreen.Progress( 0.0f );
        bool cancontinue = false;
        // First, Test for retention reward asset!
        if( SaveUtils.GetLevelSaveData( Instance.LevelSequence[0] ).Score > 0 )
        {
            // Show the Asset Loader
            AssetBundleManager.Instance.SetLoadScreen( i_loadingScreen );

            AssetBundleManager.Instance.PreLoadAsset("present_tiny1.png",
                // Successfully downloaded asset bundle
                () =>
                {
                    cancontinue = true;
                    Globals.DownloadedRetentionAssets = true;
                }, 
                //Failed to download asset bundle
                () =>
                {
                    cancontinue = true;
                    Globals.DownloadedRetentionAssets = false;
                }
            );
        }
        else
        {
            cancontinue = true;
        }

        while( !cancontinue )
        {
            yield return null;
        }

        // For players who had the asset preloaded, the bar is set back to 0.
        if( SaveUtils.GetLevelSaveData( Instance.LevelSequence[0] ).Score > 0 )
        {
            i_loadingScreen.Progress( 0.0f );
        }
    }

    //------------------------------------------------------
    public void FinishInitialization( IntroScreenController i_loadingScreen )
    {
        // This forces appsflyer creation before pinterest checks
        AppsFlyerContol.AppsFlyerController.Instantiate();

        // Makes the loading screen interactive, subscribes HandleMove and HandleFourFingerTouch
        // (Terminate removes them again), then sets Initialized.
        i_loadingScreen.AllowInteractible();

        Signal.AddListener<Move>(SigType.Move, HandleMove, true);
        Signal.AddListener(SigType.FourFingerTouch, HandleFourFingerTouch, true);
        mInitialized = true;
        
    }

    public IEnumerator AfterSetup()
    {
        // This is a late pregame setup thing
        mPowerUps.Setup();
        // Power-up, rate-app and tutorial setup and the PurchaseManager initialization run one
        // frame apart, after the managers have parsed their data.
        yield return null;
        mRateApp.Setup();
        yield return null;
        Tutorials.Setup();
        yield return null;

        // Prime the Purchasemanager, which tests for Purchases that should have been refunded, but might still be in game!
        PurchaseManager.Instance.Initialize();
        yield return null;
    }

    // Called by Unity - when the game is left ( in any priority state )
    public void Terminate()
    {
        // Removes exactly the two listeners FinishInitialization added.
        Signal.RemoveListener<Move>(SigType.Move, HandleMove);
        Signal.RemoveListener(SigType.FourFingerTouch, HandleFourFingerTouch);
    }

    private void HandleFourFingerTouch()
    {
        // A four-finger touch toggles the log dialog: it is removed if showing and shown
        // otherwise.
        bool logDialogIsActive = DialogManager.Instance.IsActiveUI("LogDialog");
        if( logDialogIsActive )
        {
            DialogManager.Instance.Remove("LogDialog");
        }
        else
        {
            DialogManager.Instance.Show("LogDialog");
        }
    }


    //------------------------------------------------------
    private void InitializeStates()
    {
        // Five named states, of which only Level gets enter and exit hooks. The machine begins in
        // Transition, so once Init has run, CurrentState no longer reports the Intro default.
        mState = new StateMachine("Game");
        mState.CreateState("Map");
        mState.CreateState("Intro");
        mState.CreateState("Level");
        mState.CreateState("ChapterNavigator");
        mState.CreateState("Transition");
        mState.GetState("Level").OnEnter = OnEnterLevel;
        mState.GetState("Level").OnExit = OnExitLevel;
        mState.Begin("Transition");
    }

    /// <summary>
    /// True shrinks the inner grid to 0.7 of GridDimensions for more clearance, false uses 0.9;
    /// Setup passes false.
    /// </summary>
    public void SetInnerGridScale( bool debugTiles )
    {
        if( debugTiles )
        {
            //Create a bit more controlled clearance space
            InnerGridScale = 0.7f;
        }
        else
        {
            InnerGridScale = 0.9f;
        }
    }

    //------------------------------------------------------
    public void InitializeAutoPlayer()
    {
    }

    public void TerminateAutoPlayer()
    {
    }

    /// <summary>
    /// Sets the avatar index to 1 and stamps the infinite-life end time, the last life earned time
    /// and midnight from the current UTC time.
    /// </summary>
    private void FreshDataLoad()
    {
        // Lock in the default avatar
        SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Avatar",true).GetSaveLoadField("Index",true).Integer = 1;

        // Should clear out possible save data corruption at launch - only occurs once - it's why the code exists at all
        SaveUtils.InfiniteLifeEndTime(DateTime.UtcNow);
        SaveUtils.SetLastTimeLifeEarned(DateTime.UtcNow);
        SaveUtils.SetMidnight();
    }
    private void CheckDoom()
    {
        // SetDoom marks the player to lose a life. When Setup next runs CheckDoom with the flag
        // still set, one life is spent and the flag is cleared; RemoveDoom called earlier cancels
        // the loss.
        if( SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player",true).GetSaveLoadField("DoomedToLoseLife",true).Boolean )
        {
            Inventory.Spend(RCRID.Life, 1);
            RemoveDoom();
        }


    }

    public void SetDoom()
    {
        SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player",true).GetSaveLoadField("DoomedToLoseLife",true).Boolean = true;
    }

    public void RemoveDoom()
    {
        SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player",true).GetSaveLoadField("DoomedToLoseLife",true).Boolean = false;
    }

    /// <summary>
    /// Delegates to ProgressManager; HandleWin and UnlockCurrentLevel use the result in telemetry
    /// names and score keys.
    /// </summary>
    public int GetUltimateLevelOrder(long l)
    {
        return Progress.GetLevelOrder( l );
    }

    public RewardData GetRewardForSlice( int pie, int slice )
    {
        // Rewards are laid out six per pie, so the index is pie*6 + slice: pie 2, slice 3 gives
        // 15. If the player's track holds 15 or fewer rewards, the index resets to 0 and the
        // track's first reward is returned.
        int trackIndex = SaveUtils.GetRewardTrack();
        int rIndex = pie * 6 + slice;

        // at any point, if we overflow into the next track, just reset.
        if(mRewards.Tracks[trackIndex].Rewards.Count <= rIndex)
        {
            rIndex = 0;
        }

        return mRewards.Tracks[trackIndex].Rewards[rIndex];
    }



    //------------------------------------------------------
    public void OnEnterLevel()
    {

    }

    //------------------------------------------------------
    public void OnExitLevel()
    {

    }

    public void SetState(GameState state)
    {
        // Forces the state machine by the GameState name; before Init has run it does nothing.
        if( mState != null )
        {
            mState.ForceSetState(state.ToString());
        }
    }


	//--Distance Scaling Animations
	//------------------------------------------------------
	Dictionary<string, Vector3[]> mAnimationPaths = new Dictionary<string, Vector3[]>();

	//------------------------------------------------------
	private void LoadAnimations()
	{
		// Collects every iTweenPath under the AnimationSplines prefab, keyed by pathName;
		// Dictionary.Add throws if two paths share a name.
		GameObject spline = Resources.Load( "Animations/AnimationSplines" ) as GameObject;
		iTweenPath[] paths = spline.GetComponentsInChildren<iTweenPath>();

		for( int i=0; i<paths.Length; i++ )
		{
			mAnimationPaths.Add( paths[i].pathName, paths[i].GetPath() );
		}
	}

	//------------------------------------------------------
	public Vector3[] GetAnimationPath( string name )
	{
		// Returns null for unknown names, otherwise a new array copy, so callers can move points
		// without altering the cached path.
		Vector3[] path;
		if( !mAnimationPaths.ContainsKey( name ) )
		{
			return null;
		}

		path = new Vector3[mAnimationPaths[name].Length];
		Array.Copy( mAnimationPaths[name], path, mAnimationPaths[name].Length );
		return path;
	}

    //------------------------------------------------------
    public void RemoveStartScreen()
    {
        // Exits the title screen once; later calls do nothing because the field is cleared.
        if( mTitleScreen == null )
        {
            return;
        }

        mTitleScreen.Exit();
        mTitleScreen = null;
    }


    //------------------------------------------------------
    // Called by the UI or AutoPlayer
    // Will play the Level State Machine's open sequence, and Transition to the level, asynchorously.
    public void TransitionToLevel( int i )
    {
        // Stores the target LevelsList index and hides the inventory pill, then tells the
        // ScreenTransition dialog that Level is its next state; nothing here starts the level
        // itself.
        mLevelToLoad = i;

        // Hide the inventory pill
        DialogManager.Instance.Hide("InventoryPillDialog");

        ScreenTransitionController screenTransition = ( ScreenTransitionController ) DialogManager.Instance.Show("ScreenTransition");
        if( screenTransition != null )
        {
            screenTransition.SetNextState( ScreenTransitionController.NextState.Level, -1 );
        }
    }
    
//------------------------------------------------------
    public void TransitionToMap( bool fromMap, int chapterIndex )
    {
        // Ignored while the transition dialog is already exiting. fromMap picks MapFromMap or
        // MapFromLevel, and chapterIndex is passed along with it.
        ScreenTransitionController screenTransition = ( ScreenTransitionController ) DialogManager.Instance.Show("ScreenTransition");
        if( screenTransition != null  && !screenTransition.IsExiting )
        {
            if( fromMap )
            {
                screenTransition.SetNextState( ScreenTransitionController.NextState.MapFromMap, chapterIndex );
            }
            else
            {
                screenTransition.SetNextState( ScreenTransitionController.NextState.MapFromLevel, chapterIndex );
            }
        }
    }

    //------------------------------------------------------
    public void PreviewLevel( int i )
    {
        mLevelToView = i;
    }


    //------------------------------------------------------NOT SAFE FROM NULL TILE OBJECT
    public LevelData StartNewLevel( int width, int height, string name )
    {
        // Kill the current level if it's running
        if( mLevel != null )
        {
            // Any running level is torn down first, with the same flags StartLevel uses.
            mLevel.Terminate( false, true );
            mLevel = null;
        }

        Logger.Log( "Setting up new Level Data", 1, LogTag.Default );

        // Builds a blank level of the given size whose ID comes from AssignNewLevelID, adds
        // default spawners and runs the full init sequence with no callbacks. The new data is not
        // added to LevelsList, and mLevelIndex is left unchanged.
        LevelData level = new LevelData();
        level.InitializeLists();
        level.Width = width;
        level.Height = height;
        level.Name = name;

        level.ID = Instance.AssignNewLevelID();

        mGameTime = 0;

        level.SetDefaultSpawners();
        StartLevelInitSequence( level, null, null );

        return level;
    }

    //------------------------------------------------------
    // Called only by level selector to start a level by UI 
    public void StartLevel( int i, System.Action loadAction = null, System.Action initAction = null )
    {
        // Kill the current level if it's running
        if( mLevel != null )
        {
            mLevel.Terminate( false, true );
            mLevel = null;
        }

        // i must be below LevelCount; an index that is too large logs an error and returns, after
        // the old level has already been terminated.
        if( LevelCount <= i )
        {
            Logger.Log("Error: There is no level data to Load", 2, LogTag.Default);
            return;
        }

        TileActions.Clear();
        mGameTime = 0;

        // Recorded so RestartLevel and LastLevel can find this level again.
        mLevelIndex = i;

        LevelData level = GetLevelDataFromUnorderedList( i );

        // CurrentArea follows the chapter whose markers hold this level's ID.
        int chapter = mProgress.GetAreaOfMarkerId( level.ID );
        CurrentArea = chapter;

        StartLevelInitSequence( level, loadAction, initAction );
    }

    /// <summary>
    /// Builds a "Level Initialization" group on LevelTransitionActions with one action set per
    /// stage, appended in this order: asset bundle reinit when needed, background scene load, level
    /// init, transition clear, HUD, objectives and cascade, then the pre-game power-up and the
    /// Speed-mode countdown when they apply. The final callback runs LevelInitComplete and then the
    /// caller's initAction, and Play starts the group.
    /// </summary>
    private void StartLevelInitSequence( LevelData level, System.Action loadAction, System.Action initAction )
    {
        // Start a new action sequence that handles all level initialization
        ActionGroup levelInitSeq = Instance.LevelTransitionActions.CreateGroup("Level Initialization");

        // May need to re-initialize the asset bundle manager if it is not initialized anymore
        if( !AssetBundleManager.Instance.Initialized )
        {
            // This stage is only added when the asset bundle manager reports it is no longer
            // initialized.
            ActionSet loadActions = levelInitSeq.AddActionSetToBack();
            ReInitializeAssetBundleManagerAction asbmiAction = new ReInitializeAssetBundleManagerAction();
            loadActions.AddAction( asbmiAction );
        }

        ActionSet loadActions0 = levelInitSeq.AddActionSetToBack();
        // Get the background scene
        mScene = GameUtils.GetBackgroundSceneNameForChapter(Progress.GetAreaOfMarkerId(level.ID));

        // mScene is recomputed from the level's chapter just above, and the caller's loadAction is
        // handed to the load stage.
        LevelLoadAction loadAction0 = new LevelLoadAction(mScene, level.ID, loadAction);
        loadActions0.AddAction(loadAction0);

        ActionSet initActions0 = levelInitSeq.AddActionSetToBack();
        // An empty scene name is passed here, while the restart sequence passes the scene that is
        // already loaded.
        LevelInitAction levelInitAction0 = new LevelInitAction( level, string.Empty );
        initActions0.AddAction(levelInitAction0);

        ActionSet finsishLoadActions0 = levelInitSeq.AddActionSetToBack();
        TransitionClearAction clearTransitionAction0 = new TransitionClearAction();
        finsishLoadActions0.AddAction(clearTransitionAction0);

        ActionSet hudActions0 = levelInitSeq.AddActionSetToBack();
        ShowGameHudAction showHudAction0 = new ShowGameHudAction();
        hudActions0.AddAction(showHudAction0);

        ActionSet objectivedActions0 = levelInitSeq.AddActionSetToBack();
        ShowObjectivesAction showObjectivesAction0 = new ShowObjectivesAction();
        objectivedActions0.AddAction(showObjectivesAction0);

        ActionSet cascadeActions0 = levelInitSeq.AddActionSetToBack();
        CascadeAction cascadeAction0 = new CascadeAction();
        cascadeActions0.AddAction(cascadeAction0);



        // Whether a pre-game power-up stage exists is decided when the sequence is built, not when
        // it plays.
        if( mPowerUps.IsPregamePowerupPrepped )
        {
            ActionSet pregameActions0 = levelInitSeq.AddActionSetToBack();
            PregameAction pregameAction0 = new PregameAction();
            pregameActions0.AddAction(pregameAction0);
        }

        if( level.Mode == LevelModeType.Speed )
        {
            // Add countdown here
            ActionSet countdownActions0 = levelInitSeq.AddActionSetToBack();
            CountdownAction countdownAction0 = new CountdownAction();
            countdownActions0.AddAction(countdownAction0);
        }

        // Add a callback for when its all over.
        levelInitSeq.AddCallback(
            () =>
            {
                LevelInitComplete();
                if(initAction != null)
                {
                    initAction();
                }
            }
        );

        levelInitSeq.Play();
    }

    /// <summary>
    /// Same chain as StartLevelInitSequence without the asset bundle, scene load and transition
    /// clear stages. The already loaded scene name goes into LevelInitAction, and the HUD stage
    /// uses RestartGameHudAction.
    /// </summary>
    private void RestartLevelInitSequence( LevelData level, string loadedScene, System.Action initAction )
    {
        // Start a new action sequence that handles all level initialization
        ActionGroup levelInitSeq = Instance.LevelTransitionActions.CreateGroup("Level Initialization");

        ActionSet initActions0 = levelInitSeq.AddActionSetToBack();
        LevelInitAction levelInitAction0 = new LevelInitAction( level, loadedScene );
        initActions0.AddAction(levelInitAction0);

        ActionSet hudActions0 = levelInitSeq.AddActionSetToBack();
        RestartGameHudAction showHudAction0 = new RestartGameHudAction();
        hudActions0.AddAction(showHudAction0);

        ActionSet objectivedActions0 = levelInitSeq.AddActionSetToBack();
        ShowObjectivesAction showObjectivesAction0 = new ShowObjectivesAction();
        objectivedActions0.AddAction(showObjectivesAction0);

        ActionSet cascadeActions0 = levelInitSeq.AddActionSetToBack();
        CascadeAction cascadeAction0 = new CascadeAction();
        cascadeActions0.AddAction(cascadeAction0);

        if( mPowerUps.IsPregamePowerupPrepped )
        {
            ActionSet pregameActions0 = levelInitSeq.AddActionSetToBack();
            PregameAction pregameAction0 = new PregameAction();
            pregameActions0.AddAction(pregameAction0);
        }

        if( level.Mode == LevelModeType.Speed )
        {
            // Add countdown here
            ActionSet countdownActions0 = levelInitSeq.AddActionSetToBack();
            CountdownAction countdownAction0 = new CountdownAction();
            countdownActions0.AddAction(countdownAction0);
        }

        // Add a callback for when its all over.
        levelInitSeq.AddCallback(
            () =>
            {
                LevelInitComplete();
                if(initAction != null)
                {
                    initAction();
                }
            }
        );

        levelInitSeq.Play();
    }

    // This is pretty lovely since the gamestate is resumed manually!
    public void LevelInitComplete()
    {
        // Sets the move clock to the current GameTime and starts and evaluates hints before
        // resuming the sequencer and forcing play. mLevel is dereferenced here, so a level must
        // exist when this callback fires; the StartLevel signal carries its ID.
        mLastMoveTime = GameTime;
        // Kick off the hint system
        StartHintManager();
        mHint.EvaluatePossibleMatches();

        // Now resume the transition action sequence...
        LevelTransitionActions.ResumeSequencer();
        mLevel.ForcePlay();
        mLevel.EndInitialization();

        Signal.Send(SigType.StartLevel, Instance.CurrentLevel.Data.ID );
        Logger.Log("Level Started", 0, LogTag.Default);
    }

    // All transitioning out of a level goes through level completion to give reward and quote card (and reset stuff)
    public void StartLevelCompleteSequence()
    {
        // Builds the "LevelCompletion" group: completed quote, hide solve and boosts, then
        // remaining time for Speed levels or remaining moves otherwise, then the quote card and
        // the end-game dialogs. ContinueLevelComplete later appends to this same group by name.
        ActionGroup levelCompleteSeq = Instance.LevelTransitionActions.CreateGroup("LevelCompletion");

        ActionSet hideSolveActions = levelCompleteSeq.AddActionSetToBack();
        hideSolveActions.AddAction( new ShowCompletedQuoteAction() );

        ActionSet hideSolveActions0 = levelCompleteSeq.AddActionSetToBack();
        hideSolveActions0.AddAction( new HideSolveAction() );

        ActionSet boostActions = levelCompleteSeq.AddActionSetToBack();
        boostActions.AddAction( new ProcessBoostsAction() );

        if( CurrentLevel.Data.Mode == LevelModeType.Speed )
        {
            ActionSet processTimeActions = levelCompleteSeq.AddActionSetToBack();
            processTimeActions.AddAction( new ProcessRemainingTimeAction() );
        }
        else
        {
            ActionSet processRemainingMovesActions = levelCompleteSeq.AddActionSetToBack();
            processRemainingMovesActions.AddAction( new ProcessRemainingMovesAction() );
        }

        // These go in parallel:
        ActionSet showQuoteActions = levelCompleteSeq.AddActionSetToBack();
        showQuoteActions.AddAction( new ShowQuoteCardAction() );

        // Also - Show the reward!
        ActionSet showRewardActions = levelCompleteSeq.AddActionSetToBack();
        showRewardActions.AddAction( new ShowEndGameDialogsAction() );

        levelCompleteSeq.Play();
    }
    public void ContinueLevelComplete( bool autoAdvance )
    {
        // Finds the group by name, so it must follow StartLevelCompleteSequence; without the group
        // it logs and returns. After the transition out and the quote collection, autoAdvance
        // chooses between playing the next level and resuming the map.
        ActionGroup levelCompleteSeq = Instance.LevelTransitionActions.GetGroup("LevelCompletion");
        if( levelCompleteSeq == null )
        {
            Logger.Log("Error, trying to find level completion sequencer",0, LogTag.Default);
            return;
        }

        ActionSet hideSolveActions = levelCompleteSeq.AddActionSetToBack();
        hideSolveActions.AddAction( new TransitionOutToMapAction( autoAdvance )) ;

        // These go in parallel:
        ActionSet showQuoteActions = levelCompleteSeq.AddActionSetToBack();
        showQuoteActions.AddAction( new CollectQuoteCardAction( autoAdvance ) );

        if( autoAdvance )
        {
            // Move on to the next level
            ActionSet showRewardActions = levelCompleteSeq.AddActionSetToBack();
        showRewardActions.AddAction( new AutoPlayNextLevelAction() );
        }
        else
        {
            ActionSet resumeMapActions = levelCompleteSeq.AddActionSetToBack();
            resumeMapActions.AddAction( new ResumeMapAction() );
        }
    }

    public void LevelCompleteEnd()
    {
        Logger.Log("Level Complete Sequence Finished.", 0, LogTag.Default);

        // Marks the level in Globals.Level as already beaten in save data.
        SaveUtils.SetAlreadyBeat(Globals.Level.Data.ID, true);
    }

    //------------------------------------------------------
    // Called by the UI / User
    public void RestartLevel( System.Action onComplete = null  )
    {
        // Stops the level, kills all tweens, ends tile actions and resets waits before
        // terminating. The loaded scene name is kept so the restart sequence reuses the scene
        // instead of loading it. Terminate gets false for both of the flags ClearLevel names
        // killHUD and unloadBackground, and the level data comes from mLevelIndex, so the restart
        // targets the level last started through StartLevel.
        if( mLevel == null )
        {
            return;
        }

        // Stop everything
        CurrentLevel.States.ForceSetState("Stopped");
        Tween.KillAll();
        TileActions.ForceEndAllActions();
        Wait.Reset();

        string loadScene = mLevel.LoadedSceneName;

        // Terminate the current level
        mLevel.Terminate( false, false );
        mLevel = null;
        mGameTime = 0;
        // Start it up again
        LevelData level = GetLevelDataFromUnorderedList( mLevelIndex );

        RestartLevelInitSequence( level, loadScene, onComplete );

    }

    //------------------------------------------------------
    public void RemoveAllGameobjects()
    {
        // DestroyImmediate removes the parent and all its children at once.
        if (mParentRemoveableObjects  != null)
            GameObject.DestroyImmediate(mParentRemoveableObjects);
    }

    //------------------------------------------------------
    public void CreateParentRemoveableObjects()
    {
        // Named RemoveableObjects and moved into the "Game" scene.
        mParentRemoveableObjects = new GameObject();
        mParentRemoveableObjects.name = "RemoveableObjects";
        SceneManager.Instance.MoveToScene(mParentRemoveableObjects, "Game");
    }

    //------------------------------------------------------
    public void AddRemoveableObject( GameObject i_object)
    {
        // Creates the list and the parent on demand. An object that is already listed is neither
        // added again nor reparented.
        if(mRemoveableGameObjects == null)
        {
            mRemoveableGameObjects = new List<GameObject>();
        }

        if( mParentRemoveableObjects == null)
        {
            CreateParentRemoveableObjects();
        }

        if(!mRemoveableGameObjects.Contains(i_object))
        {
            mRemoveableGameObjects.Add(i_object);
            i_object.transform.SetParent( mParentRemoveableObjects.transform);
        }
    }

    //------------------------------------------------------
    public void RemoveRemoveableObject( GameObject i_object)
    {
        // Only drops the object from the list; its parent and lifetime stay as they are.
        if(mRemoveableGameObjects.Contains(i_object))
        {
            mRemoveableGameObjects.Remove(i_object);
        }
    }


    public void HandleTutorialTransition( bool active )
    {
        // Only acts during an active solve: the objective sheen stops while a tutorial is active
        // and loops again when it ends.
        if( CurrentLevel != null && CurrentLevel.Goals.SolveActive )
        {
            if(active)
            {
                CurrentLevel.Goals.ObjectiveControl.StopSheen();
            }
            else
            {
                CurrentLevel.Goals.ObjectiveControl.LoopSheen();
            }
        }
    }

    // Need to reset this so that the tutorial can start when the tutorial ready status is true - otherwise it counts the entire swipe time
    public void ResetGameTime()
    {
        mGameTime = 0;
    }

    //------------------------------------------------------
    // Used by the editor level to show the board in a specific level
    // Returns The level it loaded so the editor can manipulate it
    public LevelData ShowBoardForEditor( int i )
    {
        // Leaves the map through ManageWorldMap(false), then shows the level at that LevelsList
        // index; an out-of-range index gives null data, which the overload below handles.
        ManageWorldMap( false );

        mGameTime = 0;
        Logger.Log("Start Level: " + i, 0, LogTag.Default);
        LevelData level = GetLevelDataFromUnorderedList( i );

        ShowBoardForEditor( level );
        return level;
    }


    //------------------------------------------------------
    // Used by the editor level to show the board in a specific level
    public void ShowBoardForEditor( LevelData level )
    {
        // Terminates any level with both flags true, creates a new Level and initializes it for
        // the editor. Null data is replaced by a square MaxBoardSize level named "New Level" with
        // a fresh ID.
        if( mLevel != null )
        {
            mLevel.Terminate( true, true );
            mLevel = null;
        }


        mLevel = new Level();

        if( level == null)
        {
            level = new LevelData();
            level.InitializeLists();
            level.Width = Mathf.RoundToInt(Instance.Tuning.Board.MaxBoardSize);
            level.Height = Mathf.RoundToInt(Instance.Tuning.Board.MaxBoardSize);
            level.Name = "New Level";

            level.ID = Instance.AssignNewLevelID();
        }

        mLevel.InitializeForEditor( level );

    }


    //------------------------------------------------------
    public void CollectTile( GameTile tile, int count = 1 )
    {
        // The TileCollected signal goes out before the tally is updated; count defaults to 1.
        Logger.Log("Collected Tile " + tile.Type.ToString(), 1, LogTag.Default);
        Signal.Send(SigType.TileCollected, tile.Type, count);

        if( !CollectedTiles.ContainsKey( tile.Type ) )
        {
            CollectedTiles.Add( tile.Type, 0 );
        }

        CollectedTiles[ tile.Type ] +=  count;
    }

    //------------------------------------------------------
    private void SetMapOverrides()
    {
        //Check to see whether the overrides are needed
        if( GameControl.Instance.EnvironmentOverride.Length == 0 )
        {
            // An empty override string in GameControl turns that override off; any other value is
            // copied to Globals with its Use flag set.
            Globals.EnvironmentOverride = string.Empty;
            Globals.UseEnvironmentOverride = false;
        }
        else
        {
            Globals.EnvironmentOverride = GameControl.Instance.EnvironmentOverride;
            Globals.UseEnvironmentOverride = true;
        }

        if( GameControl.Instance.MapOverride.Length == 0 )
        {
            Globals.MapOverride = string.Empty;
            Globals.UseMapOverride = false;
        }
        else
        {
            Globals.MapOverride = GameControl.Instance.MapOverride;
            Globals.UseMapOverride = true;
        }
    }

    /// <summary>
    /// Walks the current chapter's markers, skipping markers with no level data. For marker levels
    /// scoring 500, 300, 0 and 200 it returns the second level's ID and never reaches the 200. It
    /// returns -1 when the first real level has no score or the chapter has none, and the last
    /// level's ID when every level scored.
    /// </summary>
    public long GetLastCompletedLevelID()
    {
        Chapter chapter = ChapterList[CurrentArea];

        // The current chapter's save file, so we can find out where they are at on this level...
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
        long lastFoundLevelID = -1;
        // Check all the current chapter's levels for a score that is not zero.
        for( int i = 0; i < chapter.Markers.Count; i++ )
        {
            // Get the level ID from the current Chapter
            LevelData level = Instance.GetLevelDataByID( chapter.Markers[i].Id );

            // There may be invalid (zero) level markers in a chapter to allow for branching paths...
            if( level == null )
            {
                continue;
            }

            LevelSaveData levelSaveData = SaveUtils.GetLevelSaveData( level.ID );

            if( levelSaveData.Score == 0 )
            {
                // Found where they are at on this level - return the last level found...
                return lastFoundLevelID;
            }
            else
            {
                // This level seems to be complete, continue and save the last id reference...
                lastFoundLevelID = level.ID;
            }
        }

        // Finished scanning all level markers, and found no where complete...
        return lastFoundLevelID;
    }

    /// <summary>
    /// Returns false when the "Version" record or either of its fields is missing, or when
    /// DataVersion or DataBuild differs from Globals.kSaveDataVersion or Globals.BuildType; only a
    /// match on both returns true.
    /// </summary>
    private bool VerifySaveData()
    {

        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();

        // Get Meta
        SaveLoadManager.SaveLoadRecord metaVersion = file.GetSaveLoadRecord("Version", false);
        if (metaVersion == null)
        {
            Logger.Log("Could not find game version record", 2, LogTag.SaveData);
            return false;
        }

        SaveLoadManager.SaveLoadField saveVersion = metaVersion.GetSaveLoadField( "DataVersion", false );
        SaveLoadManager.SaveLoadField saveBuild = metaVersion.GetSaveLoadField( "DataBuild", false );

        if (saveVersion == null || saveBuild == null)
        {
            Logger.Log( "You do not have a valid Data version", 2, LogTag.Default );
            return false;
        }


        if ( saveVersion.Integer != Globals.kSaveDataVersion || saveBuild.String != Globals.BuildType )
        {
            Logger.Log( "Your Data Version Is out of Date.\n Version is " + Globals.kSaveDataVersion + " - Data Version is " +saveVersion.Integer+
                       "\nBuild is: " + Globals.BuildType + " - Data Build is: " + saveBuild.String,2, LogTag.Data );
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Clears all save data first, then writes the current version and build into the recreated
    /// "Version" record.
    /// </summary>
    public void UpdateSaveDataVersion()
    {
        // Clear the save data
        SaveLoadManager.Instance.ClearSave();

        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();

        // Get Meta
        SaveLoadManager.SaveLoadRecord metaVersion = file.GetSaveLoadRecord( "Version", true );
        SaveLoadManager.SaveLoadField saveVersion = metaVersion.GetSaveLoadField( "DataVersion", true );
        SaveLoadManager.SaveLoadField saveBuild = metaVersion.GetSaveLoadField( "DataBuild", true );

        // Debug out
        Logger.Log( "Updating Save Data version from " + saveVersion.Integer.ToString() +
                    " to " + Globals.kSaveDataVersion.ToString(), 2, LogTag.SaveData );
        if (saveBuild == null)
        {
            Logger.Log( "This should never, ever happen.", 3, LogTag.SaveData );
        }

        Logger.Log( "Updating Save Data Build Type from " + saveBuild.String +
                    " to " + Globals.BuildType, 2, LogTag.SaveData );

        // Set updated meta
        saveVersion.Integer = Globals.kSaveDataVersion;
        saveBuild.String = Globals.BuildType;
    }

    //Set up Action Managers
    private void InitActionManagers()
    {
        // Builds GameActions under the scene parent with three children, TileActions,
        // LevelInitActions and TutorialActions, each holding an initialized ActionManager; the
        // third manager goes to the new TutorialManager. SetParent with false keeps each child at
        // local zero.
        GameObject parent = SceneManager.Instance.GetParentObject();

        GameObject gameActions = new GameObject( "GameActions" );
        gameActions.transform.position = Vector3.zero;
        gameActions.transform.SetParent(parent.transform, false);

        GameObject tileGo = new GameObject( "TileActions" );
        tileGo.transform.position = Vector3.zero;
        tileGo.transform.SetParent(gameActions.transform, false);

        TileActions = tileGo.AddComponent<ActionManager>();
        TileActions.Initialize();

        GameObject levelInitGo = new GameObject( "LevelInitActions" );
        levelInitGo.transform.position = Vector3.zero;
        levelInitGo.transform.SetParent(gameActions.transform, false);

        LevelTransitionActions = levelInitGo.AddComponent<ActionManager>();
        LevelTransitionActions.Initialize();

        GameObject tutorialGo = new GameObject( "TutorialActions" );
        tutorialGo.transform.position = Vector3.zero;
        tutorialGo.transform.SetParent(gameActions.transform, false);

        ActionManager tutorialActions = tutorialGo.AddComponent<ActionManager>();
        tutorialActions.Initialize();

        Tutorials = new TutorialManager(tutorialActions);
        Tutorials.Initialize();
    }

    public LevelData GetLevelDataFromUnorderedList( int index )
    {
        // Indexes LevelsList directly rather than LevelSequence, returning null when no data is
        // loaded or the index lies outside 0 to Count-1.
        if( mLevels == null 
           || mLevels.LevelsList.Count <= index 
           || index < 0 )
        {
            return null;
        }
        else
        {
            return mLevels.LevelsList[index];
        }
    }
    
    //------------------------------------------------------
    public LevelData GetLevelDataByID( long id )
    {
        // Linear scan returning the first level with that ID, or null. Unlike the index lookup, it
        // needs mLevels loaded.
        for( int i = 0; i < mLevels.LevelsList.Count; i++ )
        {
            if( mLevels.LevelsList[i].ID == id )
            {
                return mLevels.LevelsList[i];
            }
        }

        return null;
    }
    
    //------------------------------------------------------
    public int GetLevelIndexFromUnorderedList( long id )
    {
        // Returns the position in LevelsList, or logs and returns -1 when the ID is absent.
        for( int i = 0; i < mLevels.LevelsList.Count; i++ )
        {
            if( id == mLevels.LevelsList[i].ID )
            {
                return i;
            }
        }

        Logger.Log("Error - Could not find Level ID: " + id + " in Game/GetLevelIndexFromUnordered List", 3, LogTag.Data);

        // Fail:
        return -1;
    }

    public int GetLevelIndexFromCurrentArea( long id )
    {
        // Position of the ID among the current chapter's markers, or -1 if none matches.
        for( int i = 0; i < ChapterList[CurrentArea].Markers.Count; i++ )
        {
            if( id == ChapterList[CurrentArea].Markers[i].Id )
            {
                return i;
            }
        }

        // Fail:
        return -1;
    }

    public int GetNextLevelIndexFromCurrentArea( long id )
    {
        // Finds the ID, then scans forward for the next LevelMarker: with markers L, X, L and the
        // ID at 0, it returns 2. A match at the last position returns that position, as does a
        // match with no later level marker. An ID that is not found leaves levelIndex at -1, so
        // the scan starts at 0 and returns the first level marker, or -1 if there is none.
        int levelIndex = -1;
        for( int i = 0; i < ChapterList[CurrentArea].Markers.Count; i++ )
        {
            if( id == ChapterList[CurrentArea].Markers[i].Id )
            {
                // First thing, save the current level properties if this id found..
                levelIndex = i;

                // Error handling if somehow searched for the last level of chapter as the target...
                if( levelIndex + 1 >= ChapterList[CurrentArea].Markers.Count )
                {
                    return levelIndex;
                }

                break;
            }
        }

        // Scan for the next level in the chapter...
        for( int i = levelIndex + 1; i < ChapterList[CurrentArea].Markers.Count; i++ )
        {
            // Only return with a level if it is a level marker - other markers are intentionally skipped...
            if( ChapterList[CurrentArea].Markers[i].Type == MarkerType.LevelMarker )
            {
                return i;
            }
        }

        // Failsafe - return the current level rather than -1 since current level has priority ( and since all levels should point to something)
        return levelIndex;
    }

    public IntroData GetIntroDataById( long id )
    {
        return null;
    }

    private void HandleMove( Move m )
    {
        // The board counts as unsettled until PriorityHandleBoardSettled runs; CurrentLevel must
        // exist when a move arrives.
        mTilesSettled = false;
        CurrentLevel.HandleMove( m );
    }

	public void ResetMoveTime()
	{
		mHint.ResetMoveTime();
	}

    /// <summary>
    /// Locates LastLevel among the current chapter's markers. If it is not found, the chapter's
    /// first LevelMarker starts. If a marker follows it, the marker right after it starts.
    /// Otherwise the chapter is done and the map opens at CurrentArea + 1. Marker IDs are turned
    /// into LevelsList indexes before TransitionToLevel.
    /// </summary>
    public void PlayNextLevel()
    {
        // Get the Index of the current level
        int currentLevelIndex = GetLevelIndexFromCurrentArea( LastLevel );

        int nextMarkerIndex = 0;

        // If the current level is not in this chapter, start the first level marker of the chapter
        if( currentLevelIndex < 0 )
        {
            // Stays 0 if the chapter has no level marker, in which case the lookup below logs and
            // yields -1.
            long nextMarkerID = 0;

            // Grab the first level marker ID we can find in this chapter...
            for( int i = 0; i < ChapterList[CurrentArea].Markers.Count; i++ )
            {
                if( ChapterList[CurrentArea].Markers[i].Type == MarkerType.LevelMarker )
                {
                    nextMarkerID = ChapterList[CurrentArea].Markers[i].Id;
                    break;
                }
            }

            // Get the Index of the next level marker
            nextMarkerIndex = GetLevelIndexFromUnorderedList( nextMarkerID );

            TransitionToLevel( nextMarkerIndex );
        }
        else if( ChapterList[CurrentArea].Markers.Count > currentLevelIndex + 1 )
        {
            // Increment the level marker index
            long nextMarkerID = ChapterList[CurrentArea].Markers[currentLevelIndex + 1].Id;

            // Get the Index of the next level marker
            nextMarkerIndex = GetLevelIndexFromUnorderedList( nextMarkerID );

            // Start the next level
            TransitionToLevel( nextMarkerIndex );
        }
        else
        {
            Logger.Log("You have completed the Chapter.", 2, LogTag.Default);

            // No more levels
            TransitionToMap( false, CurrentArea + 1 );
        }
    }

    // This Handles state effects that must be handled before any other logic when the board has settled.
    public void PriorityHandleBoardSettled()
    {
        // Board state, the move clock and the hints are updated before the level's own handler and
        // before the BoardSettled signal, so listeners see settled state.
        mTilesSettled = true;
        mLastMoveTime = GameTime;

        mHint.ResetMoveTime();
        mHint.EvaluatePossibleMatches();
        CurrentLevel.HandleBoardSettled();

        Signal.Send(SigType.BoardSettled);

    }

    public void StartHintManager()
    {
        mHint.Begin();
    }

    public void PostQuotePicToFacebook( PhraseData quote )
    {
        // The image URL is Globals.URL followed by QuoteCard_, the quote's UniqueID and .jpg, so
        // UniqueID 42 ends in QuoteCard_42.jpg. FeedShare gets empty strings for the target, link,
        // caption and media source, a fixed link name, and a callback that captures the quote.
        string name = "QuoteCard_";

        string contentURL = ( Globals.URL + name );
        Uri imageURL = new Uri( contentURL + quote.UniqueID + ".jpg" );

        FacebookDelegate<IShareResult> callback = result => ShareCallback(result, quote);
        
        FB.FeedShare(
            string.Empty, // toId
            null,
            string.Empty, // link
            "Unlocked this in Bold Moves today!", // linkName
            string.Empty, // linkCaption
            imageURL,
            string.Empty, // mediaSource
            callback
        );
    }

    void ShareCallback( IShareResult result, PhraseData phraseData )
    {
        Logger.Log( "ShareCallback", 1, LogTag.Default );

        // An error is logged and ends handling. A result that was not cancelled increments the
        // total share count and sends share telemetry for Facebook.
        if (result.Error != null)
        {
            Logger.Log( result.Error, 1, LogTag.Default );
            return;
        }

        Logger.Log( result.RawResult, 1, LogTag.Default );
        // OK - Note: Facebook doesn't store back end information when the user cancels...
        if (!result.Cancelled)
        {
            SaveUtils.IncTotalShareCount();
            TelemetryManager.ProcessShareQuote(phraseData, SocialPlatform.Facebook, string.Empty, string.Empty);
        }
    }

    //------------------------------------------------------
    public void HandleWin()
    {
        Logger.Log("Game Won!!!", 1, LogTag.Default);

        // Nothing happens without a running level.
        if( mLevel == null )
        {
            return;
        }

        DialogManager.Instance.Hide("GameHUD");

        //--Clear music stack incase we had to play a big hit that didnt get cleared
        MusicManager.Instance.LevelCompleteBegin();

        mHint.Stop();

        // Telemetry process for playing the first level
        if( Globals.FirstPlay )
        {
            // D4 pads the level order to four digits, so order 7 gives "Level0007_complete".
            TelemetryManager.ProcessFirstPlayEvent("Level" + GetUltimateLevelOrder(CurrentLevel.Data.ID).ToString("D4") + "_complete");
        }

        // With auto-play engaged the completion dialogs are skipped: results are processed
        // directly and LevelComplete is sent once the board settles.
        if( !AutoPlayEngaged )
        {
            // Only do this if the autoplayer is NOT engaged, if it is, the customer will be none the wiser....
            StartLevelCompleteSequence();
        }
        else
        {
            CurrentLevel.ProcessLevelResults();

            // Registered before CascadeLite runs. HandleWinOnSettle removes itself on the first
            // BoardSettled, so it sends LevelComplete only once per win.
            Signal.AddListener( SigType.BoardSettled, HandleWinOnSettle, true );
            CascadeUtil.CascadeLite();
        }
    }

    private void HandleWinOnSettle()
    {
        Signal.RemoveListener( SigType.BoardSettled, HandleWinOnSettle );

        Signal.Send(SigType.LevelComplete, Instance.CurrentLevel.Data.ID);
    }

    //------------------------------------------------------
    public void HandleTouch( Vector2 pos )
    {


    }

    //------------------------------------------------------
    public void HandleTilt( Vector3 tilt )
    {

    }

    //------------------------------------------------------
    public void UnlockAllLevels()
    {
        GameUtils.UnlockAllLevels();
    }

    //------------------------------------------------------
    public void UnlockCurrentLevel()
    {
        // The level played, or on the map the level the player stands on, gets a best score, as UnlockAllLevels gives them
        long levelID = mLevel != null ? mLevel.Data.ID : Progress.CurrentActiveLevel;
        // Builds a one-entry server-side score table keyed by the level's ultimate order, with a
        // random score from 100000 to 299999, since Range's int upper bound is exclusive. The
        // table is not empty, so SyncLocalAndServer takes the merge path, where SyncLevelScores
        // reads key N as LevelSequence position N-1 and copies the higher score into local save
        // data.
        Dictionary<string, int> localScores = new Dictionary<string, int>();
        localScores.Add( GetUltimateLevelOrder( levelID ).ToString(), UnityEngine.Random.Range( 100000, 300000 ) );

        Dictionary<string, int> aKindOfEmptyDictionary = new Dictionary<string, int>();
        // The same empty dictionary serves as both outputs, and the empty pack table means
        // SyncPacks changes nothing locally.
        SyncLocalAndServer( localScores, new Dictionary<string, int>(), ref aKindOfEmptyDictionary, ref aKindOfEmptyDictionary );
    }

    //------------------------------------------------------
    public void ClearLevel( bool killHUD, bool unloadBackground )
    {
        Logger.Log( "Clear Level -- Kill HUD: " + killHUD + " -- UnloadBG: " + unloadBackground, 1, LogTag.Default );
        // Tile actions are ended before the level terminates with the given flags; nothing happens
        // without a level.
        if( mLevel != null )
        {
            Instance.TileActions.ForceEndAllActions();
            mLevel.Terminate( killHUD, unloadBackground );
            mLevel = null;
        }
    }

    //------------------------------------------------------
    public void ExitToMain()
    {
        // Terminates any level with both flags true before showing the map for CurrentArea.
        if( mLevel != null )
        {
            mLevel.Terminate( true, true );
            mLevel = null;
        }

        // Go to the map
        ManageWorldMap( true );
    }

    //------------------------------------------------------
    public long AssignNewLevelID()
    {
        // The ID is the current UTC time packed by DateTime.ToBinary.
        DateTime now = DateTime.UtcNow;
        long ID = now.ToBinary();

        Logger.Log( "Time = " + ID.ToString(), 0, LogTag.Default );

        return ID;
    }

    //------------------------------------------------------
    public void WriteLevelsData()
    {
        // Serializes the whole levels data with "1" as the version argument.
        DataManager.Instance.SerializeAndSaveNewVersion<LevelsData>( DataType.Levels, mLevels , "1" );
    }

    //////////////////////New promote to Game instead of level/////////////////
    public void ManageWorldMap( bool show, int i_nextMap = -1 )
    {
        // Show true records the current chapter for failure fallback, removes the title screens,
        // picks the map scene and loads it with success and failure callbacks. Show false unloads
        // the map scene and removes the map dialogs.
        if( mDestination == null )
        {
            mDestination = new MapTransitionDestination();
        }

        // If we are entering the map...
        if(  show )
        {
            // Save the starting marker - just in case we abort at some point..
            mLastChapterIndex = CurrentArea;

            // Unload the start screen if needed
            RemoveStartScreen();

            // Hide the splash screen
            GameObject tempTitle = GameObject.Find( "TempTitle" );

            if( tempTitle != null )
            {
                tempTitle.SetActive( false );
            }

            string nextScene = string.Empty;

            // With a map override, CurrentArea takes i_nextMap only when it is a valid chapter
            // index (the setter ignores -1), and the override scene loads instead of a chapter
            // map.
            if( Globals.UseMapOverride )
            {
                CurrentArea = i_nextMap;
                nextScene = Globals.MapOverride;
            }
            else
            {
                if( i_nextMap == -1 )
                {
                    // Normal flow:
                    nextScene = ChapterList[CurrentArea].Data.Map;
                }
                else
                {
                    // With 3 chapters, i_nextMap 2 switches to chapter 2, while 3 logs an error
                    // and reloads the current chapter's map.
                    if( i_nextMap >= 0 && i_nextMap < ChapterList.Count )
                    {
                        CurrentArea = i_nextMap;
                        nextScene = ChapterList[i_nextMap].Data.Map;
                    }
                    else
                    {
                        Logger.Log("Error - Chapterlist map index out of range - reverting to last chapter", 3, LogTag.Map);
                        nextScene = ChapterList[CurrentArea].Data.Map;
                    }

                }
            }

            // Don't die if the external scene is not there
            if( !Application.CanStreamedLevelBeLoaded(nextScene) )
            {
                // Show the loading screen:
                Logger.Log("Scene is not already loaded: Show Loading Screen", 1, LogTag.Dialogs);
                // The loading screen is shown only when CanStreamedLevelBeLoaded reports false;
                // HandleSuccessMapLoad removes it.
                DialogManager.Instance.Show("LoadScreenDialog");
            }

            SceneManager.Instance.LoadScene( nextScene, false, HandleSuccessMapLoad, HandleFailedMapLoad );
        }

        // If we are leaving the map..
        else
        {
            // Pick the map scene to unload
            string mapSceneName = string.Empty;
            // When leaving, the map scene is chosen the same way, with i_nextMap, when given,
            // selecting the chapter whose map is unloaded.
            if( Globals.UseMapOverride )
            {
                mapSceneName = Globals.MapOverride;
            }
            else
            {
                if( i_nextMap != -1 )
                {
                    mapSceneName = ChapterList[i_nextMap].Data.Map;
                }
                else
                {
                    mapSceneName = ChapterList[CurrentArea].Data.Map;
                }
            }

            // Properly unload the scenes -- this should remove the map when leaving the map.
            SceneManager.Instance.UnloadScene( mapSceneName );

            // Remove all the texts
            DialogManager.Instance.Remove("MapHUD");
            DialogManager.Instance.Remove("MapQuoteDialog");
            DialogManager.Instance.Remove("MenuPanelDialog");
        }
    }

    public void LoadMapInBackground( System.Action onComplete )
    {
        // Loads the current map with no loading screen, destination handling or failure callback;
        // only onComplete runs after it.
        string nextScene = string.Empty;

        if( Globals.UseMapOverride )
        {
            nextScene = Globals.MapOverride;
        }
        else
        {
            nextScene = Instance.ChapterList[Instance.CurrentArea].Data.Map;
        }

        SceneManager.Instance.LoadScene( nextScene, false, onComplete, null );
    }

    public void TransitionFromLevelCompleteToMap()
    {
        // Fades the level background over 1 second, reveals the quote on the map if a map manager
        // exists, and shows the map HUD dialogs.
        Logger.Log("Transitioning to Map", 0, LogTag.Default);

        CurrentLevel.HideBackground(1f);

        if( CurrentMapManager != null )
        {
            CurrentMapManager.AnimateQuoteReveal( 0f, 1.0f, 1.0f, false );
        }

        // Show the HUD dialogs
        DialogManager.Instance.Show("MapHUD");
        DialogManager.Instance.Show("MenuPanelDialog");
    }

    public void TransitionToSliceOnMap( int pie, int slice )
    {
        // Inside the current chapter, with a live map manager, the map just slides to the slice.
        // Otherwise the slice is stored as the pending destination with the slice flag set, and a
        // map transition to its chapter begins.
        int areaIndex = Progress.GetAreaOfSlice( pie, slice );

        // The map manager may have been cleaned up by clearing the map/scene, so only slide if it is still there.
        bool currentChapter = (areaIndex == Instance.CurrentArea);

        if( currentChapter && Instance.CurrentMapManager != null  )
        {
            Instance.CurrentMapManager.SlideToSlice( pie, slice );
        }
        else
        {
            mDestination = new MapTransitionDestination( pie, slice );
            mDestinationIsSlice = true;

            // The slice is in a different chapter
            Logger.Log("The destinantion is not in this chapter.", 2, LogTag.Map);
            Instance.TransitionToMap( true, areaIndex);
        }
    }

    public void TransitionToPercentOnMap( int chapter, float percent )
    {
        // Same pattern for a percent along a chapter; the slice flag is cleared so
        // HandleSuccessMapLoad reaches the percent branch.
        bool currentChapter = (chapter == Instance.CurrentArea);

        if( currentChapter &&  Instance.CurrentMapManager != null )
        {
            Instance.CurrentMapManager.SlideToPercent( percent );
        }
        else
        {
            mDestination = new MapTransitionDestination( percent );
            mDestinationIsSlice = false;
            Logger.Log("The destinantion is not in this chapter.", 2, LogTag.Map);
            Instance.TransitionToMap( true, chapter);
        }
    }
    
    public void TransitionToLevelOnMap( long id )
    {
        // Same pattern for a level marker; HandleSuccessMapLoad checks LevelId before any slice.
        int chapterIndex = Progress.GetAreaOfMarkerId( id );
        bool currentChapter = (chapterIndex == Instance.CurrentArea);


        if( currentChapter && Instance.CurrentMapManager != null )
        {
            Instance.CurrentMapManager.SlideToMarkerId( id );
        }
        else
        {
            Logger.Log("The destinantion is not in this chapter.", 2, LogTag.Map);
            mDestination = new MapTransitionDestination( id );
            Instance.TransitionToMap( true, chapterIndex );
        }
    }
	
	void LoadAutoPlayHistory()
	{
		// Falls back to an empty history when the resource yields null.
		AutoPlayHistory = DataManager.Instance.GetFromResources<AutoPlayerHistoryData>( DataType.AutoPlayHistory, "x" );
		
		if(AutoPlayHistory == null)
		{
			AutoPlayHistory = new AutoPlayerHistoryData();
		}
	}

    public string GetToolTipText( string name )
    {
        // Missing tutorials or tooltip names return fixed message strings rather than null.
        if( Tutorials == null )
        {
            return "No Tooltip found: Tutorials are not enabled!";
        }
        else
        {
            if( Tutorials.ToolTips.ContainsKey(name) )
            {
                return Tutorials.ToolTips[name];
            }
            else
            {
                return "No Tooltip found: Tooltip name not in list!";
            }
        }
    }

    public void PrintLevelSaveProgress()
    {
        // Logs each LevelSequence ID with its saved score, one line per level.
        StringBuilder builder = new StringBuilder("LEVEL SAVE PROGRESS\n");

        for( int i = 0; i < LevelSequence.Count; ++i )
        {
            LevelSaveData levelSave = SaveUtils.GetLevelSaveData( LevelSequence[i] );

            builder.Append( "     Level " + LevelSequence[i] + " - Score: " + levelSave.Score + "\n");
        }

        Logger.Log( builder.ToString(), 2, LogTag.Default );
    }

    // Handle a failed map load - otherwise the user would wait forever
    private void HandleFailedMapLoad()
    {
        // First, tell the user there is a problem:
        GenericDialogController p;
        // Shows a network message, unloads the map, clears the loading flag and retries the
        // chapter recorded in mLastChapterIndex. A second failure goes to
        // HandleCompleteMapLoadFailure.
        p = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
        p.SetData("Connect to network for next chapter.", null);
        
        Instance.ManageWorldMap(false);
        // Mark the screen environment loading
        SceneManager.Instance.Loading = false;

        // Try to load the last chapter's scene
        string scene = ChapterList[mLastChapterIndex].Data.Map;
        CurrentArea = mLastChapterIndex;
        SceneManager.Instance.LoadScene( scene, false, HandleSuccessMapLoad, HandleCompleteMapLoadFailure );
    }

    private void HandleCompleteMapLoadFailure()
    {
        // Mark the screen environment loading
        SceneManager.Instance.Loading = false;

        // After the retry also fails, the default map is loaded with the same success handler.
        Instance.ManageWorldMap(false);

        Logger.Log("Map Failed to Load, Reverting to default map for now", 3, LogTag.FileLoading);
        
        // Load the default map for now
        SceneManager.Instance.LoadDefaultMap(false, HandleSuccessMapLoad);
    }

    private void HandleSuccessMapLoad()
    {
        // Mark the screen environment loading complete
        Logger.Log("Finished Map Load, Removing Screen Transition", 1, LogTag.FileLoading);
        // Clears the loading flag and shows the map HUD and menu panel, with the retention setup
        // when a reward is due. The ScreenTransition dialog is removed 0.25 seconds later.
        SceneManager.Instance.Loading = false;

        // First Off, show the map:
        DialogManager.Instance.Show("MapHUD");

        if (Retention.GiveReward())
        {
            DialogManager.Instance.SetUpAndShowDialog<MenuPanelController> ("MenuPanelDialog", (MenuPanelController mp) =>
            {
                mp.RetentionInitialize ();
            });
        }
        else
        {
            DialogManager.Instance.Show("MenuPanelDialog");
        }
        // Remove the loading screen
        DialogManager.Instance.Remove("LoadScreenDialog");

        // remove the screentransition ( stay higher than regular map.)
        Wait.For( 0.25f, ()=>{ DialogManager.Instance.Remove("ScreenTransition"); } );

        // Without a map manager, the pending destination is dropped so it cannot apply to a later
        // load.
        if( CurrentMapManager == null )
        {
            Logger.Log("Error In Handle Successful Map Load. Current Map Manager is NULL.", 3, LogTag.Map);
            mDestination = null;
            mDestinationIsSlice = false;
            return;
        }

        // Do special transitions
        if( mDestination == null || mDestination.Current)
        {
            // Destinations are tried in priority order: none or Current goes to the current
            // marker, then a nonzero LevelId, then a slice (flagged, or with pie and slice both
            // nonzero), else the stored percent. A destination built from pie 1, slice 0 still
            // reaches AnimateToSlice through the flag.
            CurrentMapManager.AnimateToCurrentMarker();
        }
        else if( mDestination.LevelId != 0)
        {
            CurrentMapManager.AnimateToLevel( mDestination.LevelId );
        }
        else if(mDestinationIsSlice || (mDestination.Pie != 0 && mDestination.Slice != 0))
        {
            CurrentMapManager.AnimateToSlice( mDestination.Pie, mDestination.Slice );
        }
        else
        {
            CurrentMapManager.AnimateToPercent( mDestination.Percent );
        }

        // Every successful load consumes the destination.
        mDestination = null;
        mDestinationIsSlice = false;
    }

    public static void GetLocalLevelData( ref Dictionary<string, int> o_levelData )
    {
        // Keys are the 1-based LevelSequence position as text and values the saved score, with
        // unscored levels left out: a score of 300 on the third level adds "3" mapped to 300.
        // Existing keys are overwritten.
        for( int i = 0; i < Instance.LevelSequence.Count; ++i )
        {
            LevelSaveData saveLevelData = SaveUtils.GetLevelSaveData( Instance.LevelSequence[i] );

            if( saveLevelData.Score > 0 ){

                string index = (i + 1).ToString();

                if( o_levelData.ContainsKey(index) ){
                    o_levelData[index] = saveLevelData.Score;
                }
                else{
                    o_levelData.Add(index, saveLevelData.Score);
                }
            }
        }
    }

    public static void GetLocalPieData( ref Dictionary<string, int> o_PieData )
    {
        // Keys are "pie:slice" and values the slice theme as an int. Slice 0:0 and slices still on
        // the Start theme are left out, so the table holds only changed slices.
        for( int i = 0; i < Instance.Progress.Pies.Count; ++i )
        {
            for( int p = 0; p < Instance.Progress.Pies[i].Slices.Count; ++p )
            {
                // Add new pies to the slots that are different that the default
                if( i == 0 && p == 0 )
                {
                    continue;
                }

                if( Instance.Progress.Pies[i].Slices[p].Theme != LifeFocusType.Start )
                {
					string index = i + ":" + p;
					int value = (int)Instance.Progress.Pies[i].Slices[p].Theme;
                    if( o_PieData.ContainsKey( index )){
						o_PieData[index] = value;
                    }
                    else{
						o_PieData.Add(index, value);
                    }
                }
            }
        }
    }

    public static bool LocalHasData()
    {
        // True when any level in LevelSequence has a score, or any slice other than 0:0 has moved
        // off the Start theme.
        bool foundScores = false;
        // Test for any level greater than 0
        for( int i = 0; i < Instance.LevelSequence.Count; ++i )
        {
            LevelSaveData saveLevelData = SaveUtils.GetLevelSaveData( Instance.LevelSequence[i] );
            if( saveLevelData.Score > 0 ){
                foundScores = true;
                break;
            }
        }

        // Test for any non start slice
        for( int i = 0; i < Instance.Progress.Pies.Count; ++i )
        {
            for( int s = 0; s < Instance.Progress.Pies[i].Slices.Count; ++s )
            {
                if( i == 0 && s == 0)
                {
                    continue;
                }

                if( Instance.Progress.Pies[i].Slices[s].Theme != LifeFocusType.Start )
                {
                    foundScores = true;
                    break;
                }
            }
        }
        
        return foundScores;
    }

    private static bool SyncLevelScores( Dictionary<string, int> i_server, 
                                 ref Dictionary<string, int> o_dirty, ref bool updateMap )
    {
        // Merges server level scores into local save data and collects the local scores the server
        // lacks. It returns true when o_dirty gained or raised an entry, and reports local changes
        // through updateMap.
        bool serverDirty = false;
        bool clientDirty = false;

        // Find any levels the server has that the phone doesn't, or has more than the phone... If the phone has greater scores, consider upgrading them...
        foreach( KeyValuePair<string, int> ls in i_server )
        {
            // Keys are 1-based LevelSequence positions, so "1" maps to index 0; keys outside the
            // sequence and zero scores are skipped, and int.Parse throws on non-numeric keys.
            int key = int.Parse(ls.Key) - 1;

            if (key < 0 || key >= Instance.LevelSequence.Count)
            {
                continue;
            }

            if( ls.Value == 0 )
            {
                continue;
            }

            // Get the local version
            long lzID =  Instance.LevelSequence[int.Parse(ls.Key) - 1];
            LevelSaveData lsave = SaveUtils.GetLevelSaveData( lzID );


            // if the local is less, copy the server to local
            if( lsave.Score < ls.Value && ls.Value > 0 )
            {
                // Kinda ugly - everything else was already set, and up to date...
                lsave.Score =  ls.Value;

                // A higher server score has already been copied into the local record; levels
                // missing from LevelsList stop here before the save call.
                LevelData lzData = Instance.GetLevelDataByID( lzID );

                if( lzData == null )
                {
                    continue;
                }

                // Copy the star count...
                int starIndex = lsave.StarCount;
                // The star count is the number of StarGoals the score strictly exceeds, minus one.
                // With goals 100, 200, 300 and a score of 250, two goals are passed and the count
                // becomes 1, but only if that is higher than the saved count.
                int calcIndex = 0;

                for( int i = 0; i < lzData.StarGoals.Count; ++i )
                {
                    if (lsave.Score > lzData.StarGoals[i])
                    {
                        calcIndex++;
                    }
                }

                if( calcIndex - 1 > starIndex ){
                    lsave.StarCount = calcIndex-1;
                }

                // Saved with false as the last argument; UpdateLevelChanges commits all changes
                // once after the loop.
                Instance.Progress.SaveLevelProgress( lzID, lsave.Score, lsave.StarCount, false );

                // We are changing level data in the client:
                clientDirty = true;
            }

            else if( lsave.Score > ls.Value && lsave.Score > 0 )
            {
                // The phone says push to the server
                if( o_dirty.ContainsKey( ls.Key ) )
                {
                    // When the key is already queued, it is only raised, so o_dirty always holds
                    // the highest local score seen.
                    if( o_dirty[ls.Key] < lsave.Score )
                    {
                        o_dirty[ ls.Key ] = lsave.Score;
                        serverDirty = true;
                    }
                }
                else
                {
                    o_dirty.Add( ls.Key , lsave.Score );
                    serverDirty = true;
                }
            }
        }


        // Find any levels the phone has that the server does not, and push them to the dirty list
        Dictionary<string, int> localLevels = new Dictionary<string, int>();
        // Second pass: scored local levels whose key the server lacks entirely are queued for the
        // server in the same way.
        GetLocalLevelData( ref localLevels );
        foreach( KeyValuePair<string, int> ls in localLevels )
        {
            if( !i_server.ContainsKey( ls.Key ) )
            {
                // The phone says push to the server
                if( o_dirty.ContainsKey( ls.Key ) )
                {
                    if( o_dirty[ls.Key] < ls.Value )
                    {
                        o_dirty[ ls.Key ] = ls.Value;
                        serverDirty = true;
                    }
                }
                else
                {
                    o_dirty.Add( ls.Key , ls.Value );
                    serverDirty = true;
                }
            }
        }

        // Commit changes to the progress manager
        if( clientDirty )
        {
            Instance.Progress.UpdateLevelChanges();
        }

        // Return if the server is dirty
        updateMap = clientDirty;
        // The return value means the server needs updating, while updateMap means local data
        // changed.
        return serverDirty;
    }

    private static bool SyncPacks( Dictionary<string, int> i_server, 
                                 ref Dictionary<string, int> o_dirty, ref bool updateMap )
    {
        bool serverDirty = false;
        bool clientDirty = false;
        // Find any packs the server has that the phone doesn't, or has more than the phone...

        foreach( KeyValuePair<string, int> serverSlice in i_server )
        {
            // Keys are "pie:slice"; a key without a colon makes the second index lookup throw.
            string[] key = serverSlice.Key.Split(':');

            // Validate index
            int pie = int.Parse( key[0] );
            int slice = int.Parse( key[1] );

            // Test for local change
            SliceSaveData localData = SaveUtils.GetSliceSaveData( pie, slice );

            // Any difference from the server makes the server theme win and overwrite the local
            // slice.
            if( (int)(localData.Theme) != serverSlice.Value )
            {
                clientDirty = true;

                // Push new to local version
                Instance.Progress.SaveThemeProgress( pie,
                                                    slice,
                                                    (LifeFocusType)serverSlice.Value, false );
            }

        }

        Dictionary<string, int> pies = new Dictionary<string, int>();
        GetLocalPieData( ref pies );
        // Changed local slices that the server lacks are queued for the server; unlike the level
        // merge, an existing queued value is replaced and not compared.
        foreach( KeyValuePair<string, int> ls in pies )
        {
            if( !i_server.ContainsKey( ls.Key ) )
            {
                // Special case- ignore the starting chapter
                if( ls.Key == "0:0" )
                {
                    continue;
                }

                serverDirty = true;

                // The phone says push to the server
                if( o_dirty.ContainsKey( ls.Key ) )
                {
					o_dirty[ ls.Key ] = ls.Value;
                }
                else
                {
					o_dirty.Add( ls.Key , ls.Value );
                }
            }
        }

        // Commit changes to the progress manager
        if( clientDirty )
        {
            Instance.Progress.UpdateThemeChanges();
        }

        // Combined with any local level change from SyncLevelScores, so the map refreshes if
        // either merge touched local data.
        updateMap = updateMap || clientDirty;
        return serverDirty;
    }


    public static bool SyncLocalAndServer( Dictionary<string, int> server_levels, 
                                          Dictionary<string, int> server_packs,
                                          ref Dictionary<string, int> o_levels,
                                          ref Dictionary<string, int> o_packs )
    {
        // When the server has no level scores, all local data is queued for upload, map refresh is
        // requested and the return value is true only if local data exists. Otherwise both merges
        // run, with cd collecting whether the server needs updates and sd whether local data
        // changed.
        bool sd = false;
        bool cd = false;
        // CompareProfiles
        if( server_levels.Count == 0 )
        {
            // Server is empty, push everything up!
            sd = true;
            GetLocalLevelData( ref o_levels );
            GetLocalPieData( ref o_packs );
            cd = LocalHasData();
        }
        else
        {
            // 2 - Check levels:
            cd = SyncLevelScores( server_levels, ref o_levels, ref sd );
            // The non-short-circuit |= means SyncPacks always runs, even when the level merge
            // already returned true.
            cd |= SyncPacks( server_packs, ref o_packs, ref sd );
        }

        // Local changes only refresh progress and reopen the map when the game is currently on the
        // map, at the player's current chapter.
        if( sd && Instance.CurrentState == GameState.Map )
        {
            Instance.Progress.VerifyInitialSliceData();
            Instance.Progress.UpdateAllProgress();
            Instance.Progress.RefreshAllContent();

            Instance.TransitionToMap( true, Instance.Progress.CurrentPlayerMarker.Chapter );
        }

        // Callers use the result to decide whether to send o_levels and o_packs to the server.
        return cd;
    }

    public static void UpdateLocalDataFromServer( Dictionary<string, int> server_levels, Dictionary<string, int> server_packs )
    {
        // Unlike SyncLocalAndServer, this adopts higher server scores and every differing slice
        // theme without queuing pack uploads, and sends any higher local level scores back itself
        // through a profile update.
        Logger.Log("Updating local files from server", 1, LogTag.Default);

        bool localLevelsDirty = false;
        Dictionary<string, int> localLevelsToUpdate = new Dictionary<string, int>();
        // Handle server levelscores different than local
        foreach( KeyValuePair<string, int> ls in server_levels )
        {
            int key = int.Parse(ls.Key) - 1;

            if (key < 0 || key >= Instance.LevelSequence.Count)
            {
                continue;
            }

            long lzID = Instance.LevelSequence[key];
            LevelSaveData lsave = SaveUtils.GetLevelSaveData( lzID );

            if( lsave.Score < ls.Value && ls.Value > 0)
            {
                // One or more local level scores needs to be updated
                lsave.Score = ls.Value;
                // Here the star count is computed from the server score, with the same rule as
                // SyncLevelScores: goals strictly exceeded, minus one, kept only if higher than
                // the saved count.
                localLevelsDirty = true;
                
                // Calculate new star count and check against server star count before save... ( lazy ) - don't overwrite more recent saves from the server
                LevelData lzData = Instance.GetLevelDataByID( lzID );

                if( lzData == null )
                {
                    continue;
                }
                
                // Copy the star count...
                int starIndex = lsave.StarCount;
                int calcIndex = 0;
                
                for( int i = 0; i < lzData.StarGoals.Count; ++i )
                {
                    if (ls.Value > lzData.StarGoals[i])
                    {
                        calcIndex++;
                    }
                }
                
                if( calcIndex - 1 > starIndex ){
                    lsave.StarCount = calcIndex-1;
                }
                
                Instance.Progress.SaveLevelProgress( lzID, ls.Value, lsave.StarCount, false );
                
            }
            else if( ls.Value < lsave.Score && lsave.Score > 0 )
            {
                // Server doesn't have the very latest values, get them from local...
                localLevelsToUpdate.Add(ls.Key, lsave.Score);
            }
        }

        // Handle server packscores different than local
        bool localPacksDirty = false;
        foreach( KeyValuePair<string, int> ps in server_packs )
        {
            string[] key = ps.Key.Split(':');
            
            // Validate index
            int pie = int.Parse( key[0] );
            int slice = int.Parse( key[1] );
            
            // Test for local change
            SliceSaveData localData = SaveUtils.GetSliceSaveData( pie, slice );
            
            // The server theme overwrites any differing local slice.
            if( (int)(localData.Theme) != ps.Value )
            {
                Logger.Log("UPDATE LOCAL SLICE FROM SERVER", 1, LogTag.Default);
                localPacksDirty = true;
                
                // Push new to local version
                Instance.Progress.SaveThemeProgress( pie,
                                                    slice,
                                                    (LifeFocusType)ps.Value, false );
            }
        }

        // A pack change runs the full progress update, which here stands in for the level-only
        // update; UpdateLevelChanges runs only when levels alone changed.
        if (localPacksDirty)
        {
            Instance.Progress.UpdateAllProgress();
        }
        else if (localLevelsDirty)
        {
            Instance.Progress.UpdateLevelChanges();
        }
        
        Logger.Log( "Merge of server and local complete", 1 , LogTag.Default );

        // Now if there are some dirty levels
        if( localLevelsToUpdate.Count > 0 )
        {
            // Only the LEVEL section of the profile is sent, holding the local scores that beat
            // the server's.
            Logger.Log( "Updating Server with new level scores", 1 , LogTag.Default );

            // Update the server profile
            ServerManager.Instance.PUTUpdateProfile( ProfileResponse.eInclude.LEVEL, localLevelsToUpdate, null );
        }
    }
}
