using UnityEngine;
using System;

/// <summary>
/// The envelope of a theme in the theme selection: it pops in closed, opens its flap when its theme is chosen,
/// and the letter (the theme's card) comes out of it.
/// </summary>
public class EnvelopeControl : MonoBehaviour
{
	public SpriteRenderer EnvelopeSprite;
	public GameObject Flap;
	public GameObject OpenFlap;
	public GameObject Letter;
	public SpriteRenderer LetterIcon;

	private LifeFocusType mTheme;
	private Vector3 mScale = Vector3.one;

	/// <summary>
	/// Sets the envelope up closed and hidden under a parent, in the theme's colour, drawn at a sorting depth.
	/// </summary>
	public void Initialize(int pie, LifeFocusType theme, int depth, Transform parent)
	{
		mTheme = theme;

		gameObject.transform.SetParent(parent, false);

		EnvelopeSprite.color = ColorUtils.GetThemeIconColor(mTheme);
		EnvelopeSprite.sortingOrder = depth;
		LetterIcon.sprite = GameUtils.GetIconSpriteFromTheme(mTheme);
		LetterIcon.sortingOrder = depth + 1;

		Flap.SetActive(true);
		OpenFlap.SetActive(false);
		Letter.SetActive(false);
		gameObject.SetActive(false);
	}

	public void SetPosAndScale(Vector3 localPosition, int scale)
	{
		mScale = Vector3.one * scale;
		gameObject.transform.localPosition = localPosition;
		gameObject.transform.localScale = mScale;
	}

	/// <summary>
	/// Shows the closed envelope, popping it in unless instant.
	/// </summary>
	public void ShowEnvelope(bool instant)
	{
		gameObject.SetActive(true);

		if( instant )
		{
			gameObject.transform.localScale = mScale;
			return;
		}

		gameObject.transform.localScale = Vector3.zero;
		TweenSequence sequence = Tween.CreateSequence("ShowEnvelope", gameObject, null, 0.0f);
		sequence.AddClip(Tween.ScaleTo(mScale, 0.4f, EaseType.EaseOutBack));
		sequence.Play();
	}

	/// <summary>
	/// Opens the flap (with the letter showing in it if asked) and calls end once open.
	/// </summary>
	public void OpenEnvelope(bool instant, bool showLetter, Action end)
	{
		Flap.SetActive(false);
		OpenFlap.SetActive(true);
		Letter.SetActive(showLetter);

		if( instant )
		{
			if( end != null )
			{
				end();
			}
			return;
		}

		Wait.For(0.3f, () =>
		{
			if( end != null )
			{
				end();
			}
		});
	}

	/// <summary>
	/// Takes the letter out of the envelope (sliding it up unless instant) and calls end once it is out.
	/// </summary>
	public void RemoveLetter(bool animate, Action end)
	{
		Letter.SetActive(true);
		Vector3 outPosition = new Vector3(0.0f, 1.5f, 0.0f);

		if( !animate )
		{
			Letter.transform.localPosition = outPosition;
			if( end != null )
			{
				end();
			}
			return;
		}

		TweenSequence sequence = Tween.CreateSequence("RemoveLetter", Letter, end, 0.0f);
		sequence.AddClip(Tween.LocalMoveTo(outPosition, 0.5f, EaseType.EaseOutQuad));
		sequence.Play();
	}
}
