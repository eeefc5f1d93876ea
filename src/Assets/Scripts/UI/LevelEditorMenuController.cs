/*
 * Menu bar for the level editor. Each section has a Sprite property whose setter stores the sprite
 * and refreshes the UI binding of the same name. Each section also has a StateMachine state.
 * Entering a state swaps its button to the active sprite and asks LevelEditor to transition from
 * the last state to the current one; exiting restores the normal sprite. Initialize loads both
 * sprites, builds the seven states and shifts the bar down. Enter slides it up, after which
 * Entered starts in Tiles, and buttons switch sections through ChangeState.
 */
using UnityEngine;

public class LevelEditorMenuController : DialogController
{
	private Sprite					mPlay;
	private Sprite					mSettings;
	private Sprite					mTiles;
	private Sprite					mObjectives;
	private Sprite					mSave;
	private Sprite					mBoard;
	private Sprite					mPhrase;

	[HideInInspector]
	public 	StateMachine			mState;

	[HideInInspector]
	public Sprite 					mActive;

	[HideInInspector]
	public Sprite 					mNorm;

	public Sprite Play
	{ 
		get
		{
			return mPlay;
		}
		set
		{
			mPlay = value;
			UIBindings.Instance.Refresh("Play");
		}
	}

	public Sprite Settings
    { 
        get
        {
            return mSettings;
        }
        set
        {
            mSettings = value;
            UIBindings.Instance.Refresh("Settings");
        }
	}

	public Sprite Tiles
    { 
        get
        {
            return mTiles;
        }
        set
        {
            mTiles = value;
            UIBindings.Instance.Refresh("Tiles");
        }
    }

	public Sprite Objectives
    { 
        get
        {
            return mObjectives;
        }
        set
        {
            mObjectives = value;
            UIBindings.Instance.Refresh("Objectives");
        }
    }

	public Sprite Save
    { 
        get
        {
            return mSave;
        }
        set
        {
            mSave = value;
            UIBindings.Instance.Refresh("Save");
        }
    }

	public Sprite Board
    { 
        get
        {
            return mBoard;
        }
        set
        {
            mBoard = value;
            UIBindings.Instance.Refresh("Board");
        }
    }

	public Sprite Phrase
    { 
        get
        {
            return mPhrase;
        }
        set
        {
            mPhrase = value;
            UIBindings.Instance.Refresh("Phrase");
        }
    }

	public override bool Initialize(string name)
	{
		// Each setter here refreshes the UI binding named after the property.
		base.Initialize(name);

		/// load color assets
		mActive = ResourceManager.GetSprite("Button_Debug_Active");
		mNorm   = ResourceManager.GetSprite("Button_Debug_Normal");

		Play = 		mNorm;
		Settings = 	mNorm;
		Tiles = 	mNorm;
		Objectives = 	mNorm;
		Save = 		mNorm;

		mState = new StateMachine("LevelEditorStates");
		// State names must match the strings passed to ChangeState and those handled by
		// LevelEditor.Transition.
		mState.CreateState("Play");
		mState.CreateState("Settings");
		mState.CreateState("Tiles");
		mState.CreateState("Objectives");
		mState.CreateState("Save");
		mState.CreateState("Board");
		mState.CreateState("Phrase");

		// Enter handlers read LastState and CurrentState, so the machine must have updated both
		// before calling OnEnter.
		mState.GetState("Play").OnEnter 		= EnterTestPlay;
		mState.GetState("Settings").OnEnter 	= EnterLevelSettings;
		mState.GetState("Tiles").OnEnter 		= EnterTileEditor;
		mState.GetState("Objectives").OnEnter 		= EnterObjectives;
		mState.GetState("Save").OnEnter 		= EnterSave;
		mState.GetState("Board").OnEnter 		= EnterBoardSettings;
		mState.GetState("Phrase").OnEnter 		= EnterPhraseSettings;
		
		mState.GetState("Play").OnExit 			= ExitPlay;
		mState.GetState("Settings").OnExit 		= ExitSettings;
		mState.GetState("Tiles").OnExit 		= ExitTiles;
		mState.GetState("Objectives").OnExit 		= ExitObjectives;
		mState.GetState("Save").OnExit 			= ExitSave;
		mState.GetState("Board").OnExit 		= ExitBoard;
		mState.GetState("Phrase").OnExit 		= ExitPhrase;

		// Moves the bar 50 units down, matching the 50 passed to SlideUp in Enter.
		MoveBy(gameObject, new Vector3(0,-50.0f,0));

		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();

		// Entered is the slide's completion callback, so the first state is set only after the bar
		// arrives.
		SlideUp(gameObject, 50, 0.75f, Entered, 0, EaseType.EaseOutQuart);
	}
	
	public override void Entered()
	{
		base.Entered();

		// make our first state the tile editor
		mState.SetState("Tiles");
	}
	
	public override void Exit(bool terminate = false)
	{
		base.Exit(terminate: terminate);
		Exited();
	}

	public void ChangeState(string state)
	{
		// Any of the seven state names created in Initialize can be passed here.
		mState.SetState(state);
	}

	public void EnterTestPlay()
	{
		Play = mActive;
		
		LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
	}

	public void EnterLevelSettings()
	{
		Settings = mActive;

		LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
	}

	public void EnterTileEditor()
	{
		Tiles = mActive;

		LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
	}

	public void EnterObjectives()
	{
		Objectives = mActive;
		
		LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
	}

	public void EnterBoardSettings()
	{
		Board = mActive;
		
		LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
	}

	public void EnterPhraseSettings()
	{
		Phrase = mActive;
		
		LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
	}

	public void EnterSave()
	{
		Save = mActive;

		// ChapterEditorDialog appears 1.25 seconds later, while the transition below runs at once.
		Wait.For(1.25f, () => 
		{
			DialogManager.Instance.Show("ChapterEditorDialog");
		});

		LevelEditor.Instance.Transition(mState.LastState, mState.CurrentState);
	}
	
	public void ExitPlay()
	{
		// Exit handlers only restore the normal sprite; the transition is left to the next state's
		// enter handler.
		Play = mNorm;
	}
	
	public void ExitSettings()
	{
		Settings = mNorm;
	}
	
	public void ExitTiles()
	{
		Tiles = mNorm;
	}

	public void ExitObjectives()
	{
		Objectives = mNorm;
	}

	public void ExitSave()
	{
		Save = mNorm;
	}

	public void ExitBoard()
	{
		Board = mNorm;
	}

	public void ExitPhrase()
	{
		Phrase = mNorm;
	}
}
