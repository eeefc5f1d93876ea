/*
 * Shows a small quote thumbnail in the quote browser, with a like count and a favourite heart.
 * Taps open the detail view. A finished image load is reported to the parent browser before the
 * base fade runs. Toggling the favourite saves the new state at once, then animates the hearts and
 * changes the shown like count by one. Flags block a new toggle while either heart animation is
 * still running.
 */
using UnityEngine;
using UnityEngine.UI;

public class QB_ThumbnailController : QB_QuoteCardController
{
	#region Exposed Variables
	public Text InfoLevelNumber;
	public Text LikeCountText;
	public GameObject EmptyHeart;
	public GameObject FilledHeart;
	#endregion Exposed Variables

	#region Hidden Variables
	private bool mFavorite;
	private bool mFavToOff;
	private bool mFavToOn;
	private Image mFilledHeart, mEmptyHeart;
	#endregion Hidden Variables

	public override bool Initialize(string name)
	{
		pImageSize = Globals.SmallImageName;

		base.Initialize(name);

		mFilledHeart = FilledHeart.GetComponent<Image>();
		mEmptyHeart = EmptyHeart.GetComponent<Image>();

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
	/// This overload only hides the card and loads nothing.
	/// </summary>
	public void SetData(int level)
	{
		Card.SetActive(false);
	}

	public override void SetData(long levelID)
	{
		base.SetData(levelID);

		// A quote the player has favourited shows the filled heart, and its count is one higher
		// than the stored like count.
		if(Game.Instance.Progress.IsQuoteFavorite(mQuoteID))
		{
			FilledHeart.transform.localScale = Vector3.one;
			++LikeNumber;
			mFavorite = true;
			EmptyHeart.SetActive(false);
		}
		else
		{
			mFavorite = false;
			FilledHeart.transform.localScale = Vector3.zero;
			EmptyHeart.SetActive(true);
		}

		LikeCountText.text = LikeNumber.ToString("N0");

		InfoLevelNumber.text = GameUtils.GetNaturalThemeName(Game.Instance.Progress.GetThemeOfLevel(LevelID)).ToUpper();
	}
	
	public override void FinishedCardLoad(long quoteID)
	{
		if(quoteID != mQuoteID) { return; }
		QuoteBrowserController QBC = ModuleParent as QuoteBrowserController;
		if(QBC != null)
		{
			QBC.VisibleCardLoaded(LevelID);
		}
		base.FinishedCardLoad(quoteID);
	}

	public void ToggleFavorite()
	{
		if(mFavorite)
			FavoriteOff();
		else
			FavoriteOn();
	}

	/// <summary>
	/// Saves the change, then shows the empty heart at zero alpha and cross-fades it in over 0.3 s
	/// while the filled heart fades out. When the fade ends, the filled heart is scaled to zero and
	/// toggling is allowed again.
	/// </summary>
	private void FavoriteOff()
	{
		if(mFavToOn || mFavToOff)
			return;
		
		mFavToOff = true;
		mFavorite = false;
		Game.Instance.Progress.SetQuoteFavorite(mQuoteID, false);

		EmptyHeart.SetActive(true);
		Color eColor = mEmptyHeart.color;
		mEmptyHeart.color = new Color(eColor.r, eColor.g, eColor.b, 0);

		TweenSequence seq = Tween.CreateSequence("FavoriteOn", FilledHeart, delegate()
		                                         {
			FilledHeart.transform.localScale = Vector3.zero;
			mFavToOff = false; 
		}, 0.0f);
		seq.AddClip(Tween.OnUpdate(CrossFadeHeart, 0.3f, EaseType.Linear, 0.0f));
		seq.Play();

		SetLikeCount(false);
	}

	/// <summary>
	/// Saves the change, makes the filled heart opaque, and scales it from zero to full size over
	/// 0.3 s. The empty heart is hidden only once that animation ends.
	/// </summary>
	private void FavoriteOn()
	{
		if(mFavToOn || mFavToOff)
			return;

		mFavToOn = true;
		Game.Instance.Progress.SetQuoteFavorite(mQuoteID, true);
		mFavorite = true;

		Color eColor = mFilledHeart.color;
		mFilledHeart.color = new Color(eColor.r, eColor.g, eColor.b, 1); 

		TweenSequence seq = Tween.CreateSequence("FavoriteOn", FilledHeart, delegate() 
		{ 
			EmptyHeart.SetActive(false);
			mFavToOn = false; 
		}, 0.0f);
		seq.AddClip(Tween.ScaleTo(Vector3.one, 0.3f, EaseType.EaseOutBack, 0.0f));
		seq.Play();

		SetLikeCount(true);
	}

	/// <summary>
	/// f from 0 to 1 moves alpha from the filled heart to the empty one; colours are kept.
	/// </summary>
	private void CrossFadeHeart(float f)
	{
		Color fColor = mFilledHeart.color;
		Color eColor = mEmptyHeart.color;

		mFilledHeart.color = new Color(fColor.r, fColor.g, fColor.b, 1 - f);
		mEmptyHeart.color = new Color(eColor.r, eColor.g, eColor.b, f);
	}

	public void SetLikeCount(bool increment)
	{
		// A decrement stops at zero: a count of 0 is never decremented.
		if(!increment && LikeNumber > 0)
		{
			--LikeNumber;
		}
		else
		{
			++LikeNumber;
		}

		LikeCountText.text = LikeNumber.ToString("N0");
	}

	public void HandleTouchCard()
	{
		QuoteBrowserController QBC = ModuleParent as QuoteBrowserController;
		if(QBC != null)
		{
			// Clears the thumbnails before the browser switches to the detail view for this card's
			// level.
			QBC.RemoveAllThumbnails();
			QBC.FillDetailView(LevelID);
		}
	}
}
