// Stand-in for Unity IAP (UnityEngine.Purchasing): StandardPurchasingModule (the platform's store), ConfigurationBuilder
// (the products the game sells) and UnityPurchasing.Initialize, with a store that answers unpaid.
// - Initialize: the store holds the configured products, each with its id in the platform's store and plain metadata
//   (Unity IAP's fake-store texts and a price of $0.01, as no store prices are here), and calls OnInitialized; with no
//   products it calls OnInitializeFailed(NoProductsAvailable).
// - InitiatePurchase: every purchase is declined (OnPurchaseFailed with PaymentDeclined), unless a test's own call has
//   set UnityPurchasing.TestPays; then the purchase is paid: the product gets a transaction id and a receipt
//   {"Store", "TransactionID", "Payload"} and the listener's ProcessPurchase is called. A purchase that it returns
//   Pending for stays open until ConfirmPendingPurchase.
// - Every purchase asked for, and what became of it, is kept in UnityPurchasing.Purchases.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule
	{
		private static StandardPurchasingModule sInstance;

		private StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			if (sInstance == null)
			{
				sInstance = new StandardPurchasingModule();
			}
			return sInstance;
		}

		/// <summary>The store of the platform the game runs on.</summary>
		internal string StoreName
		{
			get
			{
				switch (Application.platform)
				{
					case RuntimePlatform.Android:
						return GooglePlay.Name;
					case RuntimePlatform.IPhonePlayer:
						return AppleAppStore.Name;
					default:
						return "fake";
				}
			}
		}
	}

	public class ConfigurationBuilder
	{
		private readonly StandardPurchasingModule mModule;
		private readonly List<Product> mProducts = new List<Product>();

		private ConfigurationBuilder(StandardPurchasingModule module)
		{
			mModule = module;
		}

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder(module);
		}

		/// <summary>Adds a product the game sells, with its id in each store.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			ProductDefinition definition = new ProductDefinition(id, storeIDs.SpecificIDForStore(mModule.StoreName, id));
			ProductMetadata metadata = new ProductMetadata("$0.01", "Fake title for " + id, "Fake description", "USD", 0.01m);
			mProducts.Add(new Product(definition, metadata));
			return this;
		}

		internal string StoreName
		{
			get { return mModule.StoreName; }
		}

		internal Product[] Products
		{
			get { return mProducts.ToArray(); }
		}
	}

	/// <summary>One purchase that the game asked the store for, and what became of it.</summary>
	public class PurchaseRecord
	{
		/// <summary>The product's id in the game.</summary>
		public string ProductId;

		/// <summary>The product's id in the store.</summary>
		public string StoreSpecificId;

		/// <summary>True when the purchase was paid; false when it was declined.</summary>
		public bool Paid;

		/// <summary>Why an unpaid purchase failed; null for a paid one.</summary>
		public PurchaseFailureReason? FailureReason;

		/// <summary>The transaction id and receipt of a paid purchase.</summary>
		public string TransactionID;

		public string Receipt;

		/// <summary>True once the game confirmed the paid purchase (or its ProcessPurchase returned Complete).</summary>
		public bool Confirmed;
	}

	public static class UnityPurchasing
	{
		/// <summary>False: every purchase is declined. Only a test's own call may set it, to have purchases paid.</summary>
		public static bool TestPays;

		/// <summary>Every purchase asked for, in order.</summary>
		public static readonly List<PurchaseRecord> Purchases = new List<PurchaseRecord>();

		/// <summary>Sets up the store with the builder's products and tells the listener.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore(listener, builder.StoreName, builder.Products);
			if (store.products.all.Length == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			listener.OnInitialized(store, store);
		}
	}

	/// <summary>The store controller handed to the game: it declines purchases unless UnityPurchasing.TestPays.</summary>
	internal class StandInStore : IStoreController, IExtensionProvider
	{
		private static int sTransactions;

		private readonly IStoreListener mListener;
		private readonly string mStoreName;
		private readonly ProductCollection mProducts;

		internal StandInStore(IStoreListener listener, string storeName, Product[] products)
		{
			mListener = listener;
			mStoreName = storeName;
			mProducts = new ProductCollection(products);
		}

		public ProductCollection products
		{
			get { return mProducts; }
		}

		public void InitiatePurchase(Product product)
		{
			PurchaseRecord record = new PurchaseRecord();
			record.ProductId = product.definition.id;
			record.StoreSpecificId = product.definition.storeSpecificId;
			UnityPurchasing.Purchases.Add(record);

			if (!UnityPurchasing.TestPays)
			{
				record.FailureReason = PurchaseFailureReason.PaymentDeclined;
				mListener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}

			sTransactions++;
			string transactionId = "transaction-" + sTransactions;
			Dictionary<string, string> payload = new Dictionary<string, string>();
			payload["orderId"] = transactionId;
			payload["productId"] = product.definition.storeSpecificId;
			Dictionary<string, string> receipt = new Dictionary<string, string>();
			receipt["Store"] = mStoreName;
			receipt["TransactionID"] = transactionId;
			receipt["Payload"] = JsonConvert.SerializeObject(payload);

			product.transactionID = transactionId;
			product.receipt = JsonConvert.SerializeObject(receipt);
			record.Paid = true;
			record.TransactionID = product.transactionID;
			record.Receipt = product.receipt;

			if (mListener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
			{
				record.Confirmed = true;
			}
		}

		public void ConfirmPendingPurchase(Product product)
		{
			PurchaseRecord record = UnityPurchasing.Purchases.FindLast(r => r.Paid && r.TransactionID == product.transactionID);
			if (record != null)
			{
				record.Confirmed = true;
			}
		}
	}
}
