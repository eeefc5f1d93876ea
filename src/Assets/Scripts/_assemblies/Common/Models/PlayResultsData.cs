/*
 * Serializable summary of a finished play: outcome, moves, score and time.
 */
using System;

[Serializable]
	public class PlayResultsData
	{
		public bool Win;
		public int MoveCount;
		public int MovesRemaining;
		public int UnfilledLetters;
		public int Score;
		public float Time;
	}
