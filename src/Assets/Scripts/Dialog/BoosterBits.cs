/// <summary>
/// The bits of LevelData.ExcludeBoosters: each set bit keeps one pre-game booster out of the level's pre-game dialog.
/// The level settings editor sets them from its toggles as 1, 2, 4 and 8.
/// </summary>
public enum BoosterBits
{
	NONE = 0,
	BOMB = 1,
	CHUTNEY = 2,
	LINECLEAR = 4,
	STAR = 8
}
