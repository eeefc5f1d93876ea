/// <summary>
/// The parts of the game a log message belongs to; each has its own log level.
/// </summary>
public enum LogTag
{
	Default,
	Dialogs,
	Tutorials,
	FileLoading,
	AutoPlayer,
	Server,
	Data,
	Interactions,
	Map,
	SaveData,
	Store,
	Progress,
	Cascade,
	AssetBundles
}
