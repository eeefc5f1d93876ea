using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Confirmation panel that slides in over a darkened screen. Closing it, by the OK button or the
/// back button, runs the success delegate.
/// </summary>
public class PurchaseReviewController : DialogController 
{
	public Text DisplayedItemName;
	public GameObject Contents;					///< The main contents object
	public GameObject Darken;					///< The image that fades in the screen
	public Button ButtonOK;						///< Clicking button

	private StoreButtonDelegate mSuccessDelegate;	///<Delegate to run on successful transactions

	/// <summary>
	/// Initialize the dialog
	/// </summary>
	public override bool Initialize(string name)
	{
		base.Initialize(name);

		Contents.GetComponent<Image>().material = ColorUtils.GenericMaterial();

		//Move the contents off-screen
		MoveBy(Contents, new Vector3(0, -1000, 0));

		//Start the darkening overlay fully transparent
		Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);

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
		//Prevent the button from being clicked
		ButtonOK.interactable = false;
		
		//Animate the opening of the menu
		SlideUp(Contents, 1000, 0.75f, Entered, 0.2f, EaseType.EaseInOutQuint);
		
		// Darken fades from 0 to 0.75 alpha here, and Exit fades it back from 0.75. Keep the two
		// values equal.
		Fade(Darken, 0, 0.75f, 0.3f, null, 0, EaseType.EaseOutSine);
		
		//Disable gameplay
		if(Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Lock();
		}
		
		// Exit removes the listener with a new Callback for the same method. That works because C#
		// delegate equality compares target and method.
		Signal.AddListener(SigType.BackButton, new Callback(HandleBackButtonPress), true);
		
		base.Enter();
	}
	
	/// <summary>
	/// Special state the dialog enters after it starts animating in
	/// </summary>
	public override void Entered()
	{
		// Entered is passed as the SlideUp callback, so OK becomes clickable only after the
		// slide-in ends.
		base.Entered();

		//Enable the button
		ButtonOK.interactable = true;
	}

	/// <summary>
	/// Exit this dialog state
	/// </summary>
	public override void Exit(bool terminate)
	{
		//Animate the exit of the menu
		SlideDown(Contents, 1000, 0.5f, null, 0, EaseType.EaseInQuart);

		// Exited runs when this 0.5 s fade ends, which matches the 0.5 s slide-down.
		Fade(Darken, 0.75f, 0, 0.5f, Exited, 0, EaseType.EaseInQuart);

		Signal.RemoveListener(SigType.BackButton, new Callback(HandleBackButtonPress));
		
		//Unfreeze gameplay, if needed
		if(Game.Instance.CurrentMapManager != null)
		{
			// Resume runs here at once and again in Exited after the fade. Both calls follow the
			// single Lock made in Enter.
			Game.Instance.CurrentMapManager.Resume();
		}

		base.Exit(terminate);
	}

	/// <summary>
	/// Exits
	/// </summary>
	public override void Exited()
	{
		base.Exited();

		if(Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Resume();
		}
		else if ((Game.Instance.CurrentLevel != null) && !DialogManager.Instance.IsActiveUI("SolveHUD") && !DialogManager.Instance.IsActiveUI("LevelContinueDialog"))
		{
			// The HUDs come back only when there is no map manager, a level exists, and neither
			// SolveHUD nor LevelContinueDialog is active.
			DialogManager.Instance.Show("GameInfoHUD", null);
			DialogManager.Instance.Show("GameHUD", null);
		}
	}


	/// <summary>
	/// Sets the transaction data for the review panel
	/// </summary>
	public void SetData(StoreItem item, StoreButtonDelegate successDelegate)
	{
				
		// The name is shown upper-cased here, while the fail dialog shows it as is.
		DisplayedItemName.text = item.GetLocalizedName().ToUpper();

		mSuccessDelegate = successDelegate;
	}

	/// <summary>
	/// Closes the review panel.
	/// </summary>
	public void CloseReviewPanel()
	{
		//Run the success delegate
		if(mSuccessDelegate != null)
		{
			// The delegate runs before the dialog is removed.
			mSuccessDelegate();
		}
		
		DialogManager.Instance.Remove("PurchaseReviewDialog", null);
	}

	private void HandleBackButtonPress()
	{
		// The back button confirms the purchase in the same way OK does.
		CloseReviewPanel();
	}
}
