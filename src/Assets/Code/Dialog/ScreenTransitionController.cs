/*
 * Covers a change of game state with a full-screen overlay fade. SetNextState chooses the
 * destination before the dialog is shown; Enter switches the game to the Transition state and
 * fades the overlay in, and Entered then runs GoToNextState to load that destination. On Exit the
 * overlay fades out and Exited sets the matching game state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScreenTransitionController : DialogController 
{
	public enum NextState
	{
		Level,
		MapFromTitle,
		MapFromLevel,
		Title,
		MapFromMap
	}
	public Image OverlayImage;
	public Image GlowImage;
	private NextState mNextState;
	
	/// <summary>
	/// Area index handed to the map cases; -1 when the caller gives none.
	/// </summary>
	private int NextIndex = -1;

	/// <summary>
	/// Initialize the dialog
	/// </summary>
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		
		return true;
	}
	
	/// <summary>
	/// Enter this dialog state
	/// </summary>
	public override void Enter()
	{
		base.Enter();
		
		Game.Instance.SetState(GameState.Transition);
		Fade(OverlayImage.gameObject, 0.0f, 1.0f, 0.75f, Entered);
	}
	
	/// <summary>
	/// Once we are properly entered, we should start the next state transition
	/// </summary>
	public override void Entered()
	{
		base.Entered();
		
		GoToNextState();
	}
	
	/// <summary>
	/// Exit this dialog state
	/// </summary>
	public override void Exit(bool terminate)
	{
		Logger.Log("Enter Screen Trans - Exit", Logger.Level.INFO, LogTag.Dialogs);
		// Unity's == on a destroyed object returns true, so this path skips the fades and calls
		// Exited at once, which still applies the next game state.
		if(this == null || OverlayImage == null || GlowImage == null)
		{
			Logger.Log("ScreenTrans warning: Something is null when trying to EXIT", Logger.Level.WARNING, LogTag.Dialogs);
			Exited();
			return;
		}
		base.Exit(terminate);

		Fade(OverlayImage.gameObject, 1.0f, 0.0f, 0.75f, Exited, 0.25f);
	
		if(mNextState == NextState.MapFromMap)
		{
			Fade(GlowImage.gameObject, 1.0f, 0.0f, 0.75f, null, 0.25f);
		}
	}
	
	public override void Exited()
	{
		Logger.Log("Enter Screen trans - exited", Logger.Level.INFO, LogTag.Dialogs);
		
		// MapFromMap matches no branch here, so the game state is left as it is for that case.
		if(mNextState == NextState.Level)
		{
			Game.Instance.SetState(GameState.Level);
		}
		else if(mNextState == NextState.MapFromTitle)
		{
			Game.Instance.SetState(GameState.Map);
		}
		else if(mNextState == NextState.MapFromLevel)
		{
			Game.Instance.SetState(GameState.Map);
		}
		else if(mNextState == NextState.Title)
		{
			Game.Instance.SetState(GameState.Intro);
		}

		base.Exited();
	}

	/// <summary>
	/// Sets the next state of the game.
	/// </summary>
	public void SetNextState(NextState nextState, int nextIndex = -1)
	{
		mNextState = nextState;
		NextIndex = nextIndex;

		Setbackground();
	}

	private void Setbackground()
	{
		if(mNextState == NextState.MapFromMap)
		{
			OverlayImage.color = Utils.PSDColor(0,0,0, 0);
			GlowImage.color = Utils.PSDColor(0,0,0, 0);
		}
		else
		{
			OverlayImage.color = Utils.PSDColor(0,0,0, 0);
			GlowImage.color = Utils.PSDColor(0,0,0, 0);
		}
	}
	private void GoToNextState()
	{
		// Level and MapFromMap do not remove the ScreenTransition dialog here, unlike the other
		// cases.
		switch (mNextState)
		{
		case NextState.Level:
		{
			Game.Instance.ManageWorldMap(false);
			Game.Instance.StartLevel(Game.Instance.LevelToLoad);
		}
			break;
		case NextState.MapFromTitle:
		{
			int index = Game.Instance.Progress.GetAreaOfMarkerId(Game.Instance.Progress.CurrentPlayerMarker.Id);
			Game.Instance.CurrentArea = index;
			DialogManager.Instance.Remove("ScreenTransition");
			Game.Instance.CurrentArea = NextIndex;


			Game.Instance.ExitToMain();
		}
			break;
			
		case NextState.MapFromLevel:
		{
			// A negative LastLevel leaves the map destination unchanged.
			if(Game.Instance.LastLevel >= 0)
			{
				Game.Instance.mDestination = new MapTransitionDestination(Game.Instance.LastLevel);
			}

			DialogManager.Instance.Remove("ScreenTransition");
			Game.Instance.CurrentArea = NextIndex;

			Game.Instance.ExitToMain();
		}
			break;

		case NextState.MapFromMap:
		{
			// The world map is switched off and back on for area NextIndex.
			Game.Instance.ManageWorldMap(false);
			Game.Instance.ManageWorldMap(true, NextIndex);
		}
			break;
		case NextState.Title:
			DialogManager.Instance.Remove("ScreenTransition");
			Game.Instance.ManageWorldMap(false);
			// Title goes to the intro screen directly rather than through ExitToMain.
			DialogManager.Instance.Show("IntroScreenDialog");
			break;
		default:
			break;
		}
	}
}
