/// <summary>
/// What an Achievement counts: stars, score or quotes.
/// </summary>
public enum AchievementType
{
	/// <summary>
	/// Implicit values are 0, 1 and 2 by position; inserting one renumbers those after it.
	/// </summary>
	Stars,
	Score,
	Quotes
}
