/// <summary>
/// The boost a game tile carries. Stored as a number in the level data (GameTileData.Boost, 5 bits). A tile with no
/// boost is Normal; None and NA are the same value (the matching code skips tiles whose boost is None or NA).
/// </summary>
public enum BoostType
{
	Normal = 0,
	None = Normal,
	NA = Normal,
	Letter = 1,
	Bomb = 2,
	Cross = 3,
	ColorPurge = 4,
	Vert = 5,
	Horz = 6,
	VShape = 7,
	WaterDrag = 8,
	Bonus = 9,
	Guess = 10
}
