using UnityEngine;
using UnityEngine.UI;

public class MAP_RoadJumpController : DialogController
{
	public CircleCollider2D Collider;

	float mRoadPosition;
	int mChapter;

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

	/// <summary>
	/// pos is passed straight to TransitionToPercentOnMap as the position along that chapter's
	/// road.
	/// </summary>
	public void SetData(int chapter, float pos)
	{
		mChapter = chapter;
		mRoadPosition = pos;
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

	public void JumpToMap()
	{
		MenuPanelController parent = ((MenuPanelController)DialogManager.Instance.GetDialog("MenuPanelDialog"));
		
		// Taps are ignored while the panel is missing or locked. Otherwise the panel closes, then
		// the map jumps to the stored chapter and position.
		if (parent == null || parent.Locked)
			return;

		parent.ForceClose( () => {
			Game.Instance.TransitionToPercentOnMap(mChapter, mRoadPosition);
		});
	}
}
