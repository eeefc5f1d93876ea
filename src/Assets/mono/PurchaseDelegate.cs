/// <summary>
/// Called by the PurchaseManager when a purchase request of an item has finished, with its result.
/// </summary>
public delegate void PurchaseDelegate(StoreItem item, PurchaseRequestResult result);
