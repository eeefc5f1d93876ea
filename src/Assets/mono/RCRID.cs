/// <summary>
/// The resource ids of the inventory, the store costs and the rewards; the Inventory saves one field per name in the "Player" record.
/// </summary>
public enum RCRID
{
	None,
	Life,
	Gem,
	Star,
	Currency,
	InfiniteLifeHours,
	PowerUpBreak,
	PowerUpDrag,
	PowerUpGuess,
	PowerUpStar,
	PowerUpSwap,
	SolvePowerUpHint,
	PGBomb,
	PGLineClear,
	PGPurge,
	PGStar
}
