/*
 * Decides whether to show the rate-the-app prompt. Setup subscribes to game signals, and the
 * handlers record stats for the current level (stars, moves or seconds left, score, continues,
 * shares, win) plus counters for the whole session. CheckShowRatePrompt tests those stats against
 * the criteria in RateData and, on success, saves the current level and time as the last prompt.
 * The expected call order is Initialize, Parse to load the conditions, then Setup, before any
 * check. Once the player has rated this version, the listeners are removed and checks stay off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class RateAppManager 
{
    #region Private Members
    /// <summary>
    /// Set by Setup and cleared only by ShutItDown. While false, CheckShowRatePrompt returns false
    /// without evaluating anything.
    /// </summary>
    bool mActive;
    RateData mRateData;
    int mStars;
    /// <summary>
    /// -1 means the value does not apply. Moves are -1 in speed mode, seconds are -1 otherwise, and
    /// both are -1 until the solve button is pressed in the current level.
    /// </summary>
    int mMovesLeft;
    int mSecondsLeft;
    bool mSharedQuote;
    /// <summary>
    /// Unlike mSharedQuote, ClearStats does not reset this, so after one share it stays true for
    /// the rest of the session.
    /// </summary>
    bool mSharedQuotePersistent;
    int mFinalScore;
    bool mBeatLevel;
    /// <summary>
    /// Set only by PhraseSolved and not reset by ClearStats, so this and mLevelAttempts keep the
    /// values from the last solved level.
    /// </summary>
    bool mFirstWinForLevel;
    int mLastLevelRated;

    int mMatch3Continues;
    int mSolveContinues;
    /// <summary>
    /// These session counters only ever increase; nothing shown resets them.
    /// </summary>
    int mLevelsStartedThisSession;
    int mLevelsBeatThisSession;

    DateTime mLastTimeRated;
    int mLevelAttempts;

    Action mCloseAction;
    #endregion

    #region Properties
    /// <summary>
    /// Recomputed on every read from the active level, so the level criteria and the saved prompt
    /// level use whatever level is active at call time.
    /// </summary>
    int mCurrentLevel
    {
        get 
        {
            return Game.Instance.GetUltimateLevelOrder(Game.Instance.Progress.CurrentActiveLevel);
        }
    }
    #endregion

    #region Public Methods
    public void Initialize()
    {
        ClearStats();

    }
    public void Parse()
    {
        // Must run before CheckShowRatePrompt, which reads mRateData.Conditions without a null
        // check.
        mRateData = DataManager.Instance.GetData<RateData>(DataType.Rate);
    }
    public void Setup()
    {
        SetListeners();
        
        // Restores the last prompt time and level from saves, so HoursPassed and LevelsPassed
        // carry across sessions.
        mLastTimeRated = SaveUtils.LastRatePromptTime();
        mLastLevelRated = SaveUtils.LastRatePromptLevel(0);

        mActive = true;
    }
    #endregion

    #region Private Methods
    #region Add Listeners
    void SetListeners()
    {
        Signal.AddListener(SigType.SolvePhraseSelected,new Callback(SolveButtonPressed),true);
        Signal.AddListener<long>(SigType.LevelComplete, LevelFinalResults,true);
        Signal.AddListener<long>(SigType.SharedQuote, RecordQuoteShare, true);
        Signal.AddListener<int>(SigType.StarReached, RecordStars, true);
        Signal.AddListener(SigType.WinConditionMet, PhraseSolved, true);
        Signal.AddListener<long>(SigType.StartLevel, LevelStart, true);
    }
    #endregion

    #region Record Information Callbacks

    void RecordStars(int star)
    {
        mStars = star;
    }

    void PhraseSolved()
    {
        // Read when the win condition is met, to capture the attempt count and whether this level
        // had been beaten before.
        mLevelAttempts = SaveUtils.GetAttempts(Globals.Level.Data.ID);
        mFirstWinForLevel = !SaveUtils.GetAlreadyBeat(Globals.Level.Data.ID);
    }
    void SolveButtonPressed()
    {
        // Only the counter that fits the mode is kept. The other is set to -1, so the opposite
        // Moves or Seconds criteria fail.
        if(Globals.Level.Data.Mode == LevelModeType.Speed)
        {
            mSecondsLeft = Globals.Level.Goals.SecondsLeft;
            mMovesLeft = -1;
        }
        else
        {
            mMovesLeft = Globals.Level.Goals.MovesRemaining;
            mSecondsLeft = -1;
        }

        mMatch3Continues = Globals.Level.ContinueCount;
    }
    
    void RecordQuoteShare(long toSatisfy)
	{
		mSharedQuote = true;
        mSharedQuotePersistent = true;
	}

    void LevelFinalResults(long toSatisfy)
    {
        mFinalScore = Globals.Level.CurrentScore;
        mBeatLevel = true;
        mSolveContinues = Globals.Level.SolveContinueCount;

        // Counts every LevelComplete signal in the session, including replays of levels already
        // beaten.
        mLevelsBeatThisSession++;
    }
    #endregion
    #endregion

    //Return true if the rate app popup should be displayed
    public bool CheckShowRatePrompt()
    {
        if(!mActive)
            return false;

        // ShutItDown removes the listeners and clears mActive, so every later call returns false
        // at the first check.
        if(SaveUtils.RatedThisVersion(false))
        {
            Logger.Log("Player has rated app, Dont show rate app.",1,LogTag.FileLoading);
            return ShutItDown();
        }

            
        bool show = false;
        Logger.Log("Checking Rate App Conditions", 1, LogTag.Dialogs);
        // Criteria inside one condition must all pass, and the first condition that passes shows
        // the prompt. An empty Conditions list never shows it, while a condition with an empty
        // Criteria map always passes.
        for(int i =0; i < mRateData.Conditions.Count; i++)
        {
            bool pass = true;
            foreach(KeyValuePair<string, int> kv in mRateData.Conditions[i].Criteria)
            {
                if(!PassCriteria(kv))
                {
                    pass = false;
                    break;
                }
            }
            if(pass)
            {
                show = true;
                break;
            }
        }
        Logger.Log("Finished Checking Rate App Conditions - Return " + show, 1, LogTag.Dialogs);
        if(!show)
            return false;

        
        // Stores this prompt in memory and in saves, so HoursPassed and LevelsPassed count from
        // now. For example, prompting at level 12 with LevelsPassed 5 means level 18 is the first
        // that can pass again, because 18 - 12 = 6 > 5.
        mLastLevelRated = mCurrentLevel;
        SaveUtils.LastRatePromptLevel(mLastLevelRated);
        mLastTimeRated = DateTime.UtcNow;
        SaveUtils.LastRatePromptTime(mLastTimeRated);

        return true;
    }
    
    public void ShowRateAppPrompt(Action end = null)
	{
        // Kept until CloseRateAppPrompt runs; a second call to ShowRateAppPrompt replaces it.
        mCloseAction = end;
        
        DialogManager.Instance.Show("RateAppDialog");
    }

    public void CloseRateAppPrompt()
    {
        // The callback runs at most once per show, because it is cleared after it is called.
        if(mCloseAction != null)
        {
            mCloseAction();
            mCloseAction = null;
        }
    }

      
    #region Criteria Methods

    #region Callback Functions
    void LevelStart(long toSatisfy)
    {
        // Resets the stats for each level, so a new level does not inherit the previous level's
        // score, stars or continues.
        ClearStats();

        mLevelsStartedThisSession++;
    }
    #endregion
    void ClearStats()
    {
        mStars = 0;
        mMovesLeft = -1;
        mSecondsLeft = -1;
        mSharedQuote = false;
        mFinalScore = 0;
        mBeatLevel = false;
        mMatch3Continues = 0;
        mSolveContinues = 0;
    }
    /// <summary>
    /// Returns false so CheckShowRatePrompt can return its result directly.
    /// </summary>
    bool ShutItDown()
    {
        Signal.RemoveListener(SigType.SolvePhraseSelected,new Callback(SolveButtonPressed));
        Signal.RemoveListener<long>(SigType.LevelComplete, LevelFinalResults);
        Signal.RemoveListener<long>(SigType.SharedQuote, RecordQuoteShare);
        Signal.RemoveListener<int>(SigType.StarReached, RecordStars);
        Signal.RemoveListener(SigType.WinConditionMet, PhraseSolved);
        Signal.RemoveListener<long>(SigType.StartLevel, LevelStart);

        mActive = false;

        return false;
    }
    /// <summary>
    /// Each criterion compares one recorded stat with the integer threshold in its map entry.
    /// LessThan and MoreThan are strict, and StarsEarned accepts an equal value.
    /// </summary>
    bool PassCriteria(KeyValuePair<string, int> c)
    {
        switch(c.Key)
        {
            case "MovesLessThan":
                // The -1 guard makes moves criteria fail in speed mode. Without it, -1 < 5 would
                // pass MovesLessThan 5.
                if(mMovesLeft < c.Value && mMovesLeft != -1)
                    return true;
                return false;
            case "MovesMoreThan":
                if(mMovesLeft > c.Value && mMovesLeft != -1)
                    return true;
                return false;
            case "SecondsLessThan":
                if(mSecondsLeft < c.Value && mSecondsLeft != -1)
                    return true;
                return false;
            case "SecondsMoreThan":
                if(mSecondsLeft > c.Value && mSecondsLeft != -1)
                    return true;
                return false;
            case "ScoreLessThan":
                if(mFinalScore < c.Value)
                    return true;
                return false;
            case "ScoreMoreThan":
                if(mFinalScore > c.Value)
                    return true;
                return false;
            case "AfterLevel":
                if(mCurrentLevel > c.Value)
                    return true;
                return false;
            case "BeforeLevel":
                if(mCurrentLevel < c.Value)
                    return true;
                return false;
            case "StarsEarned":
                if(mStars >= c.Value)
                    return true;
                return false;
            case "HoursPassed":
                // With HoursPassed 24 and a last prompt at 10:00 UTC, this passes only after 10:00
                // UTC the next day.
                if(mLastTimeRated.AddHours(c.Value) < DateTime.UtcNow)
                    return true;
                return false;
            case "LevelsPassed":
                if(mCurrentLevel - mLastLevelRated > c.Value)
                    return true;
                return false;
            case "Match3ContinuesLessThan":
                if(mMatch3Continues < c.Value)
                    return true;
                return false;
            case "Match3ContinuesMoreThan":
                if(mMatch3Continues > c.Value)
                    return true;
                return false;
            case "SolveContinuesLessThan":
                if(mSolveContinues < c.Value)
                    return true;
                return false;
            case "SolveContinuesMoreThan":
                if(mSolveContinues > c.Value)
                    return true;
                return false;
            case "LevelAttemptsLessThan":
                if(mLevelAttempts < c.Value)
                    return true;
                return false;
            case "LevelAttemptsMoreThan":
                if(mLevelAttempts > c.Value)
                    return true;
                return false;
            case "TimeThisSessionLessThan":
                // Time.time counts seconds since the game started, so these thresholds are in
                // seconds.
                if(Time.time < c.Value)
                    return true;
                return false;
            case "TimeThisSessionMoreThan":
                if(Time.time > c.Value)
                    return true;
                return false;
            case "LevelsBeatThisSessionLessThan":
                if(mLevelsBeatThisSession < c.Value)
                    return true;
                return false;
            case "LevelsBeatThisSessionMoreThan":
                if(mLevelsBeatThisSession > c.Value)
                    return true;
                return false;
            case "LevelsStartedThisSessionLessThan":
                if(mLevelsStartedThisSession < c.Value)
                    return true;
                return false;
            case "LevelsStartedThisSessionMoreThan":
                if(mLevelsStartedThisSession > c.Value)
                    return true;
                return false;
            case "SharedQuote":
                // The true/false criteria ignore the threshold value.
                return mSharedQuote;
            case "SharedQuotePersistent":
                return mSharedQuotePersistent;
            case "BeatLevel":
                return mBeatLevel;
            case "FirstWinForLevel":
                return mFirstWinForLevel;
            default:
                // An unknown key logs an error and fails, which fails the whole condition it
                // belongs to.
                Logger.Log(c.Key + " is not a valid RateCriterion!",3,LogTag.Default);
                return false;
        }
    }
    #endregion
}
