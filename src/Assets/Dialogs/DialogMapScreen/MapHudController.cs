/*
 * Map HUD holding lives and gems modules in the top corners, pie slice indicators and an animated
 * journal. Initialize creates the child modules in mActiveDialogs and moves the bottom and top
 * content 200 units off screen. Enter slides them back and forwards Enter, Entered, Exit and
 * Exited to the children. Exited empties mActiveDialogs, and only Initialize fills it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MapHudController : DialogController
{
	/// <summary>
	/// The map name of the chapter for the current area.
	/// </summary>
	public string AreaName { get { return Game.Instance.ChapterList[Game.Instance.CurrentArea].Data.Map; } }
	public RectTransform JournalRect;

	public GameObject BottomContent;
	public GameObject TopContent;
	public GameObject TopRight;
	public GameObject TopLeft;

	public UnityEngine.UI.Image[] Slices;

	public GameObject QuoteJournalContainer;

	/// <summary>
	/// When false, Enter and Exit leave TopContent where it is; ShowTopHud slides it in later.
	/// </summary>
	private bool mShowingTopHud = true;
	public bool ShowingTopHud { get { return mShowingTopHud; } set { mShowingTopHud = value; } }

	private List<DialogController> mActiveDialogs;

	private int mGems;
	private int mLives;
	private LevelMarkerEditorController mEditor;
	private bool mEditMode;
	private int mStarCount;
	private SpineAnim mJournal;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		mActiveDialogs = new List<DialogController>();

		FillInventory();

		for(int i = 0; i < Slices.Length; i++)
		{
			Slices[i].gameObject.SetActive(false);
		}

		// These 200-unit offsets match the 200-unit slides in Enter and Exit, so the content
		// arrives back at its designed place.
		MoveBy(BottomContent, new Vector3(0f, -200f, 0f));
		MoveBy(TopContent, new Vector3(0f, 200f, 0f));

		mJournal = SpineAnimManager.Instance.GetSpineAnim("QuoteBookPrefab", QuoteJournalContainer.transform, false);
		mJournal.PlayAnimation("idle");

		return true;
	}

	public override void Enter()
	{
		base.Enter();
		SetSlices();

		for (int i = 0; i < mActiveDialogs.Count; i++)
		{
			mActiveDialogs[i].Enter();
		}

		// The journal slides up after 0.15 s, then returns to its idle loop once the slide
		// finishes.
		Wait.For(0.15f, () => 
		{
			mJournal.PlayAnimation("slideUp", false, () =>
			{
				mJournal.PlayAnimation("idle");
			});
		});
		// Entered is the bottom slide's completion callback, so the HUD and its children count as
		// entered only after the 0.2 s delay and the 0.35 s slide.
		SlideUp(BottomContent, 200f, 0.35f, Entered, 0.2f, EaseType.EaseOutQuint);
		if (mShowingTopHud)
		{
			SlideDown(TopContent, 200f, 0.35f, null, 0.2f, EaseType.EaseOutQuint);
		}
	}

	public void ShowTopHud()
	{
		ShowingTopHud = true;
		// Entered runs again when the top slide ends, forwarding Entered to the children a second
		// time.
		SlideDown(TopContent, 200f, 0.35f, Entered, 0.2f, EaseType.EaseOutQuint);
	}

	public override void Entered()
	{
		base.Entered();

		for(int i = 0; i < mActiveDialogs.Count; i++)
		{
			mActiveDialogs[i].Entered();
		}

	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		mJournal.PlayAnimation("slideDown", false);
		// Exited fires when the bottom slide ends, and that is where the child list is cleared.
		SlideDown(BottomContent, 200f, 0.25f, Exited, 0f, EaseType.EaseInQuart);
		if (ShowingTopHud)
		{
			SlideUp(TopContent, 200f, 0.25f, null, 0f, EaseType.EaseInQuart);
		}

		for(int i = 0; i < mActiveDialogs.Count; i++)
		{
			mActiveDialogs[i].Exit(false);
		}
	}

	public void Receive()
	{
		mJournal.PlayAnimation("recieve");
	}

	/// <summary>
	/// Only switches slices on; Initialize hides all of them once. GetSliceNumber is 1-based, so
	/// slice number 3 maps to Slices[2].
	/// </summary>
	public void SetSlices()
	{
		for (int i = 0; i < Game.Instance.Progress.CurrentPie.Completed.Count; i++)
		{
			int whichSlice = GameUtils.GetSliceNumber(Game.Instance.Progress.CurrentPie.Completed[i]) - 1;
			Slices[whichSlice].gameObject.SetActive(true);
		}
	}

	public override void Exited()
	{
		base.Exited();

		for(int i = 0; i < mActiveDialogs.Count; i++)
		{
			mActiveDialogs[i].Exited();
		}

		mActiveDialogs.Clear();
	}

	private void FillInventory()
	{
		mActiveDialogs.Add(DialogManager.Instance.AddModule("LivesModule", this, TopLeft));
		mActiveDialogs.Add(DialogManager.Instance.AddModule("GemsModule", this, TopRight));
	}

	public void ResetTutorials()
	{
		Game.Instance.Tutorials.SaveUsedTutorials(true);
		Game.Instance.Tutorials.RefreshTutorials();
	}

	public void RefreshColors()
	{
		UIBindings.Instance.Refresh("QuoteColor");
		UIBindings.Instance.Refresh("AltQuoteColor");
	}

	public void Journal()
	{
		// Ignored while the HUD is sliding in or out.
		if (IsEntering || IsExiting)
		{
			return;
		}
		DialogManager.Instance.Show("QuoteBrowserDialog");
	}
	
	public void NavigateChapters()
	{
		DialogManager.Instance.Show("ChapterNavigationDialog");
	}

	public void UnlockLevels()
	{
		Game.Instance.UnlockAllLevels();
	}
}
