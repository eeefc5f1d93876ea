/// <summary>
/// The kinds of game tile. Stored as a number in the level data (GameTileData.Tile, SpawnData.Type, 7 bits), so the
/// order is fixed: None first (the empty default), then the colours in one run, then the special tiles.
/// </summary>
public enum GameTileType
{
	None = 0,
	NA = None,
	Blue = 1,
	Red = 2,
	Green = 3,
	Yellow = 4,
	Purple = 5,
	Pink = 6,
	Orange = 7,
	ColorPurge = 8,
	Box = 9,
	LineClear = 10,
	Item = 11,
	ItemStrong = 12,
	SeedDrop = 13,
	Cactus = 14,
	Snowball = 15,
	Water = 16,
	Blossom = 17,
	Stackable1 = 18,
	ColorLetter = 19
}
