using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RewardAlertController : DialogController 
{
	public GameObject Darken;
	public GameObject Content;

	public Image RewardImage;
	
	public Text MultiplierColor;
	public Text MultiplierShadow;

	public GameObject ButtonContianer;
	
	public Text RewardText;
	public Text RewardExplaination;
	public Text ButtonText;

	public Text FirstText;
	
	private TutorialImageModuleController mModuleControl;
	
	private string mSpriteName;
	private int mCount;
	
	/// <summary>
	/// Initialize the dialog
	/// </summary>
	public override bool Initialize(string name)
	{
		base.Initialize(name);

		MoveBy(Content, new Vector3(0, -1000, 0));

		return true;
	}

	/// <summary>
	/// Terminate this dialog
	/// </summary>
	public override void Terminate()
	{
		base.Terminate();
	}

	/// <summary>
	/// Enter this dialog state
	/// </summary>
	public override void Enter()
	{
		base.Enter();
		
		FadeContents(Darken, 0.0f, 0.8f, 1.0f, null, 0, EaseType.EaseOutQuart);
		// Exit hides Content by sliding it down 1000, so Initialize starts it 1000 below.
		SlideUp(Content, 1000, 0.5f, Entered, 0, EaseType.EaseOutQuart);
	}

	/// <summary>
	/// When we are officially entered, play any relevant tutorial animations for the reward
	/// </summary>
	public override void Entered()
	{
		base.Entered();

		// Tutorial animation plays and stops only when a module is present.
		if(mModuleControl != null)
		{
			mModuleControl.Play();
		}
	}

	/// <summary>
	/// Exit this dialog state
	/// </summary>
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		if(mModuleControl != null)
		{
			mModuleControl.Stop();
		}
		
		FadeContents(Darken, 0.8f, 0, 1.0f, null, 0, EaseType.EaseOutQuart);
		// Exited follows the 0.5 s slide, while the darken fade runs for 1.0 s.
		SlideDown(Content, 1000, 0.5f, Exited, 0, EaseType.EaseOutQuad);
	}

	public void SetUp(string[] args, bool isTutorial)
	{
		// args needs at least six entries. It holds [1] count, [2] sprite name, [3] reward text,
		// [4] explanation, [5] button text and an optional [6] first text. args[0] is not read.
		mCount = Utils.StringToInt(args[1], 1);
		mSpriteName = args[2];
		
		RewardText.text = args[3];
		RewardExplaination.text = args[4];
		ButtonText.text = args[5];
		if(args.Length > 6)
		{
			FirstText.text = args[6];
		}
		
		// A count of 3 shows "x3" on both texts.
		MultiplierColor.text = "x" + mCount;
		MultiplierShadow.text = "x" + mCount;
		RewardImage.sprite = ResourceManager.GetSprite(mSpriteName);
		
		SetDialogSize();
	}

	public void SetDialogSize()
	{
	}

	/// <summary>
	/// Closes the rewards dialog.
	/// </summary>
	public void CloseDialog()
	{
		DialogManager.Instance.Remove("RewardAlertDialog");
	}
}
