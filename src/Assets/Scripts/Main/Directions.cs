/// <summary>
/// The four primary directions as the numbers that Direction(int) takes (a switch on an int needs constants).
/// </summary>
public static class Directions
{
	/// <summary>
	/// A switch case picks a direction by these values. Changing one changes what Direction(int)
	/// receives.
	/// </summary>
	public const int Up = 0;
	public const int Left = 1;
	public const int Right = 2;
	public const int Down = 3;
}
