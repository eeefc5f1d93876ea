/// <summary>
/// The power-ups. The four used from the game HUD come first (1 to 4: the HUD's locked icons are indexed by the value
/// less one), then the solve hint, then the pre-game boosters, whose names start with "PG" (the pre-game dialog lists
/// them in this order). Levels store the blocked ones as numbers (LevelData.BlockedPowers).
/// </summary>
public enum PowerUpType
{
	INVALID = -1,
	None = 0,
	PowerBreak,
	PowerSwap,
	PowerStar,
	PowerDrag,
	SolvePowerHint,
	PGBomb,
	PGLineClear,
	PGPurge,
	PGStar
}
