/// <summary>
/// A letter was guessed while solving the level's quote.
/// </summary>
[System.Serializable]
public class TelemetryGuessEvent : TelemetryEvent
{
	public LetterType Letter;
	public long LevelID;
	public bool Correct;

	public TelemetryGuessEvent (LetterType letter, long levelID, bool correct)
	{
		TelemetryCategory = TelemetryType.Guess;
		Letter = letter;
		LevelID = levelID;
		Correct = correct;
	}
}
