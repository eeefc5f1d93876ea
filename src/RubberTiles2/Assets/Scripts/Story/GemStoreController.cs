using System.Collections.Generic;
using UnityEngine;

public class GemStoreController : DialogController {

	public GameObject Cover;
	public GameObject Content;
	public GameObject ExitButton;
	
	public GameObject ScrollView;
	public GameObject ScrollWindow;

	public StoreButtonDelegate SuccessfulPurchaseDelegate; // Storing this as it has to be passed along.
	public StoreButtonDelegate FailedPurchaseDelegate; // A delegate passed in to pass along.
	public StoreItem ToBuy; // The original item we wished to purchase when opening the store.

	private float mStartTime;

	private List<StoreItem> mItems = new List<StoreItem>();

	public SpendPath Path;
    public float OpenTime; //handy for keeping track of how long they spent in here.

	private int mModulePadding = 27; // How large is the padding for each module?

	/// <summary>
	/// Records the open moment for LogBrowseEvent; OpenTime is set separately, in Enter.
	/// </summary>
	public override bool Initialize(string name) {
		mStartTime = Time.time;
		base.Initialize(name);

		// These offsets park the panels off screen, and Enter slides them back by the same 1000
		// and 100, so both pairs must change together.
		MoveBy(Content, new Vector3(0, -1000, 0));
		MoveBy(ExitButton, new Vector3(0, 100, 0));

		FindStoreFrontItems();

		return true;
	}

	public override void Terminate() {
		base.Terminate();
	}

	/// <summary>
	/// FindStoreFrontItems.
	/// </summary>
	private void FindStoreFrontItems() {
		// Clear the container
		mItems.Clear();
	}

	/// <summary>
	/// FillStoreContent.
	/// This is meant to be called any time we need to fill the store window with something.
	/// As it's possible the window could be open while a different event occurs, this should
	/// be a method that can be re-called to reset the store.
	/// </summary>
	/// <param name="item">Item that we are using the Store Front to stock up on.</param>
	public void FillStoreContent(StoreItem item, StoreButtonDelegate successDelegate = null, StoreButtonDelegate failDelegate = null) {
		// These are stored rather than used here because the purchase review and fail dialogs get
		// them later.
		SuccessfulPurchaseDelegate = successDelegate;
		FailedPurchaseDelegate = failDelegate;

		ToBuy = item;

		// Clear out the existing window info to start over.
		foreach (Transform t in ScrollWindow.transform) {
			Destroy(t.gameObject);
		}

		// Hand calculate the height using the number of items (add more modules).
		// Win.
		int moduleCount = mItems.Count;
		int moduleHeight = 242;
		// Two modules per row, with integer division. For example, 5 items give (2 * 269) + 27 =
		// 565, and 0 items give just the 27 padding.
		int scrollHeight = ((moduleCount / 2) * (moduleHeight + mModulePadding)) + mModulePadding; // set it so the spacing is even
		ScrollWindow.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, scrollHeight);

		// -1 marks that no gem cost was found on the item. A null item means browsing, which
		// requires 0.
		int numGemsRequired = -1;
		if (item != null) {
			for (int costIter = 0; costIter < item.Costs.Count; ++costIter) {
				if (item.Costs[costIter].ID == RCRID.Gem) {
					numGemsRequired = item.Costs[costIter].Quantity;
					break;
				}
			}
		}
		else {
			Logger.Log("No Store Item specified; showing all related store items.", 2, LogTag.Default);
			numGemsRequired = 0;
		}

		if (numGemsRequired == -1) {
			Logger.Log("Error! Item has no currency cost associated with it!", 3, LogTag.Default);
			numGemsRequired = 0;
		}

		// Remove all items that don't grant gems, or do not advance us towards the required gem count.
		int additionalGemsRequired = 0;
		// additionalGemsRequired counts the modules placed so far, and that count picks each
		// module's column and row.
		for (int legacyItemIter = 0; legacyItemIter < moduleCount; ++legacyItemIter) {
			bool discardItem = false;
			// Null entries are skipped and take no grid slot.
			if (mItems[legacyItemIter] == null) {
				continue;
			}

			// Iterate to see if item grants gems, and does not provide us with all the remaining.
			int itemRewardCount = mItems[legacyItemIter].Rewards.Count;
			// Only the first gem reward counts. An item with no gem reward keeps discardItem false
			// and is still shown.
			for (int rewardIter = 0; rewardIter < itemRewardCount; ++rewardIter) {
				if (mItems[legacyItemIter].Rewards[rewardIter].ID == RCRID.Gem) {
					if (mItems[legacyItemIter].Rewards[rewardIter].Quantity + Inventory.Instance.CountOf(RCRID.Gem) < numGemsRequired) {
						discardItem = true;
					}
					break;
				}
			}

			if (discardItem) {
				continue;
			}

			var moduleController = DialogManager.Instance.AddModule("GemStoreItemModule", this, ScrollWindow) as GemStoreModuleController;
			// Even slots go in the left column at -120 and odd slots in the right at 120. Rows
			// step down by 269 from the top. For example, slot 3 is the right column, second row.
			Vector2 position = new Vector2(((additionalGemsRequired % 2) == 0 ? -120.0f : 120.0f), (scrollHeight * 0.5f) - ((moduleHeight * 0.5f) + mModulePadding) - ((additionalGemsRequired / 2) * (moduleHeight + mModulePadding)));
			moduleController.gameObject.GetComponent<RectTransform>().anchoredPosition = position;
			moduleController.SetItem(mItems[legacyItemIter]);
			additionalGemsRequired++;
		}
	}

	public void TryBuyItem(StoreItem item) {
		// Any result other than Success is treated as a failure.
		PurchaseManager.Instance.RequestPurchase(item, Path, (StoreItem requestItem, PurchaseRequestResult result) => {
			if (result == PurchaseRequestResult.Success) {
				OnBuyItemSuccess(requestItem);
			}
			else {
				OnBuyItemFailure(requestItem);
			}
		});
	}

	private void OnBuyItemSuccess(StoreItem item) {
		// The store is removed before the review dialog is shown in its place.
		DialogManager.Instance.Remove("GemStoreDialog");
		PurchaseReviewController purchaseController = DialogManager.Instance.Show("PurchaseReviewDialog") as PurchaseReviewController;
		// When the store was opened for a specific item, the review shows that item, not the gem
		// pack just bought. A failed transaction check is only logged.
		if (ToBuy != null) {
			if (!Inventory.CanMakeTransaction(ToBuy)) {
                Logger.Log("Error! Could not process an expected transaction!!", 3, LogTag.Default);
			}
			purchaseController.SetData(ToBuy, SuccessfulPurchaseDelegate);
		}
		else {
			purchaseController.SetData(item, SuccessfulPurchaseDelegate);
		}

		LogBrowseEvent(item);

		TelemetryManager.ProcessBrowseGemItemEvent(Path, ToBuy, item);
	}

	private void OnBuyItemFailure(StoreItem item) {
		// A null item tells telemetry that nothing was bought.
		TelemetryManager.ProcessBrowseGemItemEvent(Path, ToBuy, null);
	}

	public override void Enter() {
		base.Enter();
		SlideDown(ExitButton, 100.0f, 0.75f, null, 0.0f);
		SlideUp(Content, 1000.0f, 0.75f, Entered, 0.0f);
		Fade(Cover, 0.0f, 0.75f, 0.75f);

		// The map is locked while the store is open, and Exit resumes it.
		if (Game.Instance.CurrentMapManager != null) {
			Game.Instance.CurrentMapManager.Lock();
		}

        OpenTime = Time.time;
	}

	public override void Exit(bool terminate) {
		base.Exit(terminate);
		SlideUp(ExitButton, 100.0f, 0.5f, null, 0.0f);
		SlideDown(Content, 1000.0f, 0.5f, Exited, 0.0f);
		Fade(Cover, 0.75f, 0.0f, 0.5f);

		if (Game.Instance.CurrentMapManager != null) {
			Game.Instance.CurrentMapManager.Resume();
		}
	}

	/// <summary>
	/// Only a store opened for a specific item ends in the fail dialog. A plain browse just closes.
	/// </summary>
	public void CloseStoreFront() {
		// Log how long the player spent in this page.
		LogBrowseEvent();

		DialogManager.Instance.Remove("GemStoreDialog");
		if (ToBuy != null) {
			if (FailedPurchaseDelegate != null) {
                FailedPurchaseDelegate();
			}
			PurchaseFailController purchaseController = DialogManager.Instance.Show("PurchaseFailDialog") as PurchaseFailController;
			purchaseController.SetData(ToBuy, FailedPurchaseDelegate);
		}
	}

	/// <summary>
	/// Logs the browse event.
	/// </summary>
	/// <param name="item">Item that is browsed (optional)</param>
	public void LogBrowseEvent(StoreItem item = null) {
		// The duration is measured from Initialize, not from Enter.
		TelemetryManager.ProcessBrowseStoreEvent(Time.time - mStartTime, Path, ToBuy, item);
	}
}
