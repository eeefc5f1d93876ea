// Stand-in for Unity IAP (UnityEngine.Purchasing): the listener that the game implements (IStoreListener), the store
// controller it is handed (IStoreController, IExtensionProvider), and the results and reasons they pass.
namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);

		void OnInitializeFailed(InitializationFailureReason error);

		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }

		void InitiatePurchase(Product product);

		void ConfirmPendingPurchase(Product product);
	}

	/// <summary>The store-specific extensions (none are used).</summary>
	public interface IExtensionProvider
	{
	}

	public class PurchaseEventArgs
	{
		private readonly Product mPurchasedProduct;

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			mPurchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct
		{
			get { return mPurchasedProduct; }
		}
	}

	public enum PurchaseProcessingResult
	{
		/// <summary>The game has kept the purchase: the transaction is finished.</summary>
		Complete,

		/// <summary>The game will confirm the purchase later (ConfirmPendingPurchase).</summary>
		Pending
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}
}
