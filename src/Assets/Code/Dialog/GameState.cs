/// <summary>
/// The states of the game (the names of the states of Game's state machine), and LevelPlaying, which the tilt input
/// waits for.
/// </summary>
public enum GameState
{
	Map,
	Intro,
	Level,
	ChapterNavigator,
	Transition,
	LevelPlaying
}
