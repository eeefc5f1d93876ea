/*
 * One tile in the gem store's grid. SetItem stores the StoreItem and refreshes the three bound
 * text properties, which read straight from it. A press on the tile's buy button goes through
 * TryBuyItem to the parent GemStoreController, which makes the purchase request.
 */
using UnityEngine.UI;

public class GemStoreModuleController : DialogController {

	public Image ItemImage;

	public string ItemName {
		get {
			return mItem == null ? string.Empty : mItem.UniqueName;
		}
	}

	public string ItemDescription {
		// Shows only the first reward's quantity, for example " +50"; an item that is null or has
		// no rewards shows "+ 0".
		get { return mItem == null || mItem.Rewards.Count <= 0 ? "+ 0" : " +" + mItem.Rewards[0].Quantity; }
	}

	public string CostAmount {
		get {
			if (mItem == null) {
				return "FREE";
			}
			else {
				var amount = mItem.GetLocalizedCurrencyCost();
				// A null localized cost shows "UNDEFINED"; "FREE" is used only when no item is
				// set.
				return amount == null ? "UNDEFINED" : amount;
			}
		}
	}

	StoreItem mItem;

	public override bool Initialize(string name) {
		base.Initialize(name);
		return true;
	}

	public override void Terminate() {
		base.Terminate();
	}

	public override void Enter() {
		base.Enter();
		Entered();
	}

	public override void Exit(bool terminate) {
		base.Exit(terminate);
		Exited();
	}

	public void SetItem(StoreItem item) {
		mItem = item;
		Logger.Log("Store Item Set " + ItemName + " " + CostAmount, 0, LogTag.Default);
		// Each string passed here matches the name of one of the properties above.
		UIBindings.Instance.Refresh("ItemName");
		UIBindings.Instance.Refresh("ItemDescription");
		UIBindings.Instance.Refresh("CostAmount");
	}

	/// <summary>
	/// Propagate to the parent controller; the controller decides what to do with the purchase.
	/// </summary>
	public void TryBuyItem() {
		// With a parent that is not a GemStoreController, "as" yields null and the next line
		// throws.
		GemStoreController controller = ModuleParent as GemStoreController;
		controller.TryBuyItem(mItem);
	}
}
