using UnityEngine;
using UnityEngine.UI;

public class MAP_FriendController : DialogController
{
	public Image FriendPicture;
	long mLevelId;
	
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		
		// The friend icon starts at zero scale and pops to full size over 0.5 seconds. EaseOutBack
		// overshoots briefly before settling.
		Resize(0);
		TweenSequence sc = Tween.CreateSequence("ScaleFriend", gameObject, null, 0);
		sc.AddClip(Tween.OnUpdate(Resize, 0.5f, EaseType.EaseOutBack, 0));
		sc.Play();

		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}	
	
	public void SetData(long levelId)
	{
		mLevelId = levelId;
	}

	public void GoToFriend()
	{
		// The menu panel is looked up by dialog name. Nothing happens if it is missing or locked.
		MenuPanelController parent = ((MenuPanelController)DialogManager.Instance.GetDialog("MenuPanelDialog"));
		
		if (parent == null || parent.Locked)
			return;
		
		parent.ForceClose(delegate() {
			Game.Instance.TransitionToLevelOnMap(mLevelId);
		});
	}

	// Called once when the dialog is initially entered,
	// but only after the entered anime has played.
	public override void Enter()
	{
		base.Enter();
		Entered();
	}

	void Resize(float f)
	{
		gameObject.transform.localScale = Vector3.one * f;
	}
	
	// Call this to close.
	// You should use the OnExited() event to techtonically close,
	// though. Cleanup should be done there.
	public override void Exit(bool terminate=false)
	{
		base.Exit(terminate);
		Exited();
	}
}
