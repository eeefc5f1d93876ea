/*
 * Minimal editor dialog that runs the base lifecycle, calling Entered and Exited straight away.
 * ExitGame terminates the dialog before calling Game.Instance.ExitToMain.
 */
using UnityEngine;

public class GameEditorSimpleController : DialogController
{
    public GameEditorSimpleController()
	{

	}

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

	public override void Exit(bool terminate = false)
	{
		base.Exit(terminate: terminate);
		Exited();
	}

    public void ExitGame()
    {
        Exit(true);
        Game.Instance.ExitToMain();
    }
}
