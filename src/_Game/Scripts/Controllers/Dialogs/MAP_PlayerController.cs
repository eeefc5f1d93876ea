using UnityEngine;
using UnityEngine.UI;

public class MAP_PlayerController : DialogController
{
	public Image PlayerImage;
	
	static System.Action sCallback;
	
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

	public void SetPicture()
	{
		// A new sprite covering the whole texture, pivoted at its centre, is built on every call.
		Texture2D pic = SaveUtils.GetCurrentPictureTexture();
		Rect rec = new Rect(0, 0, pic.width, pic.height);
		Sprite sprite = Sprite.Create(pic, rec, new Vector2(0.5f, 0.5f));
		PlayerImage.sprite = sprite;
	}

	/// <summary>
	/// Both anchors are set to pos, pinning the marker to that fractional point of its parent.
	/// </summary>
	public void SetAnchoredPosition(Vector2 pos)
	{
		RectTransform rt = gameObject.GetComponent<RectTransform>();
		rt.anchorMin = pos;
		rt.anchorMax = pos;
	}

	public void GoToPlayer()
	{
		// Taps are ignored while the panel is missing or locked. Otherwise the panel closes and
		// the map moves to the current active level.
		MenuPanelController parent = ((MenuPanelController)ModuleParent.ModuleParent);
		
		if (parent == null || parent.Locked)
			return;
		
		parent.ForceClose(delegate() {
			Game.Instance.TransitionToLevelOnMap(Game.Instance.Progress.CurrentActiveLevel);
		});
	}
}
