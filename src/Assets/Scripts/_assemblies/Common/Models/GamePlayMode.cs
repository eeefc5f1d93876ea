/// <summary>
/// How a level's play is limited (GamePlayData.Mode); new levels of the chapter editor play by moves.
/// </summary>
public enum GamePlayMode
{
	Moves
}
