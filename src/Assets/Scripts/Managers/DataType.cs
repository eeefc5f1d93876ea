/// <summary>
/// The data files of the DataManager; each is read as &lt;Name&gt;Data from the server, the local copy or Resources/Data.
/// </summary>
public enum DataType
{
	Manifest,
	Tuning,
	Levels,
	NewLevels,
	LevelsPack,
	Phrases,
	Tutorials,
	Content,
	Assets,
	Rewards,
	Facebook,
	Notifications,
	Likes,
	Store,
	Shop,
	Rate,
	Retention,
	RetentionRecord,
	GameResources,
	AutoPlayHistory,
	Redirect
}
