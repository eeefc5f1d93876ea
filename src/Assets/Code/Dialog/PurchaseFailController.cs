using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Dialog shown after a failed purchase. Closing it resumes a level that is in progress, then runs
/// the fail delegate passed to SetData.
/// </summary>
public class PurchaseFailController : DialogController 
{
	public Text DisplayedItemName;

	private StoreButtonDelegate mFailDelegate;	///<Delegate to run on fail cancellations

	public GameObject Content;

	/// <summary>
	/// Initialize the dialog
	/// </summary>
	public override bool Initialize(string name)
	{
		Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();
		
		base.Initialize(name);

		return true;
	}

	/// <summary>
	/// Terminate this dialog
	/// </summary>
	public override void Terminate()
	{
		base.Terminate();
	}

	/// <summary>
	/// Enter this dialog state
	/// </summary>
	public override void Enter()
	{
		base.Enter();

		Entered();
	}

	/// <summary>
	/// Exit this dialog state
	/// </summary>
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Exited();
	}

	/// <summary>
	/// Sets the transaction data for the review panel
	/// </summary>
	public void SetData(StoreItem item, StoreButtonDelegate failDelegate)
	{
				
		DisplayedItemName.text = item.GetLocalizedName();

		mFailDelegate = failDelegate;

	}

	/// <summary>
	/// Closes the review panel.
	/// </summary>
	public void CloseReviewPanel()
	{
		// Removal is requested before the level resumes and before the fail delegate runs.
		DialogManager.Instance.Remove("PurchaseFailDialog", null);
		if(Game.Instance.CurrentState == GameState.Level)
		{
			Game.Instance.CurrentLevel.Resume(true, false);
		}

		//Run the fail delegate
		if(mFailDelegate != null)
		{
			// The delegate is stored as given by SetData and may be null.
			mFailDelegate();
		}
	}
}
