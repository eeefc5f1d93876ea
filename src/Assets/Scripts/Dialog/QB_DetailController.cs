/*
 * Shows a single quote card using the large image size. It tells the parent quote browser when its
 * first card is ready, both when the image has just loaded and when LoadCard is called on a card
 * that is already loaded.
 */
using UnityEngine;

public class QB_DetailController : QB_QuoteCardController
{
	#region Exposed Variables
	[HideInInspector]
	public float Position;

	#endregion Exposed Variables

	#region Hidden Variables
	private bool mShowingInfo;
	#endregion Hidden Variables

	public override bool Initialize(string name)
	{
		// Set before base.Initialize; LoadCard later builds the asset key from it.
		pImageSize = Globals.LargeImageName;

		base.Initialize(name);
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	public override void SetData(long levelID)
	{
		base.SetData(levelID);
	}

	public override void LoadCard()
	{
		// An already-loaded card is not loaded again; the parent is told at once instead.
		if(Loaded)
		{
			QuoteBrowserController QBC = ModuleParent as QuoteBrowserController;
			if(QBC != null)
			{
				QBC.FirstCardLoaded(LevelID);
			}
		}
		else
		{
			base.LoadCard();
		}
	}

	public override void FinishedCardLoad(long quoteID)
	{
		// Results for a quote the card no longer shows are ignored, so the parent is not told
		// about a stale load.
		if(quoteID != mQuoteID) { return; }
		QuoteBrowserController QBC = ModuleParent as QuoteBrowserController;
		if(QBC != null)
		{
			QBC.FirstCardLoaded(LevelID);
		}
		base.FinishedCardLoad(quoteID);
	}
}
