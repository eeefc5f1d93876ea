using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "ShopDialog", the gem shop. Its rows are SHOP_ModuleController modules made from the shop data's displays: the
/// running store event's display for the player's purchase tier (with a countdown to the event's end), then the short
/// list, which the expansion row swaps for the full list. Opened for an item the player cannot afford, a purchase here
/// leads on to the purchase review of that item and its success action; closing the shop runs the fail action.
/// </summary>
public class ShopController : DialogController
{
	private const float kOffscreenShift = 1000f;

	public GameObject Darken;
	public GameObject Content;
	public GameObject ExitButton;
	public GameObject ScrollWindow;		///< The content of the scroll view that holds the rows

	public SpendPath Path;

	private StoreItem mItem;
	private StoreButtonDelegate mSuccessDelegate;
	private StoreButtonDelegate mFailDelegate;
	private float mOpenTime;
	private List<SHOP_ModuleController> mRows = new List<SHOP_ModuleController>();

	public override bool Initialize(string name)
	{
		mOpenTime = Time.time;
		base.Initialize(name);

		MoveBy(Content, new Vector3(0, -kOffscreenShift, 0));
		MoveBy(ExitButton, new Vector3(0, 100, 0));
		Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();

		SlideDown(ExitButton, 100.0f, 0.75f, null, 0.0f);
		SlideUp(Content, kOffscreenShift, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint);
		Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.0f, EaseType.EaseOutSine);

		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Lock();
		}
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		SlideUp(ExitButton, 100.0f, 0.5f, null, 0.0f);
		SlideDown(Content, kOffscreenShift, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);
		Fade(Darken, 0.75f, 0.0f, 0.5f, null, 0.0f, EaseType.EaseInQuart);

		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Resume();
		}
	}

	/// <summary>
	/// Opens the shop for an item the player wants (null for the plain gem store), with the actions to run once it is
	/// bought or the shop is closed, and the spend path the purchases go under.
	/// </summary>
	public void SetData(StoreItem item, StoreButtonDelegate successDelegate, StoreButtonDelegate failDelegate, SpendPath path)
	{
		mItem = item;
		// Opened again for an item one of its rows could not afford: whoever opened it still gets its action after the item's
		mSuccessDelegate = successDelegate + mSuccessDelegate;
		mFailDelegate = failDelegate + mFailDelegate;
		Path = path;

		FillShop(StoreManager.Instance.Shop.ShortDisplayList);
	}

	/// <summary>
	/// The expansion row: shows the full list.
	/// </summary>
	public void HandleExpandButton()
	{
		FillShop(StoreManager.Instance.Shop.FullDisplayList);
	}

	/// <summary>
	/// A row's purchase is done: on success the shop closes and the purchase review of the wanted item (or the bought
	/// one) follows.
	/// </summary>
	public void BuyItemCallback(StoreItem item, PurchaseRequestResult result, string eventName)
	{
		if (result != PurchaseRequestResult.Success)
		{
			return;
		}

		Logger.Log("Shop purchase of " + item.UniqueName + " (store event: " + eventName + ")", Logger.Level.INFO, LogTag.Store);
		TelemetryManager.ProcessBrowseStoreEvent(Time.time - mOpenTime, Path, mItem, item);

		DialogManager.Instance.Remove("ShopDialog");
		PurchaseReviewController review = DialogManager.Instance.Show("PurchaseReviewDialog") as PurchaseReviewController;
		review.SetData(mItem != null ? mItem : item, mSuccessDelegate);
	}

	/// <summary>
	/// The exit button: closes the shop without a purchase.
	/// </summary>
	public void CloseShop()
	{
		TelemetryManager.ProcessBrowseStoreEvent(Time.time - mOpenTime, Path, mItem, null);

		DialogManager.Instance.Remove("ShopDialog", delegate() {
			if (mFailDelegate != null)
			{
				mFailDelegate();
			}
		});
	}

	private void FillShop(List<StoreDisplay> displays)
	{
		for (int i = 0; i < mRows.Count; i++)
		{
			DialogManager.Instance.RemoveModule(mRows[i], this);
		}
		mRows.Clear();

		StoreEvent storeEvent = CurrentEvent();
		if (storeEvent != null && storeEvent.EventTiers.Count > 0)
		{
			int tier = Mathf.Clamp(StoreManager.Instance.CurrentPurchaseTier(), 0, storeEvent.EventTiers.Count - 1);
			AddRow(storeEvent.EventTiers[tier], ParseTime(storeEvent.EndTime), storeEvent.EventName);
		}

		for (int i = 0; i < displays.Count; i++)
		{
			AddRow(displays[i], ParseTime(displays[i].EndTime), "none");
		}

		LayOutRows();
	}

	private void AddRow(StoreDisplay display, DateTime endTime, string eventName)
	{
		SHOP_ModuleController row = DialogManager.Instance.AddModule(display.PrefabName, this, ScrollWindow) as SHOP_ModuleController;
		if (row == null)
		{
			Logger.Log("Shop row " + display.PrefabName + " could not be made", Logger.Level.WARNING, LogTag.Store);
			return;
		}

		row.LoadData(display, endTime, eventName);
		mRows.Add(row);
	}

	/// <summary>
	/// Stacks the rows from the top: a wide row takes a line of its own, narrow rows go two to a line, left and right of
	/// the centre by their CenterOffset.
	/// </summary>
	private void LayOutRows()
	{
		float top = 0f;
		float lineHeight = 0f;
		bool rightFree = false;

		for (int i = 0; i < mRows.Count; i++)
		{
			SHOP_ModuleController row = mRows[i];
			RectTransform rt = row.GetComponent<RectTransform>();

			if (row.Wide || row.ExpansionModule)
			{
				top += lineHeight;
				lineHeight = 0f;
				rightFree = false;

				rt.anchoredPosition = new Vector2(0f, -top);
				top += row.Height;
			}
			else if (rightFree)
			{
				rt.anchoredPosition = new Vector2(row.CenterOffset, -top);
				lineHeight = Mathf.Max(lineHeight, row.Height);
				rightFree = false;
			}
			else
			{
				top += lineHeight;
				rt.anchoredPosition = new Vector2(-row.CenterOffset, -top);
				lineHeight = row.Height;
				rightFree = true;
			}
		}
		top += lineHeight;

		RectTransform window = ScrollWindow.GetComponent<RectTransform>();
		window.sizeDelta = new Vector2(window.sizeDelta.x, top);
	}

	/// <summary>
	/// The store event running now, if any.
	/// </summary>
	private StoreEvent CurrentEvent()
	{
		DateTime now = DateTime.UtcNow;
		List<StoreEvent> events = StoreManager.Instance.Shop.Events;
		for (int i = 0; i < events.Count; i++)
		{
			if (ParseTime(events[i].StartTime) <= now && now < ParseTime(events[i].EndTime))
			{
				return events[i];
			}
		}
		return null;
	}

	private static DateTime ParseTime(string time)
	{
		if (string.IsNullOrEmpty(time))
		{
			return default(DateTime);
		}
		return DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
	}
}
