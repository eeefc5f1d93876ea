using System;
using UnityEngine;

/// <summary>
/// A star that falls from above the board onto a tile, in the tile's color. It calls back as it lands (the action then
/// changes the board), its trail fades, and it removes itself.
/// </summary>
public class StarCometEffect : MonoBehaviour
{
	private const float kFallTime = 0.5f;
	private const float kQuickFallTime = 0.3f;		// The stars of the end-of-level reward fall faster.
	private const float kFadeTime = 0.5f;

	public SpriteRenderer Star;

	private Action mOnLand;
	private Color mColor;

	/// <summary>
	/// Drops the star.
	/// </summary>
	/// <param name="target">The world position it lands on.</param>
	/// <param name="type">The tile type that colors it.</param>
	/// <param name="onLand">Called as it lands.</param>
	/// <param name="quick">True for the stars that the remaining moves give at the end of a level.</param>
	public void Initialize(Vector3 target, GameTileType type, Action onLand, bool quick)
	{
		mOnLand = onLand;
		mColor = Utils.GetDeepColorForGameTileType(type);
		Star.color = mColor;

		float height = Globals.Grid.BoardDimensions.y + 2f;
		transform.position = target + new Vector3(height * 0.25f, height, 0f);

		TweenSequence seq = Tween.CreateSequence("StarComet", gameObject, Terminate, 0f);
		seq.AddClip(Tween.MoveTo(target, quick ? kQuickFallTime : kFallTime, EaseType.EaseInQuad, 0f, false).SetOnComplete(Land));
		seq.AddClip(Tween.OnUpdate(Fade, kFadeTime, EaseType.Linear, 0f));
		seq.Play();
	}

	private void Land()
	{
		if (mOnLand != null)
		{
			Action land = mOnLand;
			mOnLand = null;
			land();
		}
	}

	private void Fade(float val)
	{
		Star.color = new Color(mColor.r, mColor.g, mColor.b, 1f - val);
	}

	private void Terminate()
	{
		Land();
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
