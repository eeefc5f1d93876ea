using UnityEngine;

/// <summary>
/// A letter card of the game quote: the card shows the slot, the letter shows once the player has collected it.
/// Punctuation shows from the start. The phrase manager puts the cards in play (SetActive) and fills them
/// (SetFilled); the quote is complete when every card in play is filled.
/// </summary>
public class LetterTile : BaseLetter
{
	public GameObject CardObj;

	private bool mActive;
	private bool mFilled;

	public LetterType Letter
	{
		get { return Phrase.GetLetterTypeFromChar(Character); }
	}

	/// <summary>
	/// True when the card is in play.
	/// </summary>
	public bool Active
	{
		get { return mActive; }
	}

	/// <summary>
	/// True when the card shows its letter.
	/// </summary>
	public bool Filled
	{
		get { return mFilled; }
	}

	public override void Initialize()
	{
		base.Initialize();
		ResourceTag = "LetterTile";

		Transform card = GO.transform.Find("Card");
		if (card != null)
		{
			CardObj = card.gameObject;
		}
		else
		{
			CardObj = new GameObject("Card");
			CardObj.transform.SetParent(GO.transform, false);
			SpriteRenderer sprite = CardObj.AddComponent<SpriteRenderer>();
			sprite.sprite = ResourceManager.GetSprite("LetterCard");
		}

		mActive = false;
		mFilled = !char.IsLetter(Character);
		LetterObj.SetActive(mFilled);
		Visible = mFilled;
	}

	/// <summary>
	/// Puts the card in play (shown) or out of it (hidden).
	/// </summary>
	public override void SetActive(bool active)
	{
		mActive = active;
		GO.SetActive(active);
	}

	/// <summary>
	/// Shows (filled) or hides the letter on the card; animated, the letter pops in.
	/// </summary>
	public void SetFilled(bool filled, bool animate)
	{
		mFilled = filled;
		Visible = filled;
		LetterObj.SetActive(filled);
		if (filled && animate)
		{
			Vector3 scale = LetterObj.transform.localScale;
			TweenSequence seq = Tween.CreateSequence("LetterFill", LetterObj, null, 0f);
			seq.AddClip(Tween.ScaleTo(scale * 1.3f, 0.1f, EaseType.EaseOutQuad, 0f));
			seq.AddClip(Tween.ScaleTo(scale, 0.15f, EaseType.EaseInQuad, 0f));
			seq.Play();
		}
	}

	/// <summary>
	/// Hides the card (not the letter) after a time.
	/// </summary>
	public void HideCard(float time)
	{
		Wait.For(time, () =>
		{
			CardObj.SetActive(false);
		});
	}

	/// <summary>
	/// Shows the letter in white after a delay, for the completed quote's show.
	/// </summary>
	public void Showcase(float delay)
	{
		Wait.For(delay, () =>
		{
			LetterObj.SetActive(true);
			LetterMesh.text = LetterMesh.text.ToUpper();
			LetterMesh.color = Color.white;
			Visible = true;
		});
	}
}
