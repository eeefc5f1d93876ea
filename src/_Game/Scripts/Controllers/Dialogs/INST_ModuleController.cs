using UnityEngine;
using UnityEngine.UI;
using System;

public class INST_ModuleController : DialogController
{
	public float Height;
	
	public INST_ModuleController() {}
	
	public override bool Initialize(string name)
	{
		//do any additional initialization here
		//don't call base.Init() until after your custom stuff. That calls the Init() event which should be the last to fire

		Graphic[] comps = gameObject.GetComponentsInChildren<Graphic>();
		for (int i=0; i<comps.Length; ++i)
		{
			Color newColor = comps[i].color;
			comps[i].color = new Color(newColor.r, newColor.g, newColor.b, 0);
		}

		base.Initialize(name);

		// The fade-in waits half a second after setup, then runs for 1.5 seconds.
		FadeContents(gameObject, 0, 1f, 1.5f, null, 0.5f, EaseType.EaseOutQuart);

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
	}
	
	// Call this to close.
	// You should use the OnExited() event to techtonically close,
	// though. Cleanup should be done there.
	public override void Exit(bool terminate=false)
	{
		base.Exit(terminate);

		// Exited is passed as the fade's callback, so cleanup waits until the contents have faded
		// out.
		FadeContents(gameObject, 1, 0f, 0.5f, new System.Action(Exited), 0f, EaseType.EaseOutQuart);
	}

	public void ContactUs()
	{
		Application.OpenURL(Game.Instance.Tuning.URL.SupportURL);
	}
}
