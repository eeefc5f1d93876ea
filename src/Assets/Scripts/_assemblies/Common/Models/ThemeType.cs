/// <summary>
/// The theme stored with a level (LevelData.Theme); no value is read by the game.
/// </summary>
public enum ThemeType
{
}
