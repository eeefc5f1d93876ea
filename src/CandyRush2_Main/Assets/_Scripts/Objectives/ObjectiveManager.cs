/*
 * Runs a level's goals and end state. It builds Objective entries from level data, counts moves
 * (or time in Speed levels), awards stars from the score, and decides when the solve button
 * appears or the level is lost. Collected items arrive through TallyObjective or
 * ObjectiveCollected, which remove an objective once it is complete; LockComplete then checks
 * whether any win objective is left. Failure goes through HandlePreFail, which for moves and time
 * defers the verdict until the board, actions and quote report clear, re-entering EvaluateAllClear
 * from listeners that remove themselves. Initialize creates the SolveButtonController HUD that
 * most other calls use.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectiveManager
{
	/// <summary>
	/// Keyed by type, so Dictionary.Add throws if a level lists the same type twice. Completed
	/// objectives are removed.
	/// </summary>
	public Dictionary<ObjectiveType, Objective> mObjectives = new Dictionary<ObjectiveType, Objective>();
	/// <summary>
	/// Star N is compared against index N, so index 0 is never used as a star threshold.
	/// </summary>
	public List<int> mStarGoals = new List<int>();

	public bool Star1Reached = false;
	public bool Star2Reached = false;
	public bool Star3Reached = false;

	/// <summary>
	/// mMoves counts moves used and mMovesStart is the allowance; MovesRemaining is their
	/// difference.
	/// </summary>
	private int mMoves = 0;
	private int mMovesStart = 0;
	/// <summary>
	/// Remaining moves or seconds at or below which the LowMoves and LowTime signals are sent.
	/// </summary>
	private int mLowMovesWarning = 5;
	private int mLowTimeWarning = 10;

	private bool mGameEnding = false;
	private bool mNoMatches = false;
	private bool mSolveActive = false;

	private FailType mFailCondition = FailType.None;
	private bool mLevelWon = false;

	private SolveButtonController mObjectiveHUD = null;

	public bool LevelWon
	{
		get { return mLevelWon; }		
	}

	public int MovesRemaining
	{
		get 
		{
			// Clamped at zero; for example, an allowance of 20 with 22 moves used gives 0.
			int result = mMovesStart - mMoves;
			if(result < 0)
			{
				result = 0;
			}
			return result;
		}
	}

	public bool GameEnding
	{
		get { return mGameEnding; }		
	}

	public FailType FailCondition
	{
		get { return mFailCondition; }
	}

	public bool SolveActive
	{
		get { return mSolveActive; }
	}

	public SolveButtonController ObjectiveControl
	{
		get { return mObjectiveHUD; }
	}

	//timer
	bool mTimed = false;
	bool mPaused = false;
	float mTimeRemaining;

	public int SecondsLeft
	{
		get { return (int)mTimeRemaining; }
	}

	public float TimeRemaining
	{
		get { return mTimeRemaining; }
	}

	public bool Initialize(LevelData level)
	{
		// A new HUD is created on each call; Terminate destroys it.
		GameObject obj = ResourceManager.Create("SolveButton");
		mObjectiveHUD = obj.GetComponent<SolveButtonController>();

		mNoMatches = false;
		mSolveActive = false;
		mFailCondition = FailType.None;

		LoadLevelObjectives(level);
		mObjectiveHUD.SetData(mObjectives);
		mObjectiveHUD.Initialize();

		mTimed = (level.Mode == LevelModeType.Speed);
		if(mTimed)
		{
			mTimeRemaining = level.GamePlay.Seconds;
		}

		return true;
	}

	public void Update()
	{
		if(mTimed && !mPaused)
		{
			// The countdown runs only in the "Playing" state, but the out-of-time check below runs
			// in any state.
			if (Game.Instance.CurrentLevel.LevelState == "Playing")
			{
				if (Game.Instance.CurrentLevel.BoosterPauseTimer)
				{
					// While a booster runs, the clock freezes only once 5 or fewer whole seconds
					// remain; above that it keeps counting.
					if(SecondsLeft <= 5)
						return;
				}

				// Whole seconds are compared before and after the decrement, so LowTime fires once
				// per second crossed; for example, 10.02 to 9.98 sends 9.
				int oldSecondsLeft = SecondsLeft;
				mTimeRemaining -= Time.deltaTime;
				int newSecondsLeft = SecondsLeft;

				if(oldSecondsLeft != newSecondsLeft && newSecondsLeft <= mLowTimeWarning)
				{
					Signal.Send<int>(SigType.LowTime, newSecondsLeft);
				}
			}
			// HandlePreFail does nothing once the level is won, so a win stops the timeout.
			if(mTimeRemaining <= 0 && !this.LevelWon)
			{
				Logger.Log("Out Of Time PreFail!", 1, LogTag.Default);
				HandlePreFail(FailType.OutOfTime);
			}
		}
	}

	public void Pause()
	{
		mPaused = true;
	}

	public void UnPause()
	{
		mPaused = false;
	}

	public void Terminate()
	{
		if(mObjectiveHUD != null)
		{
			ResourceManager.Destroy(mObjectiveHUD.gameObject);
		}

		ClearObjectives();
	}

	public void LoadLevelObjectives(LevelData level)
	{
		// This also empties the star goals and resets the fail type and move count.
		ClearObjectives();

		for (int i = 0; i < level.Objectives.Count; i++)
		{
			// None and CompletePhrase entries are not tracked as counted objectives.
			if (level.Objectives[i].Type == ObjectiveType.None)
				continue;
			
			if (level.Objectives[i].Type == ObjectiveType.CompletePhrase)
				continue;

			mObjectives.Add(level.Objectives[i].Type, new Objective(level.Objectives[i]));
		}

		// With nothing to count, the solve phase starts right away.
		if(mObjectives.Count == 0)
		{
			HandleStartWithNoObjectives();
		}

		//load StarGoals
		for (int i = 0; i < level.StarGoals.Count; i++)
		{
			mStarGoals.Add(level.StarGoals[i]);
		}

		mMovesStart = level.GamePlay.Moves;
		mMoves = 0;

	}

	public void LoadHUD(System.Action onComplete = null)
	{
		mObjectiveHUD.StartHUD(onComplete);
	}

	public void ClearObjectives()
	{
		mObjectives.Clear();		
		mStarGoals.Clear();
		
		mFailCondition = FailType.None;
		mMoves = 0;
	}

	public bool InsideButtonBounds(Vector3 pos)
	{
		if(mObjectiveHUD == null)
		{
			return false;
		}
		return mObjectiveHUD.InsideButtonBounds(pos);
	}

	public void Reset()
	{
		mFailCondition = FailType.None;

		foreach(Objective obj in mObjectives.Values)
		{
			obj.ResetProgress();
		}

		mMoves = 0;
	}

	public void ProcessStarAchievments()
	{
		int currentScore = Game.Instance.CurrentLevel.CurrentScore;
		
		// star 1
		if (!Star1Reached && mStarGoals.Count > 1 && currentScore >= mStarGoals[1])
		{
			Star1Reached = true;
			Signal.Send<int>(SigType.StarReached, 1);
			TallyObjective(ObjectiveType.EarnStars, 1);
		}
		else if (!Star2Reached && mStarGoals.Count > 2 && currentScore >= mStarGoals[2])
		{
			Star2Reached = true;
			Signal.Send<int>(SigType.StarReached, 2);
			TallyObjective(ObjectiveType.EarnStars, 1);
		}
		else if (!Star3Reached && mStarGoals.Count > 3 && currentScore >= mStarGoals[3])
		{
			Star3Reached = true;
			Signal.Send<int>(SigType.StarReached, 3);
			TallyObjective(ObjectiveType.EarnStars, 1);
		}
	}

	public void SolvePhrase()
	{
		if (mObjectiveHUD == null)
		{
			Logger.Log("Error! Could not find the objectiveHUD reference in the objectiveManager!", 3, LogTag.Default);
		}

		mObjectiveHUD.SolvePhrase();
	}

	public void HandleSolvePress()
	{
		mObjectiveHUD.HandlePress();
	}

	public void HandleSolveRelease(Vector3 pos)
	{
		mObjectiveHUD.HandleRelease(pos);
	}

	public void ProcessMove(bool allowFail = true)
	{
		// Speed levels still count the move but never fail or warn on moves.
		mMoves++;

		if (Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed)
		{
			return;
		}

		if (allowFail)
		{
			if (mMoves >= mMovesStart)
			{
				if (mMoves > mMovesStart)
				{
					mMoves = mMovesStart;
				}

				// When the allowance is used up while the flower manager is still processing, this
				// returns without failing; a later ProcessMove checks again.
				if (Game.Instance.CurrentLevel.FlowerManager.Processing)
				{
					return;
				}

				HandlePreFail(FailType.OutOfMoves);
			}
			else if (MovesRemaining <= mLowMovesWarning)
			{
				// Sent on every move inside the warning range; for example, with an allowance of
				// 20 it starts after the 15th move, with 5 left.
				Signal.Send<int>(SigType.LowMoves, MovesRemaining);
			}
		}
	}

	/// <summary>
	/// Because remaining moves are the allowance minus mMoves, a negative amount gives moves back.
	/// </summary>
	public void AdjustMoves(int amount)
	{
		mMoves += amount;
	}

	public void AdjustTimeLeft(float amount)
	{
		// Clamping before and after keeps overdue time from eating into added time; for example,
		// -0.3 plus 5 gives 5, not 4.7.
		if(mTimeRemaining < 0)
		{
			mTimeRemaining = 0;
		}

		mTimeRemaining += amount;

		if(mTimeRemaining < 0)
		{
			mTimeRemaining = 0;
		}
	}

	public void ResumeGame()
	{
		mGameEnding = false;
	}

	public void HandlePreFail(FailType type, LetterType failLetter = LetterType.None)
	{
		if(this.LevelWon)
		{
			return;
		}

		if (type == FailType.None)
		{
			return;
		}

		mFailCondition = type;
		mGameEnding = true;

		// Dropping these listeners stops an earlier pending evaluation from also firing.
		Signal.RemoveListener(SigType.BoardClear, this.HandleBoardClear);
		Signal.RemoveListener(SigType.QuoteClear, this.HandleQuoteClear);
		Signal.RemoveListener(SigType.ActionsClear, this.HandleActionsClear);

		switch (mFailCondition)
		{
			case FailType.NoShufflePossibilities:
				// A no-shuffle failure gives up at once without waiting for the board to clear.
				Globals.Level.LevelGiveUp(false);
				break;
			
			case FailType.OutOfTime:
				Game.Instance.CurrentLevel.Lock();
			EvaluateAllClear();
				break;
			
			case FailType.OutOfMoves:
				Game.Instance.CurrentLevel.Lock();
			EvaluateAllClear();
				break; 

			case FailType.FailedSolve:			
				// While SaveUtils reports no earlier failed solve, a different dialog is shown and
				// the level is not locked.
				if(!SaveUtils.FailedSolveBefore())
				{
					FirstSolveFailController sfc = DialogManager.Instance.Show<FirstSolveFailController>("FirstSolveFailDialog");
					sfc.SetData(failLetter);
				}
				else
				{
					LevelContinueController lcc = DialogManager.Instance.Show<LevelContinueController>("LevelContinueDialog");
					lcc.SetData(FailType.FailedSolve, failLetter);
					Game.Instance.CurrentLevel.Lock();
				}
				break; 
			
			case FailType.QuitEarly:
				QuitConfirmController qcc = DialogManager.Instance.Show<QuitConfirmController>("QuitConfirmDialog");
				// If no dialog is returned, mGameEnding stays true and no calling function is set.
				if(qcc == null)
					return;

				qcc.SetCallingFunction(false);
				break;
			
			case FailType.Restart:
				QuitConfirmController qcc2 = DialogManager.Instance.Show<QuitConfirmController>("QuitConfirmDialog");
				qcc2.SetCallingFunction(true);
				break;
			
			default:
				Logger.Log("Failtype:" + mFailCondition.ToString() + " is not a currently supported fail type!", 3, LogTag.Default);
				break;
		}
	}

	public void ForceAllClear()
	{
		// Ends at once without EvaluateAllClear's waits. The solve button is activated if it is
		// not already active, even when a fail type is set.
		mGameEnding = true;

		Signal.RemoveListener(SigType.BoardClear, this.HandleBoardClear);
		Signal.RemoveListener(SigType.QuoteClear, this.HandleQuoteClear);
		Signal.RemoveListener(SigType.ActionsClear, this.HandleActionsClear);

		if(!mSolveActive)
		{
			ActivateSolveButton();
		}
		
		if (mFailCondition != FailType.None)
		{
			Logger.Log("*** The Game is Lost! ***", 2, LogTag.Default);

			// An autoplayer's play is offered no continue: it ends at the signal, as a win does
			if(!Game.Instance.AutoPlayEngaged)
			{
				LevelContinueController lcc = (LevelContinueController)DialogManager.Instance.Show("LevelContinueDialog"); 
				lcc.SetData(mFailCondition, LetterType.None);
			}
			Signal.Send(SigType.LoseConditionMet);
		}
	}

	public void TallyObjective(ObjectiveType type, int qty)
	{
		ObjectiveCollected(type, qty);
	}

	/// <summary>
	/// Forces the objective remaining.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="remaining">Remaining amount.</param>
	public void ForceSetObjectiveAmount(ObjectiveType type, int remaining)
	{
		if(!mObjectives.ContainsKey(type))
		{
			return;
		}

		// For example, target 10 with current 3 leaves 7; asking for 4 remaining tallies 3, making
		// current 6. The objective is not removed even when the remaining amount reaches 0.
		int progress = mObjectives[type].Target - mObjectives[type].Current;
		int progressToRemove = progress - remaining;
		mObjectives[type].Tally(progressToRemove);

		mObjectiveHUD.SetObjectiveQuantity(type, remaining);
	}

	/// <summary>
	/// Changes a target if the objective is marked with ClearAll.  Used when objectives are added after level load (ex: surrounding phrase pieces)
	/// </summary>
	/// <param name="type">The type of objective to change</param>
	/// <param name="amount">The amount to change the objective by</param>
	public void ChangeClearAllTarget(ObjectiveType type, int amount = 1)
	{
		if(!mObjectives.ContainsKey(type))
		{
			return;
		}

		if(mObjectives[type].ClearAll)
		{
			mObjectives[type].ChangeTargetBy(amount);
			mObjectiveHUD.SetObjectiveQuantity(type, mObjectives[type].Target - mObjectives[type].Current);
		}
	}

	public void ObjectiveParticleArrived(ObjectiveType type)
	{
		mObjectiveHUD.ObjectiveParticleArrived(type);
	}

	public void ObjectiveCollected(ObjectiveType type, int qty = 1)
	{
		if(!mObjectives.ContainsKey(type))
		{
			return;
		}

		// On completion the objective is reported once and removed, so later tallies for that type
		// are ignored.
		if(mObjectives[type].Tally(qty))
		{
			HandleObjectiveComplete(mObjectives[type]);
			mObjectives.Remove(type);
		}
		else
		{
			mObjectiveHUD.SetObjectiveQuantity(type, mObjectives[type].Target - mObjectives[type].Current);
		}
	}

	public void LockComplete(ObjectiveType lockType)
	{
		mObjectiveHUD.LockComplete(lockType);

		// Completed objectives have already been removed, so this is true when no unfinished win
		// objective is left, including when the dictionary is empty.
		if(AllWinConditionsMet())
		{
			Game.Instance.CurrentLevel.Lock();

			// Show the letter in the letter manager
			Game.Instance.CurrentLevel.LetterManager.HandleActivateSolve();

			// Re-Cascade the tiles in case of special situation where some remain floating after objective clear
			if(!Globals.Level.BoardAllClear())
			{
				// ActivateSolveButton removes this listener itself, so it fires at most once.
				Signal.AddListener(SigType.BoardSettled, this.ActivateSolveButton, true);
				CascadeUtil.CascadeTiles();
			}
			else
			{
				Wait.For(0.75f, this.ActivateSolveButton);
			}
		}
	}

	public void ActivateSolveButton()
	{
		Signal.RemoveListener(SigType.BoardSettled, this.ActivateSolveButton);
		mSolveActive = true;

		Signal.Send(SigType.Match3ObjectivesMet);

		// An autoplayer gets only the signal: no reveal, placed letters or audio.
		if(!Game.Instance.AutoPlayEngaged)
		{
			mObjectiveHUD.InitialSolveReveal();
			Game.Instance.CurrentLevel.Board.PlaceObjectiveCompleteLetters();
			AudioManager.Instance.PlayCue("Audio/Cues/SolveReady", 0, false);
		}
	}

	public void PhraseComplete()
	{
		Logger.Log("*** The Game is Won! ***", 0, LogTag.Default);
		mLevelWon = true;	
		mGameEnding = true;		
		Signal.Send(SigType.WinConditionMet);

		mObjectiveHUD.HideSolve();
		Game.Instance.HandleWin();
	}

	public void UnHideSolve()
	{
		mObjectiveHUD.UnHideSolve();
	}

	public void HandleStartWithNoObjectives()
	{		
		mSolveActive = true;		
		Game.Instance.CurrentLevel.LetterManager.HandleActivateSolve();
		Game.Instance.CurrentLevel.DropItemManager.HintPhaseActive = true;
	}

	public void HandleObjectiveComplete(Objective obj)
	{
		Logger.Log("You Just Completed the Objective: " + obj.ToString(), 0, LogTag.Default);
		Signal.Send(SigType.ObjectiveComplete, obj);
		mObjectiveHUD.ObjectiveComplete(obj.Type);
		Game.Instance.CurrentLevel.DropItemManager.ObjectiveMet(obj.Type);
	}

	public void JustBeatTheFingLevel()
	{
		mObjectiveHUD.JustBeatTheFingLevel();
		ActivateSolveButton();
	}

	/// <summary>
	/// Checks the board, then actions, then the quote. At the first that is not clear, it registers
	/// a handler and returns; the handler removes itself and calls back in, so each stage is waited
	/// on in turn before the win and loss checks.
	/// </summary>
	private void EvaluateAllClear()
	{
		if(this.LevelWon)
		{
			Logger.Log("EvaluateAllClear was called when the game was won!", 3, LogTag.Default);
			return;
		}

		if(!Globals.Level.BoardAllClear())
		{
			Signal.AddListener(SigType.BoardClear, this.HandleBoardClear, true);
			return;
		}

		if (!Globals.Level.ActionsAllClear())
		{
			Signal.AddListener(SigType.ActionsClear, this.HandleActionsClear, true);
			return;
		}

		if(!Globals.Quote.AllClear())
		{
			Signal.AddListener(SigType.QuoteClear, this.HandleQuoteClear, true);
			return;
		}
			

		// A level whose win objectives are all met gets the solve button here before the loss
		// check below.
		if (!mSolveActive && AllWinConditionsMet())
		{
			ActivateSolveButton();
		}

		if (mFailCondition != FailType.None)
		{
			Logger.Log("*** The Game is Lost! ***", 2, LogTag.Default);
			 
			// An autoplayer's play is offered no continue: it ends at the signal, as a win does
			if(!Game.Instance.AutoPlayEngaged)
			{
				LevelContinueController lcc = (LevelContinueController)DialogManager.Instance.Show("LevelContinueDialog"); 
				lcc.SetData(mFailCondition, LetterType.None);
			}
			Signal.Send(SigType.LoseConditionMet);
		}
	}

	public void HighlightButtonWithFade(bool show)
	{
		if(show)
		{
			mObjectiveHUD.HighlightWithBackground();
		}
		else
		{
			mObjectiveHUD.UnHighlightWithBackgound();
		}
	}

	public void HandleBoardClear()
	{
		Signal.RemoveListener(SigType.BoardClear, this.HandleBoardClear);
		EvaluateAllClear();
	}

	public void HandleActionsClear()
	{
		Signal.RemoveListener(SigType.ActionsClear, this.HandleActionsClear);
		EvaluateAllClear();
	}

	public void HandleQuoteClear()
	{
		Signal.RemoveListener(SigType.QuoteClear, this.HandleQuoteClear);
		EvaluateAllClear();
	}

	public void NoMatchesLeft()
	{
		mNoMatches = true;

		Game.Instance.CurrentLevel.Lock();
		HandlePreFail(FailType.NoShufflePossibilities);
	}

	public void ResetEndState()
	{
		mGameEnding = false;
		mObjectiveHUD.ResumeShowSolve();
		Signal.RemoveListener(SigType.BoardClear, this.HandleBoardClear);
		Signal.RemoveListener(SigType.QuoteClear, this.HandleQuoteClear);
	}

	/// <summary>
	/// Objectives removed by ObjectiveCollected on completion are no longer seen by this loop.
	/// </summary>
	public bool LoseConditionMet()
	{
		if(mNoMatches)
			return true;

		foreach (Objective obj in mObjectives.Values)
		{
			if(obj.IsComplete && !obj.IsWinType)
			{
				Logger.Log("Lose Condition.", 0, LogTag.Default);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns true when there are no objectives.
	/// </summary>
	public bool AllWinConditionsMet()
	{		
		foreach (Objective obj in mObjectives.Values)
		{
			if (obj.IsWinType && !obj.IsComplete)
			{
				return false;
			}
		}

		Logger.Log("Win Condition.", 0, LogTag.Default);
		return true;
	}

	public bool HasObjective(ObjectiveType t)
	{
		return mObjectives.ContainsKey(t);
	}

	public List<ObjectiveData> GetObjectivesData()
	{
		List<ObjectiveData> returnObjectives = new List<ObjectiveData>();

		return returnObjectives;
	}

	// call this to get the objective based on type
	// if the objective doesn't exist, null will be returned
	public Objective GetObjective(ObjectiveType t)
	{
		if(mObjectives.ContainsKey(t))
			return mObjectives[t];

		return null;
	}

	// call this to get the remaing amounts, will return empty string if objective DNE
	public string GetObjectiveAmounts(ObjectiveType t)
	{
		Objective obj = GetObjective(t);

		if (obj == null)
			return "";

		// Formatted as current over target, for example "3 / 10".
		return obj.Current + " / " + obj.Target;
	}

	public ObjectiveType GetObjectiveTypeForGameTileType(GameTileType gameTileType)
	{
		// Builds the enum name from the tile type, for example Blue gives CollectBlue.
		ObjectiveType objectiveType = Utils.ParseEnum<ObjectiveType>("Collect" + gameTileType.ToString(), true);

		return objectiveType;
	}
	
	public Vector3 GetObjectiveIndicatorPosition(ObjectiveType objectiveType)
	{
		return mObjectiveHUD.GetObjectiveIndicatorPosition(objectiveType);
	}
	
	public void SetupCollectObjectiveEffect(ObjectiveType objectiveType, Vector3 sourcePosition)
	{
		// Checks through Globals.Level.Goals rather than this instance's dictionary. Types without
		// a prefab case spawn nothing.
		if (Globals.Level.Goals.HasObjective(objectiveType))
		{
			string prefabName = null;

			switch (objectiveType)
			{
			case ObjectiveType.ClearRocks:
				prefabName = "FX_rockCollectObjective";
				break;
			case ObjectiveType.BreakVines:
				prefabName = "FX_vineCollectObjective";
				break;
			case ObjectiveType.ClearThorns:
				prefabName = "FX_thornsCollectObjective";
				break;
			case ObjectiveType.StrongDropLetter:
				prefabName = "FX_StrongDropLetterObjective";
				break;
			case ObjectiveType.DropLetter:
				prefabName = "FX_DropLetterObjective";
				break;
			case ObjectiveType.DropSeeds:
				prefabName = "FX_DropSeedObjective";
				break;
			}
			
			if (prefabName != null)
			{
				GameObject prefab = ResourceManager.Create(prefabName, sourcePosition);
				ObjectiveCollectionHandler handler = prefab.GetComponent<ObjectiveCollectionHandler>();
				handler.Activate(objectiveType, null);
			}
		}
	}

	public List<int> GetStarGoals()
	{
		return mStarGoals;
	}

	/// <summary>
	/// Returns 0 for a star index past the end of the list.
	/// </summary>
	public int GetStarGoal(int star)
	{
		if(mStarGoals.Count > star)
		{
			return mStarGoals[star];
		}
		
		return 0;
	}

	public bool ObjectivesComplete()
	{
		return false;
	}

	//cheats
	public void FillMoves()
	{
		mMoves = 0;
	}

	public void EmptyMoves()
	{
		// Leaves one move, so the next ProcessMove reaches the allowance and can fail.
		mMoves = mMovesStart - 1;
	}

	public void ChangeMovesBy(int i)
	{
		// Changes the allowance without touching the count of moves used.
		mMovesStart += i;
	}

	public void SetMoveGoal(int i)
	{
		mMoves = 0;
		mMovesStart = i;
	}

	public void PrintObjectives()
	{
		Logger.Log("Moves Remaining: " + MovesRemaining, 0, LogTag.Default);
		string objectives = "----------SOLVE OBJECTIVES--------------\n";

		foreach (Objective obj in mObjectives.Values)
		{
			objectives += "    " + obj.ToString() + "\n";
		}

		objectives += "\n------------STAR GOALS-------------\n";
		// Starts at 1 to match the star numbering used in ProcessStarAchievments.
		for (int i = 1; i < this.mStarGoals.Count; i++)
		{
			objectives += "    Star " + i + " Goal = " + mStarGoals[i] + "\n";
		}

		objectives += "\n------------------------------";
		Logger.Log(objectives, 2, LogTag.Default);
	}
}
