/// <summary>
/// The kinds of board square, obstacle and deep tile. Stored as a number in the level data (GameTileData.Board and
/// GameTileData.Deep, 6 bits), so the order is fixed: Normal first (a plain square, and no deep tile, by default).
/// </summary>
public enum BoardTileType
{
	Normal = 0,
	Empty = 1,
	Block = 2,
	Virus = 3,
	Net = 4,
	Frozen = 5,
	Slick = 6,
	LetterLock = 7,
	Generator = 8,
	Consumer = 9,
	Enemy = 10,
	Groupee = 11,
	FireFly = 12,
	Dispenser = 13,
	Dirty = 14,
	Sand = 15,
	Clay = 16
}
