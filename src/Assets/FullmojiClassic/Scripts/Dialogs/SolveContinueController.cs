/*
 * Offers a paid continue during a solve. Initialize reads the price from the store item
 * "ContinueSolveStandard" and parks the panel 900 units below its place, and Enter locks the
 * level, slides the panel up and fades in the backdrop. SetData writes the given letter into the
 * title. A successful purchase removes this dialog, shows the solve HUD, tells it a continue was
 * bought and resumes the level; quitting instead gives the level up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SolveContinueController : DialogController {

	/// <summary>
	/// Uses the quantity of the first cost entry, whatever its currency; the global default is
	/// returned only when no store item was loaded.
	/// </summary>
	public string SolveContinueCost {
		get {
			if (mItem == null) {
				Logger.Log("Error! Could not find ContinueSolve Pack for SolveContinue Dialog!", Logger.Level.Error);
				return Globals.SolveContinueCost.ToString();
			} 
			
			return mItem.Costs[0].Quantity.ToString ();
		}
	}
	

	public UnityEngine.UI.Text TitleText;
	public GameObject Darken;
	public GameObject Content;
	public UnityEngine.UI.Text CostText;
	
	StoreItem mItem;
	
	public override bool Initialize(string name) {
		base.Initialize(name);
		
		FillStoreContent ();
		
		// The 900 offset matches the 900 distance used by SlideUp in Enter and SlideDown in Exit,
		// so the panel starts and ends off screen.
		MoveBy(Content, new Vector3(0f, -900f, 0f));

		return true;
	}
	
	public void SetData(LetterType letter) {
		TitleText.text = "NO LETTER '" + letter.ToString().ToUpper() + "'";
	}
	
	public override void Terminate() {
		base.Terminate();
	}
	
	public override void Enter() {
		base.Enter();
		Game.Instance.CurrentLevel.Lock();
		SlideUp(Content, 900f, 1f, Entered, 0f, EaseType.EaseOutQuart);
		Fade(Darken, 0f, .75f, 1f, null, 0f, EaseType.EaseOutQuad);
	}
	
	public override void Exit(bool terminate) {
		base.Exit(terminate);
		SlideDown(Content, 900f, 1f, Exited, 0f, EaseType.EaseOutQuad);
		Fade(Darken, 0.75f, 0f, 1f, null, 0f, EaseType.EaseOutQuad);
	}

	public void FillStoreContent ()
	{
		mItem = StoreManager.Instance.GetStoreItemByUniqueName("ContinueSolveStandard");
		
		// -1 means no gem cost was found; if several gem entries exist, the last one wins.
		int postCost = -1;
		for (int i = 0; i < mItem.Costs.Count; i++) {
			if (mItem.Costs[i].ID == RCRID.Gem) {
				postCost = mItem.Costs[i].Quantity;
			}
		}

		if (postCost < 0) {
			Logger.Log("Error! No cost associated with the ContinueSolvePack!", Logger.Level.Error);
			CostText.text = Globals.SolveContinueCost.ToString();
			return;
		}
		
		CostText.text = postCost.ToString();
	}
	
	public void HandleContinueSolve ()
	{
		// The give-up delegate goes to the connection test; when the test fails, an error dialog
		// is shown and no purchase is requested.
		if (!NetworkTest.ConnectionTest(null, delegate() {
			Game.Instance.CurrentLevel.LevelGiveUp();
		})) {
			GenericDialogController failDialog = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
			failDialog.SetData("Cannot connect to server, please check your connection and try again");
			return;
		}

		PurchaseManager.Instance.RequestPurchase(mItem, SpendPath.BuyAnotherSolve, 
			delegate(StoreItem requestItem, PurchaseRequestResult result) {
			// Only a successful purchase does anything here; any other result leaves this dialog
			// open.
			if (result == PurchaseRequestResult.Success) {
				DialogManager.Instance.Remove("SolveContinueDialog");
				TelemetryManager.ProcessSpendGemEvent(mItem, SpendPath.BuyAnotherSolve);
				SolveHudController solveHud = (SolveHudController)DialogManager.Instance.Show("SolveHUD");
				solveHud.PurchasedContinue ();

				// Resume runs after SolveHUD is shown and PurchasedContinue has re-enabled
				// guessing.
				Game.Instance.CurrentLevel.Resume(true, false);
			}
		});
	}

	public void HandleQuitGame() {
		DialogManager.Instance.Remove("SolveContinueDialog");
		Game.Instance.CurrentLevel.LevelGiveUp();
	}

}
