using UnityEngine;
using UnityEngine.UI;

public class MAP_BackgroundController : DialogController
{
	public Image ChapterPanel;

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

	public void SetZDepth()
	{
		RectTransform rtL = gameObject.GetComponent<RectTransform>();

		// Z is multiplied by 1 plus the UI scale, so z 10 with scale 0.5 gives 15. Repeated calls
		// compound.
		rtL.position = new Vector3(rtL.position.x, rtL.position.y, rtL.position.z * (1 + DialogManager.Instance.UIScale));
	}

	public void SetBottomEdgeAndHeight(float bottomEdge, float height, float buffer=0)
	{
		RectTransform rtR = gameObject.GetComponent<RectTransform>();
		rtR.anchorMax = new Vector2(0.5f, 0f);
		rtR.anchorMin = new Vector2(0.5f, 0f);
		// The rect is anchored at bottom-centre. For example, bottomEdge 0, height 100 and buffer
		// 10 give a centre at 60 and a drawn height of 80.
		rtR.anchoredPosition = new Vector2(0, bottomEdge + buffer + height / 2);
		rtR.sizeDelta = new Vector2(495f, height - (2f * buffer));
		// World z is forced to 1 after the anchors change.
		gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 1);

	}
	
	// Called once when the dialog is initially entered,
	// but only after the entered anime has played.
	public override void Enter()
	{
		base.Enter();
		// There is no enter animation, so Entered is signalled at once. Exit likewise calls Exited
		// directly.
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
}
