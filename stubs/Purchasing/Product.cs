// Stand-in for Unity IAP (UnityEngine.Purchasing): the products that a store sells. A Product holds its definition (the
// game's id and the id in the store), its metadata (price and texts as the store gives them), and after a purchase the
// receipt and transaction id. ProductCollection, ProductType, IDs (a product's id in each store), and the store names.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}

	public class ProductDefinition
	{
		private readonly string mId;
		private readonly string mStoreSpecificId;

		public ProductDefinition(string id, string storeSpecificId)
		{
			mId = id;
			mStoreSpecificId = storeSpecificId;
		}

		/// <summary>The product's id in the game.</summary>
		public string id
		{
			get { return mId; }
		}

		/// <summary>The product's id in the store.</summary>
		public string storeSpecificId
		{
			get { return mStoreSpecificId; }
		}
	}

	public class ProductMetadata
	{
		private readonly string mLocalizedPriceString;
		private readonly string mLocalizedTitle;
		private readonly string mLocalizedDescription;
		private readonly string mIsoCurrencyCode;
		private readonly decimal mLocalizedPrice;

		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			mLocalizedPriceString = priceString;
			mLocalizedTitle = title;
			mLocalizedDescription = description;
			mIsoCurrencyCode = currencyCode;
			mLocalizedPrice = localizedPrice;
		}

		public string localizedPriceString
		{
			get { return mLocalizedPriceString; }
		}

		public string localizedTitle
		{
			get { return mLocalizedTitle; }
		}

		public string localizedDescription
		{
			get { return mLocalizedDescription; }
		}

		public string isoCurrencyCode
		{
			get { return mIsoCurrencyCode; }
		}

		public decimal localizedPrice
		{
			get { return mLocalizedPrice; }
		}
	}

	public class Product
	{
		private readonly ProductDefinition mDefinition;
		private readonly ProductMetadata mMetadata;

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			mDefinition = definition;
			mMetadata = metadata;
		}

		public ProductDefinition definition
		{
			get { return mDefinition; }
		}

		public ProductMetadata metadata
		{
			get { return mMetadata; }
		}

		/// <summary>True when the store sells the product.</summary>
		public bool availableToPurchase
		{
			get { return true; }
		}

		/// <summary>The receipt of the last purchase, as Unity IAP writes it: JSON with Store, TransactionID and Payload.</summary>
		public string receipt { get; internal set; }

		/// <summary>The store's id of the last purchase.</summary>
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		private readonly Product[] mProducts;

		internal ProductCollection(Product[] products)
		{
			mProducts = products;
		}

		public Product[] all
		{
			get { return mProducts; }
		}

		/// <summary>The product with that game id, or null.</summary>
		public Product WithID(string id)
		{
			foreach (Product product in mProducts)
			{
				if (product.definition.id == id)
				{
					return product;
				}
			}
			return null;
		}
	}

	/// <summary>A product's id in each store, by store name.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> mIds = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
			{
				mIds[store] = id;
			}
		}

		/// <summary>The id in that store, or the fallback when the store has none.</summary>
		internal string SpecificIDForStore(string store, string fallback)
		{
			string id;
			return mIds.TryGetValue(store, out id) ? id : fallback;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
		{
			return mIds.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public static class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}
}
