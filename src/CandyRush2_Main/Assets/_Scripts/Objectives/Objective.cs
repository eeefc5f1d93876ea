/*
 * Tracks progress toward one objective's target. Progress changes only through Tally, and the
 * objective is complete once the current amount reaches the target. Remaining is the target minus
 * the current amount and is not clamped, so it can go negative. When the data gives an amount of
 * zero or less, the objective becomes a clear-all goal whose target is counted from the board when
 * it is built.
 */
using UnityEngine;

public class Objective
{
	private ObjectiveType mType;
	private int mTargetAmount;
	private int mCurrentAmount;

	private bool mWinCondition;
	public bool ClearAll;

	public Objective()
	{
	}

	public Objective (bool win, ObjectiveType type, GameTileType collect, int amount)
	{
		mWinCondition = win;
		mType = type;
		mTargetAmount = amount;
	}

	public Objective(ObjectiveData data)
	{
		mType = data.Type;

		// For example, BreakVines with amount 0 on a board holding five Net obstacles gets a
		// target of 5. CalculateObjectiveGoal switches on mType, so mType must be assigned first,
		// as it is above.
		if (data.Amount <= 0)
		{
			mTargetAmount = CalculateObjectiveGoal();
			// Lets ObjectiveManager.ChangeClearAllTarget raise the target when matching pieces
			// appear after load.
			ClearAll = true;
		}
		else
		{
			mTargetAmount = data.Amount;
		}

		mWinCondition = true;
	}

	public bool IsComplete
	{
		get {return mCurrentAmount >= mTargetAmount;}
	}

	public bool IsWinType
	{
		get {return mWinCondition;}
	}

	public int Remaining
	{
		get {return mTargetAmount - mCurrentAmount;}
	}

	public int Target
	{
		get {return mTargetAmount;}
	}

	public int Current
	{
		get {return mCurrentAmount;}
	}

	public ObjectiveType Type
	{
		get {return mType;}	
	}

	/// <summary>
	/// Types without a case return 0, so such an objective counts as complete at once, since 0
	/// &gt;= 0.
	/// </summary>
	private int CalculateObjectiveGoal()
	{
		switch(mType)
		{
			case ObjectiveType.BreakVines:
				return Globals.Grid.CountObstacleType(BoardTileType.Net);
			case ObjectiveType.ClearRocks:
				return Globals.Grid.CountObstacleType(BoardTileType.Block);
			case ObjectiveType.ClearThorns:
				return Globals.Grid.CountObstacleType(BoardTileType.Virus);
			case ObjectiveType.CollectBlue:
				return Globals.Grid.CountTileType(GameTileType.Blue);	
			case ObjectiveType.CollectGreen:
				return Globals.Grid.CountTileType(GameTileType.Green);		
			case ObjectiveType.CollectPink:
				return Globals.Grid.CountTileType(GameTileType.Pink);		
			case ObjectiveType.CollectPurple:
				return Globals.Grid.CountTileType(GameTileType.Purple);		
			case ObjectiveType.CollectRed:
				return Globals.Grid.CountTileType(GameTileType.Red);		
			case ObjectiveType.CollectYellow:
				return Globals.Grid.CountTileType(GameTileType.Yellow);
			default:
				return 0;
		}
	}

	/// <summary>
	/// Amounts can be negative and lower progress; ObjectiveManager.ForceSetObjectiveAmount passes
	/// negative values when it raises the remaining amount.
	/// </summary>
	public bool Tally(int amount)
	{
		mCurrentAmount += amount;
		return this.IsComplete;
	}

	public void ResetProgress()
	{
		mCurrentAmount = 0;
	}

	public void ChangeTargetBy(int i)
	{
		mTargetAmount += i;	
	}

	public void ChangeTargetTo(int i)
	{
		mTargetAmount = i;	
	}

	public override string ToString()
	{
		return mType.ToString() + " X " + mTargetAmount + ".  -  Currently At: " + mCurrentAmount;
	}
}
