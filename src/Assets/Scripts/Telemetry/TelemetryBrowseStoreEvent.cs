/// <summary>
/// The player left the gem store: how long they browsed, what they came for, what they bought and the gems they hold.
/// </summary>
[System.Serializable]
public class TelemetryBrowseStoreEvent : TelemetryEvent
{
	public float TimeSpent;
	public SpendPath Path;
	public StoreItem TargetItem;
	public StoreItem GemItem;
	public bool PurchaseSuccess;
	public int ResultingGems;

	public TelemetryBrowseStoreEvent (float timeSpent, SpendPath path, StoreItem targetItem, StoreItem purchasedItem)
	{
		TelemetryCategory = TelemetryType.BrowseGemStore;
		TimeSpent = timeSpent;
		Path = path;
		TargetItem = targetItem;
		GemItem = purchasedItem;
		PurchaseSuccess = purchasedItem != null;
		ResultingGems = Inventory.Instance.CountOf(RCRID.Gem);
	}
}
