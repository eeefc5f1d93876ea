/// <summary>
/// Gems were spent on a store item, and on which level.
/// </summary>
[System.Serializable]
public class TelemetrySpendGemEvent : TelemetryEvent
{
	public StoreItem Item;
	public SpendPath Path;
	public int GemCost;
	public long LevelID;
	public string LevelName;

	public TelemetrySpendGemEvent (StoreItem item, SpendPath path, long levelID)
	{
		TelemetryCategory = TelemetryType.SpendGems;
		Item = item;
		Path = path;
		GemCost = item.GetAmountOfCostType(RCRID.Gem);
		LevelID = levelID;

		LevelData level = Game.Instance.GetLevelDataByID(levelID);
		LevelName = level != null ? level.Name : string.Empty;
	}
}
