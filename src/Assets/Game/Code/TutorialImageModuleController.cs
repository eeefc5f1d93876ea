/*
 * Base class for animated tutorial image modules. It records the module's height from its
 * RectTransform at Initialize, enters and exits at once, and leaves Play and Stop empty for
 * subclasses to fill in.
 */
using UnityEngine;
using UnityEngine.UI;


public class TutorialImageModuleController : DialogController 
{
	protected float mHeight;
	/// <summary>
	/// Read from the dialog manager's UI scale when the component is created; subclasses multiply
	/// pixel offsets by it.
	/// </summary>
	protected float mScale = DialogManager.Instance.UIScale;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

		RectTransform rt = gameObject.GetComponent<RectTransform>();
		mHeight = rt.sizeDelta.y;
        return true;
    }

	public float Height
	{
		get{return mHeight;}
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

	//need to be overridden, each module needs to be animated
	public virtual void Play(){}
	public virtual void Stop(){}

}
