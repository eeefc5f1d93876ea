/*
 * Runs queued batches of automatic level plays and records their outcomes. The editor fills
 * PlayQueue with PlaySets, and PlayBatch prepares the game and, after one second, calls
 * PlayNextSet, which takes sets from the front and starts each level with BeginPlaying as the
 * ready callback. AutoPlayer calls FinishLevel at the end of each play. FinishLevel stores the
 * score data in Results under the level index, then either replays the level or moves to the next
 * set. When the queue is empty, FinishBatch writes a CSV report, merges the results into the saved
 * per-level history and restores the game settings. The manager's Idle/Playing/Waiting state
 * decides whether AutoPlayer.Update runs each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;


public class AutoPlayerManager : MonoBehaviour
{
    private static AutoPlayerManager _instance;
    /// <summary>
    /// True once Instance has found the component. Reading this property never creates the manager.
    /// </summary>
    public static bool Initialized
    {
        get { return (_instance != null); }
    }
    /// <summary>
    /// Creates the manager lazily: it instantiates the "AutoPlayerManager" resource, moves the
    /// object to the "Game" scene, takes its component and initializes it. If creation or the
    /// component lookup fails, it logs an error and returns null with _instance still null, so a
    /// later access tries again.
    /// </summary>
    public static AutoPlayerManager Instance
    {
        get 
        {
            if (_instance == null)
            {
                mAutoPlayerObject = ResourceManager.Create("AutoPlayerManager");

                if (mAutoPlayerObject == null)
                {
                    Logger.Log("Error - Could not Instantiate the Auto Player Object.", Logger.Error, LogTag.AutoPlayer);
                    return null;
                }

                SceneManager.Instance.MoveToScene(mAutoPlayerObject, "Game");

                _instance = mAutoPlayerObject.GetComponent<AutoPlayerManager>();
                
                if (_instance == null)
                {
                    Logger.Log("Error - Could not Initialize the Auto Player Manager Component.", Logger.Error, LogTag.AutoPlayer);
                    return null;
                }

                _instance.Initialize();
            }

            return _instance;
        }
    }
   
    private static GameObject mAutoPlayerObject;

	
	private AutoPlayerHistoryData mFullHistory;
	private AutoPlayer mPlayer;
    private PlaySet mCurrentPlaySet;

    public List<PlaySet> PlayQueue = new List<PlaySet>();
    public bool CompleteWhenObjectivesMet = true;   //testing mode
    /// <summary>
    /// Results maps each level index to one PlayData per finished play. It lives for one batch and
    /// is cleared in FinishBatch.
    /// </summary>
    private Dictionary<int, List<PlayData>> Results = new Dictionary<int, List<PlayData>>();
    public int AutoPlayerStartingMoves;
    public int DefaultPlayCount;
    public bool EditorAddMode { get; set; }

    /// <summary>
    /// Also true while "Waiting", so it reports an engaged player between levels as well.
    /// </summary>
    public bool AutoPlayerEngaged { get { return (mPlayer != null && States.CurrentState != "Idle"); } }

    //Primary States of AutoPlayerManager. Doesn't care about "Guessing" or "Hardswapping" states any those are sub states of 
    //AutoPlayer.cs
    public StateMachine States;
    private bool mOriginalRunInBackground;

	/// <summary>
	/// The default play count (10) and starting moves (100) are set here and overwrite any values
	/// assigned earlier. The AutoPlayer's Initialize subscribes it to the board and end-game
	/// signals.
	/// </summary>
	public void Initialize()
	{
        SetUpStates();
        LoadPlayHistory();
		mPlayer = new AutoPlayer();
		mPlayer.Initialize();
        DefaultPlayCount = 10;
        AutoPlayerStartingMoves = 100;
        Game.Instance.DeepPlayData = true;
	}
    
    public void SetUpStates()
    {
        States = new StateMachine("AutoPlayManager");
        States.CreateState("Idle");
        States.CreateState("Playing");
        States.CreateState("Waiting");
        States.Begin("Idle");
    }

    private void LoadPlayHistory()
    {
        // When no saved history is found, a new AutoPlayerHistoryData is used, so later updates
        // always have an object to write into.
        mFullHistory = DataManager.Instance.GetFromResources<AutoPlayerHistoryData>(DataType.AutoPlayHistory, "x");
    	
        if (mFullHistory == null)
        {
            mFullHistory = new AutoPlayerHistoryData();
        }
    }

    void Update()
    {
        if (mPlayer == null || States == null)
        {
            return;
        }

        // The player only ticks in "Playing"; "Waiting" pauses it while levels load or restart.
        if (States.CurrentState != "Playing")
        {
            return;
        }

        mPlayer.Update();
    }

    //EDITOR STUFF
    public void AddLevelToQueue(long levelId, int playCount)
    {
        // No duplicate check is made here. SetCountOnLevel and RemoveLevelFromQueue only act on
        // the first set that matches an ID.
        PlaySet play = new PlaySet(levelId, playCount);
        PlayQueue.Add(play);
    }

    public void SetCountOnLevel(long levelId, int playCount)
    {
        for(int i = 0; i < PlayQueue.Count; i++)
        {
            if (levelId == PlayQueue[i].LevelID)
            {
                PlayQueue[i].TotalPlays = playCount;
                return;
            }
        }
    }

    public void RemoveLevelFromQueue(long levelId)
    {
        for(int i = 0; i < PlayQueue.Count; i++)
        {
            if (levelId == PlayQueue[i].LevelID)
            {
                PlayQueue.RemoveAt(i);
                return;
            }
        }
    }

    public bool BatchContains(long id)
    {
        for(int i = 0; i < PlayQueue.Count; i++)
        {
            if (id == PlayQueue[i].LevelID)
            {
                return true;
            }
        }

        return false;
    }

    public void SetEditorAddMode(bool on)
    {
        EditorAddMode = on;
    }

    public void ClearPlayQueue()
    {
        PlayQueue.Clear();
    }

    public void SetAllPlayCounts (int count)
    {
        // DefaultPlayCount is only stored here; AddLevelToQueue takes its count from its caller.
        DefaultPlayCount = count;

        for(int i = 0; i < PlayQueue.Count; i++)
        {
            PlayQueue[i].TotalPlays = count;
        }

        // Refreshes the chapter editor dialog, if one is open, so its displayed counts match the
        // queue.
        ChapterEditorController dialog = ((ChapterEditorController)DialogManager.Instance.GetDialog("ChapterEditorDialog"));

        if (dialog != null)
        {
            dialog.UpdateAllPlayCounts(); 
        }
    }

    public int GetPlayCountForLevel(long id)
    {
        for(int i = 0; i < PlayQueue.Count; i++)
        {
            // Returns 0 when the level is not queued.
            if (id == PlayQueue[i].LevelID) {    return PlayQueue[i].TotalPlays; }
        }

        return 0;
    }

    public void PlayBatch()             //called from the editor dialog
    {
        // The current runInBackground value is saved so FinishBatch can restore it. Running in the
        // background keeps the batch going while the window is unfocused.
        mOriginalRunInBackground = Application.runInBackground;
        Application.runInBackground = true;
        Game.Instance.Tutorials.Enabled = false;
        // A batch that is already in "Playing" is not started again.
        if (States.CurrentState == "Playing") { return; }
        
        // "Waiting" keeps the player from ticking until BeginPlaying switches to "Playing".
        SetWait();

        Game.Instance.ManageWorldMap(false); //So they can't swipe the map around.
        DialogManager.Instance.Remove("MapHUD");

        ClearLog();

        // PlayNextSet runs one second later.
        Wait.For(1f, PlayNextSet);
    }
    
    //Wait and Play just change the state so the Update function knows whether or not to call the mPlayer's update loop.
	public void SetWait()
    {
        States.ForceSetState("Waiting");
    }

	public void SetPlay()
    {
		States.ForceSetState("Playing");
    }

    /// <summary>
    /// Consumes the queue from the front, one set per call. Sets whose LevelIndex is -1 are dropped
    /// by recursing. For example, a queue [A(-1), B(4)] discards A and starts level index 4.
    /// </summary>
    private void PlayNextSet()
    {
        //Check Level Exists for the play set
        if (PlayQueue.Count == 0)
        {
            FinishBatch();
            return;
        }

        mCurrentPlaySet = PlayQueue[0];
        PlayQueue.RemoveAt(0);

        if (mCurrentPlaySet.LevelIndex == -1)
        {
            PlayNextSet();
            return;
        }

        if (Game.Instance.CurrentLevel != null)
        {
             // Any loaded level is cleared before the next one starts.
             Game.Instance.ClearLevel(true, true);
        }
       
        AutoPlayLevel(false);
    }
    
    /// <summary>
    /// A replay restarts the loaded level, and a fresh run starts the level at the set's index;
    /// BeginPlaying is the ready callback either way. A Results list is created for each new index
    /// so that FinishLevel can append to it.
    /// </summary>
    public void AutoPlayLevel(bool replay)
    {
        if (replay)
        {
            Game.Instance.RestartLevel(BeginPlaying);             
        }
        else
        {
            Game.Instance.StartLevel(mCurrentPlaySet.LevelIndex, null, BeginPlaying);
        }

        //Data is filtered by levelIndex, then played levels logged underneath it
        if (!Results.ContainsKey(mCurrentPlaySet.LevelIndex))
        {
            Results.Add(mCurrentPlaySet.LevelIndex, new List<PlayData>());
        }
    }

    public void BeginPlaying()
    {
        Logger.Log("Auto Player Start Playing", Logger.Warning, LogTag.AutoPlayer);
        ClearLog();
        // The player is put into "Playing" first, and then the manager switches to "Playing" so
        // its Update starts ticking the player.
        mPlayer.StartPlay();
        SetPlay();
    }
    
    public void StopPlay()
    {
    }

    /// <summary>
    /// Combines each level's plays from this batch into the saved history, then saves it. A play
    /// counts as a win when its MoveCount is at most the level's move limit.
    /// </summary>
    public void UpdatePlayerHistory()
    {
        //Each level's plays go into its history: the play count, the percent won (within the level's moves) and the average moves
        foreach (List<PlayData> list in Results.Values)
        {
            // Empty lists are skipped, because the level ID is read from the first entry.
            if (list.Count == 0 || list[0] == null)
            {
                continue;
            }

            var data = Game.Instance.GetLevelDataByID(list[0].levelID);
            int wins = 0;
            float moves = 0.0f;

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Results.MoveCount <= data.GamePlay.Moves)
                {
                    wins++;
                }
                moves += list[i].Results.MoveCount;
            }

            // Example with a move limit of 25 and MoveCounts 18, 22, 25 and 30: wins is 3, percent
            // is 75 and the average moves is 95/4 = 23.75.
            float percent = 100.0f * wins / list.Count;
            moves /= list.Count;
            string key = list[0].levelID.ToString();

            // History is keyed by the level ID as a string. A matching entry is updated only if it
            // was recorded for the same level data version; otherwise it is replaced by a new
            // entry stamped with the current version.
            if (mFullHistory.Data.ContainsKey(key) && mFullHistory.Data[key].Ver == data.Version)
            {
                mFullHistory.Data[key].UpdateHistory(list.Count, percent, moves);
            }
            else
            {
                AutoPlayLevelData history = new AutoPlayLevelData(list.Count, percent, moves);
                history.Ver = data.Version;
                mFullHistory.Data[key] = history;
            }
        }

        SavePlayerHistory();
    }

    public void SavePlayerHistory()
    {
        DataManager.Instance.SaveUnversionedDataForConversionEditor<AutoPlayerHistoryData>(DataType.AutoPlayHistory, mFullHistory, "x");
    }

    private void ClearLog()
    {
    }

    public void HandleLevelComplete(long level)
    {
    }

    public void HandleObjectivesMet()       
    {   
        if (!CompleteWhenObjectivesMet)
        {
            return;
        }
    }

    /// <summary>
    /// Called by AutoPlayer when a level ends. LogFinalResults runs before the score data is
    /// stored.
    /// </summary>
    public void FinishLevel()
    {
        //Finish Level Complete, Could be Win, could be a timeout (Experimental)
        Game.Instance.CurrentLevel.LevelScore.LogFinalResults();
        // Relies on AutoPlayLevel having created the list for this level index.
        Results[mCurrentPlaySet.LevelIndex].Add(Game.Instance.CurrentLevel.LevelScore.Data);
        mCurrentPlaySet.CurrentPlays++;
        SetWait();

        // With TotalPlays 3, the first two finishes replay the level and the third (CurrentPlays
        // 3, not below 3) moves on to the next set.
        if (mCurrentPlaySet.CurrentPlays < mCurrentPlaySet.TotalPlays)
        {
            AutoPlayLevel(true);
        }
        else
        {
            PlayNextSet();
        }

    }

    public void StopPlayer()
    {
        mPlayer.StopPlay();
    }

	/// <summary>
	/// The report and history are built from Results before it is cleared. The player is stopped so
	/// its signal handlers ignore later events, and the manager returns to "Idle".
	/// </summary>
	private void FinishBatch()
    {
        WritePlayData();
        UpdatePlayerHistory();
        Results.Clear();
        StopPlayer();
        States.ForceSetState("Idle");
        
        Game.Instance.TransitionToMap(false, 0);
        Logger.Log("Auto Player Finished.", Logger.Warning);
        Application.runInBackground = mOriginalRunInBackground;
	}

    /// <summary>
    /// Builds a CSV report: a dated header, then for each level a title line, a column header and
    /// one row per attempt, with attempts numbered from 0. The win rule matches
    /// UpdatePlayerHistory. For example, with 25 target moves and a MoveCount of 30, attempt 3 is
    /// written as ",3,Lose,-5,n/a".
    /// </summary>
    private void WritePlayData()
    {
        StringBuilder results = new StringBuilder();
        results.Append("Auto Play Results: " + DateTime.Now.ToString("MMMM dd, yyyy") + "\n");

        foreach (List<PlayData> list in Results.Values)
        {
            if (list.Count == 0 || list[0] == null)
            {
                continue;
            }

            // The "Level" number comes from GetUltimateLevelOrder and is separate from the level
            // ID printed after it.
            int level = Game.Instance.GetUltimateLevelOrder(list[0].levelID);
            var data = Game.Instance.GetLevelDataByID(list[0].levelID);
            int targetmoves = data.GamePlay.Moves;

            results.Append("Level " + level + " - ");
            results.Append("ID:" + list[0].levelID.ToString() + " ");
            results.Append("V" + data.Version + "     ");
            results.Append("(Moves: " + targetmoves.ToString() + ")" + "\n");
            results.Append(",Attempt,Result,Moves Left,Score" + "\n");

            for (int i = 0; i < list.Count; i++)
            {
                bool win = (list[i].Results.MoveCount <= targetmoves);
                results.Append("," + i.ToString());           //Attempt #
                results.Append("," + (win ? "Win" : "Lose"));      //Level Result
                results.Append("," + (targetmoves - list[i].Results.MoveCount));     //Moves Left
                results.Append("," + (win ? list[i].Results.Score.ToString() : "n/a") + "\n");       //Score
            }
        }

        Logger.Log(results.ToString(), Logger.Warning);
        // The file name contains only the date, so batches run on the same day produce the same
        // name.
        DataManager.Instance.ManualFileSave(results.ToString(), "Auto Play Results - " + DateTime.Now.ToString("MMMM dd, yyyy") + ".csv", "AutoPlayer");
    }
}


/// <summary>
/// LevelIndex is looked up once, from the ID, when the set is created. CurrentPlays counts finished
/// plays toward TotalPlays.
/// </summary>
public class PlaySet
{
    //A simple class to keep track of play data in AutoPlayerManager
    public long LevelID;
    public int LevelIndex;
    public int TotalPlays;
    public int CurrentPlays;

    public PlaySet(long level, int count)
    {
        LevelID = level;
        LevelIndex = Game.Instance.GetLevelIndexFromUnorderedList(LevelID);
        TotalPlays = count;
        CurrentPlays = 0;
    }
}
