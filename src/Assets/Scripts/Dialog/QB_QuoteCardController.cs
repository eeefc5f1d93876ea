/*
 * Base class for quote cards, whose subclasses set the image size. SetData points the card at a
 * level's quote, shows an opaque loading overlay and looks up the like count. LoadCard then asks
 * the asset bundle manager to preload the card image. When FinishedCardLoad gets the matching
 * quote ID, it fades the overlay out and puts in the loaded sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class QB_QuoteCardController : DialogController
{
	#region Exposed Variables

	public Image CardImg;
	public GameObject Card;
	public GameObject LoadingImage;
	public GameObject LoadingIcon;
	/// <summary>
	/// Every Graphic on LoadingImage and its children, cached in Initialize for the dissolve fade.
	/// </summary>
	private Graphic[] LoadingIcons;

	protected long mQuoteID;
	
	[HideInInspector]
	public long LevelID;
	[HideInInspector]
	public int LikeNumber;
	
	protected string pImageSize;
	
	[HideInInspector]
	public bool Loaded = false;
	
	#endregion Exposed Variables

	#region Hidden Variables
	private bool mBegunLoading = false;
	#endregion Hidden Variables
	
	public override bool Initialize(string name)
	{
		base.Initialize(name);

		LoadingIcons = LoadingImage.GetComponentsInChildren<Graphic>();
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

	/// <summary>
	/// Resets both load flags, so LoadCard works again after the card is pointed at a new level.
	/// </summary>
	public virtual void SetData(long levelID)
	{
		mBegunLoading = false;
		Loaded = false;
		LevelID = levelID;
		mQuoteID = Game.Instance.Progress.GetLevelPhrase(levelID);
		LoadingImage.SetActive(true);
		// Makes the loading overlay fully opaque again.
		DissolvePolaroid(0.0f);

		if(mQuoteID != 0)
		{
			LoadingIcon.GetComponent<Image>().sprite = ResourceManager.GetSprite("Icon_" +
				GameUtils.GetNaturalThemeName(Game.Instance.Progress.GetThemeOfLevel(LevelID)));	
		}
		else
		{
			LoadingIcon.GetComponent<Image>().sprite = ResourceManager.GetSprite("Icon_AllQuotes");	
		}
		
		// Likes are keyed by the quote ID as a string. If the ID is missing, a warning is logged
		// and a fixed count is used.
		if(Game.Instance.Likes.Likes.ContainsKey(mQuoteID.ToString()))
		{
			LikeNumber = Game.Instance.Likes.Likes[mQuoteID.ToString()];
		}
		else
		{
			Logger.Log("Warning: Card Id - " + mQuoteID.ToString() + " not found in Likes data.", Logger.Level.WARN, LogTag.Data);
			LikeNumber = 1337;
		}
	}
	
	public virtual void LoadCard()
	{
		// At most one load request per SetData call.
		if(mBegunLoading || Loaded) { return; }
		mBegunLoading = true;

		// A quote ID of 0 never starts a load, so such a card keeps its loading overlay.
		if(mQuoteID == 0)
		{
			return;
		}
		
		// The ID is copied so the callback reports the quote that was asked for. If SetData has
		// since moved the card to another quote, FinishedCardLoad drops the result.
		long id = mQuoteID;
		string key = "QuoteCard_" + pImageSize + "_" + mQuoteID + ".jpg";
		AssetBundleManager.Instance.PreLoadAsset(key, delegate () { FinishedCardLoad(id); }, FailLoad);
	}
		
	public virtual void FinishedCardLoad(long quoteID)
	{
		if(Loaded || quoteID != mQuoteID) { return; }
		Loaded = true;

		if(this.LoadingImage == null || quoteID != mQuoteID) { return;}
		
		string key = "QuoteCard_" + pImageSize + "_" + mQuoteID + ".jpg";;
		
		// Fades the overlay out over 0.3 s.
		TweenSequence seq = Tween.CreateSequence("PolaroidFade", gameObject, null, 0.0f);
		seq.AddClip(Tween.OnUpdate(DissolvePolaroid, 0.3f, EaseType.EaseInOutQuad, 0.0f));
		seq.Play();
	
		CardImg.sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>(key);
	}
	
	private void FailLoad()
	{
		Logger.Log("Should not hit this!", Logger.Level.ERROR, LogTag.Default);
	}

	/// <summary>
	/// f runs from 0 (overlay opaque) to 1 (overlay clear). Only alpha changes; colour is kept.
	/// </summary>
	private void DissolvePolaroid(float f)
	{
		for(int i=0; i<LoadingIcons.Length; i++)
		{
			Color c = LoadingIcons[i].color;
			LoadingIcons[i].color = new Color(c.r, c.g, c.b, 1.0f-f);
		}
	}
}
