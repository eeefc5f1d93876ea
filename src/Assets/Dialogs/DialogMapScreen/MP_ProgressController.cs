/*
 * A dialog with no logic of its own: it defers to DialogController and completes entering and
 * exiting at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class MP_ProgressController : DialogController
{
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
