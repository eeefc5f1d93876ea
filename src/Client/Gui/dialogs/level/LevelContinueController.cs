/*
 * Shows the continue offer when a level is lost by running out of moves, running out of time or
 * failing a solve, and lets the player buy a continue or give up. SetData uses the fail type to
 * pick a store item and passes it to a purchase button module along with PurchaseCallback. The
 * fail type, that item and mShowHudOnExit are state shared with the cost binding, Exit, Exited and
 * the callback. Initialize parks the buttons and the header off screen so that Enter can slide
 * them back in. Exit slides them out, and Exited brings the game HUD back only after a bought
 * moves or time continue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LevelContinueController : DialogController
{
	private const bool USE_BUTTERFLY = false;
	
	public GameObject Panel;
	public GameObject Darken;
	public GameObject ContinueButton;
	public GameObject GiveUpButton;
	public GameObject TopContent;
	public GameObject TopLeft;
	public GameObject TopRight;
	public GameObject LineBreak;
	public GameObject Embellishment;
	public GameObject StillButterfly;
	public GameObject Butterfly;
	public GameObject ButterflyControl;
	public GameObject Title;
	public GameObject Cost;
	public GameObject ButtonArea;
	public UnityEngine.UI.Text SimpleTitle;
	public UnityEngine.UI.Text AorAnText;
	public UnityEngine.UI.Text FailLetter;
	/// <summary>
	/// Each graphic here is recolored once in Initialize to the solve-button color of the current
	/// level's theme, so every entry gets the same color.
	/// </summary>
	public List<UnityEngine.UI.Graphic> ThemeColoredObjects;
	
	private RectTransform mFrame;
	private bool mAttemptingPurchase = false;
	private SpriteRenderer mDarken;
	private FailType mFail = FailType.OutOfMoves;
	/// <summary>
	/// Amount granted by the last successful moves or time purchase; for an OutOfTime fail it is
	/// passed to the level as time, with the flag set.
	/// </summary>
	private int mMoreMoves = 0;
	/// <summary>
	/// Set true only after a bought moves or time continue; Exited reads it to decide whether the
	/// game HUDs come back.
	/// </summary>
	private bool mShowHudOnExit = false;
	/// <summary>
	/// Store item offered for this fail, chosen in SetData; until then it can be null, which
	/// ContinueCost covers with Globals.ContinueCost.
	/// </summary>
	private StoreItem mItem;

	/// <summary>
	/// Bound price text, taken from the first cost entry of the chosen item; SetData refreshes this
	/// binding after choosing the item, and while no item is set an error is logged and the global
	/// cost is shown.
	/// </summary>
	public string ContinueCost
	{
		get
		{
			if (mItem == null)
			{
				Logger.Log("Error! Could not find ContinueMoves Pack for levelContinue Dialog!", 3, LogTag.Default);
				return Globals.ContinueCost.ToString();
			}
			else
			{
				return mItem.Costs[0].Quantity.ToString();
			}
		}
	}
	
	/// <summary>
	/// ShowSimpleTitle and ShowSolveTitle are exact opposites, so exactly one title layout is
	/// visible; both are refreshed at the end of SetData.
	/// </summary>
	public bool ShowSimpleTitle
	{
		get { return mFail != FailType.FailedSolve; }
	}	
	
	public bool ShowSolveTitle
	{
		get { return mFail == FailType.FailedSolve; }
	}

	#region DialogController Methods

	public override bool Initialize(string name)
	{		
		base.Initialize(name);						
		FillInventory();
		// Park the buttons and cost 1000 units below and the header 200 units above their places;
		// Enter slides them back by the same distances, so the two sets of numbers must stay
		// equal.
		MoveBy(GiveUpButton, new Vector3(0, -1000, 0));
		MoveBy(ContinueButton, new Vector3(0, -1000, 0));
		MoveBy(Cost, new Vector3(0, -1000, 0));
		MoveBy(TopContent, new Vector3(0, 200, 0));

		for (int i = 0; i < this.ThemeColoredObjects.Count; i++)
		{
			this.ThemeColoredObjects[i].color = ColorUtils.SolveButtonColor(Game.Instance.Progress.GetThemeOfLevel(Globals.Level.Data.ID));
		}

		return true;
	}

	public void SetData(FailType fail, LetterType letter = LetterType.None)
	{		
		mFail = fail;		
		PurchaseButtonController completePC;
		string msg;
		SpendPath path;
		
		// The purchase button is created here rather than in Initialize because it is configured
		// with the item and label chosen below.
		completePC = (PurchaseButtonController)DialogManager.Instance.AddModule("PurchaseButtonModule", this, ButtonArea);
		switch (fail)
		{
			case FailType.OutOfMoves:
				Darken.SetActive(false);
				Game.Instance.CurrentLevel.Goals.HighlightButtonWithFade(true);
				Game.Instance.CurrentLevel.Goals.ObjectiveControl.OverrideLocks();
				// The slot number is this continue's count capped at 5: ContinueCount 0 gives
				// ContinueMoves1, ContinueCount 7 gives ContinueMoves5, so every continue after
				// the fourth reuses the fifth slot.
				mItem = StoreManager.Instance.GetStoreItemForStoreSlot("ContinueMoves" + ((Globals.Level.ContinueCount + 1) > 5 ? 5 : Globals.Level.ContinueCount+1));
				SimpleTitle.text = "OUT OF MOVES";
				path = SpendPath.LevelOutOfMoves;
				// The label shows the first reward's quantity, e.g. a reward of 5 gives "+5
				// MOVES".
				msg = "+" + mItem.Rewards[0].Quantity.ToString() + " MOVES";
                break;
            case FailType.OutOfTime:
                Darken.SetActive(false);
                Game.Instance.CurrentLevel.Goals.HighlightButtonWithFade(true);
                Game.Instance.CurrentLevel.Goals.ObjectiveControl.OverrideLocks();
				mItem = StoreManager.Instance.GetStoreItemForStoreSlot("ContinueTime" + ((Globals.Level.ContinueCount + 1) > 5 ? 5 : Globals.Level.ContinueCount+1));
                SimpleTitle.text = "OUT OF TIME";
				path = SpendPath.LevelOutOfMoves;
				msg = "+" + mItem.Rewards[0].Quantity.ToString() + " SECONDS";
                break;
			case FailType.FailedSolve:
				// Only a failed solve darkens the board, fading Darken from 0 to 0.92; the moves
				// and time cases hide it and instead highlight the goals button and override
				// objective locks, which Exit undoes.
				Fade(Darken, 0.0f, 0.92f, 0.3f, null, 0.0f, EaseType.EaseOutSine);
				mItem = StoreManager.Instance.GetStoreItemForStoreSlot("ContinueSolve");
				msg = "KEEP SOLVING";
				path = SpendPath.BuyAnotherSolve;
				FailLetter.text = letter.ToString();
				// Picks the article from the letter through GameUtils, so the sentence before
				// FailLetter reads "There is not an" or "There is not a".
				AorAnText.text = "There is not " + (GameUtils.IsLetterAn_An_Letter(letter) ? "an" : "a");
				break;			
			// Any other fail type gets no new item, an empty label and SpendPath.None, but the
			// purchase button is still set up below with whatever mItem holds.
			default:
				path = SpendPath.None;
				msg = string.Empty;
				Logger.Log(fail.ToString() + " is not a fail type supported by LevelContinueDialog!", 3, LogTag.Default);
				break;
		}
		completePC.SetData(mItem, path, PurchaseCallback, true, msg);
		// Refreshing after mItem and mFail are set makes the price and the title choice reflect
		// this fail.
		UIBindings.Instance.Refresh("ContinueCost");
		UIBindings.Instance.Refresh("ContinueMoves");
		UIBindings.Instance.Refresh("ShowSimpleTitle");
		UIBindings.Instance.Refresh("ShowSolveTitle");
	}

	public override void Terminate()
	{
		base.Terminate();		
	}

	public override void Enter()
	{		
		base.Enter();
		
		// The HUDs stay hidden and the level locked while the dialog is up; the HUDs return in
		// Exited after a bought moves or time continue, or through SolveHUD after a bought solve.
		DialogManager.Instance.Hide("GameHUD",null);
		DialogManager.Instance.Hide("GameInfoHUD",null);
		Game.Instance.CurrentLevel.Lock();
		// Raises the quote's sorting order to 800 so it renders in front of lower orders; Exited
		// resets it.
		Game.Instance.CurrentLevel.Quote.GameQuoteType.SetSortingOrder(800);
		// Removed again in Exit; see HandleBackButton for when a back press quits.
		Signal.AddListener(SigType.BackButton, HandleBackButton, true);

		Embellishment.transform.localScale = new Vector3(0, 0, 0);
		Tween.CreateSequence("BFlyGrow", Embellishment, null, 0.2f).AddClip(Tween.ScaleTo(Vector3.one, 0.75f, EaseType.EaseOutBack, 0)).Play();

		// LineBreak keeps its y and z scale, so it only widens into place while the embellishment
		// grows from nothing.
		LineBreak.transform.localScale = new Vector3(0, 1, 1);
		Tween.CreateSequence("LineGrow", LineBreak, null, 0.4f).AddClip(Tween.ScaleTo(Vector3.one, 0.75f, EaseType.EaseOutQuint, 0)).Play();

		FadeContents(Title, 0.0f, 1.0f, 0.5f, null, 0.5f, EaseType.EaseInSine);
		SlideUp(Cost, 1000, 1, null, 0.8f, EaseType.EaseOutQuint);
		SlideUp(ContinueButton, 1000, 1, null, 0.8f, EaseType.EaseOutQuint);
		SlideUp(GiveUpButton, 1000, 1, Entered, 0.9f, EaseType.EaseOutQuint);
		SlideDown(TopContent, 200, 0.5f, null, 1.0f, EaseType.EaseOutQuint);

		AudioManager.Instance.PlayCue("Audio/Cues/GameFailedStinger");
		MusicManager.Instance.InterruptLevelMusic("Score_Failed", 0.5f);
	}
	
	public override void Exit(bool terminate)
	{		
		base.Exit(terminate);
		// Exited is tied to the header slide-out, so the sorting-order reset and any HUD restore
		// wait for that tween.
		SlideUp(TopContent, 200, 0.35f, Exited, 0, EaseType.EaseInQuart);
		FadeContents(Panel, 1.0f, 0, 0.25f, null, 0, EaseType.EaseOutQuart);
		// Only moves and time fails turned on the goal highlight and lock override in SetData, so
		// only they turn them off here.
		if (mFail != FailType.FailedSolve)
		{
			Game.Instance.CurrentLevel.Goals.HighlightButtonWithFade(false);
			Game.Instance.CurrentLevel.Goals.ObjectiveControl.EndLockOverrides();
		}
		Fade(Darken, 0.92f, 0.0f, 0.5f, null, 0.0f, EaseType.EaseInQuart);
		Signal.RemoveListener(SigType.BackButton, HandleBackButton);

		MusicManager.Instance.ResumeLevelMusic(1.0f);
	}

	/// <summary>
	/// Plays a butterfly flight: picks FlyPath1, FlyPath2 or FlyPath3 at random, rotates it by up
	/// to 60 degrees either way about the origin, mirrors it horizontally for half of the ten
	/// equally likely rolls (5 to 9), then scales and moves it to the butterfly's position for
	/// iTween.
	/// </summary>
	public void CBInitialize()
	{
		Logger.Log("Initializing Colored Butterfly Animation.", 1, LogTag.Default);
		
		SkeletonAnimation skele = Butterfly.GetComponentInChildren<SkeletonAnimation>();
		skele.AnimationName = "fly";
		// The skeleton animation is frozen at timeScale 0 while the path is built and unfrozen
		// once the flying butterfly replaces the still one.
		skele.timeScale = 0;

		var rotation = UnityEngine.Random.Range(-60.0f, 60.0f);
		var flip = UnityEngine.Random.Range(0, 10) > 4;
		var pathOrdinal = UnityEngine.Random.Range(1, 4); //hacky hardcode
		Vector3[] path = Game.Instance.GetAnimationPath("FlyPath" + pathOrdinal);
		for (int i = 0; i < path.Length; i++)
		{
			//double hacky code to rotate something that can have a random spawn location, because I can't figure out some maths stuff
			path[i] = Utils.RotatePointAroundPivot(path[i], Vector3.zero, new Vector3(0,0,rotation));
			if (flip)
			{
				path[i] = new Vector3(-path[i].x, path[i].y, path[i].z);
			}
			// Order matters: rotating and mirroring act around the origin, and only then is the
			// path scaled by 1.5 and offset; e.g. point (1, 0, 0), unrotated but flipped, becomes
			// (-1, 0, 0), then butterfly position plus (-1.5, 0, 0).
			path[i] = Butterfly.transform.position + path[i] * 1.5f;
		}

		StillButterfly.SetActive(false);
		Butterfly.SetActive(true);

		skele.timeScale = 1.0f;
		// A linear world-space move over 1.5 seconds that turns the butterfly along the path and
		// calls the method named End on this game object when done.
		Hashtable moveHash = iTween.Hash(
			"path", path,
			"orienttopath", true,
			"movetoPath", false,
			"islocal", false,
			"time", 1.50f,
			"easetype", iTween.EaseType.linear,
			"oncompletetarget", this.gameObject,
			"oncomplete", "End");
		iTween.MoveTo(ButterflyControl, moveHash);
	}

	public override void Exited()
	{
		// Undoes the sorting-order raise from Enter before the base class completes the exit.
		Game.Instance.CurrentLevel.Quote.GameQuoteType.ResetSortingOrder();
		if (mShowHudOnExit)
		{
			DialogManager.Instance.Show("GameHUD");
			DialogManager.Instance.Show("GameInfoHUD");
		}
		base.Exited();	
	}
	#endregion
	
	private void FillInventory()
	{
		DialogManager.Instance.AddModule("LivesModule", this, TopLeft);
		DialogManager.Instance.AddModule("GemsModule", this, TopRight);
	}

	/// <summary>
	/// Clears mShowHudOnExit so the HUDs stay hidden once the dialog finishes exiting, then reports
	/// to the level that the player gave up.
	/// </summary>
	public void HandleQuitGame()
	{
		DialogManager.Instance.Remove("LevelContinueDialog");
		mShowHudOnExit = false;
		Game.Instance.CurrentLevel.LevelGiveUp(false);
	}

	/// <summary>
	/// LoseFocus and GainFocus slide the header 200 units out and back, the same distance Enter and
	/// Exit use.
	/// </summary>
	public void LoseFocus()
	{
		SlideUp(TopContent, 200, 0.5f, null,0, EaseType.EaseInQuad);
	}
	
	public void GainFocus()
	{
		SlideDown(TopContent, 200, 0.5f, null, 0, EaseType.EaseOutQuad);
	}
	
	/// <summary>
	/// On success removes this dialog and applies the continue: a failed solve shows SolveHUD and
	/// tells it a continue was bought; moves or time grant the item's first reward quantity, or
	/// Globals.ContinueMoves or Globals.ContinueTime when the item has no rewards, and let the HUDs
	/// return. On any other result the dialog stays and, for moves or time, the lock override is
	/// reapplied.
	/// </summary>
	public void PurchaseCallback(StoreItem requestItem, PurchaseRequestResult result)
	{
		if (result == PurchaseRequestResult.Success)
		{
			DialogManager.Instance.Remove("LevelContinueDialog");

			if (mFail == FailType.FailedSolve)
			{
				TelemetryManager.ProcessSpendGemEvent(mItem, SpendPath.BuyAnotherSolve, -1);
				SolveHudController solveHud = (SolveHudController)DialogManager.Instance.Show("SolveHUD");
				mShowHudOnExit = false;
				solveHud.PurchasedContinue();
			}
			else
			{
				mShowHudOnExit = true;
				TelemetryManager.ProcessSpendGemEvent(mItem, SpendPath.LevelOutOfMoves, -1);

				if (mItem.Rewards.Count < 1)
				{
					mMoreMoves = mFail == FailType.OutOfMoves ? Globals.ContinueMoves : Globals.ContinueTime;
				}
				else
				{
					mMoreMoves = mItem.Rewards[0].Quantity;
				}
				// The flag is true only for OutOfTime.
				Game.Instance.CurrentLevel.LevelContinue(mMoreMoves, mFail == FailType.OutOfTime);
			}
		}
		else
		{
			if (mFail != FailType.FailedSolve)
			{
				Game.Instance.CurrentLevel.Goals.ObjectiveControl.OverrideLocks();
			}
		}
	}

	/// <summary>
	/// Back quits the level only when none of MoreLivesDialog, PurchaseReviewDialog or ShopDialog
	/// is active, so a back press inside those doesn't also end the level.
	/// </summary>
	private void HandleBackButton()
	{
		if (!DialogManager.Instance.IsActiveUI("MoreLivesDialog") && !DialogManager.Instance.IsActiveUI("PurchaseReviewDialog") && !DialogManager.Instance.IsActiveUI("ShopDialog"))
		{
			HandleQuitGame();
		}
	}
}
