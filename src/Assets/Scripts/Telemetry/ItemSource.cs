/// <summary>
/// Where gems or a reward came from (Inventory.GiveBonusReward); purchased items are tracked apart from the rest.
/// </summary>
public enum ItemSource
{
	Purchased,
	Tutorial,
	SliceCompletion
}
