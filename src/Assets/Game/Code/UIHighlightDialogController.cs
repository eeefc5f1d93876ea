/*
 * Highlights one UI object from another dialog under a darkened overlay and points at it.
 * SetTarget parses "dialog;child;direction", moves the found object into HighlightContainer while
 * keeping its world position, and places the pointer at the object's centre. It then either shows
 * a tap hand or rotates the arrow pointer. Enter fades Darken in and starts a back-and-forth
 * pointer loop; Exit fades out and destroys the tap hand, and Exited returns the object to its
 * original parent.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIHighlightDialogController : DialogController 
{
    public GameObject HighlightContainer;
	public GameObject Darken;
	public GameObject Pointer;
	
	GameObject mSourceParent;
    GameObject mTarget;
	TilePointer mHandPointer;       

    public override bool Initialize(string name)
    {
        base.Initialize(name);
	
        return true;
    }

	public void SetTarget(string name)
	{
		//parse string for dialog + gameobject name 
		string[] strings = name.Split(';');
        // Exactly three parts are required; otherwise an error is logged and nothing is
        // highlighted.
        if (strings.Length != 3)
        {
            Logger.Log("String Parsing Error", 3, LogTag.Default);
            return;
        }

		DialogController controller = DialogManager.Instance.GetDialog<DialogController>(strings[0]);
		if ( controller == null )
		{
			Logger.Log("Error Finding Dialog Controller", 3, LogTag.Default);
          	return;
		}

		GameObject dialogObject = controller.gameObject;

		Transform t = dialogObject.transform.FindDeepChild(strings[1]);
		if ( t == null )
		{
			Logger.Log("Error Finding Target Object", 3, LogTag.Default);
          return;
		}

		mTarget = t.gameObject;
  
		// The original parent is saved so Exited can put the object back.
		mSourceParent = t.parent.gameObject;
		t.SetParent(HighlightContainer.transform, true);

		Vector3 pos = mTarget.transform.position;

		RectTransform rt = mTarget.GetComponent<RectTransform>();
		// Shifts from the pivot to the rect's centre: a pivot of (0, 1) with a 200x80 size gives
		// an offset of (100, -40), which is then scaled by the UI scale.
		Vector3 offset = (new Vector3((0.5f-rt.pivot.x) * rt.sizeDelta.x, (0.5f-  rt.pivot.y) * rt.sizeDelta.y, 0));
		pos += offset * DialogManager.Instance.UIScale;

		Pointer.transform.parent.position = pos;

		if ( strings[2] == "Tap" )
		{ 
			Pointer.SetActive(false);
			ShowTap(pos);
		}
		else
		{
			float rot = 0;
			// Up, Right and Down map to 270, 180 and 90 degrees, and any other value leaves it at
			// 0; Rotate adds to the pointer parent's current rotation.
			if ( strings[2] == "Up" )
			{
				rot = 270;
			}
			else if ( strings[2] == "Right" )
			{
				rot = 180;
			}
			else if ( strings[2] == "Down" )
			{ 
				rot = 90;
			}

			Pointer.transform.parent.Rotate(0,0,rot);
		}

	}

	public void ShowTap(Vector3 targetPos) 
	{
		GameObject obj = ResourceManager.Create("TilePointer");
		
		mHandPointer = obj.GetComponent<TilePointer>();

		Camera camera = Game.Instance.Tutorials.CameraContainer.GetComponent<Camera>();
		Camera uiCamera = CameraManager.Instance.GetCamera("UI");

		Vector3 pos = camera.WorldToViewportPoint(targetPos);
		Vector3 worldPos = CameraManager.Instance.FromCameraToCamera(targetPos, uiCamera, camera);
		// The flag is true when the target lies in the top fifth of the tutorial camera's view,
		// that is, viewport y above 0.8.
		mHandPointer.Initialize(worldPos, pos.y > 0.8f);
		mHandPointer.SetLayer(11);
	}

	public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

		Fade(Darken, 0, 0.75f, 0.5f, Entered, 0, EaseType.EaseOutQuad);

		StartPointer();
    }

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Fade(Darken, 0.75f, 0, 0.25f, Exited, 0, EaseType.EaseOutQuad);

		if ( mHandPointer != null )
		{
			Destroy(mHandPointer.gameObject);
		}
	}

	public override void Exited()
	{
		// If SetTarget never found a target, there is nothing to put back under its old parent.
		if ( mTarget == null )
        {
            base.Exited();
            return;
        }

		mTarget.transform.SetParent(mSourceParent.transform, true);

		base.Exited();
	}

	public void StartPointer()
	{
		Vector3 pos = new Vector3(80, 0, 0);
		// StartPointer and ReversePointer call each other on completion, so the pointer moves
		// between local x 80 and 150 every 0.7 s for as long as it exists.
		iTween.MoveTo(Pointer, iTween.Hash("position", pos, "time", 0.7f, "islocal", true, "easetype", iTween.EaseType.easeInQuad, "oncompletetarget", gameObject, "oncomplete", "ReversePointer"));
	}
	
	public void ReversePointer()
	{
		Vector3 pos = new Vector3(150, 0, 0);
		iTween.MoveTo(Pointer, iTween.Hash("position", pos, "time", 0.7f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "oncompletetarget", gameObject, "oncomplete", "StartPointer"));
	}
}
