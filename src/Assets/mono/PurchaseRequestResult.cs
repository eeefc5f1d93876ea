/// <summary>
/// How a purchase request ended; the PurchaseManager hands it to the PurchaseDelegate and the error dialog.
/// </summary>
public enum PurchaseRequestResult
{
	Success,
	NotNeeded,
	UserCancelled,
	Unknown,
	UnknownError,
	SignatureInvalid,
	PurchasingUnavailable,
	DifferentPurchaseInProgress,
	PaymentDeclined,
	ProductUnavailable,
	ExistingPurchasePending
}
