/*
 * Holds the runtime state of one loaded level and connects it to input, the tile managers and the
 * rest of the game. Initialize stores the LevelData, subscribes the touch, release, swipe and
 * boost handlers through Signal, sets up the phrase, item, letter, dispenser, objective, firefly
 * and score managers, builds the board, and leaves the level Locked until Resume or ForcePlay
 * moves it to Playing. A state machine with string-named states decides which input handlers act.
 * TouchDown, Release and Swipe share mActiveTile to turn a touch and a swipe into a swap.
 * Terminate reverses the subscriptions and tears the managers down, while EndLevel, LevelGiveUp
 * and LevelContinue drive the end of a level.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Cached in-memory copy of any given level.
/// </summary>
public class Level
{
    /// <summary>
    /// Assigned by InitializeForEditor or by the scene-load failure fallback; Terminate unloads the
    /// scene by this name when asked to unload the background.
    /// </summary>
    public string LoadedSceneName { get; set; }
    /// <summary>
    /// The actual start state.
    /// </summary>
    private StateMachine            mStates;
    /// <summary>
    /// A copy of their Data which determines how the level is built.
    /// </summary>
    public LevelData                Data { get; set; }
    /// <summary>
    /// Filled from Data.GetSpawnData() in Initialize; InitializeForEditor leaves it as it was.
    /// </summary>
    public NewSpawnerData           Spawners { get; set; }
    /// <summary>
    /// Manages all dependent aspects of the game objectives.
    /// </summary>
    private ObjectiveManager        mObjectives = new ObjectiveManager();
    /// <summary>
    /// Manages all dependent aspects of the board itself.
    /// </summary>
    private Layout                  mLayout = new Layout();
    /// <summary>
    /// Manages all dependend aspects of the loaded quote for the level.
    /// </summary>
    private Phrase                  mPhrase = new Phrase();
    /// <summary>
    /// Manages all score related dependent aspects.
    /// </summary>
    private ScoreKeeper             mScore = new ScoreKeeper();

    /// <summary>
    /// The tile the player is holding. TouchDown sets it only while Playing, and Release, Swipe or
    /// QuickReleaseActiveTile clear it; null means nothing is held.
    /// </summary>
    private GameTile                mActiveTile;
    /// <summary>
    /// Copied from level.Name in Initialize only, so it keeps its previous value on the editor
    /// path.
    /// </summary>
    private string                  mName;
    
    /// <summary>
    /// Reset to zero by Initialize and by UseGuess(true); nothing in this class increments it.
    /// </summary>
    private int                     guessColorCount = 0;
    /// <summary>
    /// Read by GuessAllClear; Initialize and UseGuess set it to false.
    /// </summary>
    private bool                    guessActive = false; 

    /// <summary>
    /// Exposed through ItemCount so outside code can read and write it; this class never changes it
    /// itself.
    /// </summary>
    private int                     mCurrentItemCount = 0;

    /// <summary>
    /// Counts LevelContinue calls; Initialize resets it to zero.
    /// </summary>
    private int                     mContinueCount;
    /// <summary>
    /// Incremented by SolveContinue; Initialize does not reset it.
    /// </summary>
    private int                     mSolveContinueCount = 0;
    /// <summary>
    /// Grid index of the held tile, or -1 when no tile is held.
    /// </summary>
    public int ActiveTileIndex
    {
        get
        {
            if(mActiveTile != null)
                return mActiveTile.Index;
            else
                return -1;
        }
    }
    public ObjectiveManager Goals
    {
        get { return mObjectives; }
    }
    public Layout Board
    {
        get { return mLayout; }
    }
    public Phrase Quote
    {
        get { return mPhrase; }
    }
    public StateMachine States
    {
        get { return mStates; }
    }
    /// <summary>
    /// Reading returns the state machine's current state name. Writing goes through SetState,
    /// whereas Pause, Resolve, Resume, ForcePlay and EndLevel call ForceSetState directly.
    /// </summary>
    public string LevelState
    {
        get { return mStates.CurrentState; }
        set { mStates.SetState(value); }
    }
    public int CurrentScore
    {
        get { return mScore.TotalScore; }
    }
    public ScoreKeeper LevelScore
    {
        get { return mScore; }
    }
    public string Name
    {
        get { return mName; }
    }
    /// <summary>
    /// Returns a fresh GamePlayData when no Data is loaded, so callers never get null because of a
    /// missing level.
    /// </summary>
    public GamePlayData             GamePlay    { get { return Data != null ? Data.GamePlay : new GamePlayData();  } }
    /// <summary>
    /// Tells whether you've made a guess
    /// </summary>
    public bool GuessActive
    {
        get { return guessActive; }
    }
    /// <summary>
    /// Tells how many items you currently have to play with
    /// </summary>
    public int ItemCount
    {
        get { return mCurrentItemCount; }
        set { mCurrentItemCount = value; }
    }
    /// <summary>
    /// Only stored here; no code in this class reads it.
    /// </summary>
    public Vector3 GuessTarget { get; set; }
    public int ContinueCount
    {
        get { return mContinueCount; }
    }
    public int SolveContinueCount
    {
        get { return mSolveContinueCount; }
    }

    /// <summary>
    /// Set to true only by EndInitialization; Initialize leaves it unchanged.
    /// </summary>
    private bool                    mInitComplete;
    public ControlledDropItemManager DropItemManager
    {
        get
        {
            return mDropItemManager;
        }
    }

    public ConsumerManager FlowerManager
    {
        get
        {
            return mConsumerManager;
        }
    }

    public FireFlyManager FlyManager
    {
        get
        {
            return mFireFlyManager;
        }
    }

    public LetterTileManager LetterManager
    {
        get
        {
            return mLetterItemManager;
        }
    }

    public DispenserManager Dispensers
    {
        get
        {
            return mDispenserManager;
        }
    }

    /// <summary>
    /// When this is true, the HUD is busy busy getting things done.
    /// </summary>
    public bool Solving { get; set; }
    public bool InitComplete
    {
        get { return mInitComplete; }
    }

    private ControlledDropItemManager mDropItemManager;

    /// <summary>
    /// Vertical space left over once the quote, board, header, footer and solve button are placed.
    /// BuildGameBoard computes it and clamps it at zero.
    /// </summary>
    public float BoardGaps;

        /// <summary>
        /// Created in Initialize only when null. Update and TouchDown use it only while LevelState
        /// is "Selecting".
        /// </summary>
        SelectableManager               mSelectables;
        /// <summary>
        /// Tile groups keyed by their Index. Both initialize paths recreate it empty before
        /// BuildGameBoard, so the group methods need one of them to have run first.
        /// </summary>
        System.Collections.Generic.Dictionary<int, BaseTileGroup>       mGroups;
        /// <summary>
        /// Created in Initialize but not on the editor path. FindThornsIndexFromList is the only
        /// caller that returns early when it is null.
        /// </summary>
        VirusManager                    mVirusManager;
        ConsumerManager                 mConsumerManager;
        FireFlyManager                  mFireFlyManager;
        LetterTileManager               mLetterItemManager;
        DispenserManager                mDispenserManager;


        GameObject                      mMoveResolveEffect;

        /// <summary>
        /// Cue IDs passed to AudioManager.StopCue in Terminate.
        /// </summary>
        int mBackgroundAudioID = 0;
        int mBackgroundAmbienceID = 0;

        private int mSecondsRemaining;

        public int MovesRemainingBeforeWinResolve = 0;

        public bool GuessHudActive = false;


        /// <summary>
        /// Records whether the last TouchDown hit the solve button, so that Release forwards the
        /// matching release to Goals.HandleSolveRelease.
        /// </summary>
        private bool mTouchingSolveButton;

        /// <summary>
        /// The default constructor just sets the default level state, and a reset
        /// of the game timers.
        /// </summary>
        public Level()
        {
            // The state machine is built here rather than in Initialize, so LevelState, Lock and
            // Pause work on a Level that was never initialized; GameUnready has an empty body.
            mActiveTile = null;
            SetStateData();
            GameUnready();
        }

        /// <summary>
        /// Sets the initial level state data; which is handled by a state machine.
        /// </summary>
        private void SetStateData()
        {
            // Only Paused and Playing get handlers, an enter handler for each plus an exit handler
            // for Playing; the other five states are bare names.
            mStates = new StateMachine("Level");
            mStates.CreateState("Paused");
            mStates.CreateState("Playing");
            mStates.CreateState("Locked");
            mStates.CreateState("Selecting");
            mStates.CreateState("Stopped");
            mStates.CreateState("Loading");
            mStates.CreateState("MoveResolve");

            mStates.GetState("Paused").OnEnter = this.EnterPaused;
            mStates.GetState("Playing").OnEnter = this.EnterPlaying;
            mStates.GetState("Playing").OnExit = this.ExitPlaying;
        }

        /// <summary>
        /// Loads  the data; matching up each part with the appropriate manager
        /// and calculates scores.
        /// </summary>
        /// <param name="level"></param>
        public void Initialize(LevelData level)
        {
            // Steps depend on each other: the phrase must exist before the letter manager and the
            // board height calculation, and the board must exist before the phrase starts.
            Logger.Log("Initializing Level " + level.Name, 1, LogTag.Default);

            // Data has to be assigned before GetSpawnData and before any manager that reads the
            // level.
            Data = level;
            Spawners = Data.GetSpawnData();
            mName = level.Name;
            guessActive = false;
            this.Solving = false;

            // Terminate removes all four of these subscriptions.
            Signal.AddListener<Vector2>(SigType.TouchDown, this.TouchDown, true);
            Signal.AddListener<Vector2>(SigType.Release, this.Release, true);
            Signal.AddListener<Vector2, Vector2>(SigType.Swipe, this.Swipe, true);

            Signal.AddListener<Boost>(SigType.Boost, this.HandleBoost, true);

            // Initialized before the letter manager, which receives Quote.Data, and before
            // BuildGameBoard, which measures the quote height.
            mPhrase.Initialize(level.ID);

            // Each manager is created only when missing, so a Level reused for a new level keeps
            // its manager instances and only reinitializes them.
            if(mDropItemManager == null)
                mDropItemManager = new ControlledDropItemManager();
            mDropItemManager.Initialize(level);

            if(mLetterItemManager == null)
                mLetterItemManager = new LetterTileManager();
            mLetterItemManager.Initialize(level, Quote.Data);

            // The consumer manager is only created here, not initialized.
            if(mConsumerManager == null)
                mConsumerManager = new ConsumerManager();


            // The cascade state is reset before the board is built, so the new board starts from a
            // clean cascade.
            CascadeUtil.ResetCascade();

            Board.Initialize();
            // A fresh group table is needed before BuildGameBoard, which may register groups
            // through AddGroup.
            mGroups = new Dictionary<int, BaseTileGroup>();
            BuildGameBoard(level, false);
            mPhrase.StartPhrase();
            if(mDispenserManager == null)
                mDispenserManager = new DispenserManager();
            mDispenserManager.Initialize( level );

            // Seed all objective stat trackers.
            mObjectives.Initialize( level );

            if(mFireFlyManager == null)
                mFireFlyManager = new FireFlyManager();
            mFireFlyManager.Initialize(level);
            // Score and continue counters start from zero for each level.
            mScore.Initialize();
            guessColorCount = 0;
            mContinueCount = 0;

            if(mSelectables == null)
                mSelectables = new SelectableManager();

            if(mVirusManager == null)
                mVirusManager = new VirusManager();

            TelemetryManager.StartLevelSession();

            // The player save record's "DoomedToLoseLife" field is set to true as soon as the
            // level starts.
            SaveLoadManager.SaveLoadField doomedToLoseLife = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("DoomedToLoseLife", true);

            doomedToLoseLife.Boolean = true;

            // The level stays "Locked" so touches and swipes are ignored until Resume or ForcePlay
            // switches it to Playing.
            Lock();
            this.BoosterPauseTimer = false;
            // The parent object for removable objects is created only once, on the first level
            // that finds it missing.
            if(Game.Instance.ParentRemoveableObjects == null)
            {
                Game.Instance.CreateParentRemoveableObjects();
            }
            Game.Instance.SetState(GameState.Level);
            
        }

        /// <summary>
        /// A lighter setup for the editor: it loads the "EditorEnvironment" scene, builds the board
        /// in editor mode and sets up dispensers. It subscribes only TouchDown and Release, and
        /// creates no letter, drop, virus, consumer or selectable managers.
        /// </summary>
        public void InitializeForEditor(LevelData level)
        {
            Logger.Log("Initializing Level For Editor" + level.Name, 1, LogTag.Default);

            Data = level;
            mGroups = new Dictionary<int, BaseTileGroup>();

            SceneManager.Instance.LoadScene("EditorEnvironment", true, null, HandleLoadSceneFailure);
            LoadedSceneName = "EditorEnvironment";

            mPhrase.Initialize(level.ID);
            
            Board.Initialize();
           
            BuildGameBoard(level, true);
            if(mDispenserManager == null)
                mDispenserManager = new DispenserManager();
            mDispenserManager.Initialize(level);
            Signal.AddListener<Vector2>(SigType.TouchDown, this.TouchDown, true);
            Signal.AddListener<Vector2>(SigType.Release, this.Release, true);

        }

        public void EndInitialization()
        {
            mInitComplete = true;
        }

        /// <summary>
        /// Fallback used when the editor scene fails to load: it loads the default environment and
        /// records Globals.DefaultEnvironment as the loaded scene name.
        /// </summary>
        void HandleLoadSceneFailure()
        {
            
            SceneManager.Instance.LoadDefaultEnvironment(true, null);
            LoadedSceneName = Globals.DefaultEnvironment;
        }


        /// <summary>
        /// Takes the game tile positions relative to the Width parameter
        /// to form a board of the requested size, co-opts the grid data
        /// from the level data to populate the game tiles with their types
        /// and to configure the game tile components (such as color/letter).
        /// </summary>
        /// <param name="level"></param>
        public void BuildGameBoard(LevelData level, bool editor)   
        {
            // A level with no saved grid cells gets a new Width by Height grid; otherwise the
            // saved grid is rebuilt.
            if(level.Grid.Count == 0)
            {
                Logger.Log("Initializing New Level", Logger.Level.Minimum, LogTag.Default);

                Board.BuildNewGrid( level.ID, level.Width, level.Height );
            }
            else
                Board.BuildGrid( level, editor );

            // Gap example: an orthographic size of 5 gives a view height of 10. A quote of 2, a
            // board of 6 and a scaled header, footer and button total of 1.5 leave BoardGaps =
            // 0.5. If the parts summed to 10.5, the result would be -0.5, which is logged as
            // critical and clamped to 0.
            float quoteHeight = mPhrase.CalculateQuoteHeight();
            float boardHeight = Board.GetBoardHeight();
            float headerFooterTotal = (Game.Instance.Tuning.Board.Footer * DialogManager.Instance.UIScale) + (Game.Instance.Tuning.Board.Header * DialogManager.Instance.UIScale) + (Game.Instance.Tuning.Board.SolveButtonHeight * DialogManager.Instance.UIScale);
            // An orthographic size is half the view height, hence the doubling.
            float viewHeight = CameraManager.Instance.OrthographicViewSize * 2f;
            BoardGaps = viewHeight - (quoteHeight + boardHeight + headerFooterTotal);
			if(BoardGaps < 0)
			{
				Logger.Log("Error! Not enough space to make gaps between game elements!", Logger.Level.Critical, LogTag.Default);
				BoardGaps = 0.0f;
			} 

			// After the camera is centered, the background scene for the level's chapter area is
			// recentered to match, but only when a controller for it is found.
			Board.CenterCamera();
            SceneController temp = SceneManager.Instance.GetSceneController(GameUtils.GetBackgroundSceneNameForChapter(Game.Instance.Progress.GetAreaOfMarkerId(level.ID)));
		    if(temp != null)
            {
                temp.ReCenterNonMapScene();
            }    

        }



        /// <summary>
        /// Cleanup of Objects persistent accross levels.
        /// </summary>
        public void Terminate(bool killHUD, bool unloadBackground)
        {
            // killHUD chooses whether the main HUDs are destroyed or only hidden; the
            // ObjectivesHUD is always removed.
            Logger.Log("Terminating Level : State = " + LevelState, Logger.Level.Error, LogTag.Default);

            
            if(killHUD)
            {
                DialogManager.Instance.Remove("GameHUD");
                DialogManager.Instance.Remove("GameInfoHUD");
            }
            else
            {
                DialogManager.Instance.Hide("GameHUD");
                DialogManager.Instance.Hide("GameInfoHUD");
            }
            DialogManager.Instance.Remove("ObjectivesHUD");

            // A failure is reported only for unwon levels, and before the telemetry session is
            // closed.
            if(!Goals.LevelWon)
            {
                TelemetryManager.ProcessLevelFail( Goals.FailCondition );
            }

            TelemetryManager.EndLevelSession();

            // Pending tile actions are ended before the objective, score, board and phrase
            // managers are torn down.
            Game.Instance.TileActions.ForceEndAllActions();   // just to be sure

            mObjectives.Terminate();
            mScore.Terminate();
            Board.Terminate();
            mPhrase.Terminate();

            Signal.RemoveListener<Vector2>(SigType.TouchDown, this.TouchDown);
            Signal.RemoveListener<Vector2>(SigType.Release, this.Release);
            Signal.RemoveListener<Vector2, Vector2>(SigType.Swipe, this.Swipe);

            Signal.RemoveListener<Boost>(SigType.Boost, this.HandleBoost);

            DialogManager.Instance.Remove("DebugActionsDisplay");

            // The scene is unloaded by the name recorded in LoadedSceneName at load time.
            if(unloadBackground)
            {
                SceneManager.Instance.UnloadScene(LoadedSceneName);
            }

            // The inventory is saved, the background cues are stopped by their stored IDs, and
            // every game object is removed last.
            Inventory.Instance.Save();

            
            AudioManager.Instance.StopCue(mBackgroundAudioID);
            AudioManager.Instance.StopCue(mBackgroundAmbienceID);
            Game.Instance.Tutorials.ClearJustInTimesOnLevelComplete();
            Game.Instance.RemoveAllGameobjects();
        }

        /// <summary>
        /// Deals with the updates needed per each state the level is in.
        /// </summary>
        public void Update()
        {
            // Selectables update only in the "Selecting" state, while objectives update on every
            // call whatever the state.
            if(LevelState == "Selecting")
            {
                mSelectables.Update();
            }
            
            mObjectives.Update();
        }

        /// <summary>
        /// Forces the level into the paused state.
        /// </summary>
        public void Pause()
        {
            // Forcing bypasses SetState; EnterPaused is registered as this state's enter handler.
            mStates.ForceSetState("Paused");
        }

        /// <summary>
        /// Locks the level from accepting input.
        /// </summary>
        public void Lock()
        {
            LevelState = "Locked";
        }

        /// <summary>
        /// Forces the level into the resolve state.
        /// </summary>
        public void Resolve()
        {
            mStates.ForceSetState("MoveResolve");
        }

        /// <summary>
        /// Resumes trapped levels by setting that state.
        /// </summary>
        public void Resume(bool ShowHud = true, bool delayHUD = false)
        {
            // When ShowHud is set, the HUD is shown after 0.25 s if delayHUD is true, or after 0 s
            // otherwise. GameEnding is checked when the callback fires, so a game that ends during
            // the wait does not get its HUD back.
            if(ShowHud)
            {
                Wait.For( delayHUD ? 0.25f : 0.0f, 
                    () => {
                        if(!Goals.GameEnding)
                        {
                            DialogManager.Instance.Show( "GameHUD" );
                            DialogManager.Instance.Show( "GameInfoHUD" );
                        }
                    }
                );
            }

            // The state switches to Playing right away, even while the HUD is still waiting to
            // appear.
            mStates.ForceSetState("Playing");

            this.BoosterPauseTimer = false;
            Logger.Log("Game Playing...", Logger.Level.Minimum, LogTag.Default);
        }

        /// <summary>
        /// Forces the level into the play state immediately.
        /// </summary>
        public void ForcePlay()
        {
            Logger.Log("Game Playing...", Logger.Level.Minimum, LogTag.Default);
            mStates.ForceSetState("Playing");
        }

        /// <summary>
        /// Determines if the board is settled.
        /// </summary>
        /// <returns></returns>
        public bool BoardAllClear()
        {
            return Game.Instance.BoardSettled;
        }

        /// <summary>
        /// Determines whether all game tile actions have been completed.
        /// </summary>
        /// <returns></returns>
        public bool ActionsAllClear()
        {
            return Game.Instance.TileActions.ActionsClear;
        }

        /// <summary>
        /// Determines if the guess meter is active (not at max)
        /// </summary>
        /// <returns></returns>
        public bool GuessAllClear()
        {
            // True only when no guess is active and the GuessHUD dialog is not currently active.
            return !guessActive && !DialogManager.Instance.IsActiveUI("GuessHUD");
        }

        /// <summary>
        /// Ends the level. KillHud determines if the Hud stays visible or not.
        /// </summary>
        public void EndLevel(bool killHUD)
        {
            // When killHUD is set, the HUD dialogs are removed first. EndGame is then broadcast
            // before the state becomes "Stopped", and the consumer and letter managers are
            // terminated only if they exist.
            if (killHUD)
            {
                DialogManager.Instance.Remove("GameHUD");
                DialogManager.Instance.Remove("GuessHUD");
                DialogManager.Instance.Remove( "SolveHUD" );
            }

            Logger.Log("Game Stopped!", Logger.Level.Minimum, LogTag.Default);
            Signal.Send(SigType.EndGame);


            mStates.ForceSetState("Stopped");
            if(mConsumerManager != null)
                mConsumerManager.Terminate();
            if(mLetterItemManager != null)
                mLetterItemManager.Terminate();
        }

        /// <summary>
        /// Does nothing when no letter manager exists, as on the editor path.
        /// </summary>
        public void ClearLetters()
        {
        	if(mLetterItemManager != null)
			{
            	mLetterItemManager.ClearAllLetterTiles();
				mLetterItemManager.Deactivate();
			} 
        }

        public void GameUnready()
        {
        }

        /// <summary>
        /// Forces game info to a paused state.
        /// </summary>
        public void EnterPaused()
        {
            // Enter handler for "Paused": it immediately requests "Stopped" through the LevelState
            // setter.
            Logger.Log("Game Unready", Logger.Level.Minimum, LogTag.Default);
            LevelState = "Stopped";
        }

        /// <summary>
        /// Forces game info to a play state.
        /// </summary>
        public void EnterPlaying()
        {
            Logger.Log("Game Entered Playing.", Logger.Level.Minimum, LogTag.Default);
        }

        /// <summary>
        /// Place holder, currently does nothing.
        /// </summary>
        public void ExitPlaying()
        {

        }

        /// <summary>
        /// Handles a move made on the board.
        /// </summary>
        /// <param name="m"></param>
        public void HandleMove( Move m )
        {
            // Invalid moves are dropped entirely, so they never reach objectives, drop items,
            // letters or score.
            if(!m.ValidMove)
                return;
            mObjectives.ProcessMove( true );
            mDropItemManager.HandleMove();
            UpdateColorLetters();    
            mScore.LogMove(m);
        }
        
        public void AngerTheVirus()
        {
            mVirusManager.GetAngry();
        }

		/// <summary>
		/// Returns -1 when no virus manager exists; otherwise the virus manager makes the choice.
		/// </summary>
		public int FindThornsIndexFromList(List<int> indices)
		{
			if(mVirusManager == null) return -1;

            return mVirusManager.FindThornsIndexFromList(indices);
		}
		
        /// <summary>
        /// No-op until Initialize has created the firefly manager.
        /// </summary>
        public void FlyManagerEvaluate()
        {
            if(FlyManager == null)
                return;

            FlyManager.Evaluate();
        }     
        /// <summary>
        /// Handles the level's board settling.  Board Settled is broadcast here.
        /// </summary>
        public void HandleBoardSettled()
        {
            // The virus spreads first, so the no-moves check below sees the board after the
            // spread.
            mVirusManager.Spread();

            Board.ActiveChains = 0;

			// No-match handling runs only when no move is possible and the flower manager is not
			// processing either kind of work.
			if(Game.Instance.MovesManager.PossibleMovesCount == 0 && !FlowerManager.Processing && !FlowerManager.ConsumerProcessing)
			{         
                Game.Instance.CurrentLevel.Board.HandleNoMatchPossibilities();
            }

            RefreshColorLetters();
            Board.HandleSettle();

            // The match run counters are reset 0.35 s later rather than at once, so HandleSettle
            // and the BoardClear listeners called within this method still see the counts from the
            // cascade that just ended.
            Wait.For(0.35f, () => 
				{
					Board.MatchRunCount = 0;
					Board.LastMatchRunCountUsed = 0;
				});

            Signal.Send( SigType.BoardClear );
        }

        public void VirusDamaged()
        {
            mVirusManager.CalmDown();
        }

        public void VirusRage()
        {
            // Rage spreading happens only while the virus manager reports Enraged.
            if(mVirusManager.Enraged)
                mVirusManager.RageSpread();
        }

        
		
        public void HandleBoost(Boost b)
        {
            for(int i=0; i<b.Indices.Count; i++)
            {
                GameTile tile = mLayout.Grid.GetGameTileAt( b.Indices[i] );

                if(tile == null)
                    continue;
            }
        }

        public void TouchDown( Vector2 pos )
        {
            // The touch is converted to world space once and used for both the solve button test
            // and the grid lookup.
            Vector3 screenPos = CameraManager.Instance.ScreenToWorldPos( pos );

            mTouchingSolveButton = TouchSolveButtonCheck( screenPos );
            // A touch on the solve button takes priority and ends the handling, so the tiles
            // beneath it are never selected.
            if (mTouchingSolveButton)
            {
                Goals.HandleSolvePress();
                return;
            }

            int index = mLayout.Grid.GetIndexAt( screenPos );
            Logger.Log( "Clicked on Index: " + index + " at position: " + pos, Logger.Level.Minimum, LogTag.Default );

            // TileSelect is broadcast for every touch outside the solve button, whatever the level
            // state and even when no tile is found.
            Signal.Send<int>( SigType.TileSelect, index );

            GameTile touchedTile = mLayout.Grid.GetGameTileAt(screenPos);

            if (touchedTile == null)
            {
                return;
            }

            // In "Playing", a touch is ignored when the tutorial blocks the index, when a power-up
            // takes it, or when the tile is locked or trapped.
            if (LevelState == "Playing")
            {
                if (!Game.Instance.Tutorials.IsInteractable(index))
                {
                    return;
                }
                if (Game.Instance.PowerUps.TouchIntercept(touchedTile))
                {
                    return;
                }
                if (touchedTile.Locked || touchedTile.Trapped)
                {
                    return;
                }

                Board.HandleCancelHint();

                // The previously held tile is kept so that ActivateTileAction receives both the
                // old and the new tile.
                GameTile localTile = mActiveTile;
                mActiveTile = touchedTile;

                touchedTile.mStates.ForceSetState("Active");
                touchedTile.SetDepth(false);
                Board.ActivateTileAction(localTile, touchedTile);
            }
            else if(LevelState == "Selecting")
            {
                // In "Selecting", locked or trapped tiles cannot be picked; any other tile goes to
                // the selectable manager.
                if (touchedTile.Locked || touchedTile.Trapped)
                {
                    return;
                }

                mSelectables.SelectTile(touchedTile);
            }
        }
        
        public bool TouchSolveButtonCheck(Vector3 pos)
        {
            return Goals.InsideButtonBounds(pos);
        }
        
        public void Release( Vector2 pos )
        {
            // An intercepting power-up consumes the release before the solve button or the held
            // tile is handled.
            if (Game.Instance.PowerUps.ReleaseIntercept(pos))
            {
                return;
            }

            Vector3 screenPos = CameraManager.Instance.ScreenToWorldPos( pos );

            // Forwards the release only when the touch began on the solve button. The flag is not
            // cleared here; the next TouchDown overwrites it.
            if (mTouchingSolveButton)
            {
                Goals.HandleSolveRelease(screenPos);
            }

            // The held tile is handed back to the board and forgotten, so a later swipe without a
            // new touch does nothing.
            if (mActiveTile != null)
            {
                Board.ReleaseActiveTile(mActiveTile);
                mActiveTile = null;
            }
        }
        
        /// <summary>
        /// Releases the held tile directly, without Board.ReleaseActiveTile: the tile is unlocked,
        /// set to rest, cleared, and the move timer is reset.
        /// </summary>
        public void QuickReleaseActiveTile()
        {
            if (mActiveTile != null)
            {
                mActiveTile.Unlock();
                mActiveTile.SetState(TileState.Rest);
                mActiveTile = null;
                Game.Instance.ResetMoveTime();
            }
        }

        public void Swipe( Vector2 start, Vector2 dir )
        {
            // The direction is computed from the swipe with its y component negated.
            Direction norm = Layout.GetNormalizedDirectionFromVector(
                new Vector2( dir.x, -dir.y ));

            // Swipes count only while Playing with a tile held, that is, after a TouchDown that
            // activated a tile.
            if (LevelState != "Playing" || mActiveTile == null)
            {
                return;
            }

            Logger.Log( "Player swiped from: " + start + " a distnace of: " + dir, Logger.Level.Minimum, LogTag.Default);

            if (Game.Instance.PowerUps.SwipeIntercept(start, dir))
            {
                return;
            }

                // After the swap starts, the "Activate Touched Tile" action group is ended early.
                // The held tile is then cleared, so the following Release has nothing to release,
                // and the move timer restarts.
                mLayout.StartSwap(mActiveTile, norm);

                if (mActiveTile != null)
                {
                    ActionGroup group = Game.Instance.TileActions.GetGroup(
                                "Activate Touched Tile");
                    if (group != null)
                    {
                        Logger.Log("Releaseing Active Early", Logger.Level.Minimum, LogTag.Default);
                        group.EndActionsInGroup();
                    }

                    mActiveTile = null;

                    Game.Instance.ResetMoveTime();
					
                }
        }

        /// <summary>
        /// Handles the Color Meter.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="count"></param>
        public void CollectColor(GameTileType type, int count)
        {
            if(GamePlay == null)
                return;

            if( !(LevelState == "Playing" || LevelState == "Locked") )
                return;

            if (!Game.Instance.Tiles.IsMatchable(type))
                return;
        }        

        public void MakeGuess(bool resetMeter)
        {
        }

        /// <summary>
        /// Resets the level when the player is about to use the guess.
        /// </summary>
        /// <param name="resetMeter"></param>
        public void UseGuess(bool resetMeter)
        {
            // The meter count is zeroed only on request, but the guess is always marked as no
            // longer active.
            if (resetMeter)
            {
                guessColorCount = 0;
            }
            
            guessActive = false;
        }

#region Groups
        public BaseTileGroup GetGroup(int index)
        {
            // Returns null for an index with no registered group.
            if (!mGroups.ContainsKey(index))
            {
                return null;
            }

            return mGroups[index];
        }
        public void AddGroup(TileGroupData data)
        {
            // Only KoiPond and Volcano data build groups; any other group type is ignored. Each
            // new group is initialized from its data and then registered by index.
            if (data.Type == TileGroupType.KoiPond)
            {
                KoiPondGroup newGroup = new KoiPondGroup();
                newGroup.Initialize(data);
                AddGroup(newGroup);
            }

            if (data.Type == TileGroupType.Volcano)
            {
                VolcanoGroup newGroup = new VolcanoGroup();
                newGroup.Initialize(data);
                AddGroup(newGroup);
            }

        }

        public void AddGroup(BaseTileGroup group)
        {
            // A second group with an existing index is logged as an error and dropped, so the
            // first group stays.
            if (mGroups.ContainsKey(group.Index))
            {
                Logger.Log("This Group Already Exists", Logger.Level.Error);
                return;
            }

            mGroups.Add(group.Index, group);
        }

        public void RemoveGroup(int index)
        {
            // Removing an unknown index does nothing.
            if (mGroups.ContainsKey(index))
            {
                mGroups.Remove(index);
            }
        }

        public List<TileGroupData> GetGroupsData()
        {
            // Snapshots each group's data in the dictionary's enumeration order.
            List<TileGroupData> data = new List<TileGroupData>();
            foreach (BaseTileGroup group in mGroups.Values)
            {
                data.Add(group.GetData());
            }

            return data;
        }
#endregion

        /// <summary>
        /// Deals up the score and gold awarded.
        /// </summary>
        public void ProcessLevelResults()
        {
            // The final results are logged on the score keeper before SaveLevelResults reads
            // CurrentScore.
            mScore.LogFinalResults();
            SaveLevelResults();
        }

        /// <summary>
        /// Slowly fades out the background before unloading the scene.
        /// </summary>
        /// <param name="delay"></param>
        public void HideBackground(float delay = 0)
        {
            // Looks up a ParallaxSceneController under the current scene object; when none is
            // found it returns without clearing the level.
            GameObject background = SceneManager.Instance.GetSceneObject( Game.Instance.Scene );
            ParallaxSceneController
                parallaxScene = background.GetComponentInChildren<ParallaxSceneController>();
            if (parallaxScene == null)
            {
                return;
            }

            // Delays below 0.01 s are treated as none. Both branches fade over 1 and then call
            // ClearLevel(true, true) from the fade callback.
            if (delay >= 0.01f)
            {
                Wait.For(delay, () =>
                {
                    parallaxScene.FadeOut(1, () =>
                    {
                        Game.Instance.ClearLevel(true, true);
                    });
                });
            }
            else
            {
                parallaxScene.FadeOut(1, () =>
                {
                    Game.Instance.ClearLevel(true, true);
                });
            }
        }

        /// <summary>
        /// Hits the player with a message telling why they suck.
        /// </summary>
        /// <param name="quick"></param>
        public void LevelGiveUp(bool quick = false)
        {
            // Giving up locks input, removes the doom flag, spends one life and ends the level
            // with its HUD removed.
            Lock();
            Game.Instance.RemoveDoom();
            Inventory.Spend(RCRID.Life, 1);
            EndLevel(true);
            // The quick path drops the remaining HUDs and shows a screen transition set to go from
            // the level to the map; otherwise the level fail dialog is shown.
            if (quick)
            {
                DialogManager.Instance.Remove("GameInfoHUD");
                DialogManager.Instance.Remove("GameHUD");
                ScreenTransitionController t = (ScreenTransitionController) DialogManager.Instance.Show("ScreenTransition");
                if(t != null)
                    t.SetNextState( ScreenTransitionController.NextState.MapFromLevel );
            }
            else
                DialogManager.Instance.Show("LevelFailDialog");
        }

        /// <summary>
        /// Give the player more stuff, then Resume from Lock()
        /// </summary>
        /// <param name="moves"></param>
        /// <param name="timed"></param>
        public void LevelContinue(int moves, bool timed = false)
        {
            // The HUD comes back immediately, and a board with no possible moves gets no-match
            // handling before play continues.
            Resume( true, false );
            if (Game.Instance.MovesManager.PossibleMovesCount == 0)
            {       
                Board.HandleNoMatchPossibilities();
            }

            if (timed)
                Goals.AdjustTimeLeft(moves + 2);
            else
                Goals.ChangeMovesBy(moves);
            // The virus spreads once as part of the continue, the end state is reset so the level
            // can end again, and the continue is counted.
            mVirusManager.Spread();
            Goals.ResetEndState();
            mContinueCount++;
        }

        public void SolveContinue()
        {
            mSolveContinueCount++;
        }

        /// <summary>
        /// Compiles current score and level completion information
        /// to save at the current level.
        /// </summary>
        public void SaveLevelResults()
        {
            // Each reached star flag adds one on its own, giving 0 to 3. For example, stars 1 and
            // 3 reached without star 2 still save 2.
            int stars = 0;
            if (Goals.Star1Reached)
                stars++;
            if (Goals.Star2Reached)
                stars++;
            if (Goals.Star3Reached)
                stars++;

            // Progress is saved under the level ID with the current total score.
            Game.Instance.Progress.SaveLevelProgress(Data.ID, CurrentScore, stars, true);
        }


        public void PrintGroups()
        {

            foreach (BaseTileGroup group in mGroups.Values)
            {
                Logger.Log("Group: " + group.Type + " at index " + group.Index, Logger.Level.Info, LogTag.Default);
            }
        }

        public void CollectLetter(GameTile gt)
        {
            // Each letter helper below does nothing when no letter manager exists.
            if(mLetterItemManager == null)
                return;
            mLetterItemManager.CollectLetterTile(gt);
        }

        public void UpdateColorLetters()
        {
            if(mLetterItemManager == null)
                return;
            mLetterItemManager.UpdateColorLetters();
        }
        public void RefreshColorLetters()
        {
            if(mLetterItemManager == null)
                return;
            mLetterItemManager.RefreshColorLetters();
        }

        public List<GameTileType> GetRandomActiveTiles(int amount)
        {
            List<GameTileType> tiles = new List<GameTileType>();
            List<int> indices = new List<int>();

            // Collects the positions of the active spawn tiles, then draws amount types from them
            // with replacement, so repeats are possible.
            for(int i=0; i<Data.SpawnTiles.Count; i++)
            {
                if(Data.SpawnTiles[i].Active)
                    indices.Add(i);
            }

            for(int i=0; i<amount; i++)
            {
                // The integer Random.Range excludes its maximum, so with actives at [0, 2] each
                // draw picks position 0 or 2. When amount > 0, at least one spawn tile has to be
                // active.
                int index = UnityEngine.Random.Range(0, indices.Count);
                tiles.Add(Data.SpawnTiles[indices[index]].Type);
            }

            return tiles;
        }

        public void ConsumeTile(GameTile tile) 
        {
            // Both consumer helpers do nothing until Initialize has created the consumer manager.
            if(mConsumerManager == null)
                return;
            mConsumerManager.ConsumeTile(tile);
        }
        public void RegisterConsumer(ConsumerObstacle con) 
        {
            if(mConsumerManager == null)
                return;
            mConsumerManager.RegisterConsumer(con);
        }
        /// <summary>
        /// Cleared by Initialize and by Resume.
        /// </summary>
        public bool BoosterPauseTimer { get; set; }
        public SceneController Environment { get; set; }
    }
