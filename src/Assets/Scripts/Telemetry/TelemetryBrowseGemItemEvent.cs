/// <summary>
/// The player tried to buy a gem item in the store: what they came for, what they bought and the gems they hold.
/// </summary>
[System.Serializable]
public class TelemetryBrowseGemItemEvent : TelemetryEvent
{
	public SpendPath Path;
	public StoreItem TargetItem;
	public StoreItem GemItem;
	public bool PurchaseSuccess;
	public int ResultingGems;

	public TelemetryBrowseGemItemEvent (SpendPath path, StoreItem targetItem, StoreItem purchasedItem)
	{
		TelemetryCategory = TelemetryType.BrowseGemItem;
		Path = path;
		TargetItem = targetItem;
		GemItem = purchasedItem;
		PurchaseSuccess = purchasedItem != null;
		ResultingGems = Inventory.Instance.CountOf(RCRID.Gem);
	}
}
