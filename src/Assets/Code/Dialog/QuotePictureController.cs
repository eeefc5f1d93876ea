using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class QuotePictureController : DialogController 
{
	public Image QuotePicture;					/// The quote image
	private long mQuoteID;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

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

		Entered();
	}

	/// <summary>
	/// Exit this dialog state
	/// </summary>
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Exited();
	}

	/// <summary>
	/// Sets the data.
	/// </summary>
	public void SetData(long levelId)
	{
		// A phrase ID of 0 skips loading and leaves the current sprite.
		mQuoteID = Game.Instance.Progress.GetLevelPhrase(levelId);

		if(mQuoteID != 0)
		{
			Sprite s = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>("quotecard_" + mQuoteID + ".jpg");
			
			if(s == null)
			{
				// A missing sprite is logged and the previous sprite is kept.
				Logger.Log("Error! Could not load quote " + mQuoteID + " image!", Logger.Level.ERROR);
				return;
			}
			QuotePicture.sprite = s;
		}
	}

	/// <summary>
	/// Shares the quote on Facebook
	/// </summary>
	
	public void SharePicture()
	{
		string URL = Globals.URL + "QuoteCard_";
		// For ID 42 the link ends in "QuoteCard_42.jpg", while the bundle asset uses lower-case
		// "quotecard_".
		Uri uri = new Uri(URL + mQuoteID + ".jpg");
		FacebookDelegate<IShareResult> cb = ShareCallback;
		
		FB.FeedShare( "", null, "", "I feel so inspired!", "", uri, "", cb);

	}
	public void ShareCallback(IShareResult result)
	{
		// On error only the error is logged. Otherwise the raw result is logged.
		if (result.Error != null) 
		{
			Logger.Log (result.Error, Logger.Level.ERROR);
			return;
		}
		Logger.Log (result.RawResult);
	}
}
