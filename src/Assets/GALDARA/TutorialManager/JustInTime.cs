/// <summary>
/// The just-in-time tutorials the TutorialManager shows when their moment comes up on the board.
/// </summary>
public enum JustInTime
{
	Bomb,
	Cross,
	Purge,
	UnlockSolve,
	LowMoves,
	IceDamage
}
