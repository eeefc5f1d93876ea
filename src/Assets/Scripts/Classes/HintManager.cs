/*
 * Decides when to show a move hint, reading the possible-move list that GridEvaluator fills. While
 * active, Update reruns the move search and shows a hint on the board each time HintThreashold of
 * game time passes, and ResetMoveTime restarts that wait. Initialize sets the starting state, and
 * Parse loads per-type hint priorities from saved data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class HintManager {
	private bool mActive;
	private int mCurrentHint;
	private float mLastMoveTime;
	
	private Dictionary<MatchType, int> mPriorityMoves = new Dictionary<MatchType, int>();
	
	//-- This is an artifact of the PossibleMoves being changed into a list rather than matchType indexed array.
	private List<PotentialMatch> Moves {get { return GridEvaluator.PossibleMoves;} }
	
	/// <summary>
	/// Moves reads GridEvaluator.PossibleMoves directly, so this count and the picks below reflect
	/// its latest rebuild.
	/// </summary>
	public int PossibleMovesCount{ get{return Moves.Count;} }
	public bool HintActive{ get{ return mActive; } }
	public PotentialMatch CurrentHint
	{
		get
		{
		// -1, set by Initialize, means no hint has been chosen.
		if(mCurrentHint == -1) return null;
		return Moves[mCurrentHint];
		}
	}
	
	public PotentialMatch RandomMove{
		get{
			if(Moves.Count == 0) return null;
			int index = Random.Range(0, Moves.Count);
			return Moves[index];
		}
	}
	public PotentialMatch BestMove{
		get{
			if(Moves.Count == 0) return null;
			// MoveEvaluator returns -1 when it picks no move.
			int index = MoveEvaluator.EvaluateMoves(Moves);
			if(index == -1) return null;
			return Moves[index];
		}
	}
	
	public void Initialize(){
		mActive		 = false;
		mCurrentHint = -1;
		mLastMoveTime = 0.0f;
	}
		
	public void Parse(){
		LoadData();
	}
	
	public void Update(){
		if(!mActive) return;
		
		// After a hint is shown, the timer restarts, so the next hint waits another full
		// threshold.
		if(Game.Instance.GameTime - mLastMoveTime > Game.Instance.Tuning.Gameplay.HintThreashold){
			GetHintToShow();
			mLastMoveTime = Game.Instance.GameTime;
		}
	}
	
	public void Stop(){
		mActive = false;
	}
	public void Begin(){
		mActive = true;
	}
	
	private void LoadData(){
		
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		// Only MatchType names with a stored field get an entry; the other types stay absent from
		// mPriorityMoves.
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("PriorityHints", true);
		MatchType [] mTypes = Utils.GetEnumArray<MatchType>();
		for(int i = 0; i < mTypes.Length; i++){
			string name = mTypes[i].ToString();
			SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(name, false);
			if(field != null){
				mPriorityMoves.Add(mTypes[i] , field.Integer);
			}
		}
	}
	
	public void EvaluateAllMoves(){
		MoveEvaluator.EvaluateMoves(Moves);
	}
	
	//-Evaluators for determining which hint to show.
	//This is called to check if a move is available, and then called while waiting for 
	//  Each 'hint' timer if one is not being shown.
	public void GetHintToShow(){
		EvaluatePossibleMatches(); //update possible matches
		PotentialMatch move = FindPriorityHint();
		bool showHint = move != null;
		// FindPriorityHint returns null, so a random move is shown. When there are no moves,
		// RandomMove passes null to the board.
		if(move == null)
		{
			ShowHint(RandomMove, false);
		}
		else
		{
			ShowHint(move, showHint);
		}
	}

	public void EvaluatePossibleMatches(){
		GridEvaluator.EvaluateAllPossibleMoves(false);
	}
	
	private PotentialMatch FindPriorityHint(){
		return null;
	}
	
	private void ShowHint(PotentialMatch move, bool priorityHint){
		Game.Instance.CurrentLevel.Board.HandleHint(move);
	}
	
	public void CancelShowHint(){
	}
	public void EndShowHint(){
	}
	
	public void ResetMoveTime(){
		mLastMoveTime = Game.Instance.GameTime;
	}
	
	//--Debug Methods--
	public void PrintPossibleMoves(){
		StringBuilder sbin = new StringBuilder();
		sbin.Append("Current Possble Moves:\n");
		for(int i = 0; i < Moves.Count; i++){
			// The target cell is rebuilt from the source cell and the swap direction.
			int to = Globals.Grid.GetIndexRelativeTo(Moves[i].Source, Moves[i].Swap);
			sbin.Append("Move Index " + Moves[i].Source + " to index " + to);
			sbin.Append(" to create a " + Moves[i].Tile.ToString() + " " + Moves[i].mMatch + " Match.\n");
		}
		Logger.Log (sbin.ToString(), 2, LogTag.Default);
	}
}
