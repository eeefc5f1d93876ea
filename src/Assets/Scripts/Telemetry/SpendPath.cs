/// <summary>
/// Where in the game a gem purchase or a visit to the store started; sent with the store telemetry.
/// </summary>
public enum SpendPath
{
	None,
	PlainGemStore,
	LevelOutOfMoves,
	BuyAnotherSolve,
	OutOfBoosters,
	Debug
}
