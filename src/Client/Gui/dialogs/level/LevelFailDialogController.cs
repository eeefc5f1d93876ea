/*
 * Fail screen that slides its content up over a darkened backdrop and offers two ways out:
 * ExitGame returns to the map through the screen transition, and ReplayLevel opens the pre-game
 * dialog for the same level.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelFailDialogController : DialogController
{
	public GameObject Darken;
	public GameObject Content;

	#region DialogController Methods

	public override bool Initialize(string name)
	{				
		base.Initialize(name);

		// Content starts 1100 units below its place, and Enter slides it up by the same 1100.
		MoveBy(Content, new Vector3(0, -1100, 0));

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();

		SlideUp(Content, 1100, 0.5f, Entered, 0.5f, EaseType.EaseOutQuart);
		Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.2f, EaseType.EaseOutSine);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		SlideDown(Content, 1100, 0.5f, null, 0, EaseType.EaseInBack);
		// Exited is tied to the backdrop fade, not the content slide.
		Fade(Darken, 0.75f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);
	}

	#endregion

	public void ExitGame()
	{
		DialogManager.Instance.Remove("LevelFailDialog");

		//transition to MapFromLevel
		ScreenTransitionController trans = (ScreenTransitionController)DialogManager.Instance.Show("ScreenTransition");
		if (trans != null)
		{
			trans.SetNextState(ScreenTransitionController.NextState.MapFromLevel);
		}
	}

	public void ReplayLevel()
	{
		DialogManager.Instance.Remove("LevelFailDialog");

		//Start eplay sequence
		PreGameController pre = DialogManager.Instance.Show<PreGameController>("PreGameDialog");
		pre.SetData(Game.Instance.CurrentLevel.Data.ID,true);
	}
}
