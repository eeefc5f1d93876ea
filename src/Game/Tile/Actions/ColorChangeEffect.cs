using System;
using UnityEngine;

/// <summary>
/// The flash that covers a tile while it changes: it grows over the tile, calls back at its height (the change
/// happens under it), fades, and removes itself.
/// </summary>
public class ColorChangeEffect : MonoBehaviour
{
	private const float kGrowTime = 0.2f;
	private const float kFadeTime = 0.25f;

	public SpriteRenderer Flash;

	private Action mOnChange;

	/// <summary>
	/// Plays the flash at a position.
	/// </summary>
	/// <param name="pos">The world position of the tile.</param>
	/// <param name="onChange">Called when the flash covers the tile.</param>
	public void Initialize(Vector3 pos, Action onChange)
	{
		mOnChange = onChange;
		transform.position = pos;
		Flash.transform.localScale = Vector3.zero;
		Flash.color = Color.white;

		TweenSequence seq = Tween.CreateSequence("ColorChange", Flash.gameObject, Terminate, 0f);
		seq.AddClip(Tween.ScaleTo(Vector3.one * 1.25f, kGrowTime, EaseType.EaseOutQuad, 0f).SetOnComplete(Change));
		seq.AddClip(Tween.OnUpdate(Fade, kFadeTime, EaseType.EaseInQuad, 0f));
		seq.Play();
	}

	private void Change()
	{
		if (mOnChange != null)
		{
			Action change = mOnChange;
			mOnChange = null;
			change();
		}
	}

	private void Fade(float val)
	{
		Flash.color = new Color(1f, 1f, 1f, 1f - val);
	}

	private void Terminate()
	{
		Change();
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
