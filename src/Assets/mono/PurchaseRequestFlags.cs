/// <summary>
/// Flags on a purchase result: where it failed and whether it will be retried (tested with &amp;).
/// </summary>
[System.Flags]
public enum PurchaseRequestFlags
{
	None = 0,
	FromRedServer = 1,
	WillRetry = 2,
	PreRequest = 4
}
