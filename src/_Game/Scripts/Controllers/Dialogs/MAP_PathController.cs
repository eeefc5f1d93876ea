using UnityEngine;
using UnityEngine.UI;

public class MAP_PathController : DialogController
{
	public RectTransform Completed;
	
	public override bool Initialize(string name)
	{
		//do any additional initialization here
		//don't call base.Init() until after your custom stuff. That calls the Init() event which should be the last to fire
		base.Initialize(name);

		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}	

	// Called once when the dialog is initially entered,
	// but only after the entered anime has played.
	public override void Enter()
	{
		base.Enter();
		Entered();
	}
	
	// Call this to close.
	// You should use the OnExited() event to techtonically close,
	// though. Cleanup should be done there.
	public override void Exit(bool terminate=false)
	{
		base.Exit(terminate);
		Exited();
	}

	public void SetProgress(float progress)
	{
		// progress is the filled fraction along y, from 0 for empty to 1 for full. Only the top
		// anchor moves, so the bottom stays fixed.
		Completed.anchorMax = new Vector2(1, progress);
	}
}
