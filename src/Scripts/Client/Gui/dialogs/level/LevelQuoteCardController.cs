/*
 * Quote card dialog that enters and exits with no animation, calling Entered and Exited at once.
 * Initialize builds a state machine with Showing, Display and Hiding states and starts it in
 * Showing.
 */
using UnityEngine;

/// <summary>
/// Level quote display.
/// </summary>
public class LevelQuoteCardController : DialogController
{
	public RectTransform QuoteContainer;
	private TweenComp CurrentAnimation;

	private StateMachine mState;
	
	#region DialogController Methods

	public override bool Initialize(string name)
	{
		base.Initialize(name);


		InitializeStates();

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
	
	public void ShowQuoteCard()
	{
	}

#endregion
	
	private void InitializeStates()
	{
		mState = new StateMachine("QuoteCardStates");
		mState.CreateState("Showing");
		mState.CreateState("Display");
		mState.CreateState("Hiding");

		mState.Begin("Showing");
	}
}
