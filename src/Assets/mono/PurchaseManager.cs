using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Pathfinding.Serialization.JsonFx;
using FacebookAccess = Facebook.Unity.FB;
using AF = AppsFlyerContol.AppsFlyerController;

/// <summary>
/// Field names must match the receipt JSON keys, as JsonReader maps them by name.
/// </summary>
[System.Serializable]
public class UnityReceipt {
	public string Store;
	public string TransactionID;
	public string Payload;
}

// Wrapper class for the purchasing API.
public class PurchaseManager : IStoreListener
{
	private IStoreController mController;
	private IExtensionProvider mExtensionProvider;

	private PurchaseRequestInfo mCurrentPurchase;
	private Dictionary<string, UnityReceipt> mPendingTransactions;

	/// <summary>
	/// Used only in the product log; store ids use kProductAndroidPrefix.
	/// </summary>
	private string kProductPrefix = Application.bundleIdentifier;
	private string kProductAndroidPrefix = "red.slc.matcho";

	#region PurchaseManager Singleton

	private PurchaseManager() 
	{
		mPendingTransactions = new Dictionary<string, UnityReceipt>();
	}

	private static PurchaseManager _instance = null;
	public static PurchaseManager Instance
	{
		get 
		{
			if( _instance == null )
			{
				_instance = new PurchaseManager();
			}
			return _instance;
		}
	}

	#endregion


	public void Initialize()
	{

		try 
		{
			var module = StandardPurchasingModule.Instance();
			var builder = ConfigurationBuilder.Instance(module);
			
			AddProducts(builder, StoreManager.Instance.List);

			UnityPurchasing.Initialize(this, builder);

		} 
		catch (Exception e) 
		{
			// Errors are only logged; mController then stays null and purchases report
			// PurchasingUnavailable.
			Logger.Log( "Error: Unable to initialize PurchaseManager: " + e.ToString() + "\nMessage: " + e.Message, 3, LogTag.Store );
		}
	}

	// Called by the GameShop object. Initiate a transaction.
	public void RequestPurchase(StoreItem item, SpendPath path, PurchaseDelegate purchaseDelegate)
	{
		// A non-currency item the player cannot afford opens the shop instead of failing.
		if( !StoreManager.Instance.ItemHasCurrencyCost( item ) && !Inventory.CanMakeTransaction( item ) ) {
			ShopController shop = (ShopController)DialogManager.Instance.Show( "ShopDialog", null );
			shop.SetData( item, delegate { 
				// With infinite lives active, a purchase whose only reward is lives is skipped as
				// NotNeeded.
				if( SaveUtils.InfiniteLifeEndTime(default(DateTime)) > DateTime.UtcNow && item.Rewards.Count == 1 && item.Rewards[0].ID == RCRID.Life ) {
					// NotNeeded finishes without an error dialog.
					OnPurchaseRequestFinished(new PurchaseRequestInfo(item, path, purchaseDelegate), PurchaseRequestResult.NotNeeded, PurchaseRequestFlags.None, null );				
				} else {
					RequestPurchaseInternal(item, path, purchaseDelegate); 
				}
			}, 
			delegate { OnPurchaseRequestFinished(new PurchaseRequestInfo(item, path, purchaseDelegate), PurchaseRequestResult.UserCancelled, PurchaseRequestFlags.None, null ); },
			path );
		} else {
			RequestPurchaseInternal(item, path, purchaseDelegate);
		}
	}

	public void PurchaseValidator( bool i_valid, int i_itemID, bool i_retry, string transactionID, string receipt ) {
		//Get the StoreItem
		StoreItem item = StoreManager.Instance.GetStoreItemByUniqueID( i_itemID );
		Product product = GetProductForStoreItem( item );

		// GetProductForStoreItem returns null for a null item, so the lookup above does not throw;
		// an unknown id is treated as a final failure.
		if( item == null ) {
			Logger.Log( "Store returned a null item - " + i_itemID, 3, LogTag.Store );
			i_retry = false;
			i_valid = false;
		}

		if( i_valid ) {

			Logger.Log(string.Format("Successfully purchased and validated store item\"{0}\".", item.UniqueName), 1, LogTag.Store);

			if (product != null) {
				// Confirming closes the transaction in Unity IAP, so the held receipt is no longer
				// needed.
				mController.ConfirmPendingPurchase(product);
				mPendingTransactions.Remove(product.definition.id);

				//AppsFlyer logging
				AF.PurchaseEvent (product.metadata.localizedPrice, product.metadata.isoCurrencyCode, 1, "IAP", product.definition.id);

				//FB Purchase logging
				float value = decimal.ToSingle (product.metadata.localizedPrice);
				Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object> ();
				parameters.Add ("Content ID", product.definition.storeSpecificId);
				parameters.Add ("Product Title", product.metadata.localizedTitle);
				parameters.Add ("Description", product.metadata.localizedDescription);
				parameters.Add ("Transaction Identifier", transactionID);
				FacebookAccess.LogPurchase (value, product.metadata.isoCurrencyCode, parameters);
			}
				
			// Inventory is credited before the request finishes, so the delegate sees the new
			// counts. mCurrentPurchase is null for a transaction that arrives with no request from
			// this session; then only the log in OnPurchaseRequestFinished runs.
			Inventory.ProcessSuccess(item);
	
			OnPurchaseRequestFinished(mCurrentPurchase, PurchaseRequestResult.Success, PurchaseRequestFlags.None, receipt);
		} else {
			
			Logger.Log("Failure of purchase - " + i_itemID, 3, LogTag.Store);			
			PurchaseRequestResult result = PurchaseRequestResult.Unknown;
			PurchaseRequestFlags flags = PurchaseRequestFlags.FromRedServer;
			// A final rejection confirms the transaction so the store stops delivering it again; a
			// retryable failure leaves it pending both in Unity IAP and in mPendingTransactions.
			if (!i_retry) {
				if (product != null) {
					mController.ConfirmPendingPurchase(product);
					mPendingTransactions.Remove(product.definition.id);
				}
				result = PurchaseRequestResult.SignatureInvalid;
			} else {
				result = PurchaseRequestResult.PurchasingUnavailable;
				flags = flags | PurchaseRequestFlags.WillRetry;
			}

			OnPurchaseRequestFinished(mCurrentPurchase, result, flags);
		}
	}

	#region UnityPurchasing Methods

	// Called when Unity IAP is ready to make purchases.
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		mController = controller;
		mExtensionProvider = extensions;
		
		// Productss provided by the stores and registered in our list.
		foreach( Product product in controller.products.all ) 
		{
			if(product.availableToPurchase)
			{
				StoreItem storeItem = StoreManager.Instance.GetStoreItemByUniqueName(product.definition.id);
				
				if(storeItem == null)
				{
					Logger.Log( string.Format("Warning! No matching StoreItem found for backend store product - {0}!", product.definition.id), 2, LogTag.Store );
				}
			}
		}
		
	}

	// Called when Unity IAP encounters an unrecoverable initialization error.
	//
	// Note that this will not be called if Internet is unavailable; Unity IAP
	// will attempt initialization until it becomes available.
	public void OnInitializeFailed (InitializationFailureReason error)
	{
		Logger.Log( "Error! Billing failed to initialize! -- " + error.ToString(), 2, LogTag.Store );
		switch (error)
		{
		case InitializationFailureReason.AppNotKnown:
			Logger.Log("Is the App correctly uploaded on the relevant publisher console?", 2, LogTag.Store);
			break;
		case InitializationFailureReason.PurchasingUnavailable:
			Logger.Log("Billing disabled!", 2, LogTag.Store);
			break;
		case InitializationFailureReason.NoProductsAvailable:
			Logger.Log("No products available for purchase!", 2, LogTag.Store);
			break;
		}
	}

	// This is a little complicated:
	//
	// ProcessPurchase and RequestPurchase do overlapping things, and they 
	// both need to fail in different cases.  If you call .InitiatePurchase(...)
	// and return Complete, you'll never get OnPurchaseFailed, and you'll end up 
	// in a weird state.
	//
	// RequestPurchase is not a "race free" call, it assumes it's only called
	// when you want to start a purchase, and (afaik) can't ever have its
	// delegate invoked if things don't get messed up.  As such, it should
	// fall into the "Catch and Dispatch Immediately" bucket.
	//
	// ProcessPurchase, on the other hand... is more complicated.  It's always
	// called when Unity IAP gets a transaction, which can happen at arbitrary
	// points in time (including when people with pending charges install the
	// game), which can lead to it being called at any time, *including*
	// in-flight inside InitiatePurchase.  
	//
	// That means it has to make a decision about whether this purchase was
	// initiated by this device, and should trigger the delegate, and whether
	// it was triggered externally.	
	//
	// There are also other... tedious... situations that aren't immediately obvious.
	//
	// Purchasing a different item while we're already waiting for a purchase
	// is possible in the shop.  It currently returns an error, and we could
	// improve the error message, probably.  Right now it is blocked at the
	// purchase path.
	//
	// There could also be two purchase attempts from different shop paths, in
	// different views.  This is much harder to stop from a UI perspective.
	//
	// Really, the extra "callback on an object" here makes this much more
	// complicated than it needs to be.  If rather than calling
	// a delegate directly, we returned the purchase state here, we'd
	// always deal with it in this frame (eliminating all of the state
	// checks we do below), and things would be faster and more certain.

	// Called by the StoreKit when a transaction's state has changed.
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
	{
		int storeItemId = StoreManager.Instance.GetStoreItemByUniqueName(e.purchasedProduct.definition.id).ID;
		UnityReceipt receipt = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<UnityReceipt>( e.purchasedProduct.receipt );

		Logger.Log ("----- Receipt Details -----" + "\nStore: " + receipt.Store + "\nTransID: " + receipt.TransactionID + "\nCert: " + receipt.Payload, 1, LogTag.Store);

		// The receipt is held by product id so RequestPurchaseInternal can resend it if the server
		// check has to be retried.
		mPendingTransactions.Add( e.purchasedProduct.definition.id, receipt );

		// Payload is the store's own receipt; validity is decided by the server.
		ServerManager.Instance.POSTPurchaseItem( storeItemId, receipt.Payload, e.purchasedProduct.transactionID, null );

		// Pending keeps the transaction open in Unity IAP, which delivers it again on a later
		// start, until ConfirmPendingPurchase runs after the server has checked it.
		return PurchaseProcessingResult.Pending;
	}

	// Called when a purchase fails.
	public void OnPurchaseFailed (Product item, PurchaseFailureReason reason)
	{
		Logger.Log( "Purchase failed: " + item.definition.id + "\nReason: " + reason.ToString(), 3, LogTag.Store );
		if( mPendingTransactions.ContainsKey( item.definition.id ) ) {
			mPendingTransactions.Remove( item.definition.id );
		}
		// Finishes whatever request is in flight with the mapped reason.
		OnPurchaseRequestFinished(mCurrentPurchase, GetRequestResultFromFailureReason( reason ), PurchaseRequestFlags.None);
	}

	// Fires once transactions are restored post-back
	private void OnTransactionsRestored(bool success)
	{
		Logger.Log( "Transactions restored.", 0, LogTag.Default );
	}

	// Fires when a transaction is deferred?
	private void OnDeferred(Product item)
	{
		Logger.Log("Purchase deferred: " + item.definition.id, 0, LogTag.Default);
	}

	public string GetLocalizedCostString (StoreItem item)
	{
		Product product = GetProductForStoreItem(item);
		if( product == null )
		{
			Logger.Log( "Error!! no product found for " + item.UniqueName + " item!!", 3, LogTag.Store);
			// With no store product, the price falls back to the item's currency cost read as
			// hundredths: 199 becomes 1.99 in the current culture's currency format. No currency
			// cost shows "FREE".
			float costInCurrency = item.GetAmountOfCostType( RCRID.Currency );
			if( costInCurrency > 0 ) {
				costInCurrency /= 100f;
				return costInCurrency.ToString( "C" );
			} else {
				return "FREE";
			}

		}

		return product.metadata.localizedPriceString;
	}

	// Equivalent to "GetLocalizedCostString", but decimal type, for use in AppsFlyer and Fb SDK's
	public decimal GetLocalizedCost (StoreItem item)
	{
		Product product = GetProductForStoreItem(item);

		if( product == null )
			return new decimal(0);

		return (product.metadata.localizedPrice);
	}

	// Equivalent to "GetLocalizedCostString", but retunrs the ISO currency code, as per actual calculated price.
	public string GetLocalizedCurrency (StoreItem item)
	{
		Product product = GetProductForStoreItem(item);
		if( product == null ) {
			return null;
		} else {
			return product.metadata.isoCurrencyCode;
		}
	}

	public string GetLocalizedItemName (StoreItem item)
	{
		Product product = GetProductForStoreItem (item);
		if (product == null) {
			return null;
		} else {
			return product.metadata.localizedTitle;
		}
	}

	public string GetLocalizedItemDescription (StoreItem item)
	{
		Product product = GetProductForStoreItem (item);
		if (product == null) {
			return null;
		} else {
			return product.metadata.localizedDescription;
		}
	}

	#endregion

	#region Private Methods

	void RequestPurchaseInternal(StoreItem item, SpendPath path, PurchaseDelegate purchaseDelegate)
	{
		// Set waiting dialog.
		DialogManager.Instance.Show( "PurchaseWaitDialog", null );

		// Only one purchase runs at a time. The rejection builds its own request info, so
		// finishing it leaves mCurrentPurchase on the one in flight. The wait dialog shown above
		// is hidden in FinishRequestInternal.
		if (mCurrentPurchase != null) 
		{
			Logger.Log ("Warning! Tried to make purchase while a different purchase was in progress!", 2, LogTag.Store);
			OnPurchaseRequestFinished(new PurchaseRequestInfo(item, path, purchaseDelegate), PurchaseRequestResult.DifferentPurchaseInProgress, PurchaseRequestFlags.PreRequest);
			return;
		}

		mCurrentPurchase = new PurchaseRequestInfo(item, path, purchaseDelegate);

		// Items with no real-money cost skip Unity IAP and go to the server with no receipt.
		if( !StoreManager.Instance.ItemHasCurrencyCost( item ) )
		{
			if( Inventory.CanMakeTransaction( item ) )
			{
				ServerManager.Instance.POSTPurchaseItem( item.ID, null, null, null );
			} 
			else 
			{
				OnPurchaseRequestFinished(mCurrentPurchase, PurchaseRequestResult.PaymentDeclined, PurchaseRequestFlags.PreRequest);
			}
			return;
		}

		// mController is set only in OnInitialized, so it stays null until Unity IAP has finished
		// initializing.
		if (mController == null) 
		{
			Logger.Log("Warning! Tried to make purchase without UnityPurchasing being initialized!", 2, LogTag.Store);
			OnPurchaseRequestFinished(mCurrentPurchase, PurchaseRequestResult.PurchasingUnavailable, PurchaseRequestFlags.PreRequest);
			return;
		}

		Product product = GetProductForStoreItem(item);
		if( product == null ) 
		{
			Logger.Log( "Warning! Couldn't find product for store item \"" + item.UniqueName + "\"!", 2, LogTag.Store);
			OnPurchaseRequestFinished(mCurrentPurchase, PurchaseRequestResult.ProductUnavailable, PurchaseRequestFlags.PreRequest);
			return;
		}

		// If this product already has an unconfirmed receipt, the player is offered a resend of it
		// instead of a second store purchase.
		if( mPendingTransactions.ContainsKey( product.definition.id ) ) {
			UnityReceipt receipt = mPendingTransactions[ product.definition.id ];
			if( receipt != null ) {
				DoPurchaseErrorDialog( item, PurchaseRequestResult.ExistingPurchasePending, PurchaseRequestFlags.WillRetry | PurchaseRequestFlags.PreRequest, delegate { ServerManager.Instance.POSTPurchaseItem( item.ID, receipt.Payload, receipt.TransactionID, null ); } );
			} else {
				OnPurchaseRequestFinished(mCurrentPurchase, PurchaseRequestResult.ExistingPurchasePending, PurchaseRequestFlags.PreRequest );
			}
			return;
		}

		mController.InitiatePurchase(product);
	}

	void OnPurchaseRequestFinished(PurchaseRequestInfo requestInfo, PurchaseRequestResult result, PurchaseRequestFlags flags, string receipt = null )
	{
		bool wasSuccess = ( result == PurchaseRequestResult.Success );

		// requestInfo is null when a transaction arrives with no request in flight; nothing is
		// finished then.
		if( requestInfo != null ) {
			if( wasSuccess ) {
				// Lifetime spend and RMT telemetry are recorded only for real-money items.
				if( StoreManager.Instance.ItemHasCurrencyCost( requestInfo.Item ) ) {
					int spent = requestInfo.Item.GetAmountOfCostType(RCRID.Currency);
					StoreManager.Instance.LifeTimeSpent( spent );
					TelemetryManager.ProcessRMTEvent( requestInfo.Item, requestInfo.Path, receipt );
				}

				FinishRequestInternal(requestInfo, result);
			} else if( result == PurchaseRequestResult.NotNeeded ) {
				// cancel iap dialog since we will just take life from chest
				FinishRequestInternal( requestInfo, result );
			} else {
				// Other failures show the error dialog; the request finishes when the dialog runs
				// endFunc.
				DoPurchaseErrorDialog( requestInfo.Item, result, flags, delegate { FinishRequestInternal(requestInfo, result); }  );
			}
		} else {
			Logger.Log( "OnPurchaseRequestFinished() called without any request info!  Why?", 3, LogTag.Store );
		}
	}

	void FinishRequestInternal(PurchaseRequestInfo requestInfo, PurchaseRequestResult result)
	{
		DialogManager.Instance.Hide( "PurchaseWaitDialog", null );

		// Compared by reference: only the request that took the slot frees it.
		if( mCurrentPurchase == requestInfo )
		{
			mCurrentPurchase = null;
		}

		if( requestInfo.PurchaseDelegate != null ) {
			requestInfo.PurchaseDelegate( requestInfo.Item, result );
		}
	}

	public void DoPurchaseErrorDialog(StoreItem item, PurchaseRequestResult result, PurchaseRequestFlags flags, Action endFunc)
	{
		// A cancel needs no dialog; endFunc runs at once.
		if( result == PurchaseRequestResult.UserCancelled )
		{
			if( endFunc != null ) {
				endFunc();
			}
			return;
		}

		// Show the UI modal.
		var errorController = (PurchaseErrorController)DialogManager.Instance.Show( "PurchaseErrorDialog", null );
		errorController.SetData( endFunc, result, flags );
	}

	///
	/// UnityPurchasing helper methods.
	/// 
	private void AddProducts(ConfigurationBuilder builder, StoreData storeData)
	{
		string initStr = "---------- Bundle Name: " + kProductPrefix + " ----------\n";

		foreach( StoreItem item in storeData.Items )
		{
			// Only real-money items are registered with Unity IAP, as consumables under their
			// UniqueName.
			if( StoreManager.Instance.ItemHasCurrencyCost( item ) ) 
			{
				initStr += "\tItem: " + item.UniqueName + "\tProductName: " + GetInternalProductIDForStoreItem(item) + "\n";
				builder.AddProduct(item.UniqueName, ProductType.Consumable, new IDs() {
					{ GetInternalProductIDForStoreItem(item), AppleAppStore.Name },
					{ GetInternalProductIDForStoreItem(item), GooglePlay.Name }
				});
			}
		}

		Logger.Log( initStr + "\n---------          ----------", 1, LogTag.Store );
	}

	PurchaseRequestResult GetRequestResultFromFailureReason( PurchaseFailureReason reason )
	{
		// Reasons without a case map to Unknown.
		PurchaseRequestResult returnValue = PurchaseRequestResult.Unknown;

		switch( reason ) {
		case PurchaseFailureReason.PurchasingUnavailable:
			returnValue = PurchaseRequestResult.PurchasingUnavailable;
			break;
		case PurchaseFailureReason.ExistingPurchasePending:
			returnValue = PurchaseRequestResult.ExistingPurchasePending;
			break;
		case PurchaseFailureReason.ProductUnavailable:
			returnValue = PurchaseRequestResult.ProductUnavailable;
			break;
		case PurchaseFailureReason.SignatureInvalid:
			returnValue = PurchaseRequestResult.SignatureInvalid;
			break;
		case PurchaseFailureReason.UserCancelled:
			returnValue = PurchaseRequestResult.UserCancelled;
			break;
		case PurchaseFailureReason.PaymentDeclined:
			returnValue = PurchaseRequestResult.PaymentDeclined;
			break;
		}

		return returnValue;
	}

	Product GetProductForStoreItem(StoreItem item)
	{
		if( mController == null || item == null ) {
			return null;
		}

		// Products are registered under the item's UniqueName, not the per-store id.
		Product product = mController.products.WithID( item.UniqueName );
		return product;
	}

	string GetInternalProductIDForStoreItem(StoreItem item)
	{
		// Both store ids come from here: the prefix, a dot and the UniqueName, all lowercased, so
		// "Coins_A" becomes "red.slc.matcho.coins_a".
		string gpID = kProductAndroidPrefix + "." + item.UniqueName;


		gpID = gpID.ToLower();

		return gpID;
	}

	
	private bool LocalPurchaseValidation( PurchaseEventArgs i_args ) {
		return true;
	}
	#endregion
}

/// <summary>
/// One purchase attempt; PurchaseManager compares these by reference.
/// </summary>
public class PurchaseRequestInfo
{
	public StoreItem Item;
	public SpendPath Path;
	public PurchaseDelegate PurchaseDelegate;

	public PurchaseRequestInfo( StoreItem item, SpendPath path, PurchaseDelegate purchaseDelegate )
	{
		Item = item;
		Path = path;
		PurchaseDelegate = purchaseDelegate;
	}
}
