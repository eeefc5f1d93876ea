/// <summary>
/// Why a level failed (ObjectiveManager.HandlePreFail); the continue dialog and telemetry read it.
/// </summary>
public enum FailType
{
	None,
	NoShufflePossibilities,
	OutOfTime,
	OutOfMoves,
	FailedSolve,
	QuitEarly,
	Restart
}
