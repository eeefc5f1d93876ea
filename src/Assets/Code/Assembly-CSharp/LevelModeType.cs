/// <summary>
/// The mode of a level (LevelData.Mode): normal, limited by moves, by time (speed), hard, or fill the phrase.
/// </summary>
public enum LevelModeType
{
	Normal,
	Moves,
	Speed,
	Difficult,
	FillPhrase
}
