/*
 * Records a completed real-money purchase at the moment of construction: the price comes from the
 * item's Currency cost, and the lifetime totals and purchase tier come from the save. The level
 * name is empty when no level is loaded.
 */
using System;

/// <summary>
/// A real-money purchase went through: the item, its price in US pennies and the player's purchase history.
/// </summary>
[System.Serializable]
public class TelemetryRMTEvent : TelemetryEvent
{
	public StoreItem Item;
	public SpendPath Path;
	public string Receipt;
	public int USPenniesCost;
	public string LevelName;
	public int LifeTimeSpent;
	public int LifeTimePurchaseCount;
	public int PurchaseTier;
	public DateTime PurchaseDate;
	public int DaysSinceFirstLaunch;

	public TelemetryRMTEvent (StoreItem item, SpendPath path, string receipt)
	{
		TelemetryCategory = TelemetryType.RMT;
		Item = item;
		Path = path;
		Receipt = receipt;
		USPenniesCost = item.GetAmountOfCostType(RCRID.Currency);
		LevelName = Globals.Level != null ? Globals.Level.Name : string.Empty;
		LifeTimeSpent = SaveUtils.LifeTimeSpent();
		LifeTimePurchaseCount = SaveUtils.LifeTimePurchaseCount();
		PurchaseTier = SaveUtils.SavedPurchaseTier();
		PurchaseDate = DateTime.UtcNow;
		// TimeSpan.Days truncates, so a gap of 2 days and 23 hours gives 2.
		DaysSinceFirstLaunch = (PurchaseDate - SaveUtils.GetFirstLaunchDate()).Days;
	}
}
