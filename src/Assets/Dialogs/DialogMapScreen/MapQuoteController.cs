/*
 * Shows one quote card at a time for a progress point, using two slots: CurrentQuote, the card
 * shown or appearing, and TransitionQuote, the card fading out. Asking for the card that is fading
 * out swaps the slots and reverses both fades instead of creating a module. Otherwise the current
 * card is sent to hide and a new module is added. A card's finished fade-out calls EndHide, which
 * removes the transition module.
 */
using UnityEngine;

public class MapQuoteController : DialogController
{
	public GameObject Content;

	private MapQuoteModuleController CurrentQuote;
	private MapQuoteModuleController TransitionQuote;

	public bool ShowingQuote { get { return (CurrentQuote != null && (CurrentQuote.State == "Visible" || CurrentQuote.State == "Showing")); } }

	public override bool Initialize(string name)
	{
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

	public void ShowQuote(ProgressPoint data)
	{
		if (CurrentQuote != null && CurrentQuote.Level == data.Id)
		{
			return;
		}

		// The card being hidden is requested again, so it is brought back and the current card, if
		// any, takes its place fading out.
		if (TransitionQuote != null && TransitionQuote.Level == data.Id)
		{
			MapQuoteModuleController savedQuote = CurrentQuote;

			CurrentQuote = TransitionQuote;
			CurrentQuote.Show();

			if (savedQuote != null)
			{
				TransitionQuote = savedQuote;
				TransitionQuote.Hide();
			}
			return;
		}

		if (ShowingQuote)
		{
			HideCurrent();
		}

		CurrentQuote = (MapQuoteModuleController)DialogManager.Instance.AddModule("MapQuoteModule", this, Content);
		CurrentQuote.SetData(data, this);
		CurrentQuote.Show();
	}

	/// <summary>
	/// Only a completed quote exposes its selection collider; otherwise the result is null.
	/// </summary>
	public BoxCollider2D GetQuoteBoundingBox()
	{
		if (CurrentQuote != null && CurrentQuote.QuoteComplete)
		{
			return CurrentQuote.SelectQuote;
		}

		return null;
	}

	public void LaunchQuoteJournal()
	{
		CurrentQuote.LaunchQuoteJournal();
	}

	public void HideCurrent()
	{
		if (CurrentQuote == null)
		{
			return;
		}

		// A third card arriving removes the older fading card at once, so only the newest hiding
		// card is kept.
		if (TransitionQuote != null && TransitionQuote != CurrentQuote)
		{
			DialogManager.Instance.RemoveModule(TransitionQuote, this);
		}
		TransitionQuote = CurrentQuote;
		CurrentQuote = null;

		TransitionQuote.Hide();
	}

	/// <summary>
	/// Called by the module once its fade-out completes.
	/// </summary>
	public void EndHide()
	{
		DialogManager.Instance.RemoveModule(TransitionQuote, this);
		TransitionQuote = null;
	}

	public void EndShow()
	{

	}
}
