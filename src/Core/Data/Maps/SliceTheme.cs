/// <summary>
/// The themes of a slice as the map markers see them: Default is the theme a slice has until the player chooses
/// one (its levels show the quotes of the pack group's Start pack meanwhile).
/// </summary>
public static class SliceTheme
{
	public const LifeFocusType Default = LifeFocusType.Start;
}
