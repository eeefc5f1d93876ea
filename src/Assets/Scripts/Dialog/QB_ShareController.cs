/*
 * Acts as one share button in the quote browser. SetData picks the icon for the share type; the
 * Android type is widened and shows a separate object in place of the icon. On click it finds the
 * phrase for the browser's current level and shares it, directly to a named channel or through the
 * general share path for Android.
 */
using UnityEngine;
using UnityEngine.UI;

public class QB_ShareController : DialogController
{
	#region Exposed Variables
	public Image Icon;
	public GameObject AndroidObject;
	#endregion Exposed Variables

	#region Hidden Variables
	private ShareButtonType mType;
	
	#endregion Hidden Variables

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		
		return true;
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

	public void SetData(ShareButtonType type)
	{
		mType = type;

		string key = "ShareIcon_";

		// The Other type uses the Android icon; every other named type uses its own name in the
		// sprite key.
		if(mType == ShareButtonType.Other)
		{
			key += "Android";
		}
		else if(mType == ShareButtonType.Android)
		{
			// The Android button is widened to 250 units and shows AndroidObject in place of the
			// icon.
			gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(250.0f, 0.0f);
			AndroidObject.SetActive(true);
			Icon.gameObject.SetActive(false);
		}
		else
		{
			key += type;
		}

		Icon.sprite = ResourceManager.GetSprite(key);
	}

	public void HandleClick()
	{
		QuoteBrowserController QBC = ModuleParent as QuoteBrowserController;
		if(QBC == null)
			return;

		long ID = Game.Instance.Progress.GetLevelPhrase(QBC.CurrentLevel);
		
		switch(mType)
		{
		// These five types share directly, passing the type's name as the channel; Android uses
		// the general quote share.
		case ShareButtonType.Facebook:
		case ShareButtonType.Twitter:
			SocialShare.ShareQuoteDirect(ID, mType.ToString(), "QuoteBrowser");
			break;
		case ShareButtonType.Instagram:
		case ShareButtonType.Pinterest:
		case ShareButtonType.Other:
			SocialShare.ShareQuoteDirect(ID, mType.ToString(), "QuoteBrowser");
			break;
		case ShareButtonType.Android:
			SocialShare.ShareQuote(ID, "QuoteBrowser");
			break;
		default:
			Logger.Log("ShareButton not set up to handle " + mType.ToString() + " events!", Logger.Level.WARN, LogTag.Dialogs);
			break;
		}
	}
}
