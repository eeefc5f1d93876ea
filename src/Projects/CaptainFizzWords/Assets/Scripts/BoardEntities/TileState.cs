/// <summary>
/// The states of a game tile's state machine.
/// </summary>
public enum TileState
{
	Rest,
	Active,
	Moving
}
