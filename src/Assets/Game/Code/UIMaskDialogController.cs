/*
 * Reads the mask target from this dialog's own name as "dialog;child" and fails initialization
 * when that target cannot be found. SetTarget looks up the named dialog, finds the child under its
 * transform and keeps the child's RectTransform.
 */
using UnityEngine;
using System;

public class UIMaskDialogController : DialogController 
{
   
    public GameObject Mask;
	private RectTransform mTarget;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

		SetTarget(name);

        // Returning false reports the failed lookup to whatever is initializing this dialog.
        if (mTarget == null)
        {
            return false;
        }
        
        return true;
    }

    private void SetTarget(string name)
    {
		//parse string for dialog + gameobject name 
		string[] strings = name.Split(';');
        // Exactly two parts are required here, unlike the three-part highlight target.
        if (strings.Length != 2)
        {
            Logger.Log("Strign Parsing Error", 2, LogTag.Default);
            return;
        }

		DialogController controller = DialogManager.Instance.GetDialog<DialogController>(strings[0]);
		if ( controller == null )
		{
			Logger.Log("Error Finding Dialog Contorller", 2, LogTag.Default);
          	return;
		}

		GameObject dialogObject = controller.gameObject;

		// FindChild is called on the dialog's transform with the child name exactly as given.
		Transform t = dialogObject.transform.FindChild(strings[1]);
		if ( t == null )
		{
			Logger.Log("Error Finding Target Object", 2, LogTag.Default);
          return;
		}

		mTarget = t.gameObject.GetComponent<RectTransform>();

		Logger.Log("The target is: " + mTarget.sizeDelta.x, 1, LogTag.Default);
	}

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
    }

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
	}
}
