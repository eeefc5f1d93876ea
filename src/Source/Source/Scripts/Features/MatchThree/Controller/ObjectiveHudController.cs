/*
 * HUD above the match-three board that shows one module per objective and a solve button.
 * Initialize positions the HUD above the board and listens for two signals: objectives met plays a
 * line-clear effect and sets ObjectivesMet, and win condition removes the HUD and drops both
 * listeners. SetData lays out one ObjectiveHudModuleController per objective in a centered row,
 * and counts and completions are then routed by ObjectiveType. ShowSolve and HideSolve fade the
 * button's alpha over one second, and SolvePhrase switches to SolveHUD once the board has settled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ObjectiveHudController : DialogController {

    //====================================
    //Member Variables
    //====================================

	//objectives go here
	public GameObject SolveButton;
    public GameObject ObjectivesArea;
    private Graphic[] SolveButtonGraphics;

	/// <summary>
	/// Keyed by objective type; SetObjectiveQuantity and CompleteObjective index it directly, so a
	/// type not given to SetData throws KeyNotFoundException.
	/// </summary>
	Dictionary<ObjectiveType,ObjectiveHudModuleController> mModules = new Dictionary<ObjectiveType,ObjectiveHudModuleController>();

    TweenSequence mFadeComp;

	private bool mStartWithButton = false;
	// set to true when the board clears the objectives
	public bool ObjectivesMet = false;

  private Vector3 mPosition;

  //====================================
  //API Functions
  //====================================
  public override bool Initialize(string name)
	{

    base.Initialize(name);

    //ALIGNMENT: CALCULATE OFFSET
    {
        {
            
            //Game Size, Header and Containment
			float offset = Game.Instance.Tuning.Board.Footer * DialogManager.Instance.UIScale;
			offset += GameUtils.BoardGapPercent (3) * Globals.Level.BoardGaps;
            offset += Globals.Board.GetBoardHeight();
			offset += GameUtils.BoardGapPercent (2) * Globals.Level.BoardGaps;
            
            MoveBy(gameObject, new Vector3(0, offset / DialogManager.Instance.UIScale, 0));
        }
    }

    Signal.AddListener<Action>(SigType.Match3ObjectivesMet, InitialSolveReveal, true);
    Signal.AddListener(SigType.WinConditionMet, HandleObjectiveComplete, true);
    SolveButtonGraphics = SolveButton.GetComponentsInChildren<Graphic>();

    ObjectivesMet = false;

    // Cached after the move; PlayLineClear uses it as the spawn reference.
    mPosition = gameObject.transform.position;
		return true;
	}
  public override void Enter()
  {
		base.Enter ();
		Entered ();
  }

	public override void Exit(bool terminate)
	{
		base.Exit (terminate);
		Exited ();
	}

	public void SetData(Dictionary<ObjectiveType,Objective> objectives, Action onComplete = null)
	{
    float offset = 0;

    // The offset centers the row, where x = 100 * ((i + offset) - 1). One objective sits at 0, two
    // at -50 and 50, and three at -100, 0 and 100.
    switch (objectives.Count) {
    case 0:
			// With no objectives, the solve state starts at once; since ObjectivesMet is now true,
			// LockClear hides the objectives area.
			mStartWithButton = true;
			InitialSolveReveal (onComplete);
			LockClear ();
            FadeObjectives(1.0f);
			break;
    case 1:
			offset = 1.0f;
			break;
    case 2:
			offset = 0.5f;
			break;
    case 3:
			offset = 0.0f;
			break;
    default:
			mStartWithButton = true;
			InitialSolveReveal (onComplete);
			LockClear ();
      FadeObjectives(1.0f);
			break;
		}

		
    int i = 0;
		// Clearing lets SetData run again without Add failing on a type that is already there.
		mModules.Clear ();
    float mOffSet = 100.0f;
		foreach (ObjectiveType type in objectives.Keys) 
		{
			mModules.Add (type, (ObjectiveHudModuleController)DialogManager.Instance.AddModule ("ObjectivesHUDModule", this, ObjectivesArea));

            mModules[type].SetAnchoredPosition(new Vector2(mOffSet * ((i + offset) - 1), 0));
			// The second argument grows by 0.15 for each module in turn.
			mModules[type].SetData (objectives [type], (i * 0.15f));
			i++;
		}

    // An argument of 0 sets every objective image's alpha to 1.
    FadeObjectives(0f);
    
    if (onComplete != null)
      onComplete();
	}

	public void SetObjectiveQuantity(ObjectiveType type, int count)
	{
		
		mModules [type].SetCount (count);
	}

	public void HandleObjectiveComplete()
	{
		DialogManager.Instance.Remove("ObjectivesHUD");
		Signal.RemoveListener<Action>(SigType.Match3ObjectivesMet, InitialSolveReveal);
        Signal.RemoveListener(SigType.WinConditionMet, HandleObjectiveComplete);
    }

    public void CompleteObjective(ObjectiveType type)
	{
		mModules [type].Complete (true);
	}

	public void InitialSolveReveal(Action onComplete = null)
	{
    // The listener removes itself so that a later signal does not replay the effect.
    Signal.RemoveListener<Action>(SigType.Match3ObjectivesMet, InitialSolveReveal);
    
    PlayLineClear();


		ObjectivesMet = true;
	}

  public void PlayLineClear()
  {
    //getting retina correct object position
    var viewportPosition = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(mPosition);
    Vector3 worldPosition = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint(viewportPosition);

    //Get the "Y" of the top bar of the game container by doing that offset thing
    //(we aren't putting the object in the ui television to avoid stencil background issues)
    float offset = Game.Instance.Tuning.Board.Footer * DialogManager.Instance.UIScale;
    offset += GameUtils.BoardGapPercent(3) * Globals.Level.BoardGaps;
    offset += Globals.Board.GetBoardHeight();
    offset += GameUtils.BoardGapPercent(2) * Globals.Level.BoardGaps;
    // Shifts the board-top value into the Game camera's world space, then raises it 45 scaled
    // units.
    offset = offset - CameraManager.Instance.OrthographicViewSize + CameraManager.Instance.GetCameraObject("Game").transform.position.y;
    offset += 45.0f * DialogManager.Instance.UIScale;

    //Then apply that to the TELEVISION WORLD POSITION (make sure it matches the game camera x)
    Vector3 finalPosition = new Vector3(CameraManager.Instance.GetCameraObject("Game").transform.position.x, offset);

    //Now place it there
    GameObject inst = ResourceManager.Create("LineClearEffect", worldPosition);
    // The spawn position is overwritten with the computed board-top point, which uses the Game
    // camera's x.
    inst.transform.position = finalPosition;

    inst.GetComponent<LineClearEffect>().Activate(true, finalPosition, GameTileType.Purple);
  }

  public void LockClear()
  {
    // The area is hidden only after the objectives have been met.
    if (ObjectivesMet) {
      ObjectivesArea.SetActive( false );
    }
  }
  
  public void ShowSolve()
  {
    // Kills any running fade first so that two tweens do not drive the button's alpha at once.
    if(mFadeComp != null)
    {
      mFadeComp.ForceKill();
    }

    mFadeComp = Tween.CreateComp("FadeObjectivesButton")
        .AddSequence(SolveButton)
        .AddClip(Tween.OnUpdate(FadeInButton,1f));


    mFadeComp.Play();
  }

  public void HideSolve()
  {
    if (mFadeComp != null)
    {
      mFadeComp.ForceKill();
    }

    mFadeComp = Tween.CreateComp("FadeObjectivesButton")
        .AddSequence(SolveButton)
        .AddClip(Tween.OnUpdate(FadeOutButton, 1f));

    mFadeComp.Play();
  }

  public void FadeOutButton(float f)
  {
    for(int i = 0; i < SolveButtonGraphics.Length; ++i)
    {
      Color c = SolveButtonGraphics[i].color;
      // Keeps each graphic's RGB and sets its alpha to 1 - f.
      SolveButtonGraphics[i].color = new Color(c.r, c.g, c.b, 1.0f - f);
    }
  }

  public void FadeInButton(float f)
  {
    for (int i = 0; i < SolveButtonGraphics.Length; ++i)
    {
      Color c = SolveButtonGraphics[i].color;
      SolveButtonGraphics[i].color = new Color(c.r, c.g, c.b, f);
    }
  }

  public void FadeObjectives(float f)
  {
    // f = 1 makes the objective images transparent and f = 0 makes them opaque; only
    // ObjectiveImage is affected.
    var fadeColor = new Color(1, 1, 1, 1-f);

    foreach(ObjectiveHudModuleController module in mModules.Values)
    {
      module.ObjectiveImage.color = fadeColor;
    }
  }




  public void SolvePhrase()
	{

    // Ignored until the board has settled.
    if (!Game.Instance.BoardSettled)
      return;

		DialogManager.Instance.Show("SolveHUD");
		DialogManager.Instance.Hide ("GameHUD");

    HideSolve();
	}
}
