/*
 * Takes a snapshot of a lost or abandoned level from the live game state when it is constructed:
 * the level comes from Globals.Level, play time is measured against the current telemetry
 * session's start, and the already-beat flag comes from the save. It must therefore be built while
 * that level and session are still current.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level was lost or left: why, and the state of the current level session at the end.
/// </summary>
[System.Serializable]
public class TelemetryLevelFailEvent : TelemetryEvent
{
	public FailType Fail;
	public long LevelID;
	public string LevelName;
	public List<LetterType> LettersRemaining;
	public float Score;
	public float PlayTime;
	public float SolveTime;
	public List<TelemetryEvent> PowerUpsUsed;
	public bool AlreadyBeat;
	public int LevelContinues;
	public int SolveContinues;

	public TelemetryLevelFailEvent (FailType fail)
	{
		TelemetryCategory = TelemetryType.LevelFail;
		Fail = fail;

		Level level = Globals.Level;
		LevelID = level.Data.ID;
		LevelName = level.Name;
		LettersRemaining = level.Quote.CorrectGuessableLettersList;
		Score = level.CurrentScore;
		PlayTime = Time.time - TelemetryManager.CurrentSession.StartTime;
		SolveTime = Game.Instance.SolveTime;
		// Copying into a new list means that later clearing of, or additions to, the manager's
		// power-up list leave this record unchanged.
		PowerUpsUsed = new List<TelemetryEvent>(TelemetryManager.PowerupEvents);
		AlreadyBeat = SaveUtils.GetAlreadyBeat(LevelID);
		LevelContinues = level.ContinueCount;
		SolveContinues = level.SolveContinueCount;
	}
}
