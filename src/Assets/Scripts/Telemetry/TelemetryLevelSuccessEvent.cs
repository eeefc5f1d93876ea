using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level was won: the level's results and the state of the current level session at the win.
/// </summary>
[System.Serializable]
public class TelemetryLevelSuccessEvent : TelemetryEvent
{
	public long LevelID;
	public string LevelName;
	public float Score;
	public int StarCount;
	public int RemainingMoves;
	public float PlayTime;
	public float SolveTime;
	public List<TelemetryEvent> PowerUpsUsed;
	public bool AlreadyBeat;
	public int Attempts;
	public int LevelContinues;
	public int SolveContinues;

	public TelemetryLevelSuccessEvent ()
	{
		TelemetryCategory = TelemetryType.LevelSuccess;

		Level level = Globals.Level;
		LevelID = level.Data.ID;
		LevelName = level.Name;
		Score = level.CurrentScore;

		StarCount = 0;
		if ( level.Goals.Star1Reached )
		{
			StarCount++;
		}
		if ( level.Goals.Star2Reached )
		{
			StarCount++;
		}
		if ( level.Goals.Star3Reached )
		{
			StarCount++;
		}

		// The moves left when the win started to resolve; the remaining moves are spent by then.
		RemainingMoves = level.MovesRemainingBeforeWinResolve;
		PlayTime = Time.time - TelemetryManager.CurrentSession.StartTime;
		SolveTime = Game.Instance.SolveTime;
		PowerUpsUsed = new List<TelemetryEvent>(TelemetryManager.PowerupEvents);
		AlreadyBeat = SaveUtils.GetAlreadyBeat(LevelID);
		Attempts = SaveUtils.GetAttempts(LevelID);
		LevelContinues = level.ContinueCount;
		SolveContinues = level.SolveContinueCount;
	}
}
