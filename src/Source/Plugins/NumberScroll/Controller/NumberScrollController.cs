/*
 * Dialog controller with no animation of its own: Enter and Exit call Entered and Exited right
 * after the base calls, so each transition completes at once.
 */
using UnityEngine;


public class NumberScrollController : DialogController
{

  //====================================
  //API Functions
  //====================================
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


}
