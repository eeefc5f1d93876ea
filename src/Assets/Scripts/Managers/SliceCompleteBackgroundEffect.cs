using UnityEngine;
using System;

/// <summary>
/// The themed background that opens behind the slice complete sequence: it grows out of the slice piece's
/// position over the map and calls back once it covers the screen.
/// </summary>
public class SliceCompleteBackgroundEffect : MonoBehaviour
{
	public SpriteRenderer Background;
	public GameObject Burst;

	/// <summary>
	/// Tints the background for the theme of the completed slice and keeps it closed at the slice's position.
	/// </summary>
	public void Initialize(LifeFocusType theme, Vector3 startPosition)
	{
		gameObject.transform.position = startPosition;
		Background.color = ColorUtils.GetThemeShadowColor(theme);
		Burst.SetActive(false);
		gameObject.transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Opens the background from a position (in the game camera's space) and calls end when it is open.
	/// </summary>
	public void Play(Vector3 position, Action end)
	{
		gameObject.transform.position = position;
		Burst.SetActive(true);

		TweenSequence sequence = Tween.CreateSequence("SliceCompleteBackground", gameObject, end, 0.0f);
		sequence.AddClip(Tween.ScaleTo(Vector3.one, 1.0f, EaseType.EaseOutQuad));
		sequence.Play();
	}
}
