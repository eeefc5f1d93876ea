using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "MoreLivesDialog": shown when the player is out of lives (or taps the lives pill). It offers the store's lives
/// refill through a purchase button; a successful purchase closes it and runs the purchased action, closing it
/// without buying runs the back action.
/// </summary>
public class MoreLivesController : DialogController
{
	private const float kOffscreenShift = 1000f;

	public GameObject Darken;
	public GameObject Content;
	public Text Title;
	public GameObject ButtonArea;

	private StoreButtonDelegate mOnPurchased;
	private StoreButtonDelegate mOnBack;
	private StoreItem mItem;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		MoveBy(Content, new Vector3(0, -kOffscreenShift, 0));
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

		SlideUp(Content, kOffscreenShift, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint);
		Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.0f, EaseType.EaseOutSine);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		SlideDown(Content, kOffscreenShift, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);
		Fade(Darken, 0.75f, 0.0f, 0.5f, null, 0.0f, EaseType.EaseInQuart);
	}

	/// <summary>
	/// Sets the actions for a purchase and for going back, and the title (the default title if empty); adds the
	/// purchase button for the lives refill.
	/// </summary>
	public void SetData(StoreButtonDelegate onPurchased, StoreButtonDelegate onBack, string title)
	{
		mOnPurchased = onPurchased;
		mOnBack = onBack;

		if (!string.IsNullOrEmpty(title))
		{
			Title.text = title;
		}

		List<StoreItem> items = StoreManager.Instance.GetStoreItemsRewardingId(RCRID.Life);
		if (items.Count == 0)
		{
			Logger.Log("No store item gives lives!", Logger.Level.WARNING, LogTag.Store);
			return;
		}

		mItem = items[0];
		PurchaseButtonController button = (PurchaseButtonController)DialogManager.Instance.AddModule("PurchaseButtonModule", this, ButtonArea);
		button.SetData(mItem, SpendPath.None, PurchaseCallback);
	}

	public void PurchaseCallback(StoreItem item, PurchaseRequestResult result)
	{
		if (result == PurchaseRequestResult.Success || result == PurchaseRequestResult.NotNeeded)
		{
			DialogManager.Instance.Remove("MoreLivesDialog", delegate() {
				if (mOnPurchased != null)
				{
					mOnPurchased();
				}
			});
		}
	}

	/// <summary>
	/// The close button: goes back without buying.
	/// </summary>
	public void Close()
	{
		DialogManager.Instance.Remove("MoreLivesDialog", delegate() {
			if (mOnBack != null)
			{
				mOnBack();
			}
		});
	}
}
