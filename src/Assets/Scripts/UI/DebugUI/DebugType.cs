/// <summary>
/// Where a debug menu button applies: anywhere, in a level, or on the map.
/// </summary>
public enum DebugType
{
	Any,
	Game,
	Map
}
